/*
 * Placeholder view that shows a title, a summary and an optional list of planned items; a null
 * title or summary shows as empty text.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace UI.ViewKit
{
    public partial class PlaceholderView : UserControl
    {
        public PlaceholderView()
        {
            InitializeComponent();
        }

        public PlaceholderView(string title, string summary, IEnumerable<string> plannedItems = null)
            : this()
        {
            titleText.Text = title ?? string.Empty;
            summaryText.Text = summary ?? string.Empty;

            if (plannedItems != null) itemsList.ItemsSource = plannedItems;
        }
    }
}
