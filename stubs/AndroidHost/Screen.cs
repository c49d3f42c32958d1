// Stand-in for an Android device's screen and touch panel: reads what is on screen as numbered
// text lines and touches the numbered items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using StandIns;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace AndroidHost
{
    /// <summary>One numbered thing on the screen.</summary>
    public class ScreenItem
    {
        public int Number;
        public string Kind;
        public string Text;
        public bool Disabled;
        public object Target;
        /// <summary>For list rows: the list and the row's group/index.</summary>
        public object List;
        public int Group = -1, Index;

        public override string ToString()
            => Number + " " + Kind + ": " + Text + (Disabled ? " (disabled)" : "");
    }

    public static class Screen
    {
        /// <summary>The numbered items now on screen, in the order they are shown.</summary>
        public static List<ScreenItem> Items(out List<string> lines)
        {
            var items = new List<ScreenItem>();
            lines = new List<string>();
            var activity = ActivityManager.Top;
            if (HostScreen.HasExited) {
                lines.Add("exited: " + HostScreen.ExitReason);
                return items;
            }
            if (activity == null) {
                lines.Add("(no activity)");
                return items;
            }
            if (activity is Xamarin.Forms.Platform.Android.FormsAppCompatActivity && FormsHost.Application != null) {
                var chain = FormsHost.VisibleChain();
                if (chain.Count > 0 && chain.All(p => p.Opacity > 0)) {
                    var leaf = chain[chain.Count - 1];
                    lines.Add("page: " + (leaf.Title ?? "") + "  (" + leaf.GetType().Name + ")");
                    foreach (var p in chain)
                        foreach (var t in p.ToolbarItems) {
                            var text = !string.IsNullOrEmpty(t.Text) ? t.Text : ImageName(t.IconImageSource);
                            Add(items, lines, "toolbar", text, t, !t.IsEnabled);
                        }
                    WalkElement(leaf, items, lines);
                }
                List<Page> popups;
                lock (FormsHost.Popups) popups = FormsHost.Popups.ToList();
                foreach (var popup in popups) {
                    lines.Add("popup: " + (popup.Title ?? popup.GetType().Name));
                    WalkElement(popup, items, lines);
                }
            } else {
                lines.Add("activity: " + activity.GetType().Name);
                if (activity.ContentView != null) WalkAndroid(activity.ContentView, items, lines);
            }
            List<object> dialogs;
            lock (HostScreen.Dialogs) dialogs = HostScreen.Dialogs.ToList();
            foreach (Android.App.Dialog d in dialogs) {
                lines.Add("dialog: " + (string.IsNullOrEmpty(d.Title) ? d.GetType().Name : d.Title));
                if (d.ContentView != null) WalkAndroid(d.ContentView, items, lines);
            }
            foreach (var a in HostScreen.Alerts)
                lines.Add(a.Kind + ": " + OneLine(a.Title) + (string.IsNullOrEmpty(a.Message) ? "" : " / " + OneLine(a.Message))
                    + "  " + string.Join(" ", a.Buttons.Select(b => "[" + b + "]")));
            if (HostScreen.Loading != null) lines.Add("loading: " + HostScreen.Loading);
            foreach (var t in HostScreen.Toasts) lines.Add("toast: " + t);
            foreach (var c in HostScreen.Crashes.ToList()) lines.Add("crash: " + c);
            return items;
        }

        public static string Dump()
        {
            Items(out var lines);
            return string.Join("\n", lines);
        }

        static void Add(List<ScreenItem> items, List<string> lines, string kind, string text, object target, bool disabled = false, object list = null, int group = -1, int index = 0)
        {
            var item = new ScreenItem { Number = items.Count + 1, Kind = kind, Text = OneLine(text), Disabled = disabled, Target = target, List = list, Group = group, Index = index };
            items.Add(item);
            lines.Add(item.ToString());
        }

        static string OneLine(string s) => s == null ? "" : Regex.Replace(s, @"\s+", " ").Trim();

        static string ImageName(ImageSource s)
        {
            if (s is FileImageSource f) return f.File;
            if (s is UriImageSource u) return u.Uri?.ToString();
            return s == null ? "" : s.GetType().Name;
        }

        static bool HasTap(Element e)
        {
            for (var p = e; p != null; p = p.Parent)
                if (p is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return true;
            return false;
        }

        static void WalkElement(Element e, List<ScreenItem> items, List<string> lines)
        {
            if (e is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0)) return;
            switch (e) {
                case Label l:
                    var text = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                    if (!string.IsNullOrWhiteSpace(text)) Add(items, lines, "label", text, l);
                    return;
                case Button b:
                    Add(items, lines, "button", string.IsNullOrEmpty(b.Text) ? ImageName(b.ImageSource) : b.Text, b, !b.IsEnabled);
                    return;
                case ImageButton ib:
                    Add(items, lines, "button", ImageName(ib.Source), ib, !ib.IsEnabled);
                    return;
                case Refractored.FabControl.FloatingActionButtonView fab:
                    Add(items, lines, "button", fab.ImageName, fab, !fab.IsEnabled);
                    return;
                case Entry en:
                    Add(items, lines, "entry", (en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text ?? "") + (string.IsNullOrEmpty(en.Placeholder) ? "" : "  [" + en.Placeholder + "]"), en, !en.IsEnabled);
                    return;
                case Editor ed:
                    Add(items, lines, "editor", ed.Text ?? "", ed, !ed.IsEnabled);
                    return;
                case SearchBar sb:
                    Add(items, lines, "search", sb.Text ?? "", sb, !sb.IsEnabled);
                    return;
                case Switch sw:
                    Add(items, lines, "switch", sw.IsToggled ? "on" : "off", sw, !sw.IsEnabled);
                    return;
                case CheckBox cb:
                    Add(items, lines, "checkbox", cb.IsChecked ? "[x]" : "[ ]", cb, !cb.IsEnabled);
                    return;
                case Picker pk:
                    Add(items, lines, "picker", (pk.SelectedIndex >= 0 && pk.SelectedIndex < pk.Items.Count ? pk.Items[pk.SelectedIndex] : "") + (pk.Title != null ? "  [" + pk.Title + "]" : ""), pk, !pk.IsEnabled);
                    return;
                case Slider sl:
                    Add(items, lines, "slider", sl.Value.ToString(), sl, !sl.IsEnabled);
                    return;
                case ProgressBar pb:
                    lines.Add("progress: " + (int)(pb.Progress * 100) + "%");
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning) lines.Add("busy");
                    return;
                case WebView wv:
                    Add(items, lines, "web", WebText(wv), wv);
                    return;
                case OxyPlot.Xamarin.Forms.PlotView plot:
                    var m = plot.Model;
                    Add(items, lines, "plot", m == null ? "(empty)" : (m.Title ?? "") + " (" + m.Series.Count + " series, "
                        + m.Series.OfType<OxyPlot.Series.DataPointSeries>().Sum(s => s.Points.Count) + " points)"
                        + string.Concat(m.Series.OfType<OxyPlot.Series.DataPointSeries>().Select(s => " [" + s.Title + ": " + s.Points.Count
                            + (s.Points.Count > 0 ? ", min " + s.Points.Min(p => p.Y).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
                                + ", max " + s.Points.Max(p => p.Y).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "") + "]")), plot);
                    return;
                case Image img:
                    if (HasTap(img)) Add(items, lines, "image", ImageName(img.Source), img);
                    return;
                case ListView lv:
                    WalkList(lv, items, lines);
                    return;
                case TableView tv:
                    foreach (var section in tv.Root)
                        foreach (var cell in section) Add(items, lines, "row", CellText(cell), cell, !cell.IsEnabled);
                    return;
            }
            IEnumerable<Element> children = ((IElementController)e).LogicalChildren;
            if (e is Grid)
                children = children.OfType<View>().Select((v, i) => (v, i)).OrderBy(x => Grid.GetRow(x.v)).ThenBy(x => Grid.GetColumn(x.v)).ThenBy(x => x.i).Select(x => (Element)x.v);
            foreach (var c in children.ToList()) WalkElement(c, items, lines);
        }

        static void WalkList(ListView lv, List<ScreenItem> items, List<string> lines)
        {
            if (lv.Header is View hv) WalkElement(hv, items, lines);
            else if (lv.Header is string hs) lines.Add("list: " + hs);
            var templated = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (lv.IsGroupingEnabled) {
                for (int g = 0; g < templated.Count; g++) {
                    var header = templated[g];
                    lines.Add("group: " + CellText(header));
                    var group = templated.GetGroup(g);
                    for (int i = 0; i < group.Count; i++) Add(items, lines, "row", CellText(group[i]), group[i], !group[i].IsEnabled, lv, g, i);
                }
            } else {
                // All rows are listed whatever the scroll position, unlike a device screen, which
                // shows only the rows that fit.
                for (int i = 0; i < templated.Count; i++) {
                    var cell = templated[i];
                    Add(items, lines, "row", CellText(cell) + (ReferenceEquals(cell.BindingContext, lv.SelectedItem) && lv.SelectedItem != null ? "  (selected)" : ""), cell, !cell.IsEnabled, lv, -1, i);
                }
            }
        }

        static string CellText(Cell cell)
        {
            switch (cell) {
                case TextCell tc: return string.IsNullOrEmpty(tc.Detail) ? tc.Text : tc.Text + " | " + tc.Detail;
                case SwitchCell sc: return sc.Text + " | " + (sc.On ? "on" : "off");
                case EntryCell ec: return ec.Label + " | " + ec.Text;
                case ViewCell vc:
                    var texts = new List<string>();
                    Collect(vc.View, texts);
                    return string.Join(" | ", texts);
            }
            return cell?.ToString();
        }

        static void Collect(Element e, List<string> texts)
        {
            if (e == null || (e is VisualElement ve && !ve.IsVisible)) return;
            if (e is Label l && !string.IsNullOrWhiteSpace(l.Text)) texts.Add(OneLine(l.Text));
            else if (e is Button b && !string.IsNullOrWhiteSpace(b.Text)) texts.Add(OneLine(b.Text));
            else if (e is Entry en) texts.Add(OneLine(en.Text));
            else if (e is Switch sw) texts.Add(sw.IsToggled ? "on" : "off");
            else if (e is CheckBox cb) texts.Add(cb.IsChecked ? "[x]" : "[ ]");
            foreach (var c in ((IElementController)e).LogicalChildren) Collect(c, texts);
        }

        /// <summary>The text a web view shows: its HTML without tags.</summary>
        public static string WebText(WebView wv)
        {
            string html = null;
            if (wv.Source is HtmlWebViewSource h) html = h.Html;
            else if (wv.Source is UrlWebViewSource u) {
                var path = u.Url != null && u.Url.StartsWith("file://") ? u.Url.Substring(7) : u.Url;
                html = path != null && System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : u.Url;
            }
            if (html == null) return "";
            html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<(br|/p|/div|/tr|/h\d|/li)[^>]*>", " \n ", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</t[dh]>", " ", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<[^>]+>", "");
            return System.Net.WebUtility.HtmlDecode(html);
        }

        static void WalkAndroid(AView v, List<ScreenItem> items, List<string> lines)
        {
            if (v.Visibility != Android.Views.ViewStates.Visible) return;
            switch (v) {
                case Android.Widget.CheckBox cb:
                    Add(items, lines, "checkbox", cb.Checked ? "[x]" : "[ ]", cb, !cb.Enabled);
                    return;
                case Android.Widget.Button b:
                    Add(items, lines, "button", b.Text, b, !b.Enabled);
                    return;
                case Android.Widget.TextView tv:
                    if (!string.IsNullOrWhiteSpace(tv.Text)) Add(items, lines, "label", tv.Text, tv);
                    return;
                case Android.Widget.ListView lv:
                    var adapter = lv.Adapter;
                    if (adapter == null) return;
                    // Every row the adapter holds is built and listed, not only the rows a device
                    // screen would show.
                    for (int i = 0; i < adapter.Count; i++) {
                        var row = adapter.GetView(i, null, lv);
                        var texts = new List<string>();
                        CollectAndroid(row, texts);
                        Add(items, lines, "row", string.Join(" | ", texts), row, false, lv, -1, i);
                    }
                    return;
            }
            if (v is Android.Views.ViewGroup g)
                foreach (var c in g.Children.ToList()) WalkAndroid(c, items, lines);
        }

        static void CollectAndroid(AView v, List<string> texts)
        {
            if (v == null || v.Visibility != Android.Views.ViewStates.Visible) return;
            if (v is Android.Widget.CheckBox cb) texts.Add(cb.Checked ? "[x]" : "[ ]");
            else if (v is Android.Widget.TextView tv && !string.IsNullOrWhiteSpace(tv.Text)) texts.Add(OneLine(tv.Text));
            if (v is Android.Views.ViewGroup g) foreach (var c in g.Children) CollectAndroid(c, texts);
        }
    }
}
