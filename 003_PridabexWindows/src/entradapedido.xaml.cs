/*
 * Builds the order-entry view from XAML; the internal constructor chains to this() so components
 * load before the controller is stored.
 */
using Pridabex.Windows.Controller;

namespace Pridabex.Windows
{
    public partial class EntradaPedido
    {
        private EntradaPedidoController _controller;

        internal EntradaPedido(EntradaPedidoController controller) : this()
        {
            _controller = controller;
        }

        public EntradaPedido()
        {
            InitializeComponent();
        }
    }
}
