/*
 * Exposes a remote service to COM clients: each public method forwards its arguments to the
 * channel held in service and turns service errors into COMException. Set_Appserver must run
 * first, to build that channel and keep the two connection values. ProgramLogin keeps its input,
 * so InicializaServer can later rebuild the channel, log in again with that input and let a method
 * repeat its call once. Some methods reconnect after a CommunicationException, some also after a
 * TimeoutException, and the rest only report the error. Variant inputs that arrive as DBNull or as
 * single values are turned into object arrays before they are sent.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;

namespace Ledger.Bridge
{
    /// <summary>
    /// AutoDual exposes every public member to both late-bound and early-bound COM clients. COM
    /// clients find the class through the Guid and ProgId, so changing either changes its
    /// registered identity.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("1D35E45A-6A6F-4757-AC49-39DD7F51A9BC")]
    [ProgId("KGnLgdocBD.KGnLgdoc")]
    
    public class AppServerBridge : IAppServerBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs. A forwarding call before then raises a
        /// NullReferenceException inside its try, and the catch-all branch reports it as a
        /// COMException.
        /// </summary>
        private ServiceReference.IBridgeService service;
        /// <summary>
        /// The last input given to ProgramLogin. InicializaServer sends it again to log in on a
        /// rebuilt channel.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Error text from the repeated login. It becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Stored by Set_Appserver, together with g_valueB, so that InicializaServer can build an
        /// equivalent channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Spanish user message saying the inactivity time was exceeded and asking the user to log
        /// in again. Methods that do not reconnect add it after the exception type name.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// COM creates the object through this parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public AppServerBridge()
        {
           
        }

        /// <summary>
        /// The channel must be rebuilt before the login is repeated, or ProgramLogin would run on
        /// the failed channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only a return of 1 is treated as a failed login. Transport errors make ProgramLogin
            // return 0, so they do not throw here, and the caller's retry still runs.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #region IAppServer Members

        /// <summary>
        /// A null result is mapped to DBNull.Value so the COM caller receives a Null variant; both
        /// retry paths do the same. The retry runs inside a catch block, so if it fails, its
        /// exception reaches the caller unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,ref object OwnerData)
        {
            object result;
            object retryResult;
            object timeoutResult;
            try
            {
                
                result = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(result == null)
                {
                    return System.DBNull.Value;
                }
                return result;
            }
            catch (FaultException e)
            {
                // This clause must stay before CommunicationException, because FaultException
                // derives from it. Otherwise faults raised by the service would trigger a
                // reconnect and retry.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A transport failure rebuilds the channel, logs in again and repeats the call
                // once with the same arguments.
                InicializaServer();
                retryResult = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(retryResult == null)
                {
                    return System.DBNull.Value;
                }
                return retryResult;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                timeoutResult = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(timeoutResult == null)
                {
                    return System.DBNull.Value;
                }
                return timeoutResult;
            }
            catch (System.Exception e)
            {
                // The type name and the message are joined with no separator, for example
                // "System.InvalidCastExceptionSpecified cast is not valid.".
                throw new COMException(e.GetType().FullName + e.Message);
            }
            
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] pArrParams;
            object result;
            object retryResult;
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes "" and is then wrapped, so the service receives [""].
            if (Params is System.DBNull)
                Params = "";
            // An object[] is passed as it is, while a scalar such as 5 is wrapped as [5]. After
            // the call, Params always holds an array, even when the caller passed a scalar.
            if (Params is object[])
                pArrParams = (object[])Params;
            else
            {
                pArrParams = new object[1];
                pArrParams[0] = Params;
            }
            try
            {
                result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                // The values the service writes back into pArrParams are returned to the caller.
                Params = pArrParams;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry reuses the same pArrParams and OwnerData that were passed to the
                // failed call.
                retryResult = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                Params = pArrParams;
                return retryResult;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                Params = pArrParams;
                return result;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// DBNull becomes [""]. Any other value is cast to object[] outside the try, so a non-array
        /// raises an InvalidCastException that is not wrapped as a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pArrData;
            if (!(Data is System.DBNull))
                pArrData = (object[])Data;
            else
            {
                pArrData = new object[1];
                pArrData[0] = "";
            }
            try
            {
                return service.AS_DataRequest(ProviderName, pArrData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only transport failures lead to a reconnect here. A timeout is reported with the
                // inactivity message.
                InicializaServer();
                return service.AS_DataRequest(ProviderName, pArrData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect and retry after a
        /// CommunicationException, and the inactivity message after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return service.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData goes to the service by reference, and the value it writes back reaches the COM
        /// caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is sent unchanged, without the DBNull handling done for AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects. A CommunicationException is reported with its own message, and a
        /// timeout with the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                service.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region Metodos de Funciones de Login
        /// <summary>
        /// The input is stored before the call, so InicializaServer can repeat the login later. The
        /// cast to object[] requires an array input.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] pDataOUT;
            int i;
            try
            {
                g_data_in = p_data_in;
                i = service.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return i;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Transport failures do not throw: they return 0, a boxed 0 as output and the
                // exception text. InicializaServer does not treat this result as a failure.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.Message);
            }

        }

        /// <summary>
        /// Never reconnects. Both transport errors give the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArrIN;
            object[] pArrOUT;
            int i;
            // DBNull becomes [""]. Any other value is cast outside the try, so a non-array raises
            // an InvalidCastException that is not wrapped.
            if (pDataIN is System.DBNull)
            {
                pArrIN = new object[1];
                pArrIN[0] = "";
            }
            else
            {
                pArrIN = (object[])pDataIN;
            }
            
            try
            {
                i = service.Generic(pArrIN, out pArrOUT);
                pDataOUT = pArrOUT;
                return i;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// From here on, the COMException messages put two spaces between the type name and the
        /// text.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return service.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                service.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma is inside the try, so a non-array input is reported as a
        /// COMException that starts with the type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] pArrOUT;
            try
            {
                service.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pArrOUT);
                pDataOUT = pArrOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer unchanged. pDataIN must be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return service.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The input must be an object[]. None of the errors leads to a reconnect.
        /// </summary>
        public void AsignaEmpresa (object pDataIN)
        {
            try
            {
                service.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once after a transport failure or a timeout, as AS_ApplyUpdates
        /// does, and casts pDataIN again for the retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pDataOUTA;
            int i;
            try
            {
                i = service.EjecutarSQL((object[])pDataIN, out pDataOUTA, out pStError);
                pDataOUT = pDataOUTA;
                return i;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                int retryResult = service.EjecutarSQL((object[])pDataIN, out pDataOUTA, out pStError);
                pDataOUT = pDataOUTA;
                return retryResult;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                int retryResult = service.EjecutarSQL((object[])pDataIN, out pDataOUTA, out pStError);
                pDataOUT = pDataOUTA;
                return retryResult;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        /// <summary>
        /// Saves both values so InicializaServer can rebuild the channel after a failure. Calling
        /// this again closes the previous channel, as Dispose does, or aborts it when the close
        /// fails, before replacing it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // On the first call service is null, so Dispose does nothing.
            try
            {
                Dispose();
            }
            catch (CommunicationException)
            {
                ((IClientChannel)service).Abort();
            }
            g_valueA = valueA;
            g_valueB = valueB;
            // The channel comes from ServiceWrapper, built from both values. The previous channel
            // has already been closed or aborted.
            service = new ServiceWrapper<ServiceReference.IBridgeService>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted because WCF's Close throws on a faulted channel. The
        /// service field is not cleared afterwards.
        /// </summary>
        public void Dispose()
        {
            //code to dispose the managed resources of the class
            if (service != null)
            {
                if (((IClientChannel)service).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)service).Abort();
                }
                else
                {
                    ((IClientChannel)service).Close();
                }
            }
        }
    }
}
