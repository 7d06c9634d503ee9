// Stand-in for the application server, a host program that is not rebuilt here. It serves
// KSoTipinBD.ServiceReference.IKSoTipinWCF on net.tcp://localhost:{port}/IKSoTipinWCF, one
// service instance per session, keeping each provider's rows in memory for the process. Its
// answers are computed from each call's input or from what earlier calls stored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KSoTipinBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KSoTipinService : IKSoTipinWCF
    {
        static readonly Dictionary<string, List<object>> tables = new Dictionary<string, List<object>>();

        string user;
        object company;

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(KSoTipinService));
            var endpoint = host.AddServiceEndpoint(typeof(IKSoTipinWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKSoTipinWCF");
            ObjectArrayKnownType.Apply(endpoint);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = Open(int.Parse(args[0]));
            Console.WriteLine("Serving " + host.Description.Endpoints[0].Address + "; press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }

        void RequireLogin()
        {
            if (user == null)
                throw new FaultException("The session has no login.");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var name = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(name))
            {
                pStError = "A user is required.";
                return 1;
            }
            user = name;
            pStError = "";
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            lock (tables)
            {
                if (!tables.ContainsKey(ProviderName))
                    tables[ProviderName] = new List<object>();
                tables[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            object[] rows;
            lock (tables)
            {
                List<object> table;
                if (!tables.TryGetValue(ProviderName, out table))
                    throw new FaultException("Unknown provider " + ProviderName + ".");
                rows = (Count >= 0 ? table.Take(Count) : table).ToArray();
            }
            RecsOut = rows.Length;
            OwnerData = Params;
            return rows;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            lock (tables)
                return tables.Keys.Cast<object>().ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            lock (tables)
                return new object[] { ProviderName, tables.ContainsKey(ProviderName) ? tables[ProviderName].Count : 0 };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("Program exits updated: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(code => (object)(company + "/" + code + "/" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = pDataIN[0];
            Console.WriteLine("Company: " + company);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "The SQL text is empty.";
                return 1;
            }
            pStError = "";
            pDataOUT = pDataIN;
            return 0;
        }
    }
}
