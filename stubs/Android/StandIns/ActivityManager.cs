// Stand-in for Android's activity manager: keeps the task's activity stack and runs each
// activity's lifecycle on the UI loop in the order Android does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace StandIns
{
    public static class ActivityManager
    {
        static readonly List<Activity> stack = new List<Activity>();

        public static Activity Top { get { lock (stack) return stack.LastOrDefault(); } }
        public static IReadOnlyList<Activity> Stack { get { lock (stack) return stack.ToList(); } }

        public static void Reset() { lock (stack) stack.Clear(); }

        /// <summary>Starts the activity the launcher would start (MainLauncher = true) in the given assembly.</summary>
        public static Type FindLauncher(System.Reflection.Assembly assembly)
        {
            return assembly.GetTypes().FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
        }

        public static void StartActivity(Intent intent) => UiLoop.Post(() => Launch(intent));

        static void Launch(Intent intent)
        {
            if (HostScreen.HasExited) return;
            var previous = Top;
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            if (previous != null) previous.PerformPause();
            lock (stack) stack.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (previous != null) {
                previous.PerformStop();
                var attr = previous.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().FirstOrDefault();
                if (attr != null && attr.NoHistory && !previous.IsFinishing) Finish(previous);
            }
        }

        public static void Finish(Activity activity) => UiLoop.Post(() => DoFinish(activity));

        static void DoFinish(Activity activity)
        {
            bool wasTop;
            lock (stack) {
                if (!stack.Contains(activity)) return;
                wasTop = stack.Last() == activity;
                stack.Remove(activity);
            }
            activity.IsFinishing = true;
            if (wasTop) activity.PerformPause();
            var next = Top;
            if (wasTop && next != null) {
                // The uncovered activity gets start and resume with no restart first, unlike
                // Android, which calls OnRestart before OnStart on an activity coming back from
                // stopped.
                next.PerformStart();
                next.PerformResume();
            }
            activity.PerformStop();
            activity.PerformDestroy();
            // The whole host exits once the stack empties, whereas on Android the process outlives
            // its last finished activity.
            if (Top == null) HostScreen.Exit("last activity finished");
        }

        public static void FinishAll(string reason) => UiLoop.Post(() => {
            foreach (var a in Stack.AsEnumerable().Reverse()) {
                lock (stack) stack.Remove(a);
                a.IsFinishing = true;
                a.PerformPause();
                a.PerformStop();
                a.PerformDestroy();
            }
            HostScreen.Exit(reason);
        });

        /// <summary>The Back key: goes to the top activity.</summary>
        public static void Back() => Top?.OnBackPressed();
    }

    public static class SystemServices
    {
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public static Java.Lang.Object Get(string name)
        {
            lock (services) {
                if (!services.TryGetValue(name, out var s)) {
                    s = Create(name);
                    if (s != null) services[name] = s;
                }
                return s;
            }
        }

        static Java.Lang.Object Create(string name)
        {
            switch (name) {
                case Context.WifiService: return new Android.Net.Wifi.WifiManager();
                case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
                case Context.LocationService: return new Android.Locations.LocationManager();
                case Context.PrintService: return new Android.Print.PrintManager();
                // Every other service name gives null here, whereas Android also serves many
                // others, such as the clipboard or notification services.
                default: return null;
            }
        }

        public static void Reset()
        {
            lock (services) services.Clear();
            Android.Net.Wifi.WifiManager.Reset();
        }
    }
}
