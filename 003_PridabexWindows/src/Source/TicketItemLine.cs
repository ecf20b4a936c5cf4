/*
 * Models one editable line of a sale ticket that points at a product, a service or a bono, and
 * exposes its values as bindable properties. Each line wraps a TicketLineaRow and its owning
 * TicketItem. Edits are ignored once the owning ticket is closed. While the row has no
 * TicketLineaID (zero or less) changes stay in memory until Save inserts it; after that most
 * setters also write the changed column through Service.Common.Update. Totals are computed live
 * while the ticket is open and read from the stored row once it is closed. Every change to an
 * amount also calls the ticket's NotifyTotalesChanged so ticket totals follow.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;
using System;
using System.Globalization;

namespace Pridabex.Windows.Source
{
    class TicketItemLine : ViewModelBase
    {
        /// <summary>
        /// Owning ticket; supplies IsClosed, Compensacion, the client's discounts used by
        /// CheckDiscount and the employee lookup used for display names.
        /// </summary>
        private readonly TicketItem _ticket;
        /// <summary>
        /// At most one of these three item rows is set at a time; the Assign methods and the row
        /// constructor clear the other two.
        /// </summary>
        private BonoRow _bono;
        private ProductoRow _product;
        private ServicioRow _service;
        /// <summary>
        /// Backing row. A TicketLineaID greater than zero marks a stored line and switches the
        /// setters to write-through.
        /// </summary>
        private TicketLineaRow _ticketLine;

        /// <summary>
        /// Builds an unsaved product line. _ticket must be set before AssignProduct, which reads
        /// the client's product discount; a principal commission of 100 gives the whole commission
        /// to the single employee.
        /// </summary>
        public TicketItemLine(TicketItem ticket, ProductoRow product, int cantidad, EmpleadoRowKey empleado)
        {
            _ticket = ticket;
            CreateInnerTicketLineRow();
            _ticketLine.TicketID = ticket.TicketID;
            _ticketLine.Cantidad = cantidad;
            _ticketLine.PorcComisionEmpPrincipal = 100;

            AssignProduct(product);

            _ticketLine.EmpleadoID = empleado.EmpleadoID;
        }

        /// <summary>
        /// Builds an unsaved service line. The forced 100 discount for a bono use comes after
        /// AssignService, because its CheckDiscount would otherwise overwrite it with the item and
        /// client discount.
        /// </summary>
        public TicketItemLine(TicketItem ticket, ServicioRow service, int cantidad, EmpleadoRowKey empleado, int? clienteServicioBonoID)
        {
            _ticket = ticket;
            CreateInnerTicketLineRow();
            _ticketLine.TicketID = ticket.TicketID;
            _ticketLine.Cantidad = cantidad;
            _ticketLine.PorcComisionEmpPrincipal = 100;

            AssignService(service);

            _ticketLine.EmpleadoID = empleado.EmpleadoID;
            _ticketLine.ClienteServicioBonoID = clienteServicioBonoID;

            if (clienteServicioBonoID.HasValue)
            {
                _ticketLine.Descuento = 100;
            }
        }

        /// <summary>
        /// Builds an unsaved bono line; AssignBono applies no item or client discount.
        /// </summary>
        public TicketItemLine(TicketItem ticket, BonoRow bono, int cantidad, EmpleadoRowKey empleado)
        {
            _ticket = ticket;
            CreateInnerTicketLineRow();
            _ticketLine.TicketID = ticket.TicketID;
            _ticketLine.Cantidad = cantidad;
            _ticketLine.PorcComisionEmpPrincipal = 100;

            AssignBono(bono);

            _ticketLine.EmpleadoID = empleado.EmpleadoID;
        }

        /// <summary>
        /// The commission split is reset to 100 when the stored row has no secondary employee. If more than one
        /// item ID is set, the later check wins: bono over service over product.
        /// </summary>
        public TicketItemLine(TicketItem ticket, TicketLineaRow line)
        {
            _ticket = ticket;
            _ticketLine = line;
            if (!_ticketLine.EmpleadoSecundarioID.HasValue || _ticketLine.EmpleadoSecundarioID.Value == Guid.Empty)
                _ticketLine.PorcComisionEmpPrincipal = 100;

            // Only the item rows are reloaded from the catalog; price, tax, discount and quantity
            // stay as stored on the line.
            if (_ticketLine.ProductoID.HasValue)
            {
                _service = null;
                _product = Service.Catalogo.GetProducto(new ProductoRowKey { ProductoID = _ticketLine.ProductoID.Value });
                _bono = null;
            }

            if (_ticketLine.ServicioID.HasValue)
            {
                _service = Service.Catalogo.GetServicio(new ServicioRowKey { ServicioID = _ticketLine.ServicioID.Value });
                _product = null;
                _bono = null;
            }

            if (_ticketLine.BonoID.HasValue)
            {
                _bono = Service.Catalogo.GetBono(new BonoRowKey { BonoID = _ticketLine.BonoID.Value });
                _product = null;
                _service = null;
            }
        }

        /// <summary>
        /// True only for a service whose ServicioCompuestoActivo flag is set; product and bono
        /// lines always return false.
        /// </summary>
        public bool IsServiceWithTwoEmployee
        {
            get
            {
                bool res = false;

                if (_service != null && _service.ServicioCompuestoActivo)
                    res = true;

                return res;
            }
        }

        public ServicioRow ServicioRow
        {
            get { return _service; }
        }

        public ProductoRow ProductoRow
        {
            get { return _product; }
        }

        public BonoRow BonoRow
        {
            get { return _bono; }
        }

        /// <summary>
        /// Checks product, then service, then bono; a line with no item yields an empty string.
        /// </summary>
        public string Nombre
        {
            get
            {
                if (_product != null) return _product.Nombre;
                if (_service != null) return _service.Nombre;
                if (_bono != null) return _bono.Nombre;
                return string.Empty;
            }
        }

        public int Cantidad
        {
            get
            {
                return _ticketLine.Cantidad;
            }

            // Ignored on closed or Compensacion tickets. For a stored line that uses a client
            // bono, the usage counter moves by the quantity difference and the change is refused
            // when it would pass NumUsos. Unsaved lines only change in memory.
            set
            {
                if (_ticket.IsClosed) return;
                if (_ticket.Compensacion) return;

                int oldValue = _ticketLine.Cantidad;
                int newValue = value;

                if (_ticketLine.TicketLineaID > 0)
                {
                    //Actualización del número de usos realizados en caso de que la línea provenga de un uso de un bono

                    if (_ticketLine.ClienteServicioBonoID.HasValue)
                    {
                        ClienteServicioBonoRowKey k = new ClienteServicioBonoRowKey();
                        k.ClienteServicioBonoID = _ticketLine.ClienteServicioBonoID.Value;

                        ClienteServicioBonoRow csb = Service.Venta.GetClienteServicioBono(k);

                        // Example: NumUsos 5, NumUsosRealizados 3, quantity 1 to 3 gives 3 + 2 =
                        // 5, which is allowed; 1 to 4 gives 6, so newValue falls back to the old
                        // quantity and nothing is written.
                        int numUsosRealizados = csb.NumUsosRealizados + (newValue - oldValue);

                        if (numUsosRealizados > csb.NumUsos)
                        {
                            //No se deja modificar la cantidad a un valor mayor del número de usos del bono
                            newValue = oldValue;
                        }
                        else
                        {
                            //Actualización de la cantidad de la línea del ticket
                            Service.Common.Update("TicketLinea", "Cantidad", value, "TicketLineaID", _ticketLine.TicketLineaID);

                            //Actualización del nº de usos del bono
                            Service.Common.Update("ClienteServicioBono", "numUsosRealizados", numUsosRealizados, "clienteServicioBonoID", csb.ClienteServicioBonoID);
                        }

                        _ticket.RefreshServiciosPendientes();
                    }
                    else
                    {
                        Service.Common.Update("TicketLinea", "Cantidad", newValue, "TicketLineaID", _ticketLine.TicketLineaID);
                    }
                }

                // Runs for saved and unsaved lines alike, after any database write.
                _ticketLine.Cantidad = newValue;

                OnPropertyChanged("Cantidad");
                NotifySubTotalesChanged();
                _ticket.NotifyTotalesChanged();
            }
        }

        /// <summary>
        /// Same order as Nombre; returns 0 when the line has no item.
        /// </summary>
        public long ItemID
        {
            get
            {
                if (_product != null)
                    return _product.ProductoID;

                if (_service != null)
                    return _service.ServicioID;

                if (_bono != null)
                    return _bono.BonoID;

                return 0;
            }
        }

        public decimal Pvp
        {
            get
            {
                return _ticketLine.Pvp;
            }

            set
            {
                if (_ticket.IsClosed) return;

                // An unchanged price returns early, so no database write or notification happens.
                if (_ticketLine.Pvp == value) return;

                SetPrice(value);
                NotifySubTotalesChanged();
                _ticket.NotifyTotalesChanged();
            }
        }

        public int Bonificacion
        {
            get
            {
                return _ticketLine.Bonificacion;
            }

            // Units given free; SubTotalOriginal subtracts them from Cantidad before pricing.
            set
            {
                if (_ticket.IsClosed) return;

                _ticketLine.Bonificacion = value;

                if (_ticketLine.TicketLineaID > 0)
                {
                    Service.Common.Update("TicketLinea", "Bonificacion", value, "TicketLineaID", _ticketLine.TicketLineaID);
                }

                OnPropertyChanged("Bonificacion");
                NotifySubTotalesChanged();
                _ticket.NotifyTotalesChanged();
            }
        }

        public double Descuento
        {
            get
            {
                return _ticketLine.Descuento;
            }

            set
            {
                if (_ticket.IsClosed) return;

                // Clamped to 0..100 before the equality check, so 150 on a line already at 100
                // changes nothing.
                if (value > 100)
                    value = 100;

                if (value < 0)
                    value = 0;

                if (_ticketLine.Descuento == value) return;

                // Lines that use a client bono keep their discount, the 100 set when the line was
                // built.
                if (_ticketLine.ClienteServicioBonoID.HasValue) return;

                _ticketLine.Descuento = value;

                if (_ticketLine.TicketLineaID > 0)
                {
                    Service.Common.Update("TicketLinea", "Descuento", value, "TicketLineaID", _ticketLine.TicketLineaID);
                }

                OnPropertyChanged("Descuento");
                NotifySubTotalesChanged();
                _ticket.NotifyTotalesChanged();
            }
        }

        public double PorcImpuesto
        {
            get
            {
                return _ticketLine.PorcImpuesto;
            }
        }

        /// <summary>
        /// Prices include tax, so the base is the total less the tax part: total 121.00 at 21
        /// percent gives tax 21.00 and base 100.00.
        /// </summary>
        public decimal BaseImponible
        {
            get
            {
                return TotalLinea - TotalImpuesto;
            }
        }

        /// <summary>
        /// Unit price is discounted and rounded to cents with banker's rounding before being
        /// multiplied by the paid units. Example: Pvp 9.99, Descuento 10, Cantidad 3, Bonificacion
        /// 1 gives 8.991 rounded to 8.99, times 2 = 17.98.
        /// </summary>
        public decimal SubTotalOriginal
        {
            get
            {
                if (_ticket.IsClosed)
                {
                    return _ticketLine.TotalLineaOriginal;
                }

                return (Cantidad - Bonificacion) * decimal.Round(Pvp * (decimal.One - (decimal)Descuento / 100), 2, MidpointRounding.ToEven);
            }
        }

        public decimal TotalLinea
        {
            get
            {
                if (_ticket.IsClosed)
                {
                    return _ticketLine.TotalLinea;
                }

                // While open the line total is the same value as SubTotalOriginal.
                return SubTotalOriginal;
            }
        }

        public decimal TotalImpuesto
        {
            get
            {
                if (_ticket.IsClosed)
                {
                    return _ticketLine.TotalImpuesto;
                }

                // Extracts the tax contained in a tax-inclusive amount: 121.00 * 21 / 121 = 21.00,
                // rounded to cents.
                return decimal.Round(SubTotalOriginal * (decimal)PorcImpuesto / ((decimal)PorcImpuesto + 100), 2, MidpointRounding.ToEven);
            }
        }

        /// <summary>
        /// The setter changes memory only and refreshes EmpleadoApodo, which depends on this ID.
        /// </summary>
        public Guid EmpleadoID
        {
            get
            {
                return _ticketLine.EmpleadoID;
            }

            set
            {
                if (_ticket.IsClosed) return;

                _ticketLine.EmpleadoID = value;

                OnPropertyChanged("EmpleadoID");
                OnPropertyChanged("EmpleadoApodo");
            }
        }

        /// <summary>
        /// One employee shows the Apodo, or the Nombre when Apodo is empty. With a secondary
        /// employee both names are cut to four characters, e.g. "ABCDEF" and "XY" give "ABCD / XY".
        /// If the primary employee is not found the result is empty.
        /// </summary>
        public string EmpleadoApodo
        {
            get
            {
                string res = string.Empty;
                EmpleadoRow emp1 = _ticket.Manager.EmpleadoManager[_ticketLine.EmpleadoID];
                EmpleadoRow emp2 = null;

                if (_ticketLine.EmpleadoSecundarioID.HasValue)
                {
                    if (_ticketLine.EmpleadoSecundarioID.Value != System.Guid.Empty)
                    {
                        emp2 = _ticket.Manager.EmpleadoManager[_ticketLine.EmpleadoSecundarioID.Value];
                    }
                }

                if (emp1 != null && (emp2 == null || emp2.EmpleadoID == System.Guid.Empty))
                {
                    res = string.IsNullOrEmpty(emp1.Apodo) ? emp1.Nombre : emp1.Apodo;
                }
                else if (emp1 != null && emp2 != null)
                {
                    string apodo1 = string.IsNullOrEmpty(emp1.Apodo) ? emp1.Nombre : emp1.Apodo;
                    string apodo2 = string.IsNullOrEmpty(emp2.Apodo) ? emp2.Nombre : emp2.Apodo;

                    apodo1 = apodo1.Substring(0, apodo1.Length < 4 ? apodo1.Length : 4);
                    apodo2 = apodo2.Substring(0, apodo2.Length < 4 ? apodo2.Length : 4);

                    res = string.Format(CultureInfo.CurrentCulture, "{0} / {1}", apodo1, apodo2);
                }

                return res;
            }
        }

        public Guid EmpleadoSecundarioID
        {
            get
            {
                // An unset secondary employee reads as Guid.Empty, so callers test one value for
                // both cases.
                if (!_ticketLine.EmpleadoSecundarioID.HasValue)
                {
                    return default(Guid);
                }

                return _ticketLine.EmpleadoSecundarioID.Value;
            }

            set
            {
                if (_ticket.IsClosed) return;

                _ticketLine.EmpleadoSecundarioID = value;

                OnPropertyChanged("EmpleadoSecundarioID");
                OnPropertyChanged("EmpleadoSecundarioNombre");
                OnPropertyChanged("EmpleadoApodo");
            }
        }

        /// <summary>
        /// Looks up the secondary employee; returns the Apodo, else the Nombre, else an empty
        /// string when not found.
        /// </summary>
        public string EmpleadoSecundarioNombre
        {
            get
            {

                EmpleadoRow emp = _ticket.Manager.EmpleadoManager[EmpleadoSecundarioID];
                if (emp == null) return string.Empty;

                if (!string.IsNullOrEmpty(emp.Apodo)) return emp.Apodo;
                return emp.Nombre;
            }
        }

        /// <summary>
        /// Principal and secondary shares live in one stored value that always sums to 100:
        /// principal 60 reads secondary 40, and setting secondary 30 stores principal 70.
        /// </summary>
        public double PorcComisionEmpPrincipal
        {
            get
            {
                return _ticketLine.PorcComisionEmpPrincipal;
            }

            set
            {
                if (_ticket.IsClosed) return;

                _ticketLine.PorcComisionEmpPrincipal = value;

                OnPropertyChanged("PorcComisionEmpPrincipal");
                OnPropertyChanged("PorcComisionEmpSecundaria");
            }
        }

        public double PorcComisionEmpSecundaria
        {
            get
            {
                return 100 - _ticketLine.PorcComisionEmpPrincipal;
            }

            set
            {
                if (_ticket.IsClosed) return;

                _ticketLine.PorcComisionEmpPrincipal = 100 - value;

                OnPropertyChanged("PorcComisionEmpPrincipal");
                OnPropertyChanged("PorcComisionEmpSecundaria");
            }
        }

        /// <summary>
        /// Only products can be low on stock, and only when Stock is strictly below StockMinimo.
        /// </summary>
        public bool BajoStock
        {
            get
            {
                if (_product != null)
                {
                    return _product.Stock < _product.StockMinimo;
                }

                return false;
            }
        }

        public int? ClienteServicioBonoID
        {
            get
            {
                return _ticketLine.ClienteServicioBonoID;
            }

            // When the line was linked to a client bono, that bono's usage counter gets the line
            // quantity back (3 used, quantity 2 leaves 1), and the line returns to the service's
            // catalog price and its normal item and client discount before the new link is stored.
            set
            {
                if (_ticket.IsClosed) return;

                if (_ticketLine.ClienteServicioBonoID.HasValue)
                {
                    ClienteServicioBonoRowKey k = new ClienteServicioBonoRowKey();
                    k.ClienteServicioBonoID = _ticketLine.ClienteServicioBonoID.Value;
                    ClienteServicioBonoRow csb = Service.Venta.GetClienteServicioBono(k);

                    Service.Common.Update("ClienteServicioBono", "numUsosRealizados", csb.NumUsosRealizados - _ticketLine.Cantidad, "clienteServicioBonoID", csb.ClienteServicioBonoID);

                    SetPrice(_service.Pvp);
                    CheckDiscount(_service.PorcDescuento, _ticket.Cliente.PorcDescuentoServicio);
                }

                _ticketLine.ClienteServicioBonoID = value;

                if (_ticketLine.TicketLineaID > 0)
                {
                    Service.Common.Update("TicketLinea", "ClienteServicioBonoID", value, "TicketLineaID", _ticketLine.TicketLineaID);
                }

                // Pending services and totals are refreshed because the link affects both.
                _ticket.RefreshServiciosPendientes();
                NotifySubTotalesChanged();
                _ticket.NotifyTotalesChanged();
            }
        }

        public int TicketLineaID
        {
            get { return _ticketLine.TicketLineaID; }
        }

        /// <summary>
        /// Copies the computed totals into the row, inserts it and keeps the returned ID, after
        /// which setters write changes through to the database.
        /// </summary>
        public void Save()
        {
            _ticketLine.TotalLineaOriginal = SubTotalOriginal;
            _ticketLine.TotalLinea = TotalLinea;
            _ticketLine.TotalImpuesto = TotalImpuesto;

            TicketLineaRowKey lineKey;
            Service.Venta.AddTicketLinea(_ticketLine, out lineKey);

            _ticketLine.TicketLineaID = lineKey.TicketLineaID;
        }

        /// <summary>
        /// Does nothing when the primary employee is empty. A distinct secondary employee takes the
        /// service's TagServicioCompuestoComision1 as the principal share; the same or no secondary
        /// employee clears it and restores 100. Each change is written to the database and then
        /// mirrored in memory.
        /// </summary>
        public void ChangeEmployees(EmpleadoRowKey emp1, EmpleadoRowKey emp2)
        {
            if (emp1 == null || emp1.EmpleadoID == Guid.Empty) return;

            Service.Common.Update("TicketLinea", "empleadoID", emp1.EmpleadoID, "ticketLineaID", TicketLineaID);
            _ticketLine.EmpleadoID = emp1.EmpleadoID;

            if (emp2 != null && emp2.EmpleadoID != Guid.Empty)
            {
                if (emp1.EmpleadoID != emp2.EmpleadoID)
                {
                    Service.Common.Update("TicketLinea", "empleadoSecundarioID", emp2.EmpleadoID, "ticketLineaID", TicketLineaID);
                    // Uses ServicioRow, so this branch needs a service line.
                    Service.Common.Update("TicketLinea", "porcComisionEmpPrincipal", ServicioRow.TagServicioCompuestoComision1, "ticketLineaID", TicketLineaID);
                    _ticketLine.EmpleadoSecundarioID = emp2.EmpleadoID;
                    _ticketLine.PorcComisionEmpPrincipal = ServicioRow.TagServicioCompuestoComision1;
                }
                else
                {
                    Service.Common.Update("TicketLinea", "empleadoSecundarioID", (object)null, "ticketLineaID", TicketLineaID);
                    Service.Common.Update("TicketLinea", "porcComisionEmpPrincipal", 100, "ticketLineaID", TicketLineaID);
                    _ticketLine.EmpleadoSecundarioID = Guid.Empty;
                    _ticketLine.PorcComisionEmpPrincipal = 100;
                }
            }
            else
            {
                Service.Common.Update("TicketLinea", "empleadoSecundarioID", (object)null, "ticketLineaID", TicketLineaID);
                Service.Common.Update("TicketLinea", "porcComisionEmpPrincipal", 100, "ticketLineaID", TicketLineaID);
                _ticketLine.EmpleadoSecundarioID = Guid.Empty;
                _ticketLine.PorcComisionEmpPrincipal = 100;

            }

            OnPropertyChanged("EmpleadoID");
            OnPropertyChanged("EmpleadoSecundarioID");
            OnPropertyChanged("EmpleadoSecundarioNombre");
            OnPropertyChanged("EmpleadoApodo");
            OnPropertyChanged("PorcComisionEmpPrincipal");
            OnPropertyChanged("PorcComisionEmpSecundaria");
        }

        private void CreateInnerTicketLineRow()
        {
            _ticketLine = new TicketLineaRow();
        }

        /// <summary>
        /// Copies ID, price, tax and cost from the product; a missing Coste is stored as zero. The
        /// discount combines the product's own discount with the client's product discount.
        /// </summary>
        private void AssignProduct(ProductoRow product)
        {
            _service = null;
            _bono = null;
            _product = product;
            _ticketLine.ProductoID = product.ProductoID;
            _ticketLine.Pvp = product.Pvp;
            CheckTaxes(product.ImpuestoVentaID);
            _ticketLine.Coste = product.Coste.HasValue ? product.Coste.Value : decimal.Zero;
            CheckDiscount(product.PorcDescuento, _ticket.Cliente.PorcDescuentoProducto);
        }

        private void AssignService(ServicioRow service)
        {
            _product = null;
            _bono = null;
            _service = service;
            _ticketLine.ServicioID = service.ServicioID;
            _ticketLine.Pvp = service.Pvp;
            CheckTaxes(service.ImpuestoID);
            CheckDiscount(service.PorcDescuento, _ticket.Cliente.PorcDescuentoServicio);
        }

        private void AssignBono(BonoRow bono)
        {
            _product = null;
            _service = null;
            _bono = bono;
            _ticketLine.BonoID = bono.BonoID;
            _ticketLine.Pvp = bono.Pvp;
            CheckTaxes(bono.ImpuestoID);
        }

        /// <summary>
        /// Adds the item and client discounts and caps the sum at 100: 15 + 10 gives 25, 70 + 50
        /// gives 100, and two nulls give 0. Stored lines also get the new discount written through.
        /// </summary>
        private void CheckDiscount(double? itemDiscount, double? clientDiscount)
        {
            double dto = 0;

            if (itemDiscount.HasValue)
            {
                dto = dto + itemDiscount.Value;
            }


            if (clientDiscount.HasValue)
            {
                dto = dto + clientDiscount.Value;
            }

            _ticketLine.Descuento = (dto > 100) ? 100 : dto;

            if (_ticketLine.TicketLineaID > 0)
            {
                Service.Common.Update("TicketLinea", "Descuento", _ticketLine.Descuento, "TicketLineaID", _ticketLine.TicketLineaID);
            }

            OnPropertyChanged("Descuento");
        }

        private void CheckTaxes(int taxID)
        {
            ImpuestoRow taxRow = Service.Sistema.GetImpuesto(new ImpuestoRowKey { ImpuestoID = taxID });
            // The line rate is VAT plus the surcharge rate, e.g. 21 + 5.2 = 26.2.
            _ticketLine.PorcImpuesto = taxRow.PorcIVA + taxRow.PorcRE;
            OnPropertyChanged("PorcImpuesto");
        }

        /// <summary>
        /// Callers do the closed-ticket check; this only stores the price, writes it for stored
        /// lines and raises the change.
        /// </summary>
        private void SetPrice(decimal price)
        {
            _ticketLine.Pvp = price;

            if (_ticketLine.TicketLineaID > 0)
            {
                Service.Common.Update("TicketLinea", "Pvp", price, "TicketLineaID", _ticketLine.TicketLineaID);
            }

            OnPropertyChanged("Pvp");
        }

        /// <summary>
        /// Keeps the row's TotalLineaOriginal equal to the live subtotal so a later Save or read of
        /// the row matches the displayed value.
        /// </summary>
        private void NotifySubTotalesChanged()
        {
            _ticketLine.TotalLineaOriginal = SubTotalOriginal;
            OnPropertyChanged("SubTotalOriginal");
        }
    }
}
