using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace Chart.SciChartBackend
{
    /// <summary>
    /// One modifier that owns plot-area pointer input: the cursor position is reported in data
    /// coordinates, a left tap is offered to the chart as a click, and an empty tap — or a double
    /// left-click on empty plot when that is enabled — fits the plot.
    /// </summary>
    internal sealed class SciChartPointerModifier : ChartModifierBase
    {
        private const double DragThreshold = 4;
        private readonly SciChartSurfaceBase _chart;
        private Point _pressedAt;
        private bool _pressed;
        private bool _dragged;

        public SciChartPointerModifier(SciChartSurfaceBase chart)
        {
            _chart = chart;
            // Handled events are still received, so position reports and tap tracking continue
            // when another modifier handles the mouse.
            ReceiveHandledEvents = true;
        }

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            if (e.MouseButtons != MouseButtons.Left) return;
            // Clearing the press means the coming release is not taken as a tap.
            if (_chart.IsPressCaptured) { _pressed = false; return; } // a drag/move overlay owns this press
            _pressedAt = e.MousePoint;
            _pressed = true;
            _dragged = false;
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            if (_pressed && !_dragged)
            {
                double dx = e.MousePoint.X - _pressedAt.X, dy = e.MousePoint.Y - _pressedAt.Y;
                // Movement past 4 px makes the press a drag, and a drag never counts as a tap.
                if (Math.Sqrt(dx * dx + dy * dy) > DragThreshold) _dragged = true;
            }
            Point data;
            if (TryToData(e.MousePoint, out data)) _chart.RaisePointerMoved(data.X, data.Y);
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if (e.MouseButtons != MouseButtons.Left) return;
            bool tap = _pressed && !_dragged;
            _pressed = false;
            // A drag also cancels a half-made double-click.
            if (!tap) { _emptyClickPending = false; return; }
            Point data;
            if (!TryToData(e.MousePoint, out data)) return;
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            if (_chart.OnPointerClicked(data.X, data.Y, ctrl)) { _emptyClickPending = false; return; } // a channel took the click
            // Without double-click fitting, every empty tap fits at once.
            if (!_chart.FitOnDoubleClick) { _chart.OnFitClicked(); return; }
            // Fit when this tap completes a double-click: a second tap close enough to the last
            // empty tap, within the system double-click interval.
            int now = Environment.TickCount;
            double dx = e.MousePoint.X - _emptyClickAt.X, dy = e.MousePoint.Y - _emptyClickAt.Y;
            // TickCount wraps around, but the int subtraction still gives the elapsed milliseconds
            // in the default unchecked context.
            if (_emptyClickPending && now - _emptyClickTick <= GetDoubleClickTime()
                && Math.Sqrt(dx * dx + dy * dy) <= DragThreshold)
            {
                _emptyClickPending = false; // consume the pair
                _chart.OnFitClicked();
            }
            else
            {
                _emptyClickPending = true;
                _emptyClickTick = now;
                _emptyClickAt = e.MousePoint;
            }
        }

        public override void OnModifierDoubleClick(ModifierMouseArgs e)
        {
            // Completes a pending empty tap when the second click arrives as a double-click.
            if (!_chart.FitOnDoubleClick || !_emptyClickPending) return;
            double dx = e.MousePoint.X - _emptyClickAt.X, dy = e.MousePoint.Y - _emptyClickAt.Y;
            _emptyClickPending = false;
            // The release that follows the double-click must not be read as a new tap.
            _pressed = false; // no drag follows a double-click
            if (Math.Sqrt(dx * dx + dy * dy) <= DragThreshold) _chart.OnFitClicked();
        }

        [DllImport("user32.dll")]
        static extern int GetDoubleClickTime();

        // The first empty tap of an empty-tap pair: completing the pair within the system
        // double-click interval fits the plot.
        private bool _emptyClickPending;
        private int _emptyClickTick;
        private Point _emptyClickAt;

        private bool TryToData(Point mouse, out Point data)
        {
            data = default(Point);
            if (ModifierSurface == null) return false;
            Point point = GetPointRelativeTo(mouse, ModifierSurface);
            return _chart.TryPixelToData(point, out data);
        }
    }
}
