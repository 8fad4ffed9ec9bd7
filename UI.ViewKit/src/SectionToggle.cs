/*
 * Flips a section body between shown and collapsed on a button click; the button's Tag names the
 * body element, which is looked up in the host's name scope.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.ViewKit
{
    /// <summary>整节小标头折叠：收起正文只留标头行，▸/▾ 换向。</summary>
    public static class SectionToggle
    {
        private const string Expanded = "▾";
        private const string Collapsed = "▸";

        /// <param name="host">按钮所在宿主——正文挂在宿主里，按钮 Tag 里的名字就在它上头定位。</param>
        public static void Handle(FrameworkElement host, object sender)
        {
            if (host == null) return;
            if (!(sender is Button toggle)) return;
            if (!(toggle.Tag is string bodyName) || string.IsNullOrEmpty(bodyName)) return;
            if (!(host.FindName(bodyName) is UIElement body)) return;

            // Any state other than Visible, Hidden included, counts as folded, so the click shows
            // the body.
            bool expanded = body.Visibility != Visibility.Visible;
            body.Visibility = expanded ? Visibility.Visible : Visibility.Collapsed;
            toggle.Content = expanded ? Expanded : Collapsed;
        }
    }
}
