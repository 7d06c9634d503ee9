using System;
using System.IO;
using Xunit;

namespace KSoTipinBD.Tests
{
    /// <summary>Jobs 11 to 16: the utility calls of IKSoTipin.</summary>
    public class UtilityTests
    {
        [Fact]
        public void ServerDateIsNow()
        {
            using (var standIn = new StandIn())
                Assert.InRange(standIn.Server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramCodeReachesTheServer()
        {
            using (var standIn = new StandIn())
            {
                var output = new StringWriter();
                var console = Console.Out;
                Console.SetOut(output);
                try
                {
                    standIn.Server.ActualizarSalidas("PRG42");
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("PRG42", output.ToString());
            }
        }

        [Fact]
        public void ProgramPathsUseTheAssignedCompany()
        {
            using (var standIn = new StandIn())
            {
                object paths;
                standIn.Server.AsignaEmpresa(new object[] { "ACME" });
                standIn.Server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "q", "U", "ana", out paths);
                // The company is kept per session, and each path is company/code/params, so "ACME"
                // with "P1" and "q" gives "ACME/P1/q".
                Assert.Equal(new object[] { "ACME/P1/q", "ACME/P2/q" }, (object[])paths);
            }
        }

        [Fact]
        public void GenerarRMTReturnsServerResult()
        {
            using (var standIn = new StandIn())
                Assert.Equal(3, standIn.Server.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLReturnsServerResultAndError()
        {
            using (var standIn = new StandIn())
            {
                object data;
                string error;
                Assert.Equal(0, standIn.Server.EjecutarSQL(new object[] { "select 1", 2 }, out data, out error));
                Assert.Equal(new object[] { "select 1", 2 }, (object[])data);
                Assert.Equal(1, standIn.Server.EjecutarSQL(new object[] { "" }, out data, out error));
                Assert.Equal("The SQL text is empty.", error);
            }
        }
    }
}
