using System;
using OxyPlot;
using OxyPlot.Series;
using LANDABEX.classes.IOChannel;
using Seltetec.CoreSettings;

namespace LANDABEX.Controles.Plot
{
    /// <summary>
    /// The encoder / analog input curve of a time test (travel, voltage or current), one point per
    /// ms. It shares its place with the current plot and starts hidden.
    /// </summary>
    public class EncoderPlot : PlotBase
    {
        internal PlotCursors cursores;
        LineSeries serie;

        public EncoderPlot() : base("Encoder")
        {
            serie = new LineSeries { Title = "Enc.", Color = OxyColors.Green };
            Model.Series.Add(serie);
            cursores = new PlotCursors(this);
        }

        public void Initialize()
        {
            InitializePlot(0, 1, 3000);
            View.IsVisible = false;
        }

        /// <summary>
        /// The value axis takes the unit of the encoder settings (mm, º, V or A).
        /// </summary>
        public void setPlotLaberFormatterForEncoder(int _a, int _b, string _unit)
        {
            ejeY.Unit = _unit;
        }

        public void setDataForEncoder(float[] _data, int _time, uint _size)
        {
            serie.Points.Clear();
            int n = Math.Min(Math.Min(_time, (int)_size), _data.Length);
            for (int i = 0; i < n; i++)
                serie.Points.Add(new DataPoint(i, _data[i]));
            ejeX.Maximum = _time;
            cursores.Refresh();
            Model.InvalidatePlot(true);
        }

        public void CheckYScaleEncoder(Ensayo_extended _ensayo)
        {
            AjustaEjeY();
        }

        public void SetLabelForLegend(EncoderSettings _encoder)
        {
            serie.Title = _encoder.GetMeasureType() + " (" + _encoder.GetUnit() + ")";
        }
    }
}
