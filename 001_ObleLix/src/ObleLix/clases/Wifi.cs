/*
 * Wraps Android's WifiManager and ConnectivityManager to scan for networks, join a network and
 * report link state. A scan fills WiFiNetworks and signals evento_, either directly in
 * GetWifiNetworks or through WifiReceiver. Joining has two paths: Connect_V2 saves and enables a
 * WifiConfiguration, while Connect asks ConnectivityManager for a network matching a
 * WifiNetworkSpecifier and waits for NWC's callback. The scan results encode security as 0, 1 or
 * 2, and the connect methods take that same code back.
 */
using System;
using System.Threading;
using System.Linq;

using System.Collections.Generic;
using Android.Util;

using Android.Net.Wifi;
using Android.Net;


using Seltetec.clases;
using static Android.Content.Context;
using Android.Runtime;

namespace ObleLix.clases
{
    public class Wifi
    {
        Android.Content.Context context;
        internal WifiManager wifimanager;
        /// <summary>
        /// Static, so it is created with the first Wifi instance and stays bound to that instance
        /// even when later Wifi objects are built.
        /// </summary>
        internal static WifiReceiver wifiReceiver;

        /// <summary>
        /// Filled in place and shared with callers. Connection's getSSIDList returns this same
        /// list.
        /// </summary>
        public List<DataWifi> WiFiNetworks = null;

        /// <summary>
        /// Reset before each scan and set once results are copied, for code that needs to wait on a
        /// finished scan.
        /// </summary>
        public AutoResetEvent evento_ = new AutoResetEvent(false);

        public Wifi(Android.Content.Context ctx)
        {            
            context = ctx;

            WiFiNetworks = new List<DataWifi>();
            
            wifimanager = (WifiManager)context.GetSystemService( WifiService);
            if (wifiReceiver == null)
                wifiReceiver = new WifiReceiver(this);

            
        }

        public bool IsWifiEnabled { get { return wifimanager.IsWifiEnabled; } }
        public void setWifiEnabled(bool _enabled)
        {
            wifimanager.SetWifiEnabled(_enabled);
        }

        internal void UnregisterwifiReceiver()
        {
        }

        internal void registerwifiReceiver()
        {
        }

        /// <summary>
        /// Starts a scan, then waits 1000 ms if the scan was accepted or 300 ms if not. It then
        /// reads whatever results WifiManager holds, so a rejected scan still returns the earlier
        /// cached results.
        /// </summary>
        public void GetWifiNetworks()
        {
            try
            {
                WiFiNetworks.Clear();

                evento_.Reset();

                bool r = wifimanager.StartScan();
                if (r)
                    Thread.Sleep(1000);
                else
                    Thread.Sleep(300);
                IList<ScanResult> _sr = wifimanager.ScanResults;

                foreach (var _ns in _sr)
                {
                    DataWifi wifi = new DataWifi();
                    wifi.SSID = _ns.Ssid;

                    byte _security = 0;
                    // WEP is checked before WPA. A capability string holding neither, such as an
                    // open network, gives 0.
                    if (_ns.Capabilities.Contains("WEP"))
                        _security = 1;
                    else if (_ns.Capabilities.Contains("WPA"))
                        _security = 2;

                    wifi.security = _security;

                    WiFiNetworks.Add(wifi);
                }
                evento_.Set();
            }
            catch (Exception _e){ string s = _e.Message; }
                                            
        }

        public bool EstaConectadoSSID()
        {
            bool conectado = true;
            WifiInfo _w = this.getConnectionInfo();

            // Android reports "<unknown ssid>" when no network is associated, and that is read
            // here as not connected.
            conectado = _w.SSID.Contains("unknown ssid")==false;

            return conectado;
        }

        public bool EstaConectadoSSID(string _ssid)
        {
            bool conectado = false;
            WifiInfo _w = this.getConnectionInfo();

            // Substring match against the quoted SSID Android returns.
            if( _w.SSID.Contains(_ssid))
                conectado = true;
            return conectado;
        }

