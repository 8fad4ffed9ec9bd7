/*
 * Folds a LayoutPanel together with the accordion inside it by mirroring the accordion's
 * IsExpanded into a private attached property whose change callback resizes the panel. Collapsing
 * saves the panel's current width, drops it to Auto and turns resizing off. Expanding restores the
 * saved width and turns resizing back on.
 */
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Accordion;
using DevExpress.Xpf.Docking;

namespace UI.ViewKit
{
    /// <summary>
    /// 设备页携带的 AccordionControl 父级就是它自己的 LayoutPanel：
    /// 展开 = 面板还原到记住的宽度；折叠 = 记住宽度，面板降到 Auto 并禁止拖宽。
    /// </summary>
    public static class AccordionPanelFold
    {
        private static readonly DependencyProperty PanelProperty =
            DependencyProperty.RegisterAttached("Panel", typeof(LayoutPanel), typeof(AccordionPanelFold));

        private static readonly DependencyProperty ExpandedWidthProperty =
            DependencyProperty.RegisterAttached("ExpandedWidth", typeof(GridLength), typeof(AccordionPanelFold));

        private static readonly DependencyProperty IsExpandedMirrorProperty =
            DependencyProperty.RegisterAttached("IsExpandedMirror", typeof(bool), typeof(AccordionPanelFold),
                new PropertyMetadata(true, OnIsExpandedChanged));

        public static void Attach(AccordionControl accordion, LayoutPanel panel)
        {
            if (accordion == null || panel == null) return;

            // The panel must be stored before the binding is set: if the accordion starts
            // collapsed, the binding flips the mirror from its default true to false at once, and
            // the callback needs the panel to fold it.
            accordion.SetValue(PanelProperty, panel);
            accordion.SetValue(ExpandedWidthProperty, panel.ItemWidth);  // 默认展开
            BindingOperations.SetBinding(accordion, IsExpandedMirrorProperty,
                new Binding("IsExpanded") { Source = accordion });
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d.GetValue(PanelProperty) is LayoutPanel panel)) return;

            if ((bool)e.NewValue)
            {
                panel.ItemWidth = (GridLength)d.GetValue(ExpandedWidthProperty);
                panel.AllowSizing = true;
            }
            else
            {
                d.SetValue(ExpandedWidthProperty, panel.ItemWidth);
                panel.ItemWidth = GridLength.Auto;
                panel.AllowSizing = false;
            }
        }
    }
}
