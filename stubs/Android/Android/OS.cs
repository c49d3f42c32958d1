// Stand-in for Android.OS (Mono.Android): build version from the host setting, the main looper
// (the host's UI loop), process end and external storage from the host's folder setting.
using System;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static string Sdk => StandIns.HostSettings.Sdk;
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)int.Parse(StandIns.HostSettings.Sdk);
            /// <summary>The Android release of the SDK level (what Xamarin.Essentials' DeviceInfo.Version reads).</summary>
            internal static string Release => ReleaseFor(int.Parse(StandIns.HostSettings.Sdk));

            static string ReleaseFor(int sdk)
            {
                if (sdk >= 29) return (sdk - 19).ToString();   // 29 -> 10, 33 -> 14 (32 is 12L)
                if (sdk >= 28) return "9";
                if (sdk >= 26) return "8." + (sdk - 26);
                if (sdk >= 24) return "7." + (sdk - 24);
                if (sdk >= 23) return "6.0";
                return "5.0";
            }
        }
    }

    public sealed class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper) { }

        public bool Post(Action action)
        {
            StandIns.UiLoop.Post(action);
            return true;
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>Ends the app: the host stops its UI loop (and, run from a terminal, exits).</summary>
        public static void KillProcess(int pid) => StandIns.HostScreen.Exit("process killed");
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get {
                System.IO.Directory.CreateDirectory(StandIns.HostSettings.StorageFolder);
                return new Java.IO.File(StandIns.HostSettings.StorageFolder);
            }
        }
    }
}
