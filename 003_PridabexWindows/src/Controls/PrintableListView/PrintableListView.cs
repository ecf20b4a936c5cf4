using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls.PrintableListView
{
    /// <summary>
    /// A list laid out for printing: ReportBody gives its columns, and every row is generated (no
    /// virtualizing, no scroll bars), so the whole list can be measured and cut into pages.
    /// </summary>
    public class PrintableListView : ListView
    {
        public PrintableListView()
        {
            VirtualizingStackPanel.SetIsVirtualizing(this, false);
            ScrollViewer.SetVerticalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }

        public ViewBase ReportBody
        {
            get { return View; }
            set { View = value; }
        }
    }
}
