/*
 * Builds overlays inside a Xamarin.Forms Grid and exposes the user's choice as a Task. ShowDlg
 * wraps a view supplied by the caller with a title and Ok and Cancel buttons, and completes with 1
 * or 0. The password and input variants add a length-limited Entry and complete with a dataPass.
 * Each call stores its Frame and Ok button in static fields shared by all instances. The buttons
 * only complete the task, so the caller must call DisposeDLG with the same grid to remove the
 * overlay.
 */
using System;
using Xamarin.Forms;

namespace SELLEZO
{
    public class Dialog
    {

  
        /// <summary>
        /// Channel name tables; INDEX_CHANNEL_MENTOR pairs by position with CHANNELS and gives -1
        /// for "NONE".
        /// </summary>
        private static string[] CHANNELS = new string[] { "NONE", "Vs1", "Vs2", "Vs3", "Vs4", "Cs1", "Cs2", "Cs3" };
        private static string[] CHANNELS_VOLT = new string[] { "NONE", "Vs1", "Vs2", "Vs3", "Vs4" };
        private static string[] CHANNELS_CURR = new string[] { "NONE", "Cs1", "Cs2", "Cs3" };


        private static int[] INDEX_CHANNEL_MENTOR = new int[] { -1, 0, 1, 2, 3, 6, 7, 8 };


        // Se usa para saber cuando destruir el dialogo, es sencillo y se ha hecho como en el original
        private static Frame frame;
        /// <summary>
        /// Holds the Ok button of the most recent dialog; each Show call replaces it.
        /// </summary>
        private static Button btnOk;

        /// <summary>
        /// As an ItemSelected handler, enables the most recent Ok button only while an item is
        /// selected.
        /// </summary>
        static private void ListInputs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            btnOk.IsEnabled = !(e.SelectedItem == null);
        }

        /// <summary>
        /// Removes the frame only when it is a child of the given grid; with no frame, or another
        /// grid, it does nothing. Only the latest frame is stored, so an earlier overlay still on
        /// screen can no longer be removed here.
        /// </summary>
        public static void DisposeDLG(Grid parent_)
        {
            // problema... como el objeto es estático no puedo diferenciar a que grid está pidiendo, asi que pondré en el dlg si es visible o no, y destruyo el frame frame
            if (frame != null && parent_.Children.Contains(frame))
            {
                frame.IsVisible = false;
                parent_.Children.Remove(frame);
                frame = null;
            }
        }

        /// <summary>
        /// Returns at once, and the task completes when a button is pressed. TrySetResult lets only
        /// the first press count, so later presses are ignored.
        /// </summary>
        public System.Threading.Tasks.Task<int> ShowDlg(Grid parent_, View internalControl)
        {
            System.Threading.Tasks.TaskCompletionSource<int> tcs = new System.Threading.Tasks.TaskCompletionSource<int>();

            Label messageLabel = new Label()
            {
                Text = "GOOSE Factory",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = ObleLix.clases.Utils.FontUtils.getRelativeFontSize(18),
                FontAttributes = FontAttributes.Bold,
            };

            Label messageLabel2 = new Label()
            {
                FontSize = ObleLix.clases.Utils.FontUtils.getRelativeFontSize(18),
                Text = "",
                FontAttributes = FontAttributes.Bold,
            };


            btnOk = new Button()
            {
                Text = "Ok",
                FontSize = ObleLix.clases.Utils.FontUtils.getRelativeFontSize(18),
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8),
            };
            btnOk.Clicked += (s, e) =>
            {
                int value = (int)1;
                tcs.TrySetResult(value);
            };

