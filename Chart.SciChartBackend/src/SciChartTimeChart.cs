using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

namespace Chart.SciChartBackend
{
    // The single, consolidated time-domain chart: left and right
    // axes sharing the time axis, any number of named signals, and
    // the cursors, marker line, level lines and hover window that
    // "Chart" declared.
    //
    // One surface, one render pass per frame: a second chart would
    // mean a second surface and a second render pass, and for a
    // capture tool that is exactly what gets repainted every frame.
    public sealed class SciChartTimeChart : SciChartSurfaceBase
    {
        // Where the right axis lives on the surface. "Chart" keeps
        // two axes separate by pointing each channel at one of two
        // axis ids; this is the right one. It stays hidden until
        // something is actually drawn against it.
        internal const string RightAxisId = "RightAxis";

        // A signal gets a dot under each sample once the window
        // gets short enough for them to be distinct, so the
        // decimation is visible (see "UpdateDensityMarkers").
        private const double MarkerMinPixels = 8;
        /// <summary>
        /// MarkerSize is passed on unchanged to each channel's UpdateDensityMarkers, together with
        /// MarkerMinPixels.
        /// </summary>
        private const double MarkerSize      = 4; // half-extent

        private readonly NumericAxis _rightAxis;

        private SciChartCursorPair   _cursors;
        private SciChartCursorModifier _cursorModifier;
        private SciChartAxisScaleModifier _axisModifier;
        private SciChartMarkerLine   _marker;
        private SciChartHover        _hover;

        private readonly List<SciChartSignalChannel> _channels =
            new List<SciChartSignalChannel>();
        private readonly List<HorizontalLineAnnotation> _levels =
            new List<HorizontalLineAnnotation>();

        // Whether short windows get per-sample markers. Turning it
        // off hides them: every viewport change has to reposition
        // one dot per visible sample on the UI thread, which is the
        // part of the frame cost that scales with the window rather
        // than with the captured range.
        public bool DensityMarkers { get; set; } = true;

        internal SciChartTimeChart()
        {
            // The right axis is created hidden and without grids, so a chart that draws nothing
            // against it looks like a single-axis chart.
            _rightAxis = NewAxis();
            _rightAxis.Id            = RightAxisId;
            _rightAxis.AxisAlignment = AxisAlignment.Right;
            _rightAxis.Visibility    = Visibility.Hidden;
            HideGrid(_rightAxis);
            Surface.YAxes.Add(_rightAxis);

            ApplyModifiers();
        }

        // Adds one named signal in the given style. See
        // "SciChartSignalChannel" for how the style is realised.
        public SciChartSignalChannel AddSignal(ChartLineStyle style)
        {
            var series = new FastLineRenderableSeries();
            Surface.RenderableSeries.Add(series);

            var channel = new SciChartSignalChannel(this, series, style);
            _channels.Add(channel);
            return channel;
        }

        // The cursor pair, located and shown on demand: a fresh
        // chart has neither on screen.
        public SciChartCursorPair AddCursorPair()
        {
            // Repeated calls return the same pair, so callers can ask for it freely without
            // stacking a second set of cursors on the surface.
            if (_cursors == null)
                _cursors = new SciChartCursorPair(this);
            return _cursors;
        }

        /// <summary>
        /// Only the first call's colour is used; later calls return the existing line and ignore
        /// the colour they pass.
        /// </summary>
        public SciChartMarkerLine AddMarkerLine(Color color)
        {
            if (_marker == null)
                _marker = new SciChartMarkerLine(this, color);
            return _marker;
        }

        /// <summary>
        /// The hover receives the channel list itself, so channels added after this call are still
        /// seen by it.
        /// </summary>
        public SciChartHover AddHover()
        {
            if (_hover == null)
                _hover = new SciChartHover(this, _channels);
            return _hover;
        }

        // Puts the right axis on a fixed range and brings it on
        // screen.
        public void SetRightAxisLimits(double min, double max)
        {
            // An empty, reversed or NaN range is ignored, and the axis keeps both its previous
            // range and its visibility.
            if (!(max > min))
                return;

            _rightAxis.VisibleRange = new DoubleRange(min, max);
            if (_rightAxis.Visibility != Visibility.Visible)
                _rightAxis.Visibility = Visibility.Visible;
        }

        // Hides the right axis once no channel uses it any more.
        public void ClearUnusedRightAxis()
        {
            // Null entries are skipped; a single channel still on the right axis keeps it on
            // screen.
            for (int i = 0; i < _channels.Count; i++)
            {
                if (_channels[i] != null && _channels[i].IsUsingRightAxis)
                    return;
            }

            _rightAxis.Visibility = Visibility.Hidden;
        }

