/*
 * Code-behind for a WPF user control: the parameterless constructor loads its XAML, and the
 * internal constructor keeps a controller.
 */
using System.Windows;
using System.Windows.Controls;

using Pridabex.Windows.Controller;
using Pridabex.Windows.Source;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para PedidoProveedorView.xaml
    /// </summary>
    public partial class PedidoProveedorView : UserControl
    {
        #region Miembros privados

        PedidoProveedorController _controller;

        #endregion

        #region Constructores

        /// <summary>
        /// Chaining to this() runs InitializeComponent before the controller is stored, so both
        /// constructors yield a loaded control.
        /// </summary>
        internal PedidoProveedorView(PedidoProveedorController controller) : this()
        {
            _controller = controller;
        }

        public PedidoProveedorView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
