using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Events;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

namespace Chart.SciChartBackend
{
    // The consolidated chart's time window, behind a
    // "SetBounds" / "Set" / "Changed" surface.
    //
    // The domain extent that lets a user reach every point is a
    // data series on a hidden axis, and the visible range of that
    // axis is what the SciChartScrollbar shows and drags. It is
    // themed from the chart's palette: the track in the grid
    // colour, the selection in the themed accent.
    public sealed class SciChartTimeScrollbar : SciChartSurfaceBase
    {
        private const string SpanAxisId   = "Span";
        private const double MinThumbPixels = 8;

        private readonly NumericAxis        _spanAxis;
        private readonly XyDataSeries<double, double> _extent;
        private readonly SciChartScrollbar  _scrollbar;

        private double _min;

        // set around our own "Set" / "SetBounds" so that "Changed"
        // fires only for a drag (see "OnSelectedRangeChanged")
        private double _setStart = double.NaN;
        private double _setEnd   = double.NaN;
        private double _max = 1;

        internal SciChartTimeScrollbar()
        {
            // The owner's surface is never shown; the scrollbar is
            // the whole control.
            Surface.Visibility = Visibility.Collapsed;

            // owned axes with a range of their own, so anything
            // released before it is themed cannot blow up
            XAxis.VisibleRange = new DoubleRange(0, 1);
            YAxis.VisibleRange = new DoubleRange(0, 1);

            _spanAxis = NewAxis();
            _spanAxis.Id = SpanAxisId;
            _spanAxis.Visibility = Visibility.Collapsed;
            _spanAxis.VisibleRange = new DoubleRange(0, 1);
            Surface.XAxes.Add(_spanAxis);

            // Both points at the one y value: no vertical extent,
            // and an extent is still needed for "SciChartScrollbar"
            // to draw the range.
            _extent = new XyDataSeries<double, double>();
            // A placeholder 0..1 extent until the first SetBounds replaces it.
            _extent.Append(0, 0);
            _extent.Append(1, 0);
            Surface.RenderableSeries.Add(new FastLineRenderableSeries
            {
                DataSeries  = _extent,
                XAxisId     = SpanAxisId,

                // which is why nothing of the extent is visible
                Stroke      = Colors.Transparent,
            });

            // Not animated: a drag has to follow the pointer with
            // no easing lag.
            _scrollbar = new SciChartScrollbar
            {
                Axis         = _spanAxis,
                Height       = 16,
                ZoomLimit    = MinThumbPixels,
                IsAnimated   = false,
            };
            _scrollbar.SelectedRangeChanged += OnSelectedRangeChanged;
            SetBottomElement(_scrollbar);
        }

        public double Start
        {
            get
            {
                var r = _spanAxis.VisibleRange as DoubleRange;
                // Min and max are ordered here, so Start is never above End, even if the range
                // arrives reversed.
                return r != null ? Math.Min(r.Min, r.Max) : 0;
            }
        }

        public double End
        {
            get
            {
                var r = _spanAxis.VisibleRange as DoubleRange;
                return r != null ? Math.Max(r.Min, r.Max) : 0;
            }
        }

        // Fires for a drag only - callbacks to changes made by
        // "Set" / "SetBounds" are suppressed (see
        // "OnSelectedRangeChanged").
        public event EventHandler Changed;

        public void Set(double start, double end)
        {
            // Reversed arguments are swapped rather than rejected.
            if (end < start)
            {
                double swap = start; start = end; end = swap;
            }

            if (start < _min) start = _min;
            if (start > _max) start = _max;
            if (end > _max)   end = _max;
            // An empty range is widened to one millionth of the bounds, at least 1e-9, e.g. bounds
            // 0..10 give a length of 1e-5.
            if (!(end > start))
                end = start + Math.Max((_max - _min) * 1e-6, 1e-9);

            // The pending values are recorded before the range is assigned, because the assignment
            // raises SelectedRangeChanged synchronously.
            _setStart = start; _setEnd = end;
            _spanAxis.VisibleRange = new DoubleRange(start, end);
        }

        public void SetBounds(double min, double max)
        {
            // An empty or reversed span becomes one unit wide, so _max - _min is always positive
            // for Same and Set.
            if (!(max > min))
                max = min + 1;

            _min = min;
            _max = max;

            // Suspending updates turns Clear and both Appends into a single change, so no redraw
            // sees an empty extent.
            using (_extent.SuspendUpdates())
            {
                _extent.Clear();
                _extent.Append(min, 0);
                _extent.Append(max, 0);
            }

            // The range may otherwise stick out past the new bounds
            // or have no length.
            double start = Start, end = End;
            // The range is reclamped only when it no longer fits; a range that is already inside
            // the new bounds is kept.
            if (start < min || end > max || !(end > start))
                Set(Math.Max(start, min), Math.Min(end, max));
        }

        // A disabled scrollbar - a one-shot capture has nothing to
        // scroll - recedes instead of pretending to.
        public bool IsEnabled
        {
            get { return _scrollbar.IsEnabled; }
            set
            {
                _scrollbar.IsEnabled = value;
                _scrollbar.Opacity = value ? 1.0 : 0.4;
            }
        }

        protected override void OnThemeApplied(ChartTheme theme)
        {
            // The thumb reads as the selection's accent: a light
            // blue on a dark figure background, a deeper blue
            // otherwise.
            Color rail = theme.Figure;
            // Rec. 601 luma on a 0..255 scale; below 128 the figure background counts as dark.
            double luma = (0.299 * rail.R + 0.587 * rail.G +
                           0.114 * rail.B);
            Color thumb = luma < 128
                ? Color.FromRgb(91, 167, 240)
                : Color.FromRgb(30, 144, 255);
            // Alpha 85 of 255 is about one third opacity, so the data stays visible under the
            // selection.
            Color selection = Color.FromArgb(85,
                thumb.R, thumb.G, thumb.B);

            _scrollbar.Background = Frozen(theme.Grid);

            var viewport = new Style(typeof(ScrollbarViewport));
            viewport.Setters.Add(new Setter(
                Control.BackgroundProperty, Frozen(selection)));
            viewport.Setters.Add(new Setter(
                Control.BorderBrushProperty, Frozen(thumb)));
            viewport.Setters.Add(new Setter(
                Control.BorderThicknessProperty, new Thickness(1)));
            // Sealing makes the style read-only before it is assigned to the scrollbar.
            viewport.Seal();

            _scrollbar.ViewportStyle = viewport;
        }

        protected override void OnDisposing()
        {
            _scrollbar.SelectedRangeChanged -= OnSelectedRangeChanged;
        }

        private void OnSelectedRangeChanged(object sender, EventArgs e)
        {
            // Changes made by "Set" / "SetBounds" report themselves
            // here: "Start" / "End" compare equal and clear the
            // pending values. Anything else came from the drag.
            double start = Start, end = End;
            // Comparing both ends within the tolerance matches our own update, which is then
            // consumed so a later drag to the same spot is not swallowed.
            if (Same(start, _setStart) && Same(end, _setEnd))
            {
                _setStart = double.NaN;
                _setEnd   = double.NaN;
                return;
            }

            var changed = Changed;
            if (changed != null)
                changed(this, EventArgs.Empty);
        }

        private bool Same(double a, double b)
        {
            if (double.IsNaN(b))
                return false;

            // The tolerance is one billionth of the bounds, e.g. 1e-8 for bounds 0..10.
            double tol = (_max - _min) * 1e-9;
            return Math.Abs(a - b) <= tol;
        }
    }
}
