/*
 * Receives 32-character hex strings from the connection agent's IRQ callback, turns each into a
 * 16-byte frame and, for frames whose target byte is 7, dispatches on byte 0 to update shared
 * device state or post WinMSG notifications. Init installs Funcion_RecibidaCadenaDriver as the
 * agent's callback after disabling the current one, while SetIRQReceiverHandler adds a
 * caller-supplied function instead. SELLEZODevice calls Init before
 * Enviar_RESET_y_INTERRUPCION_ENABLE, so the callback is in place before interrupts are enabled. A
 * single lock object serializes frame processing.
 */
using System;
using System.Threading;
using static Seltetec.Componentes.CYMEVIA700Core;

using Seltetec;
using Seltetec.Libreria;
using Seltetec.clases;

namespace CyreTo
{
    public class EventosSistema
    {
        #region Constructor
        public void Init()
        {
            // Disabling first means the agent starts from a disabled state, and assigning with =
            // rather than += replaces whatever FireFuncionIRQ held.
            AnularHandlerIRQ();
            ConnectionManager.Agente.FireFuncionIRQ = Funcion_RecibidaCadenaDriver;
        }

        /// <summary>
        /// Swaps in a caller-supplied frame handler: the current IRQ callback is disabled through
        /// Deinit, then funcion is combined onto FireFuncionIRQ.
        /// </summary>
        public void SetIRQReceiverHandler(Func<string, bool> funcion)
        {
            Deinit();
            ConnectionManager.Agente.FireFuncionIRQ += funcion;
        }
        
        public void Deinit()
        {
            AnularHandlerIRQ();
        }
        #endregion

        #region Variables
        public const int DEV_DATOS_ENCODER = 1;
        public const int LECTURA_DATO_IRQ = 2;
        public const int DEV_DATOS_ENCODER_VIRTUAL_UP = 3;
        public const int DEV_DATOS_ENCODER_VIRTUAL_DOWN = 4;
        public const int DEV_DATOS_EDIT_KEYBOARD = 6;
        public const int WM_CLOSE_APPLICATION = 5;
        private const double C_FACTOR_TIMER = 0.0001;
        static bool Driver_ABIERTO = false;
        public static bool Salir_aplicacion = false;
        public static bool m_bPrioridad_alta = false;
        public static bool m_bPrioridad_baja = false;
        public static long Valor_marca_recepcion;
        #endregion Variables
        #region Hilo Encoder
        ThreadStart Funcion_encoder;
        Thread hilo_encoder;
        #endregion Hilo Encoder

        /// <summary>
        /// Set to true on every disable; Init does not clear it.
        /// </summary>
        internal bool HandlerIRQAnulado = false;
        internal void AnularHandlerIRQ()
        {
            HandlerIRQAnulado = true;
            ConnectionManager.Agente.DisableFuncionIRQ();
        }

        /// <summary>
        /// Resets the device, waits 2000 ms, then enables interrupts on the Mainbus target; the
        /// calling thread is blocked for the whole two seconds.
        /// </summary>
        public void Enviar_RESET_y_INTERRUPCION_ENABLE()
        {
            LibDevice.SELLEZO_Reset();

            Thread.Sleep(2000);

            Seltetec.Componentes.CYMEVIA700Core.Device.Targets.Mainbus.BPC_Funcion_Habilitar_interrupciones(true);
        }

        /// <summary>
        /// The device is reset first and only then disconnected.
        /// </summary>
        internal void CloseConnection()
        {
            LibDevice.SELLEZO_Reset();
            ConnectionManager.Disconnect();
        }

        /// <summary>
        /// Held by Funcion_RecibidaCadenaDriver so frames from concurrent callbacks are handled one
        /// at a time.
        /// </summary>
        System.Object locker = new System.Object();
        /// <summary>
        /// Reads characters 31 then 30, the same digit swap string2byte uses, so the result equals
        /// byte 15 of the frame; a string ending in "70" gives "07", target 7.
        /// </summary>
        byte devolver_target(ref string cadena)
        {
            return Convert.ToByte(Convert.ToString(cadena[31]) + Convert.ToString(cadena[30]), 16);
        }
        /// <summary>
        /// Same swap on characters 29 and 28, giving byte 14, then keeps bits 4 to 6 with the 0x70
        /// mask; "F3" reads as 0x3F and masks to 0x30.
        /// </summary>
        byte devolver_cmd_o_evnt(ref string cadena)
        {
            return Convert.ToByte(Convert.ToByte(Convert.ToString(cadena[29]) + Convert.ToString(cadena[28]), 16) & 0x70);
        }

