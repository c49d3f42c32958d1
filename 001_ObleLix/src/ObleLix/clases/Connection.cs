/*
 * Connects the device to Wi-Fi networks, scans for them, and keeps a list of recent connections on
 * disk. Connection wraps a Wifi object and reports every step to an IUSBConn listener through
 * setState. The listener is used without a null check, so setListener must run before any connect
 * or search call. On a connect, applyconnection disconnects, joins the network on a worker task,
 * then polls the host address until a usable one appears before reporting LOGIN or FAIL.
 * ConnectionItemXml is a lazily created single instance that holds DataItem entries keyed by name
 * and writes them to an XML file as ItemConnection elements.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using static ObleLix.Controles.ListaCINCODEVICES;
using static ObleLix.Controles.ListaSSID;
using Seltetec.clases;
using filemanager.clases;
using CyreTo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace ObleLix.clases
{
    public partial class Connection
    {
        public const string PASSWORD = "<PASSWORD>";
        public const string PASSWORD_SELLEZO = "<PASSWORD_X00>";

        /// <summary>
        /// SSID prefixes that mark a device network. They are matched by substring, so a quoted
        /// SSID as Android reports it still matches.
        /// </summary>
        public const string SSID_DEVICE700 = "SELLEZO_LANDABEX_";
        public const string SSID_DEVICE600 = "SELLEZO_CYMEVIA600_";

        Wifi _wifi;
        /// <summary>
        /// Both searches reuse this list and clear it each time. The same list instance is handed
        /// to the listener, so the listener sees later searches overwrite it.
        /// </summary>
        List<Wifi.DataWifi> resultadoSSID = new List<Wifi.DataWifi>();
        IUSBConn listener;
        /// <summary>
        /// Written on every read of isIpLocalValida.
        /// </summary>
        public string dataIpLocal;

        public Connection()
        {
            // Built on the application context, so the Wifi object is not tied to any Activity
            // lifetime.
            _wifi = new Wifi(Android.App.Application.Context);
        }

        /// <summary>
        /// Strips the model prefix and any double quotes. Example: "\"SELLEZO_LANDABEX_1234\"" gives
        /// "1234". An SSID with neither prefix gives an empty string.
        /// </summary>
        internal static string GetSNfromSSID(string _ssid)
        {
            string _sn = string.Empty;

            if (_ssid.Contains(SSID_DEVICE700))
                _sn = _ssid.Replace(SSID_DEVICE700, "").Replace('"', ' ').Trim();

            if (_ssid.Contains(SSID_DEVICE600))
                _sn = _ssid.Replace(SSID_DEVICE600, "").Replace('"', ' ').Trim();

            return _sn;
        }

        /// <summary>
        /// Substring test, so a prefix anywhere in the string counts, with or without surrounding
        /// quotes.
        /// </summary>
        public static bool IsCYMEVIADevice(string _ssid)
        {
            return ((_ssid.Contains(SSID_DEVICE700)) || (_ssid.Contains(SSID_DEVICE600)));
        }

        public void setListener(IUSBConn _listener)
        {
            this.listener = _listener;
        }

        public Wifi getWifi()
        {
            return _wifi;
        }

        #region Control del wifiadaptador

        
        /// <summary>
        /// Reads the live WifiManager state each time; nothing is cached.
        /// </summary>
        public bool IsWifiEnabled { get { return _wifi.wifimanager.IsWifiEnabled; } }
        public void setWifiEnabled(bool _enabled)
        {
            _wifi.wifimanager.SetWifiEnabled(_enabled);
        }

        /// <summary>
        /// Se conecta o se desconecta al SSID indicado. Puede llevar su password de acceso. Si no, pone a nullo
        /// </summary>
        /// <param name="_ssid"></param>
        /// <param name="_password"></param>
        public async Task<bool> ConnectToSSID(string _ssid, string _password, byte _sec)
        {
            Tracelog.write("Connecting...");
            // The result also reaches the listener as FAIL or LOGIN inside applyconnection.
            Task<bool> _task = applyconnection(_ssid, _password, _sec);
            await _task;
            return _task.Result;
        }

        /// <summary>
        /// Runs disconnect, join, IP wait and report in that order. The listener gets exactly one
        /// of FAIL(null) or LOGIN([ip, ssid]).
        /// </summary>
        protected async Task<bool> applyconnection(string _ssid, string _password, byte _sec)
        {
            bool isConnected = false;

            // The address is captured before disconnecting, so the later poll can wait for a
            // different one when the link moves between a device network and any other network.
            string ip_previa = System.Net.Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
            bool _esconocidoPrevio = IsConnectedToCINCOdevice();
            bool _esconocidoNuevo = WantToConnectTOCINCOdevice(_ssid);

            // Drops the current link before joining the new one.
            _wifi.Disconnect();

            // The task fills this local, not the field of the same name, and this local is what
            // LOGIN reports.
            string dataIpLocal = string.Empty;

            Task<bool> _task = Task<bool>.Factory.StartNew(() =>
            {
                bool retVal = false;
                // el reproductor SW 9 exige un nuevo NO sistema de conexion   
                var _ver = Xamarin.Essentials.DeviceInfo.Version;
                // Below Android 10 the WifiConfiguration path (Connect_V2) is used. From 10 on,
                // Connect uses WifiNetworkSpecifier, which needs Android 10.
                if (_ver.Major < 10)
                {
                    retVal = _wifi.Connect_V2(_ssid, _password, _sec);
                }
                else
                {
                    retVal = _wifi.Connect(_ssid, _password, _sec);
                }

                if (retVal)
                {                    
                    // Going from a device network to a non-device one, or the other way, waits for
                    // the address to change. Staying on the same kind only waits for a
                    // non-loopback address.
                    if (_esconocidoNuevo != _esconocidoPrevio)
                        dataIpLocal = getIpAddressLocal(ip_previa);
                    else
                        dataIpLocal = getIpAddressLocal();

                    // A null address means the poll ran out, and the connect is reported as
                    // failed.
                    retVal = dataIpLocal != null;
                }

                // A successful join blocks the worker task for another 2 s before LOGIN is sent.
                if (retVal)
                    Task.Delay(2000).Wait();

                return retVal;
            });
            bool ret = await _task;
            isConnected = ret;

            if (!isConnected)
            {
                listener.setState(CONN_STATE.FAIL, null);
            }
            else
            {         
                listener.setState(CONN_STATE.LOGIN, new string[] { dataIpLocal,_ssid });
            }
            return isConnected;
        }

        protected string getIpAddressLocal()
        {
            string ip_bus = null;

            listener.setState(CONN_STATE.IP_N, 0);
            Thread.Sleep(50);

            int hay_IPLocal = 0;
            string yo = "";
            bool validIP = false;
            while (!validIP && hay_IPLocal < 120)
            {
                yo = "127.0.0.1";
                yo = System.Net.Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
                validIP = !yo.Contains("127.0.0.1");
                if (!validIP)
                {
                    Thread.Sleep(100);
                    hay_IPLocal++;
                }
            }

            if (validIP)
            {
                ip_bus = string.Format("{0}", yo);
            }
            else
            {
                ip_bus = null;
            }
            return ip_bus;
        }

        protected string getIpAddressLocal(string _anteriorIP)
        {
            string ip_bus = null;

            listener.setState(CONN_STATE.IP_N, 0);
            Thread.Sleep(50);

            int hay_IPLocal = 0;
            string yo = "";
            bool validIP = false;
            while (!validIP && hay_IPLocal < 120)
            {
                yo = _anteriorIP;
                yo = System.Net.Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
                validIP = !yo.Contains(_anteriorIP) && isIpLocalValida;
                if (!validIP)
                {
                    Thread.Sleep(100);
                    hay_IPLocal++;
                }
            }

            if (validIP)
            {
                ip_bus = string.Format("{0}", yo);
            }
            else
            {
                ip_bus = null;
            }
            return ip_bus;
        }

        /// <summary>
        /// Every read resolves the host name again and overwrites the dataIpLocal field as a side
        /// effect.
        /// </summary>
        public bool isIpLocalValida
        {
           get
            {
                dataIpLocal = System.Net.Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
                return !dataIpLocal.Contains("127.0.0.1");
            }
        }

        public string IpAddressLocal()
        {
            return System.Net.Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
        }

                
        /// <summary>
        /// Runs the blocking scan on a pool thread; GetWifiNetworks alone sleeps 300 to 1000 ms.
        /// The result is Wifi's own WiFiNetworks list, not a copy.
        /// </summary>
        protected Task<List<Wifi.DataWifi>> getSSIDList()
        {
            Task<List<Wifi.DataWifi>> _task = Task<List<Wifi.DataWifi>>.Factory.StartNew(() =>
            {
                int _t0 = System.Environment.TickCount;

                _wifi.registerwifiReceiver();
                _wifi.GetWifiNetworks();
                _wifi.UnregisterwifiReceiver();
                return _wifi.WiFiNetworks;
            });
            return _task;
        }

        /// <summary>
        /// Busqueda de SSID Generales
        /// </summary>
        public async void SearchSSIDList()
        {
            // Cleared before the scan so a failed scan still reports an empty list. As async void,
            // any exception cannot be awaited by the caller.
            resultadoSSID.Clear();
            Task<List<Wifi.DataWifi>> _taskreturn = getSSIDList();
            await _taskreturn;
            // The results are copied into resultadoSSID, so the next scan does not change what was
            // reported.
            resultadoSSID.AddRange(_taskreturn.Result.ToArray());

            listener.setState(CONN_STATE.SSID_SEARCHED, resultadoSSID);
            listener.setState(CONN_STATE.IDDLE, null);
        }

        public async void SearchCINCOSSIDList()
        {
            // Like SearchSSIDList, but keeps only instrument networks and reports
            // DALBELIO_SSID_SEARCHED with no IDDLE after it.
            resultadoSSID.Clear();
            List<Wifi.DataWifi> lista_temp = new List<Wifi.DataWifi>();
            Task<List<Wifi.DataWifi>> _taskreturn = getSSIDList();
            await _taskreturn;
            lista_temp.AddRange(_taskreturn.Result.ToArray());

            //me quedo solo con los del dalbelio
            foreach (Wifi.DataWifi d in lista_temp)
            {
                // Only SSIDs with one of the two device prefixes are kept.
                if (IsCYMEVIADevice(d.SSID))
                    resultadoSSID.Add(d);
            }

            listener.setState(CONN_STATE.DALBELIO_SSID_SEARCHED, resultadoSSID);
        }

        public void Disconnect()
        {
            _wifi.Disconnect();
        }

        /// <summary>
        /// Checks the SSID of the current connection, which Android returns in quotes.
        /// </summary>
        internal bool IsConnectedToCINCOdevice()
        {
            bool retVal = false;
            if (IsCYMEVIADevice(_wifi.getConnectionInfo().SSID))
                retVal = true;
            return retVal;
        }

        internal bool IsConnectedToThisSSID(string _ssid)
        {
            bool retVal = false;
            // Substring match, so a shorter _ssid can match a longer connected name.
            if (_wifi.getConnectionInfo().SSID.Contains(_ssid))
                retVal = true;
            return retVal;
        }

        internal bool WantToConnectTOCINCOdevice(string _newSSID)
        {
            bool retVal = false;
            if (IsCYMEVIADevice(_newSSID))
                retVal = true;
            return retVal;
        }
        #endregion
    }

    /// <summary>
    /// Single shared list of recent connections, keyed by name and stored in the device path. The
    /// first access to Instancia loads the file and, when it holds none, adds a seed entry and
    /// saves it.
    /// </summary>
    public class ConnectionItemXml
    {
        /// <summary>
        /// Replaced on each Load, Save and CreateEmptyFile; it is not kept in step with tablaItems.
        /// </summary>
        protected XmlDocument doc;

        /// <summary>
        /// Keyed by entry name with DataItem values. On a duplicate name the first entry stays and
        /// later ones are dropped.
        /// </summary>
        internal Hashtable tablaItems;
        /// <summary>
        /// Holds all empty fields with ConnType 0 and IsLatest false until a file load or AddLatest
        /// fills it.
        /// </summary>
        internal DataItem datalatestConn;

        private static ConnectionItemXml instancia = null;

        /// <summary>
        /// Combined again on every access, under the device path.
        /// </summary>
        internal string XmlFile => System.IO.Path.Combine(CyreTo.UtilPath.DevicePath, @file);
        protected string file = "lastestConn.xml";

        protected ConnectionItemXml()
        {
            tablaItems = new Hashtable();
            datalatestConn = new DataItem("", "", "", 0);
        }

        public static ConnectionItemXml Instancia
        {
            get
            {
                // There is no lock, so two threads first reading Instancia at the same time could
                // each build and load an instance.
                if (instancia == null)
                {
                    instancia = new ConnectionItemXml();
                    instancia.Load();
                    ObleLix.Controles.ListaCINCODEVICES.Data data_Init = new ObleLix.Controles.ListaCINCODEVICES.Data();
                    // The seed IP comes from an environment variable when it is set, and otherwise
                    // from a fixed default.
                    data_Init.rawIP = System.Environment.GetEnvironmentVariable("LANDABEX_DEVICE_IP") ?? "10.0.0.50";
                    data_Init.SerialNumber = "123456";
                    data_Init.TypeConn = 1;

                    // Add runs only when the loaded table is empty, thanks to the short-circuit.
                    // The file is written only if that Add inserted something.
                    bool ret = instancia.tablaItems.Count == 0 && instancia.Add(data_Init);
                    if (ret)
                        instancia.Save();
                }
                return instancia;
            }
        }

        public void Load()
        {
            if (System.IO.File.Exists(XmlFile))
            {
                try
                {
                    doc = new XmlDocument();
                    // A null resolver stops the parser from fetching external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.Load(XmlFile);

                    XmlNodeList items_connections = doc.GetElementsByTagName("ItemConnection");
                    XmlNodeList items_latestconn = doc.GetElementsByTagName("ItemLatest");

                    UpdateInternalList(items_connections, items_latestconn);
                }
                catch
                {
                    // Any read or parse failure replaces the file with an empty root, discarding
                    // what it held.
                    CreateEmptyFile();
                }

            }
            else
            {
                try
                {
                    CreateEmptyFile();
                }
                catch { }
            }
        }

        /// <summary>
        /// Actualiza la lista con los datos encontrados en el fichero
        /// </summary>
        /// <param name="list_itencomm"></param>
        private void UpdateInternalList(XmlNodeList list_itencomm, XmlNodeList list_latestiten)
        {
            // Reloading replaces the table contents instead of merging into them.
            tablaItems.Clear();

            if (list_itencomm.Count > 0)
            {
                foreach (XmlNode node1 in list_itencomm)
                {

                    XmlNode node2 = node1["Id"];
                    string Name = node2.InnerText;

                    node2 = node1["SN"];
                    string SN = node2.InnerText;

                    node2 = node1["IP"];
                    string IP = node2.InnerText;

                    node2 = node1["ConnType"];
                    // A missing child element or a non-numeric ConnType throws here. Load catches
                    // that and resets the file.
                    int _conntype = Convert.ToInt16(node2.InnerText);
                
                    if (!tablaItems.ContainsKey(Name))
                        tablaItems.Add(Name, new DataItem(Name, SN, IP, _conntype));
                }
            }

            //el primero solo
            if( list_latestiten.Count > 0)
            {
                XmlNode node1 = list_itencomm.Item(0).ChildNodes[0];
                datalatestConn.Name = node1["Id"].InnerText;
                datalatestConn.SN = node1["SN"].InnerText;
                datalatestConn.IP = node1["IP"].InnerText;
                datalatestConn.ConnType = Convert.ToInt16(node1["ConnType"].InnerText);
                datalatestConn.IsLatest = true;
                if (!tablaItems.ContainsKey(datalatestConn.Name))
                    tablaItems.Add(datalatestConn.Name, datalatestConn);
            }
        }

        /// <summary>
        /// Writes only the root element, which the next Load reads as zero entries.
        /// </summary>
        protected void CreateEmptyFile()
        {
            doc = new XmlDocument();

            doc.LoadXml("<LatestConn></LatestConn>");
            doc.Save(XmlFile);
        }

        /// <summary>
        /// Rewrites the whole file from memory. When IsLatest is set, the latest entry goes first
        /// and also appears again if it is in the table; Load drops the repeat by name.
        /// </summary>
        public void Save()
        {
            doc = new XmlDocument();

            doc.LoadXml("<LatestConn></LatestConn>");
            XmlNode _firstnode = doc.FirstChild;

            if (datalatestConn.IsLatest == true)
            {
                XmlElement element_xml = datalatestConn.getXmlElement(doc);
                _firstnode.AppendChild(element_xml);
            }

            foreach( DictionaryEntry _items in tablaItems)
            {
                XmlElement element_xml = (_items.Value as DataItem).getXmlElement(doc);
                _firstnode.AppendChild(element_xml);
            }

            doc.Save(XmlFile);
        }

        /// <summary>
        /// Keyed by SSID with connection type 0. The IP is the fixed remote value from
        /// ControladorConexion. A duplicate SSID is ignored silently.
        /// </summary>
        internal void Add(ObleLix.Controles.ListaSSID.Data datoItenTappedSSID)
        {
            DataItem _item = new DataItem(datoItenTappedSSID.SSID, datoItenTappedSSID.SSID, ObleLix.Controladores.ControladorConexion.IP_REMOTE_CYMEVIA, 0);
            if (!this.tablaItems.ContainsKey(datoItenTappedSSID.SSID))
                tablaItems.Add(datoItenTappedSSID.SSID, _item);
        }

        /// <summary>
        /// Keyed by rawSN with connection type 1. Returns true only when a new entry was added,
        /// which Instancia uses to decide whether to save.
        /// </summary>
        internal bool Add(ObleLix.Controles.ListaCINCODEVICES.Data dalbelioSelected)
        {
            DataItem _item = new DataItem(dalbelioSelected.rawSN, dalbelioSelected.rawSN, dalbelioSelected.rawIP, 1);
            if (!this.tablaItems.ContainsKey(dalbelioSelected.rawSN))
            {
                tablaItems.Add(dalbelioSelected.rawSN, _item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies into the existing datalatestConn object. If the table already holds that object,
        /// its entry changes too; if another object uses the same name, that other object stays in
        /// the table.
        /// </summary>
        internal void AddLatest(DataItem _item)
        {
            this.datalatestConn.Copy(_item);
            if (!this.tablaItems.ContainsKey(datalatestConn.Name))
                tablaItems.Add(datalatestConn.Name, datalatestConn);
        }
    }

    /// <summary>
    /// A single recent-connection entry, and the unit that tablaItems stores and Save writes.
    /// </summary>
    class DataItem
    {
        internal string Name = "";
        internal string SN = "";
        internal string IP = "";
        internal int ConnType = -1;
        internal bool IsLatest = false;

        internal DataItem(string _Name,  string _SN, string _IP, int _ConnType)
        {
            this.Name = _Name;
            this.SN = _SN;
            this.IP = _IP;
            this.ConnType = _ConnType; // 0 = wifi
        }

        /// <summary>
        /// Null input leaves every field unchanged.
        /// </summary>
        internal void Copy(DataItem item)
        {
            if (item == null)
                return;
            this.Name = item.Name;
            this.SN = item.SN;
            this.IP = item.IP;
            this.ConnType = item.ConnType;
            this.IsLatest = item.IsLatest;
        }

        /// <summary>
        /// Only 0 maps to "WiFi". Every other value, including the default -1, maps to "Ethernet".
        /// </summary>
        internal string SConnType => (this.ConnType == 0) ? "WiFi" : "Ethernet";

    
        /// <summary>
        /// Builds an ItemConnection element with children in the order Id, SN, IP, ConnType,
        /// matching what UpdateInternalList reads. It creates the element in _doc but leaves
        /// appending it to the caller.
        /// </summary>
        internal XmlElement getXmlElement(XmlDocument _doc)
        {
            XmlElement elem1 = _doc.CreateElement("ItemConnection");

            XmlElement elem2 = _doc.CreateElement("Id");
            elem2.InnerText = this.Name;
            elem1.AppendChild(elem2);

            elem2 = _doc.CreateElement("SN");
            elem2.InnerText = this.SN;
            elem1.AppendChild(elem2);

            elem2 = _doc.CreateElement("IP");
            elem2.InnerText = this.IP;
            elem1.AppendChild(elem2);

            elem2 = _doc.CreateElement("ConnType");
            elem2.InnerText = this.ConnType.ToString();
            elem1.AppendChild(elem2);

            return elem1;
        }
    }
}
