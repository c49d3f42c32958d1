// Host-side settings of the Android stand-in (what a real device would know by itself): read from
// environment variables when the host starts; tests may also set them directly.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIns
{
    public class WifiNetwork
    {
        public string Ssid;
        public string Capabilities;
    }

    public static class HostSettings
    {
        /// <summary>LANDABEX_HOST_STORAGE: the folder that stands for external storage.</summary>
        public static string StorageFolder;
        /// <summary>LANDABEX_HOST_WIFI: networks in range, "SSID[|capabilities];SSID2...".</summary>
        public static List<WifiNetwork> WifiNetworks = new List<WifiNetwork>();
        /// <summary>LANDABEX_HOST_WIFI_CONNECTED: the network the tablet is on ("" for none).</summary>
        public static string ConnectedSsid;
        /// <summary>LANDABEX_HOST_WIFI_ENABLED: Wi-Fi radio on (default 1).</summary>
        public static bool WifiEnabled;
        /// <summary>LANDABEX_HOST_GPS: location provider on (default 1).</summary>
        public static bool GpsEnabled;
        /// <summary>LANDABEX_HOST_REFUSE_PERMISSIONS: 1 makes every runtime permission request refused.</summary>
        public static bool RefusePermissions;
        /// <summary>LANDABEX_HOST_SDK: Build.VERSION.Sdk (default "33").</summary>
        public static string Sdk;
        /// <summary>LANDABEX_HOST_PRINT: folder where printed documents are written (default STORAGE/Print).</summary>
        public static string PrintFolder;
        /// <summary>LANDABEX_HOST_APP: assembly holding the launcher activity (default ObleLix).</summary>
        public static string AppAssembly;
        /// <summary>LANDABEX_HOST_SCREEN: screen size in pixels, "WxH" (default 1280x800).</summary>
        public static int ScreenWidth, ScreenHeight;

        static HostSettings() { Load(); }

        public static void Load()
        {
            StorageFolder = Env("LANDABEX_HOST_STORAGE", Path.Combine(Path.GetTempPath(), "landabex-sdcard"));
            WifiNetworks = ParseNetworks(Env("LANDABEX_HOST_WIFI", ""));
            ConnectedSsid = Env("LANDABEX_HOST_WIFI_CONNECTED", "");
            WifiEnabled = Flag("LANDABEX_HOST_WIFI_ENABLED", true);
            GpsEnabled = Flag("LANDABEX_HOST_GPS", true);
            RefusePermissions = Flag("LANDABEX_HOST_REFUSE_PERMISSIONS", false);
            Sdk = Env("LANDABEX_HOST_SDK", "33");
            PrintFolder = Env("LANDABEX_HOST_PRINT", Path.Combine(StorageFolder, "Print"));
            AppAssembly = Env("LANDABEX_HOST_APP", "ObleLix");
            var size = Env("LANDABEX_HOST_SCREEN", "1280x800").Split('x');
            ScreenWidth = int.Parse(size[0]);
            ScreenHeight = int.Parse(size[1]);
        }

        public static List<WifiNetwork> ParseNetworks(string text)
        {
            var list = new List<WifiNetwork>();
            foreach (var item in text.Split(';', StringSplitOptions.RemoveEmptyEntries)) {
                var parts = item.Split('|');
                list.Add(new WifiNetwork { Ssid = parts[0].Trim(), Capabilities = parts.Length > 1 ? parts[1] : "[WPA2-PSK-CCMP][ESS]" });
            }
            return list;
        }

        static string Env(string name, string def)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? def : v;
        }

        static bool Flag(string name, bool def)
        {
            var v = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(v)) return def;
            v = v.Trim().ToLowerInvariant();
            return !(v == "0" || v == "false" || v == "no" || v == "off");
        }
    }
}
