/*
 * Exchanges the device's network settings as text over a PipeTCP channel, reading from and filling
 * the fields of the connection settings page. To write, sendDataCMD sends a SEND IO control that
 * carries the payload length, and then send writes the same payload as ASCII bytes. To read,
 * getDataCMD sends a GET IO control, and the received text is parsed by getDataAsync(string). The
 * payload is CRLF-separated lines: IP, netmask, gateway, DNS and the DHCP flag, plus SSID, hex
 * password and security type for Wi-Fi, ending in an empty line.
 */
using ObleLix.clases;
using ObleLix.controles;
using Seltetec.Componentes;
using LANDABEX.classes;
using LANDABEX.classes.Conexiones;
using LANDABEX.classes.interfaces;
using CyreTo;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ObleLix.Controladores
{
    /// <summary>
    /// Es el controlador del formulario de configuración TCP
    /// </summary>
    class ControladorSettingTCP : ControladorBase, IListenerCMD
    {
        const string SEPARATOR = "\r\n";
        internal PipeTCP gestorCommandos;
        public bool datosRecibidos { get; set; }
        private ObleLix.Forms.SettingConnectionPage settingConnectionPage { get { return MVC.controladorConexion.settingConnectionPage; } }

        /// <summary>
        /// Adapter selector value 0 means Wi-Fi and 1 means Ethernet.
        /// </summary>
        private bool IsWifiSelected { get { return settingConnectionPage.selectorAdaptador.getValue() == 0; } }
        private bool IsEthernetSelected { get { return settingConnectionPage.selectorAdaptador.getValue() == 1; } }

        internal ControladorSettingTCP()
        {
            gestorCommandos = new PipeTCP();
            gestorCommandos.setListener(this);
            datosRecibidos = false;
        }

        internal void get()
        {
        }

        /// <summary>
        /// The length goes out as four hex digits, high byte first. A 300-character payload
        /// (0x012C) gives "01" + "2C" = "012C", and only the low 16 bits are kept. send rebuilds
        /// the payload from the page, so the page values must not change in between or the
        /// announced length will not match.
        /// </summary>
        internal void sendDataCMD(byte _subcommand)
        {
            int longDatos = getData2Send().Length;
            string byte6nibble1 = string.Format("{0:X02}", (byte)((longDatos >> 8) & 0xFF));
            string byte6nibble0 = string.Format("{0:X02}", (byte)(longDatos & 0xFF));
            string longitud = string.Format("{0}{1}", byte6nibble1, byte6nibble0);
            LibDevice.SELLEZO_SendIOControlWithSubcommand((int)ESubcommandsCom.subcommand_SEND, _subcommand, longitud);
            gestorCommandos.modoBufferFile = false;
        }

        internal void getDataCMD(byte _subcommand)
        {
            // Evaluates to "00", a zero length, because the request carries no payload.
            string longitud = string.Format("{0}", 0).PadLeft(2,'0');
            LibDevice.SELLEZO_SendIOControlWithSubcommand((int)ESubcommandsCom.subcommand_GET, _subcommand, longitud);
            // A read sets modoBufferFile to true, while sendDataCMD sets it to false.
            gestorCommandos.modoBufferFile = true;
        }

        /// <summary>
        /// Runs send on a thread-pool task. Because this method is async void, callers cannot await
        /// its completion or catch its exceptions.
        /// </summary>
        public async void sendDataAsync()
        {
            await Task.Factory.StartNew(() =>
            {
                send();
            });

        }

        private void send()
        {
            //get data
            string datos2Write = getData2Send();
            //Write to buffer socket in bytes
            gestorCommandos.Write(Encoding.ASCII.GetBytes(datos2Write));
        }


        protected string getData2Send()
        {
            string datos = string.Empty;
            datos += settingConnectionPage.IPAddress.getValue() + SEPARATOR;
            datos += settingConnectionPage.NetMask.getValue() + SEPARATOR;
            datos += settingConnectionPage.Gateway.getValue() + SEPARATOR;
            datos += settingConnectionPage.DNS.getValue() + SEPARATOR;
            datos += settingConnectionPage.DHCP.getValue() ? "1" + SEPARATOR : "0" + SEPARATOR;

            if (IsWifiSelected)
            {
                datos += settingConnectionPage.SSID2connect.getValue() + SEPARATOR;
                // Password may have UTF8 characters in the string that  when they are converted as ascii are not supported
                // So we convert the Password to byte and then to string byte hexa character representation
                string password8bits = "";
                string password = settingConnectionPage.Password.getValue();
                foreach (char c in password)
                {
                    // Each char is written as its hex code in two digits. For example, "ab" becomes "6162".
                    password8bits += string.Format("{0:X2}", System.Convert.ToByte(c));
                }
                datos += password8bits + SEPARATOR;                
                datos += settingConnectionPage.selectorSecurity.getValue().ToString() + SEPARATOR;
            }
            // The extra separator ends the payload with an empty line, after five fields for
            // Ethernet or eight for Wi-Fi.
            datos += SEPARATOR;

            return datos;

        }

        /// <summary>
        /// With DHCP selected, the result is true without checking the address fields. Otherwise
        /// all four fields must be valid.
        /// </summary>
        internal bool isValidConfiguracion()
        {
            bool retValue = false;
            retValue = settingConnectionPage.isDhcpSelected ? true : (settingConnectionPage.IPAddress.IsValidValue &&
                                                                                settingConnectionPage.NetMask.IsValidValue &&
                                                                                settingConnectionPage.Gateway.IsValidValue &&
                                                                                settingConnectionPage.DNS.IsValidValue);
            return retValue;
        }

        public bool getDataAsync(string _data)
        {
            try
            {
                // StringSplitOptions.None keeps empty fields, so positions match the sender. An
                // Ethernet payload with its closing empty line splits into 7 parts: enough for the
                // first block but not for the Wi-Fi block.
                string[] datos = _data.Split(new string[] { SEPARATOR }, StringSplitOptions.None);
                if (datos.Length >= 5)
                {
                    settingConnectionPage.IPAddress.setValue(datos[(int)EconfigDatosTCP.IPADDRESS]);
                    settingConnectionPage.NetMask.setValue(datos[(int)EconfigDatosTCP.NETMASK]);
                    settingConnectionPage.Gateway.setValue(datos[(int)EconfigDatosTCP.GATEWAY]);
                    settingConnectionPage.DNS.setValue(datos[(int)EconfigDatosTCP.DNS]);
                    // DHCP is read as on when the field contains "1" anywhere.
                    settingConnectionPage.DHCP.setValue(datos[(int)EconfigDatosTCP.DHCP].Contains("1"));
                }

                // Wi-Fi fields are applied only when at least 8 fields arrive and the Wi-Fi
                // adapter is selected. The password arrives in hex, as it is sent.
                if (datos.Length >= 8 && IsWifiSelected)
                {
                    settingConnectionPage.SSID2connect.setValue(datos[(int)EconfigDatosTCP.SSID2CONNECT]);
                    settingConnectionPage.Password.setValue(getStringFromHex(datos[(int)EconfigDatosTCP.PASSWORD]));
                    settingConnectionPage.selectorSecurity.setValue(System.Convert.ToInt32(datos[(int)EconfigDatosTCP.SECURITY]));
                }

            }
            catch (Exception ex)
            {
                // Any parsing error, such as a non-numeric security field, is swallowed. Fields
                // set before the error keep their new values, and the method still returns true.
                string error = ex.Message;
                string back = _data;
            }

            return true;
        }

        #region Funciones auxiliares

        /// <summary>
        /// Reads two hex digits per byte, so "6162" gives 0x61 and 0x62, then "ab". An odd-length
        /// string makes Substring throw on the last digit. Encoding.ASCII turns bytes above 0x7F
        /// into '?'.
        /// </summary>
        private string getStringFromHex(string _stringInHex)
        {
            System.Text.StringBuilder sb = new StringBuilder();
            List<byte> keycontent = new List<byte>();
            for (int i = 0; i < _stringInHex.Length; i = i + 2)
            {
                byte valor = System.Convert.ToByte(_stringInHex.Substring(i, 2), 16);
                keycontent.Add(valor);
            }
            if (keycontent.Count > 0)

                sb.Append(Encoding.ASCII.GetString(keycontent.ToArray()));


            return sb.ToString();
        }
        #endregion

        #region Interface listenerTCP
        /// <summary>
        /// Byte data arriving through the listener interface is not processed; the method just
        /// returns true.
        /// </summary>
        public bool getDataAsync(List<byte> data)
        {
            return true;
        }
        #endregion Interface listenerTCP
    }
}
