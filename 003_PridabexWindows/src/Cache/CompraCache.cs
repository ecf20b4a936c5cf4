/*
 * Loads the supplier order states and order entry states from Service.Compra once on first use.
 * Each list gets an "All" entry with ID 0, then is wrapped in a single CollectionView that the
 * properties return unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.Cache
{
    static class CompraCache
    {
        static CompraCache()
        {
            Init(null);
        }

        /// <summary>
        /// Primera vez que se hace login en la app
        /// </summary>
        /// <param name="OnFinish"></param>
        public static void Init(EventHandler OnFinish)
        {
            var estadoPedido = Service.Compra.GetAllPedidoProveedorEstado();
            var todoEstado = new PedidoProveedorEstadoRow() { PedidoProveedorEstadoID = 0, Estado = TextResources.All };
            // Inserting at Count appends the "All" entry as the last item, unlike CentroCache,
            // which puts it first.
            estadoPedido.Insert(estadoPedido.Count, todoEstado);
            // The same view instance is shared by every caller, so current-item and filter changes
            // made by one caller are visible to the others. A repeated Init replaces the instance
            // only for later reads.
            _estadoPedido = new CollectionView(estadoPedido);

            var estadoEntradaPedido = Service.Compra.GetAllPedidoProveedorEntradaEstado();
            var todoEstadoEntrada = new PedidoProveedorEntradaEstadoRow() { PedidoProveedorEntradaEstadoID = 0, Estado = TextResources.All };
            estadoEntradaPedido.Insert(estadoEntradaPedido.Count, todoEstadoEntrada);
            _estadoPedidoEntrada = new CollectionView(estadoEntradaPedido);
        }


        static CollectionView _estadoPedido;
        public static CollectionView EstadoPedido
        {
            get { return _estadoPedido; }
        }

        static CollectionView _estadoPedidoEntrada;
        public static CollectionView EstadoPedidoEntrada
        {
            get { return _estadoPedidoEntrada; }
        }
    }
}
