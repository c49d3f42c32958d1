// Stand-in for Rg.Plugins.Popup: popup pages shown over the current page on the host's screen.
using System.Linq;
using System.Threading.Tasks;
using StandIns;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Does nothing in this stub, whereas Rg.Plugins.Popup's Init sets up its Android platform
        /// side.
        /// </summary>
        public static void Init(Android.Content.Context context, Android.OS.Bundle bundle) { }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage { }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        Task PushAsync(Rg.Plugins.Popup.Pages.PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// animate is ignored here, whereas the plugin plays the page's show animation when it is
        /// true.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (Application.Current != null) page.Parent = Application.Current;
            lock (FormsHost.Popups) FormsHost.Popups.Add(page);
            FormsHost.Refresh();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            Page top;
            lock (FormsHost.Popups) {
                top = FormsHost.Popups.LastOrDefault();
                if (top != null) FormsHost.Popups.Remove(top);
            }
            if (top != null) {
                FormsHost.Refresh();
                top.Parent = null;
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // Named by the app's usings only (a namespace exists for another assembly only through a type in it).
    public static class NavigationExtensions { }
}
