/*
 * Exposes a session-based WCF service to COM clients. KNmECoPR implements a COM interface and
 * Midas.IAppServer by forwarding each call over one channel to the IKNmECoPRWCF contract, turning
 * COM values such as DBNull or single values into the object arrays the contract expects. A caller
 * must run Set_Appserver to build the channel and then ProgramLogin, whose input is kept so the
 * session can be rebuilt later. Service faults become COMException; on a lost connection or
 * timeout, some methods call InicializaServer to reopen the channel, log in again and retry the
 * call once, while others report the failure or an idle-time message. The channel, host, port and
 * login data are instance state shared by all methods.
 */
using KNmECoPRBD.ServiceReference;
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmECoPRBD
{
    #region Clase de comunicación con el COM+
    /// <summary>
    /// Methods COM clients reach by this interface; KNmECoPR implements each as a pass-through to
    /// the service operation of the same name.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("3DF337AF-BAC5-4A8C-B006-8A37CB3CCEB2")]
    public interface IKNmECoPR
    {
        /// <summary>
        /// Must run before any other call, since it creates the channel the other methods use.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Must follow Set_Appserver; its input is kept and replayed whenever the class reconnects.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual also exposes the Midas.IAppServer members and Dispose to COM through the class
    /// interface. One instance holds one channel and one login session.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    [GuidAttribute("0A43000A-B9B8-402E-8375-0BDCEF58F46E"), ProgIdAttribute("KNmECoPRBD.KNmECoPR")]
    public class KNmECoPR : IKNmECoPR,Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs; a call before that raises NullReferenceException, which
        /// the catch-all blocks turn into a COMException whose text starts with
        /// "System.NullReferenceException".
        /// </summary>
        IKNmECoPRWCF com;

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object data;
            // FaultException is caught first because it derives from CommunicationException; a
            // fault sent by the service is reported as is, with no reconnect.
            try
            {
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result becomes DBNull.Value, which COM interop passes as a Null variant
                // instead of Empty.
                return data == null ? DBNull.Value : data;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and login, then one retry. The retry runs inside a catch clause, so
                // its own exception leaves the method as raised, not as a COMException.
                InicializaServer();
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return data == null ? DBNull.Value : data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return data == null ? DBNull.Value : data;
            }
            catch (Exception bfe)
            {
                // The type name is joined to the message with no separator, giving text such as
                // "System.InvalidCastException" followed directly by the message.
                throw new COMException(bfe.GetType().FullName + bfe.Message);
            }
        }

        /// <summary>
        /// Data requests take this path; a lost connection or timeout triggers one reconnect and
        /// retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // DBNull parameters become "" and are then wrapped below, so the service gets the
            // array {""}.
            if (Params is DBNull) Params = "";

            object[] param;
            // The contract takes an object array: an array passes unchanged, any other value is
            // wrapped, e.g. Params = 5 is sent as {5}.
            if (Params is object[] && !(Params is DBNull))
                param = (object[])Params;
            else
            {
                param = new object[1];
                param[0] = Params;
            }
            object data;
            try
            {
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // The caller always gets Params back as an empty string; values the service writes
                // into param are not copied back.
                Params = "";
                return data;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + bfe.Message);
            }
        }

        /// <summary>
        /// The cast to object[] sits before the try, so a non-array Data raises
        /// InvalidCastException directly instead of a COMException. DBNull is sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datos;
            if (!(Data is DBNull))
                datos = (object[])Data;
            else
            {
                datos = new object[1];
                datos[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (TimeoutException tofe)
            {
                // A timeout here is reported as an idle session with no reconnect; only a
                // connection error triggers a retry.
                throw new COMException(tofe.GetType().FullName + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + bfe.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tofe)
            {
                throw new COMException(tofe.GetType().FullName + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + bfe.Message);
            }
        }

        /// <summary>
        /// Text reads: inactivity time was exceeded, please log in again. It is appended to an
        /// exception type name, e.g. "System.TimeoutException" then this text.
        /// </summary>
        private string IdleTimeMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tofe)
            {
                throw new COMException(tofe.GetType().FullName + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + bfe.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tofe)
            {
                throw new COMException(tofe.GetType().FullName + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + bfe.Message);
            }
        }

        /// <summary>
        /// Unlike the other provider methods, a connection error is only reported through its
        /// message; nothing reconnects.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (TimeoutException tofe)
            {
                throw new COMException(tofe.GetType().FullName + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + bfe.Message);
            }
        }

        /// <summary>
        /// The login opens the session the contract requires; later calls on the same channel
        /// depend on it.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so InicializaServer can replay the same login after
                // rebuilding the channel.
                g_data_in = p_data_in;
                Object[] pDataOUT;
                int returno = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return returno;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // Connection errors and timeouts do not throw here: the caller gets 0, an output
                // of boxed 0 and the error text.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (TimeoutException tofe)
            {
                p_data_out = 0;
                p_txtError = tofe.Message;
                return 0;
            }
            catch (Exception bfe)
            {
                // Unlike the other methods, the type name is left out and only the message is
                // passed on.
                throw new COMException(bfe.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes {""}; any other non-array value fails at the cast before the try.
        /// Connection errors and timeouts both give the idle-time message, with no retry.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINnew;
            if (pDataIN is DBNull)
            {
                pDataINnew = new object[1];
                pDataINnew[0] = "";
            }
            else
            {
                pDataINnew = (object[])pDataIN;
            }
            try
            {
                object[] pDataOUTnew;
                int returno = com.Generic(pDataINnew, out pDataOUTnew);
                pDataOUT = pDataOUTnew;
                return returno;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + IdleTimeMessage);
            }
            catch (TimeoutException tofe)
            {
                throw new COMException(tofe.GetType().FullName + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + bfe.Message);
            }
        }

        /// <summary>
        /// This method and the four after it never reconnect; connection errors and timeouts give
        /// the type name, two spaces and the idle-time message.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (TimeoutException tofe)
            {
                throw new System.Runtime.InteropServices.COMException(tofe.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + "  " + bfe.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (TimeoutException tofe)
            {
                throw new System.Runtime.InteropServices.COMException(tofe.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + "  " + bfe.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUTnew;
                // The cast is inside the try, so a non-array argument reaches the caller as a
                // COMException naming InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTnew);

                pDataOUT = pDataOUTnew;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (TimeoutException tofe)
            {
                throw new System.Runtime.InteropServices.COMException(tofe.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + "  " + bfe.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // A non-array pDataIN fails at this cast and is reported by the catch-all as a
                // COMException.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (TimeoutException tofe)
            {
                throw new System.Runtime.InteropServices.COMException(tofe.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + "  " + bfe.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same cast rule as GenerarRMT: a non-array argument becomes a COMException naming
                // InvalidCastException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (TimeoutException tofe)
            {
                throw new System.Runtime.InteropServices.COMException(tofe.GetType().FullName + "  " + IdleTimeMessage);
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + "  " + bfe.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates and AS_GetRecords, a lost connection or a timeout leads to a
        /// reconnect, a fresh login and one retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                object[] pObjOut;

                int returno = com.EjecutarSQL((object[])pDataIN, out pObjOut, out pStError);

                pDataOUT = pObjOut;

                return returno;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The output arrays are reassigned from the retried call, so the caller sees only
                // the second attempt's results.
                InicializaServer();

                object[] pObjOut;

                int returno = com.EjecutarSQL((object[])pDataIN, out pObjOut, out pStError);

                pDataOUT = pObjOut;

                return returno;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] pObjOut;

                int returno = com.EjecutarSQL((object[])pDataIN, out pObjOut, out pStError);

                pDataOUT = pObjOut;

                return returno;
            }
            catch (Exception bfe)
            {
                throw new COMException(bfe.GetType().FullName + "  " + bfe.Message);
            }
        }

        /// <summary>
        /// The last login input, replayed by InicializaServer; null if ProgramLogin has not run.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of a replayed login; only g_Txterror is read, as the
        /// exception message.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Kept by Set_Appserver so InicializaServer can rebuild the channel to the same endpoint.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// COM creation by ProgId needs this public parameterless constructor; the instance has no
        /// channel until Set_Appserver runs.
        /// </summary>
        public KNmECoPR()
        {

        }

        /// <summary>
        /// Rebuilds the session in order: new channel to the stored endpoint first, then the stored
        /// login, since the new channel starts without a session.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // Only a result of 1 counts as a failed login, and its error text becomes the
            // COMException message; any other result lets the caller go on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Also called from InicializaServer with the stored values, so each reconnect passes
        /// through here.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Each call replaces the channel. The previous one is released as Dispose does (aborted
            // when faulted, as after a connection loss, else closed), and the new one has no session
            // until ProgramLogin runs.
            Dispose();
            com = new ServiceWrapper<IKNmECoPRWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Leaves com set, so the released channel is still the one the other methods would use
        /// until Set_Appserver replaces it.
        /// </summary>
        public void Dispose()
        {
            if(com!=null)
            {
                // Close on a faulted channel throws in WCF, so a faulted channel has to be aborted
                // instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    // Si el canal falla.
                    ((IClientChannel)com).Abort();
                }
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
    #endregion
}
