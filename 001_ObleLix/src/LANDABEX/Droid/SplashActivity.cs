/*
 * Shows a code-built splash layout with a scaled image and a LOADING label. After a one-second
 * delay it opens MainActivity and finishes. It is the launcher activity and has no history entry,
 * and Back is ignored while it is shown.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Views;
using LANDABEX.Droid;
using LANDABEX.Droid.clases;

namespace LANDABEX.Droid
{
    [Activity(Label = "Breaker Analyzer", Icon = "@drawable/icon", Theme = "@style/splashscreen", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {

        private Bitmap bitmapToDisplay = null;
        /// <summary>
        /// Builds a vertical layout with the image above the label. The content view is set only
        /// after both bitmap steps complete.
        /// </summary>
        protected async void CreateControl() {
            var ll = new LinearLayout(Android.App.Application.Context) { Orientation = Android.Widget.Orientation.Vertical };
            if (Android.OS.Build.VERSION.Sdk != null) {
                ll.SetPadding(10, 10, 10, 10);
            }
            else {
                ll.SetPadding(10, 10, 10, 10);
            }
            var iv = new ImageView(Android.App.Application.Context) { };
            iv.SetAdjustViewBounds(true);
            iv.SetScaleType(ImageView.ScaleType.CenterInside);
            var tv = new TextView(Android.App.Application.Context) { Text = "LOADING..." };
            // Size is given in raw pixels, so the text's physical size varies with screen density.
            tv.SetTextSize(Android.Util.ComplexUnitType.Px, 34);
            tv.SetTextIsSelectable(false);
            tv.SetTextColor(Color.Black);
            tv.SetBackgroundColor(Color.Silver);
            // The Sdk string is parsed as a number; below 26 the image gets a silver background,
            // otherwise a transparent one.
            if (Convert.ToInt16(Android.OS.Build.VERSION.Sdk) < 26) {
                iv.SetBackgroundColor(Color.Silver);
            }
            else {
                iv.SetBackgroundColor(Color.Transparent);
            }
            tv.Gravity = GravityFlags.Center;
            tv.SetTypeface(Typeface.DefaultBold, TypefaceStyle.Bold);
            ll.AddView(iv);
            ll.AddView(tv);

            BitmapFactory.Options bitmapOptions;
            Bitmap bitmap;

            bitmapOptions = await BitmapClass.GetBitmapOptionsOfImageAsync( Resources );
            // Loads the image scaled down for a 700 by 500 target, using the options read in the
            // previous step.
            bitmap = await BitmapClass.LoadScaledDownBitmapForDisplayAsync( Resources, bitmapOptions, 700, 500 );
            iv.SetImageBitmap(bitmap);

            SetContentView(ll);

        }
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume() {
            base.OnResume();
            // CreateControl is not awaited, so the delay starts at once and runs separately from
            // the bitmap loading.
            CreateControl();
            Task startupWork = new Task(() => {
                SimulateStartup();
            });
            startupWork.Start();
        }

        /// <summary>
        /// After one second it starts MainActivity and finishes this activity.
        /// </summary>
        async void SimulateStartup() {
            await Task.Delay(1000); // Simulate a bit of startup work.
            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
            Finish();
        }

        /// <summary>
        /// Left empty, so Back does nothing while the splash is shown.
        /// </summary>
        public override void OnBackPressed() { }

        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

    }
}
