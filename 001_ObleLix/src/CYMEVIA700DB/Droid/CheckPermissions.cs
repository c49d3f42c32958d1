/*
 * Defines three Xamarin.Essentials permission sets for Android: network and Wi-Fi with location,
 * older external storage, and media read. Each CheckAndRequest helper checks the status of one set
 * and prompts only when it is not already Granted. GetLocationPermissionAsync awaits the
 * network/location request first, then one storage request chosen by SDK level: below Tiramisu it
 * uses the external-storage set, otherwise the media set. It returns true only if both succeed.
 * GetLocationPermissionAsyncNoRet runs the same sequence but passes the combined result to
 * MainActivity.activity.FuncThreadStart on the main thread instead of returning it.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;

using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;


namespace CYMEVIA700DB.Droid
{
    public class CheckPermissions
    {
        public class PermissionForWifiNetwork : BasePlatformPermission
        {
            /// <summary>
            /// Every tuple is flagged true as a runtime permission, so Essentials checks and
            /// requests it while the app runs. The array is rebuilt on each get.
            /// </summary>
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions
            {
                get
                {
                    var aux = new List<(string, bool)>();

                    aux.Add((Android.Manifest.Permission.Internet, true));

                    aux.Add((Android.Manifest.Permission.AccessWifiState, true));
                    aux.Add((Android.Manifest.Permission.ChangeWifiState, true));

                    aux.Add((Android.Manifest.Permission.AccessCoarseLocation, true));//wifi connections
                    aux.Add((Android.Manifest.Permission.AccessFineLocation, true));

                    return aux.ToArray();
                }
            }
        }
            /// <summary>
            /// Legacy storage set, used by the combined helpers when the SDK is below Tiramisu.
            /// </summary>
            public class PermissionForStorage_olderAndroid : BasePlatformPermission
            {
                public override (string androidPermission, bool isRuntime)[] RequiredPermissions
                {
                    get
                    {
                        var aux = new List<(string, bool)>();

                    aux.Add((Android.Manifest.Permission.WriteExternalStorage, true));
                    aux.Add((Android.Manifest.Permission.ReadExternalStorage, true));

                        return aux.ToArray();
                    }
                }
            }
            /// <summary>
            /// Media read set for audio, images and video, used by the combined helpers on Tiramisu
            /// and later.
            /// </summary>
            public class PermissionForStorage : BasePlatformPermission
            {
                public override (string androidPermission, bool isRuntime)[] RequiredPermissions
                {
                    get
                    {
                        var aux = new List<(string, bool)>();

                aux.Add((Android.Manifest.Permission.ReadMediaAudio, true));
                    aux.Add((Android.Manifest.Permission.ReadMediaImages, true));
                    aux.Add((Android.Manifest.Permission.ReadMediaVideo, true));

                        return aux.ToArray();
                    }
                }
            }
        /// <summary>
        /// Checks before requesting, so a user who has already granted the set is not prompted
        /// again. After a request, any status other than Granted gives false.
        /// </summary>
        public static async Task<bool> CheckAndRequestLocationPermission()
        {
            bool ret = false;
            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<PermissionForWifiNetwork>();
            if (status == PermissionStatus.Granted)
                ret = true;
            else
            {
                status = await Xamarin.Essentials.Permissions.RequestAsync<PermissionForWifiNetwork>();
                ret = status == PermissionStatus.Granted;
            }

            return ret;

        }

        public static async Task<bool> CheckAndRequestStoragePermission()
        {
            bool ret = false;
            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<PermissionForStorage>();
            if (status == PermissionStatus.Granted)
                ret = true;
            else
            {
                status = await Xamarin.Essentials.Permissions.RequestAsync<PermissionForStorage>();
                ret = status == PermissionStatus.Granted;
            }

            return ret;

        }
        /// <summary>
        /// Same check-then-request pattern, but with the built-in StorageRead permission instead of
        /// a custom set.
        /// </summary>
        public static async Task<bool> CheckAndRequestStoragePermission2()
        {
            bool ret = false;
            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.StorageRead>();
            if(status == PermissionStatus.Granted)
                ret = true;
            else
            {
                status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.StorageRead>();
                ret = status == PermissionStatus.Granted;
            }

            return ret;

        }

        public static async Task<bool> CheckAndRequestStoragePermission_OLD_OS()
        {
            bool ret = false;
            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<PermissionForStorage_olderAndroid>();
            if (status == PermissionStatus.Granted)
                ret = true;
            else
            {
                status = await Xamarin.Essentials.Permissions.RequestAsync<PermissionForStorage_olderAndroid>();
                ret = status == PermissionStatus.Granted;
            }

            return ret;

        }

        /// <summary>
        /// The location prompt is always awaited before the storage prompt, and both run even if
        /// the first is refused. For example, a device on SDK 32 gets the external-storage set,
        /// while SDK 33 gets the media set. The initial true in ret2 is overwritten in both
        /// branches.
        /// </summary>
        internal static async Task<bool> GetLocationPermissionAsync()
        {
            var SDKNumber = Android.OS.Build.VERSION.SdkInt;
            bool ret2 = true;
            bool ret1 = await CheckAndRequestLocationPermission();
            if (SDKNumber < Android.OS.BuildVersionCodes.Tiramisu)
                ret2 = await CheckAndRequestStoragePermission_OLD_OS();
            else
                ret2 = await CheckAndRequestStoragePermission();

            return ret1 && ret2;
        }

        /// <summary>
        /// The result reaches the caller only as the argument to FuncThreadStart, dispatched
        /// through the main-thread invoker. The returned Task carries no value.
        /// </summary>
        internal static async Task GetLocationPermissionAsyncNoRet()
        {
            var SDKNumber = Android.OS.Build.VERSION.SdkInt;
            bool ret2 = true;
            bool ret1 = await CheckAndRequestLocationPermission();
            if (SDKNumber < Android.OS.BuildVersionCodes.Tiramisu)
                ret2 = await CheckAndRequestStoragePermission_OLD_OS();
            else
                ret2 = await CheckAndRequestStoragePermission();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                LANDABEX.Droid.MainActivity.activity.FuncThreadStart(ret1 && ret2);
            });
        }
    }
}
