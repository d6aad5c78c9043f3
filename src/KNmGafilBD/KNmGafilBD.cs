/*
 * Exposes a session-based WCF application-server service to COM clients, mostly by forwarding each
 * call to a channel of the generated service contract. A client first calls Set_Appserver to build
 * the channel and then ProgramLogin, whose input is kept so that a later reconnect can log in
 * again. The data methods turn variant-style arguments (DBNull, single values) into the object[]
 * the contract expects. They also convert every failure into a COMException. On a dropped
 * connection, several of them rebuild the channel through InicializaServer, replay the stored
 * login and repeat the call once. Dispose closes the channel, or aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using ValreviaDiscovery;
using AppServerBridge.ServiceReference;


namespace KNmGafilBD
{
    /// <summary>
    /// The COM-facing contract. Array arguments and outputs are typed as plain object so that COM
    /// callers can pass variants; KNmGafil casts them to object[] before forwarding. Registered COM
    /// clients bind to the fixed Guid, so changing it or reordering members breaks existing
    /// callers.
    /// </summary>
    [Guid("888207AA-9E35-43EC-A072-70AADC3FAF16")]
    [ComVisible(true)]
    public interface IKNmGafil
    {
        /// <summary>
        /// Has to be called before any other member, because it creates the channel every other
        /// method uses.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Its input is stored and reused by every automatic reconnect, so the latest successful
        /// call here decides which login is replayed.
        /// </summary>
        int ProgramLogin(Object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    // --------------------------------------
    //      I M P L E M E N T A C I O N
    // --------------------------------------
    [ProgId("KNmGafilBD.KNmGafil")]
    [Guid("28056D9E-59C1-4257-A6E0-790F89AE9E0B")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]


    public class KNmGafil : IAppServer, IKNmGafil, IDisposable
    {
        /// <summary>
        /// The live service channel. It is null until Set_Appserver runs and is replaced on every
        /// reconnect, so members read it anew on each call and never cache it.
        /// </summary>
        private IAppServerService com;
        /// <summary>
        /// Inactivity text appended to an exception's type name, e.g. "System.TimeoutException"
        /// followed directly by this text, or separated by two spaces in the later methods.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last login input, output and error text. InicializaServer replays g_data_in and
        /// overwrites the other two with the results of the new login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address of the last Set_Appserver call, kept so InicializaServer can rebuild the channel
        /// without the caller.
        /// </summary>
        private String g_host;
        private String g_port;
        /// <summary>
        /// Forwards a delta of changes to the named provider. A dropped connection leads to one
        /// reconnect-and-retry. The retry sits inside the catch block, so its own failures reach
        /// the caller unconverted.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            object data_out;
            try
            {
                data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so that a COM caller receives a null
                // variant rather than an empty one.
                if (data_out == null)
                    return System.DBNull.Value;
                else
                    return data_out;
            }
            catch (FaultException error)
            {
                // FaultException derives from CommunicationException, so this catch has to come
                // first. Otherwise errors reported by the server would be treated as lost
                // connections and retried, and C# rejects the reverse order anyway.
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds the channel and logs in again with the stored login input. If that
                // login returns 1, a COMException is thrown and the retry below is skipped.
                InicializaServer();
                data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data_out == null)
                    return System.DBNull.Value;
                else
                    return data_out;
            }
            catch (System.TimeoutException exTimeOut)
            {
                // The server may already have applied the delta when the call times out, so the
                // channel is rebuilt but the delta is not sent again: the inactivity message is
                // reported, as in most other methods.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Anything else, including errors raised by the retry inside a catch, is not seen
                // here. Only failures from the first attempt arrive with the type name prefixed to
                // the message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Fetches up to Count records. Unlike most methods, it retries once after a timeout as
        /// well as after a dropped connection, since fetching records can be repeated.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {

            // Null text is not sent; an empty string is passed in its place.
            if (CommandText == null) CommandText = "";
            // DBNull becomes "" and is then wrapped below, so a missing parameter list is sent as
            // a one-element array holding "".
            if (Params is System.DBNull) Params = "";
            object[] xParams;
            // Arrays pass through unchanged; any single value is wrapped. For example, Params = 5
            // is sent as {5}, and DBNull as {""}.
            if (Params is Object[])
                xParams = (Object[])Params;
            else
            {
                xParams = new Object[1];
                xParams[0] = Params;
            }
            object data_out;
            try
            {
                data_out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                // The caller's Params is set to "" after a successful call. Any array the server
                // returned in xParams is not handed back.
                Params = "";
                return data_out;
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                data_out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                Params = "";
                return data_out;
            }
            catch (System.TimeoutException)
            {
                // The retry reuses xParams, which the timed-out call may already have replaced
                // through its ref argument.
                InicializaServer();
                data_out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                Params = "";
                return data_out;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Sends a request array to the provider and returns the provider's reply. It reconnects
        /// and retries once only for a dropped connection.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] xData;
            // Any non-DBNull value has to be an object[]. Otherwise this cast throws
            // InvalidCastException before the try, and it reaches the caller without being
            // converted.
            if (!(Data is System.DBNull))
                xData = (Object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding "", matching the other DBNull
                // handling in this class.
                xData = new Object[1];
                xData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, xData);
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, xData);
            }
            catch (System.TimeoutException exTimeOut)
            {
                // A timeout neither reconnects nor retries here; the inactivity message is
                // reported and the channel is left as it is.
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's provider names. A dropped connection leads to one
        /// reconnect-and-retry.
        /// </summary>
        public Object AS_GetProviderNames()
        {


            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same reconnect path as AS_ApplyUpdates; a failure of the retry is not converted.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by reference in both directions; on the retry, the value already
        /// changed by the failed attempt, if any, is sent.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
              
                return com.AS_GetParams(ProviderName, ref OwnerData);
              

            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Passes Row and RequestType through unchanged; the same one-retry rule applies as for
        /// AS_GetParams.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Runs a command on the provider. No failure leads to a reconnect or retry here, so a
        /// dropped connection only reports its message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException exComunica)
            {
                // Unlike Generic and the methods after it, only the exception's message is passed
                // on, without its type name.
                throw new System.Runtime.InteropServices.COMException(exComunica.Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Leaves com null. Any data call before Set_Appserver fails with a NullReferenceException,
        /// which the general catch turns into a COMException.
        /// </summary>
        public KNmGafil()
        {
        }





        /// <summary>
        /// Reconnect step shared by the retrying methods. It needs Set_Appserver and ProgramLogin
        /// to have run before, since it replays their stored values.
        /// </summary>
        private void InicializaServer()
        {
            // Creates a new channel. Because the contract requires sessions, the new channel opens
            // a new session, which is why the login is replayed right after.
            Set_Appserver(g_host, g_port);
            // If the channel fails again during this login, ProgramLogin returns 1 with the
            // failure's text, which is raised below.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // Only a result of exactly 1 stops the retry; any other login result lets the
                // caller go ahead with its repeated call.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);

            }
        }

        // Específico

        public void Set_Appserver(string host, string port)
        {
            // The address values are kept for InicializaServer, which calls this again to build a
            // fresh channel. Calling this replaces the channel and then aborts the old one.
            g_host = host;
            g_port = port;
            IAppServerService old = com;
            com = new ServiceWrapper<IAppServerService>(host, port).Channel;
            // Abort rather than Close, because the old channel is usually the one that just
            // failed, and Close on a faulted channel throws.
            if (old != null) ((IClientChannel)old).Abort();

        }

        /// <summary>
        /// Logs in on the current channel and returns the server's result code. Communication
        /// failures are reported as result 1 with their message, as the existing comment states.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even an input that fails the login
                // replaces the one later reconnects replay.
                g_data_in = p_data_in;
                object[] gdata_out;
                // A value that is not an object[] throws InvalidCastException, which the last
                // catch turns into a COMException holding only its message.
                object[] xpdata_in = (object[])p_data_in;
                int Er = com.ProgramLogin(xpdata_in, out gdata_out, out p_txtError);
                p_data_out = gdata_out;
                return Er;

            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException exComunica)
            {
                // Communication and timeout failures return 1, a failed login, with the message
                // in p_txtError instead of throwing, so InicializaServer stops here.
                p_data_out = 0;
                p_txtError = exComunica.Message;
                return 1;
            }
            catch (System.TimeoutException exTimeOut)
            {
                p_data_out = 0;
                p_txtError = exTimeOut.Message;
                return 1;
            }
            catch (Exception e)
            {
                // Unlike most methods here, the exception's type name is not added to the message.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// General request entry point; it returns the server's code and its output array. It does
        /// not reconnect on any failure.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] DataIN;
            // DBNull is sent as {""}. Any other value must be an object[], and a failed cast is
            // caught below as a general exception.
            if (pDataIN is System.DBNull)
            {
                DataIN = new Object[1];
                DataIN[0] = "";
            }
            else
            {
                DataIN = (Object[])pDataIN;
            }
            try
            {
                object[] lDataOUT;
                int li = com.Generic(DataIN, out lDataOUT);
                pDataOUT = lDataOUT;
                return li;

            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException exComunica)
            {
                // A lost connection reports the inactivity message with the exception type name,
                // while a server fault reports only the server's text.
                throw new System.Runtime.InteropServices.COMException(exComunica.GetType().FullName + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. It does not reconnect; every failure becomes a
        /// COMException.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException exComunica)
            {

                // From here on, the type name and the message are joined by two spaces.
                throw new System.Runtime.InteropServices.COMException(exComunica.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Forwards the program code only; nothing is returned, and failures are reported as for
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException exComunica)
            {

                throw new System.Runtime.InteropServices.COMException(exComunica.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Looks up data for a program array with the given user type and code. The server's output
        /// array is returned through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                // The cast is inside the try, so a non-array argument surfaces as a COMException
                // named InvalidCastException.
                object[] JpArrPrograma = (object[])pArrPrograma;
                object[] JpDataOUT;
                com.BuscarPathProgramaArreglo(JpArrPrograma, pStParams, pStTipUsua, pStCodUsua, out JpDataOUT);
                pDataOUT = JpDataOUT;

            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException exComunica)
            {

                throw new System.Runtime.InteropServices.COMException(exComunica.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and returns the server's integer result directly.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {

            try
            {
                object[] lpDataIN = (object[])pDataIN;
                return com.GenerarRMT(lpDataIN);
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException exComunica)
            {

                throw new System.Runtime.InteropServices.COMException(exComunica.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the input array and returns nothing. It does not reconnect on failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                object[] lpDataIN = (object[])pDataIN;
                com.AsignaEmpresa(lpDataIN);
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException exComunica)
            {

                throw new System.Runtime.InteropServices.COMException(exComunica.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this method reconnects, logs in again and repeats the statement
        /// once after a dropped connection. After a timeout it reconnects but does not repeat the
        /// statement, which the server may already have run, and reports the inactivity message.
        /// Inside those catches the cast and the call are outside any try, so their exceptions are
        /// not converted.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] JpDataIN = (object[])pDataIN;
                object[] JpDataOUT;
                int li = com.EjecutarSQL(JpDataIN, out JpDataOUT, out pStError);
                pDataOUT = JpDataOUT;
                return li;
            }
            catch (FaultException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The array from the try block is out of scope here, so the input is cast again
                // for the repeated call.
                object[] JpDataIN = (object[])pDataIN;
                object[] JpDataOUT;
                int li = com.EjecutarSQL(JpDataIN, out JpDataOUT, out pStError);
                pDataOUT = JpDataOUT;
                return li;
            }
            catch (System.TimeoutException exTimeOut)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close waits for an orderly shutdown, but it throws on a faulted channel, so a faulted
        /// channel is aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The cast works because WCF channel proxies implement IClientChannel alongside
                // the service contract.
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
