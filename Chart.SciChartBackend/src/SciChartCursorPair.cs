using System;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Visuals.Annotations;

namespace Chart.SciChartBackend
{
    // The two vertical time cursors of the time chart. They are placed
    // at a third and two thirds of the time window shown when the pair
    // is created, and dragged by "SciChartCursorModifier"; the caller
    // reads and sets each one's time.
    public sealed class SciChartCursorPair
    {
        private static readonly Color LineColor = Color.FromRgb(0xE0, 0x8A, 0x00);

        private readonly VerticalLineAnnotation[] _lines = new VerticalLineAnnotation[2];

        internal SciChartCursorPair(SciChartTimeChart chart)
        {
            var window = chart.XAxis.VisibleRange.AsDoubleRange();
            var stroke = new SolidColorBrush(LineColor);
            stroke.Freeze();
            for (int i = 0; i < _lines.Length; i++)
            {
                // Inert to hit testing: the drag belongs to the cursor
                // modifier, which finds the line by its pixel distance.
                _lines[i] = new VerticalLineAnnotation
                {
                    X1                = window.Min + (window.Max - window.Min) * (i + 1) / 3.0,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Stroke            = stroke,
                    StrokeThickness   = 1,
                    ShowLabel         = true,
                    LabelPlacement    = LabelPlacement.Axis,
                    IsEditable        = false,
                    IsHitTestVisible  = false,
                };
                chart.Surface.Annotations.Add(_lines[i]);
            }
        }

        // The first cursor's time in seconds.
        public double First
        {
            get { return TimeOf(0); }
            set { Move(0, value); }
        }

        // The second cursor's time in seconds.
        public double Second
        {
            get { return TimeOf(1); }
            set { Move(1, value); }
        }

        internal int Count => _lines.Length;

        internal double TimeOf(int index) => Convert.ToDouble(_lines[index].X1);

        internal void Move(int index, double time) => _lines[index].X1 = time;
    }
}
