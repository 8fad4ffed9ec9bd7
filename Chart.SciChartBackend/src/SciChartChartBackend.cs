using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SciChart.Charting;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;
using SciChart.Drawing.VisualXcceleratorRasterizer;

namespace Chart.SciChartBackend
{
    // The visible axis ranges together with the plot's size in pixels.
    public sealed class ChartAxisView
    {
        public ChartAxisView(double xMin, double xMax, double yMin, double yMax,
            double pixelWidth, double pixelHeight)
        {
            XMin = xMin; XMax = xMax; YMin = yMin; YMax = yMax;
            PixelWidth = pixelWidth; PixelHeight = pixelHeight;
        }
        public double XMin { get; }
        public double XMax { get; }
        public double YMin { get; }
        public double YMax { get; }
        public double PixelWidth { get; }
        public double PixelHeight { get; }

        // Pixel mapping is unavailable until the surface has measured itself.
        public bool IsUsable => PixelWidth > 0 && PixelHeight > 0
            && XMax > XMin && YMax > YMin;
    }

    // A pointer event over the plot, in axis data coordinates.
    public sealed class ChartPointerEventArgs : EventArgs
    {
        public ChartPointerEventArgs(double x, double y)
        {
            X = x; Y = y;
        }
        public double X { get; }
        public double Y { get; }
    }

    // A click over the plot, in axis data coordinates.
    public sealed class ChartClickEventArgs : EventArgs
    {
        public ChartClickEventArgs(double x, double y, bool control)
        {
            X = x; Y = y; Control = control;
        }
        public double X { get; }
        public double Y { get; }

        // Ctrl was held.
        public bool Control { get; }
        public bool Handled { get; set; }
    }

    // The rendering pick: renderer and anti-aliasing.
    public sealed class ChartRenderOptions
    {
        public ChartRenderer Renderer { get; set; } = ChartRenderer.GpuAuto;
        public ChartAntiAliasing AntiAliasing { get; set; } = ChartAntiAliasing.Msaa4x;

        // Whether the picked renderer runs on the GPU.
        public bool IsGpu => Renderer == ChartRenderer.GpuDirectX11
            || Renderer == ChartRenderer.GpuAuto
            || Renderer == ChartRenderer.GpuDirectX9;

        /// <summary>
        /// The copy is independent, so changing it leaves the original options untouched.
        /// </summary>
        public ChartRenderOptions Clone() => new ChartRenderOptions
        {
            Renderer = Renderer,
            AntiAliasing = AntiAliasing,
        };

        // Unknown or missing settings keep the defaults (GPU auto,
        // MSAA 4x) rather than failing the whole call.
        public static ChartRenderOptions Parse(string renderer, string antiAliasing)
        {
            var o = new ChartRenderOptions();
            // TryParse also accepts numeric strings; IsDefined rejects numbers naming no member,
            // so they keep the default too.
            if (Enum.TryParse(renderer, out ChartRenderer r) && Enum.IsDefined(typeof(ChartRenderer), r))
                o.Renderer = r;
            if (Enum.TryParse(antiAliasing, out ChartAntiAliasing a) && Enum.IsDefined(typeof(ChartAntiAliasing), a))
                o.AntiAliasing = a;
            return o;
        }
    }

    // What the engine actually runs on.
    public sealed class ChartEngineState
    {
        internal ChartEngineState(bool isGpuRunning, string directX,
            ChartAntiAliasing antiAliasing)
        {
            IsGpuRunning = isGpuRunning;
            DirectX = directX;
            AntiAliasing = antiAliasing;
        }

        // The GPU context is up.
        public bool IsGpuRunning { get; }

        // The DirectX version in use.
        public string DirectX { get; }

        // The effective anti-aliasing level.
        public ChartAntiAliasing AntiAliasing { get; }
    }

    // Creates the charts, each with the host's rendering pick applied.
    public sealed class SciChartChartBackend
    {
        private readonly ChartRenderOptions _options;

