// Stand-in for Android.Net and Android.Net.Wifi (Mono.Android): Wi-Fi networks in range and the
// network the tablet is on come from the host's settings (LANDABEX_HOST_WIFI,
// LANDABEX_HOST_WIFI_CONNECTED); joining a network in range makes it the connected one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StandIns;

namespace Android.Net
{
    public enum TransportType
    {
        Wifi = 1,
    }

    public class Network : Java.Lang.Object
    {
        internal string Ssid;
    }

    public abstract class NetworkSpecifier : Java.Lang.Object
    {
        internal string Ssid;
    }

    public class NetworkRequest : Java.Lang.Object
    {
        internal NetworkSpecifier Specifier;
        internal List<TransportType> Transports = new List<TransportType>();

        public class Builder : Java.Lang.Object
        {
            readonly NetworkRequest request = new NetworkRequest();
            /// <summary>
            /// The transports recorded here are never read by RequestNetwork, which looks only at
            /// the specifier's SSID.
            /// </summary>
            public Builder AddTransportType(TransportType transportType) { request.Transports.Add(transportType); return this; }
            public Builder SetNetworkSpecifier(NetworkSpecifier specifier) { request.Specifier = specifier; return this; }
            public NetworkRequest Build() => request;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network) { }
            public virtual void OnUnavailable() { }
        }

        /// <summary>Joins the requested Wi-Fi network when it is in range, then calls back from a system thread as Android does.</summary>
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback)
        {
            // A request without a specifier gets OnUnavailable, where Android would offer any
            // network with the Wi-Fi transport. A network in range is joined without the
            // confirmation dialog that Android shows for a WifiNetworkSpecifier request.
            var ssid = request.Specifier?.Ssid;
            Task.Run(() => {
                if (ssid != null && Wifi.WifiManager.Join(ssid))
                    networkCallback.OnAvailable(new Network { Ssid = ssid });
                else
                    networkCallback.OnUnavailable();
            });
        }

        /// <summary>
        /// Nothing is bound and the network is not checked, so this always returns true. Android
        /// routes the process's traffic through the network and can return false.
        /// </summary>
        public bool BindProcessToNetwork(Network network) => true;
    }
}

namespace Android.Net.Wifi
{
    public enum WifiStatus
    {
        Current = 0,
        Disabled = 1,
        Enabled = 2,
    }

    public enum KeyManagementType
    {
        None = 0,
        WpaPsk = 1,
    }

    public enum ProtocolType
    {
        Wpa = 0,
        Rsn = 1,
    }

    public enum PairwiseCipherType
    {
        None = 0,
        Tkip = 1,
        Ccmp = 2,
    }

    public enum GroupCipherType
    {
        Wep40 = 0,
        Wep104 = 1,
        Tkip = 2,
        Ccmp = 3,
    }

    public enum AuthAlgorithmType
    {
        Open = 0,
        Shared = 1,
    }

    public class ScanResult : Java.Lang.Object
    {
        public string Ssid { get; internal set; }
        public string Capabilities { get; internal set; }
    }

    public class WifiInfo : Java.Lang.Object
    {
        /// <summary>The network's name in double quotes, or "&lt;unknown ssid&gt;" when not on one.</summary>
        public string SSID { get; internal set; }
    }

    /// <summary>The DHCP lease (the app reads none of its fields).</summary>
    public class DhcpInfo : Java.Lang.Object { }

