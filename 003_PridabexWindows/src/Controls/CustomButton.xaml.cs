/*
 * Code-behind for a WPF user control; its constructor only builds the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Pridabex.Windows.Controls
{
    public partial class CustomButton : UserControl
    {
        #region Constructor

        public CustomButton()
        {
            // Must run first so markup elements exist before use.
            InitializeComponent();
        }
        #endregion Constructor
    }
}