        public SciChartChartBackend(ChartRenderOptions options)
        {
            // A copy, so later changes to the host's options don't reach charts made here.
            _options = options.Clone();

            // The engine is one per process: its DirectX version and anti-aliasing are set once,
            // before any GPU surface draws. Both anti-aliasing enums name the same levels.
            if (_options.IsGpu)
            {
                VisualXcceleratorEngine.RestartEngine(new VxRenderSettings
                {
                    DirectXMode = ToDirectX(_options.Renderer),
                    FullScreenAntiAliasingMode = (FullScreenAntiAliasingMode)Enum.Parse(
                        typeof(FullScreenAntiAliasingMode), _options.AntiAliasing.ToString(), true),
                });
            }
        }

        // What the engine reports it runs on.
        public ChartEngineState EngineState => new ChartEngineState(
            VisualXcceleratorEngine.IsRunning,
            VisualXcceleratorEngine.DirectXMode.ToString(),
            (ChartAntiAliasing)Enum.Parse(typeof(ChartAntiAliasing),
                VisualXcceleratorEngine.AntiAliasingMode.ToString(), true));

        public SciChartTimeChart CreateTimeChart()
        {
            var chart = new SciChartTimeChart();
            chart.ApplyRenderer(_options);
            return chart;
        }

        public SciChartXyChart CreateXyChart()
        {
            var chart = new SciChartXyChart();
            chart.ApplyRenderer(_options);
            return chart;
        }

        public SciChartTimeScrollbar CreateTimeScrollbar()
        {
            // Its own surface is never shown, so it holds no GPU context.
            var scrollbar = new SciChartTimeScrollbar();
            scrollbar.DetachGpu();
            return scrollbar;
        }

        private static DirectXMode ToDirectX(ChartRenderer renderer)
        {
            switch (renderer)
            {
                case ChartRenderer.GpuDirectX11:
                    return DirectXMode.DirectX11;
                case ChartRenderer.GpuDirectX9:
                    return DirectXMode.DirectX9c;
                default:
                    return DirectXMode.AutoDetect;
            }
        }
    }

    // The chart colour palette.
    public sealed class ChartTheme
    {
        public Color Figure { get; set; }
        public Color DataArea { get; set; }
        public Color Axis { get; set; }
        public Color Grid { get; set; }
        public Color Line { get; set; }
        public Color Accent { get; set; }
        public Color Guide { get; set; }
        public Color MinorGrid { get; set; }
        public Color Highlight { get; set; }
        public Color Marker { get; set; }
    }

    // A series stroke: color, width and dash.
    public sealed class ChartLineStyle
    {
        public ChartLineStyle(Color color, double width, bool dashed)
        {
            Color = color;
            Width = width;
            Dashed = dashed;
        }
        public Color Color { get; }
        public double Width { get; }
        public bool Dashed { get; }
    }

    // A horizontal reference level and its stroke.
    public sealed class ChartLevel
    {
        public ChartLevel(double value, ChartLineStyle style)
        {
            Value = value;
            Style = style;
        }
        public double Value { get; }
        public ChartLineStyle Style { get; }
    }

    // The look of a point marker.
    public sealed class ChartMarkerStyle
    {
        public ChartMarkerStyle(Color color, double size, ChartMarkerShape shape)
        {
            Color = color;
            Size = size;
            Shape = shape;
        }
        public Color Color { get; }
        public double Size { get; }
        public ChartMarkerShape Shape { get; }
    }

    // One point marker: its data position, color, shape and whether it is
    // emphasized.
    public struct ChartPointMarker
    {
        public ChartPointMarker(double x, double y, Color color,
            ChartMarkerShape shape, bool emphasized)
        {
            X = x;
            Y = y;
            Color = color;
            Shape = shape;
            Emphasized = emphasized;
        }
        public double X { get; }
        public double Y { get; }
        public Color Color { get; }
        public ChartMarkerShape Shape { get; }
        public bool Emphasized { get; }
    }

