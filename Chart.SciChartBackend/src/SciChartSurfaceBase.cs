using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using SciChart.Charting;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Events;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using SciChart.Drawing.Common;
using SciChart.Drawing.HighQualityRasterizer;
using SciChart.Drawing.HighSpeedRasterizer;

namespace Chart.SciChartBackend
{
    /// <summary>
    /// Foundation shared by every SciChart-backed chart view: it owns the
    /// <see cref="SciChartSurface"/> plus two <b>numeric</b> axes and everything
    /// that must behave identically on all of them: pixel↔data mapping, live
    /// axis view, zoom/fit, titles/formats/limits, legend, theme and the
    /// renderer choice.
    /// <para>
    /// The interactive modifier set (rubber-band zoom, pan, wheel zoom and the
    /// pointer modifier) is built by <see cref="ApplyModifiers"/>; a side panel
    /// is docked via <see cref="SetSideElement"/>.
    /// </para>
    /// Host it as <see cref="Element"/>.
    /// </summary>
    public abstract class SciChartSurfaceBase
    {
        /// <summary>
        /// Marker (assigned to a series' <c>Tag</c>) to keep that series out
        /// of the legend.
        /// </summary>
        internal static readonly object NoLegendTag = new object();

        private readonly Grid _host;
        private readonly SciChartSurface _surface;
        private readonly NumericAxis _xAxis;
        private readonly NumericAxis _yAxis;
        private UIElement _side;
        private UIElement _bottom;
        private WrapPanel _legend;
        private bool _disposed;
        private bool _legendPending;
        /// <summary>
        /// NaN makes the first comparison in OnRendered fail, so the first measured plot area is
        /// always reported to OnPlotAreaChanged.
        /// </summary>
        private double _plotTop = double.NaN;
        private double _plotBottom = double.NaN;

        protected SciChartSurfaceBase()
        {
            _xAxis = NewAxis();
            _yAxis = NewAxis();
            _yAxis.AxisAlignment = AxisAlignment.Left;

            _surface = new SciChartSurface
            {
                XAxis = _xAxis,
                YAxis = _yAxis,
                Padding = new Thickness(4),
                BorderThickness = new Thickness(0),
            };

            // When the GPU engine cannot start, it downgrades to the
            // high-quality software renderer instead of throwing.
            VisualXcceleratorEngine.SetFallbackType(_surface, typeof(HighQualityRenderSurface));
            // Combined with the fallback type above, a failed GPU start switches the renderer
            // silently instead of raising.
            VisualXcceleratorEngine.SetDowngradeWithoutException(_surface, true);

            _host = new Grid();
            _host.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Column 1 is auto-sized for SetSideElement and row 1 for SetBottomElement, so docked
            // panels take space from the star-sized plot cell without covering it.
            _host.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _host.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            _host.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _host.Children.Add(_surface);

            _xAxis.VisibleRangeChanged += OnVisibleRangeChanged;
            _yAxis.VisibleRangeChanged += OnVisibleRangeChanged;
            _surface.SizeChanged += OnSizeChanged;
            _surface.MouseLeave += OnMouseLeave;
            _surface.Rendered += OnRendered;
        }

        public FrameworkElement Element => _host;

        /// <summary>
        /// Cursor position in data coordinates (pointer tracking).
        /// </summary>
        public event EventHandler<ChartPointerEventArgs> PointerMoved;

        /// <summary>
        /// Raised when the mouse leaves the plot surface.
        /// </summary>
        public event EventHandler PointerLeft;

        /// <summary>
        /// <b>Fit request</b>. When nobody handles it, the fit falls back to
        /// <see cref="ZoomFit"/>.
        /// </summary>
        public event EventHandler FitRequested;

        /// <summary>
        /// Whether a double-click on the plot resets the view.
        /// </summary>
        public bool FitOnDoubleClick { get; set; }

        /// <summary>
        /// Live displayed-range snapshot.
        /// </summary>
        public ChartAxisView AxisView
        {
            get
            {
                // After disposal, and before the axes have coordinate calculators, an all-zero
                // view is returned instead of touching the surface.
                if (_disposed)
                    return new ChartAxisView(0, 0, 0, 0, 0, 0);

                var x = _xAxis.GetCurrentCoordinateCalculator();
                var y = _yAxis.GetCurrentCoordinateCalculator();
                if (x == null || y == null)
                    return new ChartAxisView(0, 0, 0, 0, 0, 0);

                return new ChartAxisView(
                    x.VisibleMin,
                    x.VisibleMax,
                    y.VisibleMin,
                    y.VisibleMax,
                    x.Size,
                    y.Size);
            }
        }

