// Stand-in of the application server, not the real one: it hosts the IKNmECoPRWCF contract so that
// KNmECoPR can run here. Each answer is made from what the call received and from the session.
using KactusDiscovery;
using KNmECoPRBD.ServiceReference;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace KNmECoPRWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class StandIn : IKNmECoPRWCF
    {
        object[] login;
        object[] empresa;

        static string Show(object value)
        {
            object[] array = value as object[];
            return array != null ? "[" + string.Join(", ", array.Select(Show)) + "]" : value == null ? "null" : value.ToString();
        }

        /// <summary>
        /// Writes the call on standard output and refuses it when no login opened the session.
        /// </summary>
        void Open(string operation, params object[] received)
        {
            Console.WriteLine(operation + " " + Show(received));
            if (login == null)
                throw new FaultException("No hay una sesión abierta, ingrese nuevamente");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Show(pDataIN[0]));
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            login = pDataIN;
            pDataOUT = new object[] { pDataIN[0], OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Open("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Open("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Open("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Open("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[] { pArrPrograma, pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Open("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Open("AsignaEmpresa", pDataIN);
            empresa = pDataIN;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Open("EjecutarSQL", pDataIN);
            pDataOUT = new object[] { pDataIN, empresa };
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_GetProviderNames()
        {
            Open("AS_GetProviderNames");
            return "Empresa " + Show(empresa);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Open("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return new object[] { ProviderName, Count, Options, CommandText, Params, OwnerData };
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Open("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            OwnerData = new object[] { ProviderName, Delta, MaxErrors, OwnerData };
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Open("AS_DataRequest", ProviderName, Data);
            return new object[] { ProviderName, Data };
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Open("AS_GetParams", ProviderName, OwnerData);
            return new object[] { ProviderName, OwnerData };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Open("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return new object[] { ProviderName, Row, RequestType, OwnerData };
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Open("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = new object[] { ProviderName, CommandText, Params, OwnerData };
        }

        /// <summary>
        /// Listens on net.tcp://localhost:{port}/IKNmECoPRWCF, the port given as the first argument,
        /// until the process is stopped.
        /// </summary>
        static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(StandIn));
            // Mono's listener can miss a connection that comes while it starts to accept, and only
            // looks again after the receive timeout (10 minutes by default); idle sessions stay open.
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmECoPRWCF), new NetTcpBinding(SecurityMode.None) { ReceiveTimeout = TimeSpan.FromSeconds(2) },
                "net.tcp://localhost:" + args[0] + "/IKNmECoPRWCF");
            KnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            Console.WriteLine("Listening on " + endpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