    // One arrow element: tail at (X,Y), data-unit direction; LabelX/LabelY is
    // its number label's anchor.
    public struct ChartVectorMarker
    {
        public ChartVectorMarker(int group, double x, double y, double dirX,
            double dirY, double labelX, double labelY, int number)
        {
            Group = group;
            X = x;
            Y = y;
            DirX = dirX;
            DirY = dirY;
            LabelX = labelX;
            LabelY = labelY;
            Number = number;
        }
        public int Group { get; }
        public double X { get; }
        public double Y { get; }
        public double DirX { get; }
        public double DirY { get; }
        public double LabelX { get; }
        public double LabelY { get; }
        public int Number { get; }
    }

    // The chart view settings shared by the surfaces.
    public sealed class ChartViewOptions
    {
        public const double DefaultLineWidth = 1.0;
        public const double MinLineWidth = 0.5;
        public const double MaxLineWidth = 5.0;

        public const int MinDecimals = 0;
        public const int MaxDecimals = 9;
        public const int DefaultDecimals = 5;

        public double LineWidth { get; set; } = DefaultLineWidth;

        // The cursor readout's decimals.
        public int CursorDecimals { get; set; } = DefaultDecimals;

        // The hover coordinate readout's decimals.
        public int HoverDecimals { get; set; } = DefaultDecimals;

        // The wave grid readout's decimals.
        public int WaveGridDecimals { get; set; } = DefaultDecimals;

        /// <summary>
        /// The copy is independent, so changing it leaves the original options untouched.
        /// </summary>
        public ChartViewOptions Clone() => new ChartViewOptions
        {
            LineWidth = LineWidth,
            CursorDecimals = CursorDecimals,
            HoverDecimals = HoverDecimals,
            WaveGridDecimals = WaveGridDecimals,
        };

        /// <summary>
        /// Clamps into 0..9, so -3 becomes 0 and 12 becomes 9.
        /// </summary>
        public static int ClampDecimals(int value)
        {
            if (value < MinDecimals)
                return MinDecimals;
            if (value > MaxDecimals)
                return MaxDecimals;
            return value;
        }

        /// <summary>
        /// Clamps into 0.5..5.0 pixels. A NaN input fails both comparisons and is returned
        /// unchanged.
        /// </summary>
        public static double ClampLineWidth(double value)
        {
            if (value < MinLineWidth)
                return MinLineWidth;
            if (value > MaxLineWidth)
                return MaxLineWidth;
            return value;
        }
    }

    // A circular arc flattened into line segments, with a finer tolerance
    // inside an optional region of interest.
    internal static class SciChartArcFlattener
    {
        public const int MaxSegments = 4096;
        private const int MinSegmentsPerTurn = 8;

