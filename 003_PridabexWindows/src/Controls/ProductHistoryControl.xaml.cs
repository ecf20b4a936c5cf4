/*
 * Code-behind for a user control whose only behaviour is loading its XAML-defined content through
 * InitializeComponent when it is constructed.
 */
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// ProductHistoryControl
    /// </summary>
    public partial class ProductHistoryControl : System.Windows.Controls.UserControl
    {

        #region Constructors

        /// <summary>
        /// ProductHistoryControl constructor
        /// </summary>
        public ProductHistoryControl()
        {
            InitializeComponent();
        }



        #endregion



    }
}
