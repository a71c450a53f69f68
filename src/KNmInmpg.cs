/*
 * Exposes a remote service to COM clients. Each public method converts the COM arguments into the
 * arrays the service contract expects, forwards the call over the channel held in com, and reports
 * failures as COMException. Set_Appserver must run first to create the channel. The input given to
 * ProgramLogin is kept so that InicializaServer can rebuild the channel and log in again. Some
 * methods catch CommunicationException or TimeoutException, call InicializaServer and repeat the
 * call once, while others only report the failure; Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

using ValreviaDiscovery;

namespace KNmInmpgBD
{
    /// <summary>
    /// Registered for COM with a dual class interface, so late-bound callers can create it through
    /// its ProgId and bound callers can use either implemented interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("BF5B5237-2A3A-445A-A8AE-AB8D9B441A30"), ProgId("KNmInmpgBD.KNmInmpg")]
    public class KNmInmpg : IDisposable, IKNmInmpg, Midas.IAppServer
    {
        /// <summary>
        /// Leaves com null. Until Set_Appserver runs, every forwarding call raises
        /// NullReferenceException, which the general catch clauses turn into a COMException.
        /// </summary>
        public KNmInmpg()
        {
        }
        /// <summary>
        /// Text reported after the exception type name when a lost connection or timeout is not
        /// retried. AS_DataRequest produces "System.TimeoutException" followed directly by this
        /// text; BuscarFechaServidor puts two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";   
        /// <summary>
        /// Rebuilds the channel from the host and port last given to Set_Appserver and replays the
        /// last ProgramLogin input, so a new session exists before the caller retries. A login
        /// result of 1 is thrown as COMException with the service's error text. ProgramLogin
        /// returns 0 when the connection fails again, so that case does not throw here, and the
        /// retry that follows meets the failure instead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Channel shared by every call. Set_Appserver replaces it, and it stays null until then.
        /// </summary>
        ServiceReference.IKNmInmpgWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin; InicializaServer replays it together with g_host and
        /// g_port.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Outputs of the replayed login; of the two, only g_Txterror is read, as the text of the
        /// thrown exception.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        private string g_host;
        private string g_port;

        #region Metodos Appserver
        /// <summary>
        /// Returns DBNull.Value in place of a null result, so the COM caller receives a Null
        /// variant rather than a null reference. FaultException is caught before
        /// CommunicationException because it derives from it: a service fault is reported, while a
        /// lost channel or a timeout triggers one reconnect and retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object RetVal;
            try
            {
                RetVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (RetVal == null)
                {
                    return DBNull.Value;
                }
                return RetVal;
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // An exception thrown by this retry is not handled by the sibling catch clauses,
                // so it leaves the method as thrown rather than as a COMException.
                var intentar_RetVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (intentar_RetVal == null)
                {
                    return DBNull.Value;
                }
                return intentar_RetVal;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var intentar_RetVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (intentar_RetVal == null)
                {
                    return DBNull.Value;
                }
                return intentar_RetVal;
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + Err.Message);
            }
        }

        /// <summary>
        /// Converts COM inputs before forwarding. A null CommandText becomes "", and Params becomes
        /// an object[] because the contract takes an array by reference. For example, Params = 5 is
        /// sent as {5}, DBNull is sent as {""}, and an existing object[] is sent unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] ArrayParams;
            if (Params is object[])
            {
                ArrayParams = (object[])Params;
            }
            else
            {
                ArrayParams = new object[1];
                ArrayParams[0] = Params;
            }

            object RetVal;
                        try
                        {
                            RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrayParams, ref OwnerData);
                            // The caller's Params is reset to "" after each call that returns. Any
                            // values the service writes back into ArrayParams are not copied into
                            // it.
                            Params = "";
                            return RetVal;
                        }
                            catch (FaultException Err)
                            {
                                throw new COMException(Err.Message);
                            }
                            catch (CommunicationException)
                            {
                                // Reconnects and repeats the request once with the same converted
                                // arguments; the timeout handler below does the same.
                                InicializaServer();
                                var intentar_RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrayParams, ref OwnerData);
                                Params = "";
                                return intentar_RetVal;
                            }
                            catch (TimeoutException)
                            {
                                InicializaServer();
                                var intentar_RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrayParams, ref OwnerData);
                                Params = "";
                                return intentar_RetVal;
                            }
                            catch (Exception Err)
                            {
                                throw new COMException(Err.GetType().FullName + Err.Message);
                            }
        }

        /// <summary>
        /// Any Data other than DBNull is cast to object[] outside the try block, so a scalar raises
        /// InvalidCastException directly to the caller. DBNull is sent as a one-element array
        /// holding "".
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ArrayData;
            if (!(Data is DBNull))
            {
                ArrayData = (object[])Data;
            }
            else
            {
                ArrayData = new object[1];
                ArrayData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, ArrayData);
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried, once, after InicializaServer. A timeout is
                // reported with the fixed Message text instead of the exception's own message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ArrayData);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + Err.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest (one reconnect on CommunicationException,
        /// Message text on timeout) and needs no argument conversion.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + Err.Message);
            }
        }

        /// <summary>
        /// OwnerData passes by reference to the service and back, both on the first attempt and on
        /// the retry after a reconnect.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + Err.Message);
            }

        }

        /// <summary>
        /// Row is forwarded as given, with no array conversion, unlike Data in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + Err.Message);
            }
        }

        /// <summary>
        /// Neither a lost connection nor a timeout is retried here. Both become COMException: the
        /// first with the exception's own message, the second with its type name and Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException Err)
            {
                throw new COMException(Err.Message);

            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + Err.Message);
            }
        }
        #endregion Metodos Appserver

        #region Metodos Programa
        /// <summary>
        /// Stores the raw input in g_data_in before casting, so InicializaServer can replay the
        /// same login later. The input must be an object[]; otherwise the cast fails and is
        /// reported as COMException. Lost connections and timeouts do not throw: they set
        /// p_data_out to 0, put the exception message in p_txtError and return 0.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                // The service's return code is passed through unchanged; InicializaServer treats 1
                // as a failed login.
                int inte_retorno = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return inte_retorno;
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException Err)
            {
                p_data_out = 0;
                p_txtError = Err.Message;
                return 0;
            }
            catch (TimeoutException Err)
            {
                p_data_out = 0;
                p_txtError = Err.Message;
                return 0;
            }
            catch (Exception Err)
            {
                throw new COMException(Err.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}. Any other value is cast to object[] before the try block,
        /// so a non-array input raises InvalidCastException to the caller without conversion. Lost
        /// connections and timeouts are reported, not retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] ayIN;
            if (pDataIN is DBNull)
            {
                ayIN = new object[1];
                ayIN[0] = "";
            }
            else
            {
                ayIN = (object[])pDataIN;
            }

            try
            {
                object[] ayOut;
                int inte_retorno = com.Generic(ayIN, out ayOut);
                pDataOUT = ayOut;
                return inte_retorno;
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + Err.Message);
            }
        }

        /// <summary>
        /// Every failure, including a lost connection, is reported as COMException without a
        /// reconnect. The text is the type name, two spaces, and either Message or the exception's
        /// own text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Err.Message);
            }
        }

        /// <summary>
        /// Forwards the code unchanged and retries nothing; failures are reported the same way as
        /// in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Err.Message);
            }
        }

        /// <summary>
        /// The cast to object[] is inside the try block, so a non-array argument is reported as a
        /// COMException whose text starts with System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ayIN = (object[])pArrPrograma;
                object[] ayout;
                com.BuscarPathProgramaArreglo(ayIN, pStParams, pStTipUsua, pStCodUsua, out ayout);
                pDataOUT = ayout;
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Err.Message);
            }
        }

        /// <summary>
        /// The service's integer result is returned as is. Casting and error reporting follow
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] ayIN = (object[])pDataIN;
                return com.GenerarRMT(ayIN);
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Err.Message);
            }
        }

        /// <summary>
        /// Same conversion and reporting as GenerarRMT, with no result to return.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] ayIN = (object[])pDataIN;
                com.AsignaEmpresa(ayIN);
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
            catch (CommunicationException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Message);
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Err.Message);
            }
        }

        /// <summary>
        /// Retries once after InicializaServer on a lost connection or a timeout. The input is cast
        /// again inside each handler because the locals of the try block are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] ayIN = (object[])pDataIN;
                object[] ayOut;
                int inte_retorno = com.EjecutarSQL(ayIN, out ayOut, out pStError);
                pDataOUT = ayOut;
                return inte_retorno;
            }
            catch (FaultException Err)
            {
                throw new COMException(Err.Message);
            }
                 
            catch (CommunicationException)
            {
                InicializaServer();
                object[] ayIN = (object[])pDataIN;
                object[] ayOut;
                // An exception from this repeated call propagates unwrapped, since sibling catch
                // clauses do not handle it.
                int inte_retorno = com.EjecutarSQL(ayIN, out ayOut, out pStError);
                pDataOUT = ayOut;
                return inte_retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] ayIN = (object[])pDataIN;
                object[] ayOut;
                int inte_retorno = com.EjecutarSQL(ayIN, out ayOut, out pStError);
                pDataOUT = ayOut;
                return inte_retorno;
            }
            catch (Exception Err)
            {
                throw new COMException(Err.GetType().FullName + "  " + Err.Message);
            }
        }
        #endregion Metodos Programa

        /// <summary>
        /// Replaces the channel, aborting the previous one, and stores the values so a later
        /// reconnect reaches the same endpoint.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;

            // Keeps the old channel so it can be aborted after com points to the new one; on the
            // first call it is null and nothing is aborted.
            ServiceReference.IKNmInmpgWCF anterior = com;
            com = new ServiceWrapper<ServiceReference.IKNmInmpgWCF>(valueA, valueB).Channel;
            if (anterior != null)
            {
                ((IClientChannel)anterior).Abort();
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; otherwise
        /// Close ends the session in an orderly way.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Relies on the channel from ServiceWrapper implementing IClientChannel, as WCF
                // client channels do.
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
