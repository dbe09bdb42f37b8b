/*
 * Exposes the WCF service to COM clients: KBeGencp is a COM-creatable class whose methods forward
 * each call over a channel built by Set_Appserver and turn failures into COMException, which COM
 * clients receive as an error result. Set_Appserver must run first, since every other method uses
 * the com field it fills. ProgramLogin records its input in g_data_in, and several methods react
 * to a CommunicationException (AS_GetRecords and Progreso also to a TimeoutException) by calling
 * InicializaServer, which rebuilds the channel from the stored host and port and replays that
 * login before the call is repeated once. Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KBeGencpBD.ServiceReference;

namespace KBeGencpBD

{
    /// <summary>
    /// COM-visible interface with a fixed GUID that COM clients bind to; array arguments are typed
    /// as object so COM variants can be passed, and the class casts them to object[] before calling
    /// the service.
    /// </summary>
    [ComVisible(true)]
    [Guid("2CD7DD52-FD5A-45C2-A3F1-920548E93888")]
    public interface IKBeGencp
    {   
        /// <summary>
        /// Must be called before any other member; it sets the host and port used by later calls
        /// and by reconnects.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);                
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int  GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int  EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError); 
        int  Progreso(object pDataIn, out object pDataOut, out string pStError);
        int  Procesar(object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// ProgId lets COM clients create the class by name, and AutoDual generates a class interface
    /// exposing every public member, including the AS_ methods that are not on IKBeGencp. Changing
    /// the GUID or ProgId breaks clients registered against the current values.
    /// </summary>
    [ComVisible(true), Guid("157E0A55-A5AD-4990-9D48-A9A1CC957A7D"), ProgId("KBeGencpBD.KBeGencp"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class KBeGencp : IKBeGencp,Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended to the exception type name when a timeout, or in some methods a
        /// communication failure, is reported; it replaces the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel to the service; null until Set_Appserver runs, and replaced whenever
        /// InicializaServer reconnects.
        /// </summary>
        IKBeGencpWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call; InicializaServer sends it again so the new session
        /// gets the same login data.
        /// </summary>
        object g_data_in = null;
        /// <summary>
        /// g_data_out and g_Txterror receive the outputs of the replayed login; only g_Txterror is
        /// read, as the exception text when that login returns 1.
        /// </summary>
        object g_data_out = null;
        string g_Txterror = null;
        /// <summary>
        /// g_host and g_port are kept from Set_Appserver so InicializaServer can build a new
        /// channel to the same address.
        /// </summary>
        string g_host = null;
        string g_port = null;
        /// <summary>
        /// A public parameterless constructor lets COM clients create the class; the channel is set
        /// up afterwards by Set_Appserver.
        /// </summary>
        public KBeGencp()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored address and logs in again with the data of the last
        /// ProgramLogin call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // Only a result of exactly 1 counts as failure. ProgramLogin returns 0 when the login
            // itself hits a communication or timeout error, so in that case nothing is thrown here
            // and the caller goes on to repeat its own call on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host , string port)
            {
                g_host = host;
                g_port = port;
                // Each call makes a new ServiceWrapper and takes its Channel, replacing the
                // channel from any earlier call, so all later calls and reconnects go through the
                // new one.
                ServiceWrapper<IKBeGencpWCF> wrapper = new ServiceWrapper<IKBeGencpWCF>(host, port);
                com = wrapper.Channel;
            }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards the update call; a null result becomes DBNull.Value, which COM interop passes
        /// as a VT_NULL variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,  ref object OwnerData)
             {
                 try
                    {
                        object vres;
                        vres =
                             com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                         
                        if (vres == null)
                            return System.DBNull.Value;
                        else
                            return vres;

                    }
                 catch (System.ServiceModel.FaultException faultException)
                        {
                            // FaultException derives from CommunicationException, so it must be
                            // caught first; otherwise a server-side fault would start a reconnect
                            // and a second call instead of reporting the server's message.
                            throw new System.Runtime.InteropServices.COMException(faultException.Message);
                        }
                 catch (CommunicationException communicationException)
                    { 
                                // The retry runs inside the catch block, so if it fails as well
                                // the exception leaves the method as it is; the sibling catch
                                // clauses below do not cover code inside a catch.
                                InicializaServer();

                                object vres;
                                vres =
                                    com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                                if (vres == null)
                                    return System.DBNull.Value;
                                else
                                    return vres;
                      
                    }
                 catch (TimeoutException timeoutException)
                    {
                        // Timeouts are not retried here; the text is the exception type name
                        // followed directly by the Message field, with no separator.
                        throw new COMException(timeoutException.GetType().FullName +
                                                   Message);
                    }
                 catch (Exception e)
                        {
                            // Any other error, including a NullReferenceException when
                            // Set_Appserver never ran, becomes a COMException of the type name and
                            // message joined directly.
                            throw new COMException(e.GetType().FullName + e.Message);
                        }
                
            }

        /// <summary>
        /// COM inputs are normalised before the call: a null CommandText becomes an empty string
        /// and Params is always sent as an object array. For example DBNull becomes "" and then the
        /// one-element array {""}, a scalar 5 becomes {5}, and an object[] is sent unchanged.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, ref Object Params, ref Object OwnerData)
             {
              
                 if (CommandText == null) CommandText = "";
                 if (Params is DBNull)   Params = "";
                 Object[] aParams = null;

                 if (Params is Object[] && !(Params is DBNull) )
                    aParams = (object[])Params;
                 else
                 {
                     aParams = new Object[1];
                     aParams[0] = Params;
                 }

                 try
                        {
                            Object vres; 
                            vres =
                            com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                           // After the call the caller's Params is set to an empty string; the
                           // array the service returned in aParams is not passed back.
                           Params = "";

                            return vres;
                       
                        }
                 catch (System.ServiceModel.FaultException faultException)
                        {
                            throw new System.Runtime.InteropServices.COMException(faultException.Message);
                        }
                 catch (CommunicationException communicationException)                 
                    {
                        
                            InicializaServer();

                            Object vres; 
                            vres =
                            com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                             Params = "";

                            return vres;       
                        
                    }
                 catch (TimeoutException timeoutException)
                    {
                            // Unlike most methods here, AS_GetRecords also retries after a
                            // TimeoutException, with the same rebuild, re-login and single repeat
                            // as for a communication failure.
                            InicializaServer();
                            Object vres; 
                            vres =
                               com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                            Params = "";

                            return vres;                            
                    }
                 catch (Exception e)
                        {
                            throw new COMException(e.GetType().FullName + e.Message);
                        }
            }
             

        /// <summary>
        /// Data is cast before the try block, so a value that is not an array raises
        /// InvalidCastException directly instead of a COMException. DBNull is sent as the
        /// one-element array {""}, and null passes through as a null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
             {
                 Object[] aData = null;
                if (!(Data is DBNull))
                {
                    aData = (object[]) (Data);
                }
                else {
                    aData = new Object[1];
                    aData[0] = "";
                }

                try
                        {
                            return com.AS_DataRequest(ProviderName, aData);
                        }
                 catch (System.ServiceModel.FaultException faultException)
                        {
                            throw new System.Runtime.InteropServices.COMException(faultException.Message);
                        }
                 catch (CommunicationException communicationException)                 
                    {
                            InicializaServer();                
                            // Same reconnect-and-repeat step as AS_ApplyUpdates; a failure of the
                            // repeated call is not wrapped.
                            return com.AS_DataRequest(ProviderName, aData);
                   }
                 catch (TimeoutException timeoutException)
                    {
                        throw new COMException(timeoutException.GetType().FullName +
                                                   Message);
                    }
                 catch (Exception e)
                        {
                            throw new COMException(e.GetType().FullName + e.Message);
                        }
            }

        public object AS_GetProviderNames()
             {
                 try
                        {
                            return com.AS_GetProviderNames();       
                        }
                 catch (System.ServiceModel.FaultException faultException)
                        {
                            throw new System.Runtime.InteropServices.COMException(faultException.Message);
                        }
                 catch (CommunicationException communicationException)                 
                    {
                            InicializaServer();                
                            // The operation takes no input, so the repeated request after
                            // reconnecting is identical to the first.
                            return com.AS_GetProviderNames();       
                   }
                 catch (TimeoutException timeoutException)
                    {
                        throw new COMException(timeoutException.GetType().FullName +
                                                   Message);
                    }
                 catch (Exception e)
                        {
                            throw new COMException(e.GetType().FullName + e.Message);
                        }
            }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
             {
                 try
                        {
                            // OwnerData is ref, so on success the caller sees the value from the
                            // reply.
                            return com.AS_GetParams(ProviderName, ref OwnerData);
                        }
                 catch (System.ServiceModel.FaultException faultException)
                        {
                            throw new System.Runtime.InteropServices.COMException(faultException.Message);
                        }
                 catch (CommunicationException communicationException)                 
                    {
                            InicializaServer();                
                            return com.AS_GetParams(ProviderName, ref OwnerData);
                   }
                 catch (TimeoutException timeoutException)
                    {
                        throw new COMException(timeoutException.GetType().FullName +
                                                   Message);
                    }
                 catch (Exception e)
                        {
                            throw new COMException(e.GetType().FullName + e.Message);
                        }
            }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
             {
                 try
                        {
                            // Row is passed through as given, with no DBNull or array conversion,
                            // unlike AS_DataRequest.
                            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                        }
                 catch  (System.ServiceModel.FaultException faultException)
                        {
                            throw new System.Runtime.InteropServices.COMException(faultException.Message);
                        }
                 catch (CommunicationException communicationException)                 
                    {
                            InicializaServer();                
                            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                   }
                 catch (TimeoutException timeoutException)
                    {
                        throw new COMException(timeoutException.GetType().FullName +
                                                   Message);
                    }
                 catch (Exception e)
                        {
                            throw new COMException(e.GetType().FullName + e.Message); 
                        }
            }

        /// <summary>
        /// Unlike the other AS_ methods, a communication failure is not retried here; it becomes a
        /// COMException carrying the exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
                  {
                    com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
                  }
            catch (System.ServiceModel.FaultException faultException)
                  {
                    throw new System.Runtime.InteropServices.COMException(faultException.Message);
                  }
            catch (CommunicationException communicationException)                 
                  {
                        throw new System.Runtime.InteropServices.COMException(communicationException.Message);
                  }
            catch (TimeoutException timeoutException)
                  {
                    throw new COMException(timeoutException.GetType().FullName +
                                                   Message);
                  }
            catch (Exception e)
                  {
                    throw new COMException(e.GetType().FullName + e.Message);
                  }
        }

        /// <summary>
        /// p_data_in is stored before the call, so InicializaServer replays it later even if this
        /// attempt fails. Communication and timeout failures are not thrown: the method returns 0,
        /// sets p_data_out to the integer 0 and puts the exception message in p_txtError, so a 0
        /// result may come from a local failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] data_out;
                // p_data_in must be an object array or null; any other type fails the cast and
                // reaches the last catch, which keeps only the message, without the type name.
                int vRes = com.ProgramLogin((object[])p_data_in, out data_out, out p_txtError);
                p_data_out = data_out;

                return vRes;

            }
            catch (System.ServiceModel.FaultException faultException)
            {
               throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                p_data_out = 0;
                p_txtError = communicationException.Message;
                return 0;
            }
            catch (TimeoutException timeoutException)
            {
                p_data_out = 0;
                p_txtError = timeoutException.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}; the cast sits outside the try, so other input that is not
        /// an array throws InvalidCastException unwrapped. No reconnect is tried: communication
        /// failures and timeouts both become the type name plus the Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            Object[] aData = null;
            if (pDataIN is DBNull) { aData = new Object[1]; aData[0] = ""; }
            else aData = (object[])pDataIN;
                        
            try
            {
                object[] data_out; 
                int vRes = com.Generic(aData, out data_out);
                pDataOUT = data_out;
                return vRes;
            }
            catch (System.ServiceModel.FaultException faultException)
            {

                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method and the ones after it up to AsignaEmpresa never reconnect; their error texts
        /// put two spaces between the type name and the text, while faults still report the
        /// server's message alone.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
               
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] data_out;
                // The cast of pArrPrograma is inside the try, so an argument that is not an array
                // ends as a COMException whose text starts with System.InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
                
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
             try
             {
                // Returns the service's int result unchanged; the cast and error handling match
                // BuscarPathProgramaArreglo.
                return com.GenerarRMT((object[])pDataIN);
             }

             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (CommunicationException communicationException)
             {
                 throw new COMException(communicationException.GetType().FullName + "  " + Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new COMException(timeoutException.GetType().FullName + "  " + Message);
             }
             catch (Exception e)
             {
                 throw new COMException(e.GetType().FullName + "  " + e.Message);
             }
        }

        public void AsignaEmpresa(object pDataIN)
        {
           try
           {
                com.AsignaEmpresa((object[])pDataIN);                
            }
           catch (System.ServiceModel.FaultException faultException)
           {
               
               throw new System.Runtime.InteropServices.COMException(faultException.Message);
           }
           catch (CommunicationException communicationException)
           {
               throw new COMException(communicationException.GetType().FullName + "  " + Message);
           }
           catch (TimeoutException timeoutException)
           {
               throw new COMException(timeoutException.GetType().FullName + "  " + Message);
           }
           catch (Exception e)
           {
               throw new COMException(e.GetType().FullName + "  " + e.Message);
           }
        }
        
        /// <summary>
        /// Retries once, after a re-login, on a CommunicationException but reports timeouts without
        /// retrying; the out parameters are taken from whichever call returns.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
             {
                object[]  DataOUT;
                int nRes = com.EjecutarSQL((object[])pDataIN,out DataOUT,out pStError);
                pDataOUT = DataOUT;
                return nRes;
             }
            catch (System.ServiceModel.FaultException faultException)
             {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
            catch (CommunicationException communicationException)
             {
                InicializaServer();
                object[] DataOUT; 
                int nRes = com.EjecutarSQL((object[])pDataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return nRes;
             }
            catch (TimeoutException timeoutException)
              {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
              }
            catch (Exception e)
              {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
              }
        }

        /// <summary>
        /// Retries once on either a CommunicationException or a TimeoutException; both retries run
        /// inside their catch blocks, so a second failure leaves the method unwrapped.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] DataOUT;
                int nRes = com.Progreso((object[])pDataIn, out DataOUT, out pStError);
                pDataOut = DataOUT;
                return nRes;
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                InicializaServer();
                object[] DataOUT;
                int nRes = com.Progreso((object[])pDataIn, out DataOUT, out pStError);
                pDataOut = DataOUT;
                return nRes;
            }
            catch (TimeoutException timeoutException)
            {
                InicializaServer();
                object[] DataOUT;
                int nRes = com.Progreso((object[])pDataIn, out DataOUT, out pStError);
                pDataOut = DataOUT;
                return nRes;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Failures are handled like ProgramLogin: communication and timeout errors return 0, set
        /// pDataOut to the integer 0 and put the message in pStError, with no reconnect; faults and
        /// other errors still throw COMException.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] DataOUT;
                int nRes = com.Procesar((object[])pDataIn, out DataOUT, out pStError);
                pDataOut = DataOUT;
                return nRes;
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                pDataOut = 0;
                pStError = communicationException.Message;
                return 0;
            }
            catch (TimeoutException timeoutException)
            {
                pDataOut = 0;
                pStError = timeoutException.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Closing a faulted WCF channel throws, so a faulted channel is aborted and any other is
        /// closed normally; the casts expect the channel object to implement IClientChannel.
        /// </summary>
        public void Dispose()
        {
            // Nothing is done when Set_Appserver never ran and no channel exists.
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
