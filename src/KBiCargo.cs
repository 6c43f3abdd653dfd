/*
 * Connects COM clients to a WCF service: the public methods cast or wrap COM arguments into the
 * object[] shapes the WCF contract expects, call the channel held in com, and turn most failures
 * into COMException. Set_Appserver must run first, since it builds that channel and records the
 * two values later used to rebuild it. ProgramLogin saves its input so that InicializaServer can
 * rebuild the channel and log in again. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL then repeat
 * the call once after a communication failure or timeout, while AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams and AS_RowRequest repeat it only after a communication
 * failure.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KBiCargoBD.ServiceReference;

namespace KBiCargoBD
{
    /// <summary>
    /// AutoDual generates a class interface with all public members, including the Midas.IAppServer
    /// ones, so COM clients can also reach them by late binding through the ProgId.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("1D0DB951-A612-43AA-AA91-114738847927")]
    [ProgId("KBiCargoBD.KBiCargo")]
    public class KBiCargo : IKBiCargo, Midas.IAppServer, IDisposable
    {
        #region Variables
        /// <summary>
        /// Replaced on every Set_Appserver call, which aborts the previous channel first, so
        /// Dispose only handles the current one.
        /// </summary>
        private IKBiCargoWCF com;
        /// <summary>
        /// Fixed inactivity text. Timeouts and some communication failures report this after the
        /// exception's type name in place of the exception's own message.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer when it logs in again
        /// on a rebuilt channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login. Its value is not read back anywhere in this
        /// class.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Receives the error text of the replayed login, which becomes the COMException message
        /// when that login returns 1.
        /// </summary>
        private String g_Txterror;
        /// <summary>
        /// The two values from the last Set_Appserver call, reused by InicializaServer to build a
        /// new channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        #endregion
        /// <summary>
        /// Leaves the channel null. A forwarding call made before Set_Appserver hits a null channel
        /// and comes back as a COMException naming NullReferenceException.
        /// </summary>
        public KBiCargo()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the saved Set_Appserver values, then replays the saved login
        /// on the new channel. The calling method repeats its request only after this returns.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            int resultado = this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            // Only 1 counts as a failed login. ProgramLogin turns communication failures and
            // timeouts into 0, so those do not stop the repeat that follows.
            if (resultado == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The values are stored before the channel is built, so InicializaServer always reuses the
        /// most recent pair.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Abort rather than Close: the old channel may be faulted, and the field is
            // overwritten next, so this is the last chance to shut it down.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The casts to IClientChannel elsewhere in this class rely on this channel object also
            // implementing that interface.
            com = new ServiceWrapper<IKBiCargoWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards a delta to the service. A null result is returned as DBNull.Value, so the COM
        /// caller receives a Null variant rather than an Empty one.
        /// </summary>
        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object k;
            try
            {
                k = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (k == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return k;
                }
            }
            catch (FaultException faultEx)
            {
                // FaultException must be caught before CommunicationException because it derives
                // from it. Only the server's fault text is passed on.
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel, logs in again and repeats the call once. An exception from
                // this repeat is not caught by the later catch clauses, so it leaves unwrapped.
                InicializaServer();
                k = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (k == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return k;
                }

            }
            catch (TimeoutException)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own clause. It gets the same single rebuild and repeat.
                InicializaServer();
                k = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (k == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return k;
                }
            }
            catch (Exception ex)
            {
                // Any other exception reaches COM as its type name followed directly by its
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            CommandText = (CommandText == null ? "" : CommandText);
            // DBNull Params becomes an empty string, which the next step wraps. For example,
            // DBNull is sent as {""}, a single value 5 as {5}, and an object[] as it is.
            Params = ((Params is System.DBNull) ? "" : Params);
            object[] x;

            if (Params is object[]) x = (object[])Params; else
            {
                x = new object[1];
                x[0] = Params;
            }
            try
            {
                object s = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref x, ref OwnerData);
                // The caller always gets an empty string back in Params, whatever the service
                // wrote into x.
                Params = "";
                return s;
            }
            catch (FaultException faultEx)
            {

                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                // The repeat reuses the array already built above, after the channel has been
                // rebuilt and the login replayed.
                InicializaServer();
                object s = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref x, ref OwnerData);
                Params = "";
                return s;
            }

            catch (TimeoutException)
            {
                InicializaServer();
                object s = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref x, ref OwnerData);
                Params = "";
                return s;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(String ProviderName, object Data)
        {
            //Nunca se usa OwnerData si se utiliza Data, estos parametros son para informacion extra que se
            //deba enviar, mayor informacion solo al  Appserver.
            //Params Dinamicos
            object[] x;
            // This conversion sits before the try, so a non-array Data throws InvalidCastException
            // straight to the caller. DBNull is sent as {""}, and a null Data as a null array.
            if (!(Data is System.DBNull)) x = (object[])Data; else
            {
                x = new object[1];
                x[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, x);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                // Communication failures get one rebuild and repeat. Timeouts below get no repeat
                // and report the inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, x);

            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the AS_DataRequest pattern: one repeat after a communication failure, and the
        /// inactivity text on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference straight through, so the caller sees whatever the
        /// service returns in it, including on the repeated call.
        /// </summary>
        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery pattern as AS_GetParams. Row is forwarded without conversion.
        /// </summary>
        public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No repeat for either failure kind. Communication failures keep their own message, while
        /// timeouts use the inactivity text.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// The input is stored before the service call, so InicializaServer has it even if this
        /// call fails. A non-array input throws InvalidCastException, reported by the general
        /// clause with its message only.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                //Guardo los parametros para reasignar
                g_data_in = p_data_in;
                object[] datosSalida;
                int resultadoLogin = com.ProgramLogin((object[])p_data_in, out datosSalida, out p_txtError);
                p_data_out = datosSalida;
                return resultadoLogin;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException ex)
            {
                // Returns 0 instead of throwing, with a boxed 0 as output and the exception
                // message as error text. The out parameters must be assigned on this path for the
                // method to return.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            //Params Dinamicos
            object[] x;
            // The cast for non-DBNull input sits before the try, so a wrong type is not wrapped in
            // COMException. DBNull is sent as {""}.
            if (pDataIN is System.DBNull) { x = new object[1]; x[0] = ""; }
            else
                x = (object[])pDataIN;
            try
            {
                object[] datosSalida;
                int resultado = com.Generic(x, out datosSalida);
                pDataOUT = datosSalida;

                return resultado;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException cex)
            {
                // Not repeated here: a communication failure reports the inactivity text right
                // after the type name.
                throw new COMException(cex.GetType().FullName + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        /// <summary>
        /// Returns the service's DateTime. Every failure becomes a COMException, with two spaces
        /// between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException faultEx)
            {
            throw new COMException(faultEx.Message);
            }
            catch (CommunicationException cex)
            {
            throw new COMException(cex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException timeoutEx)
            {
            throw new COMException(timeoutEx.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }

        /// <summary>
        /// The program code is forwarded as given, and failures are reported as in
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException faultEx)
            {
            throw new COMException(faultEx.Message);
            }
            catch (CommunicationException cex)
            {
            throw new COMException(cex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException timeoutEx)
            {
            throw new COMException(timeoutEx.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, 
                                                String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // This cast is inside the try, so a non-array argument comes back as a
                // COMException naming InvalidCastException.
                object[] xarray = (object[])pArrPrograma;
                object[] datosSalida;
                com.BuscarPathProgramaArreglo(xarray, pStParams, pStTipUsua, pStCodUsua, out datosSalida);
                pDataOUT = datosSalida;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result as is. A non-array input is reported like any other
        /// exception.
        /// </summary>
        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
            object[] xarray = (object[])pDataIN;
            return com.GenerarRMT(xarray);
            }
            catch (FaultException faultEx)
            {
            throw new COMException(faultEx.Message);
            }
            catch (CommunicationException cex)
            {
            throw new COMException(cex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException timeoutEx)
            {
            throw new COMException(timeoutEx.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }

        /// <summary>
        /// The input must be an object[]. Nothing is returned to the caller, and failures follow
        /// the same reporting as GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] xarray = (object[])pDataIN;
                com.AsignaEmpresa(xarray);
            }
            catch (FaultException faultEx)
            {
            throw new COMException(faultEx.Message);
            }
            catch (CommunicationException cex)
            {
            throw new COMException(cex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException timeoutEx)
            {
            throw new COMException(timeoutEx.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }

        /// <summary>
        /// The third group with a repeat on both communication failures and timeouts, as in
        /// AS_ApplyUpdates.
        /// </summary>
        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                object[] xarray = (object[])pDataIN; object[] datosSalida;
                int resultado = com.EjecutarSQL(xarray, out datosSalida, out pStError);
                pDataOUT = datosSalida;
                return resultado;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the locals of the try block are out of scope in
                // this catch.
                object[] xarray = (object[])pDataIN; object[] datosSalida;
                int resultado = com.EjecutarSQL(xarray, out datosSalida, out pStError);
                pDataOUT = datosSalida;
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] xarray = (object[])pDataIN; object[] datosSalida;
                int resultado = com.EjecutarSQL(xarray, out datosSalida, out pStError);
                pDataOUT = datosSalida;
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// No repeat on any failure. The service's output array and error text are handed back only
        /// when the call succeeds.
        /// </summary>
        public Int32 EnviarCorreo(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                object[] xarray = (object[])pDataIn;
                object[] datosSalida;
                int resultado = com.EnviarCorreo(xarray, out datosSalida, out pStError);
                pDataOut = datosSalida;
                return resultado;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException cex)
            {
            throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
            throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// A faulted channel can only be aborted, because Close on it would throw. A channel in any
        /// other state is closed gracefully, and aborted if that close fails.
        /// </summary>
        public void Dispose()
        {
            // Nothing to release when Set_Appserver never ran.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    // Escape path #1 -> Terminate immediately without notifications
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    // Escape path #2 -> Terminate after notifications
                    try
                    {
                        ((ICommunicationObject)com).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
        }
    }
}