        // Flatten the arc cx + r*cos(start + sweep*u), cy + r*sin(start + sweep*u),
        // u from 0 to 1. With a fine region set, vertices outside it are generated
        // from the coarse tolerance.
        public static void Append(PointBuffer buffer, double cx, double cy, double radius,
            double startDeg, double sweepDeg, double fineTolerance, double coarseTolerance,
            Rect? fineRegion)
        {
            // Written as a negated test so a NaN radius also falls here; a degenerate arc becomes
            // its center point.
            if (!(radius > 0))
            {
                buffer.Add(cx, cy);
                return;
            }

            // Normalize to a positive sweep, clamped at a full turn.
            double start = sweepDeg < 0 ? startDeg + sweepDeg : startDeg;
            double magnitude = Math.Min(Math.Abs(sweepDeg), 360.0);

            // Segments returns MaxSegments + 1 when the cap would be exceeded, so this test is
            // true exactly when the fine tolerance fits within the cap; without a fine region the
            // cap is simply applied in AppendRange.
            if (fineRegion == null || Segments(radius, magnitude, fineTolerance) <= MaxSegments)
            {
                AppendRange(buffer, cx, cy, radius, start, magnitude,
                    Segments(radius, magnitude, fineTolerance), skipFirst: false);
                return;
            }

            // The fine tolerance needs more than MaxSegments vertices: confine it
            // to the angular window of the arc inside the region, coarse outside.
            var windows = new List<double>(4);
            if (!AngularWindow(cx, cy, radius, start, magnitude, fineRegion.Value, windows))
            {
                // The arc misses the region: coarse throughout.
                AppendRange(buffer, cx, cy, radius, start, magnitude,
                    Segments(radius, magnitude, coarseTolerance), skipFirst: false);
                return;
            }

            // Knots are the arc's ends plus each window's bounds, all in degrees relative to
            // start; sorting turns them into consecutive pieces that each get one tolerance.
            var knots = new List<double>(6) { 0, magnitude };
            knots.AddRange(windows);
            knots.Sort();

            bool first = true;
            for (int i = 0; i + 1 < knots.Count; i++)
            {
                double a = knots[i];
                double b = knots[i + 1];
                // Pieces of zero length arise when a window bound coincides with 0 or the sweep;
                // they would only repeat a vertex.
                if (b - a <= 1e-12)
                    continue;

                // The midpoint decides a piece's tolerance because a piece lies wholly inside or
                // wholly outside the windows, and its ends sit on window bounds where the test is
                // ambiguous.
                double midpoint = (a + b) * 0.5;
                double tolerance = InWindows(midpoint, windows) ? fineTolerance : coarseTolerance;
                // Every piece after the first skips its first vertex, which equals the previous
                // piece's last, so the polyline carries no duplicate points.
                AppendRange(buffer, cx, cy, radius, start + a, b - a,
                    Segments(radius, b - a, tolerance), skipFirst: !first);
                first = false;
            }
        }

        // Segment count holding the sagitta within tolerance, at least eight
        // per full turn.
        public static int Segments(double radius, double sweepDeg, double tolerance)
        {
            double theta = sweepDeg * Math.PI / 180.0;
            // Minimum count of eight per full turn, rounded up and never below one: a 90 degree
            // sweep gets at least 2 segments, a 10 degree sweep at least 1.
            int floor = Math.Max(1, (int)Math.Ceiling(sweepDeg / 360.0 * MinSegmentsPerTurn));

            // A non-positive or NaN tolerance or radius cannot bound the error, so the cap is
            // used.
            if (!(tolerance > 0) || !(radius > 0))
                return MaxSegments;

            double eps = tolerance / radius;

            // Angular step from the sagitta bound, with the small-angle form for
            // tiny ratios, capped at a quarter turn.
            double dt;
            // A tolerance at least as large as the radius would allow any step, so the step is
            // held at a quarter turn.
            if (eps >= 1.0)
                dt = Math.PI / 2;
            else if (eps < 1e-4)
                dt = Math.Sqrt(8.0 * eps);
            else
            {
                // The sagitta of a chord spanning angle dt is r * (1 - cos(dt / 2)); solving for a
                // sagitta equal to the tolerance gives this step. With r = 100 and tolerance 0.01,
                // eps = 1e-4 and dt is about 0.0283 rad, so a full turn needs 223 segments.
                dt = 2.0 * Math.Acos(1.0 - eps);
                if (dt > Math.PI / 2) dt = Math.PI / 2;
            }

            // Guards a zero step, which the small-angle form yields for a vanishing eps and which
            // would divide to infinity below.
            if (!(dt > 0))
                return MaxSegments;

            // Ceiling, not round: no chord may exceed the bound. Tested before the
            // cast - a tiny step makes the quotient overflow the Int32 cast.
            double steps = Math.Ceiling(theta / dt);
            if (steps > MaxSegments)
                return MaxSegments + 1; // distinguishes "needs the cap" from "equals the cap"

            return Math.Max(floor, (int)steps);
        }

