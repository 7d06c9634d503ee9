/*
 * Lets COM clients, including callers of the Midas IAppServer interface, reach a sessionful WCF
 * service by forwarding each call over one channel held in com. Set_Appserver must run first to
 * create that channel; until then the calls fail. The server, port and last login input are kept
 * in fields so InicializaServer can rebuild the channel and log in again after a lost connection,
 * and several calls then retry once. Each failure their catch blocks handle reaches the client as
 * COMException, with text that depends on the failure kind.
 */
using System;
using KSoTipinBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KSoTipinBD
{
    /// <summary>
    /// AutoDual exposes the class's own members to COM through a dual interface. The Guid and
    /// ProgId let clients create it by identifier or by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    [Guid("CEB9199D-324D-4418-BF61-33D1033C41C1")]
    [ProgId("KSoTipinBD.KSoTipin")]
    public class KSoTipin : IKSoTipin, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Typed as the service contract but created as a WCF client channel, so it is cast to
        /// IClientChannel to abort, close or read its operation timeout. It is null until
        /// Set_Appserver runs and is replaced on every later call.
        /// </summary>
        IKSoTipinWCF com;

        /// <summary>
        /// Input of the most recent ProgramLogin, stored before the request is sent so
        /// InicializaServer can replay the same login on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These receive the outputs of a replayed login; the error text becomes the exception
        /// message when the replay returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// These hold the values from the last Set_Appserver call, which InicializaServer reuses to
        /// build an identical channel.
        /// </summary>
        string g_server;
        string g_port;

        /// <summary>
        /// Spanish text telling the user the inactivity time was exceeded and to log in again. It
        /// is appended to the exception type name when a timeout or lost connection is not retried.
        /// </summary>
        string InactivityMessage="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the channel from the saved values, then replays the last login so the new
        /// session is logged in before the caller retries; the login needs the new channel, hence
        /// the order. A result of 1 is raised as COMException with the server's text. Any other
        /// result lets the retry go ahead, including the 0 that ProgramLogin returns when the
        /// replay itself loses the connection or times out.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_port);

            if (ProgramLogin(g_data_in, out  g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Every call replaces the channel. The previous channel is aborted, which releases its
        /// connection.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_server = valueA;
            g_port = valueB;

            // On the first call com is null and there is nothing to abort.
            if (com != null)
                ((IClientChannel)com).Abort();
            // If building the new channel throws, the exception reaches the caller and com still
            // refers to the aborted channel.
            com = new ServiceWrapper<IKSoTipinWCF>(valueA, valueB).Channel;
        }

        #region Appserver 

        /// <summary>
        /// Sends a delta to the named provider. A null result becomes DBNull.Value, so the COM
        /// client receives a null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Object res;
            DateTime sent = DateTime.UtcNow;
            try
            {
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                // Service faults pass on the server's message alone, without the exception type
                // name that the other failures get.
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                // A transport failure triggers a reconnect, a fresh login and a single retry. An
                // exception thrown during the retry is not caught by the sibling clauses, so it
                // reaches the caller unwrapped.
                InicializaServer();

                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (System.TimeoutException error)
            {
                // A timeout that used up the whole operation timeout may come after the server
                // applied the delta, so the delta is not sent again. An earlier one means the
                // session was dropped.
                if (DateTime.UtcNow - sent >= ((IClientChannel)com).OperationTimeout)
                    throw new COMException(error.GetType().FullName + InactivityMessage);

                // For example, with a one-minute operation timeout, a timeout after 10 seconds
                // reaches this reconnect and retry, while one after 60 seconds was raised above.
                InicializaServer();

                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (Exception error)
            {
                // Any other failure, such as a null com before Set_Appserver, surfaces as
                // COMException whose text is the type name joined directly to the message.
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before the call: a null CommandText becomes an empty
        /// string, and Params reaches the service as object[]. Unlike AS_ApplyUpdates, a null
        /// result is returned as is.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref Object OwnerData)
        {
            Object res;
            Object[] opa_params;

            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            // An array passes through unchanged. Any other value is wrapped, so 5 becomes {5} and
            // a DBNull, already turned into "", becomes {""}.
            if (Params is Object[] && !(Params is DBNull))
                opa_params = (Object[])Params;
            else
            {
                opa_params = new Object[1];
                opa_params[0] = Params;
            }

            try
            {
                res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref opa_params, ref OwnerData);
                // The caller's Params comes back as an empty string; the array passed by ref to
                // the service is not copied back.
                Params = "";
                return res;
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);

            }
            catch (System.ServiceModel.CommunicationException error)
            {
                InicializaServer();

                res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref opa_params, ref OwnerData);
                Params = "";
                return res;
            }
            catch (System.TimeoutException error)
            {
                // Here every timeout reconnects and retries once, with no elapsed-time check.
                InicializaServer();

                res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref opa_params, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Data other than DBNull must already be an object[]. The cast happens before the try, so
        /// any other type raises InvalidCastException directly instead of COMException.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            Object[] otData;

            if (!(Data is DBNull))
               otData = (Object[])Data;
            else
            {
                // DBNull is sent as the one-element array {""}.
                otData = new object[1];
                otData[0] = "";
                
            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, otData);
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                // The call reconnects and retries once; a failure in the retry propagates
                // unwrapped.
                InicializaServer();

                return  com.AS_DataRequest(ProviderName, otData);

            }
            catch (System.TimeoutException error)
            {
                // Timeouts are not retried here.
                throw new COMException(error.GetType().FullName + InactivityMessage);
                
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
                
               
            }

        }

        /// <summary>
        /// Uses the same handling as AS_DataRequest: a transport failure reconnects and retries
        /// once, and a timeout is raised with the inactivity message.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + InactivityMessage);
            }

            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
                
            }
          
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + InactivityMessage);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
                
            }

        }

        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + InactivityMessage);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
                
            }

        }

        /// <summary>
        /// This is the only AS call that never reconnects: a transport failure is raised with just
        /// its message. Params is passed through by ref without the normalization AS_GetRecords
        /// applies.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref  Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref  OwnerData);
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                throw new COMException(error.Message);
             
            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + InactivityMessage);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
                
            }

        }
        #endregion Appserver 

        /// <summary>
        /// Saves the input before calling, even if the call then fails, so InicializaServer can
        /// replay it. The cast to object[] sits inside the try, so a wrong type ends up as
        /// COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] opa_parametros;

                int result = com.ProgramLogin((object[])p_data_in, out opa_parametros, out p_txtError);


                p_data_out = opa_parametros;
                return result;
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                // Transport failures and timeouts are reported rather than thrown. The output
                // becomes a boxed 0, the error text carries the message, and the return is 0,
                // which InicializaServer does not treat as a failed login.
                p_data_out = 0;
                p_txtError = error.Message;
                return 0;
            }
            catch (System.TimeoutException error)
            {
                p_data_out = 0;
                p_txtError = error.Message;
                return 0;
            }
            catch (Exception error)
            {
                // Other failures carry only the message, without the type name.
                throw new COMException(error.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as {""}; any other input must be an object[]. That cast runs before the
        /// try, so a wrong type raises InvalidCastException directly.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;

            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }

            else
                pData = (object[])pDataIN;

            try
            {
                object[] op_result;
                int result = com.Generic(pData, out op_result);
                pDataOUT = op_result;
                return result;
            }

            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                // This call has no reconnect: lost connections and timeouts both raise the
                // inactivity message.
                throw new COMException(error.GetType().FullName + InactivityMessage);
            }

            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + InactivityMessage);
            }

            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }


      
        /// <summary>
        /// This method, like the non-AS calls after it except EjecutarSQL, never retries. Lost
        /// connections and timeouts yield the type name, two spaces and the inactivity message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// The cast to object[] is inside the try, so an argument of another type becomes
        /// COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] opData_out;

            try
            {
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out opData_out);
                pDataOUT = opData_out;
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

       public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
               
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// The only non-AS call that reconnects and retries once after a transport failure or a
        /// dropped session.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pData;
            object[] opData;
            int result;
            DateTime sent = DateTime.UtcNow;

            try
            {
                // Casting inside the try wraps a wrong input type as COMException. The cast is
                // repeated in each retry path because pData is not definitely assigned inside a
                // catch block.
                pData = (object[])pDataIN;
                result = com.EjecutarSQL(pData, out opData, out pStError);
                pDataOUT = opData;
                return result;
            }
            catch (System.ServiceModel.FaultException wcfEx)
            {
                throw new COMException(wcfEx.Message);
            }
            catch (System.ServiceModel.CommunicationException error)
            {
                // The call reconnects, logs in again and retries once; a retry failure propagates
                // unwrapped.
                InicializaServer();
                pData = (object[])pDataIN;
                result = com.EjecutarSQL(pData, out opData, out pStError);
                pDataOUT = opData;

                return result;
            }
            catch (System.TimeoutException error)
            {
                // A timeout that used up the whole operation timeout may come after the server
                // ran the SQL, so it is not run again. An earlier one means the session was dropped.
                if (DateTime.UtcNow - sent >= ((IClientChannel)com).OperationTimeout)
                    throw new COMException(error.GetType().FullName + "  " + InactivityMessage);

                // For example, with a one-minute operation timeout, a timeout after 5 seconds is
                // retried here.
                InicializaServer();
                pData = (object[])pDataIN;
                result = com.EjecutarSQL(pData, out opData, out pStError);
                pDataOUT = opData;

                return result;
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

      
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel cannot be closed gracefully, so it is aborted; otherwise Close ends
        /// the session normally. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