        public void SetAxisTitles(string x, string y)
        {
            _xAxis.AxisTitle = x ?? string.Empty;
            _yAxis.AxisTitle = y ?? string.Empty;
        }

        /// <summary>
        /// Sets the axis labels' number format (.NET format string), e.g.
        /// "0.###" / "0.0e+0".
        /// </summary>
        public void SetAxisFormats(string x, string y)
        {
            // Null leaves the current format in place, whereas a null title in SetAxisTitles is
            // stored as empty text.
            if (x != null) _xAxis.TextFormatting = x;
            if (y != null) _yAxis.TextFormatting = y;
        }

        /// <summary>
        /// Sets the visible data window; ignored unless both ranges are
        /// non-empty.
        /// </summary>
        public void SetLimits(double xMin, double xMax, double yMin, double yMax)
        {
            // The negated comparisons also reject NaN bounds and equal or reversed limits; in that
            // case neither axis is changed.
            if (!(xMax > xMin) || !(yMax > yMin)) return;
            _xAxis.VisibleRange = new DoubleRange(xMin, xMax);
            _yAxis.VisibleRange = new DoubleRange(yMin, yMax);
        }

        public void ZoomFit()
        {
            if (_disposed) return;
            _surface.ZoomExtents();
        }

        /// <summary>
        /// Re-renders the surface without changing the view, running the
        /// <see cref="OnRedrawing"/> hook first.
        /// </summary>
        public void Redraw()
        {
            if (_disposed) return;
            OnRedrawing();
            _surface.InvalidateElement();
        }

        /// <summary>
        /// Shows/hides a legend docked under the plot, listing the plotted
        /// series by name with each one's own color and a visibility checkbox.
        /// </summary>
        public void ShowLegend(bool show)
        {
            // Nothing to do when the requested state matches the current one; this also keeps the
            // collection handler from being attached twice.
            if (show == (_legend != null))
                return;

            if (show)
            {
                _legend = new WrapPanel
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    Margin = new Thickness(4, 2, 4, 2),
                };
                // Subscribed before the first rebuild so series added from here on are picked up.
                _surface.RenderableSeries.CollectionChanged += OnSeriesCollectionChanged;
                RebuildLegend();
                SetBottomElement(_legend);
                // A theme applied before the legend existed is carried over here, since
                // ApplyLegendTheme skipped the missing legend.
                if (CurrentTheme != null)
                    ApplyLegendTheme(CurrentTheme);
            }
            else
            {
                // Detaching stops queued rebuilds from adding work; one already queued finds the
                // legend null and returns.
                _surface.RenderableSeries.CollectionChanged -= OnSeriesCollectionChanged;
                _legend = null;
                SetBottomElement(null);
            }
        }

        public void ApplyTheme(ChartTheme theme)
        {
            if (theme == null) return;
            CurrentTheme = theme;

            // Figure colour fills the host too, so the docked side and bottom panels share the
            // plot background.
            _host.Background = Frozen(theme.Figure);
            _surface.Background = Frozen(theme.Figure);
            _surface.GridLinesPanelStyle =
                StyleOf(typeof(GridLinesPanel), Control.BackgroundProperty, Frozen(theme.DataArea));

            ApplyAxisTheme(_xAxis, theme);
            ApplyAxisTheme(_yAxis, theme);
            ApplyLegendTheme(theme);
            OnThemeApplied(theme);
            _surface.InvalidateElement();
        }

        public void Dispose()
        {
            // Repeat calls are ignored; the flag is set before OnDisposing so handlers and
            // properties checking _disposed already short-circuit during teardown.
            if (_disposed) return;
            _disposed = true;
            OnDisposing();

            _xAxis.VisibleRangeChanged -= OnVisibleRangeChanged;
            _yAxis.VisibleRangeChanged -= OnVisibleRangeChanged;
            _surface.SizeChanged -= OnSizeChanged;
            _surface.MouseLeave -= OnMouseLeave;
            _surface.Rendered -= OnRendered;
            // Handlers are detached first so the surface's own teardown cannot call back into this
            // object.
            _surface.Dispose();
        }

        protected internal SciChartSurface Surface => _surface;
        protected internal NumericAxis XAxis => _xAxis;
        protected internal NumericAxis YAxis => _yAxis;

