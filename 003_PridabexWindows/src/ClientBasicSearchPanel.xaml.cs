/*
 * User control whose code-behind only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows
{
    public partial class ClientBasicSearchPanel : UserControl
    {
        public ClientBasicSearchPanel() {
            InitializeComponent();
        }
    }
}
