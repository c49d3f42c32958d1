/*
 * Closes the app by finishing the current Activity's task on the UI thread and then killing its
 * own process; Fire returns true right away, before that posted work runs.
 */
using Android.App;
using Android.OS;

namespace ObleLix.clases
{
    public class ExitApplication
    {
        public static bool Fire()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Activity context = (Activity)Xamarin.Forms.Forms.Context;
                context.FinishAndRemoveTask();
                Force();
            });
            return true;
        }

        public static void Force()
        {
            Process.KillProcess(Process.MyPid());
        }
    }
}
