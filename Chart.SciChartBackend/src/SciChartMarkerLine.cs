using System;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Visuals.Annotations;

namespace Chart.SciChartBackend
{
    // One vertical line in a fixed colour at a time the caller sets.
    // Like the level lines it is interaction-inert, so it never takes
    // part in a drag or a selection; it stays hidden until placed.
    public sealed class SciChartMarkerLine
    {
        private readonly VerticalLineAnnotation _line;

        internal SciChartMarkerLine(SciChartTimeChart chart, Color color)
        {
            var stroke = new SolidColorBrush(color);
            stroke.Freeze();
            _line = new VerticalLineAnnotation
            {
                X1                = 0.0,
                VerticalAlignment = VerticalAlignment.Stretch,
                Stroke            = stroke,
                StrokeThickness   = 1,
                IsEditable        = false,
                IsHitTestVisible  = false,
                IsHidden          = true,
            };
            chart.Surface.Annotations.Add(_line);
        }

        // The marker's time in seconds; setting it shows the line there.
        public double Time
        {
            get { return Convert.ToDouble(_line.X1); }
            set
            {
                _line.X1 = value;
                _line.IsHidden = false;
            }
        }
    }
}
