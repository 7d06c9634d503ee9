using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KSoTipinBD.Tests
{
    /// <summary>Jobs 1, 2, 17, 18 and 19: connecting, logging in, faults, recovery and closing.</summary>
    public class SessionTests
    {
        [Fact]
        public void CallBeforeSetAppserverFailsAndSetAppserverReachesTheServer()
        {
            var server = new KSoTipin();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            object data;
            string error;
            Assert.Throws<COMException>(() => server.ProgramLogin(new object[] { "ana", "x" }, out data, out error));

            using (var standIn = new StandIn(login: false))
                Assert.Equal(0, standIn.Login("ana"));
        }

        [Fact]
        public void ProgramLoginReturnsServerDataOrError()
        {
            using (var standIn = new StandIn(login: false))
            {
                object data;
                string error;
                Assert.Equal(1, standIn.Server.ProgramLogin(new object[] { "", "x" }, out data, out error));
                Assert.Equal("A user is required.", error);
                Assert.Equal(0, standIn.Server.ProgramLogin(new object[] { "ana", "x" }, out data, out error));
                Assert.Equal(new object[] { "ana" }, (object[])data);
            }
        }

        [Fact]
        public void ServerFaultBecomesComExceptionWithItsMessage()
        {
            using (var standIn = new StandIn(login: false))
            {
                object data;
                var e = Assert.Throws<COMException>(() => standIn.Server.Generic(new object[] { 1 }, out data));
                Assert.Equal("The session has no login.", e.Message);
            }
        }

        [Fact]
        public void DroppedSessionIsRebuiltAndLoggedInAgainByRetryingCalls()
        {
            using (var standIn = new StandIn())
            {
                int errors, recs;
                object owner = null, parameters = DBNull.Value, data;
                string error;
                standIn.Server.AS_ApplyUpdates("Recovery", new object[] { new object[] { 1 } }, 0, out errors, ref owner);

                standIn.Restart();
                var rows = (object[])standIn.Server.AS_GetRecords("Recovery", -1, out recs, 0, "", ref parameters, ref owner);
                Assert.Equal(1, recs);
                Assert.Equal(new object[] { 1 }, (object[])rows[0]);

                standIn.Restart();
                Assert.Equal(0, standIn.Server.EjecutarSQL(new object[] { "select 1" }, out data, out error));
                Assert.Equal(new object[] { "select 1" }, (object[])data);

                standIn.Restart();
                var e = Assert.Throws<COMException>(() => standIn.Server.BuscarFechaServidor());
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.Dispose();
                Assert.Throws<COMException>(() => standIn.Server.BuscarFechaServidor());
            }
        }
    }
}
