/*
 * Exposes to COM a class that forwards data-provider calls and a set of general operations to a
 * sessionful WCF service through one shared channel, com. Set_Appserver builds that channel, and
 * ProgramLogin opens the session and keeps its input in g_data_in. Each forwarding method wraps
 * its remote call and turns failures into COMException. Several of them handle a
 * CommunicationException by calling InicializaServer, which rebuilds the channel from the saved
 * address values and replays the saved login, and then repeat the call once. Dispose closes or
 * aborts whichever channel com holds at that moment.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmPrtgeBD
{
    /// <summary>
    /// AutoDual gives COM clients a dual class interface, so members can be called both by dispatch
    /// and through a vtable. The Guid and ProgId attributes fix the identity the class is
    /// registered under.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("D5BEA689-E2FA-44E4-A57F-FB37B0BAE668")]
    [ProgId("KNmPrtgeBD.KNmPrtge")]
    public class KNmPrtge : IKNmPrtge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Returns the server's result, or DBNull.Value when it is null, so the COM caller receives
        /// a null variant instead of an empty reference. ErrorCount and OwnerData come from
        /// whichever call completed, the first one or the retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object tmp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return tmp == null ? DBNull.Value : tmp;
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After a CommunicationException the session is rebuilt and the delta is sent once
                // more. An exception from this second call is not caught by the catch clauses that
                // follow, so it reaches the caller without the type-name wrapping.
                InicializaServer();
                object tmp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return tmp == null ? DBNull.Value : tmp;
            }
            catch (System.TimeoutException gEX)
            {
                // The server may have applied the delta already, so it is not sent again. The
                // session is rebuilt for the next call.
                InicializaServer();
                throw new COMException(gEX.GetType().FullName + InactivityMessage);
            }
            catch (Exception EX)
            {
                // Any other failure becomes a COMException whose message is the exception type's
                // full name followed directly by its message, with no separator.
                throw new COMException(EX.GetType().FullName + EX.Message);
            }
        }

        /// <summary>
        /// Inputs are normalized before the call: a null CommandText becomes "", and Params is
        /// always sent as an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";

            object[] Params_Serv;

            // Example: a DBNull Params first becomes "" and is then sent as [""]; a scalar 5 is
            // sent as [5]; an object[] is sent as it is.
            if (Params is object[] && !(Params is System.DBNull))
                Params_Serv = (object[])Params;
            else
            {
                Params_Serv = new object[1];
                Params_Serv[0] = Params;
            }

            try
            {
                object tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_Serv, ref OwnerData);
                // Params is reset to an empty string, so values the server writes back into
                // Params_Serv are not returned to the caller. RecsOut and OwnerData are returned.
                Params = "";
                return tmp;
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_Serv, ref OwnerData);
                Params = "";
                return tmp;
            }
            catch (System.TimeoutException)
            {
                // Unlike the other provider calls, a timeout here also rebuilds the session and
                // repeats the read.
                InicializaServer();
                object tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_Serv, ref OwnerData);
                Params = "";
                return tmp;
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + EX.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as a one-element array holding "". Any other value must be an
        /// object[]. The cast runs before the try, so a value of another type throws
        /// InvalidCastException to the caller without the COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data_Serv;

            if (!(Data is System.DBNull))
                Data_Serv = (object[])Data;
            else
            {
                Data_Serv = new object[1];
                Data_Serv[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Data_Serv);
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data_Serv);
            }
            catch (System.TimeoutException gEX)
            {
                // Timeouts here are not retried. The caller gets the type name followed by the
                // inactivity text in InactivityMessage.
                throw new COMException(gEX.GetType().FullName + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + EX.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + EX.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + EX.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + EX.Message);
            }
        }

        /// <summary>
        /// This is the only AS_ call that does not reconnect on a CommunicationException. The
        /// failure's message is passed on and the channel is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + EX.Message);
            }
        }

        /// <summary>
        /// These hold the login input and the outputs of its last replay. ProgramLogin writes
        /// g_data_in, and InicializaServer reads it and overwrites g_data_out and g_Txterror.
        /// </summary>
        Object g_data_in;
        Object g_data_out;
        String g_Txterror;
        /// <summary>
        /// These are the address values from the last Set_Appserver, reused each time the channel
        /// is rebuilt.
        /// </summary>
        String g_valueA;
        String g_valueB;

        /// <summary>
        /// This text is appended after the exception type name when a timeout or lost connection is
        /// reported to the caller.
        /// </summary>
        String InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		#region Constructor
		/// <summary>
		/// COM activation needs a public parameterless constructor. Nothing is set up here, so com
		/// stays null until Set_Appserver runs. A forwarding call made before that fails with a
		/// NullReferenceException, which is reported as a COMException.
		/// </summary>
		public KNmPrtge()
		{  }

        /// <summary>
        /// This relies on Set_Appserver and ProgramLogin having run earlier, because it reuses
        /// their saved values. It throws a COMException carrying the server's error text when the
        /// replayed login is refused.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            // Only a return of 1 counts as a refused login. ProgramLogin returns 0 when the new
            // channel cannot reach the server, so that case does not throw here, and the caller's
            // retry meets the failure itself.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
		#endregion

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Both values are saved before the channel is built, so InicializaServer can later rebuild
        /// the same connection.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            {
                // Assigning com replaces the channel that all later calls and Dispose use. The old
                // one is aborted, so its connection and server session are released.
                if (com != null) ((IClientChannel)com).Abort();
                com = new ServiceWrapper<KNmPrtgeBD.ServiceReference.IKNmPrtgeWCF>(valueA, valueB).Channel;
            }
        }

        /// <summary>
        /// This returns the server's integer result and copies its output array and error text to
        /// the caller. The cast of p_data_in to Object[] happens inside the try, so a non-array
        /// input is reported as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // The input is stored before the call and the cast, so even a failed login leaves
                // it as the data InicializaServer will replay.
                g_data_in = p_data_in;
                object[] Lstr_Params_Out;

                Int32 Li_Retorno = com.ProgramLogin((Object[])(p_data_in), out Lstr_Params_Out, out p_txtError);

                p_data_out = Lstr_Params_Out;
                return Li_Retorno;
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException gEX)
            {
                // A lost connection or a timeout does not throw. The caller gets 0, a p_data_out
                // of 0, and the exception message in p_txtError.
                p_data_out = 0;
                p_txtError = gEX.Message;
                return 0;
            }
            catch (System.TimeoutException gEX)
            {
                p_data_out = 0;
                p_txtError = gEX.Message;
                return 0;
            }
            catch (Exception EX)
            {
                throw new COMException(EX.Message);
            }

        }

        /// <summary>
        /// A DBNull input is sent as [""]. Any other value must be an object[], and that cast runs
        /// before the try, so a mismatched type escapes without the COMException wrapping.
        /// </summary>
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN_Serv;

            if (pDataIN is System.DBNull)
            {
                pDataIN_Serv = new object[1];
                pDataIN_Serv[0] = "";
            }
            else
                pDataIN_Serv = (Object[])(pDataIN);

            try
            {
                object[] Lstr_Params_Out;
                Int32 Li_Retorno = com.Generic(pDataIN_Serv, out Lstr_Params_Out);

                pDataOUT = Lstr_Params_Out;
                return Li_Retorno;
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException gEX)
            {
                // Connection failures are not retried here. They are reported like timeouts, as
                // the type name followed directly by the inactivity text.
                throw new COMException(gEX.GetType().FullName + InactivityMessage);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + EX.Message);
            }
        }

        /// <summary>
        /// From this method on, messages put two spaces between the exception type name and the
        /// text that follows.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + EX.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + EX.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. Another value fails the cast inside the try and is
        /// reported as a COMException naming System.InvalidCastException. pDataOUT receives the
        /// server's output array.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] Lstr_Params_Out;
                com.BuscarPathProgramaArreglo((Object[])(pArrPrograma), pStParams, pStTipUsua, pStCodUsua, out Lstr_Params_Out);

                pDataOUT = Lstr_Params_Out;
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + EX.Message);
            }

        }

        /// <summary>
        /// This returns the server's integer result. pDataIN is cast to Object[] inside the try,
        /// and a lost connection is reported without a retry.
        /// </summary>
        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((Object[])(pDataIN));
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + EX.Message);
            }

        }

        /// <summary>
        /// Like GenerarRMT, this sends pDataIN as an object array and reports a lost connection
        /// without reconnecting.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[])(pDataIN));
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (System.TimeoutException gEX)
            {
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + EX.Message);
            }
        }

        /// <summary>
        /// This is the only method after the login group that reconnects and retries once, after a
        /// communication failure.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pDataOUT_Serv;

                Int32 Li_Retorno = com.EjecutarSQL((Object[])(pDataIN), out pDataOUT_Serv, out pStError);
                pDataOUT = pDataOUT_Serv;
                return Li_Retorno;
            }
            catch (System.ServiceModel.FaultException gEX)
            {
                throw new COMException(gEX.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The session is rebuilt, then the statement runs a second time with the same
                // input. Exceptions from this second attempt are not caught by the clauses that
                // follow.
                InicializaServer();
                Object[] pDataOUT_Serv;

                Int32 Li_Retorno = com.EjecutarSQL((Object[])(pDataIN), out pDataOUT_Serv, out pStError);
                pDataOUT = pDataOUT_Serv;
                return Li_Retorno;
            }
            catch (System.TimeoutException gEX)
            {
                // The server may have run the statement already, so it is not run again.
                InicializaServer();
                throw new COMException(gEX.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception EX)
            {
                throw new COMException(EX.GetType().FullName + "  " + EX.Message);
            }

        }

        /// <summary>
        /// This is the single channel shared by all forwarding calls. The service contract requires
        /// a session, so a replacement channel starts a new session, and InicializaServer logs in
        /// again on it.
        /// </summary>
        KNmPrtgeBD.ServiceReference.IKNmPrtgeWCF com;


        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel throws. Otherwise
        /// Close ends the session in the normal way. com keeps its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
        #endregion
    }


    /// <summary>
    /// This COM interface lists the connection, login and general operations. The provider calls
    /// whose names start with AS_ reach COM clients through Midas.IAppServer instead.
    /// </summary>
    [ComVisible(true)]
    [Guid("1C3A2F3A-744C-4C3D-ACC1-86F7BC05BE84")]
    public interface IKNmPrtge
    {
        void Set_Appserver(string valueA, string valueB);
        #region Metodos Generales
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        #endregion

        Int32 GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        /// <summary>
        /// The integer result is the server's return value, and pStError carries any error text the
        /// server sends back.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
