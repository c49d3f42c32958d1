/*
 * Reads, checks and stores version and serial number data for the console and the device. A serial
 * number comes either from a blocking request through the shared device's Mainbus or from a raw
 * reply; it is copied into both Versiones_software and Versiones_mentor_software and accepted only
 * inside Versiones_software's range, with rejected or failed reads zeroing Versiones_software
 * alone. Also caches the executing assembly name, reads the OS version, pulls a version number out
 * of an XML file and keeps a 50-byte hardware model buffer.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Text;
using Seltetec.Componentes;

namespace Seltetec
{
    public class fnc_Versiones
    {
        private static string sNograbado = string.Empty;

        private static AssemblyName Ensamblado = null;

        const string Fichero_actualizacion_xml = "fichero_actualizacion_zip.xml";

        internal static void InicializarVariables()
        {

        }

        public fnc_Versiones()
        {
        }

        private void Cargar_cadenas()
        {

        }

        public static AssemblyName Devolver_ensamblado()
        {
            if (Ensamblado == null)
            {
                // Cached after the first call, so later calls return the same AssemblyName.
                Ensamblado = Assembly.GetExecutingAssembly().GetName();
            }

            return Ensamblado;
        }

        public static bool Leer_numero_serie_MENTOR()
        {
            try
            {
                Versiones_software.SerialNumber = CYMEVIA700Core.Device.Targets.Mainbus.Recuperar_Numero_seriePseudoPolling();
                // The mentor copy keeps the raw value even when the range check resets
                // Versiones_software: 50000 is below 100000, so only Versiones_software becomes 0.
                Versiones_mentor_software.SerialNumber = Versiones_software.SerialNumber;
                if (Versiones_software.SerialNumber >= Versiones_software.VALOR_SERIE_INICIAL && Versiones_software.SerialNumber <= Versiones_software.VALOR_SERIE_FINAL)
                {
                    return true;
                }
                else
                {
                    Versiones_software.SerialNumber = 0;
                    return false;
                }
            }
            catch
            {
                Versiones_software.SerialNumber = 0;
                return false;
            }
        }

        public static string Version_de_sistema_operativo()
        {
            Versiones_software.Version_sistema_operativo = Cargar_NumeroVersionSO_de_registro();

            return Versiones_software.Version_sistema_operativo;
        }
        public static bool Peticion_numero_serie_DEVICE()
        {
            // Uses CYMEVIA700Core.CYMEVIADevice, not CYMEVIA700Core.Device as the serial read
            // does, and returns true without waiting for a reply.
            CYMEVIA700Core.CYMEVIADevice.Targets.Mainbus.Recuperar_Modelo();
            return true;
        }
        public static bool Received_numero_serie_Device(ref byte[] datos)
        {
            try
            {
                // Expects six UTF-8 digit characters at offset 3; a short or non-numeric buffer
                // throws, zeroes Versiones_software and leaves the mentor copy as it was.
                Versiones_software.SerialNumber = Convert.ToUInt32(System.Text.Encoding.UTF8.GetString(datos, 3, 6));
                Versiones_mentor_software.SerialNumber = Versiones_software.SerialNumber;
                if (Versiones_software.SerialNumber >= Versiones_software.VALOR_SERIE_INICIAL && Versiones_software.SerialNumber <= Versiones_software.VALOR_SERIE_FINAL)
                {
                    return true;
                }
                else
                {
                    Versiones_software.SerialNumber = 0;
                    return false;
                }
            }
            catch
            {
                Versiones_software.SerialNumber = 0;
                return false;
            }
        }
        public static string sLeer_numero_serie_MENTOR()
        {
            try
            {
                // With no serial held, the text tells a device that reported nothing ("No
                // recorded") from a failed read ("Reading fail"), using the flag
                // Recuperar_Numero_seriePseudoPolling sets; if the lookup throws, the previous
                // sNograbado text is returned.
                sNograbado = CYMEVIA700Core.CYMEVIADevice.Targets.Mainbus.Error_lectura_SN == false ? "No recorded" : "Reading fail";
                return Versiones_software.SerialNumber != 0 ? Versiones_software.SerialNumber.ToString() : sNograbado;
            }
            catch
            {
                return sNograbado;
            }

        }


        public static bool Grabar_numero_serie_MENTOR(UInt32 _numero_version)
        {
            try
            {
                Versiones_software.SerialNumber = _numero_version;
                // The static value is set before the device write, so it stays even when the write
                // returns false.
                return CYMEVIA700Core.CYMEVIADevice.Targets.Mainbus.Grabar_numero_serie(Versiones_software.SerialNumber);
            }
            catch
            {
                return false;
            }
        }

        public static string sVersion_de_sistema_operativo()
        {
            // The empty format item "{0:}" inserts the string unchanged.
            return string.Format("{0:}", Version_de_sistema_operativo());

        }
        private static string HKLM_GetString(string path, string key)
        {
            string sret = "";
            return sret;
        }

        public static string sVersion_de_sistema_operativo_FriendlyName()
        {
            string ret = "";

            return ret;
        }

        private static string Cargar_NumeroVersionSO_de_registro()
        {
            string sret = "";
            try
            {
                // Any exception while reading Environment.OSVersion gives "Unknown".
                sret = string.Format("{0}", Environment.OSVersion.ToString());
            }
            catch
            {
                sret = "Unknown";
            }


            return sret;
        }

        public static string Cargar_Version_MENTOR_xml(string _fichero_con_path)
        {
            XmlDocument datos_fichero_version = new XmlDocument();
            // With no resolver, loading does not fetch external entities or DTDs.
            datos_fichero_version.XmlResolver = null;
            string numero_version;

            numero_version = "";

            if (File.Exists(_fichero_con_path))
            {
                try
                {
                    datos_fichero_version.Load(_fichero_con_path);
                    XmlNodeList nodos_version_en_xml = datos_fichero_version.GetElementsByTagName("nVersion");
                    if (nodos_version_en_xml.Count > 0)
                    {
                        // Takes the first child's text of the first nVersion element; a missing
                        // file, bad XML, no nVersion element or one with no children all give an
                        // empty string.
                        numero_version = nodos_version_en_xml.Item(0).ChildNodes[0].InnerText;
                    }
                    else
                        throw new Exception();
                }
                catch
                {
                    numero_version = "";
                }
                finally
                {
                    datos_fichero_version = null;
                }
            }
            return numero_version;
        }

        private static byte[] bufferHardwareModel = new byte[50];

        public static void AlmacenarBufferModelosHardware(ref byte[] _modelos)
        {
            // The buffer is cleared first, so a shorter input leaves zeros after it; a null or
            // longer-than-50-byte input throws in the copy, is swallowed, and leaves the buffer
            // all zeros.
            System.Array.Clear(bufferHardwareModel, 0, bufferHardwareModel.Length);
            try
            {
                System.Array.Copy(_modelos, bufferHardwareModel, _modelos.Length);
            }
            catch
            {

            }
        }
        public static byte[] BufferHardwareModels
        {
            // Returns the live array, so callers see later updates and can change its contents.
            get { return bufferHardwareModel; }
        }
    }
}
