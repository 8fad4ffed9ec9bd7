/*
 * Turns settings page nodes into document tabs in one group and keeps its own list of open panels
 * in opening order. Show reuses the panel already tagged with a node or appends a new one, and the
 * manager's close event drops closed panels from the list. After each change, every tab's close
 * button is enabled only when more than one tab is open.
 */
using System.Collections.Generic;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;

namespace UI.ViewKit
{
    /// <summary>设备叶子页变标签页：同一叶子最多开一个，再点就切过去；
    /// 只剩一个标签时不让关；按打开先后加。</summary>
    internal sealed class DevicePageTabs
    {
        private readonly DockLayoutManager _manager;
        private readonly DocumentGroup _group;
        private readonly List<DocumentPanel> _panels = new List<DocumentPanel>();

        internal DevicePageTabs(DockLayoutManager manager, DocumentGroup group)
        {
            _manager = manager;
            _group = group;
            _manager.DockItemClosed += OnDockItemClosed;
        }

        internal void Show(SettingsPageNode node)
        {
            // Nodes without a page open no tab.
            if (node == null || node.Page == null) return;

            DocumentPanel panel = Find(node);

            if (panel != null)
            {
                _manager.DockController.Activate(panel);    // 已开着就切过去
                return;
            }

            var created = new DocumentPanel();
            created.Caption = node.ActualTabTitle;
            created.Tag = node;
            created.Content = node.Page;
            created.AllowFloat = false;
            created.AllowHide = false;
            created.ClosingBehavior = ClosingBehavior.ImmediatelyRemove;
            _group.Items.Add(created);
            _panels.Add(created);

            if (_panels.Count > 1) _manager.DockController.Activate(created);
            SyncCloseButtons();
        }

        private void OnDockItemClosed(object sender, DockItemClosedEventArgs e)
        {
            if (!(e?.Item is DocumentPanel panel) || !(panel.Tag is SettingsPageNode)) return;

            // Detaching the content lets the same page go into a fresh panel if the node is opened
            // again.
            panel.Content = null;
            _panels.Remove(panel);
            SyncCloseButtons();
        }

        private DocumentPanel Find(SettingsPageNode node)
        {
            foreach (DocumentPanel panel in _panels)
            {
                if (panel.Tag == node) return panel;
            }

            return null;
        }

        // 多于一个标签时都可关；只剩一个时不可关
        private void SyncCloseButtons()
        {
            // Example: with two tabs open, both can be closed; closing one leaves one tab, which
            // then loses its close button.
            bool multiple = _panels.Count > 1;
            foreach (DocumentPanel panel in _panels) panel.AllowClose = multiple;
        }
    }
}
