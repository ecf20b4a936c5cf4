/*
 * Wraps a supplier purchase order for binding: it holds the order entity, the supplier row and an
 * observable list of line view models kept in step with the entity's own line list. Adding or
 * removing a line goes through the purchase service first. It then updates both lists, persists
 * the recomputed totals through UpdateTotales and raises change notices through
 * NotifyTotalesChanged. While the order state is 1, totals are computed from the lines; in any
 * other state the stored totals are returned. Send, Cancel and Recepcion hand the entity to the
 * service and then reload it, so state and totals reflect the stored row.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Source
{
    class PedidoItem : ViewModelBase
    {
        /// <summary>
        /// View models for the lines; each wraps the same row object that sits in
        /// _innerData.Lineas, so edits made through a line change the entity directly.
        /// </summary>
        private ObservableCollection<PedidoItemLine> _lineas;
        private ProveedorRow _proveedor;
        /// <summary>
        /// Order entity; RefreshInnerData replaces it as a whole after each state change.
        /// </summary>
        private PedidoProveedor _innerData;

        /// <summary>
        /// Starts a new order in memory only; its PedidoProveedorID stays unset until the first
        /// AddLinea stores the header.
        /// </summary>
        public PedidoItem(ProveedorRowKey proveedor)
        {
            _innerData = new PedidoProveedor
            {
                ProveedorID = proveedor.ProveedorID,
                Fecha = DateTime.Now,
                Estado = 1 // Borrador
            };

            _lineas = new ObservableCollection<PedidoItemLine>();
            _innerData.Lineas = new System.Collections.Generic.List<PedidoProveedorLineaRow>();
            _proveedor = Service.Compra.GetProveedor(proveedor);
        }

        /// <summary>
        /// Loads an existing order and wraps each stored line; each PedidoItemLine fetches its own
        /// product, so construction makes one catalogue call per line.
        /// </summary>
        public PedidoItem(PedidoProveedorRowKey pedidoKey)
        {
            _innerData = Service.Compra.GetPedidoProveedor(pedidoKey);
            _proveedor = Service.Compra.GetProveedor(new ProveedorRowKey { ProveedorID = _innerData.ProveedorID });

            _lineas = new ObservableCollection<PedidoItemLine>();

            foreach (PedidoProveedorLineaRow data in _innerData.Lineas)
            {
                var pedidoLinea = new PedidoItemLine(this, data);
                _lineas.Add(pedidoLinea);
            }
        }

        public int PedidoID { get { return _innerData.PedidoProveedorID; } }
        public ObservableCollection<PedidoItemLine> Lineas { get { return _lineas; } }
        public ProveedorRow Proveedor { get { return _proveedor; } }
        public string DomicilioCP { get { return _proveedor.Domicilio + " / " + _proveedor.Cp; } }
        public string TelFijoTelMovil { get { return _proveedor.TelefonoFijo + " / " + _proveedor.TelefonoMovil; } }

        public DateTime Fecha
        {
            get { return _innerData.Fecha; }
            set
            {
                _innerData.Fecha = value;
                OnPropertyChanged("Fecha");
            }
        }

        public int Estado
        {
            get
            {
                return _innerData.Estado;
            }
        }

        public string EstadoNombre
        {
            get
            {
                // Returns the name of the first cached state whose ID equals the order's Estado,
                // or an empty string when the cache holds no such state.
                foreach (var estado in CompraCache.EstadoPedido.Cast<PedidoProveedorEstadoRow>().Where(estado => estado.PedidoProveedorEstadoID == _innerData.Estado))
                {
                    return estado.Estado;
                }

                return string.Empty;
            }
        }

        public decimal Total
        {
            get
            {
                // Outside state 1 the stored total is returned unchanged.
                if (_innerData.Estado != 1)
                    return _innerData.Total;

                decimal total = 0;
                double porc = 0;

                // Each line is discounted and rounded to cents, then its IVA plus RE percentage is
                // added and the result rounded again, so rounding happens per line, not on the
                // sum. Example: Coste 10, Cantidad 3 and Descuento 10 give 27.00; with PorcIva 21
                // and PorcRE 0 the line adds 32.67.
                foreach (PedidoProveedorLineaRow linea in _innerData.Lineas)
                {
                    decimal subtotal = linea.Coste * linea.Cantidad;
                    // MidpointRounding.ToEven rounds halves to the even cent: 2.345 becomes 2.34,
                    // 2.355 becomes 2.36.
                    subtotal = decimal.Round(subtotal - ((subtotal * (decimal)linea.Descuento) / 100), 2, MidpointRounding.ToEven);
                    porc = linea.PorcIva + linea.PorcRE;
                    total += decimal.Round(subtotal + ((subtotal * (decimal)porc) / 100), 2, MidpointRounding.ToEven);
                }

                return total;
            }
        }

        public decimal BaseImponible
        {
            get
            {
                if (_innerData.Estado != 1)
                    return _innerData.BaseImponible;

                decimal total = 0;

                // Same per-line discount and rounding as Total, without tax, so Total minus this
                // sum is exactly the per-line tax: in the Total example 27.00 here against 32.67
                // there.
                foreach (PedidoProveedorLineaRow linea in _innerData.Lineas)
                {
                    decimal subtotal = linea.Coste * linea.Cantidad;
                    total += decimal.Round(subtotal - ((subtotal * (decimal)linea.Descuento) / 100), 2, MidpointRounding.ToEven);
                }

                return total;
            }
        }

        public decimal TotalImpuestos
        {
            get
            {
                if(_innerData.Estado != 1)
                    return _innerData.TotalImpuesto;

                // In state 1 the tax is the difference of the two computed sums, which walks the
                // lines twice; with the Total example it is 5.67.
                return Total - BaseImponible;
            }
        }

        /// <summary>
        /// A null product adds nothing. Without a supplier product the product's own cost is used.
        /// </summary>
        public void AddLinea(ProductoRow prod, ProveedorProducto provProd, int amount)
        {
            if (prod == null)
                return;

            // The header is stored while the order has no ID yet, so the new line can carry its
            // PedidoProveedorID.
            if (_innerData.PedidoProveedorID <= 0)
            {
                //Guardamos el pedido para disponer de su identificador
                PedidoProveedorRowKey key = new PedidoProveedorRowKey();
                Service.Compra.AddPedidoProveedor(_innerData, out key);
                // Copying the key back is what lets UpdateTotales start persisting, since it
                // writes only for a positive ID, and it keeps later AddLinea calls from storing a
                // second header.
                _innerData.PedidoProveedorID = key.PedidoProveedorID;
            }

            PedidoProveedorLineaRow pedidoLinea = new PedidoProveedorLineaRow
            {
                PedidoProveedorID = _innerData.PedidoProveedorID
            };

            pedidoLinea.ProductoID = prod.ProductoID;

            // A supplier-specific cost wins when present; otherwise the product cost is used, and
            // 0 when the product has none.
            if (provProd != null && provProd.Coste != null)
                pedidoLinea.Coste = provProd.Coste.Value;
            else
                pedidoLinea.Coste = prod.Coste.HasValue ? prod.Coste.Value : 0;

            // Tax percentages are copied from the product's purchase tax when the line is created,
            // so the line keeps them even if that tax changes later.
            ImpuestoRowKey key2 = new ImpuestoRowKey() { ImpuestoID = prod.ImpuestoCompraID };
            ImpuestoRow impuesto = Service.Sistema.GetImpuesto(key2);

            pedidoLinea.PorcIva = impuesto.PorcIVA;
            pedidoLinea.PorcRE = impuesto.PorcRE;

            pedidoLinea.Cantidad = amount;
            // SubTotal starts as the undiscounted amount; the line view model overwrites it with
            // its computed subtotal once any of its values are edited.
            pedidoLinea.SubTotal = amount * pedidoLinea.Coste;

            PedidoProveedorLineaRowKey key3 = null;
            // The line is stored before it joins either list, so the ID read from key3 is
            // available to the view model and to RemoveLinea.
            Service.Compra.AddPedidoProveedorLinea(pedidoLinea, out key3);
            pedidoLinea.PedidoProveedorLineaID = key3.PedidoProveedorLineaID;

            _innerData.Lineas.Add(pedidoLinea);
            var line = new PedidoItemLine(this, pedidoLinea);
            _lineas.Add(line);

            // Totals are persisted before the notices are raised, so bound views and the stored
            // order agree.
            UpdateTotales();
            NotifyTotalesChanged();
        }

        /// <summary>
        /// Adds a line by product ID using the product's own cost, with no supplier cost;
        /// InsertProductosBajoStock adds its lines through this overload.
        /// </summary>
        public void AddLinea(long productID, int cant)
        {
            ProductoRow prod = null;
            // A lookup that throws ArgumentException is treated like a missing product, and the
            // call adds nothing.
            try
            {
                prod = Service.Catalogo.GetProducto(new ProductoRowKey { ProductoID = productID });
            }
            catch (ArgumentException)
            {
                prod = null;
            }

            if (prod == null)
                return;


            if (_innerData.PedidoProveedorID <= 0)
            {
                //Guardamos el pedido para disponer de su identificador
                PedidoProveedorRowKey key = new PedidoProveedorRowKey();
                Service.Compra.AddPedidoProveedor(_innerData, out key);
                _innerData.PedidoProveedorID = key.PedidoProveedorID;
            }

            PedidoProveedorLineaRow pedidoLinea = new PedidoProveedorLineaRow {
                PedidoProveedorID = _innerData.PedidoProveedorID };

            pedidoLinea.ProductoID = prod.ProductoID;
            pedidoLinea.Coste = prod.Coste.HasValue ? prod.Coste.Value : 0;

            ImpuestoRowKey key2 = new ImpuestoRowKey() { ImpuestoID = prod.ImpuestoCompraID };
            ImpuestoRow impuesto = Service.Sistema.GetImpuesto(key2);

            pedidoLinea.PorcIva = impuesto.PorcIVA;
            pedidoLinea.PorcRE = impuesto.PorcRE;

            pedidoLinea.Cantidad = cant;
            pedidoLinea.SubTotal = cant * pedidoLinea.Coste;

            PedidoProveedorLineaRowKey key3 = null;
            Service.Compra.AddPedidoProveedorLinea(pedidoLinea, out key3);
            pedidoLinea.PedidoProveedorLineaID = key3.PedidoProveedorLineaID;

            _innerData.Lineas.Add(pedidoLinea);
            PedidoItemLine line = new PedidoItemLine(this, pedidoLinea);
            _lineas.Add(line);

            UpdateTotales();
            NotifyTotalesChanged();
        }

        /// <summary>
        /// Removes the line with the given ID from the entity list and from the view list, then
        /// deletes it in the service; the delete call is made even when neither list held that ID.
        /// </summary>
        public void RemoveLinea(int pedidoProveedorLineaID)
        {
            PedidoProveedorLineaRowKey key = new PedidoProveedorLineaRowKey
            {
                PedidoProveedorLineaID = pedidoProveedorLineaID
            };

            for (int i = 0; i < _innerData.Lineas.Count; i++)
            {
                if (key.PedidoProveedorLineaID.Equals(_innerData.Lineas[i].PedidoProveedorLineaID))
                {
                    _innerData.Lineas.RemoveAt(i);
                    break;
                }
            }

            for (int i = 0; i < _lineas.Count; i++)
            {
                if (key.PedidoProveedorLineaID.Equals(_lineas[i].PedidoProveedorLineaID))
                {
                    _lineas.RemoveAt(i);
                    break;
                }
            }

            Service.Compra.DeletePedidoProveedorLinea(key);
            UpdateTotales();
            NotifyTotalesChanged();
        }

        /// <summary>
        /// Send, Cancel and Recepcion share one pattern: the service acts on the current entity and
        /// RefreshInnerData reloads it. The reload raises Estado, EstadoNombre and the totals, so
        /// views switch between computed and stored amounts.
        /// </summary>
        public void Send()
        {
            Service.Compra.SendPedidoProveedor(_innerData);
            RefreshInnerData();
        }

        public void Cancel()
        {
            Service.Compra.CancelPedidoProveedor(_innerData);
            RefreshInnerData();
        }

        public void Recepcion()
        {
            Service.Compra.RecepcionPedidoProveedor(_innerData);
            RefreshInnerData();
        }

        /// <summary>
        /// Adds a line for each low-stock alarm of this supplier whose product is not already on
        /// the order, with quantity StockMinimo minus Stock, and only when that quantity is
        /// positive. Example: minimum 10 and stock 4 add 6 units; minimum 5 and stock 7 add
        /// nothing.
        /// </summary>
        public void InsertProductosBajoStock()
        {
            var proveedorKey = new ProveedorRowKey { ProveedorID = _proveedor.ProveedorID };

            foreach (var alarm in Service.Compra.GetAlarmasProducto(proveedorKey))
            {
                bool isNewMin = true;
                bool isNewCantMin = false;
                int cant = 0;

                // A product already on the order is left as it is, so running this again does not
                // add a second line for it.
                foreach (var linea in _innerData.Lineas)
                {
                    if (linea.ProductoID == alarm.ProductoID)
                    {
                        isNewMin = false;
                        break;
                    }
                }

                if (isNewMin)
                {
                    foreach (var line in _innerData.Lineas.Where(row => row.ProductoID == alarm.ProductoID))
                    {
                        cant = (int)alarm.StockMinimo.Value - (int)alarm.Stock.Value - line.Cantidad;
                        isNewCantMin = true;
                    }

                    if (!isNewCantMin && cant == 0)
                    {
                        cant = (int)alarm.StockMinimo.Value - (int)alarm.Stock.Value;
                    }

                    if (cant > 0)
                    {
                        AddLinea(alarm.ProductoID, cant);
                    }
                }
            }
        }

        /// <summary>
        /// Only raises notices; callers persist first with UpdateTotales, and PedidoItemLine calls
        /// both after each edit.
        /// </summary>
        public void NotifyTotalesChanged()
        {
            OnPropertyChanged("BaseImponible");
            OnPropertyChanged("Total");
            OnPropertyChanged("TotalImpuestos");
        }

        /// <summary>
        /// Writes the three total columns of the stored order by column name; an order without a
        /// positive ID has no stored row to update. Each getter recomputes, so in state 1 the lines
        /// are walked several times.
        /// </summary>
        public void UpdateTotales()
        {
            if (_innerData.PedidoProveedorID > 0)
            {
                Service.Common.Update("PedidoProveedor", "baseimponible", BaseImponible, "pedidoProveedorID", _innerData.PedidoProveedorID);
                Service.Common.Update("PedidoProveedor", "totalimpuesto", TotalImpuestos, "pedidoProveedorID", _innerData.PedidoProveedorID);
                Service.Common.Update("PedidoProveedor", "total", Total, "pedidoProveedorID", _innerData.PedidoProveedorID);
            }
        }

        /// <summary>
        /// The reload uses the current ID, so it relies on the order having been stored.
        /// </summary>
        private void RefreshInnerData()
        {
            _innerData = Service.Compra.GetPedidoProveedor(new PedidoProveedorRowKey() { PedidoProveedorID = _innerData.PedidoProveedorID });
            OnPropertyChanged("Estado");
            OnPropertyChanged("EstadoNombre");
            NotifyTotalesChanged();
        }
    }
}
