using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Chart.SciChartBackend
{
    /// <summary>
    /// Hover for a chart's samples: a dashed crosshair with each coordinate labelled on its
    /// axis, and a ring at the hovered point carrying its label. All annotations are added
    /// to the chart's surface and shown or hidden as the pointer moves.
    /// </summary>
    public abstract class SciChartHoverBase
    {
        /// <summary>Upper bound on the decimal places of an axis label.</summary>
        private const int MaxDecimals = 9;
        private readonly SciChartSurfaceBase _chart;
        private readonly VerticalLineAnnotation _vertical;
        private readonly HorizontalLineAnnotation _horizontal;
        private readonly CustomAnnotation _ring;
        private readonly CustomAnnotation _label;
        private readonly Ellipse _ringShape;
        private readonly TextBlock _labelText;
        private bool _enabled;
        private bool _shown;

        internal SciChartHoverBase(SciChartSurfaceBase chart, int firstDecimals, int secondDecimals)
        {
            _chart = chart;
            _firstDecimals = Bound(firstDecimals);
            _secondDecimals = Bound(secondDecimals);

            // The same dash collection is shared by both lines.
            DoubleCollection dash = new DoubleCollection { 2, 2 };
            _vertical = new VerticalLineAnnotation
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                ShowLabel = true,
                LabelPlacement = LabelPlacement.Axis,
                StrokeThickness = 1,
                StrokeDashArray = dash,
                Foreground = Brushes.White,
                IsEditable = false,
                IsHitTestVisible = false,
                IsHidden = true
            };
            _horizontal = new HorizontalLineAnnotation
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ShowLabel = true,
                LabelPlacement = LabelPlacement.Axis,
                StrokeThickness = 1,
                StrokeDashArray = dash,
                Foreground = Brushes.White,
                IsEditable = false,
                IsHitTestVisible = false,
                IsHidden = true
            };
            _ringShape = new Ellipse { Width = 12, Height = 12, StrokeThickness = 1.5 };
            _ring = new CustomAnnotation
            {
                Content = _ringShape,
                // The ring is centred on the point it anchors.
                HorizontalAnchorPoint = HorizontalAnchorPoint.Center,
                VerticalAnchorPoint = VerticalAnchorPoint.Center,
                IsEditable = false,
                IsHitTestVisible = false,
                IsHidden = true
            };
            _labelText = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(8, 0, 0, 8) };
            _label = new CustomAnnotation
            {
                Content = _labelText,
                // The name starts beside the ring and extends up to the right.
                HorizontalAnchorPoint = HorizontalAnchorPoint.Left,
                VerticalAnchorPoint = VerticalAnchorPoint.Bottom,
                IsEditable = false,
                IsHitTestVisible = false,
                IsHidden = true
            };

            AnnotationCollection annotations = chart.Surface.Annotations;
            annotations.Add(_vertical);
            annotations.Add(_horizontal);
            annotations.Add(_ring);
            annotations.Add(_label);
            chart.Surface.MouseMove += OnMouseMove;
            chart.Surface.MouseLeave += OnMouseLeave;
        }

        internal SciChartSurfaceBase Chart => _chart;

        /// <summary>
        /// A pick that lands on the same data point as the last one rebuilds nothing:
        /// every piece of the hover — the annotations, their labels, the colour
        /// — is a function of the point, so an identical point needs no work. A change
        /// of decimals forgets the point, so the labels take the new format.
        /// </summary>
        protected virtual bool SkipOnSamePoint => false;

        /// <summary>
        /// Picks the point under the cursor at most once per rendered frame, keeping only
        /// the latest pointer position in between.
        /// </summary>
        protected virtual bool PickOncePerFrame => false;

        /// <summary>Hover is off by default; turning it off hides the overlay.</summary>
        public bool IsEnabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!value) Hide();
            }
        }

        /// <summary>Decimal places of the first coordinate (time / X).</summary>
        protected int FirstDecimals
        {
            get { return _firstDecimals; }
            set { _firstDecimals = Bound(value); _shownX = double.NaN; }
        }

        /// <summary>Decimal places of the second coordinate (value / Y).</summary>
        protected int SecondDecimals
        {
            get { return _secondDecimals; }
            set { _secondDecimals = Bound(value); _shownX = double.NaN; }
        }

        internal void Detach()
        {
            _chart.Surface.MouseMove -= OnMouseMove;
            _chart.Surface.MouseLeave -= OnMouseLeave;
            // Hiding drops the pending frame handler, which keeps the static rendering event from
            // holding this hover after detach, and takes the overlay down: nothing else would now.
            Hide();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_enabled) return;
            // Any pressed button hides the overlay, so it stays out of the way during a pan, zoom
            // or drag.
            if (e.LeftButton == MouseButtonState.Pressed || e.MiddleButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
            {
                Hide();
                return;
            }
            Point p;
            if (!_chart.TryPlotPoint(e, out p)) { Hide(); return; }
            if (!PickOncePerFrame) { PickAndShow(p); return; }
            // Keep only the latest position and let the frame do the work.
            _pendingPixel = p;
            if (_pickPending) return;
            _pickPending = true;
            // Subscribing only when no pick is pending keeps the handler attached at most once.
            CompositionTarget.Rendering += OnRendering;
        }

        private void OnRendering(object sender, EventArgs e)
        {
            // The handler is removed before picking, so each queued pick runs exactly once and a
            // later move can queue the next one.
            CancelPendingPick();
            PickAndShow(_pendingPixel);
        }

        private void CancelPendingPick()
        {
            if (!_pickPending) return;
            _pickPending = false;
            CompositionTarget.Rendering -= OnRendering;
        }

        private void PickAndShow(Point p)
        {
            double x, y;
            Color color;
            string text, axisId;
            if (!TryPick(p, out x, out y, out color, out text, out axisId)) { Hide(); return; }
            // The initial NaN coordinates never compare equal, so the first pick always draws.
            if (SkipOnSamePoint && _shown && x == _shownX && y == _shownY) return;
            _shownX = x;
            _shownY = y;

            // A null axis id from the pick means the chart's default Y axis.
            string yAxis = axisId ?? _chart.YAxis.Id;
            // A frozen brush cannot change afterwards, and one brush is shared by all four
            // annotations.
            SolidColorBrush b = new SolidColorBrush(color);
            b.Freeze();
            _vertical.X1 = x;
            _vertical.Stroke = b;
            // Invariant culture keeps the format string in the "F3" form whatever the thread
            // culture is.
            _vertical.LabelTextFormatting = "F" + _firstDecimals.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _horizontal.YAxisId = yAxis;
            _horizontal.Y1 = y;
            _horizontal.Stroke = b;
            _horizontal.LabelTextFormatting = "F" + _secondDecimals.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _ring.YAxisId = yAxis;
            _ring.X1 = x;
            _ring.Y1 = y;
            _ringShape.Stroke = b;
            _label.YAxisId = yAxis;
            _label.X1 = x;
            _label.Y1 = y;
            _labelText.Text = text ?? string.Empty;
            _labelText.Foreground = b;
            Show(true);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e) { Hide(); }

        private void Hide()
        {
            // A queued pick is cancelled first, so a frame that fires after the pointer has left
            // cannot bring the overlay back.
            CancelPendingPick();
            if (!_shown) return;
            Show(false);
        }

        private void Show(bool on)
        {
            _shown = on;
            _vertical.IsHidden = !on;
            _horizontal.IsHidden = !on;
            _ring.IsHidden = !on;
            _label.IsHidden = !on;
        }

        private int _firstDecimals;
        private int _secondDecimals;

        /// <summary>Out-of-range values are clamped rather than thrown: a bad host setting must not take the chart down.</summary>
        private static int Bound(int value)
        {
            if (value < 0) return 0;
            if (value > MaxDecimals) return MaxDecimals;
            return value;
        }

        /// <summary>The latest plot pixel awaiting the per-frame pick.</summary>
        private Point _pendingPixel;
        private bool _pickPending;

        /// <summary>Resolve the plot pixel to a channel point; false hides the overlay.</summary>
        protected abstract bool TryPick(Point plotPixel, out double x, out double y, out Color color, out string label, out string yAxisId);

        private double _shownX = double.NaN;
        private double _shownY = double.NaN;
    }

    public sealed class SciChartHover : SciChartHoverBase
    {
        internal SciChartHover(SciChartTimeChart chart, System.Collections.Generic.IList<SciChartSignalChannel> channels)
            : base(chart, 3, 0)
        {
            _time = chart;
            _channels = channels;
        }

        /// <summary>Decimal places of the time label; 3 by default, bounded to the cap.</summary>
        public int TimeDecimals { get { return FirstDecimals; } set { FirstDecimals = value; } }

        /// <summary>Decimal places of the hovered channel's value label; 0 by default.</summary>
        public int ValueDecimals { get { return SecondDecimals; } set { SecondDecimals = value; } }

        protected override bool TryPick(Point plotPixel, out double x, out double y, out Color color, out string label, out string yAxisId)
        {
            x = 0; y = 0; color = new Color(); label = null; yAxisId = null;
            Point q;
            if (!Chart.TryPixelToData(plotPixel, out q)) return false;
            int best = -1;
            double by = 0, bx = 0;
            double bestDist = double.MaxValue;
            for (int i = 0; i < _channels.Count; i++)
            {
                SciChartSignalChannel c = _channels[i];
                if (c == null || !c.IsShown) continue;
                double sx, v;
                if (!c.TryGetSample(q.X, out sx, out v)) continue;
                double py;
                // A channel whose value cannot be placed on its Y axis is skipped rather than
                // failing the whole pick.
                if (!_time.TryYPixel(c.YAxisId, v, out py)) continue;
                // Only the vertical pixel distance is compared, because every channel is sampled
                // at the cursor's time; the strict test keeps the first channel on a tie.
                double d = Math.Abs(py - plotPixel.Y);
                if (d >= bestDist) continue;
                bestDist = d;
                best = i;
                bx = sx;
                by = v;
            }
            if (best < 0) return false;
            x = bx;
            y = by;
            color = _channels[best].Color;
            label = _channels[best].Label;
            yAxisId = _channels[best].YAxisId;
            return true;
        }

        private readonly SciChartTimeChart _time;
        private readonly System.Collections.Generic.IList<SciChartSignalChannel> _channels;
    }

    /// <summary>
    /// Generic hover for any XY chart: shows the sample nearest the cursor across the chart's
    /// paths, within a fixed snap distance in pixels.
    /// </summary>
    public sealed class SciChartXyHover : SciChartHoverBase
    {
        private const double MaxSnapPixels = 25;

        internal SciChartXyHover(SciChartXyChart chart, System.Collections.Generic.IList<SciChartXyPath> paths)
            : base(chart, 0, 0)
        {
            _paths = paths;
        }

        /// <summary>Neighbouring positions often snap to the same point; skipping them keeps the re-anchor from running per pixel.</summary>
        protected override bool SkipOnSamePoint { get { return true; } }

        /// <summary>
        /// One pick per frame at most: the pick below walks every sample of every visible
        /// path through <see cref="SciChartXyPath.Xs"/>/<see cref="SciChartXyPath.Ys"/>.
        /// </summary>
        protected override bool PickOncePerFrame { get { return true; } }

        /// <summary>Number of decimal places of the X coordinate; 0 to display an integer.</summary>
        public int XDecimals { get { return FirstDecimals; } set { FirstDecimals = value; } }

        /// <summary>Number of decimal places of the Y coordinate; 0 to display an integer.</summary>
        public int YDecimals { get { return SecondDecimals; } set { SecondDecimals = value; } }

        protected override bool TryPick(Point plotPixel, out double x, out double y, out Color color, out string label, out string yAxisId)
        {
            x = 0; y = 0; color = new Color(); label = null; yAxisId = null;
            SciChart.Charting.Numerics.CoordinateCalculators.ICoordinateCalculator<double> xcc = Chart.XAxis.GetCurrentCoordinateCalculator();
            SciChart.Charting.Numerics.CoordinateCalculators.ICoordinateCalculator<double> ycc = Chart.YAxis.GetCurrentCoordinateCalculator();
            if (xcc == null || ycc == null) return false;
            double spanX = xcc.VisibleMax - xcc.VisibleMin, spanY = ycc.VisibleMax - ycc.VisibleMin;
            // The negated tests also reject NaN spans and sizes, which would otherwise give NaN
            // scales.
            if (!(spanX > 0 && spanY > 0 && xcc.Size > 0) || !(ycc.Size > 0)) return false;
            double pxPerX = xcc.Size / spanX;
            double pxPerY = ycc.Size / spanY;

            double qx = xcc.GetDataValue(plotPixel.X);
            double qy = ycc.GetDataValue(plotPixel.Y);
            // Data units spanning half the snap box on each axis: the early-out below
            // drops anything outside it before paying for the distance in pixels.
            double dxMax = MaxSnapPixels / pxPerX;
            double dyMax = MaxSnapPixels / pxPerY;
            const double snapRange2 = MaxSnapPixels * MaxSnapPixels;
            int bestPath = -1, bestIndex = -1;
            double bx = 0, by = 0;
            double bestDist = double.MaxValue;
            for (int p = 0; p < _paths.Count; p++)
            {
                SciChartXyPath path = _paths[p];
                if (path == null || !path.HasPoints || !path.IsVisible) continue;
                double[] xs = path.Xs, ys = path.Ys;
                int count = path.Count;
                for (int i = 0; i < count; i++)
                {
                    // A point beyond the snap box cannot be within its radius, so the
                    // early-out is safe.
                    double dataDx = xs[i] - qx;
                    // Written in negated form so that a NaN sample fails the test and is skipped.
                    if (!(dataDx <= dxMax && dataDx >= -dxMax)) continue;
                    double dataDy = ys[i] - qy;
                    if (!(dataDy <= dyMax && dataDy >= -dyMax)) continue;
                    double ddx = dataDx * pxPerX, ddy = dataDy * pxPerY;
                    double dist = ddx * ddx + ddy * ddy;
                    // Distances are compared squared, against 25² = 625, which avoids a square
                    // root. The strict >= keeps the first of equally near points.
                    if (dist > snapRange2 || dist >= bestDist) continue;
                    bestDist = dist;
                    bestPath = p;
                    bestIndex = i;
                    bx = xs[i];
                    by = ys[i];
                }
            }
            if (bestPath < 0) return false;
            x = bx;
            y = by;
            color = _paths[bestPath].Color;
            label = _paths[bestPath].Label;
            // Append the point's own text after the series name, when the point has one.
            string ptxt = _paths[bestPath].PointLabel != null ? _paths[bestPath].PointLabel(bestIndex) : null;
            // Without a series name, the point text stands alone.
            if (!string.IsNullOrEmpty(ptxt)) label = string.IsNullOrEmpty(label) ? ptxt : label + " · " + ptxt;
            return true;
        }

        private readonly System.Collections.Generic.IList<SciChartXyPath> _paths;
    }

    /// <summary>
    /// Keeps one data unit the same number of pixels on both axes, whatever the plot
    /// aspect ratio. Each axis remembers the range it was meant to show; where that range
    /// would be drawn at a larger scale than the other axis allows, it is widened around
    /// its own middle.
    /// </summary>
    internal sealed class SciChartIsometricViewport
        : SciChart.Charting.ViewportManagers.DefaultViewportManager
    {
        private bool _isometric;
        private SciChart.Data.Model.IRange _intendedX;
        private SciChart.Data.Model.IRange _intendedY;
        private SciChart.Data.Model.IRange _shownX;
        private SciChart.Data.Model.IRange _shownY;

        public bool Isometric
        {
            get { return _isometric; }
            set
            {
                if (_isometric == value) return;
                _isometric = value;
                // A fresh anchoring: nothing computed before the flag changed holds under it.
                _intendedX = _intendedY = _shownX = _shownY = null;
            }
        }

        protected override SciChart.Data.Model.IRange OnCalculateNewXRange(SciChart.Charting.Visuals.Axes.IAxis xAxis)
        {
            // Everything below runs only while isometric; otherwise the range the base manager
            // computed is passed through unchanged.
            SciChart.Data.Model.IRange computed = base.OnCalculateNewXRange(xAxis);
            if (!_isometric) return computed;
            SciChart.Charting.Visuals.Axes.IAxis yAxis = OtherAxis(xAxis, false);
            if (yAxis == null || !IsNumeric(computed)) return computed;

            // A new X extent becomes the intended one unless it is only the extent last shown.
            if (_intendedX == null || !Same(computed, _shownX)) _intendedX = computed;

            // The Y axis' current extent is taken up likewise, unless it is the one last shown.
            SciChart.Data.Model.IRange offered = yAxis.VisibleRange;
            // The Y extent is read from the axis here because X is calculated without a Y pass;
            // the same echo test keeps a shown Y from becoming the intended one.
            if (IsNumeric(offered) && (_intendedY == null || !Same(offered, _shownY)))
                _intendedY = offered;
            SciChart.Data.Model.IRange yNow = _intendedY ?? offered;

            // When no isometric range can be formed (zero or negative span, an axis under one
            // pixel), the plain computed range is shown.
            _shownX = Show(_intendedX, xAxis.ActualWidth, yNow, yAxis.ActualHeight) ?? computed;
            return _shownX;
        }

        protected override SciChart.Data.Model.IRange OnCalculateNewYRange(SciChart.Charting.Visuals.Axes.IAxis yAxis, SciChart.Charting.Services.RenderPassInfo renderPassInfo)
        {
            SciChart.Data.Model.IRange computed = base.OnCalculateNewYRange(yAxis, renderPassInfo);
            if (!_isometric) return computed;
            SciChart.Charting.Visuals.Axes.IAxis xAxis = OtherAxis(yAxis, true);
            if (xAxis == null || !IsNumeric(computed)) return computed;

            // As on X, an extent equal to the last shown Y is an echo and keeps the earlier
            // intended Y.
            if (_intendedY == null || !Same(computed, _shownY)) _intendedY = computed;

            SciChart.Data.Model.IRange xNow = _intendedX ?? xAxis.VisibleRange;
            _shownY = Show(_intendedY, yAxis.ActualHeight, xNow, xAxis.ActualWidth) ?? computed;

            // If the new Y extent changes what X should show, ask the surface for another pass.
            if (_intendedX != null)
            {
                SciChart.Data.Model.IRange x = Show(_intendedX, xAxis.ActualWidth, _intendedY, yAxis.ActualHeight);
                if (x != null && !Same(x, _shownX) && yAxis.ParentSurface is SciChart.Charting.Visuals.ISciChartSurface s)
                    s.InvalidateElement();
            }
            return _shownY;
        }

        /// <summary>
        /// The range to show on the axis whose <paramref name="pixels"/> the
        /// <paramref name="intended"/> range is to be shown in, while the
        /// other axis holds the <paramref name="otherIntended"/> range in
        /// <paramref name="otherPixels"/>. The intended range is kept where its scale does
        /// not exceed the other axis'; past that it is widened around its own middle.
        /// </summary>
        private static SciChart.Data.Model.IRange Show(
            SciChart.Data.Model.IRange intended, double pixels,
            SciChart.Data.Model.IRange otherIntended, double otherPixels)
        {
            // Null means no isometric range can be formed, and callers fall back to the computed
            // range.
            if (intended == null || otherIntended == null || pixels < 1 || otherPixels < 1)
                return null;
            double a = Convert.ToDouble(intended.Min), b = Convert.ToDouble(intended.Max);
            double other = Convert.ToDouble(otherIntended.Max) - Convert.ToDouble(otherIntended.Min);
            double span = b - a;
            // The negated tests also reject NaN spans.
            if (!(span > 0) || !(other > 0)) return null;
            // Scale is pixels per data unit. For example, 400 px over a span of 10 gives 40, while
            // the other axis at 200 px over 20 gives 10.
            double scale = pixels / span, otherScale = otherPixels / other;

            // Compared with a small relative tolerance.
            if (scale <= otherScale * (1.0 + 1e-9)) return new SciChart.Data.Model.DoubleRange(a, b);
            // Widened to the other axis' scale around the middle. With the numbers above, half =
            // 400 / 10 / 2 = 20 and the middle is 5, which gives -15..25: 400 px over 40 is 10 px
            // per unit.
            double half = pixels / otherScale / 2;
            double middle = (a + b) / 2;
            return new SciChart.Data.Model.DoubleRange(middle - half, middle + half);
        }

        private static bool Same(SciChart.Data.Model.IRange a, SciChart.Data.Model.IRange b)
        {
            if (a == null || b == null) return false;
            double aMin = Convert.ToDouble(a.Min), aMax = Convert.ToDouble(a.Max);
            double bMin = Convert.ToDouble(b.Min), bMax = Convert.ToDouble(b.Max);
            // The tolerance is relative to the larger span, so it works the same at any magnitude;
            // two null ranges never count as the same.
            double tolerance = Math.Max(Math.Abs(aMax - aMin), Math.Abs(bMax - bMin)) * 1e-9;
            return Math.Abs(aMin - bMin) <= tolerance && Math.Abs(aMax - bMax) <= tolerance;
        }

        private static bool IsNumeric(SciChart.Data.Model.IRange range)
        {
            // Non-numeric ranges, such as date ranges, are left to the base manager.
            return range != null && range.Min is IConvertible && range.Max is IConvertible;
        }

        private static SciChart.Charting.Visuals.Axes.IAxis OtherAxis(SciChart.Charting.Visuals.Axes.IAxis axis, bool wantX)
        {
            if (!(axis.ParentSurface is SciChart.Charting.Visuals.ISciChartSurface surface)) return null;
            return wantX ? surface.XAxis : surface.YAxis;
        }
    }
}
