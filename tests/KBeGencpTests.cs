using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using KBeGencpBD;
using Xunit;

namespace KBeGencpBD.Tests
{
    public class KBeGencpTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so port is already set when Start
        /// uses it.
        /// </summary>
        readonly int port = FreePort();
        readonly ServiceHost host;

        public KBeGencpTests()
        {
            host = KactusServer.KactusServer.Start(port);
        }

        public void Dispose()
        {
            // Abort, unlike Close, ends the host at once without waiting for open sessions to
            // finish.
            host.Abort();
        }

        static int FreePort()
        {
            // Binding port 0 lets the OS pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped so that the service host can bind that same port.
            listener.Stop();
            return free;
        }

        KBeGencp Connect()
        {
            KBeGencp client = new KBeGencp();
            client.Set_Appserver("localhost", port.ToString());
            return client;
        }

        KBeGencp Login(string company)
        {
            KBeGencp client = Connect();
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error));
            client.AsignaEmpresa(new object[] { company });
            return client;
        }

        static void Apply(KBeGencp client, string provider, params string[] records)
        {
            object ownerData = null;
            int errors;
            foreach (string record in records)
            {
                Assert.Equal(DBNull.Value, client.AS_ApplyUpdates(provider, record, 0, out errors, ref ownerData));
                Assert.Equal(0, errors);
            }
        }

        // The client's WCF channel, which KBeGencp keeps in its private field com.
        static object Channel(KBeGencp client)
        {
            return typeof(KBeGencp).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
        }

        static object Get(KBeGencp client, string provider, int count, out int recsOut)
        {
            object parameters = DBNull.Value, ownerData = null;
            object records = client.AS_GetRecords(provider, count, out recsOut, 0, null, ref parameters, ref ownerData);
            // Params goes in as DBNull.Value and must come back as "".
            Assert.Equal("", parameters);
            return records;
        }

        [Fact]
        public void LoginReturnsTheUserOrTheError()
        {
            KBeGencp client = Connect();
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);

            Assert.Equal(1, Connect().ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void RecordsAppliedComeBackCountedWithDBNullParamsCleared()
        {
            KBeGencp client = Login("records");
            Apply(client, "Empleados", "1 Ana", "2 Luis");
            int recsOut;
            // Count -1 takes all records, joined by newlines in the order they were written, and
            // count 1 takes only the first.
            Assert.Equal("1 Ana\n2 Luis", Get(client, "Empleados", -1, out recsOut));
            Assert.Equal(2, recsOut);
            Assert.Equal("1 Ana", Get(client, "Empleados", 1, out recsOut));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void ProviderNamesAndParams()
        {
            KBeGencp client = Login("providers");
            Apply(client, "Cargos", "A", "B");
            Apply(client, "Areas", "C");
            object ownerData = null;
            // The expected order is the order in which the providers were first written, and
            // AS_GetParams answers with the provider's record count, 2 here.
            Assert.Equal("Cargos,Areas", client.AS_GetProviderNames());
            Assert.Equal(2, client.AS_GetParams("Cargos", ref ownerData));
        }

        [Fact]
        public void RowAndDataRequests()
        {
            KBeGencp client = Login("requests");
            Apply(client, "Empleados", "1 Ana", "2 Luis");
            object ownerData = null;
            // AS_RowRequest returns the first record that starts with the row's text, so "2"
            // matches "2 Luis", while "9" matches nothing and gives null.
            Assert.Equal("2 Luis", client.AS_RowRequest("Empleados", "2", 0, ref ownerData));
            Assert.Null(client.AS_RowRequest("Empleados", "9", 0, ref ownerData));
            Assert.Equal("a,b", client.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            Assert.Equal("", client.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void ExecuteRemovesMatchingRecords()
        {
            KBeGencp client = Login("execute");
            Apply(client, "Empleados", "1 Ana", "2 Luis", "1 Eva");
            object parameters = "", ownerData = null;
            // Every record starting with "1" is removed, here "1 Ana" and "1 Eva", which leaves
            // only "2 Luis".
            client.AS_Execute("Empleados", "1", ref parameters, ref ownerData);
            int recsOut;
            Assert.Equal("2 Luis", Get(client, "Empleados", -1, out recsOut));
        }

        [Fact]
        public void GenericAndRmt()
        {
            KBeGencp client = Login("generic");
            object dataOut;
            Assert.Equal(2, client.Generic(new object[] { "x", 5 }, out dataOut));
            Assert.Equal(new object[] { "x", 5 }, dataOut);
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void ServerDate()
        {
            DateTime date = Login("date").BuscarFechaServidor();
            // The one-minute window allows for the time between the server's reading of the clock
            // and this one.
            Assert.InRange(date, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramExitsAndPaths()
        {
            KBeGencp client = Login("programs");
            client.ActualizarSalidas("NOMINA");
            Assert.Contains("Programa no válido", Assert.Throws<COMException>(() => client.ActualizarSalidas("")).Message);
            object dataOut;
            client.BuscarPathProgramaArreglo(new object[] { "NOMINA", "RRHH" }, "-a", "ADM", "ana", out dataOut);
            // Each path is type, user and program joined by "/", then ".exe " and the parameters,
            // so "ADM", "ana", "NOMINA" and "-a" give "ADM/ana/NOMINA.exe -a".
            Assert.Equal(new object[] { "ADM/ana/NOMINA.exe -a", "ADM/ana/RRHH.exe -a" }, dataOut);
        }

        [Fact]
        public void RecordsAreKeptPerCompany()
        {
            // Each Login opens its own session, and the third one, back on company "01", sees only
            // the record written under "01" and not the one under "02".
            Apply(Login("01"), "Sedes", "Bogotá");
            Apply(Login("02"), "Sedes", "Cali");
            int recsOut;
            Assert.Equal("Bogotá", Get(Login("01"), "Sedes", -1, out recsOut));
        }

        [Fact]
        public void Sql()
        {
            KBeGencp client = Login("sql");
            object dataOut;
            string error;
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia vacía", error);
        }

        [Fact]
        public void ProcessAndProgress()
        {
            KBeGencp client = Login("process");
            object dataOut;
            string error;
            Assert.Equal(0, client.Procesar(new object[] { "CIERRE" }, out dataOut, out error));
            // Procesar numbers processes from a counter that all sessions share, so the test uses
            // the number it got back rather than assuming 1. Then -1 falls below the valid range
            // of 1 to the count.
            object number = ((object[])dataOut)[0];
            Assert.Equal(0, client.Progreso(new object[] { number }, out dataOut, out error));
            Assert.Equal(new object[] { number, 100 }, dataOut);
            Assert.Equal(1, client.Progreso(new object[] { -1 }, out dataOut, out error));
            Assert.Equal("Proceso no existe", error);
        }

        [Fact]
        public void CallBeforeLoginIsRefused()
        {
            Assert.Contains("Sesión no iniciada", Assert.Throws<COMException>(() => Connect().BuscarFechaServidor()).Message);
        }

        [Fact]
        public void GetRecordsLogsInAgainAfterTheServerRestarts()
        {
            // Company "" is also the company that a new session on the restarted host starts with,
            // and the static store keeps "1 Ana" across the restart. The new session has no user,
            // so Get succeeds only if the client logs in again.
            KBeGencp client = Login("");
            Apply(client, "Reinicio", "1 Ana");
            // The first host is aborted and a second one is opened on the same port, so the
            // client's existing channel now reaches a new service instance.
            host.Abort();
            using (ServiceHost restarted = KactusServer.KactusServer.Start(port))
            {
                int recsOut;
                Assert.Equal("1 Ana", Get(client, "Reinicio", -1, out recsOut));
                restarted.Abort();
            }
        }

        [Fact]
        public void WritesWhoseReplyTimesOutAreNotSentAgain()
        {
            KBeGencp client = Login("timeout");
            ((IContextChannel)Channel(client)).OperationTimeout = TimeSpan.FromSeconds(1);
            object records = typeof(KactusServer.KactusServer).GetField("companies", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ManualResetEvent held = new ManualResetEvent(false);
            Thread holder = new Thread(() => { lock (records) { held.Set(); Thread.Sleep(5000); } });
            holder.Start();
            // Waiting on held makes sure the lock is taken before the write is sent.
            held.WaitOne();

            // The server waits on the records lock past the client's timeout; the session stays busy, so EjecutarSQL times out too.
            Assert.Throws<COMException>(() => Apply(client, "Empleados", "1 Ana"));
            object dataOut;
            string error;
            Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "UPDATE" }, out dataOut, out error));
            // Joining lets the hold end before the test does, so the lock is free again for other
            // tests.
            holder.Join();
        }

        [Fact]
        public void DisposeClosesAnOpenChannelAndAbortsAFaultedOne()
        {
            KBeGencp open = Login("dispose");
            open.Dispose();
            // After Dispose the channel is closed, so a further call fails with a COMException.
            Assert.Throws<COMException>(() => open.BuscarFechaServidor());

            // Mono leaves a channel open when its server drops, so the channel behind Mono's proxy is faulted by hand.
            KBeGencp faulted = Login("dispose");
            object proxy = Channel(faulted);
            object realProxy = RemotingServices.GetRealProxy(proxy);
            // Reflection reaches the private channel field of Mono's proxy and then calls
            // CommunicationObject's non-public Fault method on it.
            object channel = realProxy.GetType().GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(realProxy);
            typeof(CommunicationObject).GetMethod("Fault", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(channel, null);
            Assert.Equal(CommunicationState.Faulted, ((IClientChannel)proxy).State);
            // The test has no catch around this call, so Dispose on a faulted channel must not
            // throw.
            faulted.Dispose();
        }
    }
}