        /// <summary>
        /// Docks an element (e.g. a vertical colorbar panel) at the plot's
        /// right, outside the surface, so the plot keeps its room.
        /// </summary>
        protected void SetSideElement(UIElement element)
        {
            // Any previous side element is removed first, so at most one sits in column 1; passing
            // null only clears it.
            if (_side != null) _host.Children.Remove(_side);
            _side = element;
            if (element == null) return;
            Grid.SetColumn(element, 1);
            _host.Children.Add(element);
        }

        /// <summary>
        /// Docks an element (e.g. the <see cref="_legend"/>) under the plot.
        /// </summary>
        protected void SetBottomElement(UIElement element)
        {
            // Same single-slot rule for row 1; ShowLegend relies on this to put the legend in or
            // take it out.
            if (_bottom != null) _host.Children.Remove(_bottom);
            _bottom = element;
            if (element == null) return;
            Grid.SetRow(element, 1);
            _host.Children.Add(element);
        }

        protected ChartTheme CurrentTheme { get; private set; }

        /// <summary>
        /// Called right before a host-driven redraw.
        /// </summary>
        protected virtual void OnRedrawing()
        {
        }

        protected virtual void OnThemeApplied(ChartTheme theme)
        {
        }

        protected virtual void OnPlotAreaChanged(double top, double bottom)
        {
        }

        protected virtual void OnViewChanged()
        {
        }

        protected virtual void OnDisposing()
        {
        }

        protected static void ApplyAxisTheme(AxisBase axis, ChartTheme theme)
        {
            axis.TickTextBrush = Frozen(theme.Axis);
            axis.TitleStyle =
                StyleOf(typeof(SciChart.Charting.Visuals.Axes.LabelProviders.AxisTitle), Control.ForegroundProperty, Frozen(theme.Axis));
            axis.MajorGridLineStyle = LineStyle(theme.Grid);
            axis.MajorTickLineStyle = LineStyle(theme.Axis);
            axis.MinorTickLineStyle = LineStyle(theme.Axis);

            // A fully transparent minor-grid colour means the theme has no minor grid; drawing is
            // turned off rather than drawing invisible lines.
            var hasMinorGrid = theme.MinorGrid.A != 0;
            axis.DrawMinorGridLines = hasMinorGrid;
            if (hasMinorGrid)
                axis.MinorGridLineStyle = LineStyle(theme.MinorGrid);
        }

        protected static NumericAxis NewAxis()
        {
            return new NumericAxis
            {
                AutoRange = AutoRange.Never,
                DrawMajorBands = false,
                DrawMinorGridLines = false,
                TextFormatting = "0.###",
                VisibleRange = new DoubleRange(-10, 10),
            };
        }

        protected static Style LineStyle(Color color)
        {
            return StyleOf(typeof(Line), System.Windows.Shapes.Shape.StrokeProperty, Frozen(color));
        }

        protected static Style StyleOf(Type target, DependencyProperty property, object value)
        {
            var style = new Style(target);
            style.Setters.Add(new Setter(property, value));
            // Sealed so the shared style cannot be altered after it is handed to an axis or
            // surface.
            style.Seal();
            return style;
        }

