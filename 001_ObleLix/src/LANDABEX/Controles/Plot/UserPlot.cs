using System;
using OxyPlot;
using OxyPlot.Series;
using VBDataStruct;

namespace LANDABEX.Controles.Plot
{
    /// <summary>
    /// The coil currents of a time test: close current (Ic) and trip current (Io), one point per ms.
    /// </summary>
    public class UserPlot : PlotBase
    {
        internal PlotCursors cursores;
        LineSeries serieIc;
        LineSeries serieIo;

        public UserPlot() : base("Coil currents")
        {
            ejeY.Unit = "A";
            serieIc = new LineSeries { Title = "Ic", Color = OxyColors.Red };
            serieIo = new LineSeries { Title = "Io", Color = OxyColors.Blue };
            Model.Series.Add(serieIc);
            Model.Series.Add(serieIo);
            cursores = new PlotCursors(this);
        }

        public void SetXTicksValuesVisibles(bool _visible)
        {
            ejeX.LabelFormatter = _visible ? null : new Func<double, string>(v => "");
        }

        /// <summary>
        /// The decoded currents (the filtered or raw values, as the decoder left them in IcFilt and
        /// IoFilt) of the samples the decoder measured: fewer than the record length in ms and than
        /// the samples received (_size).
        /// </summary>
        public void setDataIcandIo(DatoAnalogico[] _data, int _time, uint _size)
        {
            serieIc.Points.Clear();
            serieIo.Points.Clear();
            int n = Math.Min(Math.Min(_time - 1, (int)_size), _data.Length);
            for (int i = 0; i < n; i++)
            {
                if (_data[i] == null) break;
                serieIc.Points.Add(new DataPoint(i, _data[i].IcFilt));
                serieIo.Points.Add(new DataPoint(i, _data[i].IoFilt));
            }
            ejeX.Maximum = _time;
            cursores.Refresh();
            Model.InvalidatePlot(true);
        }

        public void CheckYScale()
        {
            AjustaEjeY();
        }
    }
}
