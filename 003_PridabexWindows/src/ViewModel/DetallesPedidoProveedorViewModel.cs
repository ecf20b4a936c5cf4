/*
 * Shows the product lines of either a supplier order or a supplier order receipt, depending on
 * which key the constructor gets, and lets the user start a new supplier order from them. Each
 * constructor fills one of the two lists and sets _pedidoDetalle, which the view property uses to
 * choose the list it exposes. The generate command walks the filled list, finds the supplier from
 * the lines' header, collects product IDs and quantities in matching order, and opens the supplier
 * order screen with them.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Controller;
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    internal class DetallesPedidoProveedorViewModel : ViewModelBase
    {
        private bool? _blnIsDialogClose;
        private readonly List<PedidoLineaDetalleHistoryRow> _listaProductos;
        private readonly List<PedidoEntradaLineaDetalleHistoryRow> _listaProductosEntrada;
        /// <summary>
        /// True when built from a receipt key. Each constructor assigns exactly one of the two
        /// lists, so the other stays null.
        /// </summary>
        private readonly bool _pedidoDetalle;
        private CollectionView _listaProductosView;
        private CollectionView _listaProductosEntradaView;
        private ICommand _generateOrderCommand;

        public DetallesPedidoProveedorViewModel(PedidoProveedorEntradaRowKey pedidoProveedorEntradaKey)
        {
            _listaProductosEntrada = Service.Compra.GetPedidoEntradaLineaDetalleByPedidoEntrada(pedidoProveedorEntradaKey);
            _pedidoDetalle = true;
        }
        public DetallesPedidoProveedorViewModel(PedidoProveedorRowKey pedidoProveedorKey)
        {
            _listaProductos = Service.Compra.GetPedidoLineaDetalleByPedido(pedidoProveedorKey);
            _pedidoDetalle = false;
        }

        public bool? IsDialogClose
        {
            get
            {
                return _blnIsDialogClose;
            }
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public CollectionView ListaProductosView
        {
            get
            {
                // Builds the default view once for the list chosen by _pedidoDetalle and returns
                // that cached view on later reads.
                if (!_pedidoDetalle)
                {
                    if (_listaProductosView == null)
                    {
                        _listaProductosView = (CollectionView)CollectionViewSource.GetDefaultView(_listaProductos);
                    }

                    return _listaProductosView;
                }
                else
                {
                    if (_listaProductosEntradaView == null)
                    {
                        _listaProductosEntradaView = (CollectionView)CollectionViewSource.GetDefaultView(_listaProductosEntrada);
                    }

                    return _listaProductosEntradaView;
                }
            }
        }

        public ICommand GenerateOrderCommand
        {
            get { return _generateOrderCommand ?? (_generateOrderCommand = new DelegateCommand(GenerateOrderCommandExecute)); }
        }

        private void GenerateOrderCommandExecute()
        {
            // Sets the dialog flag to false; nothing in this method sets it to true.
            IsDialogClose = false;
            var proveedorID = System.Guid.Empty;
            var listaProductoID = new List<long>();
            var listaCantidades = new List<double>();

            if (_listaProductosEntrada != null)
            {
                foreach (var linea in _listaProductosEntrada)
                {
                    // The header is looked up line by line only until a supplier is found. If a
                    // lookup returns null, the next line tries again; lines after a hit skip the
                    // call.
                    if (proveedorID == System.Guid.Empty)
                    {
                        var pedidoEntradaKey = new PedidoProveedorEntradaRowKey { PedidoEntradaID = linea.PedidoEntradaID };
                        var pedidoEntrada = Service.Compra.GetPedidoProveedorEntrada(pedidoEntradaKey);
                        if (pedidoEntrada != null)
                        {
                            proveedorID = pedidoEntrada.ProveedorID;
                        }
                    }

                    // IDs and quantities are added together, so index i of both lists refers to
                    // the same line.
                    listaProductoID.Add(linea.ProductoID);
                    listaCantidades.Add(linea.Cantidad);
                }
            }
            else if (_listaProductos != null)
            {
                foreach (var linea in _listaProductos)
                {
                    if (proveedorID == System.Guid.Empty)
                    {
                        var pedidoKey = new PedidoProveedorRowKey { PedidoProveedorID = linea.PedidoProveedorID };
                        var pedido = Service.Compra.GetPedidoProveedor(pedidoKey);
                        if (pedido != null)
                        {
                            proveedorID = pedido.ProveedorID;
                        }
                    }

                    listaProductoID.Add(linea.ProductoID);
                    // Converted so that both branches fill the same list of doubles.
                    listaCantidades.Add((double)linea.Cantidad);
                }
            }

            // When the list is empty or null, or no header was found, the supplier stays
            // Guid.Empty and no screen is opened.
            if (proveedorID != System.Guid.Empty)
            {
                // Keys read by the new screen: the supplier ID and the two parallel lists.
                var extraParameters = new Dictionary<string, object>()
                {
                    { "proveedorID", proveedorID },
                    { "productos", listaProductoID },
                    { "cantidades", listaCantidades },
                };
                PantallaController.Show(typeof(PedidoProveedorController), extraParameters);
            }
        }
    }
}
