/*
 * Runs KNmPrdju end to end against AppService hosted in the test process over net.tcp. Each test
 * checks what the COM caller sees: returned values, out and ref arguments, and COMExceptions.
 * xUnit builds a new instance for each test, so each test gets its own port, host and KNmPrdju,
 * and Dispose tears them down. AppService keeps its provider records and updated program codes in
 * static fields, so they outlive Restart and other tests. The tests therefore use distinct
 * provider names and check UpdatedPrograms with Contains. Restart and ConnectThenLose drop the
 * service's sessions on purpose, to drive the lost-connection and re-login paths.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmPrdjuBD.Tests
{
    /// <summary>
    /// Drives KNmPrdju as its COM caller does, against the stand-in service started in-process on
    /// a free port of localhost.
    /// </summary>
    public class KNmPrdjuTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KNmPrdju server = new KNmPrdju();

        public KNmPrdjuTests()
        {
            // Binding to port 0 lets the system pick a free loopback port, and the listener is
            // stopped at once so AppService can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppService.Start(port);
            server.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            server.Dispose();
            // Abort also works on a host that a test has already aborted, and it does not wait for
            // open sessions.
            host.Abort();
        }

        object[] Login(string user)
        {
            object output; string error;
            // For a nonempty user AppService answers 0 with { user, session id }, and any other
            // result fails the calling test here.
            Assert.Equal(0, server.ProgramLogin(new object[] { user, "secret" }, out output, out error));
            return (object[])output;
        }

        [Fact]
        public void ProgramLoginReturnsUserAndSessionOrTheRefusal()
        {
            object[] session = Login("ana");
            Assert.Equal("ana", session[0]);
            Assert.False(string.IsNullOrEmpty((string)session[1]));

            object output; string error;
            // An empty user is refused with result 1, and the service's text comes through as the
            // error.
            Assert.Equal(1, server.ProgramLogin(new object[] { "", "secret" }, out output, out error));
            Assert.Equal("Login refused: no user given", error);
        }

        [Fact]
        public void ProviderCallsStoreReadAndRemoveRecords()
        {
            Login("ana");
            object owner = null; int errors;
            // AppService returns null from AS_ApplyUpdates, and the caller is expected to see
            // DBNull.Value instead.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clients", "1;Ana", 0, out errors, ref owner));
            Assert.Equal(0, errors);
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clients", "2;Luis", 0, out errors, ref owner));

            object parameters = DBNull.Value; int count;
            // A Count of -1 takes every record, joined with newlines in the order they were
            // applied.
            Assert.Equal("1;Ana\n2;Luis", server.AS_GetRecords("clients", -1, out count, 0, null, ref parameters, ref owner));
            Assert.Equal(2, count);
            // Params went in as DBNull.Value and comes back as a one-element array holding an
            // empty string; Generic and AS_DataRequest below show the same conversion of DBNull.
            Assert.Equal(new object[] { "" }, (object[])parameters);

            Assert.Contains("clients", ((string)server.AS_GetProviderNames()).Split('\n'));
            Assert.Equal(2, server.AS_GetParams("clients", ref owner));
            // Rows are zero-based, so row 1 is the second record applied.
            Assert.Equal("2;Luis", server.AS_RowRequest("clients", 1, 0, ref owner));
            // DBNull is sent as { "" }, which AppService joins with commas into an empty string.
            Assert.Equal("", server.AS_DataRequest("clients", DBNull.Value));
            Assert.Equal("a,b", server.AS_DataRequest("clients", new object[] { "a", "b" }));

            object removed = null;
            // AS_Execute removes every record containing the command text and returns the count
            // through Params. Only "1;Ana" matches, so 1 is removed and 1 record remains.
            server.AS_Execute("clients", "Ana", ref removed, ref owner);
            Assert.Equal(1, removed);
            Assert.Equal(1, server.AS_GetParams("clients", ref owner));
        }

        [Fact]
        public void SessionCallsUseTheCompanyAndTheirInput()
        {
            Login("ana");
            server.AsignaEmpresa(new object[] { "ACME" });
            object paths;
            // AppService builds company/program?params for each program and ignores the user type
            // and code, so NOM01 gives ACME/NOM01?x=1.
            server.BuscarPathProgramaArreglo(new object[] { "NOM01", "CON02" }, "x=1", "A", "ana", out paths);
            Assert.Equal(new object[] { "ACME/NOM01?x=1", "ACME/CON02?x=1" }, (object[])paths);

            server.ActualizarSalidas("NOM99");
            // Contains rather than Equal, because UpdatedPrograms is static and may hold codes
            // from other tests.
            Assert.Contains("NOM99", AppService.UpdatedPrograms);
            Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));

            object output;
            // DBNull is sent as { "" }, so Generic counts one element and echoes it back.
            Assert.Equal(1, server.Generic(DBNull.Value, out output));
            Assert.Equal(new object[] { "" }, (object[])output);
            Assert.Equal(2, server.Generic(new object[] { "x", 7 }, out output));
            Assert.Equal(new object[] { "x", 7 }, (object[])output);

            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void SqlAndProcessCalls()
        {
            Login("ana");
            object output; string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "UPDATE T SET A = 1" }, out output, out error));
            Assert.Equal(new object[] { "UPDATE T SET A = 1" }, (object[])output);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out output, out error));
            Assert.Equal("Empty SQL statement", error);

            Assert.Equal(0, server.Procesar(new object[] { "payroll" }, out output, out error));
            // Each Progreso adds 50 to the session's progress and caps it at 100, so the calls
            // give 0, 50 and then 100.
            Assert.Equal(50, server.Progreso(new object[] { "payroll" }, out output, out error));
            Assert.Equal(100, server.Progreso(new object[] { "payroll" }, out output, out error));
            Assert.Equal(new object[] { "payroll", 100 }, (object[])output);
        }

        [Fact]
        public void FaultsAndLostConnectionsReachTheCaller()
        {
            object output; string error;
            // Without a login AppService throws a FaultException, and the caller is expected to
            // get it as a COMException carrying the same message.
            COMException fault = Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out output));
            Assert.Equal("No user has logged in to this session", fault.Message);

            host.Abort();
            // With the host gone, a failed login is reported as result 1 with an error text, not
            // as an exception.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "secret" }, out output, out error));
            Assert.False(string.IsNullOrEmpty(error));
            ConnectThenLose();
            // A lost connection during Procesar gives 0 with an error text.
            Assert.Equal(0, server.Procesar(new object[] { "payroll" }, out output, out error));
            Assert.False(string.IsNullOrEmpty(error));
            ConnectThenLose();
            // Other calls on a lost connection throw, and the message ends with the fixed re-login
            // notice checked below.
            COMException lost = Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out output));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", lost.Message);
        }

        [Fact]
        public void LostConnectionsReconnectAndLogInAgain()
        {
            object[] first = Login("ana");
            object owner = null, parameters = DBNull.Value, output; int count; string error;
            // The record goes into the static Providers, so it survives Restart, and later reads
            // show whether writes made after a drop took effect.
            server.AS_ApplyUpdates("reconnect", "1;Ana", 0, out count, ref owner);
            Assert.Equal(0, server.Procesar(new object[] { "payroll" }, out output, out error));
            Assert.Equal(50, server.Progreso(new object[] { "payroll" }, out output, out error));

            Restart();
            // After Restart the old session is gone, and AppService refuses any call without a
            // login. This record coming back therefore shows that KNmPrdju reconnected, logged in
            // again and retried the read.
            Assert.Equal("1;Ana", server.AS_GetRecords("reconnect", -1, out count, 0, null, ref parameters, ref owner));
            // g_data_out is private, so reflection reads the output of the automatic login: the
            // same user with a new session id.
            object[] again = (object[])typeof(KNmPrdju).GetField("g_data_out", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            Assert.Equal("ana", again[0]);
            Assert.NotEqual(first[1], again[1]);
            Restart();
            // For EjecutarSQL the call that meets the lost connection throws, but the reconnection
            // it triggers lets the very next call succeed.
            Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "DELETE FROM T" }, out output, out error));
            Assert.Equal(0, server.EjecutarSQL(new object[] { "DELETE FROM T" }, out output, out error));
            Restart();
            // The result is 50, not 100, because the new session's progress starts at 0 and one
            // Progreso call gives 50.
            Assert.Equal(50, server.Progreso(new object[] { "payroll" }, out output, out error));
            Restart();
            // AS_ApplyUpdates on a lost connection throws and is not retried, so the next read
            // still finds only "1;Ana".
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("reconnect", "2;Luis", 0, out count, ref owner));
            Assert.Equal("1;Ana", server.AS_GetRecords("reconnect", -1, out count, 0, null, ref parameters, ref owner));
        }

        [Fact]
        public void ReconnectThrowsWhenTheNewLoginIsRefused()
        {
            Login("ana");
            object output; string error;
            // The reconnection is expected to log in with this latest, refused input rather than
            // with the earlier successful one.
            Assert.Equal(1, server.ProgramLogin(new object[] { "", "secret" }, out output, out error));
            Restart();
            COMException refused = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "DELETE FROM T" }, out output, out error));
            // The refusal text from the automatic login comes through as the exception message.
            Assert.Equal("Login refused: no user given", refused.Message);
        }

        /// <summary>Under Mono, only the first call on a channel whose service went away fails as a
        /// lost connection (a TimeoutException); later ones fail with an IOException. So each case
        /// of a lost connection gets a channel of its own.</summary>
        void ConnectThenLose()
        {
            Restart();
            // A fresh Set_Appserver gives a new channel, because the previous one has already
            // failed once.
            server.Set_Appserver("localhost", port.ToString());
            // Logging in first means the next call meets the lost connection rather than the
            // service's no-user fault.
            Login("ana");
            host.Abort();
        }

        void Restart()
        {
            // Abort drops every session of the old host. The new host on the same port starts with
            // no logged-in users but keeps the same static records.
            host.Abort();
            host = AppService.Start(port);
        }
    }
}