        // Vertices start..start+sweep at the segment count's fixed angular step,
        // skipping the first (already emitted), ending at exactly start + sweep.
        private static void AppendRange(PointBuffer buffer, double cx, double cy,
            double radius, double startDeg, double sweepDeg, int segments, bool skipFirst)
        {
            // Segments may hand back MaxSegments + 1 as a marker; it is clamped here so no range
            // ever emits more than MaxSegments + 1 vertices.
            if (segments > MaxSegments) segments = MaxSegments;
            if (segments < 1) segments = 1;

            double start = startDeg * Math.PI / 180.0;
            double sweep = sweepDeg * Math.PI / 180.0;

            for (int i = skipFirst ? 1 : 0; i <= segments; i++)
            {
                // The angle is computed from i each time rather than accumulated, so rounding does
                // not drift and i == segments lands exactly on the end angle.
                double theta = start + sweep * i / segments;
                buffer.Add(cx + radius * Math.Cos(theta), cy + radius * Math.Sin(theta));
            }
        }

        // The angular windows within [0, sweep] where the arc can lie inside the
        // region, from the angles under which the region's corners are seen
        // from the center.
        //
        // Returns false when the radial band [dmin, dmax] misses the radius or
        // no window remains.
        private static bool AngularWindow(double cx, double cy, double radius,
            double start, double sweep, Rect region, List<double> windows)
        {
            // Clamping the center into the region gives the region's nearest point to it; dmin is
            // zero when the center is inside.
            double nx = Math.Max(region.Left, Math.Min(cx, region.Right));
            double ny = Math.Max(region.Top, Math.Min(cy, region.Bottom));
            double dmin = Hypot(nx - cx, ny - cy);

            // The farthest point of a rectangle from any point is one of its corners, so dmax is
            // the largest corner distance.
            double dmax = 0;
            dmax = Math.Max(dmax, Hypot(region.Left - cx, region.Top - cy));
            dmax = Math.Max(dmax, Hypot(region.Right - cx, region.Top - cy));
            dmax = Math.Max(dmax, Hypot(region.Left - cx, region.Bottom - cy));
            dmax = Math.Max(dmax, Hypot(region.Right - cx, region.Bottom - cy));

            // A circle closer than the nearest point or farther than the farthest corner cannot
            // touch the region.
            if (radius < dmin || radius > dmax)
                return false;

            if (dmin <= 0)
            {
                // The center lies in the region: the whole sweep counts.
                windows.Add(0);
                windows.Add(sweep);
                return true;
            }

            // Corner angles are measured relative to the direction of the region's center. Seen
            // from a center outside the rectangle, the region spans less than 180 degrees, so
            // wrapping each relative angle into (-180, 180] keeps the span contiguous.
            double mid = Math.Atan2(region.Y + region.Height * 0.5 - cy,
                region.X + region.Width * 0.5 - cx) * 180.0 / Math.PI;

            // Starting lo and hi at zero keeps the center direction inside the span, so lo <= 0 <=
            // hi.
            double lo = 0, hi = 0;
            Corner(region.Left, region.Top, cx, cy, mid, ref lo, ref hi);
            Corner(region.Right, region.Top, cx, cy, mid, ref lo, ref hi);
            Corner(region.Left, region.Bottom, cx, cy, mid, ref lo, ref hi);
            Corner(region.Right, region.Bottom, cx, cy, mid, ref lo, ref hi);

            // This is the full angular span hi - lo, measured from the lowest corner angle mid +
            // lo.
            double halfWidth = hi - lo;
            // The span start is taken relative to the arc's start and wrapped into [0, 360).
            double relStart = Normalize360(mid + lo - start);

            // The window appears at relStart and relStart - 360, each clipped
            // to the arc's own extent.
            Clip(relStart, relStart + halfWidth, sweep, windows);
            // A span that begins near 360 wraps past the arc's start. For example, with relStart
            // 350 and span 30, the second copy -10..20 clips to 0..20 and covers the part after
            // the wrap.
            Clip(relStart - 360, relStart - 360 + halfWidth, sweep, windows);
            // Both copies may clip away when the arc's sweep ends before the window starts.
            return windows.Count > 0;
        }

        private static void Corner(double x, double y, double cx, double cy,
            double mid, ref double lo, ref double hi)
        {
            double angle = Math.Atan2(y - cy, x - cx) * 180.0 / Math.PI;
            double rel = angle - mid;
            while (rel > 180) rel -= 360;
            while (rel <= -180) rel += 360;
            if (rel < lo) lo = rel;
            if (rel > hi) hi = rel;
        }

