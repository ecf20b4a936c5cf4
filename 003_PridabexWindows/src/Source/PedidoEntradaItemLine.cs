/*
 * Presents one line of a supplier delivery order for the grid and links it to its owning
 * PedidoEntradaItem. Setters change the line row, persist that one column when the line already
 * has a database ID, and then raise SubTotal and ask the parent to re-raise its totals. The
 * parent's stored totals are not rewritten here; that only happens in its AddLinea and
 * RemoveLinea.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows.Source
{
    internal class PedidoEntradaItemLine : ViewModelBase
    {
        /// <summary>
        /// Owning order. Its Estado decides how SubTotal is computed, and it is told when this
        /// line's amounts change.
        /// </summary>
        private readonly PedidoEntradaItem _pedidoEntrada;

        private readonly PedidoProveedorEntradaLineaRow _pedidoEntradaLinea;
        private readonly ProductoRow _producto;

        public PedidoEntradaItemLine(PedidoEntradaItem pedidoEntrada, PedidoProveedorEntradaLineaRow pedidoEntradaLinea)
        {
            _pedidoEntrada = pedidoEntrada;
            _pedidoEntradaLinea = pedidoEntradaLinea;
            // The product is fetched once for Nombre. A lookup failure here surfaces from the
            // constructor.
            _producto = Service.Catalogo.GetProducto(new ProductoRowKey { ProductoID = _pedidoEntradaLinea.ProductoID });
        }

        public int? PedidoEntradaID { get { return _pedidoEntradaLinea != null ? _pedidoEntradaLinea.PedidoEntradaID : 0; } }
        public int? PedidoEntradaLineaID { get { return _pedidoEntradaLinea != null ? _pedidoEntradaLinea.PedidoEntradaLineaID : 0; } }
        public string Nombre { get { return _producto.Nombre; } }

        public double Cantidad {
            get
            {
                return _pedidoEntradaLinea.Cantidad;
            }
            set
            {
                // An unchanged quantity skips the database write and the notifications. Coste and
                // Descuento have no such check and always write and notify.
                if (value == _pedidoEntradaLinea.Cantidad) return;
                _pedidoEntradaLinea.Cantidad = value;
                if (_pedidoEntradaLinea.PedidoEntradaLineaID > 0)
                {
                    Service.Common.Update("PedidoProveedorEntradaLinea", "cantidad", value, "PedidoEntradaLineaID", _pedidoEntradaLinea.PedidoEntradaLineaID);
                }
                OnPropertyChanged("Cantidad");
                NotifySubTotalesChanged();
            }
        }
        public decimal Coste { get { return _pedidoEntradaLinea.Coste; } 
            set
            {
                _pedidoEntradaLinea.Coste = value;

                if (_pedidoEntradaLinea.PedidoEntradaLineaID > 0)
                {
                    Service.Common.Update("PedidoProveedorEntradaLinea", "coste", value, "PedidoEntradaLineaID", _pedidoEntradaLinea.PedidoEntradaLineaID);
                }

                OnPropertyChanged("Coste");
                NotifySubTotalesChanged();
            }
        }

        public decimal SubTotal
        {
            get
            {
                // Outside state 1, the SubTotal stored on the row is shown.
                if (_pedidoEntrada.Estado != 1)
                {
                    return _pedidoEntradaLinea.SubTotal;
                }

                decimal total = (decimal)Cantidad * Coste;
                // Example: Cantidad 2.5, Coste 4, Descuento 20 gives 10 - 2 = 8.00, rounded to
                // cents with banker's rounding.
                return decimal.Round(total - total * (decimal) Descuento/100, 2, System.MidpointRounding.ToEven);
            }
        }
        
        public double Descuento { get { return _pedidoEntradaLinea.Descuento; }
                                  set
                                  {
                                      _pedidoEntradaLinea.Descuento = value;

                                      if (_pedidoEntradaLinea.PedidoEntradaLineaID > 0)
                                      {
                                          Service.Common.Update("PedidoProveedorEntradaLinea", "descuento", value, "PedidoEntradaLineaID", _pedidoEntradaLinea.PedidoEntradaLineaID);
                                          
                                      }

                                      OnPropertyChanged("Descuento");
                                      NotifySubTotalesChanged();
                                  }
        }

        private void NotifySubTotalesChanged()
        {
            OnPropertyChanged("SubTotal");
            // The parent re-raises BaseImponible, Total and TotalImpuestos, so its summary
            // refreshes too.
            _pedidoEntrada.NotifyTotalesChanged();
        }
    }
}