        protected static SolidColorBrush Frozen(Color color)
        {
            var brush = new SolidColorBrush(color);
            // Frozen brushes are immutable and can be shared across elements and threads.
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Applies the rendering strategy (see <see cref="ChartRenderOptions"/>).
        /// The default enables the GPU engine (with the high-quality renderer
        /// as its fallback); the software modes detach the engine and set the
        /// render surface explicitly.
        /// </summary>
        internal void ApplyRenderer(ChartRenderOptions options)
        {
            switch (options.Renderer)
            {
                // The software modes disable the engine before assigning a render surface so the
                // assignment is not replaced by the GPU path.
                case ChartRenderer.CpuHighSpeed:
                    VisualXcceleratorEngine.SetIsEnabled(_surface, false);
                    _surface.RenderSurface = new HighSpeedRenderSurface();
                    break;
                case ChartRenderer.CpuHighQuality:
                    VisualXcceleratorEngine.SetIsEnabled(_surface, false);
                    _surface.RenderSurface = new HighQualityRenderSurface();
                    break;
                // Any other value, including the default, re-enables the engine and keeps the
                // current render surface as its fallback.
                default:
                    VisualXcceleratorEngine.SetIsEnabled(_surface, true);
                    break;
            }
            _surface.InvalidateElement();
        }

        /// <summary>
        /// Disables the GPU engine on the surface.
        /// </summary>
        internal void DetachGpu()
        {
            VisualXcceleratorEngine.SetIsEnabled(_surface, false);
        }

        // ---------------------------------------------------------------
        // Interactive set.
        // ---------------------------------------------------------------

        /// <summary>
        /// Builds the common modifier group: left-drag rubber-band zoom,
        /// right-drag pan, wheel zoom and the common
        /// <see cref="SciChartPointerModifier"/>.
        /// <see cref="CreateLeadingModifiers"/> runs first, so its modifiers
        /// come before the common ones.
        /// </summary>
        protected void ApplyModifiers()
        {
            var group = new ModifierGroup();
            // Leading modifiers are added first so they sit ahead of zoom and pan in the group's
            // order.
            foreach (var leading in CreateLeadingModifiers())
            {
                if (leading != null)
                    group.ChildModifiers.Add(leading);
            }
            group.ChildModifiers.Add(new RubberBandXyZoomModifier
            {
                ExecuteOn = SciChart.Charting.ChartModifiers.ExecuteOn.MouseLeftButton,
                IsAnimated = false,
                RubberBandStroke = Frozen(Color.FromRgb(0x80, 0x80, 0x80)),
                RubberBandFill = Frozen(Color.FromArgb(0x26, 0x80, 0x80, 0x80)),
                RubberBandStrokeDashArray = new DoubleCollection { 4, 3 },
            });
            group.ChildModifiers.Add(new ZoomPanModifier
            {
                ExecuteOn = SciChart.Charting.ChartModifiers.ExecuteOn.MouseRightButton,
                ClipModeX = SciChart.Charting.ClipMode.None,
            });
            group.ChildModifiers.Add(new MouseWheelZoomModifier());
            // Added last so it comes after the zoom and pan modifiers.
            group.ChildModifiers.Add(new SciChartPointerModifier(this));
            _surface.ChartModifier = group;
        }

        /// <summary>
        /// Modifiers added to the group BEFORE the common ones. A null
        /// entry is skipped. Default: none.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerable<SciChart.Charting.ChartModifiers.ChartModifierBase> CreateLeadingModifiers()
        {
            yield break;
        }

        /// <summary>
        /// True while a mouse drag tracked by the view owns the pointer.
        /// </summary>
        internal virtual bool IsPressCaptured => false;

        /// <summary>
        /// Routes a click at data coordinates; returns true when the view
        /// handled it. Default: not handled.
        /// </summary>
        internal virtual bool OnPointerClicked(double x, double y, bool control)
        {
            return false;
        }

        /// <summary>
        /// Resets the view (<see cref="FitRequested"/>, or <see cref="ZoomFit"/>).
        /// </summary>
        internal void OnFitClicked()
        {
            // Copied to a local so an unsubscribe between the check and the call cannot leave a
            // null handler.
            var fit = FitRequested;
            if (fit != null)
                fit(this, EventArgs.Empty);
            else
                ZoomFit();
        }

        // ---------------------------------------------------------------
        // Pixel↔data mapping.
        // ---------------------------------------------------------------

        /// <summary>
        /// Position of a mouse event relative to the modifier surface.
        /// </summary>
        internal bool TryPlotPoint(MouseEventArgs e, out Point point)
        {
            point = new Point();
            var reference = _surface.ModifierSurface as IInputElement;
            // The modifier surface is only available once the surface template is applied; before
            // that no position can be measured.
            if (reference == null)
                return false;
            point = e.GetPosition(reference);
            return true;
        }

        /// <summary>
        /// Data coordinates of a pixel; false before the surface is
        /// loaded.
        /// </summary>
        internal bool TryPixelToData(Point pixel, out Point data)
        {
            data = new Point();
            var x = _xAxis.GetCurrentCoordinateCalculator();
            var y = _yAxis.GetCurrentCoordinateCalculator();
            if (x == null || y == null)
                return false;
            data = new Point(x.GetDataValue(pixel.X), y.GetDataValue(pixel.Y));
            // GetDataValue can yield NaN, for example while the axis has no usable size; such a
            // result is reported as a failure.
            return !double.IsNaN(data.X) && !double.IsNaN(data.Y);
        }

        internal void RaisePointerMoved(double x, double y)
        {
            var handler = PointerMoved;
            if (handler != null)
                handler(this, new ChartPointerEventArgs(x, y));
        }

        // ---------------------------------------------------------------

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // dispatched so a burst of changes rebuilds the legend once
            if (_legendPending)
                return;
            // The flag stays set until the queued rebuild runs, so any number of collection
            // changes before then share one rebuild at Loaded priority.
            _legendPending = true;
            _surface.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Cleared before rebuilding so a change raised during or after the rebuild
                // schedules a fresh one.
                _legendPending = false;
                RebuildLegend();
            }), DispatcherPriority.Loaded);
        }

        private void RebuildLegend()
        {
            // The legend may have been hidden between scheduling and running the rebuild; then
            // there is nothing to fill.
            if (_legend == null)
                return;
            _legend.Children.Clear();
            foreach (var series in _surface.RenderableSeries)
            {
                var baseSeries = series as BaseRenderableSeries;
                // Only BaseRenderableSeries expose the Tag, Stroke and IsVisible used below;
                // NoLegendTag is compared by reference, so only that exact marker object excludes
                // a series.
                if (baseSeries == null || baseSeries.Tag == NoLegendTag)
                    continue;

                // checkbox bound to the series' own visibility
                var check = new CheckBox
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 3, 0),
                    Focusable = false,
                };
                // Two-way so unticking hides the series and a visibility change made elsewhere
                // updates the box.
                check.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsVisible")
                {
                    Source = baseSeries,
                    Mode = BindingMode.TwoWay,
                });

                var swatch = new SolidColorBrush();
                // Bound rather than copied so the swatch follows later stroke colour changes; the
                // brush is left unfrozen because a frozen brush cannot take a binding.
                BindingOperations.SetBinding(swatch, SolidColorBrush.ColorProperty, new Binding("Stroke")
                {
                    Source = baseSeries,
                });

                var entry = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(2, 1, 12, 1),
                };
                entry.Children.Add(check);
                entry.Children.Add(new System.Windows.Shapes.Rectangle
                {
                    Width = 10,
                    Height = 2,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Fill = swatch,
                });
                entry.Children.Add(new TextBlock
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(3, 0, 0, 0),
                });
                ((TextBlock)entry.Children[2]).SetBinding(TextBlock.TextProperty, new Binding("DataSeries.SeriesName")
                {
                    Source = baseSeries,
                });
                _legend.Children.Add(entry);
            }
        }

        private void ApplyLegendTheme(ChartTheme theme)
        {
            if (_legend == null)
                return;
            // labels + checkboxes inherit this foreground
            TextElement.SetForeground(_legend, Frozen(theme.Axis));
        }

        private void OnVisibleRangeChanged(object sender, EventArgs e)
        {
            NotifyView();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            NotifyView();
        }

        /// <summary>
        /// Fires after each render of the inner surface: measures the plot
        /// area's top and bottom offsets within the host and reports them via
        /// <see cref="OnPlotAreaChanged"/> when they moved by half a pixel or more.
        /// </summary>
        private void OnRendered(object sender, EventArgs e)
        {
            if (_disposed)
                return;
            // Rendered may arrive off the UI thread; hop to the dispatcher.
            if (!_host.Dispatcher.CheckAccess())
            {
                // The same handler runs again on the UI thread, where the disposed check is
                // repeated before any layout is read.
                _host.Dispatcher.BeginInvoke(new Action(() => OnRendered(sender, e)), DispatcherPriority.Background);
                return;
            }
            var setup = _surface.ModifierSurface as FrameworkElement;
            // Layout values are meaningless before the modifier surface is measured and parented
            // under the host; TransformToAncestor would throw if it were not a descendant.
            if (setup == null || setup.ActualHeight <= 0 || _host.ActualHeight <= 0 || !setup.IsDescendantOf(_host)) return;

            var top = setup.TransformToAncestor(_host).Transform(new Point(0, 0)).Y;
            // Bottom offset is the space left under the plot, e.g. host height 400, top 10 and
            // plot height 350 give 40.
            var bottom = _host.ActualHeight - (top + setup.ActualHeight);
            // Comparing against NaN is always false, so this early return only happens once a real
            // layout has been stored; a sub-half-pixel drift is treated as unchanged so each
            // render does not re-trigger the hook.
            if (Math.Abs(top - _plotTop) < 0.5 && Math.Abs(bottom - _plotBottom) < 0.5) return; // same layout — idle
            _plotTop = top;
            _plotBottom = bottom;
            OnPlotAreaChanged(top, bottom);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            var handler = PointerLeft;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void NotifyView()
        {
            // Range and size events can still arrive during teardown; subclasses are not notified
            // after disposal.
            if (_disposed) return;
            OnViewChanged();
        }
    }
}
