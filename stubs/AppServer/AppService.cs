// Stand-in for the remote application service, the maker's application server, which can't be
// had here. It implements the library's contract over net.tcp on localhost and keeps its state in
// memory: per session the user, company and running process; shared, the providers' records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmPrdjuBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IAppServiceContract
    {
        /// <summary>Providers shared by all sessions: each a named list of records.</summary>
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        /// <summary>Program codes that ActualizarSalidas recorded as updated.</summary>
        public static readonly List<string> UpdatedPrograms = new List<string>();

        readonly string sessionId = Guid.NewGuid().ToString();
        string user;
        string company;
        string process;
        int progress;

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppService));
            host.AddServiceEndpoint(typeof(IAppServiceContract), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            ServiceHost host = Start(port);
            Console.WriteLine("AppServer listening on net.tcp://localhost:" + port + "/ (Enter stops it)");
            Console.ReadLine();
            host.Close();
        }

        void RequireUser()
        {
            if (user == null) throw new FaultException("No user has logged in to this session");
        }

        static List<string> Records(string provider)
        {
            List<string> records;
            return Providers.TryGetValue(provider ?? "", out records) ? records : new List<string>();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string newUser = pDataIN == null || pDataIN.Length == 0 ? null : Convert.ToString(pDataIN[0]);
            if (string.IsNullOrEmpty(newUser))
            {
                pDataOUT = new object[0];
                pStError = "Login refused: no user given";
                return 1;
            }
            user = newUser;
            pDataOUT = new object[] { user, sessionId };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireUser();
            company = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireUser();
            lock (UpdatedPrograms) UpdatedPrograms.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireUser();
            pDataOUT = pArrPrograma.Select(program => (object)(company + "/" + program + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireUser();
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireUser();
            pDataOUT = pDataIN;
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireUser();
            pDataOUT = pDataIN;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Empty SQL statement";
                return 1;
            }
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            RequireUser();
            process = Convert.ToString(pDataIn[0]);
            progress = 0;
            pDataOut = new object[] { process, progress };
            pStError = "";
            return progress;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            RequireUser();
            progress = Math.Min(progress + 50, 100);
            pDataOut = new object[] { process, progress };
            pStError = "";
            return progress;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireUser();
            lock (Providers)
            {
                List<string> records;
                if (!Providers.TryGetValue(ProviderName ?? "", out records)) Providers[ProviderName ?? ""] = records = new List<string>();
                records.Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireUser();
            lock (Providers)
            {
                IEnumerable<string> found = Records(ProviderName).Where(record => record.Contains(CommandText ?? ""));
                List<string> records = (Count < 0 ? found : found.Take(Count)).ToList();
                RecsOut = records.Count;
                return string.Join("\n", records);
            }
        }

        public object AS_GetProviderNames()
        {
            RequireUser();
            lock (Providers) return string.Join("\n", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireUser();
            lock (Providers) return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireUser();
            lock (Providers) return Records(ProviderName)[Convert.ToInt32(Row)];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireUser();
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireUser();
            lock (Providers) Params = Records(ProviderName).RemoveAll(record => record.Contains(CommandText ?? ""));
        }
    }
}
