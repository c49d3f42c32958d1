using System.Threading.Tasks;
using Acr.UserDialogs;

namespace ObleLix.Forms.Dialogs
{
    /// <summary>
    /// Short notices through Acr.UserDialogs (set up by MainActivity): a loading indicator while a
    /// screen is built, and toasts.
    /// </summary>
    public static class ToastDlg
    {
        /// <summary>
        /// Yields once after showing the indicator, so it is on screen before the caller goes on
        /// with synchronous work.
        /// </summary>
        public static async Task ShowLoading()
        {
            UserDialogs.Instance.ShowLoading();
            await Task.Yield();
        }

        public static void Hide()
        {
            UserDialogs.Instance.HideLoading();
        }

        public static Task Show(string _text)
        {
            UserDialogs.Instance.Toast(_text);
            return Task.CompletedTask;
        }

        /// <summary>
        /// An error notice is a toast like any other; the flag only tells the caller's intent.
        /// </summary>
        public static Task Show(string _text, bool _isError)
        {
            return Show(_text);
        }
    }
}
