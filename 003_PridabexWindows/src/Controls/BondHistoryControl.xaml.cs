using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// History tab of a bono: its sales by period, as chart and list.
    /// </summary>
    public partial class BondHistoryControl : UserControl
    {
        public BondHistoryControl()
        {
            // Named elements exist only after the markup is loaded.
            InitializeComponent();
        }
    }
}
