/*
 * Hosts the device pages: picking a node in the page tree opens its tab or switches to it, and
 * collapsing the tree folds its side panel.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace UI.ViewKit
{
    public sealed partial class DeviceDocumentHost : UserControl
    {
        private readonly SettingsPageNavigator _navigator;
        private readonly DevicePageTabs _tabs;

        public DeviceDocumentHost()
        {
            InitializeComponent();
            _tabs = new DevicePageTabs(pageDock, pageTabs);
            _navigator = new SettingsPageNavigator(pageTree, node => _tabs.Show(node));

            AccordionPanelFold.Attach(pageTree, treePanel);
        }

        public void Bind(IList<SettingsPageNode> roots)
        {
            _navigator.Bind(roots);
        }
    }
}
