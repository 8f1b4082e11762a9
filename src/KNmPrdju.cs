/*
 * Bridges COM clients to a session-based WCF service: each public method turns COM variants into
 * the object arrays the service contract expects, calls the matching operation on the channel held
 * in com, and wraps errors in COMException. Set_Appserver must run first, since it builds the
 * channel and saves host and port; ProgramLogin then saves its input so InicializaServer can
 * rebuild the channel and repeat that login after a lost connection. AS_GetRecords,
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest and Progreso repeat the request
 * once after that reconnect, AS_ApplyUpdates and EjecutarSQL reconnect without repeating, and the
 * rest only report the error. Dispose closes or aborts the channel.
 */
using System;



using System.Runtime.InteropServices;

using System.ServiceModel;

namespace KNmPrdjuBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("264FA2AA-A795-46DE-864D-0B5F35A32610")]
    [ProgId("KNmPrdjuBD.KNmPrdju")]
    public class KNmPrdju : IKNmPrdju, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Text given to the COM caller after a lost connection or timeout; the AS_ methods and
        /// Generic put it right after the exception's full type name, while the later methods
        /// insert two spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Channel to the service; null until Set_Appserver runs, and replaced by each reconnect,
        /// so no reference to it should be kept across calls.
        /// </summary>
        private ServiceReference.IAppServiceContract com;
        /// <summary>
        /// Login input last given to ProgramLogin, kept so InicializaServer can send the same login
        /// on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login that InicializaServer repeats; only the
        /// error text is read, as the message of the COMException raised when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver and reused by InicializaServer, so a reconnect always
        /// targets the last host and port set.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Builds no channel; until Set_Appserver runs, com is null and each service call fails
        /// with a NullReferenceException, which the general catch blocks wrap in a COMException.
        /// </summary>
        public KNmPrdju()
        {
        }

        /// <summary>
        /// Rebuilds the channel and repeats the last login. A result of 1 from ProgramLogin is
        /// treated as a login failure and raised with its error text; a connection failure during
        /// this login returns 1 too, so no retry follows on a session that is not logged in.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // ProgramLogin writes straight into g_data_out and g_Txterror, and as it sets
            // g_data_in to the same value it was given, the saved login input stays unchanged.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Both saved values are set before the old channel is dropped, so even if building the new
        /// one throws, a later InicializaServer aims at the new endpoint.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            this.g_host = host;
            this.g_port = port;
            // The channel being replaced is aborted, so that reconnects leave no connection open.
            if (com != null) ((IClientChannel)com).Abort();
            // The service contract requires a session, so a new channel starts a new session with
            // no login, which is why InicializaServer repeats ProgramLogin right after this call.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServiceContract>(host, port).Channel;
        }

        #region AppServer
        /// <summary>
        /// A lost connection or timeout reconnects and logs in again, but the delta is not sent
        /// again, because the server may already have applied it; the caller gets a COMException
        /// instead. A failure during the reconnect is not caught here and reaches the caller as it
        /// is. Fault messages pass through unchanged, while other errors get the exception type
        /// name added in front.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first;
            // service faults then reach the caller as their own message and never start a
            // reconnect.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so that COM interop hands the caller a Null
                // variant rather than an Empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            // Worked cases for the wrapping below: a DBNull Params becomes "" and is sent as a
            // one-element array holding "", a scalar 5 is sent as [5], and an object array such as
            // [1, "a"] is sent as it is.
            if (Params is DBNull) Params = "";
            object[] a_Params;
            if (Params is object[])
            {
                a_Params = (object[])Params;
            }
            else
            {
                a_Params = new object[1];
                a_Params[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a_Params, ref OwnerData);
                // The array the service returns in a_Params is handed back to the caller in Params.
                Params = a_Params;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Unlike AS_DataRequest and the other AS_ reads, this method retries after a
                // timeout as well as after a lost connection. The repeated call sits outside the
                // try, so a second failure reaches the caller as the exception thrown, not a
                // COMException.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a_Params, ref OwnerData);
                Params = a_Params;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a_Params, ref OwnerData);
                Params = a_Params;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] a_Params;
            // Data must be DBNull or an object array; the cast runs before the try, so any other
            // type raises InvalidCastException uncaught instead of a COMException, and a null Data
            // is sent as a null array.
            if (!(Data is DBNull))
            {
                a_Params = (object[])Data;
            }
            else
            {
                a_Params = new object[1];
                a_Params[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, a_Params);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A lost connection reconnects and sends the request once more, but a timeout does
                // not reconnect and only raises a COMException; the same split holds in
                // AS_GetProviderNames, AS_GetParams and AS_RowRequest.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, a_Params);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // As in AS_DataRequest, a failure of this second call is not caught here.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed through without the DBNull or array handling that AS_GetRecords
                // and AS_DataRequest apply.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect or repeat happens here; a lost connection yields a COMException carrying
        /// only the WCF message, without the type name or Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A faulted WCF channel throws if closed, so it is aborted instead; Close otherwise lets
        /// the channel shut down in order.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
        #endregion

        #region kactus

        /// <summary>
        /// This method does not log in again on failure. A communication error or timeout returns
        /// 1, as a refused login does, sets the output to 0 and puts the message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so the input of a login that failed or could
                // not be cast is still what InicializaServer replays later.
                g_data_in = p_data_in;
                // Casting inside the try means non-array input ends in the general catch, giving a
                // COMException with only the cast error message.
                object[] ArrIN = (object[])p_data_in;
                object[] ArrOUT;
                Int32 result = com.ProgramLogin(ArrIN, out ArrOUT, out p_txtError);
                p_data_out = ArrOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The output becomes a boxed 0 rather than an array, so a caller reading
                // p_data_out after a return of 1 gets a number, not an array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] ArrIN;
            // As in AS_DataRequest, DBNull becomes a one-element array holding "", and the cast of
            // any other value runs outside the try.
            if (pDataIN is DBNull) { ArrIN = new object[1]; ArrIN[0] = ""; } else { ArrIN = (object[])pDataIN; }
            try
            {
                object[] ArrOUT;
                Int32 result = com.Generic(ArrIN, out ArrOUT);
                pDataOUT = ArrOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect happens here; unlike the AS_ calls, Generic leaves the channel as
                // it is and only reports the lost connection.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the four after it never reconnect; every failure other than a fault
        /// becomes a COMException, with two spaces between the exception type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits in the try, so an input that is not an object array comes back as
                // a COMException naming InvalidCastException.
                object[] ArrIN = (object[])pArrPrograma;
                object[] ArrOUT;
                com.BuscarPathProgramaArreglo(ArrIN, pStParams, pStTipUsua, pStCodUsua, out ArrOUT);
                pDataOUT = ArrOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                // A value that is not an object array fails here and surfaces as a COMException
                // naming InvalidCastException, as in BuscarPathProgramaArreglo.
                object[] ArrIN = (object[])pDataIN;
                return com.GenerarRMT(ArrIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same cast rule as in GenerarRMT.
                object[] ArrIN = (object[])pDataIN;
                com.AsignaEmpresa(ArrIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A lost connection or timeout reconnects and logs in again, but the SQL is not sent again,
        /// because the first attempt may already have run on the server; the caller gets a
        /// COMException instead.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] ArrIN = (object[])pDataIN;
                object[] ArrOUT;
                Int32 result = com.EjecutarSQL(ArrIN, out ArrOUT, out pStError);
                pDataOUT = ArrOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // If the repeated login returns 1 or the reconnect itself fails, that exception
                // replaces the one built on the next line, so the caller sees the login error
                // instead.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Errors here are not retried. A lost connection returns 0 with the message in pStError.
        /// </summary>
        public Int32 Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] ArrIN = (object[])pDataIn;
                object[] ArrOUT;
                Int32 result = com.Procesar(ArrIN, out ArrOUT, out pStError);
                pDataOut = ArrOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Returning 0 here differs from ProgramLogin, which returns 1 for the same
                // failures; pDataOut holds a boxed 0 rather than an array.
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// This is a read-only progress query, which is retried after a reconnect just like
        /// AS_GetRecords.
        /// </summary>
        public Int32 Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            // Locals are declared outside the try so the catch blocks can reuse them for the
            // repeated call.
            object[] ArrIN; object[] ArrOUT; Int32 result;
            try
            {
                ArrIN = (object[])pDataIn;
                result = com.Progreso(ArrIN, out ArrOUT, out pStError);
                pDataOut = ArrOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // C# does not treat ArrIN as definitely assigned inside the catch, so pDataIn is
                // cast again here; a failure of the repeated call is not caught and reaches the
                // caller as thrown.
                ArrIN = (object[])pDataIn;
                result = com.Progreso(ArrIN, out ArrOUT, out pStError);
                pDataOut = ArrOUT;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                ArrIN = (object[])pDataIn;
                result = com.Progreso(ArrIN, out ArrOUT, out pStError);
                pDataOut = ArrOUT;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
    }
}
