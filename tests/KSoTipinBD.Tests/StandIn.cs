using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KSoTipinBD.Tests
{
    /// <summary>
    /// Hosts the stand-in application server on a free loopback port and connects a KSoTipin to it.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        readonly int port;
        ServiceHost host;
        public readonly KSoTipin Server = new KSoTipin();

        public StandIn(bool login = true)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KSoTipinService.Open(port);
            Server.Set_Appserver("localhost", port.ToString());
            if (login)
                Assert.Equal(0, Login("ana"));
        }

        public int Login(string user)
        {
            object data;
            string error;
            return Server.ProgramLogin(new object[] { user, "secret" }, out data, out error);
        }

        /// <summary>Drops every session by closing the host, then serves again on the same port.</summary>
        public void Restart()
        {
            host.Close();
            host = KSoTipinService.Open(port);
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
