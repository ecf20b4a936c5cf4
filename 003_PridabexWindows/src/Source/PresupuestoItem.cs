/*
 * Holds a customer quote for binding: the quote entity, the customer and an observable list of
 * line view models. A new quote exists only in memory until the first AddLinea. That call stores
 * the header through SavePresupuesto, replaces the entity with the stored copy and raises Created.
 * Totals come from the lines' TotalLinea and TotalImpuesto values, each reduced by the general
 * discount percentage. UpdateTotales persists tax and total when the quote has an ID and always
 * raises the change notices.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Pridabex.Windows.Localization;
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;
using System.Windows.Forms;
using Pridabex.Windows.Source.Base;

namespace Pridabex.Windows.Source
{
    class PresupuestoItem : ViewModelBase
    {
        private ObservableCollection<PresupuestoItemLine> _lineas;
        private Cliente _cliente;
        private Presupuesto _innerData;

        /// <summary>
        /// The employee ID comes from the current security context; PresupuestoID stays 0 until the
        /// header is saved.
        /// </summary>
        public PresupuestoItem(ClienteRowKey cliente)
        {
            _innerData = new Presupuesto
            {
                ClienteID = cliente.ClienteID,
                Fecha = DateTime.Now,
                EmpleadoID = Security.Current.EmpleadoID
            };

            _innerData.Lineas = new System.Collections.Generic.List<PresupuestoLinea>();
            _lineas = new ObservableCollection<PresupuestoItemLine>();
            _cliente = Service.Venta.GetCliente(cliente);
        }

        /// <summary>
        /// Loads a stored quote and wraps each of its rows in a line view model.
        /// </summary>
        public PresupuestoItem(PresupuestoRowKey presupuestoKey)
        {
            _innerData = Service.Venta.GetPresupuesto(presupuestoKey);
            _cliente = Service.Venta.GetCliente(new ClienteRowKey{ClienteID = _innerData.ClienteID});

            _lineas = new ObservableCollection<PresupuestoItemLine>();

            foreach (PresupuestoLineaRow data in _innerData.Lineas)
            {
                var presupuestoLinea = new PresupuestoItemLine(this, data);
                _lineas.Add(presupuestoLinea);
            }
        }

        public int PresupuestoID { get { return _innerData.PresupuestoID; } }
        public string PresupuestoCode { get { return _innerData.PresupuestoCode; } }
        public ObservableCollection<PresupuestoItemLine> Lineas { get { return _lineas; } }

        public Cliente Cliente
        {
            get { return _cliente; }
            private set
            {
                _cliente = value;
                OnPropertyChanged("Cliente");
            }
        }

        public Guid EmpleadoID { get { return _innerData.EmpleadoID; } }

        public DateTime Fecha
        {
            get { return _innerData.Fecha; }
            set
            {
                _innerData.Fecha = value;
                OnPropertyChanged("Fecha");
            }
        }

        public double DescuentoGeneral
        {
            get
            {
                return _innerData.DescuentoGeneral;
            }
            set
            {
                // An equal value returns early, so no save or notice is raised.
                if (_innerData.DescuentoGeneral == value)
                    return;

                _innerData.DescuentoGeneral = value;

                // A quote not yet stored keeps the discount only in memory; SavePresupuesto
                // reapplies it after creating the row.
                if (_innerData.PresupuestoID != 0)
                    Service.Common.Update("Presupuesto", "DescuentoGeneral", value, "PresupuestoID", _innerData.PresupuestoID);

                OnPropertyChanged("DescuentoGeneral");
                OnPropertyChanged("DescuentoGeneralString");

                UpdateTotales();
            }
        }

        public string DescuentoGeneralString
        {
            get
            {
                // The P format multiplies by 100, hence the division. A zero discount shows only
                // the percentage; otherwise the discounted amount follows in currency format.
                // Example: SubTotal 200 and DescuentoGeneral 10 give 10 % and an amount of 20,
                // both formatted by the current culture.
                if (DescuentoGeneral == 0)
                {
                    return (DescuentoGeneral / 100).ToString("P");
                }
                else
                {
                    double porc = DescuentoGeneral / 100;
                    decimal importe = (SubTotal - Total);
                    return string.Format("{0:P} ({1:C})", porc, importe);
                }
            }
        }

        public decimal SubTotal
        {
            get
            {
                return _lineas.Sum(line => { return line.TotalLinea; });
            }
        }

        public decimal Total
        {
            get
            {
                decimal total = SubTotal;

                // Descuento general
                if (_innerData.DescuentoGeneral != 0)
                    total = decimal.Round(total - ((total * (decimal)_innerData.DescuentoGeneral) / 100),
                        2, MidpointRounding.ToEven);

                return total;
            }
        }

        public decimal BaseImponible
        {
            get
            {
                // Derived as the remainder, so base plus tax always equals Total. With the Total
                // example and 21.00 of line tax, tax becomes 18.90 and base 90.00.
                return Total - TotalImpuestos;
            }
        }

        public decimal TotalImpuestos
        {
            get
            {
                decimal total = _lineas.Select(line => { return line.TotalImpuesto; }).Sum();

                // Descuento general
                if (_innerData.DescuentoGeneral != 0)
                    total = decimal.Round(total - ((total * (decimal)_innerData.DescuentoGeneral) / 100),
                        2, MidpointRounding.ToEven);

                return total;
            }
        }

        /// <summary>
        /// Returns false in these cases: the ID matches no item, the item is deleted or inactive, a
        /// product is for internal use, a price dialog is declined, or a bono is requested for one
        /// of the two generic customers. Otherwise the line is added, saved and totals are updated.
        /// </summary>
        public bool AddLinea(long itemID, int cant)
        {
            ProductoRow prod;
            ServicioRow serv;
            BonoRow bono;

            Service.Catalogo.GetProductoOrServicioOrBono(itemID, out prod, out serv, out bono);

            if (prod == null && serv == null && bono == null)
                return false;

            // The header is saved before any of the item checks below, whenever the quote has no
            // ID yet.
            if(_innerData.PresupuestoID == 0)
            {
                //Guardamos el presupuesto para disponer de su identificador
                SavePresupuesto();
            }

            PresupuestoItemLine line = null;

            // When the lookup fills more than one output, the service comes first, then the
            // product, then the bono.
            if (serv != null)
            {
                if (serv.Eliminado || !serv.Activo)
                    return false;

                if (serv.ActivarGenerico)
                {
                    var precioVenta = new PrecioVenta(null, serv);
                    precioVenta.CustomShowDialog();

                    // Only an explicit false result stops the add; a dialog that leaves
                    // DialogResult unset lets the line through.
                    if (precioVenta.DialogResult.HasValue && !precioVenta.DialogResult.Value)
                    {
                        return false;
                    }
                }

                // The line joins the list before Save runs.
                line = new PresupuestoItemLine(this, serv, cant);
                _lineas.Add(line);
                line.Save();
            }
            else if (prod != null)
            {
                if (prod.Eliminado || !prod.Activo || prod.UsoInterno)
                    return false;

                if (prod.ActivarGenerico)
                {
                    var precioVenta = new PrecioVenta(prod, null);
                    precioVenta.CustomShowDialog();

                    if (precioVenta.DialogResult.HasValue && !precioVenta.DialogResult.Value)
                    {
                        return false;
                    }
                }

                line = new PresupuestoItemLine(this, prod, cant);
                _lineas.Add(line);
                line.Save();
            }
            else if (bono != null)
            {
                // Bonos are refused for the two generic customer IDs, with a message box.
                if (Cliente.ClienteID.Equals(Const.ClienteVariosHombre) || Cliente.ClienteID.Equals(Const.ClienteVariosMujer))
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorBonoCliente,
                            "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }

                line = new PresupuestoItemLine(this, bono, cant);
                _lineas.Add(line);
                line.Save();
            }

                       
            UpdateTotales();
            return true;
        }

        public void RemoveLinea(int presupuestoLineaID)
        {
            // Takes the first line with that ID; when none matches, nothing is deleted and totals
            // are left alone.
            var presupuestoLinea = _lineas
                .Where(tl => tl.PresupuestoLineaID == presupuestoLineaID)
                .FirstOrDefault();

            if (presupuestoLinea != null)
            {
                Lineas.Remove(presupuestoLinea);
                Service.Venta.DeletePresupuestoLinea(new PresupuestoLineaRowKey { PresupuestoLineaID = presupuestoLinea.PresupuestoLineaID });
                UpdateTotales();
            }
        }

        public void NotifyTotalesChanged()
        {
            OnPropertyChanged("SubTotal");
            OnPropertyChanged("DescuentoGeneralString");
            OnPropertyChanged("BaseImponible");
            OnPropertyChanged("Total");
            OnPropertyChanged("TotalImpuestos");
        }

        /// <summary>
        /// Unlike PedidoItem, this also raises the notices, so callers need not call
        /// NotifyTotalesChanged; BaseImponible is not stored.
        /// </summary>
        public void UpdateTotales()
        {
            if (_innerData.PresupuestoID > 0)
            {
                Service.Common.Update("Presupuesto", "ImporteImpuesto", TotalImpuestos, "PresupuestoID", _innerData.PresupuestoID);
                Service.Common.Update("Presupuesto", "Total", Total, "PresupuestoID", _innerData.PresupuestoID);
            }

            NotifyTotalesChanged();
        }

        /// <summary>
        /// Raised at the end of SavePresupuesto, once the new quote has been stored and reloaded.
        /// </summary>
        public event EventHandler Created;

        /// <summary>
        /// Stores a header built from date, employee and customer, then reloads the full quote by
        /// the returned key, which replaces _innerData and its line list. A discount entered
        /// beforehand is copied over and saved separately, because the new row does not carry it.
        /// </summary>
        private void SavePresupuesto()
        {
            var presup = new PresupuestoRow
            {
                Fecha = _innerData.Fecha,
                EmpleadoID = _innerData.EmpleadoID,
                ClienteID = _innerData.ClienteID
            };

            double descuento = _innerData.DescuentoGeneral;

            PresupuestoRowKey key = null;
            Service.Venta.AddPresupuesto(presup, out key);
            _innerData = Service.Venta.GetPresupuesto(key);

            if (descuento != 0)
            {
                _innerData.DescuentoGeneral = descuento;
                Service.Common.Update("Presupuesto", "DescuentoGeneral", descuento, "PresupuestoID", _innerData.PresupuestoID);
            }

            // These properties read from the reloaded entity, so bound views are told they may
            // have changed.
            OnPropertyChanged("PresupuestoCode");
            OnPropertyChanged("Fecha");
            OnPropertyChanged("Cliente");

            Created?.Invoke(this, EventArgs.Empty);
        }
    }
}
