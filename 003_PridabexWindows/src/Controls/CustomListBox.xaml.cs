/*
 * Exposes the inner lstMain as CurrentListBox for code outside this control.
 */
namespace Pridabex.Windows.Controls
{
    using System.Windows.Controls;

    public partial class CustomListBox 
    {
        public CustomListBox()
        {
            this.InitializeComponent();
        }

        public ListBox CurrentListBox => this.lstMain;
    }
}
