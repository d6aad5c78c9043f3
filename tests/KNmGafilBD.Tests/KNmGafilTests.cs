/*
 * Runs KNmGafil over net.tcp against AppServerService, which each test instance hosts on a free
 * loopback port and which the constructor points KNmGafil at. Most tests log in first, because
 * AppServerService faults any other call on a session that has not run ProgramLogin. The tests
 * then check answers that AppServerService builds from what it received, or lines in its static
 * Calls log. RestartHost reopens the host on the same port, which ends every session so that
 * reconnects and login replays can be observed.
 */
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
        /// <summary>
        /// Kept so RestartHost can reopen on the port KNmGafil was already given, letting the
        /// client reconnect without another Set_Appserver.
        /// </summary>
        private readonly int port;
        private ServiceHost host;
        private readonly KNmGafil server = new KNmGafil();

        public KNmGafilTests()
        {
            // Binding port 0 lets the system choose a free port; the listener stops at once so the
            // ServiceHost can bind that port.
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

        private void RestartHost()
        {
            // Closing the host ends all sessions, and AppServerService is per-session, so the next
            // call reaches a new instance whose loggedIn is false.
            host.Close();
            host = AppServerService.Start(port);
        }

        private void Login(string user = "ana")
        {
            object dataOut;
            string error;
            // AppServerService accepts any non-empty user and logs only the first element, as
            // ProgramLogin {"ana"}.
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

        [Fact]
        public void ReadsThroughIAppServer()
        {
            Login();
            Assert.Equal("dspProgramas,dspUsuarios", server.AS_GetProviderNames());
            object ownerData = "dueno";
            Assert.Equal("dueno", server.AS_GetParams("dspProgramas", ref ownerData));
            Assert.Equal("fila", server.AS_RowRequest("dspProgramas", "fila", 1, ref ownerData));
            // AppServerService quotes strings, prints numbers plainly and braces arrays, so the
            // provider name followed by Data { "x", 2 } gives {"dspProgramas",{"x",2}}.
            Assert.Equal("{\"dspProgramas\",{\"x\",2}}", server.AS_DataRequest("dspProgramas", new object[] { "x", 2 }));
            int recsOut;
            object parameters = new object[] { "a", 1 };
            Assert.Equal("{\"dspProgramas\",\"select 1\",{\"a\",1}}", server.AS_GetRecords("dspProgramas", 7, out recsOut, 0, "select 1", ref parameters, ref ownerData));
            Assert.Equal(7, recsOut);
        }

        [Fact]
        public void ReadRulesWrapSingleValuesSendDBNullAsEmptyTextAndClearParams()
        {
            Login();
            int recsOut;
            object ownerData = "";
            object parameters = 5;
            // The single value 5 reaches the server as {5} and the null CommandText as "";
            // afterwards parameters holds empty text instead of 5.
            Assert.Equal("{\"dspProgramas\",\"\",{5}}", server.AS_GetRecords("dspProgramas", 1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            // DBNull.Value arrives as {""}, both as Params of AS_GetRecords and as Data of
            // AS_DataRequest.
            Assert.Equal("{\"dspProgramas\",\"\",{\"\"}}", server.AS_GetRecords("dspProgramas", 1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("{\"dspProgramas\",{\"\"}}", server.AS_DataRequest("dspProgramas", DBNull.Value));
        }

        [Fact]
        public void WritesThroughIAppServer()
        {
            Login();
            int errorCount = -1;
            object ownerData = "";
            // errorCount starts at -1, so 0 shows the out value was written; the null that
            // AppServerService returns comes back as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dspProgramas", "delta", 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            object parameters = "p";
            server.AS_Execute("dspProgramas", "delete from programas", ref parameters, ref ownerData);
            // AppServerService writes CommandText into OwnerData, so this shows the ref value
            // travels back to the caller.
            Assert.Equal("delete from programas", ownerData);
        }

        [Fact]
        public void GenericHandsBackDataAndSendsDBNullAsEmptyText()
        {
            Login();
            object dataOut;
            Assert.Equal(2, server.Generic(new object[] { "a", 3 }, out dataOut));
            Assert.Equal(new object[] { "a", 3 }, dataOut);
            // A DBNull.Value argument reaches the server as one empty string and is echoed back as
            // { "" }.
            server.Generic(DBNull.Value, out dataOut);
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorAnswersTheServerClock()
        {
            Login();
            Assert.True(Math.Abs((server.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaReachTheServer()
        {
            Login();
            server.ActualizarSalidas("PRG01");
            server.AsignaEmpresa(new object[] { "EMP7" });
            // Calls is static and grows across tests, so Contains is used instead of checking the
            // whole log.
            Assert.Contains("ActualizarSalidas {\"PRG01\"}", AppServerService.Calls);
            Assert.Contains("AsignaEmpresa {\"EMP7\"}", AppServerService.Calls);
        }

        [Fact]
        public void BuscarPathProgramaArregloHandsBackData()
        {
            Login();
            object dataOut;
            server.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "par", "T", "ana", out dataOut);
            Assert.Equal(new object[] { "PRG01", "par", "T", "ana" }, dataOut);
        }

        [Fact]
        public void GenerarRMTAnswersTheServerCount()
        {
            Login();
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLHandsBackDataAndCode()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(2, server.EjecutarSQL(new object[] { "update t set a = 1", 4 }, out dataOut, out error));
            Assert.Equal(new object[] { "update t set a = 1", 4 }, dataOut);
        }

        [Fact]
        public void LostConnectionReconnectsAndReplaysLoginWhereTheCodeSaysSo()
        {
            // No other test logs in as rosa, so counting rosa's ProgramLogin lines in the shared
            // log counts only this test's logins.
            Login("rosa");
            RestartHost();
            int recsOut;
            object parameters = "";
            object ownerData = "";
            // The read succeeds after the restart, and a second rosa login is logged: KNmGafil
            // reconnects, replays the login, then repeats the read.
            Assert.Equal("{\"dspProgramas\",\"select 1\",{\"\"}}", server.AS_GetRecords("dspProgramas", 1, out recsOut, 0, "select 1", ref parameters, ref ownerData));
            Assert.Equal(2, AppServerService.Calls.Count(c => c == "ProgramLogin {\"rosa\"}"));
            RestartHost();
            object dataOut;
            string error;
            // A timed-out statement may already have run: it is reported, not sent again.
            COMException timeout = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "commit" }, out dataOut, out error));
            // The login is replayed a third time, but the commit is not resent, and the
            // COMException text begins with the timeout exception's type name.
            Assert.StartsWith("System.TimeoutException", timeout.Message);
            Assert.Equal(3, AppServerService.Calls.Count(c => c == "ProgramLogin {\"rosa\"}"));
            // The session is logged in again, so the same call now returns the count of its one
            // element.
            Assert.Equal(1, server.EjecutarSQL(new object[] { "commit" }, out dataOut, out error));
            RestartHost();
            int errorCount;
            // After these restarts, AS_ApplyUpdates, Generic and AS_Execute raise COMException
            // instead of being retried.
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("dspProgramas", "delta", 0, out errorCount, ref ownerData));
            RestartHost();
            Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut));
            Assert.Throws<COMException>(() => server.AS_Execute("dspProgramas", "commit", ref parameters, ref ownerData));
        }

        [Fact]
        public void FaultReachesTheCallerAsCOMExceptionWithItsText()
        {
            // Without Login, AppServerService faults, and its FaultException text becomes the
            // COMException message unchanged.
            COMException error = Assert.Throws<COMException>(() => server.AS_GetProviderNames());
            Assert.Equal("Sesion no iniciada: llame a ProgramLogin", error.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            // The class's Dispose calls server.Dispose a second time after this test.
            server.Dispose();
            object dataOut;
            Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut));
        }
    }
}
