// Stand-in for an Android device running the app: launches the app's launcher activity, runs the
// UI loop, and carries out the screen and touch commands (screen, tap, type, pick, answer, back,
// wait, quit). Used by Program (commands from standard input) and by the tests (in-process).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using StandIns;
using Xamarin.Forms;

namespace AndroidHost
{
    public class Host
    {
        Thread uiThread;
        bool started;

        /// <summary>Raised (on the UI thread) when the app ends its process.</summary>
        public event Action<string> Exited;

        public bool HasExited => HostScreen.HasExited;

        /// <summary>Reads the settings, resets the device and queues the launcher activity's start.</summary>
        void Prepare()
        {
            if (started) throw new InvalidOperationException("the host is already started");
            started = true;
            HostSettings.Load();
            // The app parks many pool threads in endless polling loops; a device's runtime still finds a
            // thread at once for socket completions (the pipe's connect waits 1.2 s for one).
            ThreadPool.SetMinThreads(Math.Max(64, Environment.ProcessorCount), Math.Max(64, Environment.ProcessorCount));
            HostScreen.Reset();
            ActivityManager.Reset();
            SystemServices.Reset();
            FormsHost.Reset();
            UiLoop.Reset();
            HostScreen.Exited += OnExited;
            System.IO.Directory.CreateDirectory(HostSettings.StorageFolder);
            var asm = Assembly.Load(HostSettings.AppAssembly);
            var launcher = ActivityManager.FindLauncher(asm)
                ?? throw new InvalidOperationException("no launcher activity (MainLauncher = true) in " + asm.GetName().Name);
            ActivityManager.StartActivity(new Android.Content.Intent(Android.App.Application.Context, launcher));
        }

        void OnExited(string reason)
        {
            HostScreen.Exited -= OnExited;
            Exited?.Invoke(reason);
            UiLoop.Stop();
        }

        /// <summary>Starts the app with the UI loop on a thread of its own (tests).</summary>
        public void Start()
        {
            Prepare();
            uiThread = new Thread(UiLoop.Run) { IsBackground = true, Name = "android-main" };
            uiThread.Start();
        }

        /// <summary>Starts the app and runs the UI loop on the calling thread until the app exits or Stop is called.</summary>
        public void Run(Action ready = null)
        {
            Prepare();
            ready?.Invoke();
            UiLoop.Run();
        }

        public void Stop()
        {
            if (!started) return;
            HostScreen.Exited -= OnExited;
            UiLoop.Stop();
            if (uiThread != null && uiThread != Thread.CurrentThread) uiThread.Join(5000);
            started = false;
        }

        /// <summary>The screen as text (see Screen).</summary>
        public string Screen() => Do("screen");

        /// <summary>Runs one command and returns its result: the screen for "screen", one line otherwise.</summary>
        public string Do(string command)
        {
            command = (command ?? "").Trim();
            if (command.Length == 0) return "";
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var arg = space < 0 ? "" : command.Substring(space + 1).Trim();
            if (verb == "quit" || verb == "exit") {
                Stop();
                return "bye";
            }
            if (verb == "wait") {
                Thread.Sleep(int.TryParse(arg, out var ms) ? ms : 1000);
                return "ok";
            }
            if (HostScreen.HasExited) return "exited: " + HostScreen.ExitReason;
            try {
                return UiLoop.Invoke(() => {
                    switch (verb) {
                        case "screen": return AndroidHost.Screen.Dump();
                        case "tap": return Touch.Tap(arg);
                        case "type": return Touch.Type(arg);
                        case "pick": return Touch.Pick(arg);
                        case "answer": return Touch.Answer(arg);
                        case "back": return Touch.Back();
                        default: return "unknown command: " + verb + " (screen, tap N|text, type N text, pick N, answer text, back, wait ms, quit)";
                    }
                });
            } catch (AggregateException ex) {
                return "error: " + ex.InnerException?.Message;
            } catch (TimeoutException ex) {
                return HostScreen.HasExited ? "exited: " + HostScreen.ExitReason : "error: " + ex.Message;
            }
        }

        /// <summary>Waits until the screen shows the text; returns the screen, or throws with the last screen.</summary>
        public string WaitFor(string text, int timeoutMs = 10000)
        {
            var sw = Stopwatch.StartNew();
            string screen = "";
            while (true) {
                screen = Screen();
                if (screen.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) return screen;
                if (sw.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException("\"" + text + "\" did not appear within " + timeoutMs + " ms. Screen:\n" + screen);
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the app has exited.</summary>
        public bool WaitForExit(int timeoutMs = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!HostScreen.HasExited && sw.ElapsedMilliseconds < timeoutMs) Thread.Sleep(50);
            return HostScreen.HasExited;
        }
    }
}
