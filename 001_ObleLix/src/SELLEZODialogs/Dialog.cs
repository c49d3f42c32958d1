using System.Linq;
using Xamarin.Forms;

namespace SELLEZODialogs
{
    /// <summary>
    /// The progress bar of the connecting dialog: RenderColor is the done part, NeutralColor the
    /// rest.
    /// </summary>
    public class ProgressIndicator : ProgressBar
    {
        public Color RenderColor
        {
            get { return ProgressColor; }
            set { ProgressColor = value; }
        }

        public Color NeutralColor
        {
            get { return BackgroundColor; }
            set { BackgroundColor = value; }
        }
    }

    /// <summary>
    /// The one progress dialog ("connecting"): an image over a progress bar, shown as a modal page
    /// above the current screen. Create builds it, ShowDialog shows it, setProgress moves the bar
    /// (0..100) and Close takes it away.
    /// </summary>
    public static class Dialog
    {
        static ContentPage page;
        static StackLayout dlg;
        static ProgressIndicator progress;

        public static void Create(View _image)
        {
            progress = new ProgressIndicator();
            dlg = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            dlg.Children.Add(_image);
            dlg.Children.Add(progress);
            page = new ContentPage { Content = dlg, BackgroundColor = Color.Black.MultiplyAlpha(0.4) };
        }

        public static void setHeightProgress(int _height)
        {
            progress.HeightRequest = _height;
        }

        public static ProgressIndicator getProgress()
        {
            return progress;
        }

        public static View getDlg()
        {
            return dlg;
        }

        public static async void ShowDialog()
        {
            await Application.Current.MainPage.Navigation.PushModalAsync(page, false);
        }

        /// <summary>
        /// Closing a dialog that is no longer shown does nothing.
        /// </summary>
        public static async void Close()
        {
            if (page != null && Application.Current.MainPage.Navigation.ModalStack.Contains(page))
                await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        public static void setProgress(int _percent)
        {
            progress.Progress = _percent / 100.0;
        }
    }
}
