/*
 * Binds one purchase-order line: it holds the parent order, the line row it edits in place and the
 * product read when the line is created. Each setter of Cantidad, Coste or Descuento writes the
 * row and saves that one column when the line has an ID. It then refreshes the subtotal, which
 * makes the parent persist and announce its totals.
 */
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;
using System;

namespace Pridabex.Windows.Source
{
    class PedidoItemLine : ViewModelBase
    {
        private readonly PedidoItem _pedido;
        private readonly PedidoProveedorLineaRow _pedidoLinea;
        private readonly ProductoRow _producto;

        public PedidoItemLine(PedidoItem pedido, PedidoProveedorLineaRow pedidoLinea)
        {
            _pedido = pedido;
            _pedidoLinea = pedidoLinea;
            _producto = Service.Catalogo.GetProducto(new ProductoRowKey { ProductoID = _pedidoLinea.ProductoID });
        }

        public PedidoItem Pedido { get { return _pedido; } }
        public long ProductoID { get { return _producto.ProductoID; } }
        public string Nombre { get { return _producto.Nombre; } }

        public int Cantidad
        {
            get { return _pedidoLinea.Cantidad; }
            set
            {
                // Only Cantidad skips an unchanged value; the Coste and Descuento setters always
                // save and recompute.
                if (value == _pedidoLinea.Cantidad)
                    return;

                _pedidoLinea.Cantidad = value;

                if(_pedidoLinea.PedidoProveedorLineaID > 0)
                    Service.Common.Update("PedidoProveedorLinea", "cantidad", value, "pedidoProveedorLineaID", _pedidoLinea.PedidoProveedorLineaID);

                OnPropertyChanged("Cantidad");
                NotifySubTotalesChanged();
            }
        }

        public decimal Coste
        {
            get { return _pedidoLinea.Coste; }
            set
            {
                _pedidoLinea.Coste = value;

                if (_pedidoLinea.PedidoProveedorLineaID > 0)
                    Service.Common.Update("PedidoProveedorLinea", "coste", value, "pedidoProveedorLineaID", _pedidoLinea.PedidoProveedorLineaID);

                OnPropertyChanged("Coste");
                NotifySubTotalesChanged();
            }
        }

        /// <summary>
        /// Outside order state 1 the stored subtotal is returned. Otherwise it is quantity times
        /// cost less the discount percentage, rounded to cents with ToEven: 3 × 10 with Descuento
        /// 15 gives 25.50.
        /// </summary>
        public decimal SubTotal
        {
            get
            {
                if (_pedido.Estado != 1)
                    return _pedidoLinea.SubTotal;

                decimal subtotal = Cantidad * Coste;
                return decimal.Round(subtotal - ((subtotal * (decimal)Descuento) / 100), 2, MidpointRounding.ToEven);
            }
        }

        public double Descuento
        {
            get { return _pedidoLinea.Descuento; }
            set
            {
                _pedidoLinea.Descuento = value;

                if (_pedidoLinea.PedidoProveedorLineaID > 0)
                    Service.Common.Update("PedidoProveedorLinea", "descuento", value, "pedidoProveedorLineaID", _pedidoLinea.PedidoProveedorLineaID);

                OnPropertyChanged("Descuento");
                NotifySubTotalesChanged();
            }
        }

        public int PedidoProveedorLineaID
        {
            get
            {
                return _pedidoLinea.PedidoProveedorLineaID;
            }
        }

        public int EstadoPedido
        {
            get
            {
                return _pedido.Estado;
            }
        }

        /// <summary>
        /// Copies the computed subtotal into the row before the parent sums its totals, so the
        /// row's SubTotal follows each edit; the parent then persists and notifies.
        /// </summary>
        private void NotifySubTotalesChanged()
        {
            _pedidoLinea.SubTotal = SubTotal;
            OnPropertyChanged("SubTotal");

            _pedido.UpdateTotales();
            _pedido.NotifyTotalesChanged();
        }
    }
}
