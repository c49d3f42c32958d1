// What the Android stand-in shows on the host's screen besides the Forms pages: alerts and
// prompts waiting for the user's answer, toasts, the loading indicator, Android dialogs, and
// the end of the process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    /// <summary>An alert, action sheet or prompt that waits for the host's answer.</summary>
    public class HostAlert
    {
        public string Kind = "alert";
        public string Title;
        public string Message;
        public List<string> Buttons = new List<string>();
        /// <summary>Called with the chosen button (or, for a prompt, the typed text).</summary>
        public Action<string> Answer;
        public bool IsPrompt;
    }

    public static class HostScreen
    {
        static readonly object gate = new object();
        static readonly List<HostAlert> alerts = new List<HostAlert>();
        static readonly List<(string text, DateTime until)> toasts = new List<(string, DateTime)>();
        public static readonly List<string> Log = new List<string>();

        /// <summary>Text of the loading indicator while one is shown (null when none).</summary>
        public static string Loading;
        /// <summary>Android dialogs currently shown (Android.App.Dialog and subclasses).</summary>
        public static readonly List<object> Dialogs = new List<object>();

        /// <summary>Raised when the app ends its process (Process.KillProcess) or its last activity finishes.</summary>
        public static event Action<string> Exited;
        public static bool HasExited { get; private set; }
        public static string ExitReason { get; private set; }

        public static void Reset()
        {
            lock (gate) { alerts.Clear(); toasts.Clear(); Log.Clear(); Dialogs.Clear(); Crashes.Clear(); }
            Loading = null;
            HasExited = false;
            ExitReason = null;
        }

        public static void Exit(string reason)
        {
            if (HasExited) return;
            HasExited = true;
            ExitReason = reason;
            Write("exit: " + reason);
            Exited?.Invoke(reason);
        }

        /// <summary>Errors thrown on the UI thread (on a device the app would stop), newest last.</summary>
        public static readonly List<string> Crashes = new List<string>();

        public static void Crash(Exception ex)
        {
            lock (gate) Crashes.Add(ex.GetType().Name + ": " + ex.Message);
            Write("crash: " + ex);
        }

        public static void Write(string line)
        {
            lock (gate) Log.Add(line);
        }

        public static void ShowAlert(HostAlert alert)
        {
            lock (gate) alerts.Add(alert);
            Write(alert.Kind + ": " + alert.Title + " / " + alert.Message);
        }

        public static void CloseAlert(HostAlert alert)
        {
            lock (gate) alerts.Remove(alert);
        }

        public static List<HostAlert> Alerts { get { lock (gate) return alerts.ToList(); } }

        public static void Toast(string text, double seconds)
        {
            lock (gate) toasts.Add((text, DateTime.UtcNow.AddSeconds(Math.Max(seconds, 3))));
            Write("toast: " + text);
        }

        public static List<string> Toasts
        {
            get {
                lock (gate) {
                    toasts.RemoveAll(t => t.until < DateTime.UtcNow);
                    return toasts.Select(t => t.text).ToList();
                }
            }
        }
    }
}
