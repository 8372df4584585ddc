// Stand-in for the application server that KNmPrtge reaches over WCF: the real one is a whole
// host program that can't be had here. It serves the shared contract at net.tcp://{arg 1}/{arg 2},
// prints each call, and answers from what it is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPrtgeBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmPrtgeWCF : IKNmPrtgeWCF
    {
        // The providers' data, one store for the whole process.
        static readonly Dictionary<string, object> providers = new Dictionary<string, object>();
        string user;
        string company;

        static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("AppServer listening at net.tcp://{0}/{1}", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Hosts the service at net.tcp://{server}/{name}, with the binding of ServiceWrapper.</summary>
        public static ServiceHost Open(string server, string name)
        {
            ServiceHost host = new ServiceHost(typeof(KNmPrtgeWCF));
            host.AddServiceEndpoint(typeof(IKNmPrtgeWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + server + "/" + name);
            host.Open();
            return host;
        }

        static string Show(object value)
        {
            if (value is object[]) return "{" + string.Join(", ", ((object[])value).Select(Show)) + "}";
            if (value is byte[]) return ((byte[])value).Length + " bytes";
            return value == null ? "null" : value.ToString();
        }

        // Prints the call, and faults it when the session has not logged in.
        void Received(string operation, params object[] values)
        {
            Console.WriteLine("{0}({1})", operation, string.Join(", ", values.Select(Show)));
            if (user == null) throw new FaultException(operation + ": the session has not logged in");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin({0})", Show(pDataIN));
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "ProgramLogin: the user is empty";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers) providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object data;
            lock (providers) providers.TryGetValue(ProviderName, out data);
            RecsOut = data == null ? 0 : 1;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest", ProviderName, Data);
            return Data[0];
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            lock (providers) return string.Join(",", providers.Where(p => p.Value != null).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor()");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", pDataIN);
            company = (string)pDataIN[0];
            Console.WriteLine("company: " + company);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
