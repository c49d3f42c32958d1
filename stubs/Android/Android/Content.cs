// Stand-in for Android.Content, Android.Content.Res and Android.Content.PM (Mono.Android).
using System;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";
        public const string PrintService = "print";

        /// <summary>
        /// In this stub every context gets the one shared Resources.System. In Android that object
        /// holds only system resources, and a context's own Resources holds the app's.
        /// </summary>
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;

        public virtual Java.Lang.Object GetSystemService(string name) => StandIns.SystemServices.Get(name);

        public virtual void StartActivity(Intent intent) => StandIns.ActivityManager.StartActivity(intent);
    }

    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type) { Component = type; }
        /// <summary>The activity class to start.</summary>
        internal Type Component { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static readonly Resources System = new Resources();

        /// <summary>
        /// Density is fixed at 1 and both dpi values at 160 here. On Android they come from the
        /// actual screen.
        /// </summary>
        public DisplayMetrics DisplayMetrics => new DisplayMetrics {
            WidthPixels = StandIns.HostSettings.ScreenWidth,
            HeightPixels = StandIns.HostSettings.ScreenHeight,
            Density = 1f,
            Xdpi = 160f,
            Ydpi = 160f,
        };
    }

    public class AssetManager : Java.Lang.Object
    {
        public static readonly AssetManager Instance = new AssetManager();

    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        public int[][] States { get; }
        public int[] Colors { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        SensorLandscape = 6,
    }
}
