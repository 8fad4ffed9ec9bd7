/*
 * Shared status colors, plus frozen brushes for four of them that are built once during static
 * initialization; OkGlyph has a color but no brush.
 */
using System.Windows.Media;

namespace UI.ViewKit
{
    public static class StatusPalette
    {
        // 待命/未启动（灰）
        public static readonly Color Idle = Color.FromRgb(158, 158, 158);
        // 运行中/在线（绿）
        public static readonly Color Ok = Color.FromRgb(46, 160, 67);
        // OK 勾号用的亮绿
        public static readonly Color OkGlyph = Color.FromRgb(50, 205, 50);
        // 连接中/忙（橙）
        public static readonly Color Busy = Color.FromRgb(232, 138, 0);
        // 断线/错误（红）
        public static readonly Color Error = Color.FromRgb(217, 51, 51);
        /// <summary>
        /// The brush fields follow the colors because static fields initialize in text order;
        /// placed above them, they would read colors that are still default.
        /// </summary>
        public static readonly Brush IdleBrush = Frozen(Idle);
        public static readonly Brush OkBrush = Frozen(Ok);
        public static readonly Brush BusyBrush = Frozen(Busy);
        public static readonly Brush ErrorBrush = Frozen(Error);

        // 非活动状态时的不透明度
        public const double InactiveOpacity = 0.7;

        // 冻结后可跨线程、在 XAML 里共享
        private static Brush Frozen(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
