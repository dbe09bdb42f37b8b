// Stand-in for the Kactus application server, which cannot be had here: a plain WCF service of
// IKBeGencpWCF that keeps provider records in memory and answers from its input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBeGencpBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusServer : IKBeGencpWCF
    {
        static readonly Dictionary<string, Dictionary<string, List<string>>> companies = new Dictionary<string, Dictionary<string, List<string>>>();
        static int processes;
        string user;
        string company = "";

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Kactus stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KactusServer));
            host.AddServiceEndpoint(typeof(IKBeGencpWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KBeGencpWCF");
            host.Open();
            return host;
        }

        static string Text(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : string.Join(",", items.Select(Text));
        }

        // Prints the call and, but for ProgramLogin, refuses it in a session that has not logged in.
        void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + " [" + user + "] " + string.Join(" | ", args.Select(Text)));
            if (user == null && operation != "ProgramLogin")
                throw new FaultException("Sesión no iniciada");
        }

        // Callers hold the lock on companies.
        List<string> Records(string provider)
        {
            if (!companies.ContainsKey(company)) companies[company] = new Dictionary<string, List<string>>();
            if (!companies[company].ContainsKey(provider)) companies[company][provider] = new List<string>();
            return companies[company][provider];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (companies) Records(ProviderName).Add(Text(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            lock (companies)
            {
                List<string> records = Records(ProviderName);
                List<string> taken = Count == -1 ? records.ToList() : records.Take(Count).ToList();
                RecsOut = taken.Count;
                return string.Join("\n", taken);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (companies)
                return companies.ContainsKey(company) ? string.Join(",", companies[company].Where(p => p.Value.Count > 0).Select(p => p.Key)) : "";
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            lock (companies) return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType);
            lock (companies) return Records(ProviderName).FirstOrDefault(r => r.StartsWith(Text(Row)));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params);
            lock (companies) Records(ProviderName).RemoveAll(r => r.StartsWith(CommandText));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN[0]);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(Text(pDataIN[0])) || string.IsNullOrEmpty(Text(pDataIN[1])))
            {
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            user = Text(pDataIN[0]);
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Programa no válido");
            Console.WriteLine("Salida del programa " + pStCodProg + " de " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Text(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = null;
            string statement = Text(pDataIN[0]);
            if (statement == "")
            {
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { statement };
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Progreso", pDataIn);
            pDataOut = null;
            pStError = null;
            int number = Convert.ToInt32(pDataIn[0]);
            if (number < 1 || number > processes)
            {
                pStError = "Proceso no existe";
                return 1;
            }
            pDataOut = new object[] { number, 100 };
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Procesar", pDataIn);
            pStError = null;
            pDataOut = new object[] { Interlocked.Increment(ref processes) };
            return 0;
        }
    }
}
