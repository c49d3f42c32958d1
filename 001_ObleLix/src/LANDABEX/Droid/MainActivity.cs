/*
 * Starts the Android host for the Xamarin.Forms app and keeps it in full-screen landscape. On
 * creation it records screen size in device-independent units, initialises the dialog, popup,
 * Forms, Essentials and plotting libraries, then loads the App and hooks global exception events.
 * It publishes the activity, its application context and its assets through static members for
 * other code. Permission results are passed to Essentials; on major version 13 and above, storage
 * entries are first rewritten as granted. FuncThreadStart either starts the app or shows an alert
 * and exits. Print sends a WebView to the system print service.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using AndroidX.Core.App;
using AndroidX.Core.Content;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Acr.UserDialogs;
using ObleLix;
using Android.Net;
using Android.Webkit;
using Android.Print;
using Rg.Plugins.Popup;

namespace LANDABEX.Droid {
	[Activity(Label = "LANDABEX", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity {
        /// <summary>
        /// Set in OnCreate so other code can reach the running activity, for example to call Print
        /// or FuncThreadStart.
        /// </summary>
        public static MainActivity activity;

        /// <summary>
        /// Application context rather than this activity; it stays null until OnCreate runs.
        /// </summary>
        static Context currentContext;
        public static AssetManager asset;
        protected override async void OnCreate( Bundle bundle ) {
            base.OnCreate( bundle );
            // Runs before the libraries are initialised, so Utils already has the screen size when
            // App is constructed in LoadApplication.
            getScreenData();
            activity = this;
            RequestedOrientation = ScreenOrientation.SensorLandscape;
            UserDialogs.Init( this );
            currentContext = Android.App.Application.Context;
            Rg.Plugins.Popup.Popup.Init(this, bundle);
            // Forms.Init must come before LoadApplication, and Essentials.Platform.Init before
            // permission results are forwarded to Essentials.
            Xamarin.Forms.Forms.Init( this, bundle );
            Xamarin.Essentials.Platform.Init( this, bundle );
            OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer.Init();
            currentContext = Android.App.Application.Context;
            // On any visibility change the handler reapplies the immersive flags, so the bars hide
            // again once Android shows them.
            Window.DecorView.SystemUiVisibilityChange += DecorView_SystemUiVisibilityChange; ;
            setModeUIWindow();
            LoadApplication( new App() );
            asset = Assets;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledException;
            CYMEVIA700DB.Droid.CheckPermissions.GetLocationPermissionAsyncNoRet();
        }
        /// <summary>
        /// A true result calls StartApp and then Init on the current App. A false result awaits the
        /// alert, then exits through the main controller, or through the static exit when no
        /// controller exists.
        /// </summary>
        internal async void FuncThreadStart( bool ret ) {
            if( ret ) {
                ( Xamarin.Forms.Application.Current as App ).StartApp();
                ( Xamarin.Forms.Application.Current as App ).Init();
            } else {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert( "QUASAR", "You need give permissions to run application!\r\nApplication will be closed.", "Ok" );
                if( MVC.controladorMain != null ) {
                    MVC.controladorMain.ForzarSalirAplicacion();
                } else {
                    ObleLix.Controladores.ControladorPrincipal.SalirSinConsultar();
                }
            }
        }

        /// <summary>
        /// LowProfile, HideNavigation and ImmersiveSticky are ORed together and written as a single
        /// value, replacing any earlier flags.
        /// </summary>
        protected void setModeUIWindow() {
            int flags = 0;
            flags |= (int)SystemUiFlags.LowProfile;
            flags |= (int)SystemUiFlags.HideNavigation;
            flags |=(int) SystemUiFlags.ImmersiveSticky;
            Window.DecorView.SystemUiVisibility =(StatusBarVisibility) flags;
        }

        private void DecorView_SystemUiVisibilityChange( object sender, View.SystemUiVisibilityChangeEventArgs e ) {
            setModeUIWindow();
            Window.AddFlags( WindowManagerFlags.TranslucentNavigation );
        }

        public override void OnRequestPermissionsResult( int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults ) {
            // Runs only when the device reports major version 13 or higher; older versions pass
            // the results through unchanged.
            if( Xamarin.Essentials.DeviceInfo.Version.Major >= 13)
            {
                //permisos especiales para Android 13(que están denegados) 
                var writePermisionsDenied = permissions.Where(p => p.Equals(Android.Manifest.Permission.WriteExternalStorage)).Any();
                var readPermisionsDenied = permissions.Where(p => p.Equals(Android.Manifest.Permission.ReadExternalStorage)).Any();

                // Despite the variable names, both flags are true whenever the permission appears
                // in the request, whatever its result.
                if(writePermisionsDenied || readPermisionsDenied)
                {
                    int i = Array.IndexOf(permissions, Android.Manifest.Permission.WriteExternalStorage);
                    int j = Array.IndexOf(permissions, Android.Manifest.Permission.ReadExternalStorage);

                    // IndexOf returns -1 when absent, so only entries actually present in the
                    // request are overwritten, at their matching positions in grantResults.
                    if (i != -1 && i < permissions.Length)
                    {
                        grantResults[i] =Permission.Granted;
                    }
                    if (j != -1 && j < permissions.Length)
                    {
                        grantResults[j] = Permission.Granted;
                    }
                }
            }

            // Essentials and the base class both receive the possibly rewritten results.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        private void AndroidEnvironmentOnUnhandledException( object sender, RaiseThrowableEventArgs e ) {
            string ss = e.Exception.Message;
        }

        private void TaskSchedulerOnUnobservedTaskException( object sender, UnobservedTaskExceptionEventArgs e ) {
            string ss = e.Exception.Message;
        }

        private void CurrentDomainOnUnhandledException( object sender, UnhandledExceptionEventArgs e ) {
            Exception exceptionObject = (Exception)e.ExceptionObject;
            string message = exceptionObject.Message;
        }

        /// <summary>
        /// Returns the application context set in OnCreate, or null if OnCreate has not run yet.
        /// </summary>
        public static Context GetContext() {
            return currentContext;
        }
        /// <summary>
        /// Converts pixels to device-independent units. For example, a width of 1920 px at density
        /// 2 gives (1920 - 0.5) / 2 = 959.75, cast to 959. A height of 1200 px gives 599. Both
        /// values and the density are stored in Utils.
        /// </summary>
        private void getScreenData() {
            int ancho = Resources.DisplayMetrics.WidthPixels;
            float dps = Resources.DisplayMetrics.Density;
            double pts = ( ancho - ( 0.5f ) ) / dps;
            float x = Resources.DisplayMetrics.Xdpi;
            float y = Resources.DisplayMetrics.Ydpi;
            int w = (int)pts;
            ObleLix.clases.Utils.Utils.DPS = dps;
            int alto = Resources.DisplayMetrics.HeightPixels;
            pts = ( alto - ( 0.5f ) ) / dps;
            int h = (int)pts;
            ObleLix.clases.Utils.Utils.Init( w, h );
        }

        /// <summary>
        /// Uses A4 paper with no minimum margins under the job name "Document"; the returned job is
        /// not kept.
        /// </summary>
        public void Print( WebView webView ) {
            string jobName = "Document";
            PrintDocumentAdapter printAdapter = webView.CreatePrintDocumentAdapter();
            PrintManager printManager = (PrintManager)GetSystemService( Context.PrintService );
            PrintAttributes.Builder builder = new PrintAttributes.Builder();
            builder.SetMediaSize( PrintAttributes.MediaSize.IsoA4 );
            builder.SetMinMargins( PrintAttributes.Margins.NoMargins );
            PrintJob printJob = printManager.Print( jobName, printAdapter, builder.Build() );
        }
    }
}
