// Stand-in for Android.App (Mono.Android): the application context, activities run by the host's
// activity manager, the [Activity] attribute and dialogs shown on the host's screen.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : ContextWrapper
    {
        static readonly Application instance = new Application();

        /// <summary>The application context.</summary>
        public static Context Context => instance;
    }

    public class Activity : ContextWrapper
    {
        public Activity() { }

        public Window Window { get; } = new Window();
        public ScreenOrientation RequestedOrientation { get; set; }
        internal bool IsFinishing { get; set; }
        /// <summary>The view tree set with SetContentView (shown by the host).</summary>
        public View ContentView { get; private set; }

        /// <summary>
        /// In this stub the lifecycle bodies are empty and nothing checks that an override calls
        /// base. Android throws SuperNotCalledException when an override of OnCreate, OnStart,
        /// OnResume, OnPause, OnStop or OnDestroy skips the base call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        internal void PerformCreate(Bundle b) => OnCreate(b);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();

        public virtual void SetContentView(View view) => ContentView = view;

        public virtual void Finish() => StandIns.ActivityManager.Finish(this);
        public void FinishAndRemoveTask() => StandIns.ActivityManager.FinishAll("task removed");

        /// <summary>The permission dialog: answered at once, refused when the host refuses permissions.</summary>
        internal void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = Array.ConvertAll(permissions, p => StandIns.HostSettings.RefusePermissions ? Permission.Denied : Permission.Granted);
            StandIns.UiLoop.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    /// <summary>A dialog: shown on the host's screen (its title and content tree) while it is showing.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; }
        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public Window Window { get; } = new Window();
        public string Title { get; private set; }
        public View ContentView { get; private set; }
        public bool IsShowing { get; private set; }

        // A binding of a Java dialog class (004's FilePickerDialog) has a Java side in the VM stand-in:
        // show, setTitle and dismiss run its Java overrides, which come back to the Base* methods.
        public virtual void SetTitle(string title)
        {
            if (!StandIns.Jvm.TryInvoke(Handle, "setTitle.(Ljava/lang/CharSequence;)V", new object[] { title }, out _)) Title = title;
        }
        public virtual void SetContentView(View view) => ContentView = view;
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            if (@params != null) view.LayoutParameters = @params;
            ContentView = view;
        }

        public virtual void Show()
        {
            if (!StandIns.Jvm.TryInvoke(Handle, "show.()V", new object[0], out _)) BaseShow();
        }

        public virtual void Dismiss()
        {
            if (!StandIns.Jvm.TryInvoke(Handle, "dismiss.()V", new object[0], out _)) BaseDismiss();
        }

        internal void BaseSetContentView(View view) => ContentView = view;

        internal void BaseShow()
        {
            if (IsShowing) return;
            IsShowing = true;
            lock (StandIns.HostScreen.Dialogs) StandIns.HostScreen.Dialogs.Add(this);
            StandIns.HostScreen.Write("dialog: " + Title);
        }

        internal void BaseDismiss()
        {
            IsShowing = false;
            lock (StandIns.HostScreen.Dialogs) StandIns.HostScreen.Dialogs.Remove(this);
        }

        /// <summary>
        /// In this stub, Cancel only dismisses the dialog. Android's Dialog.cancel also sends the
        /// cancel message to the dialog's OnCancelListener before it dismisses.
        /// </summary>
        public void Cancel() => Dismiss();
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Internet = "android.permission.INTERNET";
            public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
            public const string ChangeWifiState = "android.permission.CHANGE_WIFI_STATE";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReadMediaAudio = "android.permission.READ_MEDIA_AUDIO";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string ReadMediaVideo = "android.permission.READ_MEDIA_VIDEO";
        }
    }

    public static class Resource
    {
        public static class Attribute
        {
            public const int StateEnabled = 16842910;
        }
    }
}
