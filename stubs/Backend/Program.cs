// Stand-in for the back-end service behind IKBeGesieWCF, which is not available here. It answers
// each call from the request it receives and writes one line per call.
using System;
using System.Linq;
using System.ServiceModel;
using KBeGesieBD.ServiceReference;

namespace Backend
{
    // Mono passes a fault's reason on to the client only when exception details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class BackendService : IKBeGesieWCF
    {
        private bool loggedIn;

        /// <summary>
        /// Opens the service on this machine at net.tcp://localhost:{port}/IKBeGesieWCF.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(BackendService));
            host.AddServiceEndpoint(typeof(IKBeGesieWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKBeGesieWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("listening on port " + args[0]);
            Console.In.ReadToEnd();
            host.Close();
        }

        private static string Log(string operation, params object[] args)
        {
            string line = operation + "(" + string.Join(", ", args.Select(Text)) + ")";
            Console.WriteLine(line);
            return line;
        }

        /// <summary>
        /// Logs the call and returns its line. The session must have logged in, and neither the
        /// first argument nor any array given may be empty.
        /// </summary>
        private string Call(string operation, params object[] args)
        {
            string line = Log(operation, args);
            if (!loggedIn)
                throw new FaultException(operation + ": the session has not logged in");
            if ((args.Length > 0 && (args[0] == null || "".Equals(args[0]))) || args.Any(a => a is object[] && ((object[])a).Length == 0))
                throw new FaultException(operation + ": an empty argument was given");
            return line;
        }

        private static string Text(object value)
        {
            if (value is string)
                return "\"" + value + "\"";
            object[] array = value as object[];
            return array == null ? Convert.ToString(value ?? "null") : "[" + string.Join(", ", array.Select(Text)) + "]";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = user == "" ? null : new object[] { user };
            pStError = user == "" ? "No user was given" : "";
            loggedIn = user != "";
            return loggedIn ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string line = Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return line;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Call("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return Call("AS_GetProviderNames");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Call("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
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
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