        // Replaces the limit lines with the given set. Each one is
        // a horizontal line at a data value, in its own style; it
        // is interaction-inert, like the grid, so it never takes
        // part in a drag or a selection.
        public void SetLevels(IReadOnlyList<ChartLevel> levels)
        {
            // Old lines are removed from the surface before the list is cleared, otherwise they
            // would stay drawn with no reference left to remove them.
            for (int i = 0; i < _levels.Count; i++)
                Surface.Annotations.Remove(_levels[i]);
            _levels.Clear();

            if (levels == null)
                return;

            for (int i = 0; i < levels.Count; i++)
            {
                var spec = levels[i];
                // NaN or infinite values and entries without a style are dropped one by one; the
                // remaining levels are still added.
                if (spec == null || spec.Style == null ||
                    double.IsNaN(spec.Value) || double.IsInfinity(spec.Value))
                    continue;

                var line = new HorizontalLineAnnotation
                {
                    Y1              = spec.Value,
                    YAxisId         = YAxis.Id,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    IsEditable      = false,
                    IsHitTestVisible = false,
                    Stroke          = Frozen(spec.Style.Color),
                    StrokeThickness = spec.Style.Width,
                    StrokeDashArray = spec.Style.Dashed
                        ? new DoubleCollection { 4, 4 } : null,
                };
                _levels.Add(line);
                Surface.Annotations.Add(line);
            }
        }

        // The consolidated chart's one x range.
        public void SetTimeWindow(double startSeconds, double lengthSeconds)
        {
            // A zero or negative length leaves the current window in place rather than collapsing
            // or inverting the axis.
            if (lengthSeconds <= 0)
                return;

            XAxis.VisibleRange = new DoubleRange(
                startSeconds, startSeconds + lengthSeconds);
        }

        internal SciChartCursorPair Cursors  => _cursors;
        internal SciChartMarkerLine Marker   => _marker;

        // ----- SciChartChart surface ---------------------------------

        internal string LeftAxisId => YAxis.Id;

        internal bool TryYPixel(string axisId, double value, out double pixel)
        {
            pixel       = 0;
            // Any id other than RightAxisId resolves to the left axis.
            AxisBase axis = axisId == RightAxisId ? (AxisBase)_rightAxis : YAxis;
            var calc = axis.GetCurrentCoordinateCalculator();
            // Before the first layout there is no calculator, so callers get false rather than a
            // pixel of 0.
            if (calc == null)
                return false;

            pixel = calc.GetCoordinate(value);
            return !double.IsNaN(pixel);
        }

        // The cursor drag and the axis scaling come ahead of the
        // base modifiers, which would count the press as a drag
        // start.
        protected override IEnumerable<SciChart.Charting.ChartModifiers.ChartModifierBase>
            CreateLeadingModifiers()
        {
            // The modifiers are stored as they are yielded, so IsPressCaptured can query them
            // afterwards.
            _cursorModifier = new SciChartCursorModifier(this);
            yield return _cursorModifier;
            _axisModifier = new SciChartAxisScaleModifier();
            yield return _axisModifier;
        }

        /// <summary>
        /// True while either leading modifier owns the press, so the base modifiers can leave it to
        /// them.
        /// </summary>
        internal override bool IsPressCaptured =>
            (_cursorModifier != null && _cursorModifier.IsDragging) ||
            (_axisModifier != null && _axisModifier.IsAxisPanning);

        // ----- theme ---------------------------------------------------

        protected override void OnThemeApplied(ChartTheme theme)
        {
            // The axis theme is applied first and then its grid is switched off again, because the
            // theme would otherwise turn it back on.
            ApplyAxisTheme(_rightAxis, theme);

            // The secondary axis: laid out and labelled like the
            // primary, but grids belong to the primary alone.
            HideGrid(_rightAxis);
        }

        private static void HideGrid(AxisBase axis)
        {
            axis.DrawMajorGridLines = false;
            axis.DrawMinorGridLines = false;
            axis.DrawMajorBands     = false;
        }

        // ----- view ------------------------------------------------------

        protected override void OnViewChanged()
        {
            // DensityMarkers is checked on every view change and redraw, so switching it off takes
            // effect on the next frame.
            if (!DensityMarkers)
            {
                // the last frame's marks would sit over the moving
                // signal instead of beside it
                for (int i = 0; i < _channels.Count; i++)
                    _channels[i].HideDensityMarkers();
                return;
            }

            var calc = XAxis.GetCurrentCoordinateCalculator();
            // A zero or missing width means no layout yet; dividing a window by it would produce
            // meaningless spacing.
            if (calc == null || !(calc.Size > 0))
                return;

            for (int i = 0; i < _channels.Count; i++)
            {
                _channels[i].UpdateDensityMarkers(
                    calc.VisibleMin, calc.VisibleMax, calc.Size,
                    MarkerMinPixels, MarkerSize);
            }
        }

        protected override void OnRedrawing()
        {
            // A new frame may have changed the samples even though
            // the window did not move.
            OnViewChanged();
        }

        protected override void OnDisposing()
        {
            // The hover is the only helper detached here, and only if AddHover created it.
            if (_hover != null)
                _hover.Detach();
        }
    }
}
