using Acr.UserDialogs;

namespace ObleLix.Forms.MessageShow
{
    /// <summary>
    /// The "please wait" message shown over the screen while a long job runs: true shows it (with
    /// its text), false takes it away. It never waits for the user.
    /// </summary>
    public static class MsgBox
    {
        public static void MessageShow(string _text, bool _show)
        {
            if (_show)
                UserDialogs.Instance.ShowLoading(_text);
            else
                UserDialogs.Instance.HideLoading();
        }

        public static void MessageShow(bool _show)
        {
            MessageShow(string.Empty, _show);
        }
    }
}
