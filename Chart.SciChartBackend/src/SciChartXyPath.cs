using System;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using SciChart.Data.Numerics;
using SciChart.Drawing;

namespace Chart.SciChartBackend
{
    /// <summary>X-Y 임의 점열 선 1개의 SciChart 구현.</summary>
    /// <remarks>
    /// X·Y 모두 실수인 점 쌍열을 <see cref="XyDataSeries{T1,T2}"/> 에 적재해 띄운다.
    /// X 가 정렬되어 있지 않아도 되도록 AcceptsUnsortedData 를 켠다.
    /// </remarks>
    public sealed class SciChartXyPath
    {
        private readonly FastLineRenderableSeries _series;
        private readonly XyDataSeries<double, double> _data;
        private ChartLineStyle _style;
        private double[] _xs;
        private double[] _ys;
        private int _count;
        private bool _applying;
        private bool _visible = true;
        private readonly PathPalette _palette = new PathPalette();

        internal SciChartXyPath(FastLineRenderableSeries series, ChartLineStyle style)
        {
            _series = series;
            // Unsorted X must be accepted because a free path can turn back on itself; with a
            // sorted series such appends would be rejected or misdrawn.
            _data = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            _series.DataSeries = _data;
            // Resampling stays off so every point is drawn in order; per-point emphasis colours
            // rely on the drawn index matching the loaded index.
            _series.ResamplingMode = ResamplingMode.None;
            // Picks up visibility toggled from outside, such as by the legend, so the stored flag
            // follows the user's choice.
            _series.IsVisibleChanged += OnSeriesVisibleChanged;
            SetStyle(style);
            ApplyVisibility();
        }

        /// <summary>선을 보이게(참) 또는 숨김(거짓) 만든다. 점이 없으면 그림도 없다.</summary>
        public bool IsVisible
        {
            get { return _visible; }
            set { _visible = value; ApplyVisibility(); }
        }
        /// <summary>범례 등에서 선을 끄거나 켤 때 알린다.</summary>
        public event EventHandler VisibilityChanged;
        public string Label
        {
            get { return _data.SeriesName; }
            set { _data.SeriesName = value; }
        }
        /// <summary>i번째 점의 라벨을 만드는 함수.</summary>
        public Func<int, string> PointLabel { get; set; }
        /// <summary>이 선이 범례에 나오는지. 거짓이면 <c>Tag</c> 로 표시해 범례에서 거른다.</summary>
        public bool InLegend
        {
            get { return _series.Tag != SciChartSurfaceBase.NoLegendTag; }
            set { _series.Tag = value ? null : SciChartSurfaceBase.NoLegendTag; }
        }

        /// <summary>점 쌍열(X, Y 길이 같음)로 선을 그린다. 배열은 복사본을 들고 있지 않으니 호출자는 그리는 동안 덮어쓰지 말 것.</summary>
        public void SetPoints(double[] xs, double[] ys, int count)
        {
            // A null array means zero points rather than an error, so the data is cleared and the
            // series hidden.
            if (xs == null || ys == null) count = 0;
            if (count < 0) count = 0;
            // The length check only runs when count is positive, so null arrays with any count
            // never reach xs.Length.
            if (count > 0 && (xs.Length < count || ys.Length < count))
                throw new ArgumentException("count 가 배열 길이보다 큽니다.", "count");
            // The caller's arrays are kept by reference; Xs, Ys and Count read them back later.
            _xs = xs; _ys = ys; _count = count;
            // Clear and Append are batched so the surface redraws once, not once per step.
            using (_data.SuspendUpdates())
            {
                _data.Clear();
                if (count > 0) _data.Append(SciChartLines.Head(xs, count), SciChartLines.Head(ys, count));
            }
            ApplyVisibility();
        }
        /// <summary>적재된 점열 끝에 from 부터 count 개의 점을 잇는다. from 이 적재된 점 수와 맞지 않으면
        /// <see cref="SetPoints"/> 로 처음부터 다시 싣는다.</summary>
        public void AppendPoints(double[] xs, double[] ys, int from, int count)
        {
            if (xs == null || ys == null || from < 0 || count <= 0) return;
            // If the append does not continue exactly where the loaded data ends, everything is
            // reloaded: with 10 points loaded and from = 8, the series is rebuilt with 8 + count
            // points.
            if (from != _count || _data.Count != _count) { SetPoints(xs, ys, from + count); return; }
            // This check runs only after the reload branch, because SetPoints does its own length
            // check.
            if (xs.Length < from + count || ys.Length < from + count)
                throw new ArgumentException("from + count 가 배열 길이보다 큽니다.", "count");
            _xs = xs; _ys = ys; _count = from + count;
            using (_data.SuspendUpdates())
            {
                // Only the new slice is added; the points before from are assumed unchanged in the
                // caller's arrays.
                _data.Append(new ArraySegment<double>(xs, from, count), new ArraySegment<double>(ys, from, count));
            }
            ApplyVisibility();
        }

