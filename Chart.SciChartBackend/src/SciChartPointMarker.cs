/*
 * Shows one marker on the chart: it wraps a SciChart CustomAnnotation, fills it with a WPF shape
 * built from a ChartMarkerStyle, and centers that shape on a data-coordinate point. The marker
 * stays hidden until SetPosition is first called. After that, IsVisible alone decides whether it
 * shows.
 */
using SciChart.Charting.Visuals.Annotations;

namespace Chart.SciChartBackend
{
    /// <summary>점 표식 1개의 SciChart 구현.</summary>
    /// <remarks>
    /// <see cref="CustomAnnotation"/> 의 내용으로 모양(원/사각형/가위표/삼각형)을 그려 데이터 좌표의 한 점에 가운데 맞춰 붙인다.
    /// </remarks>
    public sealed class SciChartPointMarker
    {
        private readonly CustomAnnotation _annotation;
        /// <summary>
        /// Becomes true on the first SetPosition and is never reset, so the marker can be hidden
        /// again only through IsVisible.
        /// </summary>
        private bool _placed;
        private bool _visible = true;

        internal SciChartPointMarker(CustomAnnotation annotation, ChartMarkerStyle style)
        {
            _annotation = annotation;
            _annotation.HorizontalAnchorPoint = HorizontalAnchorPoint.Center;
            _annotation.VerticalAnchorPoint = VerticalAnchorPoint.Center;
            _annotation.IsEditable = false;
            // Mouse input passes through the marker to the chart beneath.
            _annotation.IsHitTestVisible = false;
            _annotation.X1 = 0.0;
            _annotation.Y1 = 0.0;
            SetStyle(style);
            // 위치가 정해지기 전까지는 숨겨 둔다.
            _annotation.IsHidden = true;
        }

        /// <summary>표식을 보이게(참) 또는 숨김(거짓) 만든다. 위치가 정해지기 전에는 보이지 않는다.</summary>
        public bool IsVisible
        {
            get { return _visible; }
            // Hidden if turned off or not yet placed; for example, setting true before any
            // SetPosition still leaves it hidden.
            set { _visible = value; _annotation.IsHidden = !value || !_placed; }
        }

        public void SetPosition(double x, double y)
        {
            _annotation.X1 = x;
            _annotation.Y1 = y;
            _placed = true;
            // Only _visible matters here, because _placed was just set.
            _annotation.IsHidden = !_visible;
        }

        public void SetStyle(ChartMarkerStyle style)
        {
            // A null style keeps the current shape; when called from the constructor, it leaves
            // Content unset.
            if (style == null) return;
            var brush = new System.Windows.Media.SolidColorBrush(style.Color);
            brush.Freeze();
            System.Windows.Shapes.Shape shape;
            switch (style.Shape)
            {
                case ChartMarkerShape.Square:
                    shape = new System.Windows.Shapes.Rectangle { Fill = brush }; break;
                case ChartMarkerShape.Cross:
                    shape = new System.Windows.Shapes.Path
                    {
                        Stroke = brush,
                        StrokeThickness = 2.0,
                        Data = System.Windows.Media.Geometry.Parse("M0,0 L1,1 M0,1 L1,0"),
                        Stretch = System.Windows.Media.Stretch.Fill
                    };
                    break;
                case ChartMarkerShape.Triangle:
                    shape = new System.Windows.Shapes.Path
                    {
                        Fill = brush,
                        Data = System.Windows.Media.Geometry.Parse("M0.5,0 L1,1 L0,1 Z"),
                        Stretch = System.Windows.Media.Stretch.Fill
                    };
                    break;
                // Circle and any shape value not listed above both draw an ellipse.
                default:
                    shape = new System.Windows.Shapes.Ellipse { Fill = brush }; break;
            }
            // Equal width and height with centered anchors put the shape's middle exactly on (X1,
            // Y1).
            shape.Width = style.Size;
            shape.Height = style.Size;
            _annotation.Content = shape;
        }
    }
}
