using OxyPlot;
using OxyPlot.Series;
using VBDataStruct;

namespace LANDABEX.Controles.Plot
{
    /// <summary>
    /// The contact states of a time test: main contacts 1-3 and the auxiliaries 1-2, one trace each,
    /// stacked (open low, closed high, the pre-insertion resistor between), in ms at 10 samples per ms.
    /// </summary>
    public class ContactsPlot : PlotBase
    {
        // Channels of SectorViewer.DatoDig in the order shown, and their names.
        static readonly int[] CANALES = { 2, 3, 4, 0, 1 };
        static readonly string[] NOMBRES = { "Main 1", "Main 2", "Main 3", "Aux 1", "Aux 2" };
        readonly LineSeries[] series = new LineSeries[CANALES.Length];

        public ContactsPlot() : base("Contacts")
        {
            for (int i = 0; i < series.Length; i++)
            {
                series[i] = new LineSeries { Title = NOMBRES[i] };
                Model.Series.Add(series[i]);
            }
        }

        /// <summary>
        /// One point at the start, two at each change of state (a step) and one at the end of the
        /// record. Sample k stands at (k - 1) x 0.1 ms, as the decoder times the transitions.
        /// </summary>
        internal void setDataContacts(SectorViewer _sv, int _time)
        {
            // The record holds its first sample and 10 per ms after it; the decoder fills all but the last.
            int muestras = System.Math.Min(_time * 10, _sv.DatoDig.GetLength(1));
            for (int i = 0; i < CANALES.Length; i++)
            {
                int canal = CANALES[i];
                double nivelBase = (CANALES.Length - 1 - i) * 3;
                double escala = canal < 2 ? 2 : 1;
                LineSeries s = series[i];
                s.Points.Clear();
                byte previo = _sv.DatoDig[canal, 0];
                s.Points.Add(new DataPoint(-0.1, nivelBase + previo * escala));
                for (int k = 1; k < muestras; k++)
                {
                    byte estado = _sv.DatoDig[canal, k];
                    if (estado == previo) continue;
                    double t = (k - 1) * 0.1;
                    s.Points.Add(new DataPoint(t, nivelBase + previo * escala));
                    s.Points.Add(new DataPoint(t, nivelBase + estado * escala));
                    previo = estado;
                }
                s.Points.Add(new DataPoint((muestras - 1) * 0.1, nivelBase + previo * escala));
            }
            ejeX.Maximum = _time;
            ejeY.Minimum = -1;
            ejeY.Maximum = CANALES.Length * 3;
            Model.InvalidatePlot(true);
        }
    }
}