    public class WifiConfiguration : Java.Lang.Object
    {
        public string Ssid { get; set; }
        public string PreSharedKey { get; set; }
        public IList<string> WepKeys { get; set; }
        public int WepTxKeyIndex { get; set; }
        public int NetworkId { get; set; } = -1;
        public int Priority { get; set; }
        public WifiStatus StatusField { get; set; }
        public Java.Util.BitSet AllowedProtocols { get; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedGroupCiphers { get; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedPairwiseCiphers { get; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedAuthAlgorithms { get; } = new Java.Util.BitSet();
    }

    public class WifiNetworkSpecifier : NetworkSpecifier
    {
        public class Builder : Java.Lang.Object
        {
            readonly WifiNetworkSpecifier spec = new WifiNetworkSpecifier();
            public Builder SetSsid(string ssid) { spec.Ssid = ssid; return this; }
            /// <summary>
            /// The passphrase is dropped, so a join succeeds with any passphrase as long as the
            /// SSID is in range. Android uses it to authenticate.
            /// </summary>
            public Builder SetWpa2Passphrase(string passphrase) => this;
            public WifiNetworkSpecifier Build() => spec;
        }
    }

    public class WifiManager : Java.Lang.Object
    {
        static readonly List<WifiConfiguration> configured = new List<WifiConfiguration>();
        static int nextId = 1;

        static string Unquote(string ssid) => ssid == null ? null : ssid.Trim('"');

        /// <summary>Puts the tablet on the network when it is in range.</summary>
        internal static bool Join(string ssid)
        {
            ssid = Unquote(ssid);
            if (!HostSettings.WifiEnabled || !HostSettings.WifiNetworks.Any(n => n.Ssid == ssid)) return false;
            HostSettings.ConnectedSsid = ssid;
            HostScreen.Write("wifi: joined " + ssid);
            return true;
        }

        public bool IsWifiEnabled => HostSettings.WifiEnabled;

        public bool SetWifiEnabled(bool enabled)
        {
            HostSettings.WifiEnabled = enabled;
            if (!enabled) HostSettings.ConnectedSsid = "";
            return true;
        }

        /// <summary>
        /// No scan runs. ScanResults reads the host's list directly, so it is current without
        /// waiting for the broadcast Android sends when a scan finishes.
        /// </summary>
        public bool StartScan() => HostSettings.WifiEnabled;

        public IList<ScanResult> ScanResults
            => HostSettings.WifiEnabled
                ? HostSettings.WifiNetworks.Select(n => new ScanResult { Ssid = n.Ssid, Capabilities = n.Capabilities }).ToList()
                : new List<ScanResult>();

        public WifiInfo ConnectionInfo
        {
            get {
                var ssid = HostSettings.WifiEnabled ? HostSettings.ConnectedSsid : "";
                return new WifiInfo { SSID = string.IsNullOrEmpty(ssid) ? "<unknown ssid>" : "\"" + ssid + "\"" };
            }
        }

        public DhcpInfo DhcpInfo => new DhcpInfo();

        public IList<WifiConfiguration> ConfiguredNetworks { get { lock (configured) return configured.ToList(); } }

        public int AddNetwork(WifiConfiguration config)
        {
            lock (configured) {
                config.NetworkId = nextId++;
                configured.Add(config);
                return config.NetworkId;
            }
        }

        public int UpdateNetwork(WifiConfiguration config)
        {
            lock (configured) return configured.Contains(config) ? config.NetworkId : -1;
        }

        /// <summary>
        /// Nothing is written here. Saved networks live only in the static list for the life of the
        /// process.
        /// </summary>
        public bool SaveConfiguration() => true;

        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            WifiConfiguration c;
            lock (configured) c = configured.FirstOrDefault(n => n.NetworkId == netId);
            if (c == null) return false;
            c.StatusField = WifiStatus.Enabled;
            if (attemptConnect) Join(c.Ssid);
            return true;
        }

        public bool DisableNetwork(int netId)
        {
            lock (configured) {
                var c = configured.FirstOrDefault(n => n.NetworkId == netId);
                if (c == null) return false;
                c.StatusField = WifiStatus.Disabled;
                return true;
            }
        }

        public bool RemoveNetwork(int netId)
        {
            lock (configured) return configured.RemoveAll(n => n.NetworkId == netId) > 0;
        }

        public bool Disconnect()
        {
            HostSettings.ConnectedSsid = "";
            return true;
        }

        /// <summary>Joins the first enabled saved network that is in range.</summary>
        public bool Reconnect()
        {
            List<WifiConfiguration> list;
            lock (configured) list = configured.Where(c => c.StatusField != WifiStatus.Disabled).ToList();
            foreach (var c in list)
                if (Join(c.Ssid)) return true;
            return HostSettings.WifiEnabled;
        }

        internal static void Reset()
        {
            lock (configured) configured.Clear();
        }
    }
}

namespace Android.Locations
{
    /// <summary>Location providers are on unless LANDABEX_HOST_GPS=0.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public bool IsProviderEnabled(string provider) => StandIns.HostSettings.GpsEnabled;
    }
}
