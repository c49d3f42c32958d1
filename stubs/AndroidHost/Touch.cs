// Stand-in for an Android device's touch panel and keys: touches the numbered items of the screen.
using System;
using System.Linq;
using System.Reflection;
using StandIns;
using Xamarin.Forms;

namespace AndroidHost
{
    public static class Touch
    {
        static ScreenItem Find(string which, out string error)
        {
            error = null;
            var items = Screen.Items(out _);
            ScreenItem item;
            if (int.TryParse(which, out var n)) item = items.FirstOrDefault(i => i.Number == n);
            else item = items.FirstOrDefault(i => i.Kind != "label" && string.Equals(i.Text, which, StringComparison.OrdinalIgnoreCase))
                     ?? items.FirstOrDefault(i => string.Equals(i.Text, which, StringComparison.OrdinalIgnoreCase))
                     ?? items.FirstOrDefault(i => i.Kind != "label" && i.Text.IndexOf(which, StringComparison.OrdinalIgnoreCase) >= 0)
                     ?? items.FirstOrDefault(i => i.Text.IndexOf(which, StringComparison.OrdinalIgnoreCase) >= 0);
            if (item == null) error = "nothing on screen is " + which;
            return item;
        }

        /// <summary>A modal alert or the loading indicator takes every touch.</summary>
        static string Blocked()
        {
            var alert = HostScreen.Alerts.LastOrDefault();
            if (alert != null) return "an " + alert.Kind + " is open (answer it): " + alert.Title;
            if (HostScreen.Loading != null) return "busy: " + HostScreen.Loading;
            return null;
        }

        static bool InDialog(ScreenItem item)
        {
            var v = item.List as Android.Views.View ?? item.Target as Android.Views.View;
            if (v == null) return false;
            lock (HostScreen.Dialogs) {
                foreach (Android.App.Dialog d in HostScreen.Dialogs)
                    for (var p = v; p != null; p = p.Parent) if (p == d.ContentView) return true;
            }
            return false;
        }

        static bool DialogOpen() { lock (HostScreen.Dialogs) return HostScreen.Dialogs.Count > 0; }

        public static string Tap(string which)
        {
            var blocked = Blocked();
            if (blocked != null) return blocked;
            var item = Find(which, out var error);
            if (item == null) return error;
            if (DialogOpen() && !InDialog(item)) return "a dialog is open";
            if (item.Disabled) return item.Kind + " " + item.Number + " is disabled";
            switch (item.Target) {
                case ToolbarItem t:
                    ((IMenuItemController)t).Activate();
                    break;
                case Button b:
                    var bc = (IButtonController)b;
                    bc.SendPressed();
                    bc.SendReleased();
                    bc.SendClicked();
                    break;
                case ImageButton ib:
                    var ic = (IButtonController)ib;
                    ic.SendPressed();
                    ic.SendReleased();
                    ic.SendClicked();
                    break;
                case Refractored.FabControl.FloatingActionButtonView fab:
                    fab.SendClicked();
                    break;
                case Switch sw:
                    sw.IsToggled = !sw.IsToggled;
                    break;
                case CheckBox cb:
                    cb.IsChecked = !cb.IsChecked;
                    break;
                case Entry _:
                case Editor _:
                case SearchBar _:
                    Focus((VisualElement)item.Target);
                    break;
                case ViewCell vc when BoxIn(vc.View) is CheckBox box:
                    // As on Android rows: a touch on a row with a check box touches the box.
                    box.IsChecked = !box.IsChecked;
                    break;
                case Cell _:
                    return Pick(item.Number.ToString());
                case Android.Widget.ListView _:
                    return Pick(item.Number.ToString());
                case Android.Views.View av:
                    if (item.List != null) {
                        // A touch on a row with a check box touches the box; otherwise it is the row's click.
                        var box = CheckBoxIn(av);
                        if (box == null) return Pick(item.Number.ToString());
                        box.PerformClick();
                        break;
                    }
                    if (!av.PerformClick()) return "nothing happens on " + item;
                    break;
                case View v:
                    if (!TapGesture(v)) return "nothing happens on " + item;
                    break;
                default:
                    return "nothing happens on " + item;
            }
            return "tapped " + item;
        }

        static CheckBox BoxIn(Element e)
        {
            if (e == null || (e is VisualElement ve && !ve.IsVisible)) return null;
            if (e is CheckBox cb) return cb.IsEnabled ? cb : null;
            foreach (var c in ((IElementController)e).LogicalChildren) { var r = BoxIn(c); if (r != null) return r; }
            return null;
        }

        static Android.Widget.CheckBox CheckBoxIn(Android.Views.View v)
        {
            if (v is Android.Widget.CheckBox cb) return cb;
            if (v is Android.Views.ViewGroup g)
                foreach (var c in g.Children) { var r = CheckBoxIn(c); if (r != null) return r; }
            return null;
        }

