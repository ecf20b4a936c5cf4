// Stand-in for Telerik UI for WPF (charting): item click and item tool tip events.
using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Charting
{
    public class ChartItemClickEventArgs : EventArgs
    {
        public ChartItemClickEventArgs(DataPoint dataPoint)
        {
            DataPoint = dataPoint;
        }

        public DataPoint DataPoint { get; private set; }
    }

    public class ItemToolTipEventArgs : EventArgs
    {
        public ItemToolTipEventArgs(DataPoint dataPoint)
        {
            DataPoint = dataPoint;
        }

        public DataPoint DataPoint { get; private set; }
    }

    public delegate void ItemToolTipEventHandler(ItemToolTip2D tooltip, ItemToolTipEventArgs e);

    /// <summary>
    /// Tool tip shown over a chart item; its Content is filled by ItemToolTipOpening.
    /// </summary>
    public class ItemToolTip2D : ToolTip
    {
    }
}
