/*
 * Shows an HTML test report in a WebView, with a print button in a row below it. CreateGrid builds
 * a two-row grid inside gridInternal, the WebView goes into its large first row, and the button
 * goes into gridInternal's last row. Printing and file-access changes both reach the native
 * Android WebView through the Xamarin.Forms renderer. They find it by scanning the renderer's view
 * group for a child whose type name is WebView.
 */
using ObleLix.clases.Utils;
using ObleLix.Controles;
using static ObleLix.MVC;
using Xamarin.Forms;
using Android.Print;
using System;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Seltetec.clases;

namespace LANDABEX.Forms
{
    class FormTestCarousel : ObleLix.Forms.FormHelpCloseBase
    {

        WebView testview;

        SELLEZOButton bprint;

        internal FormTestCarousel()
        {
            testview=new WebView();
            grid.Children.Add(testview,0,0);
            AddButtonsControlAtBottom();

        }

        protected void AddButtonsControlAtBottom()
        {

            StackLayout slayout = new StackLayout
            {
                Orientation=StackOrientation.Horizontal,
                VerticalOptions=LayoutOptions.FillAndExpand,
                HorizontalOptions=LayoutOptions.Start,
                Margin=2,
                Padding=2
            };

            bprint=SELLEZOButton.Factory(LANDABEX.clases.Traduccion.translate.get(545)+"...",FontUtils.getRelativeFontSize(14),"",false,SELLEZOButton.ENUM_TYPE_IMG.png);
            bprint.WidthRequest=SizeUtils.RequestWidth(100);
            bprint.setMainColor(Color.DarkGreen);
            slayout.Children.Add(bprint);
            // Placed in gridInternal's last row, whichever index that is when this runs.
            gridInternal.Children.Add(slayout,0,gridInternal.RowDefinitions.Count-1);



            // The button prints through the activity, passing it the native WebView found by
            // print_local2.
            bprint.Clicked+=(s,e) => { print_local2(); };

        }


        void print_local()
        {

            Error error = new Error();
            try
            {

                IVisualElementRenderer printView = Xamarin.Forms.Platform.Android.Platform.GetRenderer(testview);



                Android.Views.View originalView = printView.View;
                string jobName = "Document";
                PrintDocumentAdapter printDocumentAdapter = null;
                PrintManager printManager = (PrintManager)LANDABEX.Droid.MainActivity.GetContext().GetSystemService(Android.Content.Context.PrintService);
                PrintAttributes.Builder builder = new PrintAttributes.Builder();
                builder.SetMediaSize(PrintAttributes.MediaSize.IsoA4);
                builder.SetMinMargins(PrintAttributes.Margins.NoMargins);

                PrintJob printJob = printManager.Print(jobName, printDocumentAdapter, builder.Build());
            }
            catch(Exception ex) { error.setError(ex); }
        }

     

        void print_local2()
        {
            // The renderer's view group is laid out at the Forms view's requested size before its
            // children are searched.
            IVisualElementRenderer printView = Xamarin.Forms.Platform.Android.Platform.GetRenderer(testview);
            ViewGroup originalView = printView.ViewGroup;
            originalView.Layout(0, 0, (int)testview.WidthRequest, (int)testview.HeightRequest);
            for(int i = 0; i<originalView.ChildCount; i++)
            {

                // Matches on the short type name only and stops at the first such child; if none
                // is found, nothing is printed.
                if(originalView.GetChildAt(i).GetType().Name=="WebView")
                {
                    Android.Webkit.WebView view = originalView.GetChildAt(i) as Android.Webkit.WebView;

                    LANDABEX.Droid.MainActivity.activity.Print(view);

                    break;
                }
            }
        }

        public void addTest(HtmlWebViewSource Source)
        {
            // Replacing the source makes the WebView load the new HTML.
            testview.Source=Source;
        }

        public void allowAccesFile(bool _value)
        {

            // Any exception is swallowed, so a failed lookup leaves the settings as they were and
            // the caller gets no signal.
            try
            {
                IVisualElementRenderer printView = Xamarin.Forms.Platform.Android.Platform.GetRenderer(testview);
                ViewGroup originalView = printView.ViewGroup;
                originalView.Layout(0, 0, (int)testview.WidthRequest, (int)testview.HeightRequest);

                for(int i = 0; i<originalView.ChildCount; i++)
                {

                    if(originalView.GetChildAt(i).GetType().Name=="WebView")
                    {
                        Android.Webkit.WebView view = originalView.GetChildAt(i) as Android.Webkit.WebView;

                        // Content and file access are switched together, then the Forms view
                        // reloads so the current page is loaded again under the new settings.
                        view.Settings.AllowContentAccess=_value;
                        view.Settings.AllowFileAccess=_value;
                        testview.Reload();
                        break;
                    }
                }

            } catch(Exception)
            {
            }
        }



        protected override Grid CreateGrid()
        {
            grid=new Grid
            {
                VerticalOptions=LayoutOptions.FillAndExpand,
                HorizontalOptions=LayoutOptions.FillAndExpand,
                Padding=1
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star) });
            // The second row's star weight of 0.06 against 10 gives it under 1 percent of the
            // height: of 1000 units, about 6.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10,GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.06,GridUnitType.Star) });
            // The grid is nested into cell 0,0 of gridInternal and also returned to the caller.
            this.gridInternal.Children.Add(grid,0,0);
            return grid;
        }
    }
}