        /// <summary>
        /// Callback for each driver string: returns false on any exception and true otherwise,
        /// including frames whose target is not 7, which are ignored.
        /// </summary>
        internal bool Funcion_RecibidaCadenaDriver(string cadena)
        {
            bool ret_val = true;
            System.Threading.Monitor.Enter(locker);

            try
            {
                byte cmd_o_evt = 0;
                // These header reads come before the length check: a string shorter than 32
                // characters throws here and is caught, while a longer one is rejected by the
                // check below; both cases return false.
                cmd_o_evt = devolver_cmd_o_evnt(ref cadena);
                byte target;
                target = devolver_target(ref cadena);


                if (cadena.Length != 32)
                    throw new Exception();

                // A 32-character string always gives 16 bytes; bad hex makes string2byte return
                // null, so reading Length throws and the catch returns false.
                byte[] buffer_temp = UtilsLibrary.string2byte(cadena);
                if (buffer_temp.Length != 16)
                    return false;

                byte n_trama = buffer_temp[1];
                byte comando = buffer_temp[0];
    
                // Only target 7 reaches the dispatcher; byte 0 selects the handler.
                if (target == 7)
                    GestionarEventos(comando, ref buffer_temp);
            }
            catch
            {
                ret_val = false;
            }
            finally
            {
                System.Threading.Monitor.Exit(locker);
            }
            return ret_val;
        }





        /// <summary>
        /// Dispatches a frame on its command byte. Some commands wrap the decoded CMDRecvFromIRQ in
        /// an IRQData marked Available and post it; others update shared status or version objects,
        /// and some of those post a notification with no data. WinMSG invokes subscribers directly,
        /// so each handler runs on this thread while the caller still holds the lock. Codes not
        /// listed are ignored.
        /// </summary>
        protected void GestionarEventos(byte comando, ref byte[] datos)
        {
            CMDRecvFromIRQ cmdRec = new CMDRecvFromIRQ();
            IRQData irqdata = null;
            switch (comando)
            {
                case 0x11:
                    cmdRec.Get(ref datos);
                    irqdata = new IRQData();
                    irqdata.objectData = cmdRec;
                    irqdata.Available = true;
                    WinMSG.SendAsyncMessage(WM_MESSAGES.WM_READ_DATA_RECEIVED, irqdata, 0, 0);
                    break;
                case 0x13:
                    CYMEVIADevice.settings.hardwareStatus.setIndicatorStatus(ref datos);
                    CYMEVIADevice.settings.hardwareStatus.setMeasures(ref datos);
                    WinMSG.SendAsyncMessage(WM_MESSAGES.WM_ASW_CONTACT_STATUS, 0, 0);
                    break;
                case 0x30:
                    cmdRec.Get(ref datos);
                    irqdata = new IRQData();
                    irqdata.objectData = cmdRec;
                    irqdata.Available = true;
                    WinMSG.SendAsyncMessage(WM_MESSAGES.WM_NFE_ANSWER, irqdata, 0, 0);
                    break;
                // Decoded, but nothing is posted.
                case 0xFF:
                    cmdRec.Get(ref datos);
                    break;
                case 0x2A:
                    cmdRec.Get(ref datos);
                    irqdata = new IRQData();
                    irqdata.objectData = cmdRec;
                    irqdata.Available = true;
                    WinMSG.SendAsyncMessage(WM_MESSAGES.WM_MESSAGE_RECEIVED, irqdata, 0, 0);
                    break;
                case 0x2B:
                    Mainbus.CalcularDatosRecibidos(ref datos);
                    break;
                case 0x2F:
                    ActionResult resVersionFirmware = Mainbus.ReceivedDataforVersion(ref datos);
                    // On success the version is stored as a float; on failure the error code is
                    // stored instead, and the notification is sent in both cases.
                    Versiones_mentor_software.MainBus = resVersionFirmware.IsOk ? Convert.ToSingle(resVersionFirmware.getReturnObject()) : resVersionFirmware.getErrorCode();
                    WinMSG.SendAsyncMessage(WM_MESSAGES.WM_FIRMWARE_VERSION_RECEIVED,0,0);
                    break;

                case 0x3E:
                    Versiones_hardware.MicroController.setData(ref datos);
                    WinMSG.SendAsyncMessage(WM_MESSAGES.WM_MICROCONTROLLER_INFO__RECEIVED, 0, 0);
                    break;
                case 0x3A:
                    VersionFirmwareWinc1500.setFirmware(ref datos,datos[1]);
                    break;
                case 0x3B:
                    Seltetec.Targets.MAC_ADDRESS_ETHERNET.SetValue(ref datos);
                    break;
                case 0x31:
                    SELLEZOCommand battery = SELLEZOCommand.DecodeBytes(ref datos);
                    // The battery message is posted only when decoding succeeds and
                    // setBatteryValues returns true.
                    if (battery.IsOk)
                        if (CYMEVIADevice.settings.hardwareStatus.setBatteryValues(battery.DataBuffer))
                        {
                            WinMSG.SendAsyncMessage(WM_MESSAGES.WM_BATTERY_INFO_RECEIVED, 0, 0);
                        }
                    break;
                case 0x37:
                    QuasarCORE.classes.SOAPController.Instancia.SetLockDataReceivedFromDevice(datos);
                    break;
                case 0x3D:
                    QuasarCORE.classes.SOAPController.Instancia.SetDataForLockedDate(ref datos);
                    break;
            }
        }


    }
}