        /// <summary>
        /// Builds a configuration for the security code, reuses a saved network whose SSID contains
        /// ssid or adds a new one, then enables it and reconnects. Returns the Reconnect result, or
        /// false when Wi-Fi is off.
        /// </summary>
        public bool Connect_backup(string ssid, string passphrasse, byte seguridad)
        {
            bool retVal = false;

            var wifiManager = this.wifimanager;
            if (wifiManager.IsWifiEnabled == true)                
            {
                WifiConfiguration wifiConfiguration = new WifiConfiguration();
                wifiConfiguration.Ssid = $"\"{ssid}\"";
                wifiConfiguration.StatusField = WifiStatus.Disabled;
                wifiConfiguration.Priority = 40;

                wifiConfiguration.AllowedProtocols.Clear();
                wifiConfiguration.AllowedGroupCiphers.Clear();
                wifiConfiguration.AllowedKeyManagement.Clear();
                wifiConfiguration.AllowedProtocols.Clear();
                wifiConfiguration.AllowedPairwiseCiphers.Clear();
                wifiConfiguration.AllowedAuthAlgorithms.Clear();
               

                if (seguridad == 0)
                {
                    wifiConfiguration.AllowedKeyManagement.Set(((int)KeyManagementType.None));
                    wifiConfiguration.AllowedProtocols.Set(((int)ProtocolType.Rsn));
                    wifiConfiguration.AllowedProtocols.Set(((int)ProtocolType.Wpa));
                    
                    wifiConfiguration.AllowedAuthAlgorithms.Clear();
                    wifiConfiguration.AllowedPairwiseCiphers.Set(((int)PairwiseCipherType.Ccmp));
                    wifiConfiguration.AllowedPairwiseCiphers.Set(((int)PairwiseCipherType.Tkip));

                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Wep40));
                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Wep104));
                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Ccmp));
                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Tkip));


                }
                else if (seguridad == 1)
                {
                    wifiConfiguration.AllowedKeyManagement.Set(((int)KeyManagementType.None));
                    wifiConfiguration.AllowedProtocols.Set(((int)ProtocolType.Rsn));
                    wifiConfiguration.AllowedProtocols.Set(((int)ProtocolType.Wpa));

                    wifiConfiguration.AllowedAuthAlgorithms.Set(((int)AuthAlgorithmType.Open));
                    wifiConfiguration.AllowedAuthAlgorithms.Set(((int)AuthAlgorithmType.Shared));

                    wifiConfiguration.AllowedPairwiseCiphers.Set(((int)PairwiseCipherType.Ccmp));
                    wifiConfiguration.AllowedPairwiseCiphers.Set(((int)PairwiseCipherType.Tkip));

                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Wep40));
                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Wep104));
                }
                else if (seguridad == 2)
                {            
                    wifiConfiguration.AllowedProtocols.Set(((int)ProtocolType.Rsn));
                    wifiConfiguration.AllowedProtocols.Set(((int)ProtocolType.Wpa));

                    wifiConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                    wifiConfiguration.AllowedPairwiseCiphers.Set(((int)PairwiseCipherType.Ccmp));
                    wifiConfiguration.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Tkip);

                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Wep40));
                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Wep104));
                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Ccmp));
                    wifiConfiguration.AllowedGroupCiphers.Set(((int)GroupCipherType.Tkip));

                    wifiConfiguration.PreSharedKey = $"\"{passphrasse}\"";
                }

                bool _estaya = false;
                var list = wifiManager.ConfiguredNetworks;
                // Starts as a fresh configuration rather than null, so the later test != null
                // check always passes.
                var test = new WifiConfiguration();
                foreach (var i in list)
                {
                    if (i.Ssid != null &&  i.Ssid.Contains(ssid))
                    {
                        _estaya = true;
                        test = i;
                        break;
                    }
                }

                

                if (_estaya == false)
                {
                    wifiManager.AddNetwork(wifiConfiguration);
                    wifiManager.UpdateNetwork(wifiConfiguration);
                    wifiManager.SaveConfiguration();


                    list = wifiManager.ConfiguredNetworks;
                    test = wifiConfiguration;
                    foreach (var i in list)
                    {
                        if (i.Ssid != null && i.Ssid.Contains(ssid))
                        {
                            test = i;
                            break;
                        }
                    }
                }

                WifiInfo wifiInfo = this.getConnectionInfo();
               
                if (test != null)
                {
                    wifiManager.EnableNetwork(test.NetworkId, true);
                    retVal = wifiManager.Reconnect();
                    wifiManager.UpdateNetwork(test);
                }

                wifimanager.SaveConfiguration();
            }

            return retVal;
        }

        /// <summary>
        /// retVal starts true, so with Wi-Fi switched off nothing is done and true is returned.
        /// </summary>
        public bool Connect_V2(string ssid, string passphrasse, byte seguridad)
        {
            bool retVal = true;

            var wifiManager = wifimanager;

            if (wifiManager.IsWifiEnabled == true)
            {
                WifiConfiguration conf = new WifiConfiguration();
                conf.Ssid = $"\"{ssid}\"";
                conf.StatusField = WifiStatus.Disabled;
                conf.Priority = 40;

                conf.AllowedProtocols.Clear();
                conf.AllowedGroupCiphers.Clear();
                conf.AllowedKeyManagement.Clear();
                conf.AllowedProtocols.Clear();
                conf.AllowedPairwiseCiphers.Clear();
                conf.AllowedAuthAlgorithms.Clear();

                // Code 1 sets WEP with the key in slot 0 and code 2 sets WPA with a key; for 0 both stay empty.
                if (seguridad == 1)
                {
                    conf.AllowedKeyManagement.Set((int)KeyManagementType.None);
                    conf.AllowedAuthAlgorithms.Set((int)AuthAlgorithmType.Open);
                    conf.AllowedAuthAlgorithms.Set((int)AuthAlgorithmType.Shared);
                    conf.AllowedGroupCiphers.Set((int)GroupCipherType.Wep40);
                    conf.AllowedGroupCiphers.Set((int)GroupCipherType.Wep104);

                    conf.WepKeys = new string[] { $"\"{passphrasse}\"", null, null, null };
                    conf.WepTxKeyIndex = 0;
                }
                else if (seguridad == 2)
                {
                    conf.AllowedProtocols.Set((int)ProtocolType.Rsn);
                    conf.AllowedProtocols.Set((int)ProtocolType.Wpa);
                    conf.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);

                    conf.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Ccmp);
                    conf.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Tkip);

                    conf.PreSharedKey = $"\"{passphrasse}\"";
                }


                // Exact match on the quoted SSID: saved copies of this network are removed and all
                // other saved networks are disabled, leaving only the new one to join.
                foreach (var wifiConfig in wifiManager.ConfiguredNetworks)
                    if (wifiConfig.Ssid == conf.Ssid)
                    {
                        var ss = wifiManager.RemoveNetwork(wifiConfig.NetworkId);
                    }
                    else
                        wifiManager.DisableNetwork(wifiConfig.NetworkId);


                var netw = wifiManager.AddNetwork(conf);

                // Read back from ConfiguredNetworks to get the NetworkId the system assigned,
                // because conf itself is not updated with it.
                var test = wifiManager.ConfiguredNetworks.FirstOrDefault(n => n.Ssid == conf.Ssid);

                // Disconnects before enabling so that Reconnect moves onto the chosen network.
                wifiManager.Disconnect();

                if (test != null)
                {
                    test.PreSharedKey = $"\"{passphrasse}\"";
                    var enable = wifiManager.EnableNetwork(test.NetworkId, true);
                    // With EnableNetwork's second argument true the other networks are disabled,
                    // and the method returns whatever Reconnect reports.
                    retVal = wifiManager.Reconnect();
                }
                else
                {
                    var n2 = wifiManager.AddNetwork(conf);
                    retVal = wifiManager.EnableNetwork(conf.NetworkId, true);
                    retVal = wifimanager.Reconnect();
                }                                
            }
            return retVal;
        }

        /// <summary>
        /// Requests a Wi-Fi network matching ssid and passphrase through ConnectivityManager. It
        /// blocks the calling thread, checking every 500 ms, until NWC reports. Returns true only
        /// when OnAvailable came first and no exception was thrown.
        /// </summary>
        public bool Connect(string ssid, string passphrasse, byte seguridad)
        {
            Error _e = new Error();
            try
            {
                // The specifier always uses a WPA2 passphrase, whatever the seguridad value.
                WifiNetworkSpecifier _wns = new WifiNetworkSpecifier.Builder().SetSsid(ssid).SetWpa2Passphrase(passphrasse).Build();


                var request = new NetworkRequest.Builder().AddTransportType(TransportType.Wifi).SetNetworkSpecifier(_wns).Build();
                connectivityManager = (ConnectivityManager)context.GetSystemService(ConnectivityService);

                var networkCallback = new NWC();
                networkCallback.NetworkAvailable = func;
                connectivityManager.RequestNetwork(request, networkCallback);
                bool isSuccess = false;
                while (!networkCallback.HasResult)
                {
                    Thread.Sleep(500);
                }
                // Code 0 stands for available and -1 for unavailable; the return value depends
                // only on _e.HasError.
                _e.setErrorCode(networkCallback.Result == true ? (short)0 : (short)-1);
            }
            catch (Exception _ex) 
            {                
                string _s = _ex.Message;
                _e.setError(_ex);
            }

            return _e.HasError ==false;
        }


        /// <summary>
        /// Set by Connect and then used by func when the callback fires, so func relies on Connect
        /// having run first.
        /// </summary>
        public ConnectivityManager connectivityManager;

        void func(Android.Net.Network _net)
        {
            // Binds the whole process to the new network, so later sockets go over it even when it
            // has no internet route.
            connectivityManager.BindProcessToNetwork(_net);
        }

        protected bool EsperaADesconexion(int timeout)
        {
            // The timeout in ms is turned into 200 ms tries, rounded up: 500 gives 2, plus 1 for
            // the remainder, so 3 tries of about 600 ms.
            int _nIntentos = timeout / 200;
            _nIntentos = (timeout % 200) > 0 ? _nIntentos + 1 : _nIntentos;

            while ((this.EstaConectadoSSID()==true) && (_nIntentos > 0))
            {
                System.Threading.Tasks.Task.Delay(200).Wait();
                _nIntentos--;
            }

            return this.EstaConectadoSSID();
        }
        

        /// <summary>
        /// Always returns true, whatever WifiManager.Disconnect reports.
        /// </summary>
        public bool Disconnect()
        {

            wifimanager.Disconnect();

            return true;
        }

        public WifiInfo getConnectionInfo()
        {
            return wifimanager.ConnectionInfo;
        }

        public DhcpInfo getDhcpInfo()
        {
            return wifimanager.DhcpInfo;
        }









        /// <summary>
        /// Tracks the outcome of a network request. Connect polls HasResult, and the fields are
        /// written from the callback thread without any synchronization.
        /// </summary>
        internal class NWC : ConnectivityManager.NetworkCallback
        {
            public Action<Android.Net.Network> NetworkAvailable { set; get; }
            public bool HasResult;
            public bool Result;

            public override void OnAvailable(Android.Net.Network network)
            {
                base.OnAvailable(network);

                HasResult = true;
                Result = true;

                // Result is set before the bind action runs, so Connect's poll can end while
                // BindProcessToNetwork is still running.
                NetworkAvailable?.Invoke(network);
            }

            public override void OnUnavailable()
            {
                base.OnUnavailable();
                HasResult = true;
                Result = false;
            }
        }


        internal class WifiReceiver : Android.Content.BroadcastReceiver
        {
            Wifi wifi = null;
            protected internal WifiReceiver(Wifi _wifi)
            {
                wifi = _wifi;
            }

            /// <summary>
            /// Rebuilds WiFiNetworks from the current scan results with the same WEP/WPA mapping as
            /// GetWifiNetworks, then signals evento_.
            /// </summary>
            public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
            {
                DataWifi dato = null;
                wifi.WiFiNetworks.Clear();
                IList<ScanResult> _sr = wifi.wifimanager.ScanResults;
                foreach (var _ns in _sr)
                {
                    dato = new DataWifi();
                    dato.SSID = _ns.Ssid;
                    
                    byte _security = 0;
                    if (_ns.Capabilities.Contains("WEP"))
                        _security = 1;
                    else if (_ns.Capabilities.Contains("WPA"))
                        _security = 2;

                    dato.security = _security;
                    wifi.WiFiNetworks.Add(dato);
                }
                wifi.evento_.Set();
            }
        }



        /// <summary>
        /// One scan entry. security is 0 for none, 1 for WEP and 2 for WPA, as set from the scan
        /// capabilities.
        /// </summary>
        public class DataWifi
        {
            internal string SSID = "";
            internal byte security = 0;

            internal DataWifi(string _ss, byte _sec)
            {
                SSID = _ss;
                security = _sec;
            }

            internal DataWifi()
            {

            }
        }
    }
}
