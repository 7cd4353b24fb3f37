using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace Ledger.Bridge.Tests
{
    /// <summary>
    /// Does a COM client's part against the stand-in: where a client creates the class by its
    /// ProgID, these tests create it directly.
    /// </summary>
    public class AppServerBridgeTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;
        private object owner;

        public AppServerBridgeTests(StandInServer server)
        {
            this.server = server;
        }

        private AppServerBridge Connect()
        {
            var bridge = new AppServerBridge();
            bridge.Set_Appserver("localhost", server.Port);
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out _, out _));
            return bridge;
        }

        private void Apply(IAppServer bridge, string provider, params object[][] rows)
        {
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates(provider, rows.ToArray<object>(), 0, out int errors, ref owner));
            Assert.Equal(0, errors);
        }

        private int OpenConnections()
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == int.Parse(server.Port) && c.State == TcpState.Established);
        }

        [Fact]
        public void LoginAnswersTheUserOrTheReason()
        {
            var bridge = new AppServerBridge();
            bridge.Set_Appserver("localhost", server.Port);
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out object data, out _));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "" }, out _, out string error));
            Assert.Equal("No user given", error);

            // Pointing the same bridge at the same server again and logging in must not leave one
            // more established connection than before.
            int open = OpenConnections();
            bridge.Set_Appserver("localhost", server.Port);
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out _, out _));
            Assert.Equal(open, OpenConnections());
        }

        [Fact]
        public void AppliedRowsComeBackFromGetRecords()
        {
            IAppServer bridge = Connect();
            Apply(bridge, "orders", new object[] { 1, "pen" }, new object[] { 2, "ink" });
            object parameters = DBNull.Value;
            var rows = bridge.AS_GetRecords("orders", -1, out int count, 0, null, ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { 1, "pen" }, new object[] { 2, "ink" } }, rows);
            Assert.Equal(2, count);
            Assert.Equal(new object[] { "" }, bridge.AS_GetParams("orders", ref owner));
            parameters = new object[] { "from", 3 };
            // Count 1 keeps only the first row, and the ref params must come back unchanged.
            bridge.AS_GetRecords("orders", 1, out count, 0, "", ref parameters, ref owner);
            Assert.Equal(new object[] { "from", 3 }, parameters);
        }

        [Fact]
        public void ProviderNamesAndRequestsFindTheRows()
        {
            IAppServer bridge = Connect();
            Apply(bridge, "lookup", new object[] { 1, "a" }, new object[] { "", "blank" }, new object[] { 1, "c" });
            Assert.Contains("lookup", ((string)bridge.AS_GetProviderNames()).Split(','));
            // Rows are matched on their first item, so key 1 finds the first and third rows, in
            // order.
            Assert.Equal(new object[] { new object[] { 1, "a" }, new object[] { 1, "c" } }, bridge.AS_DataRequest("lookup", new object[] { 1 }));
            Assert.Equal(new object[] { new object[] { "", "blank" } }, bridge.AS_DataRequest("lookup", DBNull.Value));
            Assert.Equal(new object[] { "", "blank" }, bridge.AS_RowRequest("lookup", new object[] { "" }, 0, ref owner));
        }

        [Fact]
        public void ExecuteKeepsNestedParams()
        {
            IAppServer bridge = Connect();
            Apply(bridge, "jobs", new object[] { 1 }, new object[] { 2 });
            object parameters = new object[] { new object[] { "from", 3 }, "to" };
            bridge.AS_Execute("jobs", "run", ref parameters, ref owner);
            Assert.Equal(parameters, bridge.AS_GetParams("jobs", ref owner));
        }

        [Fact]
        public void LoginSideCallsReachTheServer()
        {
            var bridge = Connect();
            Assert.Equal(2, bridge.Generic(new object[] { 1, "x" }, out object echoed));
            Assert.Equal(new object[] { 1, "x" }, echoed);
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            bridge.AsignaEmpresa(new object[] { "north" });
            // AsignaEmpresa sets the session's company, which BuscarPathProgramaArreglo puts
            // before each program code: "north" and "P1" give "north/P1".
            bridge.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "", "", out object paths);
            Assert.Equal(new object[] { "north/P1", "north/P2" }, paths);
            Assert.Equal(3, bridge.GenerarRMT(new object[] { 1, 2, 3 }));
            bridge.ActualizarSalidas("P1");
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "DELETE FROM t" }, out object taken, out _));
            Assert.IsType<int>(((object[])taken)[0]);
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "" }, out _, out string error));
            Assert.Equal("No statement given", error);
        }

        [Fact]
        public void ServerFaultsBecomeComExceptions()
        {
            IAppServer bridge = Connect();
            object parameters = DBNull.Value;
            var unknown = Assert.Throws<COMException>(() => bridge.AS_GetRecords("missing", -1, out _, 0, "", ref parameters, ref owner));
            Assert.Equal("Unknown provider missing", unknown.Message);

            var anonymous = new AppServerBridge();
            anonymous.Set_Appserver("localhost", server.Port);
            var refused = Assert.Throws<COMException>(() => anonymous.GenerarRMT(new object[] { 1 }));
            Assert.Equal("The session has not logged in", refused.Message);
        }

        [Fact]
        public void DroppedServerIsReconnectedWhereTheCodeRetries()
        {
            var bridge = Connect();
            // Each restart drops the session the bridge holds, so the next call only works if the
            // bridge reconnects.
            server.Restart();
            Apply(bridge, "after", new object[] { 1 }, new object[] { 2 });
            server.Restart();
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "UPDATE t" }, out object taken, out _));
            // The restarted process counts statements from zero, so this is its first: 1.
            Assert.Equal(new object[] { 1 }, taken);
            server.Restart();
            object parameters = null;
            // The third restart also lost the "after" rows, so this call fails whether or not it
            // is retried.
            Assert.Throws<COMException>(() => bridge.AS_Execute("after", "run", ref parameters, ref owner));

            var nowhere = new AppServerBridge();
            // Nothing listens on a freshly freed port, and login is expected to report that
            // through data 0 and an error text rather than by throwing.
            nowhere.Set_Appserver("localhost", StandInServer.FreePort());
            Assert.Equal(0, nowhere.ProgramLogin(new object[] { "ana" }, out object data, out string error));
            Assert.Equal(0, data);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            var bridge = Connect();
            bridge.Dispose();
            Assert.Throws<COMException>(() => bridge.GenerarRMT(new object[] { 1 }));
        }
    }
}
