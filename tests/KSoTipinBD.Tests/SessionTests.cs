using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using Xunit;

namespace KSoTipinBD.Tests
{
    /// <summary>Jobs 1, 2, 17, 18 and 19: connecting, logging in, faults, recovery and closing.</summary>
    public class SessionTests
    {
        [Fact]
        public void CallBeforeSetAppserverFailsAndSetAppserverReachesTheServer()
        {
            // No StandIn is used here, so this client has no server address yet, and both a plain
            // call and a login are expected to throw COMException.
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
                // Restart closes the host, which ends the client's session and the login stored
                // with it. The following call is expected to succeed anyway, because the client
                // rebuilds the session and logs in again.
                standIn.Restart();
                standIn.Server.AS_ApplyUpdates("Recovery", new object[] { new object[] { 1 } }, 0, out errors, ref owner);

                standIn.Restart();
                var rows = (object[])standIn.Server.AS_GetRecords("Recovery", -1, out recs, 0, "", ref parameters, ref owner);
                Assert.Equal(1, recs);
                Assert.Equal(new object[] { 1 }, (object[])rows[0]);

                standIn.Restart();
                Assert.Equal(0, standIn.Server.EjecutarSQL(new object[] { "select 1" }, out data, out error));
                Assert.Equal(new object[] { "select 1" }, (object[])data);

                standIn.Restart();
                // After the fourth restart the test expects this call to fail with a COMException
                // that carries the inactivity message.
                var e = Assert.Throws<COMException>(() => standIn.Server.BuscarFechaServidor());
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            }
        }

        [Fact]
        public void CallsThatTimedOutAreNotSentAgain()
        {
            using (var standIn = new StandIn())
            {
                // Reflection reads KSoTipin's private field com as a client channel and shortens
                // its operation timeout to 500 ms.
                var channel = (IClientChannel)typeof(KSoTipin).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(standIn.Server);
                channel.OperationTimeout = TimeSpan.FromMilliseconds(500);
                // Holding the stand-in's table lock keeps the session busy past the operation timeout.
                var tables = typeof(KSoTipinService).GetField("tables", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // The event makes the test wait until the holder thread owns the lock. The holder
                // then keeps it for about two seconds, well past the timeout.
                var held = new ManualResetEvent(false);
                var holder = new Thread(() => { lock (tables) { held.Set(); Thread.Sleep(2000); } });
                holder.Start();
                held.WaitOne();

                int errors, recs;
                object owner = null, parameters = "", data;
                string error;
                var e = Assert.Throws<COMException>(() => standIn.Server.AS_ApplyUpdates("Slow", new object[] { new object[] { 1 } }, 0, out errors, ref owner));
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
                e = Assert.Throws<COMException>(() => standIn.Server.EjecutarSQL(new object[] { "update t" }, out data, out error));
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);

                // Once the lock is released, a second StandIn reads the same static table. Exactly
                // one "Slow" row shows that the timed-out update ran only once.
                holder.Join();
                using (var other = new StandIn())
                    other.Server.AS_GetRecords("Slow", -1, out recs, 0, "", ref parameters, ref owner);
                Assert.Equal(1, recs);
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            using (var standIn = new StandIn())
            {
                // A call after Dispose is expected to throw COMException.
                standIn.Server.Dispose();
                Assert.Throws<COMException>(() => standIn.Server.BuscarFechaServidor());
            }
        }
    }
}
