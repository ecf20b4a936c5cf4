/*
 * Shows supplier order details from one of two keys, an entry row key or an order row key. Each
 * constructor passes its key to the matching view model constructor and binds that view model as
 * the data context.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para DetallesPedidoProveedor.xaml
    /// </summary>
    public partial class DetallesPedidoProveedor : Window
    {
        internal DetallesPedidoProveedor(PedidoProveedorEntradaRowKey pedidoProveedorEntradaKey)
        {
            InitializeComponent();

            DetallesPedidoProveedorViewModel vm = new DetallesPedidoProveedorViewModel(pedidoProveedorEntradaKey);

            DataContext = vm;
        }

        internal DetallesPedidoProveedor(PedidoProveedorRowKey pedidoProveedorKey)
        {
            InitializeComponent();

            DetallesPedidoProveedorViewModel vm = new DetallesPedidoProveedorViewModel(pedidoProveedorKey);

            DataContext = vm;
        }
    }
}
