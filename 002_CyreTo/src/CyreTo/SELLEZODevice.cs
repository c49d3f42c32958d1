/*
 * Holds the connection state of the device and drives start-up, connection and shutdown through an
 * EventosSistema instance and ConnectionManager. The shared instance lives in the static device
 * field and is reached through Instance; ConnectToDevice and Stop read status through Instance
 * rather than this, so that field must be set first. CreateComponentes must run before any method
 * that uses eventos or status. StartInit and InicializarVariablesSistema are empty hooks for
 * subclasses, called during start-up and after a close.
 */
using System;
using System.Globalization;
using System.Threading;

namespace CyreTo
{
    public class SELLEZODevice
    {
        #region Variables
        public static bool IniciandoPrograma = false;
        public bool EstaConectado = false;
        #endregion

        #region Componentes
        internal EventosSistema eventos;
        public StatusDevice status;
        #endregion

        #region Propiedades

        public bool IsConnected { get => EstaConectado; set => EstaConectado = value; }

        protected static SELLEZODevice device;
        protected static bool IsDeviceCreated
        {
            get { return device != null; }
        }
        #endregion Propiedades

        #region Delegate FireEventConnection
        public delegate void EventConnection(bool Value);
        public event EventConnection FireEventConnection;

        protected virtual void InicializarVariablesSistema()
        {
            
        } 

        internal void AnularHandlerEventConnection()
        {
            FireEventConnection = null;
        }
        #endregion //Delegate FireEventConnection
        
        /// <summary>
        /// Sets en-US formatting on the constructing thread, so numbers are formatted and parsed
        /// with '.' as the decimal separator.
        /// </summary>
        protected SELLEZODevice()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }



        #region Métodos Estáticos 

        /// <summary>
        /// Stops the shared instance, which closes its connection, then releases it; does nothing
        /// when no instance exists.
        /// </summary>
        public static void Dispose()
        {
            if (device != null)
            {
                device.Stop();
                device  = null;
            }
        }

        internal static SELLEZODevice Instance { get { return device; } }
        
        /// <summary>
        /// Reports only whether the shared instance exists.
        /// </summary>
        public static bool LoadXml()
        {
            if (device != null)
                return true;
            return false;
        }

        #endregion Métodos Estáticos

        #region Otros métodos
        public bool isFireEventConnectionAsigned{ get{return FireEventConnection!=null; }}


        /// <summary>
        /// Creates the objects used by the IRQ, connect and close paths; those paths fail with a
        /// null reference until this has run.
        /// </summary>
        internal virtual void CreateComponentes()
        {
            eventos = new EventosSistema();
            status = new StatusDevice();
        }


        public void AnularHandlerIRQ()
        {
            eventos.AnularHandlerIRQ();
        }

        public void SetIRQReceiverHandler(Func<string, bool> funcion)
        {
            eventos.SetIRQReceiverHandler(funcion);
        }

        public void setLocalIP(string _localip)
        {
            ConnectionManager.Agente.LocalIPToAsociate = _localip;
        }

        /// <summary>
        /// Order matters: the callback is installed before reset and interrupt enable, and
        /// StartInit runs only after the 2 s reset pause. It always returns true; an exception from
        /// any step propagates to the caller.
        /// </summary>
        public bool InitializeDevice()
        {
            WinMSG.SendAsyncMessage(WM_MESSAGES.WM_PERCENT_PROGRESS, 0, 50);
            IniciandoPrograma = true;
            TraceLog.Init();
            CultureInfo englishUSculture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = englishUSculture;
            Thread.CurrentThread.CurrentUICulture = englishUSculture;
            eventos.Init();
            eventos.Enviar_RESET_y_INTERRUPCION_ENABLE();
            StartInit();
            WinMSG.SendAsyncMessage(WM_MESSAGES.WM_PERCENT_PROGRESS, 0, 100);
            return true;
        }

