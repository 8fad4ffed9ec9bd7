using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Chart.SciChartBackend
{
    /// <summary>
    /// Helpers that push line data, styles and sample markers into SciChart renderable series.
    /// </summary>
    internal static class SciChartLines
    {
        /// <summary>
        /// The first <paramref name="count"/> values of a reusable array; the values past
        /// them are not valid and must never be read.
        /// </summary>
        internal static IEnumerable<double> Head(double[] values, int count)
        {
            // The whole array is returned as is when every value is valid; otherwise an
            // ArraySegment exposes only the first count values without copying them.
            return count == values.Length ? values : new ArraySegment<double>(values, 0, count);
        }

        /// <summary>
        /// Push a line style into a renderable series.
        /// <para>
        /// The width is rounded to whole pixels, at least 1.
        /// </para>
        /// <para>
        /// The dash applies to line series only.
        /// </para>
        /// </summary>
        internal static void ApplyStyle(BaseRenderableSeries series, ChartLineStyle style)
        {
            if (series == null || style == null) return;
            series.Stroke = style.Color;
            // Rounding is away from zero and at least 1 px is kept: 1.5 becomes 2, 2.5 becomes 3,
            // and 0.4 becomes 1.
            series.StrokeThickness = Math.Max(1, (int)Math.Round(style.Width, MidpointRounding.AwayFromZero));
            FastLineRenderableSeries line = series as FastLineRenderableSeries;
            // Null removes any earlier dash.
            if (line != null) line.StrokeDashArray = style.Dashed ? new[] { 4.0, 4.0 } : null;
        }

        /// <summary>
        /// Dot each sample when <paramref name="show"/> is set, or remove the dots otherwise.
        /// <para>
        /// The dot is an ellipse of <paramref name="size"/> in the line's own colour, on both
        /// fill and edge; an existing matching marker is kept.
        /// </para>
        /// </summary>
        internal static void SetDensityMarker(BaseRenderableSeries series, bool show, double size)
        {
            // The marker is set to null only when one exists, so repeated calls do not assign the
            // property needlessly.
            if (!show) { if (series.PointMarker != null) series.PointMarker = null; return; }
            // The marker takes the current stroke, so the style should be applied before the
            // marker to get the line's new colour.
            Color color = series.Stroke;
            EllipsePointMarker current = series.PointMarker as EllipsePointMarker;
            // A marker whose fill matches and whose size is within 0.01 is kept, so repeated calls
            // do not replace it.
            if (current != null && current.Fill == color && Math.Abs(current.Width - size) < 0.01) return;
            series.PointMarker = new EllipsePointMarker
            {
                Width = size,
                Height = size,
                Fill = color,
                Stroke = color,
                StrokeThickness = 1,
            };
        }
    }
}