        private static void Clip(double a, double b, double sweep,
            List<double> windows)
        {
            // Windows are clipped to the arc's own extent [0, sweep]; an empty result adds
            // nothing, so entries always come in start/end pairs.
            a = Math.Max(a, 0);
            b = Math.Min(b, sweep);
            if (b <= a) return;
            windows.Add(a);
            windows.Add(b);
        }

        private static bool InWindows(double t, List<double> windows)
        {
            // Windows are stored flat as start/end pairs, hence the step of two.
            for (int i = 0; i + 1 < windows.Count; i += 2)
            {
                if (t >= windows[i] && t <= windows[i + 1])
                    return true;
            }
            return false;
        }

        private static double Normalize360(double deg)
        {
            // The C# remainder keeps the sign of the dividend, so negative inputs need the extra
            // 360: -30 becomes 330.
            deg %= 360;
            return deg < 0 ? deg + 360 : deg;
        }

        private static double Hypot(double dx, double dy) =>
            Math.Sqrt(dx * dx + dy * dy);
    }

    // A grow-on-demand coordinate list with a NaN-separated break.
    internal sealed class PointBuffer
    {
        private double[] _xs = new double[1024];
        private double[] _ys = new double[1024];

        public int Count { get; private set; }

        public void Clear() => Count = 0;

        public void Add(double x, double y)
        {
            // Capacity doubles, 1024 then 2048 and so on, so repeated adds cost amortized constant
            // time.
            if (Count == _xs.Length)
            {
                Array.Resize(ref _xs, _xs.Length * 2);
                Array.Resize(ref _ys, _ys.Length * 2);
            }
            _xs[Count] = x;
            _ys[Count] = y;
            Count++;
        }

        public void Break()
        {
            // No break is written into an empty buffer or right after another break, so breaks
            // never lead or double up.
            if (Count == 0 || double.IsNaN(_xs[Count - 1]))
                return;
            Add(double.NaN, double.NaN);
        }

        public void CopyOut(out double[] xs, out double[] ys)
        {
            int count = Count;
            // A trailing break is dropped; only the last one can be, since Break never adds two in
            // a row.
            if (count > 0 && double.IsNaN(_xs[count - 1]))
                count--;
            xs = new double[count];
            ys = new double[count];
            // The copies hold only the used count, so later Adds or Clear do not alter arrays
            // already handed out.
            Array.Copy(_xs, xs, count);
            Array.Copy(_ys, ys, count);
        }
    }

    // Ctrl+right-drag scales every axis about the drag's start point, each
    // axis independently: right or up zooms in, left or down zooms out.
    // A left drag over a Y axis pans that axis; the wheel over a Y axis zooms
    // it about the cursor, Shift+wheel zooms the X axes and Ctrl+wheel the
    // Y axes.
    internal sealed class SciChartAxisScaleModifier : ChartModifierBase
    {
        // Pixels of drag that double or halve an axis's factor.
        private const double PixelsPerDouble = 300.0;

        // One wheel detent's zoom factor.
        private const double WheelStep = 1.1;

        private Point _pressedAt;
        private bool _scaling;
        private readonly List<AxisStart> _xStarts = new List<AxisStart>();
        private readonly List<AxisStart> _yStarts = new List<AxisStart>();

        // Axis pan state: a left drag over a Y axis pans it.
        private AxisStart _panStart;
        private double _panUnitsPerPixel;

        // True while a left drag pans a Y axis.
        internal bool IsAxisPanning => _panStart != null;

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            // Left button without modifiers: pan the axis under the cursor.
            if (e.MouseButtons == MouseButtons.Left && Keyboard.Modifiers == ModifierKeys.None)
            {
                BeginAxisPan(e);
                return;
            }

            if (e.MouseButtons != MouseButtons.Right || !IsCtrlOnly())
                return;
            if (!TryPlotPoint(e, out Point p))
                return;

