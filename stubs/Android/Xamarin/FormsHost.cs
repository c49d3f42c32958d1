// Stand-in for Xamarin.Forms.Platform.Android's Platform: hosts the loaded Forms application on
// the headless screen. It enables the pages it shows, sends Appearing/Disappearing as pages come
// and go, lays them out on the screen's size, shows alerts, action sheets and prompts until the
// host answers them, and handles the Back key as FormsAppCompatActivity does.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIns
{
    public static class FormsHost
    {
        static Application app;
        static readonly object subscriber = new object();
        static List<Page> shown = new List<Page>();
        static readonly HashSet<NavigationPage> watched = new HashSet<NavigationPage>();
        static bool refreshQueued;

        public static Application Application => app;

        /// <summary>Popup pages (Rg.Plugins.Popup) over the pages, in push order.</summary>
        public static readonly List<Page> Popups = new List<Page>();

        public static void Init()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => {
                var alert = new HostAlert { Title = a.Title, Message = a.Message };
                if (a.Accept != null) alert.Buttons.Add(a.Accept);
                if (a.Cancel != null) alert.Buttons.Add(a.Cancel);
                alert.Answer = b => a.SetResult(a.Accept != null && b == a.Accept);
                HostScreen.ShowAlert(alert);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (p, a) => {
                var alert = new HostAlert { Kind = "actions", Title = a.Title };
                if (a.Destruction != null) alert.Buttons.Add(a.Destruction);
                if (a.Buttons != null) alert.Buttons.AddRange(a.Buttons.Where(b => b != null));
                if (a.Cancel != null) alert.Buttons.Add(a.Cancel);
                alert.Answer = b => a.SetResult(b);
                HostScreen.ShowAlert(alert);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (p, a) => {
                var alert = new HostAlert { Kind = "prompt", Title = a.Title, Message = a.Message, IsPrompt = true };
                alert.Buttons.Add(a.Accept ?? "OK");
                alert.Buttons.Add(a.Cancel ?? "Cancel");
                string typed = a.InitialValue ?? "";
                // With no text field here, the accept button always returns InitialValue
                // unchanged, and any answer other than the two buttons stands for typed text;
                // Android's prompt returns whatever its field holds.
                alert.Answer = b => {
                    if (b == (a.Cancel ?? "Cancel")) a.SetResult(null);
                    else if (b == (a.Accept ?? "OK")) a.SetResult(typed);
                    else a.SetResult(b);
                };
                HostScreen.ShowAlert(alert);
            });
        }

        public static void Reset()
        {
            app = null;
            shown = new List<Page>();
            watched.Clear();
            lock (Popups) Popups.Clear();
        }

        public static void Load(Application application)
        {
            app = application;
            app.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage") QueueRefresh(); };
            app.ModalPushed += (s, e) => QueueRefresh();
            app.ModalPopped += (s, e) => QueueRefresh();
            app.DescendantAdded += (s, e) => { if (e.Element is Page) QueueRefresh(); };
            Refresh();
            app.SendStart();
        }

        public static void QueueRefresh()
        {
            if (refreshQueued) return;
            refreshQueued = true;
            UiLoop.Post(Refresh);
        }

        /// <summary>The pages on screen from the root to the page in front (a modal one if any).</summary>
        public static List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            if (app?.MainPage == null) return chain;
            var modal = app.MainPage.Navigation.ModalStack;
            Page page = modal.Count > 0 ? modal[modal.Count - 1] : app.MainPage;
            while (page != null) {
                chain.Add(page);
                if (page is IPageContainer<Page> container) page = container.CurrentPage;
                else if (page is FlyoutPage flyout) page = flyout.Detail;
                else page = null;
            }
            return chain;
        }

        /// <summary>The root page on screen (a modal one if any) and the popups over it.</summary>
        public static List<Page> ScreenRoots()
        {
            var roots = new List<Page>();
            var chain = VisibleChain();
            if (chain.Count > 0) roots.Add(chain[0]);
            lock (Popups) roots.AddRange(Popups);
            return roots;
        }

        public static void Refresh()
        {
            refreshQueued = false;
            if (app == null) return;
            foreach (var p in AllPages()) Enable(p);
            var chain = VisibleChain();
            lock (Popups) chain.AddRange(Popups);
            foreach (var p in shown.AsEnumerable().Reverse())
                if (!chain.Contains(p)) Safe(() => p.SendDisappearing());
            var before = shown;
            shown = chain;
            foreach (var p in chain)
                if (!before.Contains(p)) {
                    Enable(p);
                    Safe(() => p.SendAppearing());
                    // Pages get the screen's size in pixels, and only when they first appear,
                    // whereas Forms on Android lays out in device-independent units and lays out
                    // again whenever the size changes.
                    Safe(() => p.Layout(new Rectangle(0, 0, HostSettings.ScreenWidth, HostSettings.ScreenHeight)));
                }
        }

        static IEnumerable<Page> AllPages()
        {
            if (app?.MainPage == null) yield break;
            var stack = new Stack<Page>();
            stack.Push(app.MainPage);
            foreach (var m in app.MainPage.Navigation.ModalStack) stack.Push(m);
            lock (Popups) foreach (var p in Popups) stack.Push(p);
            var seen = new HashSet<Page>();
            while (stack.Count > 0) {
                var p = stack.Pop();
                if (p == null || !seen.Add(p)) continue;
                yield return p;
                if (p is NavigationPage nav) {
                    Watch(nav);
                    foreach (var c in nav.Navigation.NavigationStack) stack.Push(c);
                }
                if (p is FlyoutPage f) { stack.Push(f.Flyout); stack.Push(f.Detail); }
                if (p is MultiPage<Page> mp) foreach (var c in mp.Children) stack.Push(c);
            }
        }

        static void Watch(NavigationPage nav)
        {
            if (!watched.Add(nav)) return;
            nav.Pushed += (s, e) => QueueRefresh();
            nav.Popped += (s, e) => QueueRefresh();
            nav.PoppedToRoot += (s, e) => QueueRefresh();
        }

        static void Enable(Page p)
        {
            if (!p.IsPlatformEnabled) Safe(() => p.IsPlatformEnabled = true);
        }

        static void Safe(Action a)
        {
            // Exceptions are only written to stderr here, whereas on a device one thrown from an
            // Appearing handler or from layout reaches the UI thread and stops the app.
            try { a(); } catch (Exception ex) { Console.Error.WriteLine("forms host: " + ex); }
        }

        /// <summary>The Back key as Android's Forms activity handles it: the front popup or modal page,
        /// else the main page; returns false when nothing handled it (the activity then finishes).</summary>
        public static bool SendBack()
        {
            if (app == null) return false;
            Page popup = null;
            lock (Popups) if (Popups.Count > 0) popup = Popups[Popups.Count - 1];
            if (popup != null) {
                if (!popup.SendBackButtonPressed()) Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                return true;
            }
            var modal = app.MainPage?.Navigation.ModalStack;
            if (modal != null && modal.Count > 0) {
                var top = modal[modal.Count - 1];
                if (!top.SendBackButtonPressed()) app.MainPage.Navigation.PopModalAsync();
                return true;
            }
            return app.MainPage != null && app.MainPage.SendBackButtonPressed();
        }
    }
}
