using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmGafilBD.Tests
{
    // One class, so the tests that share the stand-in's call log run one after another.
    public class KNmGafilTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KNmGafil server = new KNmGafil();

        public KNmGafilTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Start(port);
            server.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            server.Dispose();
            host.Close();
        }

        private void Login(string user = "ana")
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
        }

        [Fact]
        public void ProgramLoginAnswersTheUserOrTheErrorText()
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, server.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Usuario no informado", error);
        }
    }
}
