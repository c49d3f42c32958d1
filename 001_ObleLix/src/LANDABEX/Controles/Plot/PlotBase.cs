using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;

namespace LANDABEX.Controles.Plot
{
    /// <summary>
    /// What the plots of the time test share: an OxyPlot model shown in a PlotView, a time axis in
    /// milliseconds below and a value axis on the left.
    /// </summary>
    public class PlotBase
    {
        internal PlotModel Model { get; private set; }
        internal PlotView View { get; private set; }
        protected LinearAxis ejeX;
        protected LinearAxis ejeY;

        public PlotBase(string _titulo)
        {
            Model = new PlotModel { Title = _titulo, IsLegendVisible = false };
            Model.Legends.Add(new Legend { LegendPosition = LegendPosition.RightTop });
            ejeX = new LinearAxis { Position = AxisPosition.Bottom, Unit = "ms" };
            ejeY = new LinearAxis { Position = AxisPosition.Left };
            Model.Axes.Add(ejeX);
            Model.Axes.Add(ejeY);
            View = new PlotView { Model = Model, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
        }

        /// <summary>
        /// Empties the series and shows the time axis from 0 to _maxX ms (the record length once a
        /// test is shown). _a and _b are the first and last value axis the plot keeps.
        /// </summary>
        public void InitializePlot(int _a, int _b, int _maxX)
        {
            foreach (var s in Model.Series)
                if (s is OxyPlot.Series.LineSeries ls) ls.Points.Clear();
            ejeX.Minimum = 0;
            ejeX.Maximum = _maxX;
            ejeX.Reset();
            Model.InvalidatePlot(true);
        }

        public void Invalidate(bool _updateData)
        {
            Model.InvalidatePlot(_updateData);
        }

        /// <summary>
        /// Zoom all: back to the whole record.
        /// </summary>
        internal void ZoomAll()
        {
            Model.ResetAllAxes();
            Model.InvalidatePlot(false);
        }

        /// <summary>
        /// The pretrigger line: a vertical line at the trigger instant (time 0).
        /// </summary>
        internal void setLineaPretrigger(bool _visible)
        {
            Model.Annotations.Clear();
            if (_visible)
                Model.Annotations.Add(new LineAnnotation { Type = LineAnnotationType.Vertical, X = 0, Text = "Trigger", Color = OxyColors.Gray });
            Model.InvalidatePlot(false);
        }

        internal bool IsLegendVisible
        {
            get { return Model.IsLegendVisible; }
            set { Model.IsLegendVisible = value; Model.InvalidatePlot(false); }
        }

        /// <summary>
        /// The value axis fits the points the series hold, with a margin of a tenth of the span.
        /// </summary>
        protected void AjustaEjeY()
        {
            double min = double.MaxValue, max = double.MinValue;
            foreach (var s in Model.Series)
                if (s is OxyPlot.Series.LineSeries ls)
                    foreach (var p in ls.Points)
                    {
                        if (p.Y < min) min = p.Y;
                        if (p.Y > max) max = p.Y;
                    }
            if (min > max) return;
            double margen = (max - min) / 10 + 0.1;
            ejeY.Minimum = min - margen;
            ejeY.Maximum = max + margen;
            ejeY.Reset();
            Model.InvalidatePlot(false);
        }
    }
}
