using System;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Numerics;

namespace Chart.SciChartBackend
{
    /// <summary>균일 간격 표본열 채널 1개의 SciChart 구현.</summary>
    /// <remarks>
    /// 시간 좌표는 시작 시각부터 일정한 샘플 간격으로 놓이므로 <see cref="UniformXyDataSeries{T}"/> 를 쓴다.
    /// 채널은 왼쪽 또는 오른쪽 Y축에 그릴 수 있다.
    /// </remarks>
    public sealed class SciChartSignalChannel
    {
        private readonly SciChartTimeChart _chart;
        private readonly FastLineRenderableSeries _series;
        private readonly UniformXyDataSeries<double> _data;
        private ChartLineStyle _style;
        private double[] _ys;
        private int _count;
        private bool _applying;
        private bool _rightAxis;
        private double _start;
        private bool _visible = true;
        private double _interval = 1.0;

        internal SciChartSignalChannel(SciChartTimeChart chart, FastLineRenderableSeries series, ChartLineStyle style)
        {
            _chart = chart;
            _series = series;
            _data = new UniformXyDataSeries<double>(0.0, 1.0);
            _series.DataSeries = _data;
            _series.IsVisibleChanged += OnSeriesVisibleChanged;
            SetStyle(style);
            ApplyVisibility();
        }

        /// <summary>계열을 보이게(참) 또는 숨김(거짓) 만든다. 적재된 값이 없으면 그림도 없다.</summary>
        public bool IsVisible
        {
            get { return _visible; }
            set { _visible = value; ApplyVisibility(); }
        }
        /// <summary>범례 등에서 계열을 끄거나 켤 때 알린다.</summary>
        public event EventHandler VisibilityChanged;
        public string Label
        {
            get { return _data.SeriesName; }
            set { _data.SeriesName = value; }
        }
        /// <summary>오른쪽 Y축에 그릴지(참) 왼쪽 Y축에 그릴지(거짓).</summary>
        public bool UseRightAxis
        {
            get { return _rightAxis; }
            // The right axis is always "RightAxis"; the left axis id comes from the chart.
            set { _rightAxis = value; _series.YAxisId = value ? "RightAxis" : _chart.LeftAxisId; }
        }

        /// <summary>앞쪽 몇 개만 적재한다. 배열은 복사본을 들고 있지 않으니 호출자는 그리는 동안 덮어쓰지 말 것.</summary>
        public void SetSamples(double[] ys, int count, double sampleIntervalSeconds, double startSeconds)
        {
            if (ys == null) count = 0;
            if (count < 0) count = 0;
            if (count > 0 && ys.Length < count)
                throw new ArgumentException("count 가 배열 길이보다 큽니다.", "count");
            // The interval must be positive because TryGetSample and UpdateDensityMarkers divide
            // by it.
            if (sampleIntervalSeconds <= 0.0)
                throw new ArgumentOutOfRangeException("sampleIntervalSeconds", "샘플 간격은 0 보다 커야 합니다.");
            _ys = ys; _count = count; _interval = sampleIntervalSeconds; _start = startSeconds;
            using (_data.SuspendUpdates())
            {
                _data.Clear();
                // Start and step are set inside the suspended block, so X positions and values
                // change together in one redraw.
                _data.XStart = startSeconds;
                _data.XStep = sampleIntervalSeconds;
                if (count > 0) _data.Append(SciChartLines.Head(ys, count));
            }
            ApplyVisibility();
        }

        /// <summary>양식을 바꾼다.</summary>
        public void SetStyle(ChartLineStyle style)
        {
            if (style == null) return;
            _style = style;
            SciChartLines.ApplyStyle(_series, style);
            // 점 표식이 있으면 그 크기로 밀도 표식을 다시 건다.
            if (_series.PointMarker != null) SciChartLines.SetDensityMarker(_series, true, _series.PointMarker.Width);
        }

        internal Color Color { get { return _style != null ? _style.Color : Colors.Gray; } }
        internal string YAxisId { get { return _series.YAxisId; } }
        /// <summary>
        /// This is true only while the series is actually shown, so a hidden or empty channel does
        /// not claim the right axis.
        /// </summary>
        internal bool IsUsingRightAxis { get { return _rightAxis && _series.IsVisible; } }
        internal bool IsShown { get { return _series.IsVisible; } }

        /// <summary>균일 격자 위 가장 가까운 X 좌표와 그때 값. 이 채널에 적재된 값이 없으면 거짓.</summary>
        internal bool TryGetSample(double x, out double snappedX, out double value)
        {
            snappedX = 0.0; value = 0.0;
            if (_ys == null || _count <= 0 || _interval <= 0.0) return false;
            // This rounds to the nearest sample index. With start 0, interval 0.5 and x = 1.3, 2.6
            // rounds to index 3 and the snapped X is 1.5.
            long index = (long)Math.Round((x - _start) / _interval);
            // X values outside the data clamp to the first or last sample, so a loaded channel
            // always returns true.
            if (index < 0) index = 0;
            if (index > _count - 1) index = _count - 1;
            snappedX = _start + index * _interval;
            value = _ys[index];
            return true;
        }

        /// <summary>보이는 X 범위에서 점 하나에 돌아가는 픽셀 수가 <paramref name="minPixelsPerPoint"/> 이상이면
        /// 샘플 자리에 밀도 표식을 깔고, 아니면 표식을 숨긴다.</summary>
        internal void UpdateDensityMarkers(double xMin, double xMax, double widthPx, double minPixelsPerPoint, double markerSize)
        {
            if (!_series.IsVisible || _count <= 0 || _interval <= 0.0)
            {
                SciChartLines.SetDensityMarker(_series, false, markerSize);
                return;
            }
            double from = Math.Max(xMin, _start);
            // The visible range is clipped to the span the samples actually cover.
            double to = Math.Min(xMax, _start + (_count - 1) * _interval);
            // This counts samples inside the clipped span. A span of 0 to 2 s at a 0.5 s interval
            // holds 5 samples; a range with no overlap holds 0.
            double visiblePoints = to >= from ? (to - from) / _interval + 1.0 : 0.0;
            // For example, 5 samples over 400 px gives 80 px each, so markers show when the
            // minimum is 80 or less.
            SciChartLines.SetDensityMarker(_series, visiblePoints > 0.0 && widthPx / visiblePoints >= minPixelsPerPoint, markerSize);
        }

        /// <summary>밀도 표식을 숨긴다.</summary>
        internal void HideDensityMarkers()
        {
            SciChartLines.SetDensityMarker(_series, false, 0.0);
        }

        private void ApplyVisibility()
        {
            _applying = true;
            // A null array or zero count hides the series whatever _visible says.
            try { _series.IsVisible = _visible && _count > 0 && _ys != null; }
            finally { _applying = false; }
        }

        private void OnSeriesVisibleChanged(object sender, EventArgs e)
        {
            // Self-made changes and changes that match the stored request raise no event.
            if (_applying || _series.IsVisible == _visible) return;
            _visible = _series.IsVisible;
            if (VisibilityChanged != null) VisibilityChanged(this, EventArgs.Empty);
        }
    }
}
