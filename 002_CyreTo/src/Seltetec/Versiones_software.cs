/*
 * Static store for the console version text and the serial number, with the accepted serial range
 * that fnc_Versiones checks against. Version_de_consola_MENTOR fills the version from the assembly
 * on first use and keeps it until inicializar clears it.
 */
using System;

namespace Seltetec
{
    public class Versiones_software
    {

        public static string Version_consola = string.Empty;

        public static string Version_sistema_operativo = "";

        private static uint serialNumber = 0;

        public static UInt32 VALOR_SERIE_INICIAL = 100000;
        public static UInt32 VALOR_SERIE_FINAL = 999999;


        internal static void inicializar()
        {
            Version_consola = string.Empty;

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
                // Pads to six digits, so 42 gives "000042".
                return string.Format("{0:000000}", serialNumber);
            }

        }
        public static string Version_de_consola_MENTOR()
        {
            if (Version_consola == string.Empty)
            {
                Version_consola = fnc_Versiones.Devolver_ensamblado().Version.ToString();
            }

            return Version_consola;
        }

    }


}
