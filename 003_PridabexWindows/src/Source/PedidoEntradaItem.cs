/*
 * Wraps one supplier delivery order (PedidoProveedorEntrada) for the UI: either a new, unsaved
 * order for a supplier, or an existing one loaded by key. Each item in the Lineas collection is a
 * PedidoEntradaItemLine built over a row that is also held in _innerData.Lineas, and AddLinea and
 * RemoveLinea change both lists together. The header row is inserted only when the first line is
 * added; until then, setters change memory only. After that, every edit writes its own column
 * through Service.Common.Update. While Estado is 1, totals are recomputed from the lines;
 * otherwise the stored values are returned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows.Source
{
    internal class PedidoEntradaItem : ViewModelBase
    {
        /// <summary>
        /// Bound collection of line view models. It stays in step with _innerData.Lineas: AddLinea
        /// and RemoveLinea add or remove in both.
        /// </summary>
        private ObservableCollection<PedidoEntradaItemLine> _lineas;
        /// <summary>
        /// Supplier row, fetched once in each constructor. DomicilioCp and TelFijoTelMovil read
        /// from it.
        /// </summary>
        private ProveedorRow _proveedor;
        private PedidoProveedorEntrada _innerData;

        /// <summary>
        /// New order for a supplier, dated today. PedidoEntradaID is not assigned here, so AddLinea
        /// sees 0 and inserts the header before the first line.
        /// </summary>
        public PedidoEntradaItem(ProveedorRowKey proveedor)
        {
            _innerData = new PedidoProveedorEntrada
                         {
                             ProveedorID = proveedor.ProveedorID,
                             Fecha = System.DateTime.Now.Date
                         };
            _lineas = new ObservableCollection<PedidoEntradaItemLine>();
            _innerData.Lineas = new List<PedidoProveedorEntradaLineaRow>();
            _proveedor = Service.Compra.GetProveedor(proveedor);
        }

        public PedidoEntradaItem(PedidoProveedorEntradaRowKey pedidoEntradaKey)
        {
            // Existing order: the header, its lines and then its supplier are read from the
            // service.
            _innerData = Service.Compra.GetPedidoProveedorEntrada(pedidoEntradaKey);
            _proveedor = Service.Compra.GetProveedor(new ProveedorRowKey{ ProveedorID = _innerData.ProveedorID });
            _lineas = new ObservableCollection<PedidoEntradaItemLine>();

            // Each PedidoEntradaItemLine constructor also fetches its product, so loading costs
            // one catalog lookup per line.
            foreach (var line in _innerData.Lineas.Select(line => new PedidoEntradaItemLine(this, line)))
            {
                _lineas.Add(line);
            }
        }


        public int PedidoEntradaID { get { return _innerData.PedidoEntradaID; } }
        public ObservableCollection<PedidoEntradaItemLine> Lineas { get { return _lineas; } }
        public ProveedorRow Proveedor { get { return _proveedor; } }
        public string DomicilioCp { get { return _proveedor.Domicilio + " / " + _proveedor.Cp; } }
        public string TelFijoTelMovil { get { return _proveedor.TelefonoFijo + " / " + _proveedor.TelefonoMovil; } }
        public System.DateTime Fecha
        {
            get
            {
                // Only the date part is exposed, whatever time the stored value carries.
                return _innerData.Fecha.Date;
            }
            set
            {
                _innerData.Fecha = value;
                // An unsaved order keeps the value in memory only; AddPedidoProveedorEntrada later
                // inserts it with the header.
                if (_innerData.PedidoEntradaID > 0)
                {
                    Service.Common.Update("PedidoProveedorEntrada", "fecha", value, "PedidoEntradaID", _innerData.PedidoEntradaID);
                }
                OnPropertyChanged("Fecha");
            }
        }

        public string NumFactura
        {
            get
            {
                return _innerData.NumFactura;
            }
            set
            {
                _innerData.NumFactura = value;
                if (_innerData.PedidoEntradaID > 0)
                {
                    Service.Common.Update("PedidoProveedorEntrada", "numfactura", value, "PedidoEntradaID", _innerData.PedidoEntradaID);
                }
                OnPropertyChanged("NumFactura");
            }
        }

        public int Estado
        {
            get { return _innerData.Estado; }
        }
        
        public string EstadoNombre
        {
            get
            {
                // A zero Estado is changed to 1 in memory before the lookup, so a new order shows
                // state 1's name and its totals are computed live. An unknown state gives an empty
                // string.
                if (_innerData.Estado.Equals(0))
                {
                    _innerData.Estado = 1;
                }
                return (from PedidoProveedorEntradaEstadoRow estado in CompraCache.EstadoPedidoEntrada where estado.PedidoProveedorEntradaEstadoID == _innerData.Estado select estado.Estado).FirstOrDefault() ?? string.Empty;
            }
        }
        
        public decimal Total
        {
            get
            {
                // Outside state 1, the totals saved on the header are returned rather than being
                // recalculated.
                if (_innerData.Estado != 1)
                {
                    return _innerData.Total;
                }

                var total = 0m;
                foreach (var lineaRow in _innerData.Lineas)
                {
                    var tempTotal = lineaRow.Coste * (decimal)lineaRow.Cantidad;
                    // Discount comes first, then rounding to cents, then tax (IVA plus RE) and
                    // rounding again. Example: Coste 10, Cantidad 3, Descuento 10, PorcIva 21,
                    // PorcRE 0 gives 30 - 3 = 27.00, then 27.00 + 5.67 = 32.67.
                    tempTotal = decimal.Round(tempTotal - tempTotal * (decimal) lineaRow.Descuento/100, 2, System.MidpointRounding.ToEven);

                    var iva = lineaRow.PorcIva + lineaRow.PorcRE;

                    total += decimal.Round(tempTotal + tempTotal * (decimal)iva / 100, 2, System.MidpointRounding.ToEven);
                }

                return total;
            }
        }

        public decimal BaseImponible
        {
            get
            {
                if (_innerData.Estado != 1)
                {
                    return _innerData.BaseImponible;
                }

                var baseImponible = 0m;
                foreach (var lineaRow in _innerData.Lineas)
                {
                    var tempTotal = lineaRow.Coste * (decimal)lineaRow.Cantidad;
                    // Same discounted and rounded amount as in Total, without tax. For the same
                    // line it gives 27.00, so TotalImpuestos is 5.67.
                    baseImponible += decimal.Round(tempTotal - tempTotal * (decimal) lineaRow.Descuento/100, 2, System.MidpointRounding.ToEven);
                }

                return baseImponible;
            }
        }

        /// <summary>
        /// Derived from both totals, so for state 1 it shares their per-line rounding.
        /// </summary>
        public decimal TotalImpuestos { get { return Total - BaseImponible; } }

        public void AddLinea(long productID, int cant)
        {
            ProductoRow producto;
            // An ArgumentException from the catalog is treated as "no such product". The method
            // then returns without changing anything.
            try
            {
                producto = Service.Catalogo.GetProducto(new ProductoRowKey { ProductoID = productID });
            }
            catch (System.ArgumentException)
            {
                producto = null;
            }

            if (producto == null)
            {
                return;
            }

            // While the order has no ID, the order header is inserted first so the new line has a
            // PedidoEntradaID to reference.
            if (_innerData.PedidoEntradaID == 0)
            {
                PedidoProveedorEntradaRowKey resultKey;
                Service.Compra.AddPedidoProveedorEntrada(_innerData, out resultKey);
                _innerData.PedidoEntradaID = resultKey.PedidoEntradaID;
            }

            PedidoProveedorEntradaLineaRow lineaPedido = new PedidoProveedorEntradaLineaRow
                                                        {
                                                            PedidoEntradaID = _innerData.PedidoEntradaID,
                                                            ProductoID = producto.ProductoID,
                                                            Coste = producto.Coste.HasValue ? producto.Coste.Value : 0
                                                        };

            ImpuestoRowKey impuestoKey = new ImpuestoRowKey {ImpuestoID = producto.ImpuestoCompraID};
            // Tax percentages are copied from the product's purchase tax when the line is added.
            // Later changes to that tax do not affect the line.
            ImpuestoRow impuesto = Service.Sistema.GetImpuesto(impuestoKey);
            lineaPedido.PorcIva = impuesto.PorcIVA;
            lineaPedido.PorcRE = impuesto.PorcRE;

            lineaPedido.Cantidad = cant;
            // The stored SubTotal here is quantity times cost, with no discount; Descuento is not
            // set at this point.
            lineaPedido.SubTotal = cant * lineaPedido.Coste;
            
            PedidoProveedorEntradaLineaRowKey lineaKey;
            Service.Compra.AddPedidoProveedorEntradaLinea(lineaPedido, out lineaKey);
            // The new line ID is kept so later edits on the line can persist, since they write
            // only when PedidoEntradaLineaID is above 0.
            lineaPedido.PedidoEntradaLineaID = lineaKey.PedidoEntradaLineaID;
            _innerData.Lineas.Add(lineaPedido);

            PedidoEntradaItemLine item = new PedidoEntradaItemLine(this, lineaPedido);
            _lineas.Add(item);

            // Stored totals are written before listeners are told, so both show the same numbers.
            UpdateTotales();
            NotifyTotalesChanged();
        }

        
        public void RemoveLinea(int pedidoProveedorEntradaLineaID, long pedidoProveedorEntradaID)
        {
            PedidoProveedorEntradaLineaRowKey key = new PedidoProveedorEntradaLineaRowKey {PedidoEntradaLineaID = pedidoProveedorEntradaLineaID};
            // Only the first row with a matching ID is removed from each list. The delete call
            // below runs even if neither list had a match.
            for (int i = 0; i < _innerData.Lineas.Count; ++i)
            {
                if (key.PedidoEntradaLineaID.Equals(_innerData.Lineas[i].PedidoEntradaLineaID))
                {
                    _innerData.Lineas.RemoveAt(i);
                    break;
                }
            }

            for (int i = 0; i < _lineas.Count; ++i)
            {
                if (key.PedidoEntradaLineaID.Equals(_lineas[i].PedidoEntradaLineaID))
                {
                    _lineas.RemoveAt(i);
                    break;
                }
            }

            Service.Compra.DeletePedidoProveedorEntradaLinea(key);
            UpdateTotales();
            NotifyTotalesChanged();
        }

        public void Acept()
        {
            // Sends only the ID. Estado in _innerData is not refreshed here, so Total and
            // BaseImponible keep computing live until the order is loaded again.
            Service.Compra.AceptPedidoProveedorEntrada(new PedidoProveedorEntradaRowKey() { PedidoEntradaID = _innerData.PedidoEntradaID });
        }

        /// <summary>
        /// Also called by each PedidoEntradaItemLine after a quantity, cost or discount edit. It
        /// raises notifications only and writes nothing.
        /// </summary>
        public void NotifyTotalesChanged()
        {
            OnPropertyChanged("BaseImponible");
            OnPropertyChanged("Total");
            OnPropertyChanged("TotalImpuestos");
        }

        public void UpdateTotales()
        {
            // Nothing is written before the header exists. BaseImponible and Total are each
            // recomputed for every column written.
            if (_innerData.PedidoEntradaID > 0)
            {
                Service.Common.Update("PedidoProveedorEntrada", "baseimponible", BaseImponible, "PedidoEntradaID", _innerData.PedidoEntradaID);
                Service.Common.Update("PedidoProveedorEntrada", "totalimpuesto", TotalImpuestos, "PedidoEntradaID", _innerData.PedidoEntradaID);
                Service.Common.Update("PedidoProveedorEntrada", "total", Total, "PedidoEntradaID", _innerData.PedidoEntradaID);
            }
        }
    }
}
