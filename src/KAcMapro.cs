/*
 * Exposes a COM class that passes its operations, including the IAppServer provider members, to a
 * WCF channel typed as IKAcMaproWCF, and turns replies and errors into forms COM callers can take.
 * Set_Appserver builds the channel and records the host and port, and ProgramLogin records its
 * input, so these shared fields hold what is needed to rebuild a session later. The other
 * forwarding methods turn service faults, timeouts and other exceptions into COMException. On a
 * CommunicationException they call InicializaServer to reopen the channel and log in again, then
 * repeat the call once. Callers run Set_Appserver, then ProgramLogin, before anything else.
 */
using System;
using System.Runtime.InteropServices;
using KAcMaproBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;
using System.ServiceModel.Channels;
using Midas;


namespace KAcMaproBD
{
    /// <summary>
    /// AutoDual generates a class interface carrying the public members for both early- and
    /// late-bound COM clients, and the ProgId lets those clients create the object by that name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]    
    [Guid("2E01EFA1-1A45-450B-BB4B-DE4A3612FE5E")]
    [ProgId("KAcMaproBD.KAcMapro")]    
    public class KAcMapro : IKAcMapro, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs; it is cast to IClientChannel to close, abort or read its
        /// state, so it has to be a WCF channel object.
        /// </summary>
        IKAcMaproWCF com;
    
        /// <summary>
        /// Appended to the exception type name when a call times out, so a timeout reaches the COM
        /// caller as a session-expired message.
        /// </summary>
        string Message = "Su Sesión ha expirado, por favor ingrese nuevamente";       

