/*
 * Draws lines, circles, arcs and polylines given in value coordinates onto a SciChart surface,
 * with one line series per group, plus a highlight series, an overlay series, scatter series for
 * point markers, and a custom series that paints arrows and numbers. The Add methods only record
 * shapes, widen the overall bounds and set dirty flags. Flush then flattens everything into a
 * shared PointBuffer and hands the result to the series. View changes restart a short background
 * timer, and its tick rebuilds only when the built tolerance or fine region no longer fits the
 * view. HitTest reads the same shape list and returns the closest shape id.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Numerics;
using SciChart.Drawing.Common;

namespace Chart.SciChartBackend
{
    /// <summary>
    /// 값 좌표로 주어진 선·원·호·다각선을 그룹별 계열로 그리는 레이어. 호와 원은
    /// 보이는 영역 기준의 공차로 평탄화하고, 보이는 영역이 바뀌어 공차가 맞지 않거나
    /// 촘촘하게 만든 영역을 벗어나면 잠시 뒤 다시 만든다.
    /// </summary>
    public sealed class SciChartVectorLayer
    {
        /// <summary>
        /// Stroke widths are whole pixels: 1 for group and overlay lines, 3 for the highlight
        /// series.
        /// </summary>
        private const int StrokePixels = 1;
        private const int HighlightPixels = 3;
        /// <summary>보이는 픽셀에서의 공차.</summary>
        private const double ChordPixels = 0.25;
        /// <summary>보이는 영역 한 변의 몇 배 범위까지 촘촘한 공차로 호를 만들지.</summary>
        private const double FineRegionScale = 3.0;
        /// <summary>값 범위 기준 공차를 정할 때 가정하는 전체 폭(픽셀).</summary>
        private const double AssumedPixels = 2000.0;
        /// <summary>화살표 촉 길이(픽셀).</summary>
        private const double ArrowLengthPixels = 14.0;
        /// <summary>화살표 촉 폭(픽셀).</summary>
        private const double ArrowWidthPixels = 9.0;
        /// <summary>
        /// Label text size in pixels. The numbers use LabelFont and are raised above the marker by
        /// EmphasizedMarkerPixels plus a small pad.
        /// </summary>
        private const float LabelSizePixels = 11f;
        private const double DashPixels = 4.0;
        /// <summary>그릴 화살표 최대 개수. 넘으면 간격을 두고 건너뛴다.</summary>
        private const int MaxArrows = 3000;
        /// <summary>번호가 있는 표식 최대 개수. 넘으면 번호는 그리지 않는다.</summary>
        private const int MaxLabels = 400;
        /// <summary>보조 선의 최대 선분 수. 넘으면 그리지 않는다.</summary>
        private const int MaxOverlaySegments = 5000;
        /// <summary>
        /// When SetPointMarkers receives more than this many markers, every point series is hidden,
        /// not just some.
        /// </summary>
        private const int MaxPointMarkers = 5000;
        private const double PointMarkerPixels = 9.0;
        private const double PointMarkerStroke = 1.5;
        private const byte PointMarkerFillAlpha = 64;
        private const double EmphasizedMarkerPixels = 11.0;
        private const double EmphasizedMarkerStroke = 1.5;
        private const byte EmphasizedMarkerFillAlpha = 102;
        /// <summary>
        /// The debounce delay. Each OnViewChanged restarts the timer, so a refine runs only after
        /// the view has been still for this long.
        /// </summary>
        private static readonly TimeSpan RebuildDelay = TimeSpan.FromMilliseconds(120);
        private static readonly Color DefaultHighlight = Color.FromRgb(0xFF, 0x44, 0x44);
        private static readonly Color DefaultMarker = Color.FromRgb(0xE0, 0x6C, 0x2A);
        private static readonly FontFamily LabelFont = new FontFamily("Segoe UI");

        /// <summary>
        /// Used for every line series built from the buffer. NaN is declared present because Break
        /// separates shapes with NaN, and the order is unsorted because shapes are appended in
        /// insertion order.
        /// </summary>
        private static readonly DataDistributionArgs LineDistribution = new DataDistributionArgs
        {
            IsDataSortedAscending = false,
            IsDataEvenlySpaced = false,
            DoesDataContainNaN = true,
            DoesDataContainBoundaryValues = false
        };

        /// <summary>
        /// Used for scatter series of point markers, whose arrays hold only real coordinates and
        /// never a separator.
        /// </summary>
        private static readonly DataDistributionArgs PointDistribution = new DataDistributionArgs
        {
            IsDataSortedAscending = false,
            IsDataEvenlySpaced = false,
            DoesDataContainNaN = false,
            DoesDataContainBoundaryValues = false
        };

        private readonly SciChartXyChart _chart;
        private readonly SciChartSurface _surface;
        private readonly FastLineRenderableSeries _overlaySeries;
        private readonly FastLineRenderableSeries _highlightSeries;
        private readonly MarkerSeries _markerSeries;
        private readonly DispatcherTimer _rebuildTimer;

        /// <summary>
        /// Groups are addressed by their index in this list. AddGroup returns that index, and Clear
        /// resets the numbering to start from 0 again.
        /// </summary>
        private readonly List<VectorGroup> _groups = new List<VectorGroup>();
        private readonly List<VectorShape> _shapes = new List<VectorShape>();
        /// <summary>
        /// Maps a shape id to the indexes of every shape in _shapes that carries it, so one id may
        /// stand for several shapes. Highlighting walks this map. ClearGroup must rebuild it
        /// because the indexes shift.
        /// </summary>
        private readonly Dictionary<int, List<int>> _byId = new Dictionary<int, List<int>>();
        /// <summary>
        /// A single scratch buffer shared by shape, highlight and overlay rebuilds. Each rebuild
        /// clears it first and copies it out through ToDataSeries before the next rebuild reuses
        /// it.
        /// </summary>
        private readonly PointBuffer _buffer = new PointBuffer();
        /// <summary>
        /// Holds shape ids, not indexes. Ids that no shape carries are skipped when the highlight
        /// is rebuilt.
        /// </summary>
        private int[] _highlightIds = new int[0];
        /// <summary>
        /// The overlay arrays are kept by reference and only read at the next Flush, so changes the
        /// caller makes in the meantime show up in that rebuild.
        /// </summary>
        private double[] _overlayXs;
        private double[] _overlayYs;
        private int _overlayCount;
        private ChartLineStyle _overlayStyle;
        private ChartVectorMarker[] _markers = new ChartVectorMarker[0];
        /// <summary>
        /// One scatter series per key from PointKey. Series are reused across SetPointMarkers
        /// calls, and unused ones are hidden rather than removed from the surface.
        /// </summary>
        private readonly Dictionary<long, XyScatterRenderableSeries> _pointSeries = new Dictionary<long, XyScatterRenderableSeries>();
        private bool _pointsTooMany;
        private Color _markerColor = DefaultMarker;
        /// <summary>
        /// A null arrow or number colour falls back to _markerColor when drawing.
        /// </summary>
        private Color? _arrowColor;
        private Color? _numberColor;

        // 평탄화에 쓴 값 기준 공차. 보이는 영역의 공차가 이 값에서 크게 벗어나면 다시 만든다.
        private double _builtTolerance = double.NaN;
        /// <summary>
        /// False until the first shape is added and again after Clear. While false, CoarseTolerance
        /// returns 1.0 and the marker extent falls back to -1..1.
        /// </summary>
        private bool _hasBounds;
        private double _minX, _minY, _maxX, _maxY;
        /// <summary>
        /// The three dirty flags are consumed by Flush. A shape rebuild also forces a highlight
        /// rebuild, because the highlight reuses the built tolerance and region.
        /// </summary>
        private bool _shapesDirty;
        private bool _highlightDirty;
        private bool _overlayDirty;
        private bool _showArrows;
        private bool _showNumbers;
        private bool _showOverlay = true;
        private bool _showPointMarkers = true;
        // 촘촘한 공차로 만든 영역. 보이는 영역이 이 밖으로 나가면 다시 만든다.
        private Rect? _builtRegion;

        /// <summary>
        /// Series are added in the order overlay, highlight, marker. Groups are later inserted just
        /// before the highlight series, so highlighted shapes draw over group lines.
        /// </summary>
        internal SciChartVectorLayer(SciChartXyChart chart, SciChartSurface surface)
        {
            _chart = chart;
            _surface = surface;
            _overlaySeries = NewLineSeries(Colors.Gray, StrokePixels);
            _highlightSeries = NewLineSeries(DefaultHighlight, HighlightPixels);
            // Resampling is off so every shape vertex reaches the renderer unchanged.
            _markerSeries = new MarkerSeries(this) { ResamplingMode = ResamplingMode.None };
            _surface.RenderableSeries.Add(_overlaySeries);
            _surface.RenderableSeries.Add(_highlightSeries);
            _surface.RenderableSeries.Add(_markerSeries);
            // Gives the marker series a two-point data series right away, so it has data before
            // any shape exists.
            UpdateMarkerExtent();
            // Background priority lets input and layout run before the refine tick fires.
            _rebuildTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = RebuildDelay };
            _rebuildTimer.Tick += OnRebuildTimer;
        }

        public bool ShowArrows
        {
            get { return _showArrows; }
            // Arrows and numbers are painted inside the marker series' Draw, so toggling them only
            // needs the surface redrawn, not a data rebuild.
            set { _showArrows = value; _surface.InvalidateElement(); }
        }

        public bool ShowNumbers
        {
            get { return _showNumbers; }
            set { _showNumbers = value; _surface.InvalidateElement(); }
        }

        public bool ShowOverlay
        {
            get { return _showOverlay; }
            set
            {
                _showOverlay = value;
                // The overlay series stays hidden while it has no data, even when the overlay is
                // switched on.
                _overlaySeries.IsVisible = value && _overlaySeries.DataSeries != null;
            }
        }

        public void SetMarkerColors(Color? arrow, Color? number)
        {
            _arrowColor = arrow;
            _numberColor = number;
            _surface.InvalidateElement();
        }

        public bool ShowPointMarkers
        {
            get { return _showPointMarkers; }
            set
            {
                _showPointMarkers = value;
                foreach (XyScatterRenderableSeries series in _pointSeries.Values)
                {
                    // All three conditions must hold: markers are wanted, the marker count was
                    // within MaxPointMarkers at the last SetPointMarkers, and the series currently
                    // has data.
                    series.IsVisible = value && !_pointsTooMany && series.DataSeries != null;
                }
            }
        }

        /* ------------------------------------------------------------------ 데이터 */

        public int AddGroup(Color color)
        {
            // The new series starts hidden, via NewLineSeries, and gets data at the next Flush.
            VectorGroup group = new VectorGroup(NewLineSeries(color, StrokePixels));
            // Inserting at the highlight series' index keeps every group series below the
            // highlight, the marker series and the point series.
            _surface.RenderableSeries.Insert(_surface.RenderableSeries.IndexOf(_highlightSeries), group.Series);
            _groups.Add(group);
            // The returned index is the handle that every other group method and the Add methods
            // expect.
            return _groups.Count - 1;
        }

        public void SetGroupColor(int group, Color color)
        {
            if (IsGroup(group))
            {
                // An out-of-range group is ignored here, whereas adding a shape to one throws.
                _groups[group].Series.Stroke = color;
            }
        }

        public void SetGroupVisible(int group, bool visible)
        {
            if (!IsGroup(group))
            {
                return;
            }
            _groups[group].IsVisible = visible;
            // The group's flag remembers the wish even while the series has no data. RebuildShapes
            // reapplies the same rule after each rebuild.
            _groups[group].Series.IsVisible = visible && _groups[group].Series.DataSeries != null;
        }

        public bool IsGroupVisible(int group)
        {
            return IsGroup(group) && _groups[group].IsVisible;
        }

        public void AddLine(int group, int shapeId, double x1, double y1, double x2, double y2)
        {
            // For a line, A,B is the first endpoint and C,D the second. The bounds are the box
            // spanned by the two endpoints.
            Add(group, new VectorShape
            {
                Kind = ShapeKind.Line, Id = shapeId, A = x1, B = y1, C = x2, D = y2,
                MinX = Math.Min(x1, x2), MaxX = Math.Max(x1, x2), MinY = Math.Min(y1, y2), MaxY = Math.Max(y1, y2)
            });
        }

        public void AddCircle(int group, int shapeId, double cx, double cy, double radius)
        {
            // For a circle, A,B is the centre and C the radius. The bounds are the square around
            // the circle.
            Add(group, new VectorShape
            {
                Kind = ShapeKind.Circle, Id = shapeId, A = cx, B = cy, C = radius,
                MinX = cx - radius, MaxX = cx + radius, MinY = cy - radius, MaxY = cy + radius
            });
        }

        public void AddArc(int group, int shapeId, double cx, double cy, double radius, double startDeg, double sweepDeg)
        {
            // A sweep this close to a full turn, in either direction, is stored as a circle. The
            // arc path, bounds and distance are never used for it.
            if (Math.Abs(sweepDeg) >= 359.999)
            {
                AddCircle(group, shapeId, cx, cy, radius);
                return;
            }
            VectorShape shape = new VectorShape { Kind = ShapeKind.Arc, Id = shapeId, A = cx, B = cy, C = radius, D = startDeg, E = sweepDeg };
            // Arc bounds are worked out from the endpoints and any axis crossings, not from the
            // full circle, so the hit-test prefilter and near test stay tight.
            ArcBounds(ref shape);
            Add(group, shape);
        }

        public void AddPolyline(int group, int shapeId, double[] xs, double[] ys, int count, bool closed)
        {
            // Null arrays or a count below 1 are silently ignored, so no shape and no id entry is
            // created.
            if (xs == null || ys == null || count < 1)
            {
                return;
            }
            // A count larger than either array is a caller error and throws. A count smaller than
            // the arrays uses only the leading points.
            if (xs.Length < count || ys.Length < count)
            {
                throw new ArgumentException("count 가 배열 길이보다 큽니다.", "count");
            }
            // The bounds start at the extreme values so that the first point overwrites all four
            // in the loop below.
            VectorShape shape = new VectorShape
            {
                Kind = ShapeKind.Polyline, Id = shapeId, Xs = new double[count], Ys = new double[count],
                Count = count, Closed = closed,
                MinX = double.MaxValue, MinY = double.MaxValue, MaxX = double.MinValue, MaxY = double.MinValue
            };
            // The points are copied, so the caller may reuse its arrays after the call.
            Array.Copy(xs, shape.Xs, count);
            Array.Copy(ys, shape.Ys, count);
            for (int i = 0; i < count; i++)
            {
                if (xs[i] < shape.MinX) shape.MinX = xs[i];
                if (xs[i] > shape.MaxX) shape.MaxX = xs[i];
                if (ys[i] < shape.MinY) shape.MinY = ys[i];
                if (ys[i] > shape.MaxY) shape.MaxY = ys[i];
            }
            Add(group, shape);
        }

        public void ClearGroup(int group)
        {
            // A group with no shapes needs no rebuild. Returning early here also avoids marking
            // the shapes dirty for nothing.
            if (!IsGroup(group) || _groups[group].Shapes.Count == 0)
            {
                return;
            }
            // 다른 그룹의 도형만 남기고 전체 목록과 색인을 다시 만든다.
            List<VectorShape> kept = new List<VectorShape>(_shapes.Count);
            for (int i = 0; i < _shapes.Count; i++)
            {
                if (_shapes[i].Group != group)
                {
                    kept.Add(_shapes[i]);
                }
            }
            // Removing shapes shifts the indexes of the survivors, so both _byId and every group's
            // index list are rebuilt from the kept list in its original order.
            _shapes.Clear();
            _byId.Clear();
            for (int i = 0; i < _groups.Count; i++)
            {
                _groups[i].Shapes.Clear();
            }
            for (int i = 0; i < kept.Count; i++)
            {
                VectorShape shape = kept[i];
                List<int> ids;
                if (!_byId.TryGetValue(shape.Id, out ids))
                {
                    ids = new List<int>(1);
                    _byId[shape.Id] = ids;
                }
                // This step uses the same bookkeeping as Add, but leaves the overall bounds alone.
                ids.Add(_shapes.Count);
                _groups[shape.Group].Shapes.Add(_shapes.Count);
                _shapes.Add(shape);
            }
            // The emptied group's series gets no points at the next Flush, which sets its data to
            // null and hides it.
            _shapesDirty = true;
        }

        public void Clear()
        {
            // Suspending updates batches the series removals and data resets into one redraw.
            using (_surface.SuspendUpdates())
            {
                for (int i = 0; i < _groups.Count; i++)
                {
                    // Only group series are removed. The overlay, highlight, marker and point
                    // series stay on the surface and are emptied by the calls below.
                    _surface.RenderableSeries.Remove(_groups[i].Series);
                }
                _groups.Clear();
                _shapes.Clear();
                _byId.Clear();
                _markers = new ChartVectorMarker[0];
                // Passing null leaves no keys, so every existing point series loses its data and
                // is hidden.
                SetPointMarkers(null);
                SetHighlight(null);
                SetOverlaySegments(null, null, 0, null);
                _hasBounds = false;
                // Resetting the tolerance to NaN makes NeedsRefine ask for a rebuild as soon as
                // the view is known again.
                _builtTolerance = double.NaN;
                _builtRegion = null;
                _shapesDirty = true;
            }
        }

        public void SetHighlight(IEnumerable<int> shapeIds)
        {
            // The ids are copied into an array, so a lazy enumerable is read once, here. Duplicate
            // ids append the same shapes twice.
            _highlightIds = shapeIds == null ? new int[0] : System.Linq.Enumerable.ToArray(shapeIds);
            _highlightDirty = true;
        }

        /// <summary>
        /// 보조 선을 두 점씩 한 선분으로 받아 한 계열에 올린다. 선분 수가 상한을 넘으면
        /// 그리지 않는다. null/0 이면 지운다.
        /// </summary>
        public void SetOverlaySegments(double[] xs, double[] ys, int count, ChartLineStyle style)
        {
            // The length check only runs when both arrays are given. A null array is accepted and
            // simply clears the overlay at the next Flush.
            if (xs != null && ys != null && (xs.Length < count || ys.Length < count))
            {
                throw new ArgumentException("count 가 배열 길이보다 큽니다.", "count");
            }
            _overlayXs = xs;
            _overlayYs = ys;
            _overlayCount = count;
            _overlayStyle = style;
            _overlayDirty = true;
        }

        public void SetPointMarkers(IList<ChartPointMarker> markers)
        {
            // 색·모양·강조가 같은 표식끼리 모아 계열 하나씩 쓴다.
            Dictionary<long, List<ChartPointMarker>> byKey = new Dictionary<long, List<ChartPointMarker>>();
            // A null list leaves byKey empty, which hides every existing point series below.
            if (markers != null)
            {
                foreach (ChartPointMarker marker in markers)
                {
                    // Markers with the same colour, shape and emphasis share one key, and
                    // therefore one scatter series and one point-marker template.
                    long key = PointKey(marker);
                    List<ChartPointMarker> list;
                    if (!byKey.TryGetValue(key, out list))
                    {
                        list = new List<ChartPointMarker>();
                        byKey[key] = list;
                    }
                    list.Add(marker);
                }
            }
            // This is decided from the total count, not per series, so more than 5000 markers
            // hides all of them.
            _pointsTooMany = markers != null && markers.Count > MaxPointMarkers;
            using (_surface.SuspendUpdates())
            {
                // Series whose key is no longer used are emptied and hidden, but stay registered
                // for reuse if that key comes back.
                foreach (KeyValuePair<long, XyScatterRenderableSeries> pair in _pointSeries)
                {
                    if (!byKey.ContainsKey(pair.Key))
                    {
                        pair.Value.DataSeries = null;
                        pair.Value.IsVisible = false;
                    }
                }
                foreach (KeyValuePair<long, List<ChartPointMarker>> pair in byKey)
                {
                    XyScatterRenderableSeries series;
                    if (!_pointSeries.TryGetValue(pair.Key, out series))
                    {
                        // The first marker of the group defines the series' look. This works
                        // because every marker in the group shares colour, shape and emphasis.
                        series = NewPointSeries(pair.Value[0]);
                        _pointSeries[pair.Key] = series;
                        _surface.RenderableSeries.Add(series);
                    }
                    double[] xs = new double[pair.Value.Count];
                    double[] ys = new double[pair.Value.Count];
                    for (int i = 0; i < xs.Length; i++)
                    {
                        xs[i] = pair.Value[i].X;
                        ys[i] = pair.Value[i].Y;
                    }
                    // The data series wraps new arrays built on each call, so the caller's marker
                    // list is not referenced afterwards.
                    series.DataSeries = new XyDataSeries<double, double>(xs, ys, true, PointDistribution);
                    series.IsVisible = _showPointMarkers && !_pointsTooMany;
                }
                // 강조된 표식 계열을 맨 위로 올린다.
                foreach (KeyValuePair<long, XyScatterRenderableSeries> pair in _pointSeries)
                {
                    // Bit 0 of the key is the emphasis flag, so only emphasized series are moved.
                    if ((pair.Key & 1L) == 0)
                    {
                        continue;
                    }
                    _surface.RenderableSeries.Remove(pair.Value);
                    _surface.RenderableSeries.Add(pair.Value);
                }
            }
        }

        public void SetMarkers(IList<ChartVectorMarker> markers)
        {
            // The markers are copied into an array. Nothing is rebuilt here; the next marker draw
            // reads this array.
            _markers = markers == null ? new ChartVectorMarker[0] : System.Linq.Enumerable.ToArray(markers);
        }

        public int HitTest(double x, double y, double radiusPixels)
        {
            // Pixels per unit turns the pixel radius into value units. For example, 5 pixels at 2
            // pixels per unit gives a search radius of 2.5.
            double ppu = _chart.PixelsPerUnit();
            if (ppu <= 0.0 || _shapes.Count == 0)
            {
                return -1;
            }
            // The search starts with the radius as the best distance, so only shapes strictly
            // closer than the radius can be returned.
            double radius = radiusPixels / ppu;
            int best = -1;
            double bestDistance = radius;
            for (int i = 0; i < _shapes.Count; i++)
            {
                VectorShape shape = _shapes[i];
                // Shapes with a negative id are never returned, and shapes in hidden groups are
                // skipped.
                if (shape.Id < 0 || !_groups[shape.Group].IsVisible)
                {
                    continue;
                }
                // A bounding box grown by the radius rejects far shapes before the exact distance
                // is computed.
                if (x < shape.MinX - radius || x > shape.MaxX + radius || y < shape.MinY - radius || y > shape.MaxY + radius)
                {
                    continue;
                }
                double distance = Distance(shape, x, y);
                // Strict less-than means that, on a tie, the shape added first keeps the hit.
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = shape.Id;
                }
            }
            // The result is a shape id, not an index, or -1 when nothing lies within the radius.
            return best;
        }

        /* ------------------------------------------------------------------ 내부 */

        internal void ApplyTheme(ChartTheme theme)
        {
            if (theme == null)
            {
                return;
            }
            // A colour with zero alpha counts as unset and falls back to the built-in default. The
            // marker colour is only read when arrows or numbers are drawn.
            _highlightSeries.Stroke = theme.Highlight.A != 0 ? theme.Highlight : DefaultHighlight;
            _markerColor = theme.Marker.A != 0 ? theme.Marker : DefaultMarker;
        }

        internal void Flush()
        {
            // This lets the host call Flush freely; nothing happens until something has changed.
            if (!_shapesDirty && !_highlightDirty && !_overlayDirty)
            {
                return;
            }
            using (_surface.SuspendUpdates())
            {
                if (_shapesDirty)
                {
                    RebuildShapes();
                    // The highlight is rebuilt after any shape rebuild, because the tolerance and
                    // region it reuses may have just changed.
                    _highlightDirty = true;
                }
                if (_highlightDirty)
                {
                    RebuildHighlight();
                }
                if (_overlayDirty)
                {
                    RebuildOverlay();
                }
            }
        }

        internal void OnViewChanged()
        {
            if (_shapes.Count == 0)
            {
                return;
            }
            // Stopping and then starting restarts the countdown, so a stream of view changes ends
            // in a single tick.
            _rebuildTimer.Stop();
            _rebuildTimer.Start();
        }

        private void OnRebuildTimer(object sender, EventArgs e)
        {
            // The tick is one-shot, because the timer otherwise repeats every interval.
            _rebuildTimer.Stop();
            // Most ticks return here, when the current build still suits the new view.
            if (!NeedsRefine())
            {
                return;
            }
            // The overlay is not rebuilt here because it is never flattened and does not depend on
            // the view.
            using (_surface.SuspendUpdates())
            {
                RebuildShapes();
                RebuildHighlight();
            }
        }

        /// <summary>
        /// 보이는 영역의 공차가 만들 때의 공차에서 크게 벗어났거나(두 배 넘게 거칠거나
        /// 네 배 넘게 촘촘) 보이는 영역이 촘촘하게 만든 영역 밖으로 나갔으면 다시 만든다.
        /// </summary>
        private bool NeedsRefine()
        {
            double coarse;
            Rect view;
            if (!TryView(out coarse, out view))
            {
                return false;
            }
            // NaN means nothing has been built against a known view yet, so any known view
            // triggers a build.
            if (double.IsNaN(_builtTolerance))
            {
                return true;
            }
            // For example, with a view tolerance of 0.04, a built tolerance of 0.1 is more than
            // twice as coarse, because 0.1 > 0.08.
            if (_builtTolerance > coarse * 2.0)
            {
                return true;
            }
            // For example, with a view tolerance of 0.5, a built tolerance of 0.1 is more than
            // four times finer, because 0.1 < 0.125. This drops detail that is no longer visible.
            if (_builtTolerance < coarse / 4.0)
            {
                return true;
            }
            // With no stored region, the build used the value-range tolerance for every shape, so
            // leaving a region cannot trigger a rebuild.
            return _builtRegion.HasValue && !_builtRegion.Value.Contains(view);
        }

        private bool TryView(out double tolerance, out Rect view)
        {
            double xMin, xMax, yMin, yMax, ppu;
            if (!_chart.TryGetView(out xMin, out xMax, out yMin, out yMax, out ppu) || ppu <= 0.0)
            {
                tolerance = 0.0;
                view = Rect.Empty;
                return false;
            }
            // A quarter pixel in value units. For example, 4 pixels per unit gives 0.0625.
            tolerance = ChordPixels / ppu;
            // The Rect is built from two corner points, so its Top is the smaller y value. This
            // matches the bounds compared against it in AppendShape.
            view = new Rect(new Point(xMin, yMin), new Point(xMax, yMax));
            return true;
        }

        private void RebuildShapes()
        {
            // The flag is cleared first, so a rebuild started from the timer also satisfies a
            // pending Flush.
            _shapesDirty = false;
            // 보이는 영역 근처는 보이는 픽셀 기준의 공차로, 그 밖은 값 범위 기준의 공차
            // (더 거친 쪽)로 만든다. 뷰를 아직 모르면 값 범위 기준 공차만 쓴다.
            double coarse = CoarseTolerance();
            double fixedCoarse;
            Rect view;
            Rect? fineRegion = null;
            if (TryView(out fixedCoarse, out view))
            {
                Rect region = view;
                // This grows the view about its centre to three times its width and height. For
                // example, a 10×6 view grows by 10 and 6 on each side, to 30×18.
                region.Inflate(view.Width * (FineRegionScale - 1.0) * 0.5, view.Height * (FineRegionScale - 1.0) * 0.5);
                fineRegion = region;
                // The coarse tolerance is kept at least as large as the view tolerance, so shapes
                // far from the view are never flattened finer than shapes near it.
                if (fixedCoarse > coarse)
                {
                    coarse = fixedCoarse;
                }
            }
            else
            {
                // Without a view, the fine and coarse tolerances are equal and the region is null,
                // so AppendShape treats every shape as near.
                fixedCoarse = coarse;
            }
            // The tolerance and region stored here are what NeedsRefine and RebuildHighlight
            // compare against later.
            _builtTolerance = fixedCoarse;
            _builtRegion = fineRegion;
            for (int g = 0; g < _groups.Count; g++)
            {
                VectorGroup group = _groups[g];
                // Each group gets its own buffer pass. The Break after every shape keeps the
                // shapes from being joined to one another within the series.
                _buffer.Clear();
                for (int i = 0; i < group.Shapes.Count; i++)
                {
                    AppendShape(_shapes[group.Shapes[i]], fixedCoarse, coarse, fineRegion);
                    _buffer.Break();
                }
                // A group with no points gets null data and is hidden by the next line.
                group.Series.DataSeries = ToDataSeries();
                group.Series.IsVisible = group.IsVisible && group.Series.DataSeries != null;
            }
            // The bounds may have grown since the last build, so the marker series' two-point
            // extent is refreshed.
            UpdateMarkerExtent();
        }

        private void RebuildHighlight()
        {
            _highlightDirty = false;
            // With nothing to highlight, or no shapes at all, the series is emptied and hidden.
            if (_highlightIds.Length == 0 || _shapes.Count == 0)
            {
                _highlightSeries.DataSeries = null;
                _highlightSeries.IsVisible = false;
                return;
            }
            // The highlight uses the same tolerance and region as the group lines, so highlighted
            // arcs and circles follow the same vertices as the lines under them.
            double fine = double.IsNaN(_builtTolerance) ? CoarseTolerance() : _builtTolerance;
            double coarse = Math.Max(fine, CoarseTolerance());
            _buffer.Clear();
            for (int i = 0; i < _highlightIds.Length; i++)
            {
                List<int> ids;
                // Ids with no matching shape are skipped without error.
                if (!_byId.TryGetValue(_highlightIds[i], out ids))
                {
                    continue;
                }
                for (int j = 0; j < ids.Count; j++)
                {
                    // Every shape that shares the id is drawn, whichever group it belongs to. The
                    // group's visibility is not checked here.
                    AppendShape(_shapes[ids[j]], fine, coarse, _builtRegion);
                    _buffer.Break();
                }
            }
            _highlightSeries.DataSeries = ToDataSeries();
            _highlightSeries.IsVisible = _highlightSeries.DataSeries != null;
        }

        private void RebuildOverlay()
        {
            _overlayDirty = false;
            int ints = _overlayCount;
            // The overlay is cleared when any input is missing, when there are fewer than two
            // points, or when there are more than MaxOverlaySegments pairs.
            if (_overlayXs == null || _overlayYs == null || _overlayStyle == null || ints < 2
                || ints / 2 > MaxOverlaySegments)
            {
                _overlaySeries.DataSeries = null;
                _overlaySeries.IsVisible = false;
                return;
            }
            _buffer.Clear();
            // Points are read as pairs, (0,1), (2,3) and so on. With an odd count, the last
            // unpaired point is ignored.
            for (int i = 0; i + 1 < ints; i += 2)
            {
                _buffer.Add(_overlayXs[i], _overlayYs[i]);
                _buffer.Add(_overlayXs[i + 1], _overlayYs[i + 1]);
                _buffer.Break();
            }
            _overlaySeries.Stroke = _overlayStyle.Color;
            // The width is rounded to whole pixels with a minimum of 1. For example, 0.4 rounds to
            // 0 and is drawn as 1.
            _overlaySeries.StrokeThickness = Math.Max(1, (int)Math.Round(_overlayStyle.Width));
            // A dashed style uses 4-pixel dashes with 4-pixel gaps. Otherwise the dash array is
            // cleared.
            _overlaySeries.StrokeDashArray = _overlayStyle.Dashed ? new double[] { DashPixels, DashPixels } : null;
            _overlaySeries.DataSeries = ToDataSeries();
            _overlaySeries.IsVisible = _showOverlay && _overlaySeries.DataSeries != null;
        }

        /// <summary>
        /// 값 범위의 대각선을 기준 전체 폭으로 본 공차. 뷰를 알 수 없을 때나 보이는
        /// 영역에서 먼 도형에 쓴다.
        /// </summary>
        private double CoarseTolerance()
        {
            // Without bounds, or with zero or NaN extent, a fixed tolerance of 1.0 value unit is
            // used.
            if (!_hasBounds)
            {
                return 1.0;
            }
            double diagonal = Math.Sqrt((_maxX - _minX) * (_maxX - _minX) + (_maxY - _minY) * (_maxY - _minY));
            if (!(diagonal > 0.0))
            {
                return 1.0;
            }
            // The tolerance is the diagonal of all shapes mapped onto 2000 pixels, times a quarter
            // pixel. For example, a diagonal of 1000 gives 1000 / 2000 × 0.25 = 0.125.
            return diagonal / AssumedPixels * ChordPixels;
        }

        private void AppendShape(VectorShape shape, double fine, double coarse, Rect? region)
        {
            bool near = false;
            if (region.HasValue)
            {
                // A shape counts as near when its bounding box overlaps the region, edges
                // included.
                near = !(shape.MaxX < region.Value.Left) && !(shape.MinX > region.Value.Right)
                    && !(shape.MaxY < region.Value.Top) && !(shape.MinY > region.Value.Bottom);
            }
            else
            {
                near = true;
            }
            switch (shape.Kind)
            {
                case ShapeKind.Line:
                    _buffer.Add(shape.A, shape.B);
                    _buffer.Add(shape.C, shape.D);
                    break;
                case ShapeKind.Circle:
                    // Near circles and arcs get the fine tolerance together with the region. Far
                    // ones get the coarse tolerance and no region. Lines and polylines are copied
                    // as they are.
                    SciChartArcFlattener.Append(_buffer, shape.A, shape.B, shape.C, 0.0, 360.0,
                        near ? fine : coarse, coarse, near ? region : null);
                    break;
                case ShapeKind.Arc:
                    SciChartArcFlattener.Append(_buffer, shape.A, shape.B, shape.C, shape.D, shape.E,
                        near ? fine : coarse, coarse, near ? region : null);
                    break;
                case ShapeKind.Polyline:
                    for (int i = 0; i < shape.Count; i++)
                    {
                        _buffer.Add(shape.Xs[i], shape.Ys[i]);
                    }
                    // A closed polyline is drawn with its first point repeated at the end. Closure
                    // needs at least three points, because two would just redraw the same segment.
                    if (shape.Closed && shape.Count > 2)
                    {
                        _buffer.Add(shape.Xs[0], shape.Ys[0]);
                    }
                    break;
            }
        }

        private IDataSeries ToDataSeries()
        {
            double[] xs;
            double[] ys;
            _buffer.CopyOut(out xs, out ys);
            // An empty buffer gives null, not an empty series. Callers use that null to hide the
            // series.
            if (xs.Length == 0)
            {
                return null;
            }
            return new XyDataSeries<double, double>(xs, ys, true, LineDistribution);
        }

        private void UpdateMarkerExtent()
        {
            // The marker series' data is just two points spanning the overall shape bounds, or
            // -1..1 when there are none.
            double[] xs = _hasBounds ? new[] { _minX, _maxX } : new[] { -1.0, 1.0 };
            double[] ys = _hasBounds ? new[] { _minY, _maxY } : new[] { -1.0, 1.0 };
            _markerSeries.DataSeries = new XyDataSeries<double, double>(xs, ys, true, new DataDistributionArgs
            {
                IsDataSortedAscending = false,
                IsDataEvenlySpaced = false,
                DoesDataContainNaN = false,
                DoesDataContainBoundaryValues = false
            });
        }

        /// <summary>
        /// Every series built here starts hidden, and is shown only once a rebuild gives it data.
        /// </summary>
        private static FastLineRenderableSeries NewLineSeries(Color color, int thickness)
        {
            FastLineRenderableSeries series = new FastLineRenderableSeries();
            series.Stroke = color;
            series.StrokeThickness = thickness;
            series.AntiAliasing = true;
            series.ResamplingMode = ResamplingMode.None;
            // NaN as gaps: Break writes NaN separators so shapes in one series stay apart;
            // DoesDataContainNaN in LineDistribution is set to match.
            series.DrawNaNAs = LineDrawMode.Gaps;
            series.IsVisible = false;
            return series;
        }

        private void DrawMarkers(IRenderContext2D context, IRenderPassData pass)
        {
            ICoordinateCalculator<double> xCalc = pass.XCoordinateCalculator;
            ICoordinateCalculator<double> yCalc = pass.YCoordinateCalculator;
            if (xCalc == null || yCalc == null)
            {
                return;
            }
            // The mapping from values to pixels is treated as linear. Offset and scale are taken
            // from the images of 0 and 1 and reused for every marker, so each marker needs no
            // calculator call.
            double x0 = xCalc.GetCoordinate(0.0);
            double y0 = yCalc.GetCoordinate(0.0);
            double scaleX = xCalc.GetCoordinate(1.0) - x0;
            double scaleY = yCalc.GetCoordinate(1.0) - y0;
            // A degenerate or non-finite scale would put every marker at the same or an invalid
            // place, so nothing is drawn.
            if (scaleX == 0 || scaleY == 0 || double.IsNaN(scaleX) || double.IsNaN(scaleY)
                || double.IsInfinity(scaleX) || double.IsInfinity(scaleY))
            {
                return;
            }
            Size size = context.ViewportSize;
            // Markers are only placed when arrows or numbers are wanted and markers exist.
            if (_showArrows || _showNumbers)
            {
                if (_markers.Length != 0)
                {
                    DrawArrowsAndNumbers(context, size, x0, y0, scaleX, scaleY);
                }
            }
        }
        private void DrawArrowsAndNumbers(IRenderContext2D context, Size size,
            double x0, double y0, double scaleX, double scaleY)
        {
            List<PlacedMarker> placed = new List<PlacedMarker>();
            for (int i = 0; i < _markers.Length; i++)
            {
                ChartVectorMarker marker = _markers[i];
                // A negative group means the marker belongs to no group and is always drawn.
                // Otherwise it follows its group's visibility.
                if (marker.Group >= 0 && !IsGroupVisible(marker.Group))
                {
                    continue;
                }
                double cx = x0 + scaleX * marker.X;
                double cy = y0 + scaleY * marker.Y;
                // Only markers whose anchor lies inside the viewport are kept, both for arrows and
                // for numbers.
                if (cx < 0 || cx > size.Width || cy < 0 || cy > size.Height)
                {
                    continue;
                }
                double dx = scaleX * marker.DirX;
                double dy = scaleY * marker.DirY;
                double length = Math.Sqrt(dx * dx + dy * dy);
                // A direction that maps to near-zero pixel length gives no usable arrow, so that
                // marker is dropped, along with its number.
                if (length <= 1e-9)
                {
                    continue;
                }
                placed.Add(new PlacedMarker
                {
                    X = cx, Y = cy, DirX = dx / length, DirY = dy / length,
                    LabelX = x0 + scaleX * marker.LabelX, LabelY = y0 + scaleY * marker.LabelY,
                    Number = marker.Number
                });
            }
            if (placed.Count == 0)
            {
                return;
            }
            // 화살표가 상한을 넘으면 일정 간격으로 건너뛰며 그린다.
            if (_showArrows)
            {
                IBrush2D brush = context.CreateBrush(_arrowColor ?? _markerColor);
                context.DisposeResourceAfterDraw(brush);
                // The stride is rounded up. For example, 7000 placed markers give (7000 + 2999) /
                // 3000 = 3, so every third marker is drawn, 2334 arrows in all.
                int stride = (placed.Count + MaxArrows - 1) / MaxArrows;
                for (int i = 0; i < placed.Count; i += stride)
                {
                    context.FillPolygon(brush, Arrow(placed[i]));
                }
            }
            int numbered = 0;
            for (int i = 0; i < placed.Count; i++)
            {
                if (placed[i].Number >= 0)
                {
                    numbered++;
                }
            }
            // Numbers are all-or-nothing. If more than 400 visible markers carry a number, none
            // are drawn.
            if (_showNumbers && numbered > 0 && numbered <= MaxLabels)
            {
                for (int i = 0; i < placed.Count; i++)
                {
                    PlacedMarker p = placed[i];
                    if (p.Number < 0)
                    {
                        continue;
                    }
                    // The text sits 3 pixels right of the label point and 14 pixels above it, with
                    // culture-invariant digits.
                    context.DrawText(
                        new Point(p.LabelX + 3.0, p.LabelY - 3.0 - EmphasizedMarkerPixels),
                        p.Number.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        LabelSizePixels, LabelFont, FontWeights.Normal, FontStyles.Normal,
                        _numberColor ?? _markerColor);
                }
            }
        }

        private static long PointKey(ChartPointMarker marker)
        {
            // The colour's ARGB value sits above bit 3, the shape is shifted into the bits above
            // bit 0, and bit 0 is the emphasis flag tested when reordering.
            return ((long)ToArgb(marker.Color) << 3) | ((long)(int)marker.Shape << 1) | (marker.Emphasized ? 1L : 0L);
        }

        private static XyScatterRenderableSeries NewPointSeries(ChartPointMarker sample)
        {
            BasePointMarker marker;
            switch (sample.Shape)
            {
                case ChartMarkerShape.Square:
                    marker = new SquarePointMarker();
                    break;
                case ChartMarkerShape.Triangle:
                    marker = new TrianglePointMarker();
                    break;
                case ChartMarkerShape.Cross:
                    marker = new CrossPointMarker();
                    break;
                default:
                    marker = new EllipsePointMarker();
                    break;
            }
            Color color = sample.Color;
            // Emphasized markers are 11 pixels wide with a denser fill; normal ones are 9 pixels
            // wide with a lighter fill. The stroke uses the full colour.
            double size = sample.Emphasized ? EmphasizedMarkerPixels : PointMarkerPixels;
            marker.Width = size;
            marker.Height = size;
            marker.Stroke = color;
            // The fill keeps the marker's RGB but swaps its alpha for the emphasized or normal
            // value, so the fill is always translucent even if the colour is opaque.
            marker.Fill = Color.FromArgb(sample.Emphasized ? EmphasizedMarkerFillAlpha : PointMarkerFillAlpha,
                color.R, color.G, color.B);
            marker.StrokeThickness = sample.Emphasized ? EmphasizedMarkerStroke : PointMarkerStroke;
            XyScatterRenderableSeries series = new XyScatterRenderableSeries();
            series.PointMarker = marker;
            series.ResamplingMode = ResamplingMode.None;
            series.IsVisible = false;
            return series;
        }

        private static uint ToArgb(Color color)
        {
            // Alpha, red, green and blue are packed into one 32-bit value for use in the series
            // key.
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
        }

        /// <summary>표식 자리를 중심으로 방향을 향한 화살촉 다각형(끝점을 다시 닫는다).</summary>
        private static Point[] Arrow(PlacedMarker marker)
        {
            // The normal is the direction turned by a quarter turn, and is used to spread the two
            // barbs.
            double dirX = marker.DirX;
            double dirY = marker.DirY;
            double normalX = -dirY;
            double normalY = dirX;
            double halfLength = ArrowLengthPixels * 0.5;
            double halfWidth = ArrowWidthPixels * 0.5;
            double tipX = marker.X + dirX * halfLength;
            double tipY = marker.Y + dirY * halfLength;
            double backX = marker.X - dirX * halfLength;
            double backY = marker.Y - dirY * halfLength;
            // The notch lies 45% of half the length in from the back, pointing toward the tip. For
            // example, 7 × 0.45 = 3.15 pixels. This gives the head its swallowtail shape.
            double notchX = backX + dirX * halfLength * 0.45;
            double notchY = backY + dirY * halfLength * 0.45;
            return new[]
            {
                new Point(tipX, tipY),
                new Point(backX + normalX * halfWidth, backY + normalY * halfWidth),
                new Point(notchX, notchY),
                new Point(backX - normalX * halfWidth, backY - normalY * halfWidth),
                new Point(tipX, tipY)
            };
        }

        /// <summary>
        /// A marker already mapped to pixels: its anchor, a unit direction in pixel space, its
        /// label point and its number, where a negative number means no label.
        /// </summary>
        private struct PlacedMarker
        {
            public double X;
            public double Y;
            public double DirX;
            public double DirY;
            public double LabelX;
            public double LabelY;
            public int Number;
        }

        private sealed class MarkerSeries : CustomRenderableSeries
        {
            private readonly SciChartVectorLayer _owner;
            public MarkerSeries(SciChartVectorLayer owner) { _owner = owner; }
            /// <summary>
            /// Draw ignores the two-point data and delegates to the owner. Any exception from arrow
            /// or number drawing is written to the trace output and not thrown out of Draw.
            /// </summary>
            protected override void Draw(IRenderContext2D renderContext, IRenderPassData renderPassData)
            {
                try
                {
                    _owner.DrawMarkers(renderContext, renderPassData);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("벡터 레이어 표식을 그리지 못했습니다: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The kind selects how AppendShape flattens a shape and how Distance measures to it.
        /// </summary>
        private enum ShapeKind : byte { Line, Circle, Arc, Polyline }

        /// <summary>
        /// The meaning of A to E depends on Kind: for a line, two endpoints; for a circle, centre
        /// and radius; for an arc, also the start angle in D and the sweep in degrees in E.
        /// Polylines use Xs, Ys, Count and Closed. The Min and Max fields hold a bounding box in
        /// value units.
        /// </summary>
        private struct VectorShape
        {
            public ShapeKind Kind;
            public int Group;
            public int Id;
            public double A, B, C, D, E;
            public double[] Xs;
            public double[] Ys;
            public int Count;
            public bool Closed;
            public double MinX, MinY, MaxX, MaxY;
        }

        /// <summary>
        /// Shapes holds indexes into the layer's _shapes list. IsVisible remembers the caller's
        /// choice separately from the series, whose visibility also depends on having data.
        /// </summary>
        private sealed class VectorGroup
        {
            public VectorGroup(FastLineRenderableSeries series)
            {
                Series = series;
                IsVisible = true;
            }
            public FastLineRenderableSeries Series { get; private set; }
            public List<int> Shapes { get; private set; } = new List<int>();
            public bool IsVisible { get; set; }
        }

        /// <summary>
        /// A valid group is an index of an existing group.
        /// </summary>
        private bool IsGroup(int group) { return group >= 0 && group < _groups.Count; }

        private void Add(int group, VectorShape shape)
        {
            // Unlike the other group methods, adding a shape to a missing group throws.
            if (!IsGroup(group))
            {
                throw new ArgumentOutOfRangeException("group", "없는 그룹입니다. AddGroup 으로 먼저 만드세요.");
            }
            shape.Group = group;
            List<int> ids;
            if (!_byId.TryGetValue(shape.Id, out ids))
            {
                ids = new List<int>(1);
                _byId[shape.Id] = ids;
            }
            // The new shape's index is the current list length, recorded in the id map and the
            // group's list before the append so that all three stay in step.
            ids.Add(_shapes.Count);
            _groups[group].Shapes.Add(_shapes.Count);
            _shapes.Add(shape);
            // 평탄화는 다음 Flush 에서 한 번에 한다. 전체 범위는 도형마다 넓힌다.
            _shapesDirty = true;
            // The overall bounds only grow here. They feed CoarseTolerance and the marker extent.
            if (!_hasBounds)
            {
                _minX = shape.MinX;
                _maxX = shape.MaxX;
                _minY = shape.MinY;
                _maxY = shape.MaxY;
                _hasBounds = true;
            }
            else
            {
                if (shape.MinX < _minX) _minX = shape.MinX;
                if (shape.MaxX > _maxX) _maxX = shape.MaxX;
                if (shape.MinY < _minY) _minY = shape.MinY;
                if (shape.MaxY > _maxY) _maxY = shape.MaxY;
            }
        }

        private static void ArcBounds(ref VectorShape shape)
        {
            // 양의 총각으로 정규화한 시작각과 총각
            double start;
            double sweep;
            // A negative sweep is turned into a positive one starting at the other end, so the
            // checks below only deal with counter-clockwise spans.
            NormalizeArc(shape.D, shape.E, out start, out sweep);
            // 두 끝점
            double ex = shape.A + shape.C * Math.Cos(start * Math.PI / 180.0);
            double ey = shape.B + shape.C * Math.Sin(start * Math.PI / 180.0);
            double ex2 = shape.A + shape.C * Math.Cos((start + sweep) * Math.PI / 180.0);
            double ey2 = shape.B + shape.C * Math.Sin((start + sweep) * Math.PI / 180.0);
            shape.MinX = Math.Min(ex, ex2);
            shape.MaxX = Math.Max(ex, ex2);
            shape.MinY = Math.Min(ey, ey2);
            shape.MaxY = Math.Max(ey, ey2);
            // 호에 포함되는 0·90·180·270도 점으로 범위를 넓힌다.
            for (int i = 0; i < 4; i++)
            {
                double angle = i * 90.0;
                if (!ContainsAngle(start, sweep, angle))
                {
                    continue;
                }
                double x = shape.A + shape.C * Math.Cos(angle * Math.PI / 180.0);
                double y = shape.B + shape.C * Math.Sin(angle * Math.PI / 180.0);
                if (x < shape.MinX) shape.MinX = x;
                if (x > shape.MaxX) shape.MaxX = x;
                if (y < shape.MinY) shape.MinY = y;
                if (y > shape.MaxY) shape.MaxY = y;
            }
        }

        private static void NormalizeArc(double startDeg, double sweepDeg, out double start, out double sweep)
        {
            // For example, start 30 with sweep -90 becomes start -60 with sweep 90, which covers
            // the same span of the circle.
            start = sweepDeg < 0.0 ? startDeg + sweepDeg : startDeg;
            sweep = Math.Abs(sweepDeg);
        }

        private static bool ContainsAngle(double start, double sweep, double angleDeg)
        {
            // The angle's offset from the start is brought into 0..360 by hand, because C# % keeps
            // the sign. For example, with start -60 and angle 0, the offset is 60.
            double d = (angleDeg - start) % 360.0;
            if (d < 0.0)
            {
                d += 360.0;
            }
            // The arc contains the angle when the offset is no more than the sweep. For example,
            // with start -60 and sweep 90, angle 270 has offset 330 and is outside.
            return d <= sweep;
        }

        private static double Distance(VectorShape shape, double x, double y)
        {
            switch (shape.Kind)
            {
                case ShapeKind.Line:
                    return SegmentDistance(shape.A, shape.B, shape.C, shape.D, x, y);
                case ShapeKind.Circle:
                    // For a circle, the distance is how far the point lies from the ring, so the
                    // inside of the circle does not count as a hit.
                    return Math.Abs(Hypot(x - shape.A, y - shape.B) - shape.C);
                case ShapeKind.Arc:
                    return ArcDistance(shape, x, y);
                case ShapeKind.Polyline:
                    return PolylineDistance(shape, x, y);
            }
            return double.MaxValue;
        }

        private static double ArcDistance(VectorShape shape, double x, double y)
        {
            double start;
            double sweep;
            NormalizeArc(shape.D, shape.E, out start, out sweep);
            // 점의 각이 호 안에 있으면 원까지의 거리
            {
                double dx = x - shape.A;
                double dy = y - shape.B;
                double radius = Hypot(dx, dy);
                // A point at the centre has no angle and falls through to the endpoint distance.
                if (radius > 1e-12)
                {
                    double angle = Math.Atan2(dy, dx) * 180.0 / Math.PI;
                    // The angle from Atan2 lies between -180 and 180, and ContainsAngle wraps it.
                    // For example, -30 lies inside an arc from -60 sweeping 90.
                    if (ContainsAngle(start, sweep, angle))
                    {
                        return Math.Abs(radius - shape.C);
                    }
                }
            }
            // 아니면 두 끝점 중 가까운 쪽까지의 거리
            double a0 = start * Math.PI / 180.0;
            double a1 = (start + sweep) * Math.PI / 180.0;
            // A point outside the arc's angular span is measured to the nearer of the two arc
            // endpoints.
            double d0 = Hypot(x - (shape.A + shape.C * Math.Cos(a0)), y - (shape.B + shape.C * Math.Sin(a0)));
            double d1 = Hypot(x - (shape.A + shape.C * Math.Cos(a1)), y - (shape.B + shape.C * Math.Sin(a1)));
            return Math.Min(d0, d1);
        }

        private static double PolylineDistance(VectorShape shape, double x, double y)
        {
            // A single-point polyline is treated as a point.
            if (shape.Count == 1)
            {
                return Hypot(x - shape.Xs[0], y - shape.Ys[0]);
            }
            double best = double.MaxValue;
            for (int i = 1; i < shape.Count; i++)
            {
                double d = SegmentDistance(shape.Xs[i - 1], shape.Ys[i - 1], shape.Xs[i], shape.Ys[i], x, y);
                if (d < best)
                {
                    best = d;
                }
            }
            // A closed polyline also tests the closing segment. Unlike AppendShape, this applies
            // even with two points.
            if (shape.Closed)
            {
                int last = shape.Count - 1;
                double d = SegmentDistance(shape.Xs[last], shape.Ys[last], shape.Xs[0], shape.Ys[0], x, y);
                if (d < best)
                {
                    best = d;
                }
            }
            return best;
        }

        private static double SegmentDistance(double ax, double ay, double bx, double by, double x, double y)
        {
            double dx = bx - ax;
            double dy = by - ay;
            double lengthSquared = dx * dx + dy * dy;
            // A near-zero segment is measured as the point at its start.
            if (lengthSquared <= 1e-24)
            {
                return Hypot(x - ax, y - ay);
            }
            // t is the projection of the point onto the segment as a fraction of its length.
            // Clamping it to 0..1 measures to the nearer endpoint when the projection falls
            // outside.
            double t = ((x - ax) * dx + (y - ay) * dy) / lengthSquared;
            if (t < 0.0) t = 0.0;
            else if (t > 1.0) t = 1.0;
            return Hypot(x - (ax + dx * t), y - (ay + dy * t));
        }

        private static double Hypot(double dx, double dy)
        {
            // This is the plain Euclidean length, with no guard against overflow for very large
            // values.
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }

}