            Button btnCancel = new Button
            {
                FontSize = ObleLix.clases.Utils.FontUtils.getRelativeFontSize(18),
                Text = "Cancel",
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8),
            };

            btnCancel.Clicked += (s, e) =>
            {
                tcs.TrySetResult(0);
            };


            var layout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            layout.HorizontalOptions = LayoutOptions.End;

            layout.Children.Add(btnOk);
            layout.Children.Add(btnCancel);




            // A partir de este momento es delicado meter arreglos... me temo que se necesita un rediseño de la función, dejo esta estructura 
            // temporalmente para ver como acaba...quizás hay algún bug.
            var header = new StackLayout()
            {

                BackgroundColor = Color.WhiteSmoke,
                Padding = new Thickness(5, 5, 5, 5),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    messageLabel,
                    messageLabel2,
                    internalControl,
                    layout
                },
            };

            var control = header;

            frame = new Frame
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.6f),
                Padding = new Thickness(30, 30, 30, 30),
                Content = control
            };

            // LastIndex gives exclusive right and bottom bounds, so the overlay covers every
            // column and row. A 3×2 grid yields columns 0-2 and rows 0-1; a grid with no
            // definitions yields cell 0,0.
            parent_.Children.Add(frame, 0, LastIndex(parent_.ColumnDefinitions), 0, LastIndex(parent_.RowDefinitions));

            return tcs.Task;
        }


        /// <summary>
        /// Same dialog as the password one, with the caller's texts; the result's ok is 1 for Ok
        /// and 0 for Cancel.
        /// </summary>
        public System.Threading.Tasks.Task<dataPass> ShowInputQuestionDlg(Grid parent_, string sheader, string smainstring, string svalue, int _lengthString)
        {
            return ShowPasswordDlg(parent_, sheader, smainstring, svalue, _lengthString);
        }


        /// <summary>
        /// Uses the default texts and a 100-character limit.
        /// </summary>
        public System.Threading.Tasks.Task<dataPass> ShowPasswordDlg(Grid parent_)
        {
            return ShowPasswordDlg(parent_, "Password required:", "Set password for Device Wifi: ", "", 100);
        }


        public System.Threading.Tasks.Task<dataPass> ShowPasswordDlg(Grid parent_, string s1, string s2, string svalue, int _lengthString)
        {
            System.Threading.Tasks.TaskCompletionSource<dataPass> tcs = new System.Threading.Tasks.TaskCompletionSource<dataPass>();

            Label messageLabel = new Label()
            {
                TextColor = Color.Maroon,
                Text = s1,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = ObleLix.clases.Utils.FontUtils.getRelativeFontSize(20),
                FontAttributes = FontAttributes.Bold,
            };

            Label messageLabel2 = new Label()
            {
                FontSize = ObleLix.clases.Utils.FontUtils.getRelativeFontSize(18),
                Text = s2,
                FontAttributes = FontAttributes.Bold,
            };

            Entry inputbox = new Entry
            {
                Text = svalue
            };

            // Rejects any edit that would go past _lengthString by restoring the previous text.
            // With a limit of 8, a ninth character is undone; clearing the box is always allowed.
            inputbox.TextChanged += (s, e) =>
            {
                if (String.IsNullOrEmpty(e.NewTextValue)) return;

                if (e.NewTextValue.Length > _lengthString)
                {
                    ((Entry)s).Text = e.OldTextValue;
                };
            };

            btnOk = new Button()
            {
                Text = "Ok",
                FontSize = ObleLix.clases.Utils.FontUtils.getRelativeFontSize(18),
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8),
            };
            // Ok returns the Entry text as it stands, which may be empty.
            btnOk.Clicked += (s, e) =>
            {
                string value = inputbox.Text;
                tcs.TrySetResult(new dataPass(value, (int)1));
            };

            Button btnCancel = new Button
            {
                FontSize = ObleLix.clases.Utils.FontUtils.getRelativeFontSize(18),
                Text = "Cancel",
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(100),
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8),
            };

            btnCancel.Clicked += (s, e) =>
            {
                // Cancel returns an empty string with ok 0, so callers tell a cancel from an empty
                // Ok by the ok field.
                tcs.TrySetResult(new dataPass(string.Empty, 0));
            };


            var layout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            layout.HorizontalOptions = LayoutOptions.End;
            layout.VerticalOptions = LayoutOptions.End;

            layout.Children.Add(btnOk);
            layout.Children.Add(btnCancel);




            // A partir de este momento es delicado meter arreglos... me temo que se necesita un rediseño de la función, dejo esta estructura 
            // temporalmente para ver como acaba...quizás hay algún bug.
            var header = new StackLayout()
            {

                BackgroundColor = Color.WhiteSmoke,
                Padding = new Thickness(25, 5, 25, 5),

                HeightRequest = ObleLix.clases.Utils.SizeUtils.RequestHeight(180),
                WidthRequest = ObleLix.clases.Utils.SizeUtils.RequestWidth(500),


                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    messageLabel,
                    messageLabel2,
                    inputbox,

                    layout
                },
            };

            var control = header;

            frame = new Frame
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.6f),
                Padding = new Thickness(30, 30, 30, 30),
                Content = control
            };


            parent_.Children.Add(frame, 0, LastIndex(parent_.ColumnDefinitions), 0, LastIndex(parent_.RowDefinitions));


            return tcs.Task;
        }

        /// <summary>
        /// Returns the count of definitions, or 1 when there are none, for use as an exclusive end
        /// index.
        /// </summary>
        protected int LastIndex(DefinitionCollection<ColumnDefinition> collection)
        {
            int res = 1;
            if (collection.Count > 0)
            {
                res = collection.Count;
            }
            return res;
        }

        protected int LastIndex(DefinitionCollection<RowDefinition> collection)
        {
            int res = 1;
            if (collection.Count > 0)
            {
                res = collection.Count;
            }
            return res;
        }

    }

    /// <summary>
    /// Result of the input dialogs: pass holds the text, and ok is 1 for Ok and 0 for Cancel.
    /// </summary>
    public class dataPass
    {
        internal int ok = 0;
        internal string pass = "";
        internal dataPass(string s, int _ok)
        {
            pass = s;
            ok = _ok;
        }

    }
}