        /// <summary>Raises the tap gesture of the view or of the nearest parent that has one.</summary>
        static bool TapGesture(Element e)
        {
            for (var p = e; p != null; p = p.Parent) {
                if (p is View v) {
                    var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps.Count > 0) {
                        foreach (var t in taps) t.SendTapped(v);
                        return true;
                    }
                }
            }
            return false;
        }

        static readonly FieldInfo isFocusedKey = typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
        static VisualElement focused;

        /// <summary>Gives the view the focus as a native renderer does (Focused/Unfocused events).</summary>
        static void Focus(VisualElement v)
        {
            if (focused == v) return;
            if (focused != null) ((IVisualElementController)focused).SetValueFromRenderer((BindablePropertyKey)isFocusedKey.GetValue(null), false);
            focused = v;
            ((IVisualElementController)v).SetValueFromRenderer((BindablePropertyKey)isFocusedKey.GetValue(null), true);
        }

        public static string Type(string arg)
        {
            var blocked = Blocked();
            if (blocked != null && !HostScreen.Alerts.Any(a => a.IsPrompt)) return blocked;
            var space = arg.IndexOf(' ');
            var which = space < 0 ? arg : arg.Substring(0, space);
            var text = space < 0 ? "" : arg.Substring(space + 1);
            var item = Find(which, out var error);
            if (item == null) return error;
            if (item.Disabled) return item.Kind + " " + item.Number + " is disabled";
            switch (item.Target) {
                case Entry en:
                    Focus(en);
                    // The whole text goes in by one assignment, so TextChanged fires once with the
                    // final text rather than once per key as when a user types; Completed is then
                    // always raised, which on a device comes only from the keyboard's action key.
                    en.Text = text;
                    ((IEntryController)en).SendCompleted();
                    break;
                case Editor ed:
                    Focus(ed);
                    ed.Text = text;
                    ((IEditorController)ed).SendCompleted();
                    break;
                case SearchBar sb:
                    sb.Text = text;
                    ((ISearchBarController)sb).OnSearchButtonPressed();
                    break;
                case Picker pk:
                    // The choice is set directly from the item text, with no selection dialog
                    // opening as it does when a picker is used on a device.
                    var i = pk.Items.IndexOf(pk.Items.FirstOrDefault(x => string.Equals(x, text, StringComparison.OrdinalIgnoreCase)));
                    if (i < 0) return "picker " + item.Number + " has no " + text + " (" + string.Join(", ", pk.Items) + ")";
                    pk.SelectedIndex = i;
                    break;
                case Android.Widget.TextView tv:
                    tv.Text = text;
                    break;
                default:
                    return "cannot type into " + item;
            }
            return "typed into " + item;
        }

        public static string Pick(string which)
        {
            var blocked = Blocked();
            if (blocked != null) return blocked;
            var item = Find(which, out var error);
            if (item == null) return error;
            if (item.List == null) return item + " is not a list row";
            if (DialogOpen() && !InDialog(item)) return "a dialog is open";
            if (item.Disabled) return "row " + item.Number + " is disabled";
            switch (item.List) {
                case ListView lv:
                    if (item.Group >= 0) lv.NotifyRowTapped(item.Group, item.Index, (Cell)item.Target);
                    else lv.NotifyRowTapped(item.Index, (Cell)item.Target);
                    break;
                case Android.Widget.ListView alv:
                    alv.PerformItemClick((Android.Views.View)item.Target, item.Index, item.Index);
                    break;
            }
            return "picked " + item;
        }

        public static string Answer(string text)
        {
            var alerts = HostScreen.Alerts;
            if (alerts.Count == 0) return "no alert is open";
            var alert = alerts.AsEnumerable().Reverse().FirstOrDefault(a => a.Buttons.Any(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase)));
            string answer;
            if (alert != null) answer = alert.Buttons.First(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
            else {
                alert = alerts.LastOrDefault(a => a.IsPrompt);
                if (alert == null) return "the alert has no button " + text + " (" + string.Join(", ", alerts.Last().Buttons) + ")";
                answer = text;
            }
            HostScreen.CloseAlert(alert);
            alert.Answer(answer);
            return "answered " + answer;
        }

        /// <summary>The Back key: cancels an open alert or dialog, else goes to the activity.</summary>
        public static string Back()
        {
            var alert = HostScreen.Alerts.LastOrDefault();
            if (alert != null) {
                HostScreen.CloseAlert(alert);
                alert.Answer(null);
                return "cancelled " + alert.Kind;
            }
            Android.App.Dialog dialog = null;
            lock (HostScreen.Dialogs) dialog = HostScreen.Dialogs.LastOrDefault() as Android.App.Dialog;
            if (dialog != null) {
                dialog.Cancel();
                return "cancelled dialog";
            }
            ActivityManager.Back();
            return "back";
        }
    }
}
