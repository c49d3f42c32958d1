using CyreTo;
using LANDABEX.Targets;
using ObleLix.Settings;
using Seltetec.Targets;

namespace Seltetec.Componentes
{
    /// <summary>
    /// The analyzer as one SELLEZODevice: its settings, its command targets and its network
    /// discovery. There is one, created by CYMEVIA700Core.
    /// </summary>
    public class CYMEVIA700Device : SELLEZODevice
    {
        public CYMEVIA700Settings settings;
        public CYMEVIATargets Targets;
        public UDPDeviceDetection conexionUDP;

        internal CYMEVIA700Device()
        {
            device = this;
            CreateComponentes();
        }

        internal override void CreateComponentes()
        {
            base.CreateComponentes();
            settings = new CYMEVIA700Settings();
            Targets = new CYMEVIATargets();
            conexionUDP = new UDPDeviceDetection();
        }

        /// <summary>
        /// Asks the device, after reset and interrupt enable, for what the app shows and checks:
        /// firmware version and model, microcontroller, serial number (waits for it), Wi-Fi module
        /// and MAC; sets its clock; reads the calibration values; and asks for its lock state,
        /// whose answer starts the lock sync.
        /// </summary>
        protected override void StartInit()
        {
            Targets.Mainbus.Request_FirmwareVersion_IRQ();
            Targets.Mainbus.BPC_RequestMicroControllerInfo();
            fnc_Versiones.Leer_numero_serie_MENTOR();
            Targets.Mainbus.BPC_CheckWinC1500Firmware();
            Targets.Mainbus.BPC_CheckMACAddress_EthernetController();
            Targets.Mainbus.BPC_Send_Datetime();

            Targets.BPC700.ReadGainVRef();
            Targets.BPC700.ReadGainISense();
            Targets.BPC700.ReadGainIClose();
            Targets.BPC700.ReadGainITrip();
            Targets.BPC700.Get((ushort)CONST.IDENTIFIERS.byteGananciaRangeHAnalogInput);
            Targets.BPC700.Get((ushort)CONST.IDENTIFIERS.byteGananciaRangeLAnalogInput);
            Targets.BPC700.Get((ushort)CONST.IDENTIFIERS.byteOffsetRangeHAnalogInput);
            Targets.BPC700.Get((ushort)CONST.IDENTIFIERS.byteOffsetRangeLAnalogInput);

            _ = Targets.Mainbus.SendCommands();
            Targets.Mainbus.BPC_SEND_requestLOCKED();
        }

        /// <summary>
        /// Forgets what the last device reported (versions, model, board, microcontroller), as
        /// after a disconnection.
        /// </summary>
        public void ResetVariables()
        {
            Versiones_mentor_software.inicializar();
            Versiones_software.inicializar();
            fnc_Versiones.InicializarVariables();
            Versiones_hardware.setDevicelModel((byte)Versiones_hardware.Models.NONE);
            Versiones_hardware.ResetHardwareBoardModel();
            Versiones_hardware.MicroController.Reset();
        }
    }
}
