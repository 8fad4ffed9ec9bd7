/*
 * Plane chart built on a SciChart surface base: the constructor installs an isometric viewport
 * manager, and the Add methods create series or annotations and return wrappers around them.
 * Vector layers, vector fields and paths are kept in lists so that base-class hooks can fan out to
 * them. Redraws flush the layers, theme changes restyle the guides, layers and fields, plot-area
 * changes push insets to the fields, and view changes notify the layers. Clicks become a Clicked
 * event whose Handled flag is returned to the base. TryGetView reads the axis coordinate
 * calculators to derive the visible ranges and a pixels-per-unit scale.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Chart.SciChartBackend {
    /// <summary>
    /// Plane chart: zero guides, an optional square-zoom viewport, vector layers, arrow fields,
    /// polylines, point markers and hover readout.
    /// </summary>
    public sealed class SciChartXyChart : SciChartSurfaceBase {
        /// <summary>
        /// Installed as the surface's viewport manager in the constructor; SetSquareZoomOut toggles
        /// its Isometric flag.
        /// </summary>
        readonly SciChartIsometricViewport _viewport;
        readonly List<SciChartVectorLayer> _layers = new List<SciChartVectorLayer>();
        readonly List<SciChartVectorField> _fields = new List<SciChartVectorField>();
        /// <summary>
        /// The same list instance is handed to the hover, so paths added after AddHover are also
        /// seen by it.
        /// </summary>
        readonly List<SciChartXyPath> _paths = new List<SciChartXyPath>();
        /// <summary>
        /// Created lazily by AddHover; there is at most one per chart, and it is detached when the
        /// chart is disposed.
        /// </summary>
        SciChartXyHover _hover;

        VerticalLineAnnotation _originX;
        HorizontalLineAnnotation _originY;
        /// <summary>
        /// Non-null only after AddOriginGuides, which is how OnThemeApplied decides whether the
        /// guides need recoloring.
        /// </summary>
        ChartLineStyle _guideStyle;

        internal SciChartXyChart() {
            _viewport = new SciChartIsometricViewport();
            Surface.ViewportManager = _viewport;
            ApplyModifiers();
        }

        public event EventHandler<ChartClickEventArgs> Clicked;

        // On keeps the square aspect-preserving zoom out (isometric); off lets the two axes
        // zoom independently.
        public void SetSquareZoomOut(bool on) {
            _viewport.Isometric = on;
            // Requests a redraw so the new zoom mode takes effect.
            Surface.InvalidateElement();
        }

        /// <summary>
        /// Same effect as SetSquareZoomOut: square units and square zoom-out share the one
        /// isometric flag.
        /// </summary>
        public void SetSquareUnits(bool on) {
            SetSquareZoomOut(on);
        }

        public void AddOriginGuides(ChartLineStyle style) {
            // The guides are created only once; later calls return without adopting the new style.
            if (_originX != null) return;
            _guideStyle = style;
            // Stretched lines through the data origin, drawn below the chart.
            _originX = new VerticalLineAnnotation {
                X1 = 0.0,
                VerticalAlignment = VerticalAlignment.Stretch,
                AnnotationCanvas = AnnotationCanvas.BelowChart,
                IsEditable = false,
                IsHitTestVisible = false,
            };
            _originY = new HorizontalLineAnnotation {
                Y1 = 0.0,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                AnnotationCanvas = AnnotationCanvas.BelowChart,
                IsEditable = false,
                IsHitTestVisible = false,
            };
            Surface.Annotations.Add(_originX);
            Surface.Annotations.Add(_originY);
            // Runs after both annotations exist, because ApplyGuideStyle styles both lines.
            ApplyGuideStyle();
        }

        public SciChartVectorLayer AddVectorLayer() {
            var layer = new SciChartVectorLayer(this, Surface);
            // A layer added after a theme was applied gets that theme now, since OnThemeApplied
            // only reaches layers already in the list.
            if (CurrentTheme != null) layer.ApplyTheme(CurrentTheme);
            _layers.Add(layer);
            return layer;
        }

        public SciChartVectorField AddVectorField() {
            var rs = new VectorFieldRenderableSeries();
            Surface.RenderableSeries.Add(rs);
            var field = new SciChartVectorField(rs, SetSideElement);
            if (CurrentTheme != null) field.ApplyTheme(CurrentTheme);
            _fields.Add(field);
            return field;
        }

        public SciChartXyPath AddPath(ChartLineStyle style) {
            var rs = new FastLineRenderableSeries();
            Surface.RenderableSeries.Add(rs);
            // Paths are not themed; their look comes only from the style passed in here.
            var path = new SciChartXyPath(rs, style);
            _paths.Add(path);
            return path;
        }

        public SciChartPointMarker AddMarker(ChartMarkerStyle style) {
            var annotation = new CustomAnnotation();
            Surface.Annotations.Add(annotation);
            // Markers are not tracked, so theme and view hooks never reach them.
            return new SciChartPointMarker(annotation, style);
        }

        public SciChartXyHover AddHover() {
            // Repeated calls return the same instance.
            if (_hover == null) _hover = new SciChartXyHover(this, _paths);
            return _hover;
        }

        protected override void OnRedrawing() {
            // Every layer is flushed before each redraw, in the order the layers were added.
            for (int i = 0; i < _layers.Count; i++) _layers[i].Flush();
        }

        protected override void OnDisposing() {
            if (_hover != null) _hover.Detach();
        }

        protected override void OnThemeApplied(ChartTheme theme) {
            if (_guideStyle != null) {
                // The theme replaces only the color; the width and dashing of the earlier guide
                // style are kept.
                _guideStyle = new ChartLineStyle(theme.Guide, _guideStyle.Width, _guideStyle.Dashed);
                ApplyGuideStyle();
            }
            for (int i = 0; i < _layers.Count; i++) _layers[i].ApplyTheme(theme);
            for (int i = 0; i < _fields.Count; i++) _fields[i].ApplyTheme(theme);
        }

        protected override void OnPlotAreaChanged(double top, double bottom) {
            for (int i = 0; i < _fields.Count; i++) _fields[i].SetPlotInsets(top, bottom);
        }

        protected override void OnViewChanged() {
            for (int i = 0; i < _layers.Count; i++) _layers[i].OnViewChanged();
        }

        internal override bool OnPointerClicked(double x, double y, bool control) {
            var handler = Clicked;
            // With no subscribers, the click is reported as unhandled.
            if (handler == null) return false;
            var args = new ChartClickEventArgs(x, y, control);
            handler(this, args);
            return args.Handled;
        }

        // Screen pixels per math unit, based on the larger axis scale.
        // Consumers needing per-axis mapping use TryGetView instead.
        internal double PixelsPerUnit() {
            double xMin, xMax, yMin, yMax, ppu;
            // Returns 0 when TryGetView fails, for example before layout or when a range is empty.
            return TryGetView(out xMin, out xMax, out yMin, out yMax, out ppu) ? ppu : 0.0;
        }

        internal bool TryGetView(out double xMin, out double xMax, out double yMin, out double yMax, out double pixelsPerUnit) {
            // Outputs are zeroed first, so every false return leaves defined values.
            xMin = xMax = yMin = yMax = pixelsPerUnit = 0.0;
            var xc = XAxis.GetCurrentCoordinateCalculator();
            var yc = YAxis.GetCurrentCoordinateCalculator();
            if (xc == null || yc == null) return false;

            xMin = xc.VisibleMin; xMax = xc.VisibleMax;
            yMin = yc.VisibleMin; yMax = yc.VisibleMax;
            double rangeX = xMax - xMin, rangeY = yMax - yMin;
            // The negated form also rejects NaN ranges and sizes, because comparisons with NaN are
            // false.
            if (!(rangeX > 0 && rangeY > 0 && xc.Size > 0 && yc.Size > 0)) return false;

            // Example: 800 px over an x range of 10 gives 80, and 400 px over a y range of 8 gives
            // 50, so the result is 80.
            pixelsPerUnit = Math.Max(xc.Size / rangeX, yc.Size / rangeY);
            return true;
        }

        void ApplyGuideStyle() {
            // Returns quietly before the guides exist; _originY is created together with _originX,
            // so checking one is enough.
            if (_originX == null || _guideStyle == null) return;
            var brush = Frozen(_guideStyle.Color);
            // Dashed guides use a 4, 4 dash pattern; otherwise null clears any earlier dash.
            var dash = _guideStyle.Dashed ? new DoubleCollection { 4.0, 4.0 } : null;
            _originX.Stroke = brush;
            _originX.StrokeThickness = _guideStyle.Width;
            _originX.StrokeDashArray = dash;
            _originY.Stroke = brush;
            _originY.StrokeThickness = _guideStyle.Width;
            _originY.StrokeDashArray = dash;
        }
    }
}