        /// <summary>양식을 바꾼다.</summary>
        public void SetStyle(ChartLineStyle style)
        {
            if (style == null) return;
            _style = style;
            SciChartLines.ApplyStyle(_series, style);
        }

        /// <summary>from~to 구간의 점만 원래 색으로 두고, 다른 구간의 점은 <paramref name="outside"/> 색으로 물들인다.</summary>
        public void SetEmphasis(int from, int to, Color outside)
        {
            _palette.HasEmphasis = true;
            _palette.From = from;
            _palette.To = to;
            _palette.Outside = outside;
            ApplyPalette();
        }

        /// <summary>강조 구간을 풀어 점 전체를 원래 색으로 그린다.</summary>
        public void ClearEmphasis()
        {
            _palette.HasEmphasis = false;
            ApplyPalette();
        }

        internal Color Color { get { return _style != null ? _style.Color : Colors.Gray; } }
        /// <summary>
        /// Hidden or empty paths count as having no points, so code that reads Xs and Ys skips
        /// them.
        /// </summary>
        internal bool HasPoints { get { return _visible && _count > 0 && _xs != null && _ys != null; } }
        /// <summary>적재된 X 점열(복사본 아님, 읽기 전용).</summary>
        internal double[] Xs { get { return _xs; } }
        /// <summary>적재된 Y 점열(복사본 아님, 읽기 전용).</summary>
        internal double[] Ys { get { return _ys; } }
        /// <summary>적재된 점 개수.</summary>
        internal int Count { get { return _count; } }

        private void ApplyVisibility()
        {
            // The flag marks this change as self-made, so OnSeriesVisibleChanged does not mistake
            // an empty-data hide for a user hide.
            _applying = true;
            // An empty series is hidden even when _visible is true; _visible keeps the request so
            // the line reappears once points arrive.
            try { _series.IsVisible = _visible && _count > 0; }
            finally { _applying = false; }
        }

        private void OnSeriesVisibleChanged(object sender, EventArgs e)
        {
            // Only outside changes that differ from the stored request update it and raise
            // VisibilityChanged.
            if (_applying || _series.IsVisible == _visible) return;
            _visible = _series.IsVisible;
            if (VisibilityChanged != null) VisibilityChanged(this, EventArgs.Empty);
        }

        /// <summary>시리즈에 팔레트를 걸고 범위 재계산 없이 다시 그린다.</summary>
        private void ApplyPalette()
        {
            // With no emphasis the provider is removed entirely, so the line is drawn without any
            // per-point callback.
            _series.PaletteProvider = _palette.HasEmphasis ? _palette : null;
            // RangeMode.None repaints with new colours but keeps the current axis range, so the
            // view does not rescale.
            _data.InvalidateParentSurface(RangeMode.None, false);
        }
        /// <summary>구간 강조 팔레트(<see cref="SetEmphasis"/>/<see cref="ClearEmphasis"/>).</summary>
        private sealed class PathPalette : IStrokePaletteProvider
        {
            internal bool HasEmphasis;
            internal int From, To;
            internal Color Outside;
            public void OnBeginSeriesDraw(IRenderableSeries rSeries) { }
            public Color? OverrideStrokeColor(IRenderableSeries rSeries, int index, IPointMetadata metadata)
            {
                // From and To are both inclusive. With From = 3 and To = 5, points 0 to 2 and 6
                // onward take Outside, while 3 to 5 keep the style colour.
                return HasEmphasis && (index < From || index > To) ? Outside : (Color?)null;
            }
        }
    }
}
