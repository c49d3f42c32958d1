/*
 * Builds a popup from a bold header label, the caller's view and a footer holding two buttons, all
 * inside a white stack over a dimmed page. The setter methods restyle the header and footer; Show
 * pushes the popup onto the Rg.Plugins popup stack, and each button's click pops the top popup
 * before reporting to the handler.
 */
using System;
using LANDABEX.clases.Traduccion;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ObleLix.customcontrols.CustomForms
{
    /// <summary>
    /// A popup over the current page: a header text, the caller's view, and Accept/Cancel at the
    /// foot. Either button closes it and then calls the handler with the choice and the view.
    /// </summary>
    public class CustomPopup : PopupPage
    {
        public delegate void EventClosed(bool accepted, View control);

        private readonly EventClosed handler;
        private readonly View control;
        private readonly Label header;
        private readonly StackLayout footer;
        private readonly Button bAccept;
        private readonly Button bCancel;

        public CustomPopup(EventClosed _handler, View _control)
        {
            handler = _handler;
            control = _control;

            header = new Label { Padding = new Thickness(10, 5), FontAttributes = FontAttributes.Bold };
            bAccept = new Button { Text = translate.getOk() };
            bCancel = new Button { Text = translate.getCancel() };
            bAccept.Clicked += (s, e) => Close(true);
            bCancel.Clicked += (s, e) => Close(false);
            footer = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { bAccept, bCancel } };

            // Thickness(100, 50) insets the white frame 100 units at left and right and 50 at top
            // and bottom; the page background at 0.4 alpha dims what lies behind.
            var frame = new StackLayout
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(100, 50),
                Children = { header, control, footer }
            };
            Content = frame;
            BackgroundColor = Color.Black.MultiplyAlpha(0.4);
        }

        public void setHeaderText(string _text, int _fontSize)
        {
            header.Text = _text;
            header.FontSize = _fontSize;
            // Title takes the same text as the visible header.
            Title = _text;
        }

        public void setHeaderColor(Color _color)
        {
            header.BackgroundColor = _color;
        }

        public void setHeaderTextColor(Color _color)
        {
            header.TextColor = _color;
        }

        public void setFooterColor(Color _color)
        {
            footer.BackgroundColor = _color;
        }

        public void setFooterTextColor(Color _color)
        {
            bAccept.TextColor = _color;
            bCancel.TextColor = _color;
        }

        public void setAcceptButtonEnabled(bool _enabled)
        {
            // While Accept is disabled, only Cancel can close the popup.
            bAccept.IsEnabled = _enabled;
        }

        /// <summary>
        /// Being async void, Show returns at its first await and the caller cannot await the push.
        /// </summary>
        public async void Show()
        {
            await PopupNavigation.Instance.PushAsync(this);
        }

        private async void Close(bool _accepted)
        {
            // The handler runs only after PopAsync has finished, so it sees the popup already
            // closed; a null handler is skipped.
            await PopupNavigation.Instance.PopAsync();
            handler?.Invoke(_accepted, control);
        }
    }
}