            _xStarts.Clear();
            _yStarts.Clear();
            Collect(ParentSurface.XAxes, p.X, _xStarts);
            Collect(ParentSurface.YAxes, p.Y, _yStarts);
            // With no usable axis there is nothing to scale, so the press is left unhandled for
            // other modifiers.
            if (_xStarts.Count == 0 && _yStarts.Count == 0)
                return;

            _pressedAt = p;
            _scaling = true;
            SetCursor(Cursors.SizeAll);

            // Handling the event keeps other modifiers from also treating the
            // press as a right-drag.
            e.Handled = true;
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            if (_panStart != null)
            {
                MoveAxisPan(e);
                return;
            }

            if (!_scaling)
                return;

            // The right button is up - missed while the cursor left the window.
            if (Mouse.RightButton != MouseButtonState.Pressed)
            {
                EndScaling();
                return;
            }

            if (!TryPlotPoint(e, out Point p))
                return;

            // Drag right or up zooms in; left or down zooms out.
            double xFactor = Math.Pow(2.0, (p.X - _pressedAt.X) / PixelsPerDouble);
            // Pixel Y grows downward, hence the reversed difference so an upward drag zooms in.
            double yFactor = Math.Pow(2.0, (_pressedAt.Y - p.Y) / PixelsPerDouble);

            for (int i = 0; i < _xStarts.Count; i++)
                Apply(_xStarts[i], xFactor);
            for (int i = 0; i < _yStarts.Count; i++)
                Apply(_yStarts[i], yFactor);

            e.Handled = true;
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            // Pan is tested first because a left release ends a pan whether or not any scaling
            // flag is set.
            if (_panStart != null && e.MouseButtons == MouseButtons.Left)
            {
                EndAxisPan();

                // The release belongs to the pan and to no other modifier.
                e.Handled = true;
                return;
            }

            if (!_scaling || e.MouseButtons != MouseButtons.Right)
                return;

            EndScaling();

            // The release belongs to the scaling and to no other modifier.
            e.Handled = true;
        }

        private void BeginAxisPan(ModifierMouseArgs e)
        {
            IAxis axis = YAxisUnder(e);
            if (axis == null)
                return;
            if (!TryPlotPoint(e, out Point p))
                return;

            var starts = new List<AxisStart>();
            Collect(new[] { axis }, p.Y, starts);
            if (starts.Count == 0)
                return;

            // Data units per pixel from the axis's own mapping.
            var calc = axis.GetCurrentCoordinateCalculator();
            // Sampling 100 pixels apart gives the data units per pixel, with its sign, even for an
            // inverted axis; a zero, NaN or infinite result leaves the pan unstarted.
            double delta = calc.GetDataValue(p.Y + 100) - calc.GetDataValue(p.Y);
            if (double.IsNaN(delta) || double.IsInfinity(delta) || delta == 0)
                return;

            _panStart = starts[0];
            _panUnitsPerPixel = delta / 100;
            _pressedAt = p;
            SetCursor(Cursors.SizeNS);

            // Handling the event keeps other modifiers from also owning the
            // press.
            e.Handled = true;
        }

        private void MoveAxisPan(ModifierMouseArgs e)
        {
            // The button went up while the cursor was outside the window.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                EndAxisPan();
                return;
            }
            if (!TryPlotPoint(e, out Point p))
                return;

