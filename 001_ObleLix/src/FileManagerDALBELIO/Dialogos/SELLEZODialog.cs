/*
 * Builds modal Xamarin.Forms pages that work as awaitable dialogs. Each method assembles its
 * controls plus Ok and Cancel buttons, pushes the page modally and returns the Task of a
 * TaskCompletionSource. A button handler completes that task after popping the page. Both handlers
 * share a local closing flag, so only the first tap pops the page and sets a result. The InputBox
 * overloads yield the typed text, or null on Cancel. EditorBox shows text read-only as HTML and
 * yields true or false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FileManagerDALBELIO.Dialogos
{
    /// <summary>
    /// Static dialog helpers; callers await the returned task to get the user's answer.
    /// </summary>
    public class SELLEZODialog
    {
        /// <summary>
        /// Fixed captions for creating a directory; the task completes only after a button is
        /// tapped and the page has been popped.
        /// </summary>
        public static Task<string> InputBox(INavigation navigation)
        {

            // Bridges the button events to the awaiting caller; nothing completes the task until a
            // handler calls SetResult.
            var tcs = new TaskCompletionSource<string>();

            // Captured by both closures. Without it, a double tap would pop twice and call
            // SetResult a second time, which throws InvalidOperationException on an already
            // completed source.
            var closing = false;
            var lblTitle = new Label { Text = "Create DIRECTORY.", HorizontalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold };
            var lblName = new Label { Text = "Enter new directory name:" };
            var txtInput = new Entry { Text = "" };

            var btnOk = new Button
            {
                Text = "Ok",
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            btnOk.Clicked += async (s, e) =>
            {
                
                // Read before the await, so the result is the entry's text at the moment of the
                // tap; only Cancel produces null.
                var result = txtInput.Text;
                if (closing) return;
                closing = true;
                // The pop is awaited before SetResult, so the caller resumes only once the modal
                // page is off the stack.
                await navigation.PopModalAsync();
                tcs.SetResult(result);
            };

            var btnCancel = new Button
            {
                Text = "Cancel",
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            // Cancel completes with null, which callers use to tell it apart from Ok.
            btnCancel.Clicked += async (s, e) =>
            {
                if (closing) return;
                closing = true;
                await navigation.PopModalAsync();
                tcs.SetResult(null);
            };

#pragma warning disable CS0618 // Type or member is obsolete
            var buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { btnOk, btnCancel }
            };

            var stackmain = new StackLayout
            {
                Padding = new Thickness(0, 40, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { lblTitle, lblName, txtInput, buttons }
            };
#pragma warning restore CS0618 // Type or member is obsolete

            // Black with alpha 0.4 as the page background.
            var page = new ContentPage
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.4f),
                Content = stackmain
            };

            // Not awaited: the method returns the pending task at once, while the push may still
            // be in progress.
            navigation.PushModalAsync(page);

            // Focus is requested right after pushing, so callers need not set it themselves.
            txtInput.Focus();

            return tcs.Task;
        }

        /// <summary>
        /// Same flow as the other overload, with the caller supplying the title and prompt text.
        /// </summary>
        public static Task<string> InputBox(INavigation navigation, string _title,string _text)
        {

            var tcs = new TaskCompletionSource<string>();

            var closing = false;
            var lblTitle = new Label { Text = _title, HorizontalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold };
            var lblName = new Label { Text = _text };
            var txtInput = new Entry { Text = "" };

            var btnOk = new Button
            {
                Text = "Ok",
                WidthRequest = 100,
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            btnOk.Clicked += async (s, e) =>
            {

                var result = txtInput.Text;
                if (closing) return;
                closing = true;
                await navigation.PopModalAsync();
                tcs.SetResult(result);
            };

            var btnCancel = new Button
            {
                Text = "Cancel",
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            btnCancel.Clicked += async (s, e) =>
            {
                if (closing) return;
                closing = true;
                await navigation.PopModalAsync();
                tcs.SetResult(null);
            };

#pragma warning disable CS0618 // Type or member is obsolete
            var buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { btnOk, btnCancel }
            };

            var stackmain = new StackLayout
            {
                Padding = new Thickness(0, 40, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { lblTitle, lblName, txtInput, buttons }
            };
#pragma warning restore CS0618 // Type or member is obsolete

            var page = new ContentPage
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.4f),
                Content = stackmain
            };

            navigation.PushModalAsync(page);

            txtInput.Focus();

            return tcs.Task;
        }

        /// <summary>
        /// Shows the given text in a WebView. Ok completes with true and Cancel with false. No
        /// edited text is returned.
        /// </summary>
        public static Task<bool> EditorBox(INavigation navigation, string _textfile)
        {
            var tcs = new TaskCompletionSource<bool>();
            var closing = false;

            var listitemMOD = new List<string>();

            var webViewContar = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Xamarin.Forms.Color.LightYellow
            };
            // Encoding comes first so markup characters show literally; newlines then become <br>
            // so line breaks survive HTML whitespace collapsing. Swapping the steps would escape
            // the inserted tags. Example: "a<b\nc" becomes "a&lt;b<br>c".
            _textfile = System.Net.WebUtility.HtmlEncode(_textfile).Replace("\n", "<br>");
            // The encoded text is passed as a format argument, so braces inside it are not read as
            // format items.
            webViewContar.Source = new HtmlWebViewSource
            {
                Html = string.Format(@"<html><body><h3>File viewer</h3><hr> <p>{0}</p></body></html>", _textfile)
            };

            var btnOk = new Button
            {
                Text = "Ok",
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            // Same single-completion guard as in InputBox; the pop finishes before true is
            // delivered.
            btnOk.Clicked += async (s, e) =>
            {
                if (closing) return;
                closing = true;
                await navigation.PopModalAsync();
                tcs.SetResult(true);
            };

            var btnCancel = new Button
            {
                Text = "Cancel",
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            btnCancel.Clicked += async (s, e) =>
            {
                if (closing) return;
                closing = true;
                await navigation.PopModalAsync();
                tcs.SetResult(false);
            };

            var editor = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = webViewContar
            };

#pragma warning disable CS0618 // Type or member is obsolete
            var stackOpis = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { btnOk, btnCancel }
            };
#pragma warning restore CS0618 // Type or member is obsolete


            // The 4-unit padding on every side is taken from the space before the star rows split
            // what remains.
            var grid = new Xamarin.Forms.Grid
            {
                Padding = new Thickness(4, 4, 4, 4),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The star weights give the viewer 10 of 11 parts of the height and the button row 1.
            // For example, 1100 units of row space split into 1000 and 100.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The arguments are view, column, row: the WebView goes in row 0 and the buttons in
            // row 1.
            grid.Children.Add(webViewContar, 0, 0);
            grid.Children.Add(stackOpis, 0, 1);

            var pagetemporal = new ContentPage
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.4f),
                Content = grid
            };

            // The push is not awaited; the caller gets the pending task immediately.
            navigation.PushModalAsync(pagetemporal);

            webViewContar.InputTransparent = false;

            return tcs.Task;
        }
    }

    /// <summary>
    /// Editor subclass that hooks its own Focused event in its internal constructor, so only this
    /// assembly can create it.
    /// </summary>
    class SELLEZOEditor : Editor
    {
        internal SELLEZOEditor() {
            this.Focused += SELLEZOEditor_Focused;

        }

        /// <summary>
        /// The handler body is empty, so focusing adds nothing beyond the base Editor behaviour.
        /// </summary>
        private void SELLEZOEditor_Focused(object sender, FocusEventArgs e)
        {
        }
    }
}