        /// <summary>
        /// Last input given to ProgramLogin; InicializaServer replays it to log in again on a new
        /// channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login that InicializaServer repeats; the error
        /// text becomes the COMException message when that login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild a channel to the same endpoint.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Sends a delta to the named provider; ErrorCount and OwnerData are filled by the service
        /// call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {            
            try
            {
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);  
                // A null reply is returned as DBNull.Value, which COM receives as a Null value
                // rather than an empty object reference.
                if (retorno == null)
                    return DBNull.Value;
                else
                    return retorno;  
            }            
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler has to stay
                // before the next one; otherwise an error reported by the service would trigger a
                // reconnect and a repeated call. The fault message passes through unchanged.
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                // Reopen the channel and log in again, then repeat the call once. The repeat is
                // not inside a try, so a second failure leaves this method as the raw exception
                // rather than a COMException.
                InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null)
                    return DBNull.Value;
                else
                    return retorno;  
            }
            catch (TimeoutException ex)
            {

                // Produces the exception's full type name followed directly by Message with no
                // separator, for example System.TimeoutException and then the session-expired
                // text.
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                // Any other exception, such as an InvalidCastException from an argument of the
                // wrong type, becomes a COMException whose text is its type name joined to its
                // message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The service takes Params as an object array by reference, so the COM value is normalized
        /// into one before the call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) 
                CommandText = "";

            // A DBNull Params becomes an empty string, which the next step wraps into a
            // one-element array.
            if (Params is DBNull)
                Params = "";

            Object[] myparams;
            // An array is passed as it is and any other value is wrapped: Params = 5 gives {5},
            // and a DBNull Params gives {""}. After a successful call Params holds the array, even
            // when the caller passed a single value.
            if (Params is Object[] && !(Params is DBNull))
                myparams = (Object[])Params;
            else
            {
                myparams = new Object[1];
                myparams[0] = Params;
            }

            try
            {
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myparams, ref OwnerData);
                // The values the service writes back into myparams reach the caller.
                Params = myparams;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myparams, ref OwnerData);
                Params = myparams;
                return retorno;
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

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] myparams;
            // Data has to be an object array or DBNull; this cast runs before the try, so any
            // other type leaves as an InvalidCastException that the handlers below do not convert.
            if (!(Data is DBNull))
                myparams = (Object[])Data;
            else
            {
                // DBNull becomes a one-element array holding an empty string, the same placeholder
                // Generic uses.
                myparams = new Object[1];
                myparams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, myparams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, myparams);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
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

        /// <summary>
        /// OwnerData travels by reference, so the caller sees the value the service sends back.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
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
        
        /// <summary>
        /// Row and RequestType go to the service unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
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
        /// Unlike AS_GetRecords, Params is sent as given, without being wrapped in an array;
        /// results come back only through the ref Params and OwnerData.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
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
        /// Set_Appserver closes or aborts the old channel and opens one to the saved host and port,
        /// then ProgramLogin repeats the saved login on that new channel, which starts its own
        /// session under the contract's required session mode.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A nonzero login result counts as failure and is raised with the error text from the
            // service. ProgramLogin has no reconnect of its own, so a failure here cannot loop
            // back into InicializaServer.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Must be called before any other member. It closes the previous channel before replacing
        /// it, or aborts it when it is faulted or its connection is already lost.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;                
            if (com != null)
            {
                try
                {
                    ((IClientChannel)com).Close();
                }
                catch (Exception ex)
                {
                    ((IClientChannel)com).Abort();
                }
            }
            // Each call replaces the channel, so the state of any session on the old channel does
            // not carry over to the new one.
            com = new ServiceWrapper<IKAcMaproWCF>(host, port).Channel;
        }

        /// <summary>
        /// Returns the service's result code. Unlike the other forwarding methods, it converts
        /// every exception to a COMException carrying only the message, with no reconnect and no
        /// type-name prefix.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so even a failed login replaces the input
                // that later reconnects replay.
                g_data_in = p_data_in;
                Object[] params_in = (Object[])p_data_in;
                Object[] params_out;
                Int32 retorno = com.ProgramLogin(params_in, out params_out, out p_txtError);
                p_data_out = params_out;                
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                if (((IClientChannel)com).State != CommunicationState.Opened)                                
                   throw new COMException(ex.Message);
                else
                    throw new COMException(ex.Message);
                
            }
            catch (TimeoutException ex)
            {

                throw new COMException(ex.Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {         
            Object[] par_in;
            // DBNull input is sent as {""}; any other value has to be an object array, and because
            // this cast runs before the try, a wrong type is not converted to COMException.
            if (pDataIN is DBNull)
            {
                par_in = new Object[1];
                par_in[0] = "";
            }
            else
            {
                par_in = (Object[])pDataIN;
            }

            try
            {
                Object[] par_out;
                int retorno = com.Generic(par_in, out par_out);
                pDataOUT = par_out;
                return retorno;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                Object[] par_out;
                int retorno = com.Generic(par_in, out par_out);
                pDataOUT = par_out;
                return retorno;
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
        /// Returns the DateTime the service replies with, unchanged.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {           
            try
            {
                return com.BuscarFechaServidor();
                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.BuscarFechaServidor();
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

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);               
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                com.ActualizarSalidas(pStCodProg);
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

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            // Declared outside the try so both the first call and the retry can fill it before it
            // is copied to pDataOUT.
            Object[] par_out;
            try
            {
                // The cast sits inside the try, so a wrong type becomes a COMException through the
                // last handler, and the retry casts again after reconnecting.
                Object[] arr_prog = (Object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(arr_prog, pStParams, pStTipUsua, pStCodUsua, out par_out);
                pDataOUT = par_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                Object[] arr_prog = (Object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(arr_prog, pStParams, pStTipUsua, pStCodUsua, out par_out);
                pDataOUT = par_out;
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

        public int GenerarRMT(object pDataIN)
        {
            Object[] par_in;
            try
            {
                par_in = (Object[])pDataIN;
                return com.GenerarRMT(par_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // par_in is not definitely assigned inside the catch block, so the cast is
                // repeated before the retry.
                par_in = (Object[])pDataIN;
                return com.GenerarRMT(par_in);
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
        /// Input conversion and error handling work as in GenerarRMT, but the service returns
        /// nothing.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            Object[] par_in;
            try
            {
                par_in = (Object[])pDataIN;
                com.AsignaEmpresa(par_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                par_in = (Object[])pDataIN;
                com.AsignaEmpresa(par_in);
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
        /// Returns the service's integer result and passes on its output array and error text; that
        /// text arrives as an out value, apart from the exceptions converted below.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            Object[] par_in, par_out;
            try
            {
                par_in = (Object[])pDataIN;
                int retorno = com.EjecutarSQL(par_in, out par_out, out pStError);
                pDataOUT = par_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                par_in = (Object[])pDataIN;
                int retorno = com.EjecutarSQL(par_in, out par_out, out pStError);
                pDataOUT = par_out;
                return retorno;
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
        /// An empty handler that nothing attaches to.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel throws; any other
        /// state is closed normally. com is not cleared, and a later Set_Appserver replaces it with
        /// a new channel.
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

        #endregion
    }
}