            // The shift is measured from the press point against the range saved at the press, so
            // repeated moves do not accumulate rounding, and content follows the cursor.
            double shift = (p.Y - _pressedAt.Y) * _panUnitsPerPixel;
            _panStart.Axis.VisibleRange =
                new DoubleRange(_panStart.Min - shift, _panStart.Max - shift);
            e.Handled = true;
        }

        private void EndAxisPan()
        {
            _panStart = null;
            SetCursor(null);
        }

        // Wheel over a Y axis zooms that axis about the cursor's data value;
        // Shift+wheel zooms the X axes, Ctrl+wheel the Y axes. Anything else
        // is left to the other modifiers.
        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            if (!TryPlotPoint(e, out Point p))
                return;

            var starts = new List<AxisStart>();
            ModifierKeys keys = Keyboard.Modifiers;
            // The Y axis under the cursor takes priority only with no modifier held; with Shift or
            // Ctrl the wheel applies to all axes of one direction.
            IAxis yAxis = keys == ModifierKeys.None ? YAxisUnder(e) : null;
            if (yAxis != null)
                Collect(new[] { yAxis }, p.Y, starts);
            else if (keys == ModifierKeys.Shift)
                Collect(ParentSurface.XAxes, p.X, starts);
            else if (keys == ModifierKeys.Control)
                Collect(ParentSurface.YAxes, p.Y, starts);
            else
                return;

            // Each standard wheel detent reports 120, so one detent forward zooms in by 1.1 and
            // one back zooms out by 1/1.1; fractional deltas scale smoothly.
            double factor = Math.Pow(WheelStep, e.Delta / 120.0);
            for (int i = 0; i < starts.Count; i++)
                Apply(starts[i], factor);

            e.Handled = true;
        }

        // The Y axis whose bounds the cursor is inside.
        private IAxis YAxisUnder(ModifierMouseArgs e)
        {
            if (ParentSurface == null || ParentSurface.YAxes == null)
                return null;
            foreach (IAxis axis in ParentSurface.YAxes)
            {
                if (IsPointWithinBounds(e.MousePoint, axis))
                    return axis;
            }
            return null;
        }

        private void EndScaling()
        {
            _scaling = false;
            _xStarts.Clear();
            _yStarts.Clear();
            SetCursor(null);
        }

        private static bool IsCtrlOnly() =>
            Keyboard.Modifiers == ModifierKeys.Control;

        // The cursor relative to the modifier surface; false while the
        // modifier is not attached to a surface.
        private bool TryPlotPoint(ModifierMouseArgs e, out Point plot)
        {
            plot = default;
            if (ParentSurface == null || ModifierSurface == null)
                return false;

            plot = GetPointRelativeTo(e.MousePoint, ModifierSurface);
            return true;
        }

        private static void Collect(IEnumerable<IAxis> axes, double pixel,
            List<AxisStart> into)
        {
            if (axes == null)
                return;
            foreach (IAxis axis in axes)
            {
                var calc = axis.GetCurrentCoordinateCalculator();
                IRange range = axis.VisibleRange;
                // Axes without a calculator or whose range bounds do not convert to double, such
                // as non-numeric ranges, are skipped rather than failing.
                if (calc == null || range == null
                    || !(range.Min is IConvertible) || !(range.Max is IConvertible))
                    continue;

                double lo = Convert.ToDouble(range.Min);
                double hi = Convert.ToDouble(range.Max);
                double anchor = calc.GetDataValue(pixel);
                // Only strictly increasing ranges with a finite anchor are kept, which keeps
                // Apply's divisions meaningful.
                if (!(hi > lo) || double.IsNaN(anchor) || double.IsInfinity(anchor))
                    continue;

                into.Add(new AxisStart
                {
                    Axis = axis,
                    Min = lo,
                    Max = hi,
                    Anchor = anchor,
                });
            }
        }

        // Divides both ends around the anchor: factor 2 halves the visible
        // width, and the anchor value stays where it is.
        private static void Apply(AxisStart s, double factor)
        {
            // Example: a range 0..10 with anchor 4 and factor 2 becomes 2..7, still containing the
            // anchor at the same relative place. A factor below 1 widens the range.
            double min = s.Anchor + (s.Min - s.Anchor) / factor;
            double max = s.Anchor + (s.Max - s.Anchor) / factor;

            // Refuse a flipped, empty or infinite range.
            if (!(max > min) || double.IsInfinity(min) || double.IsInfinity(max))
                return;

            s.Axis.VisibleRange = new DoubleRange(min, max);
        }

        private sealed class AxisStart
        {
            public IAxis Axis;
            public double Min;
            public double Max;
            public double Anchor;
        }
    }
}
