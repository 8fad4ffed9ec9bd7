/*
 * Enumerations of the chart options for marker shapes, colormaps, anti-aliasing levels and GPU or
 * CPU rendering modes.
 */
namespace Chart.SciChartBackend {
    public enum ChartMarkerShape { Circle, Cross, Square, Triangle }
    public enum ChartColormap { Turbo, Viridis, Plasma, Inferno }

    public enum ChartAntiAliasing { None, Msaa2x, Msaa4x, Msaa8x }

    public enum ChartRenderer {
        GpuAuto,
        GpuDirectX11,
        GpuDirectX9,
        CpuHighSpeed,
        CpuHighQuality
    }
}
