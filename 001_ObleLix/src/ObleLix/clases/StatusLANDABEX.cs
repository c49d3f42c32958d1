
using LANDABEX.classes.IOChannel;

using CyreTo;

using SOCKETS;

namespace ObleLix.clases
{
    /// <summary>
    /// Process-wide static state: the device name by model, feature flags and connection flags
    /// shared across the app.
    /// </summary>
    public class StatusLANDABEX
    {
        public const string DEVICE_NAME_DEFAULT = "CYMEVIA-X00-TX";
        public const string DEVICE_NAME_700 = "CYMEVIA-700-TR";
        public const string DEVICE_NAME_600 = "CYMEVIA-600-T";
        public const string DEVICE_NAME_500 = "CYMEVIA-500-TR";

        public const string DEVICE_APP = "BreakerAnalizerControl";
        public static string DEVICE_APP_NAME_NICE = "Breaker Analyzer Control";

        /// <summary>
        /// Read from Seltetec on every access; DALBELIO_SN_NO_CONNECTED is the text shown when no
        /// instrument is connected.
        /// </summary>
        public static string DALBELIO_SN { get { return Seltetec.Versiones_software.stringSerialNumber; } }
        public static string DALBELIO_SN_NO_CONNECTED = "------";

        public static string DEVICE_NAME = DEVICE_NAME_DEFAULT;
        public static string DEVICE_SHORT_NAME = "CYMEVIA";
        public static bool IsWifiEnabled = false;

        public static int iVentanaActiva = 0;

        //los comandos de omicron if es true. else IEC61810 son los estandar
        public static bool IsTargetsVersionCheckingRequired { get; set; } = true;

        //activa el módulo Source que envía datos de medida por UDP a IP 8.8.8.8 port:6060
        public static bool IsUDPMEasuresEnabled { get; set; } = false;

        //activa el envio de estado por wifi pasado desde SW9 sobre WIFI
        // y activa el envio de SN y versiòn por WIFI
        public static bool IsFactoryStatusEnabled { get; set; } = false;

        //activa los filtros necesarios para mejorar precisión paso LR en 50Hz
        public static bool IsFactoryFilterMeasureEnabled { get; set; } = false;

        public static bool IsConnected2DALBELIO = false;
        public static bool CloseWindowLocked = false;
        public static bool IsCicle_BIBO_Active { get; set; } = false; // es 0 -> "BI→BO" siempre está activo el ciclo BI→BO como en cualquier otro CYMEVIA. Es 1 - "BI→reed→BO" => Si BI no se activa en 50 ms después del comando de apertura (por ejemplo, el microseg 34 viene con una demora inicial), pero habilite el reconocimiento de reed encenderse dentro de los 50 ms desde el comando de apertura => se saltará los 100 ms de espera

        public static bool DISABLE_IRQ_EVENTS = false;
        public static bool DebugBySocket = false;

        static StatusLANDABEX()
        {
        }

        /// <summary>
        /// Unknown models fall back to the default name, as CYMEVIA_default does. Unlike
        /// GetNameByEnsayoModel, there is no 500 branch here.
        /// </summary>
        protected static string GetNameBytModel()
        {
            Seltetec.Versiones_hardware.Models _m = Seltetec.Versiones_hardware.Model_device;
            if (_m == Seltetec.Versiones_hardware.Models.CYMEVIA_600)
                return DEVICE_NAME_600;
            else if (_m == Seltetec.Versiones_hardware.Models.CYMEVIA_default)
                return DEVICE_NAME_DEFAULT;
            else if (_m == Seltetec.Versiones_hardware.Models.CYMEVIA_700)
                return DEVICE_NAME_700;
            else
                return DEVICE_NAME_DEFAULT;
        }

        internal static string GetNameByEnsayoModel(Ensayo_extended _ensayo)
        {
            // The model comes from the test data as 500, 600 or 700; any other value gives the
            // default name.
            ushort _m = _ensayo.Model;
            if (_m == 600)
                return DEVICE_NAME_600;
            else if (_m == 500)
                return DEVICE_NAME_500;
            else if (_m == 700)
                return DEVICE_NAME_700;
            else
                return DEVICE_NAME_DEFAULT;
        }

        public static void UpdateDeviceName()
        {
            // Until this runs after the hardware model is known, DEVICE_NAME stays the default.
            DEVICE_NAME = GetNameBytModel();
        }

        internal static void Write(string _data)
        {
            // With DebugBySocket the text goes out by UDP instead of the trace log, and without
            // the ">>>> " prefix.
            if( DebugBySocket)
                SocketUDPDebug.SendData(_data);
            else
                TraceLog.Write(TraceLog.Flag.DEBUG, ">>>> " + _data);
        }
    }
}
