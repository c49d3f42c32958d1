using System.Globalization;
using ObleLix.controles.InterfacesControls;
using Seltetec.Componentes;
using LANDABEX.clases.Traduccion;
using Xamarin.Forms;

namespace ObleLix.Forms
{
    /// <summary>
    /// Base of the app's pages. EncoderContainer is the page's outer grid, where floating panels
    /// and dialogs are laid over the content.
    /// </summary>
    public class BaseContentPage : ContentPage, IEncoderListener
    {
        public Grid EncoderContainer { get; protected set; }

        private StackLayout wheel;
        private Entry padEntry;

        public BaseContentPage()
        {
            EncoderContainer = new Grid();
            Content = EncoderContainer;
        }

        public void setTitle(string _title)
        {
            Title = _title;
        }

        /// <summary>
        /// Shows the encoder wheel over the page's content for the active control: the cursor
        /// moves with "&lt;" and "&gt;", "-" and "+" are the wheel's steps (queued in SELLEZOEncoder and
        /// replayed on the UI thread), "Done" releases the control. In PAD mode the wheel also
        /// offers an entry where a value is typed; a value outside the control's limits is refused.
        /// </summary>
        public virtual void showWheel()
        {
            if (wheel == null)
            {
                wheel = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    BackgroundColor = Color.DimGray,
                    Padding = 4
                };
                padEntry = new Entry { WidthRequest = 120, Keyboard = Keyboard.Numeric };
                padEntry.Completed += PadEntry_Completed;
                wheel.Children.Add(padEntry);
                wheel.Children.Add(WheelButton("<", () => SELLEZOEncoder.ActiveControl?.DecrActivo()));
                wheel.Children.Add(WheelButton(">", () => SELLEZOEncoder.ActiveControl?.IncrActivo()));
                wheel.Children.Add(WheelButton("-", () => SELLEZOEncoder.Decrementar()));
                wheel.Children.Add(WheelButton("+", () => SELLEZOEncoder.Incrementar()));
                wheel.Children.Add(WheelButton("Done", () =>
                {
                    SELLEZOEncoder.SetActiveControlToNull();
                    wheel.IsVisible = false;
                }));
                EncoderContainer.Children.Add(wheel);
            }
            padEntry.Text = string.Empty;
            padEntry.IsVisible = CYMEVIA700Core.CYMEVIADevice.settings.IsPadControl;
            wheel.IsVisible = true;
        }

        private static Button WheelButton(string _text, System.Action _action)
        {
            Button b = new Button { Text = _text, WidthRequest = 70 };
            b.Clicked += (s, e) => _action();
            return b;
        }

        private async void PadEntry_Completed(object sender, System.EventArgs e)
        {
            SELLEZONumEdit control = SELLEZOEncoder.ActiveControl as SELLEZONumEdit;
            double valor;
            if (control == null || !double.TryParse(padEntry.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out valor))
                return;
            padEntry.Text = string.Empty;
            if (valor < control.MinValue || valor > control.MaxValue)
            {
                await DisplayAlert(translate.getWarning(), string.Format(CultureInfo.InvariantCulture,
                    "Value out of range ({0} - {1})", control.MinValue, control.MaxValue), translate.getOk());
                return;
            }
            control.setEditableValor(valor);
        }
    }
}
