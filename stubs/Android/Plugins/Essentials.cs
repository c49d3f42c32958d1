// Stand-in for Xamarin.Essentials (the members the app calls): Platform, Permissions (held
// unless LANDABEX_HOST_REFUSE_PERMISSIONS is set; requests go through the activity's
// OnRequestPermissionsResult), DeviceInfo (from LANDABEX_HOST_SDK) and VersionTracking.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Granted = 3,
    }

    public static class Platform
    {
        static Android.App.Activity activity;
        static int nextRequest = 1000;
        static readonly Dictionary<int, TaskCompletionSource<PermissionStatus>> pending = new Dictionary<int, TaskCompletionSource<PermissionStatus>>();

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) => Platform.activity = activity;

        /// <summary>Asks the activity, as Essentials does; the answer comes back through the activity's
        /// OnRequestPermissionsResult, which hands it to OnRequestPermissionsResult below.</summary>
        internal static Task<PermissionStatus> Request(string[] permissions)
        {
            var tcs = new TaskCompletionSource<PermissionStatus>();
            int code;
            lock (pending) {
                code = nextRequest++;
                pending[code] = tcs;
            }
            if (activity == null) OnRequestPermissionsResult(code, permissions, Array.ConvertAll(permissions, p => StandIns.HostSettings.RefusePermissions ? Android.Content.PM.Permission.Denied : Android.Content.PM.Permission.Granted));
            else activity.RequestPermissions(permissions, code);
            return tcs.Task;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            TaskCompletionSource<PermissionStatus> tcs;
            lock (pending) {
                if (!pending.TryGetValue(requestCode, out tcs)) return;
                pending.Remove(requestCode);
            }
            var granted = Array.TrueForAll(grantResults, r => r == Android.Content.PM.Permission.Granted);
            StandIns.HostScreen.Write("permissions " + string.Join(",", permissions) + ": " + (granted ? "granted" : "denied"));
            tcs.TrySetResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
        }
    }

    public static partial class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        /// <summary>Android runtime permissions: held unless the host refuses them; a request goes to the
        /// activity (the system's permission dialog answers as the host says).</summary>
        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => new (string, bool)[0];

            string[] Runtime() => Array.ConvertAll(Array.FindAll(RequiredPermissions, r => r.isRuntime), r => r.androidPermission);

            /// <summary>
            /// The status comes only from the host's refusal setting and whether a runtime
            /// permission is listed, whereas Xamarin.Essentials asks Android whether each
            /// permission is currently granted.
            /// </summary>
            public override Task<PermissionStatus> CheckStatusAsync()
                => Task.FromResult(StandIns.HostSettings.RefusePermissions && Runtime().Length > 0 ? PermissionStatus.Denied : PermissionStatus.Granted);

            public override async Task<PermissionStatus> RequestAsync()
            {
                if (await CheckStatusAsync() == PermissionStatus.Granted) return PermissionStatus.Granted;
                return await Platform.Request(Runtime());
            }
        }

        public class StorageRead : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions
                => new[] { (Android.Manifest.Permission.ReadExternalStorage, true) };
        }
    }

    public static class DeviceInfo
    {
        /// <summary>The Android release of the host's SDK level (33 gives 13.0).</summary>
        public static Version Version
        {
            get {
                var r = Android.OS.Build.VERSION.Release;
                return Version.TryParse(r.Contains('.') ? r : r + ".0", out var v) ? v : new Version(0, 0);
            }
        }

    }

    public static class VersionTracking
    {
        static Assembly App()
        {
            try { return Assembly.Load(StandIns.HostSettings.AppAssembly); } catch (Exception) { return Assembly.GetEntryAssembly(); }
        }

        /// <summary>
        /// Does nothing here, whereas Xamarin.Essentials records the current version and build in
        /// its preferences to keep launch history.
        /// </summary>
        public static void Track() { }

        /// <summary>The app's version name (its assembly version, major.minor).</summary>
        public static string CurrentVersion
        {
            get {
                var v = App()?.GetName().Version ?? new Version(1, 0);
                return v.Major + "." + v.Minor;
            }
        }

        /// <summary>The app's version code (its assembly build number).</summary>
        public static string CurrentBuild => Math.Max(1, App()?.GetName().Version?.Build ?? 1).ToString();

    }
}
