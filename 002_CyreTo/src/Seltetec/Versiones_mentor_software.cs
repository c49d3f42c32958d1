/*
 * Static store for the main bus firmware version and a copy of the serial number. MainBus starts
 * at -1, meaning not yet detected; Version_de_FirmwareMainController asks the device for the
 * version while it is negative and returns -1, so a later call returns the value once MainBus has
 * been set.
 */
using System;
using Seltetec.Componentes;
using CoreNETStandard.clases;

namespace Seltetec
{
    public class Versiones_mentor_software
    {
        public const int VALOR_SERIE_INICIAL = 106245;
        public const int VALOR_SERIE_FINAL = 920000;

        public static string Version_consola = string.Empty;

        public static string Version_sistema_operativo = "";

        public static float MainBus = -1.0F;
        public static bool IsValidSoftwareQuasar = true;
        public static float GPS = 0;

        private static uint serialNumber = 0;

        internal static void inicializar()
        {
            Version_consola = string.Empty;
            MainBus = -1.0F;
            IsValidSoftwareQuasar = true;
        }

        public static bool IsMainBusDetected
        {
            get
            {
                return MainBus >= 0.0F;
            }

        }

        public static float Version_de_FirmwareMainController()
        {
            if (!IsMainBusDetected)
            {
                // Needs CYMEVIA700Core.Device to be set; the request only starts the exchange, and
                // this call still returns -1.
                CYMEVIA700Core.Device.Targets.Mainbus.Request_FirmwareVersion_IRQ();
                return -1.0F;
            }
            return MainBus;
        }
        public static String sVersion_de_MainBUS()
        {
            float v = Version_de_FirmwareMainController();
            // A version of exactly 0 counts as detected but shows as "None", since only values
            // above 0 are formatted, so 1.5 gives "1.500".
            if (v > 0)
            {
                string f = HelperToConvert.AsEnglishString<float>(v, "{0:0.000}");
                if (!string.IsNullOrEmpty(f))
                {
                    return f;
                }
                else
                {
                    return "None";
                }
            }
            return "None";
        }
        public static UInt32 SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }
        public static String stringSerialNumber
        {
            get
            {
                return string.Format("{0:000000}", serialNumber);
            }
        }
    }
}
