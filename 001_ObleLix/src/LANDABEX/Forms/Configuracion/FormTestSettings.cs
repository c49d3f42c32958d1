/*
 * Builds the test settings page as a vertical list of rows inside a scroll view in the base grid's
 * cell 0,0. Segmentos and Numerico each make one captioned row, append it to the shared filas
 * stack and return its control, so the order of the calls is the order of the rows on screen. The
 * delayed-trigger row is set up by hand between record length and the aux rows. In every row the
 * caption takes 3 star parts and the control 8, so the columns line up.
 */
using ObleLix;
using ObleLix.CustomControl;
using ObleLix.Forms;
using LANDABEX.CustomControls;
using Xamarin.Forms;

namespace LANDABEX.Forms.Configuracion
{
    /// <summary>
    /// Test settings: the operation and its timing, the trigger (with the delayed trigger's delay,
    /// source and movement threshold in one MultipleRowControls row), the record length, the aux
    /// outputs, the analog/digital input and its range, and the encoder. Numeric fields are
    /// SELLEZONumEdit rows that keep their value within their limits; Accept hands the page to
    /// ControladorSettings.
    /// </summary>
    public class FormTestSettings : FormCloseAceptBase
    {
        internal SegmentControl Operacion;
        internal SegmentControl Trigger;
        internal SegmentControl Debounce;
        internal SegmentControl RecLength;
        internal NumEditRowControl DurClose;
        internal NumEditRowControl DurOpen;
        internal NumEditRowControl Interval1;
        internal NumEditRowControl Interval2;
        internal MultipleRowControls Retardado;
        internal SegmentControl Aux1;
        internal SegmentControl Aux2;
        internal SegmentControl Entrada;
        internal SegmentControl RangoEntrada;
        internal SegmentControl Encoder;

        /// <summary>
        /// Shared by both helpers; it is created at the start of AddControls2Grid, before any row
        /// is added.
        /// </summary>
        private StackLayout filas;

        public FormTestSettings()
        {
            setTitle("Test settings");
        }

        protected override void AddControls2Grid()
        {
            filas = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 2 };

            Operacion = Segmentos("Operation", "O", "C", "O-C", "C-O", "O-C-O", "C-O-C");
            Trigger = Segmentos("Trigger", "Operation", "Aux1 on", "Aux1 off", "Aux2 on", "Aux2 off", "Delayed", "Movement");
            Debounce = Segmentos("Debounce (ms)", "0", "0.5", "1", "2");
            // Each mask has as many digits as its maximum needs: 999 fits "000", and 9999 fits
            // "0000".
            DurClose = Numerico("Close duration", "ms", "000", 1, 999);
            DurOpen = Numerico("Open duration", "ms", "000", 1, 999);
            Interval1 = Numerico("Interval 1", "ms", "0000", 0, 9999);
            Interval2 = Numerico("Interval 2", "ms", "0000", 0, 9999);
            // These are the same five values, in the same order, as the report's DURACIONES list.
            RecLength = Segmentos("Record length (ms)", "200", "400", "800", "1600", "2000");

            // Delayed trigger: delay, source and the movement that starts it.
            Retardado = new MultipleRowControls();
            Retardado.setLabel("Delay");
            Retardado.setUnitf1("ms");
            // Five digits, so the 60000 ms maximum set next fits the mask.
            Retardado.fila1.getControl().Mask = "00000";
            Retardado.setMinMaxf1(0, 60000);
            Retardado.setSelectionf2(new string[] { "Aux1 on", "Aux1 off", "Aux2 on", "Aux2 off", "Movement" });
            // Four digits for the 1..9999 movement threshold set next.
            Retardado.fila3.Mask = "0000";
            Retardado.setMinMaxf3(1, 9999);
            Retardado.setLabelSize(14);
            // The same 3:8 weights as the helper-built rows, so this row's caption column lines up
            // with theirs.
            Retardado.setColumnsWeights(3, 8);
            Retardado.ReadOnly = false;
            filas.Children.Add(Retardado);

            Aux1 = Segmentos("Aux 1", "On", "Off", "PTP");
            Aux2 = Segmentos("Aux 2", "On", "Off", "PTP");
            Entrada = Segmentos("Input", "Off", "Analog", "Digital");
            RangoEntrada = Segmentos("Input range", "Low", "High");
            Encoder = Segmentos("Encoder", "None", "Travel", "Voltage", "Current");

            grid.Children.Add(new ScrollView { Content = filas }, 0, 0);
        }

        /// <summary>
        /// Adds one segment per label in the given order; with no labels the control is empty. The
        /// row goes into filas before the control is returned.
        /// </summary>
        private SegmentControl Segmentos(string _caption, params string[] _segmentos)
        {
            SegmentControl sc = new SegmentControl { TintColor = Color.DarkCyan, TintTextColor = Color.White };
            foreach (string s in _segmentos)
                sc.AddSegment(s);
            Grid fila = new Grid { ColumnSpacing = 3 };
            fila.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            fila.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            fila.Children.Add(new Label { Text = _caption, VerticalTextAlignment = TextAlignment.Center }, 0, 0);
            fila.Children.Add(sc, 1, 0);
            filas.Children.Add(fila);
            return sc;
        }

        private NumEditRowControl Numerico(string _caption, string _unidad, string _mask, double _min, double _max)
        {
            NumEditRowControl row = new NumEditRowControl();
            row.setLabel(_caption);
            row.setColumnsWeights(3, 8);
            // The mask, limits and unit go on the row's inner SELLEZONumEdit, not on the row
            // itself.
            SELLEZONumEdit control = row.getControl();
            control.Mask = _mask;
            control.MinValue = _min;
            control.MaxValue = _max;
            control.setUnidad(_unidad);
            // Start alignment keeps the edit at its natural width instead of filling the 8-part
            // column.
            control.HorizontalOptions = LayoutOptions.Start;
            filas.Children.Add(row);
            return row;
        }
    }
}