        /// <summary>
        /// Performs the same steps as InitializeDevice.
        /// </summary>
        public bool InitializeDeviceDEBUG()
        {
            WinMSG.SendAsyncMessage(WM_MESSAGES.WM_PERCENT_PROGRESS, 0, 50);
            IniciandoPrograma = true;
            TraceLog.Init();
            CultureInfo englishUSculture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = englishUSculture;
            Thread.CurrentThread.CurrentUICulture = englishUSculture;
            eventos.Init();
            eventos.Enviar_RESET_y_INTERRUPCION_ENABLE();
            StartInit();
            WinMSG.SendAsyncMessage(WM_MESSAGES.WM_PERCENT_PROGRESS, 0, 100);
            return true;
        }

        protected virtual void StartInit() { }


        /// <summary>
        /// Same start-up as InitializeDevice, without the culture changes or progress messages,
        /// ending with Iniciar_Datos.
        /// </summary>
        void FncTrasCreacion()
        {
            IniciandoPrograma = true;
            TraceLog.Init();
            eventos.Init();
            eventos.Enviar_RESET_y_INTERRUPCION_ENABLE();

            Iniciar_Datos();
        }

        internal void Iniciar_Datos()
        {
        }

        bool Numero_valido = false;

        public bool IsNSeralValid() { return Numero_valido; }

        protected bool FuncionArranqueMentor()
        {
            return true;
        }
        #endregion


        /// <summary>
        /// Uses port 1661 and, unlike the two-argument overload, also stores a failed result, so
        /// IsConnected becomes false.
        /// </summary>
        public bool ConnectToDevice(string _ipMentor)
        {
            Instance.status.RemoteIP = _ipMentor;
            IsConnected = ConnectToDevice(_ipMentor, 1661);
            return IsConnected;
        }

        /// <summary>
        /// On success IsConnected is set and FireEventConnection is raised with true; on failure
        /// this overload changes neither.
        /// </summary>
        public bool ConnectToDevice(string _ipMentor ,int _port)
        {
            Instance.status.RemoteIP = _ipMentor;
            bool result = ConnectionManager.ConnectTo(_ipMentor, _port);
            if (result)
                setFireEventConnection(result);

            return result;
        }

        /// <summary>
        /// IsConnected is updated before subscribers are notified, so they already see the new
        /// value.
        /// </summary>
        internal void setFireEventConnection(bool _value)
        {
            IsConnected = _value;
            if (FireEventConnection != null)
                FireEventConnection(_value);
        }

        /// <summary>
        /// Clears the agent's IsListenThreadCloseAvailable flag before the close, which also raises
        /// the disconnect event.
        /// </summary>
        public void CloseConnectionByUser()
        {
            ConnectionManager.Agente.IsListenThreadCloseAvailable = false;
            CloseConnection();
        }

        public void CloseConnection()
        {
            CloseConnection(true);            
        }

        /// <summary>
        /// Resets and disconnects, disables the IRQ callback, optionally notifies with false, then
        /// calls the subclass hook to reset its variables.
        /// </summary>
        public void CloseConnection(bool fireEvent)
        {
            eventos.CloseConnection();
            eventos.AnularHandlerIRQ();
            if (fireEvent)
            {
                setFireEventConnection(false);
            }
            InicializarVariablesSistema();

        }

        /// <summary>
        /// Marks the shared status as closing before the trace log stops and the connection closes.
        /// </summary>
        public void Stop()
        {            
            Instance.status.CerrandoAplicacion = true;
            TraceLog.Stop();
            CloseConnectionByUser();
        }

        /// <summary>
        /// Sends one reset here; Enviar_RESET_y_INTERRUPCION_ENABLE then sends a second, waits 2 s
        /// and enables interrupts.
        /// </summary>
        public void SendRESET()
        {
            LibDevice.SELLEZO_Reset();
            eventos.Enviar_RESET_y_INTERRUPCION_ENABLE();
        }
    }
}
