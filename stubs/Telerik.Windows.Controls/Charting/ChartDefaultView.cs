// Stand-in for Telerik UI for WPF (charting): the chart layout (title on top, legend on the
// right, area filling the rest), the title and the legend.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Charting
{
    public class ChartDefaultView : DockPanel
    {
        private ChartTitle _chartTitle;
        private ChartLegend _chartLegend;
        private ChartArea _chartArea;

        public ChartTitle ChartTitle
        {
            get { return _chartTitle; }
            set { _chartTitle = value; Rebuild(); }
        }

        public ChartLegend ChartLegend
        {
            get { return _chartLegend; }
            set { _chartLegend = value; Rebuild(); }
        }

        public ChartArea ChartArea
        {
            get { return _chartArea; }
            set { _chartArea = value; Rebuild(); }
        }

        private void Rebuild()
        {
            Children.Clear();
            if (_chartTitle != null)
            {
                SetDock(_chartTitle, Dock.Top);
                Children.Add(_chartTitle);
            }
            if (_chartLegend != null)
            {
                SetDock(_chartLegend, Dock.Right);
                Children.Add(_chartLegend);
                _chartLegend.ItemsSource = _chartArea != null ? _chartArea.DataSeries : null;
            }
            if (_chartArea != null)
            {
                Children.Add(_chartArea);
            }
        }
    }

    public class ChartTitle : ContentControl
    {
    }

    /// <summary>
    /// Lists the LegendLabel of each series of the area.
    /// </summary>
    public class ChartLegend : ItemsControl
    {
        public ChartLegend()
        {
            DisplayMemberPath = "LegendLabel";
        }
    }
}
