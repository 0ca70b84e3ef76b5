/*
 * Adapts a WCF service channel to COM callers: each public method forwards its arguments to the
 * matching IKBeGesieWCF operation and turns most failures into a COMException, or, during login,
 * into a reply code. Set_Appserver must run first, since it creates the channel held in com and
 * records host and port; ProgramLogin records its input so that InicializaServer can rebuild the
 * channel and log in again. Several methods catch CommunicationException, reconnect through
 * InicializaServer and retry the call once, while others only report the failure. COM-style
 * arguments are reshaped on the way in: DBNull becomes a one-element array holding an empty
 * string, and object arguments are cast to object arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KBeGesieBD.ServiceReference;
using KactusDiscovery;

namespace KBeGesieBD
{
    /// <summary>
    /// AutoDual exposes a class interface built from the public members, so COM clients can bind
    /// early or late; the ProgId is the name they create the object by.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C4F97119-715A-44CF-91F5-F603EEB36555")]
    [ComVisible(true)]
    [ProgId("KBeGesieBD.KBeGesie")]
    public class KBeGesie : IKBeGesie, IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception type name when a timeout or, in some methods, a lost
        /// connection is reported; it tells the user the inactivity time was exceeded and to sign
        /// in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Channel proxy created in Set_Appserver, null until then and replaced on each reconnect;
        /// the contract requires a session, so each new channel carries a new session.
        /// </summary>
        private IKBeGesieWCF com; 
        /// <summary>
        /// Last login input, stored by ProgramLogin so InicializaServer can send it again.
        /// </summary>
        private  object g_data_in;
        /// <summary>
        /// Receive the output of a replayed login; only g_Txterror is read, as the exception text
        /// when that login replies 1.
        /// </summary>
        private  object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private  string g_host;
        private  string g_port;


        /// <summary>
        /// Leaves com null; a service call made before Set_Appserver hits a null channel and comes
        /// back through the general catch as a COMException naming NullReferenceException.
        /// </summary>
        public KBeGesie()
        {
        }

        /// <summary>
        /// Rebuilds the channel and replays the last login. Needs an earlier Set_Appserver and
        /// ProgramLogin call, otherwise it passes the stored nulls. A login reply of 1 is raised as
        /// a COMException carrying the login's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // The replayed login overwrites g_data_out and g_Txterror; a reply of 1 also covers
            // ProgramLogin's own connection failures, which it returns as 1 instead of throwing.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror)== 1)
             throw new COMException(g_Txterror);
        }



        /// <summary>
        /// A null result from the service is returned as DBNull.Value so a successful call hands
        /// COM a value; ErrorCount and OwnerData are filled by the service call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {

                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.ServiceModel.FaultException faultExceptionKbe)
            {
                // Only the fault's message is passed on. FaultException derives from
                // CommunicationException, so this catch must stay above the reconnecting one or
                // service faults would trigger a reconnect and retry.
                throw new COMException(faultExceptionKbe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The channel and login are rebuilt and the update sent once more; an exception
                // from this retry leaves the method as is, since the sibling catch blocks do not
                // handle exceptions thrown inside a catch.
                this.InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.TimeoutException timeoutException)
            {
                // A timed-out update may already have been applied, so it is reported and not
                // sent again.
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
            }
            catch (System.Exception generalException)
            {
                // The full type name is followed directly by the message with no separator, e.g.
                // System.NullReferenceException immediately followed by its text.
                throw new System.Runtime.InteropServices.COMException(generalException.GetType().FullName + generalException.Message);
            }
        }


        /// <summary>
        /// Params is normalized to an object array before the call: DBNull becomes a one-element
        /// array holding an empty string, an array is passed as is, and any other value is wrapped,
        /// so Params = 5 is sent as [5].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
      {
              

            if (CommandText == null)
                CommandText = "";

            if (Params is System.DBNull)
                Params = "";

            Object[] P_TmpParams ; //pasa a matriz de objetos

            if (Params is Object[])
              {
                  P_TmpParams = (object[])Params;

              }
            else
                {
                    P_TmpParams = new Object[1];
                    P_TmpParams[0] = Params;
                      	
                }

            try
            {

                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P_TmpParams, ref OwnerData);

                // The caller's Params is reset to an empty string after the call; parameters
                // returned through P_TmpParams are not copied back to it.
                Params = "";

                return result;
            }
            catch (System.ServiceModel.FaultException faultExceptionKbe)
            {
                throw new System.Runtime.InteropServices.COMException(faultExceptionKbe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P_TmpParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                // A timeout is treated like a lost connection: the channel and login are rebuilt
                // and the read repeated once.
                this.InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P_TmpParams, ref OwnerData);
                Params = "";
                return result;

            }
            catch (System.Exception generalException)
            {
                throw new System.Runtime.InteropServices.COMException(generalException.GetType().FullName + generalException.Message);
            }
      
      }
      
      
      /// <summary>
      /// Data must be DBNull or an object array; the cast happens before the try, so any other type
      /// throws InvalidCastException without being turned into a COMException.
      /// </summary>
      public object AS_DataRequest(string ProviderName, object Data)
      {
          Object[] pTemp ; //pasa a matriz de objetos

          if (!(Data is System.DBNull))
          {
              pTemp = (Object[])Data;

          }
          else
          {

               pTemp = new Object[1];
               pTemp[0] = "";

          }

          try
          {

             
              return com.AS_DataRequest(ProviderName, pTemp);
          }
          catch (System.ServiceModel.FaultException faultExceptionKbe)
          {
              throw new COMException(faultExceptionKbe.Message);
          }
          catch (System.ServiceModel.CommunicationException)
          {
              this.InicializaServer();
              return com.AS_DataRequest(ProviderName, pTemp);
          }
          catch (System.TimeoutException t)
          {
              // Unlike AS_GetRecords, a timeout here is reported without reconnecting.
              throw new System.Runtime.InteropServices.COMException(t.GetType().FullName + Message);

          }
          catch (System.Exception generalException)
          {
              throw new System.Runtime.InteropServices.COMException(generalException.GetType().FullName + generalException.Message);
          }
      }
      
      
      /// <summary>
      /// Faults pass their message, a lost connection reconnects and retries once, and a timeout is
      /// reported with Message, the same pattern as AS_GetParams and AS_RowRequest.
      /// </summary>
      public object AS_GetProviderNames()
      {
          try
          {
              return com.AS_GetProviderNames();
            
          }catch(System.ServiceModel.FaultException faultExceptionKbe)
          {
              throw new COMException(faultExceptionKbe.Message);
          }
          catch (System.ServiceModel.CommunicationException)
          {
              this.InicializaServer();
              return com.AS_GetProviderNames();
          }
          catch (System.TimeoutException timeoutException)
          {
              throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
              
          }
          catch (System.Exception generalException)
          {
              throw new System.Runtime.InteropServices.COMException(generalException.GetType().FullName + generalException.Message);
          }

          
      }
      
      
      public object AS_GetParams(string ProviderName, ref object OwnerData)
      {
          try
          {
              return com.AS_GetParams(ProviderName, ref OwnerData);
              

          }
          catch (System.ServiceModel.FaultException faultExceptionKbe)
          {
              
              throw new COMException(faultExceptionKbe.Message);
          }
          catch (System.ServiceModel.CommunicationException)
          {
              this.InicializaServer();
              return com.AS_GetParams(ProviderName, ref OwnerData);
             
          }
          catch (System.TimeoutException timeoutException)
          {
              throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
          }
          catch (System.Exception generalException)
          {
              throw new System.Runtime.InteropServices.COMException(generalException.GetType().FullName + generalException.Message);
          }
      }
      
      
      public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
      {
          try
          {

              // Row is forwarded without conversion; the contract lists object[] as a known type,
              // so an object array can be serialized here.
              return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);


          }
          catch (System.ServiceModel.FaultException faultExceptionKbe)
          {
              throw new COMException(faultExceptionKbe.Message);
          }
          catch (System.ServiceModel.CommunicationException)
          {
              this.InicializaServer();
              return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
          }

          catch (System.TimeoutException timeoutException)
          {
              throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
          }
          catch (System.Exception generalException)
          {
              throw new System.Runtime.InteropServices.COMException(generalException.GetType().FullName + generalException.Message);
          }
      }
      
      
      /// <summary>
      /// Unlike the other AS_ methods, a lost connection is not retried but reported with its own
      /// message, so this method sends the command at most once.
      /// </summary>
      public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
      {
          try
          {

              com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
          }
          catch (System.ServiceModel.FaultException faultExceptionKbe)
          {
               throw new COMException(faultExceptionKbe.Message);
          }
          catch (System.ServiceModel.CommunicationException communicationException)
          {
               throw new System.Runtime.InteropServices.COMException(communicationException.Message);
          }
          catch (System.TimeoutException timeoutException)
          {
               throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
          }
          catch (System.Exception generalException)
          {
               throw new System.Runtime.InteropServices.COMException(generalException.GetType().FullName + generalException.Message);
          }
      }
 

      /// <summary>
        /// Valido Usuarios
      /// </summary>
    public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
    {
            try
            {

                // Stored before the call so a later reconnect can replay this login.
                g_data_in = p_data_in;

                 // p_data_in must be an object array; another type throws InvalidCastException,
                 // which the general catch reports.
                 Object[] pDatain = (object[])p_data_in;

                 Object[] pDataout;

                 // The reply code comes straight from the service; InicializaServer treats 1 as a
                 // failed login.
                 int reply = com.ProgramLogin(pDatain, out pDataout, out p_txtError);

                p_data_out = pDataout;

                 return reply;
            }
            catch (System.ServiceModel.FaultException faultExceptionKbe)
            {
                throw new COMException(faultExceptionKbe.Message);
            }
            catch (System.ServiceModel.CommunicationException communicationException)
            {
                // Connection problems during login are not thrown. They come back as reply 1, the
                // failed login, with the message in p_txtError and 0 in p_data_out.
                p_data_out = 0;
                p_txtError = communicationException.Message; 
                return 1;

            }
            catch (System.TimeoutException timeoutException)
            {
                // A timeout is handled like a lost connection: reply 1 with the timeout's message.
                p_data_out =0;
                p_txtError = timeoutException.Message;
                return 1;
            }
            catch (System.Exception generalException)
            {
                // Only the message is kept here, without the exception type name that the other
                // methods prepend.
                throw new COMException(generalException.Message);
            }


      
    }




    /// <summary>
    /// DBNull input becomes a one-element array holding an empty string; any other input must be an
    /// object array, and that cast is outside the try, so a wrong type throws InvalidCastException
    /// unwrapped.
    /// </summary>
    public int Generic(Object pDataIN, out object pDataOUT)
    {

        Object[] pData_Temp;
        if (pDataIN is System.DBNull)
        {
            pData_Temp = new Object[1];
            pData_Temp[0] = "";
        }
        else
        {
            pData_Temp = (Object[])pDataIN;
        }

        try
        {


            // pData_Temp is both the argument and the out target; after the call it refers to the
            // returned array, which becomes pDataOUT.
            int reply = com.Generic(pData_Temp, out pData_Temp);

            pDataOUT = pData_Temp;

            return reply;
        }
        catch (System.ServiceModel.FaultException faultExceptionKbe)
        {
            throw new COMException(faultExceptionKbe.Message);
        }
        catch (System.ServiceModel.CommunicationException communicationException)
        {
            // Lost connections and timeouts are not retried here; they are reported as the type
            // name followed directly by Message.
            throw new COMException(communicationException.GetType().FullName  + Message);
        }
        catch (System.TimeoutException timeoutException)
        {
            throw new COMException(timeoutException.GetType().FullName  + Message);
        }
        catch (System.Exception generalException)
        {
            throw new COMException(generalException.GetType().FullName + "  " + generalException.Message);
        }
    }


    /// <summary>
    /// From here through AsignaEmpresa, errors are only reported, never retried, and communication,
    /// timeout and general messages put two spaces between the type name and the text.
    /// </summary>
    public DateTime BuscarFechaServidor()
    {
        try
        {

            return com.BuscarFechaServidor();
        }

        catch (System.ServiceModel.FaultException faultExceptionKbe)
        {
            throw new COMException(faultExceptionKbe.Message);
        }
        catch (System.ServiceModel.CommunicationException communicationException)
        {
             // For an EndpointNotFoundException, for example, the text starts with
             // System.ServiceModel.EndpointNotFoundException and two spaces, since GetType reports
             // the actual subclass caught.
             throw new COMException(communicationException.GetType().FullName + "  " + Message);
        }
        catch (System.TimeoutException timeoutException)
        {
             throw new COMException(timeoutException.GetType().FullName + "  " + Message);
        }
        catch (System.Exception generalException)
        {
            throw new COMException(generalException.GetType().FullName + "  " + generalException.Message);
        }
    }

    public void ActualizarSalidas(string pStCodProg)
    {
        try
        {

           com.ActualizarSalidas(pStCodProg);
        }

        catch (System.ServiceModel.FaultException faultExceptionKbe)
        {
            throw new COMException(faultExceptionKbe.Message);
        }
        catch (System.ServiceModel.CommunicationException communicationException)
        {
             throw new COMException(communicationException.GetType().FullName + "  " + Message);
        }
        catch (System.TimeoutException timeoutException)
        {
             throw new COMException(timeoutException.GetType().FullName + "  " + Message);
        }
        catch (System.Exception generalException)
        {
            throw new COMException(generalException.GetType().FullName + "  " + generalException.Message);
        }
    }

    /// <summary>
    /// The cast is inside the try, so a non-array pArrPrograma is reported as a COMException naming
    /// InvalidCastException; pTemp is reused as the out target and holds the returned array.
    /// </summary>
    public void  BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
    {
        try
        {
            //convierte a matriz de objetos
            object[] pTemp = (object[])pArrPrograma;

            com.BuscarPathProgramaArreglo(pTemp, pStParams, pStTipUsua, pStCodUsua, out pTemp);

            pDataOUT = pTemp;
        }

        catch (System.ServiceModel.FaultException faultExceptionKbe)
        {
            throw new COMException(faultExceptionKbe.Message);
        }
        catch (System.ServiceModel.CommunicationException communicationException)
        {
             throw new COMException(communicationException.GetType().FullName + "  " + Message);
        }
        catch (System.TimeoutException timeoutException)
        {
             throw new COMException(timeoutException.GetType().FullName + "  " + Message);
        }
        catch (System.Exception generalException)
        {
            throw new COMException(generalException.GetType().FullName + "  " + generalException.Message);
        }
    }

    public int GenerarRMT(Object pDataIN)
    {
        try
        {

            // A non-array pDataIN fails this cast inside the try and is reported through the
            // general catch; the reply code is returned unchanged.
            return com.GenerarRMT((object[])pDataIN);
        }

        catch (System.ServiceModel.FaultException faultExceptionKbe)
        {
            throw new COMException(faultExceptionKbe.Message);
        }
        catch (System.ServiceModel.CommunicationException communicationException)
        {
         
             throw new COMException(communicationException.GetType().FullName + "  " + Message);
        }
        catch (System.TimeoutException timeoutException)
        {
         
             throw new COMException(timeoutException.GetType().FullName + "  " + Message);
        }
        catch (System.Exception generalException)
        {
            throw new COMException(generalException.GetType().FullName + "  " + generalException.Message);
        }




    }

    public void AsignaEmpresa(Object pDataIN)
    {
        try
        {

            // Sends the array and returns nothing; a non-array input is reported like in
            // GenerarRMT.
            com.AsignaEmpresa((object[])pDataIN);
        }

        catch (System.ServiceModel.FaultException faultExceptionKbe)
        {
            throw new COMException(faultExceptionKbe.Message);
        }
        catch (System.ServiceModel.CommunicationException communicationException)
        {
        
             throw new COMException(communicationException.GetType().FullName + "  " + Message);
        }
        catch (System.TimeoutException timeoutException)
        {
        
             throw new COMException(timeoutException.GetType().FullName + "  " + Message);
        }
        catch (System.Exception generalException)
        {
            throw new COMException(generalException.GetType().FullName + "  " + generalException.Message);
        }



    }

    /// <summary>
    /// Sends the array and copies the returned array and error text to the out parameters; the
    /// reply code comes straight from the service.
    /// </summary>
    public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
    {
        try
        {

            //convertir a matriz de objetos
            object[] pTemp = (object[])pDataIN;
            Object[] pTemp1;
            int reply = com.EjecutarSQL(pTemp, out pTemp1, out pStError);

            pDataOUT = pTemp1;

            return reply;
        }

        catch (System.ServiceModel.FaultException faultExceptionKbe)
        {
            throw new COMException(faultExceptionKbe.Message);
        }
        catch (System.ServiceModel.CommunicationException)
        {
            // On a lost connection the channel and login are rebuilt and the statement sent once
            // more; the cast is repeated because the try block's pTemp is out of scope here, and a
            // failure in this retry is not wrapped.
            this.InicializaServer();
            object[] pTemp = (object[])pDataIN;
            Object[] pTemp1;
            int reply = com.EjecutarSQL(pTemp, out pTemp1, out pStError);
            pDataOUT = pTemp1;
            return reply;
        }
        catch (System.TimeoutException timeoutException)
        {
            // A timed-out statement may already have run, so it is reported and not run again.
            throw new COMException(timeoutException.GetType().FullName + "  " + Message);
        }
        catch (System.Exception generalException)
        {
            throw new COMException(generalException.GetType().FullName + "  " + generalException.Message);
        }
    }

       /// <summary>
       /// Opens a new channel through ServiceWrapper and keeps the arguments for reconnects. The
       /// previous channel is aborted once the new one is open.
       /// </summary>
       public void Set_Appserver(string valueA, string valueB)

        {
           // Stored before the channel is built, so even if building it throws, InicializaServer
           // later uses these values.
           g_host = valueA;    
           g_port = valueB;

           KactusDiscovery.ServiceWrapper<IKBeGesieWCF> serviceWrapper = new KactusDiscovery.ServiceWrapper<IKBeGesieWCF>(valueA, valueB);

           // WCF channel proxies implement IClientChannel; the old channel is aborted rather than
           // closed, so no close handshake is attempted on a connection that may already be
           // broken.
           if (com != null)
               ((IClientChannel)com).Abort();

           com = serviceWrapper.Channel;

            

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        public void Dispose()
        {
            if (com != null)
                 {
                   // Close on a faulted channel throws CommunicationObjectFaultedException, so a
                   // faulted channel is aborted and any other state is closed gracefully; com
                   // still refers to the channel afterwards.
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
