// Does a COM client's part: connect, log in, store a row, read the rows back, ask the date.
// Usage: Example server port user password
using System;
using KSoTipinBD;

class Program
{
    static int Main(string[] args)
    {
        using (var server = new KSoTipin())
        {
            server.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) != 0)
            {
                Console.WriteLine("Login failed: " + error);
                return 1;
            }

            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            var delta = new object[] { new object[] { 1, "first row", DateTime.Today } };
            server.AS_ApplyUpdates("Example", delta, 0, out errorCount, ref ownerData);

            var rows = (object[])server.AS_GetRecords("Example", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine(recsOut + " rows:");
            foreach (object[] row in rows)
                Console.WriteLine("  " + string.Join(" | ", row));
            Console.WriteLine("Server date: " + server.BuscarFechaServidor());
        }
        return 0;
    }
}
