using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmPrtgeBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server in this process, on a port of its own,
    /// and drives KNmPrtge as the COM host does.
    /// </summary>
    public class KNmPrtgeTests : IDisposable
    {
        const string Name = "KNmPrtgeWCF";
        /// <summary>
        /// The text expected after the exception's type name when a lost session is reported. The
        /// gap between the two differs by method: none for AS_ApplyUpdates and Generic, and two
        /// spaces for EjecutarSQL and BuscarFechaServidor.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        static int lastPort = 18730;
        /// <summary>
        /// Each instance takes the next port, so the first test listens on localhost:18731 and the
        /// next on 18732, and no two tests in a run share an address.
        /// </summary>
        readonly string server = "localhost:" + Interlocked.Increment(ref lastPort);
        readonly KNmPrtge appServer = new KNmPrtge();
        ServiceHost host;
        object dataOut;
        string error;

        public KNmPrtgeTests() { host = AppServer.KNmPrtgeWCF.Open(server, Name); }

        public void Dispose() { host.Abort(); }

        int LogIn(string user)
        {
            appServer.Set_Appserver(server, Name);
            return appServer.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
        }

        void LogIn() { Assert.Equal(0, LogIn("ana")); }

        // The server goes away and a new one listens at the same address: the old channel is lost.
        void Restart()
        {
            host.Abort();
            host = AppServer.KNmPrtgeWCF.Open(server, Name);
        }

        /// <summary>
        /// Leaves KNmPrtge logged in on a channel whose server-side session no longer exists, so
        /// its next call meets a lost session.
        /// </summary>
        void BreakSession()
        {
            LogIn();
            Restart();
        }

        [Fact]
        public void ACallBeforeSetAppserverIsACOMException()
        {
            Assert.Throws<COMException>(() => appServer.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginAcceptsAUserAndRefusesAnEmptyOne()
        {
            Assert.Equal(0, LogIn("ana"));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, LogIn(""));
            Assert.Equal("ProgramLogin: the user is empty", error);
        }

        [Fact]
        public void MidasCallsWriteAndReadThroughTheServer()
        {
            LogIn();
            Midas.IAppServer midas = appServer;
            byte[] packet = { 1, 2, 3 };
            object owner = "owner", prms = DBNull.Value;
            int errors, records;

            Assert.Same(DBNull.Value, midas.AS_ApplyUpdates("Clients", packet, -1, out errors, ref owner));
            Assert.Equal(packet, midas.AS_GetRecords("Clients", -1, out records, 0, null, ref prms, ref owner));
            Assert.Equal(1, records);
            // prms went in as DBNull.Value and is expected back as an empty string.
            Assert.Equal("", prms);
            Assert.Contains("Clients", ((string)midas.AS_GetProviderNames()).Split(','));
            Assert.Equal("owner", midas.AS_GetParams("Clients", ref owner));
            Assert.Equal(packet, midas.AS_RowRequest("Clients", packet, 0, ref owner));
            Assert.Equal("", midas.AS_DataRequest("Clients", DBNull.Value));
            midas.AS_Execute("Clients", "select 1", ref prms, ref owner);
            Assert.Equal("select 1", owner);
        }

        [Fact]
        public void GeneralCallsReturnWhatTheServerComputed()
        {
            LogIn();
            Assert.Equal(2, appServer.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
            Assert.Equal(1, appServer.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.InRange(appServer.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            appServer.ActualizarSalidas("PRG01");
            appServer.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "PRG01" }, dataOut);
            Assert.Equal(3, appServer.GenerarRMT(new object[] { "a", "b", "c" }));
            appServer.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(0, appServer.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            new KNmPrtge().Dispose();
            LogIn();
            appServer.Dispose();
            Assert.Throws<COMException>(() => appServer.Generic(new object[] { "a" }, out dataOut));
        }

        [Fact]
        public void AServerFaultReachesTheCallerWithItsText()
        {
            appServer.Set_Appserver(server, Name);
            object prms = "", owner = "";
            int records;
            COMException e = Assert.Throws<COMException>(() => appServer.AS_GetRecords("Clients", -1, out records, 0, "", ref prms, ref owner));
            Assert.Equal("AS_GetRecords: the session has not logged in", e.Message);
        }

        [Fact]
        public void AS_GetRecordsReconnectsAfterALostSession()
        {
            object prms = "", owner = "";
            int errors, records;
            LogIn();
            appServer.AS_ApplyUpdates("Lost", new byte[] { 4 }, -1, out errors, ref owner);
            Restart();
            Assert.Equal(new byte[] { 4 }, appServer.AS_GetRecords("Lost", -1, out records, 0, "", ref prms, ref owner));
        }

        // Under Mono a lost session shows up as a TimeoutException. The server may have run a call
        // that timed out, so it is not sent again: it is reported, and the next call runs on a new session.
        [Fact]
        public void AS_ApplyUpdatesThatTimesOutIsNotSentAgain()
        {
            object owner = "";
            int errors;
            BreakSession();
            COMException e = Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("Applied", new byte[] { 5 }, -1, out errors, ref owner));
            Assert.Equal("System.TimeoutException" + Inactivity, e.Message);
            // The same call now succeeds, so the failed attempt left KNmPrtge on a new, logged-in
            // session.
            Assert.Same(DBNull.Value, appServer.AS_ApplyUpdates("Applied", new byte[] { 5 }, -1, out errors, ref owner));
            Assert.Equal(0, errors);
        }

        [Fact]
        public void EjecutarSQLThatTimesOutIsNotSentAgain()
        {
            BreakSession();
            COMException e = Assert.Throws<COMException>(() => appServer.EjecutarSQL(new object[] { "update t" }, out dataOut, out error));
            Assert.Equal("System.TimeoutException  " + Inactivity, e.Message);
            Assert.Equal(0, appServer.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 2" }, dataOut);
        }

        [Fact]
        public void OtherCallsReportALostSession()
        {
            BreakSession();
            COMException e = Assert.Throws<COMException>(() => appServer.Generic(new object[] { "a" }, out dataOut));
            // The pattern accepts any System exception type, as these tests do not pin the type a
            // lost session raises.
            Assert.Matches(@"^System\.[\w.]+Exception" + Inactivity + "$", e.Message);
            BreakSession();
            e = Assert.Throws<COMException>(() => appServer.BuscarFechaServidor());
            Assert.Matches(@"^System\.[\w.]+Exception  " + Inactivity + "$", e.Message);
            BreakSession();
            object prms = "", owner = "";
            Assert.Throws<COMException>(() => appServer.AS_Execute("Clients", "select 1", ref prms, ref owner));
        }

        [Fact]
        public void AReconnectWhoseLoginIsRefusedIsACOMException()
        {
            object prms = "", owner = "";
            int records;
            LogIn();
            Assert.Equal(1, LogIn(""));
            Restart();
            COMException e = Assert.Throws<COMException>(() => appServer.AS_GetRecords("Clients", -1, out records, 0, "", ref prms, ref owner));
            Assert.Equal("ProgramLogin: the user is empty", e.Message);
        }

        [Fact]
        public void ProgramLoginReportsAServerThatHasGoneAway()
        {
            LogIn();
            host.Abort();
            // With the host aborted and not reopened, ProgramLogin still returns 0. The failure is
            // expected as dataOut 0 and a non-empty error instead of an exception.
            Assert.Equal(0, appServer.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ValuesThatAreNotArraysFailTheCasts()
        {
            LogIn();
            // A string where an object array is expected escapes AS_DataRequest and Generic as a
            // plain InvalidCastException, while ProgramLogin is expected to turn it into a
            // COMException.
            Assert.Throws<InvalidCastException>(() => appServer.AS_DataRequest("Clients", "x"));
            Assert.Throws<InvalidCastException>(() => appServer.Generic("x", out dataOut));
            Assert.Throws<COMException>(() => appServer.ProgramLogin("x", out dataOut, out error));
        }
    }
}
