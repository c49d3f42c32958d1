/*
 * An overlay places an almost transparent Frame across every row and column of a parent Grid. The
 * frame holds either a caller's view or an internal ten-row menu grid. Each Show returns a
 * Task<int> that a tap on the overlay completes with 0; Close removes the frame and raises
 * FireEventClosed. The Showed flag ties Show and Close together. A second Show while open
 * completes the pending task with 0 instead of opening again, and Close does nothing unless a Show
 * came first.
 */
using System;
using ObleLix.clases.Utils;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace ObleLix
{
    public class SideMenu
    {
        public delegate void EventClosed();
        public event EventClosed FireEventClosed;
        public event EventClosed FireEventOpen;
        protected Frame frame;
        protected Grid parent_;
        Grid gridMenu;
        /// <summary>
        /// Once setOpacity has run, Show no longer overwrites the content's background.
        /// </summary>
        private bool opacitySet;
        protected bool Showed;
        public SideMenu()
        { CreateInternalGrid(); }
        internal Thickness Padding { get { return gridMenu.Padding; } set { gridMenu.Padding = value; } }
        public virtual void setOpacity(double _value)
        {
            opacitySet = true;
            gridMenu.BackgroundColor = Color.Black.MultiplyAlpha(_value);
        }
        /// <summary>
        /// Removes the frame only if it is a direct child of the grid it was shown in, but
        /// FireEventClosed fires either way. The pending task is not completed here.
        /// </summary>
        public virtual void Close()
        {
            if (!Showed) return;
            if (parent_ == null) return;
            if (frame != null)
            {
                if (parent_.Children.Contains(frame))
                {
                    frame.IsVisible = false;
                    ((Grid)frame.Parent).Children.Remove(frame);
                    frame = null;
                }
            }
            Showed = false;
            FireEventClosed?.Invoke();
        }
        /// <summary>
        /// A new source is created for each opening; taps and repeated Show calls complete it.
        /// </summary>
        protected TaskCompletionSource<int> tcs;
        public virtual Task<int> Show(Grid _parent, View internalControl, string title_)
        {
            // SetResult throws if a tap has already completed this task.
            if (Showed)
            {
                if (tcs != null) tcs.SetResult(0);
            }
            else
            {
                Showed = true;
                tcs = new TaskCompletionSource<int>();
                parent_ = _parent;
                Label title = new Label { Text = title_, HorizontalOptions = LayoutOptions.Center, FontSize = FontUtils.getRelativeFontSize(18), FontAttributes = FontAttributes.Bold };
                Label brush = new Label { FontSize = FontUtils.getRelativeFontSize(18), Text = "", FontAttributes = FontAttributes.Bold };
                TapGestureRecognizer gesture = new TapGestureRecognizer()
                {
                    NumberOfTapsRequired = 1
                };
                // A tap on the overlay completes the task with 0. Further taps before Close are
                // ignored.
                gesture.Tapped += (s, e) => { tcs.TrySetResult(0); };
                // Nearly transparent, so it catches taps across the whole grid; the 30-unit left
                // padding leaves a strip of overlay beside the content.
                frame = new Frame
                {
                    BackgroundColor = Color.Black.MultiplyAlpha(0.0006),
                    Padding = new Thickness(30, 0, 0, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                frame.GestureRecognizers.Add(gesture);
                View innerCon = internalControl;
                if (!opacitySet)
                    innerCon.BackgroundColor = Color.Black.MultiplyAlpha(0.2);
                frame.Content = innerCon;
                // Spans all columns and rows, with at least 1 of each when the grid defines none.
                parent_.Children.Add(frame, 0, Math.Max(1, parent_.ColumnDefinitions.Count), 0, Math.Max(1, parent_.RowDefinitions.Count));

                FireEventOpen?.Invoke();
            }
            return tcs.Task;
        }
        /// <summary>
        /// Same flow as the virtual Show, but with the internal menu grid as content; this overload
        /// is not virtual.
        /// </summary>
        public Task<int> Show(Grid _parent, string title_)
        {
            if (Showed)
            {
                if (tcs != null) tcs.SetResult(0);
            }
            else
            {
                Showed = true;
                tcs = new TaskCompletionSource<int>();
                parent_ = _parent;
                Label title = new Label { Text = title_, HorizontalOptions = LayoutOptions.Center, FontSize = FontUtils.getRelativeFontSize(18), FontAttributes = FontAttributes.Bold };
                Label brush = new Label { FontSize = FontUtils.getRelativeFontSize(18), Text = "", FontAttributes = FontAttributes.Bold };
                TapGestureRecognizer gesture = new TapGestureRecognizer()
                {
                    NumberOfTapsRequired = 1
                };
                gesture.Tapped += (s, e) => { tcs.TrySetResult(0); };
                frame = new Frame
                {
                    BackgroundColor = Color.Black.MultiplyAlpha(0.0006),
                    Padding = new Thickness(30, 0, 0, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                frame.GestureRecognizers.Add(gesture);
                View innerCon = gridMenu;
                if (!opacitySet)
                    innerCon.BackgroundColor = Color.Black.MultiplyAlpha(0.2);
                frame.Content = innerCon;
                parent_.Children.Add(frame, 0, Math.Max(1, parent_.ColumnDefinitions.Count), 0, Math.Max(1, parent_.RowDefinitions.Count));

                FireEventOpen?.Invoke();
            }
            return tcs.Task;
        }
        /// <summary>
        /// Right-aligned menu of scaled width 300, with ten equal star rows for Add to fill.
        /// </summary>
        protected void CreateInternalGrid()
        {
            gridMenu = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = SizeUtils.RequestWidth(300),
            };
            gridMenu.Padding = 1;
            for (int f = 0; f < 10; f++)
            {
                gridMenu.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
        }
        public void Add(View widget, int col, int row)
        {
            gridMenu.Children.Add(widget, col, row);
        }
        /// <summary>
        /// Places the widget in the row equal to the current child count, so successive calls fill
        /// rows 0, 1, 2 and so on.
        /// </summary>
        public void Add(View widget)
        {
            gridMenu.Children.Add(widget, 0, gridMenu.Children.Count);
        }
        public int getElements()
        {
            return gridMenu.Children.Count;
        }
        /// <summary>
        /// Lets subclasses raise the open and close events without going through Show or Close.
        /// </summary>
        protected void setFireOpen()
        {
            FireEventOpen?.Invoke();
        }
        protected void setFireClosed()
        {
            FireEventClosed?.Invoke();
        }
    }
}
