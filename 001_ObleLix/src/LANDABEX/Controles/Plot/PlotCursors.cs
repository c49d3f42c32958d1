using System.Globalization;
using System.Linq;
using OxyPlot.Series;
using Xamarin.Forms;

namespace LANDABEX.Controles.Plot
{
    /// <summary>
    /// A time cursor over a plot and the label that reads the series at it: "t = 32.0 ms  Ic: 4.98 A ...".
    /// While the cursors are off the label is empty.
    /// </summary>
    public class PlotCursors
    {
        readonly PlotBase plot;
        internal Label ValueLabel { get; private set; }
        internal bool IsActive { get; private set; }
        internal double Posicion { get; private set; }

        public PlotCursors(PlotBase _plot)
        {
            plot = _plot;
            ValueLabel = new Label
            {
                FontSize = 14,
                TextColor = Color.DarkCyan,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 4, 8, 0)
            };
        }

        /// <summary>
        /// Turning the cursors on places the cursor at _posicion ms.
        /// </summary>
        internal void setActive(bool _active, double _posicion)
        {
            IsActive = _active;
            Posicion = _posicion;
            Refresh();
        }

        /// <summary>
        /// Reads each series at the cursor (the last point at or before it).
        /// </summary>
        internal void Refresh()
        {
            if (!IsActive)
            {
                ValueLabel.Text = "";
                return;
            }
            string texto = "t = " + Posicion.ToString("0.0", CultureInfo.InvariantCulture) + " ms";
            foreach (var s in plot.Model.Series.OfType<LineSeries>())
            {
                var antes = s.Points.Where(p => p.X <= Posicion).ToList();
                if (antes.Count == 0) continue;
                texto += "  " + s.Title + ": " + antes[antes.Count - 1].Y.ToString("0.00", CultureInfo.InvariantCulture);
            }
            ValueLabel.Text = texto;
        }
    }
}
