using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Chart.SciChartBackend
{
    // The chart's arrow field, as a renderable series rather than
    // a second "SciChartSurface": it is drawn together with the
    // signal lines on the consolidated chart's own surface.
    //
    // The arrows are SciChart's own: per-point direction and
    // magnitude, length and colour driven by magnitude, and a
    // colormap with its value bar.
    public sealed class SciChartVectorField
    {
        // width of the colouring bar (pixels)
        private const double ColorbarWidth = 64;

        private readonly VectorFieldRenderableSeries _series;
        private readonly Action<UIElement>           _setSide;

        private double   _maxMagnitude;
        private double   _maxArrowPixels = 20;
        private bool     _visible = true;

        private string                   _barLabel;
        private Grid          _bar;
        private TextBlock     _barTitle;
        private HeatmapColorMap          _barMap;
        private Thickness                _plotInsets = new Thickness(4, 4, 4, 4);
        private ChartTheme   _theme;
        private ChartColormap            _map = ChartColormap.Turbo;

        internal SciChartVectorField(
            VectorFieldRenderableSeries series,
            Action<UIElement> setSide)
        {
            _series  = series;
            _setSide = setSide;

            // Length in pixels proportional to magnitude, and colour by magnitude, so
            // MagnitudeScale and the palette range decide what the user sees.
            _series.LengthMode =
                SciChart.Charting.Visuals.RenderableSeries.VectorLengthMode.MagnitudePixels;
            _series.ColorMode =
                SciChart.Charting.Visuals.RenderableSeries.VectorColorMode.ByMagnitude;
            _series.CullingCellSizePx = 0; // no culling by default
            _series.StrokeThickness = 1;
            _series.AntiAliasing    = true;

            ApplyColormap();
        }

        public bool IsVisible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                _series.IsVisible = value;
            }
        }

        // Feeds one capture's worth of vectors: points plus their
        // directions, all in value coordinates on the chart's own
        // axes. The buffers are copied, so the caller may keep
        // reusing its own.
        public void SetVectors(
            double[] xs, double[] ys,
            double[] dxs, double[] dys, int count)
        {
            if (xs == null || ys == null || dxs == null || dys == null)
                return;
            if (count < 0)
                count = 0;

            // count is capped to the shortest of the four arrays, so mismatched lengths truncate
            // instead of throwing.
            count = Math.Min(count,
                Math.Min(xs.Length, Math.Min(ys.Length,
                    Math.Min(dxs.Length, dys.Length))));

            // The data is copied into fresh arrays, which lets the caller go on reusing its own
            // buffers.
            var px = new double[count];
            var py = new double[count];
            var cx = new double[count];
            var cy = new double[count];

            // The maximum is reset for every call, so the scale follows the current frame only and
            // can shrink as well as grow.
            _maxMagnitude = 0;
            for (int i = 0; i < count; i++)
            {
                px[i] = xs[i];
                py[i] = ys[i];
                cx[i] = dxs[i];
                cy[i] = dys[i];

                double m = Math.Sqrt(dxs[i] * dxs[i] + dys[i] * dys[i]);
                if (m > _maxMagnitude)
                    _maxMagnitude = m;
            }

            // A new data series on each call replaces the previous vectors entirely.
            _series.DataSeries = new NonUniformVectorFieldDataSeries(
                px, py, cx, cy, null);

            // colormap in absolute native units: a new maximum can
            // appear with a new frame
            ApplyColormap();
            // The length comes after the maximum has been updated, so the longest arrow in this
            // frame is drawn at _maxArrowPixels.
            ApplyArrowLength();
        }

        // The colormap the arrows are coloured in.
        public void SetColormap(ChartColormap map)
        {
            _map = map;
            ApplyColormap();
        }

        // Longest arrow, in pixels; 0 or below leaves the current
        // scale as it is.
        public void SetMaxArrowLength(double pixels)
        {
            // The stored value is kept even when it is zero or below; ApplyArrowLength then leaves
            // the scale unchanged.
            _maxArrowPixels = pixels;
            ApplyArrowLength();
        }

        // Shows the colormap's value axis: a bar beside the plot
        // area with the given title. An empty or null label hides
        // the bar.
        public void ShowColorbar(string label)
        {
            _barLabel = label;
            ApplyColorbar();
        }

        // The colormap bar matches the plot area's slot.
        internal void SetPlotInsets(double top, double bottom)
        {
            _plotInsets = new Thickness(4, Math.Max(0, top), 4,
                Math.Max(0, bottom));
            if (_barMap != null)
                _barMap.Margin = _plotInsets;
        }

        // The chart's theme changed: the colormap bar follows.
        internal void ApplyTheme(ChartTheme theme)
        {
            _theme = theme;
            ApplyBarTheme();
        }

        private void ApplyArrowLength()
        {
            if (_maxArrowPixels <= 0)
                return;

            // MagnitudeScale maps a native magnitude to pixels, so
            // the longest arrow gets the configured length.
            _series.MagnitudeScale =
                _maxMagnitude > 0 ? _maxArrowPixels / _maxMagnitude : 1;
        }

        private void ApplyColormap()
        {
            // A palette maximum of 1 stands in when there are no vectors or they all have zero
            // magnitude, so the palette range is never empty.
            HeatmapColorPalette palette = CreatePalette(_map,
                _maxMagnitude > 0 ? _maxMagnitude : 1);

            _series.ColorMap = palette;

            // The bar shares the series' palette and range, so its labels always match the arrow
            // colours.
            if (_barMap != null)
            {
                _barMap.ColorMap     = palette;
                _barMap.Minimum      = palette.Minimum;
                _barMap.Maximum      = palette.Maximum;
            }
        }

        private void ApplyColorbar()
        {
            if (string.IsNullOrEmpty(_barLabel))
            {
                if (_bar != null)
                {
                    // Passing null to _setSide takes the bar down; clearing the fields afterwards
                    // means a later label builds a new bar.
                    _setSide(null);
                    _bar = null;
                    _barTitle = null;
                    _barMap = null;
                }
                return;
            }

            if (_bar == null)
            {
                _barTitle = new TextBlock
                {
                    Margin = new Thickness(0, 4, 8, 4),
                    VerticalAlignment = VerticalAlignment.Center,
                    TextAlignment = TextAlignment.Center,
                    LayoutTransform = new RotateTransform(-90),
                };

                _barMap = new HeatmapColorMap
                {
                    Orientation  = System.Windows.Controls.Orientation.Vertical,
                    Width        = ColorbarWidth,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Margin = _plotInsets,
                    TextFormatting = "0.###",
                    BorderThickness = new Thickness(1),

                    // The colormap is the series' invariant, not a
                    // per-chart customisation: dragging its axis
                    // would leave the arrows painted against a
                    // range they no longer encode.
                    EnableAxisDrag = false,
                };

                _bar = new Grid();
                _bar.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = GridLength.Auto });
                _bar.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = GridLength.Auto });

                Grid.SetColumn(_barTitle, 1);
                _bar.Children.Add(_barTitle);
                _bar.Children.Add(_barMap);

                // The bar is handed to _setSide before it is coloured and themed; both take effect
                // when it is first shown.
                _setSide(_bar);

                ApplyColormap();
                ApplyBarTheme();
            }

            _barTitle.Text = _barLabel;
        }

        private void ApplyBarTheme()
        {
            // A bar built before any theme arrives stays unthemed until ApplyTheme is called.
            if (_bar == null || _theme == null)
                return;

            var fore = new System.Windows.Media.SolidColorBrush(_theme.Axis);
            fore.Freeze();
            var back = new System.Windows.Media.SolidColorBrush(_theme.Figure);
            back.Freeze();

            _barTitle.Foreground = fore;
            _barMap.Foreground   = fore;
            _barMap.BorderBrush  = fore;
            _barMap.Background   = back;
        }

        // the colormaps as evenly spaced gradient stops
        private static HeatmapColorPalette CreatePalette(
            ChartColormap map, double maximum)
        {
            string[] stops;
            switch (map)
            {
                case ChartColormap.Viridis:
                    stops = new[] { "#440154", "#3B528B", "#21918C",
                        "#5EC962", "#FDE725" };
                    break;
                case ChartColormap.Plasma:
                    stops = new[] { "#0D0887", "#7E03A8", "#CC4778",
                        "#F89540", "#F0F921" };
                    break;
                case ChartColormap.Inferno:
                    stops = new[] { "#000004", "#57106E", "#BC3754",
                        "#F98E09", "#FCFFA4" };
                    break;
                default:
                    stops = new[] { "#30123B", "#4662D7", "#36AAF9",
                        "#1AE4B6", "#72FE5E", "#C8EF34", "#FABA39",
                        "#F66B19", "#7A0403" };
                    break;
            }

            var palette = new HeatmapColorPalette
            {
                Minimum = 0,
                Maximum = maximum,
            };

            for (int i = 0; i < stops.Length; i++)
            {
                var color = (Color)ColorConverter.ConvertFromString(stops[i]);
                // Stops are evenly spaced from 0 to 1, e.g. five stops land at 0, 0.25, 0.5, 0.75
                // and 1; every list has at least two stops, so there is no division by zero.
                palette.GradientStops.Add(new GradientStop(
                    color, (double)i / (stops.Length - 1)));
            }

            return palette;
        }
    }
}
