using System;
using System.Windows;
using System.Windows.Input;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Chart.SciChartBackend
{
    // A left press within a few pixels of a time cursor drags that
    // cursor with the pointer, in data coordinates. It sits ahead of
    // the zoom, pan and pointer modifiers and handles the events it
    // takes, so a cursor drag is never also a rubber band or a tap.
    internal sealed class SciChartCursorModifier : ChartModifierBase
    {
        // How far from a cursor line, in pixels, a press still grabs it.
        private const double GrabPixels = 4;

        private readonly SciChartTimeChart _chart;
        private int _dragged = -1;

        public SciChartCursorModifier(SciChartTimeChart chart)
        {
            _chart = chart;
        }

        // True from the press that grabbed a cursor to its release.
        internal bool IsDragging => _dragged >= 0;

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            var cursors = _chart.Cursors;
            if (e.MouseButtons != MouseButtons.Left || cursors == null)
                return;
            var calc = _chart.XAxis.GetCurrentCoordinateCalculator();
            if (calc == null || !TryPlotPoint(e, out Point p))
                return;

            // The nearest line within reach wins.
            double nearest = GrabPixels;
            for (int i = 0; i < cursors.Count; i++)
            {
                double distance = Math.Abs(calc.GetCoordinate(cursors.TimeOf(i)) - p.X);
                if (distance <= nearest)
                {
                    nearest = distance;
                    _dragged = i;
                }
            }

            if (_dragged >= 0)
                e.Handled = true;
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            if (_dragged < 0)
                return;

            // The button went up while the cursor was outside the window.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                _dragged = -1;
                return;
            }

            var calc = _chart.XAxis.GetCurrentCoordinateCalculator();
            if (calc == null || !TryPlotPoint(e, out Point p))
                return;

            double time = calc.GetDataValue(p.X);
            if (!double.IsNaN(time))
                _chart.Cursors.Move(_dragged, time);
            e.Handled = true;
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if (_dragged < 0 || e.MouseButtons != MouseButtons.Left)
                return;

            _dragged = -1;
            e.Handled = true;
        }

        private bool TryPlotPoint(ModifierMouseArgs e, out Point plot)
        {
            plot = default;
            if (ParentSurface == null || ModifierSurface == null)
                return false;

            plot = GetPointRelativeTo(e.MousePoint, ModifierSurface);
            return true;
        }
    }
}
