using Xamarin.Forms;

namespace LANDABEX.Forms.OpenClose
{
    /// <summary>
    /// The test status in a run page's header: a coloured mark and the last status text the
    /// instrument sent.
    /// </summary>
    public class IndicatorHeaderControl : StackLayout
    {
        public enum IndTestStatus : byte { none = 0, running, done, error }

        BoxView indicador;
        Label texto;

        public IndicatorHeaderControl()
        {
            Orientation = StackOrientation.Horizontal;
            indicador = new BoxView { WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
            texto = new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.Maroon, VerticalOptions = LayoutOptions.Center };
            Children.Add(indicador);
            Children.Add(texto);
            setIndicator((byte)IndTestStatus.none);
        }

        /// <summary>
        /// Shows the status text; the mark follows the kind of code: starting, waiting or in
        /// progress (28, 8, 3) running; done or stopped (4, 255) done; an error or abort
        /// (1, 2, 5, 21, 22, 25, 225) error. Other codes leave the mark as it is.
        /// </summary>
        internal void SetLogText(byte _code, string _text)
        {
            texto.Text = _text;
            switch (_code)
            {
                case 3:
                case 8:
                case 28:
                    setIndicator((byte)IndTestStatus.running);
                    break;
                case 4:
                case 255:
                    setIndicator((byte)IndTestStatus.done);
                    break;
                case 1:
                case 2:
                case 5:
                case 21:
                case 22:
                case 25:
                case 225:
                    setIndicator((byte)IndTestStatus.error);
                    break;
            }
        }

        internal void ClearLogStatus()
        {
            texto.Text = "";
        }

        internal void setIndicator(byte _status)
        {
            switch ((IndTestStatus)_status)
            {
                case IndTestStatus.running:
                    indicador.Color = Color.Orange;
                    break;
                case IndTestStatus.done:
                    indicador.Color = Color.Green;
                    break;
                case IndTestStatus.error:
                    indicador.Color = Color.Red;
                    break;
                default:
                    indicador.Color = Color.LightGray;
                    break;
            }
        }
    }
}
