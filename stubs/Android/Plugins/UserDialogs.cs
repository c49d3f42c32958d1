// Stand-in for Acr.UserDialogs: the loading indicator, toasts and prompts shown on the host's
// screen; a prompt waits for the host's answer.
using System;
using System.Threading;
using System.Threading.Tasks;
using StandIns;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        Name,
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; } = "Ok";
        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new HostUserDialogs();

        public static void Init(Android.App.Activity activity) { }
    }

    class HostUserDialogs : IUserDialogs
    {
        const string CancelText = "Cancel";

        class Nothing : IDisposable { public void Dispose() { } }

        public void ShowLoading(string title = null) => HostScreen.Loading = title ?? "Loading";

        public void HideLoading() => HostScreen.Loading = null;

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            HostScreen.Toast(title, (dismissTimer ?? TimeSpan.FromSeconds(2.5)).TotalSeconds);
            // Disposing this object does nothing, so the toast stays for its full time, whereas in
            // Acr.UserDialogs disposing the returned object dismisses the toast.
            return new Nothing();
        }

        /// <summary>Answered with the Ok button (empty text), Cancel (or Back), or the typed text.</summary>
        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            // The cancellation token and InputType are ignored here, whereas Acr.UserDialogs
            // closes the prompt when the token is cancelled.
            var tcs = new TaskCompletionSource<PromptResult>();
            var ok = config.OkText ?? "Ok";
            var alert = new HostAlert { Kind = "prompt", Title = config.Title, IsPrompt = true };
            alert.Buttons.Add(ok);
            alert.Buttons.Add(CancelText);
            alert.Answer = b => tcs.TrySetResult(b == null || b == CancelText ? new PromptResult(false, "") : new PromptResult(true, b == ok ? "" : b));
            HostScreen.ShowAlert(alert);
            return tcs.Task;
        }
    }
}
