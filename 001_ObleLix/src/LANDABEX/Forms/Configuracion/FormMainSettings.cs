/*
 * Builds the main settings page: six text rows, a two-choice language selector and a Pad/Wheel
 * segment control are stacked vertically in a scroll view placed in the base page's grid. The
 * controls are kept in internal fields so other code in the assembly can read and set them.
 */
using ObleLix.CustomControl;
using ObleLix.Forms;
using Xamarin.Forms;

namespace LANDABEX.Forms.Configuracion
{
    /// <summary>
    /// Main settings: the test header the user works with (station, breaker reference, circuit,
    /// model, operator, manufacturer), the language and how numeric fields are edited (pad or
    /// wheel). Accept keeps them (ControladorMainSettings); Cancel leaves them as they were.
    /// </summary>
    public class FormMainSettings : FormCloseAceptBase
    {
        internal TextValue Estacion;
        internal TextValue RefInterruptor;
        internal TextValue Circuito;
        internal TextValue Modelo;
        internal TextValue Operador;
        internal TextValue Fabricante;
        internal SelectorValue Idioma;
        internal SegmentControl TipoControl;

        public FormMainSettings()
        {
            setTitle("Settings");
        }

        /// <summary>
        /// The fields are only assigned here, so they stay null until this override has run.
        /// </summary>
        protected override void AddControls2Grid()
        {
            Estacion = new TextValue("Station:");
            RefInterruptor = new TextValue("Breaker reference:");
            Circuito = new TextValue("Circuit:");
            Modelo = new TextValue("Model:");
            Operador = new TextValue("Operator:");
            Fabricante = new TextValue("Manufacturer:");
            Idioma = new SelectorValue("Language:", "English", "Español");
            // Segments appear in the order they are added: Pad first, then Wheel.
            TipoControl = new SegmentControl { TintColor = Color.DarkCyan, TintTextColor = Color.White };
            TipoControl.AddSegment("Pad");
            TipoControl.AddSegment("Wheel");

            StackLayout filaControl = new StackLayout { Orientation = StackOrientation.Horizontal };
            // A fixed 160-wide caption keeps the segment control beside its label on one row.
            filaControl.Children.Add(new Label { Text = "Numeric edit:", WidthRequest = 160, VerticalOptions = LayoutOptions.Center });
            filaControl.Children.Add(TipoControl);

            StackLayout sl = new StackLayout { Orientation = StackOrientation.Vertical };
            sl.Children.Add(Estacion);
            sl.Children.Add(RefInterruptor);
            sl.Children.Add(Circuito);
            sl.Children.Add(Modelo);
            sl.Children.Add(Operador);
            sl.Children.Add(Fabricante);
            sl.Children.Add(Idioma);
            sl.Children.Add(filaControl);
            // Wrapping the stack in a ScrollView lets the rows scroll when they don't fit the
            // cell.
            grid.Children.Add(new ScrollView { Content = sl }, 0, 0);
        }
    }
}
