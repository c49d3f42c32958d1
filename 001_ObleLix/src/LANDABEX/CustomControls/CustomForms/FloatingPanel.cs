/*
 * Lays a dimmable overlay over a host grid: a centred frame holding a header, the given content
 * inside a scroll view, and a footer with a close button. Show adds the overlay to the host across
 * all its cells, and Close, the close button included, removes it again. The instance keeps its
 * host and controls, so it can be shown again after being closed. The remaining setters only
 * change colours, sizes and visibility.
 */
using ObleLix.clases.Utils;
using LANDABEX.clases.Traduccion;
using Xamarin.Forms;

namespace LANDABEX.CustomControls.CustomForms
{
    /// <summary>
    /// A panel laid over a page's grid: a header, the content and a footer whose button closes the
    /// panel. The background behind it is dimmed by SetBackColorAlfa.
    /// </summary>
    class FloatingPanel : Grid
    {
        Grid host;
        Label header;
        Button bclose;
        StackLayout footer;
        Frame panel;

        internal FloatingPanel(object _owner, Grid _host, View _content)
        {
            host = _host;
            header = new Label { FontAttributes = FontAttributes.Bold, Padding = 4 };
            bclose = new Button { Text = translate.getClose(), HorizontalOptions = LayoutOptions.End };
            // The button only removes the overlay from the host; the panel and its content stay
            // alive.
            bclose.Clicked += (s, e) => { Close(); };
            footer = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            footer.Children.Add(bclose);

            StackLayout sl = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            sl.Children.Add(header);
            // The scroll view takes the space between header and footer, so content taller than
            // the panel scrolls instead of pushing the footer out.
            sl.Children.Add(new ScrollView { Content = _content, VerticalOptions = LayoutOptions.FillAndExpand });
            sl.Children.Add(footer);
            // The default size of 600 by 500 goes through SizeUtils, as setViewWidth and
            // setViewHeight do later.
            panel = new Frame
            {
                Content = sl,
                Padding = 0,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = SizeUtils.RequestWidth(600),
                HeightRequest = SizeUtils.RequestHeight(500)
            };
            Children.Add(panel);
        }

        internal void setHeaderText(string _text, int _fontSize)
        {
            header.Text = _text;
            header.FontSize = FontUtils.getRelativeFontSize(_fontSize);
        }

        internal void SetBackColorAlfa(double _alfa)
        {
            // The colour fills the whole overlay around the frame. An alpha of 0.5 gives
            // half-transparent black over the page beneath; 0 leaves it undimmed.
            BackgroundColor = Color.Black.MultiplyAlpha(_alfa);
        }

        internal void setHeaderColor(Color _color)
        {
            header.BackgroundColor = _color;
        }

        internal void setHeaderTextColor(Color _color)
        {
            header.TextColor = _color;
        }

        internal void setFooterColor(Color _color)
        {
            footer.BackgroundColor = _color;
        }

        internal void setFooterTextColor(Color _color)
        {
            bclose.TextColor = _color;
        }

        /// <summary>
        /// The footer offers only the close button.
        /// </summary>
        internal void setModeCLose()
        {
            // This only shows the button. If the footer has been hidden with
            // setFooterVisible(false), the button stays hidden with it.
            bclose.IsVisible = true;
        }

        internal void setViewHeight(int _height)
        {
            panel.HeightRequest = SizeUtils.RequestHeight(_height);
        }

        internal void setViewWidth(int _width)
        {
            panel.WidthRequest = SizeUtils.RequestWidth(_width);
        }

        internal void setFooterVisible(bool _visible)
        {
            footer.IsVisible = _visible;
        }

        internal void Show()
        {
            // The span reaches every column and row of the host; Max keeps it at least 1 when the
            // host has no definitions. For example, a host with 3 columns and no rows gets right 3
            // and bottom 1. Being added last, the overlay is drawn above the host's other
            // children.
            host.Children.Add(this, 0, System.Math.Max(1, host.ColumnDefinitions.Count), 0, System.Math.Max(1, host.RowDefinitions.Count));
        }

        internal void Close()
        {
            // Removing leaves the overlay ready for another Show.
            host.Children.Remove(this);
        }
    }
}
