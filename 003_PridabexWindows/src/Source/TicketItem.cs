/*
 * Wraps one sales ticket as a bindable view model. It holds the ticket header row, an observable
 * collection of lines and a list of payments, and computes the totals, taxes and pending amount
 * from them. AddLinea turns an item ID into a product, service or bono line, stores the line and
 * raises the total notifications. Setters and mutating methods write straight to the database
 * through Service.Venta and Service.Common. Once the header's Cerrado flag is set, the ticket is
 * read-only: DescuentoGeneral, Save, ResetPagos, Cancel and Close return early, and Total and
 * TotalImpuestos return the stored amounts instead of recomputing them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Change notifications go through ViewModelBase.OnPropertyChanged. Derived amounts are not
    /// cached, so each read recomputes them from _lineas, _pagos and _innerData.
    /// </summary>
    internal class TicketItem : ViewModelBase
    {
        /// <summary>
        /// Creation time. Save copies it into both FechaHora and FechaHoraCreacion. It is
        /// DateTime.Now for a new ticket, or comes from the row or an argument when an existing
        /// ticket is loaded.
        /// </summary>
        readonly DateTime _fechaCreacion;
        /// <summary>
        /// Header row behind most properties. Its Cerrado flag gates every mutating member.
        /// </summary>
        readonly TicketRow _innerData;

        /// <summary>
        /// Built on the first read of LineasServiciosBonos and null until then, so
        /// RefreshServiciosPendientes only refreshes it if a binding has already asked for it.
        /// </summary>
        ICollectionView _lineasServiciosBonosView;
        /// <summary>
        /// May be null. Manager falls back to TicketManager.Current, but Cancel and Close only
        /// detach when this field itself is set.
        /// </summary>
        readonly TicketManager _manager;
        List<TicketPagoRow> _pagos;
        /// <summary>
        /// Null until ServiciosPendientes is first read. RefreshServiciosPendientes skips reloading
        /// while it is null.
        /// </summary>
        ObservableCollection<ClienteServicioPendienteItem> _serviciosPendientes;
        /// <summary>
        /// Cache for the original ticket's code. Because the getter tests IsNullOrEmpty, a failed
        /// lookup stored as empty is retried on the next read.
        /// </summary>
        string _ticketCodeOriginal;

        Cliente _cliente;
        Guid _empleadoId;
        ObservableCollection<TicketItemLine> _lineas;

    #region Constructores
        /// <summary>
        /// Blank ticket with an empty row. The ticket gets its TicketID only when Save stores it.
        /// </summary>
        public TicketItem(TicketManager manager)
        {
            _innerData = new TicketRow();
            _manager = manager;
            _lineas = new ObservableCollection<TicketItemLine>();
            _pagos = new List<TicketPagoRow>();
            _fechaCreacion = DateTime.Now;
        }

        /// <summary>
        /// Resolves the customer through Service.Venta and keeps only the employee's ID.
        /// </summary>
        public TicketItem(TicketManager manager, ClienteRowKey cliente, EmpleadoRowKey empleado)
            : this(manager)
        {
            _cliente = Service.Venta.GetCliente(cliente);
            _empleadoId = empleado.EmpleadoID;
        }

        /// <summary>
        /// Keeps the caller's pagos list itself, so later AddPago or ResetPagos calls change that
        /// same list.
        /// </summary>
        internal TicketItem(ClienteRowKey cliente, EmpleadoRowKey empleado, TicketManager manager, TicketRow currentTicket, List<TicketPagoRow> pagos, DateTime fecha)
        {
            _manager = manager;
            _cliente = Service.Venta.GetCliente(cliente);
            _empleadoId = empleado.EmpleadoID;
            _innerData = currentTicket;
            _lineas = new ObservableCollection<TicketItemLine>();
            _pagos = pagos;
            _fechaCreacion = fecha;
        }

        /// <summary>
        /// Builds the header through the TicketRow constructor, then swaps in the ticket's payments
        /// and wraps each stored line. Lines are added directly, with no Save and no notification.
        /// </summary>
        public TicketItem(Ticket ticket, TicketManager manager)
            : this((TicketRow)ticket, manager)
        {
            _pagos = ticket.Pagos;
            foreach (TicketLinea linea in ticket.Lineas)
            {
                TicketItemLine tli = new TicketItemLine(this, linea);
                _lineas.Add(tli);
            }
        }

        /// <summary>
        /// Loads the customer by the row's ClienteID. Payments start empty, and the row's creation
        /// time becomes _fechaCreacion.
        /// </summary>
        public TicketItem(TicketRow ticket, TicketManager manager)
        {
            _manager = manager;
            ClienteRowKey crk = new ClienteRowKey { ClienteID = ticket.ClienteID };
            _cliente = Service.Venta.GetCliente(crk);
            _empleadoId = ticket.EmpleadoID;
            _innerData = ticket;
            _lineas = new ObservableCollection<TicketItemLine>();
            _pagos = new List<TicketPagoRow>();
            _fechaCreacion = ticket.FechaHoraCreacion;
        }
    #endregion Constructores

    #region Propiedades
        public TicketManager Manager
        {
            get { return _manager ?? TicketManager.Current; }
        }

        public int TicketID
        {
            get { return _innerData.TicketID; }
            set { _innerData.TicketID = value; }
        }

        /// <summary>
        /// Returns an empty string when the ticket is not a compensation. Otherwise it looks up the
        /// original ticket once and caches its code. Any exception during the lookup, including a
        /// null result, yields an empty string.
        /// </summary>
        public string TicketCodeOriginal
        {
            get
            {
                if (_innerData.TicketOriginalID.HasValue)
                {
                    if (!string.IsNullOrEmpty(_ticketCodeOriginal))
                    {
                        return _ticketCodeOriginal;
                    }
                    try
                    {
                        TicketRowKey originalKey = new TicketRowKey { TicketID = _innerData.TicketOriginalID.Value };
                        TicketRow originalTicket = Service.Venta.GetTicket(originalKey);
                        _ticketCodeOriginal = originalTicket.TicketCode;
                    }
                    catch
                    {
                        _ticketCodeOriginal = string.Empty;
                    }
                    return _ticketCodeOriginal;
                }
                return string.Empty;
            }
        }

        public int? TicketOriginalID
        {
            get { return _innerData.TicketOriginalID; }
        }


        public ObservableCollection<TicketItemLine> Lineas
        {
            get { return _lineas; }
        }

        /// <summary>
        /// Adds the remaining uses of the customer's specific and generic pending bonos, skipping
        /// those with no count. Example: remaining uses of 3, 2 and null give 5. Each read makes
        /// two service queries.
        /// </summary>
        public int NumSesiones
        {
            get
            {

                List<ClienteServicioPendiente> bonosPendientes = new List<ClienteServicioPendiente>();
                int num = 0;

                List<ClienteServicioPendiente> bonos = Service.Venta.GetBonosPendientesByCliente(Cliente.ClienteID);
                List<ClienteServicioPendiente> bonosGenericos = Service.Venta.GetBonosGenericosPendientesByCliente(Cliente.ClienteID);

                bonosPendientes.AddRange(bonos);
                bonosPendientes.AddRange(bonosGenericos);

                foreach (ClienteServicioPendiente pendiente in bonosPendientes.Where(bono => bono.NumUsosPendientes.HasValue))
                {
                    if (pendiente.NumUsosPendientes.HasValue)
                    {
                        num += pendiente.NumUsosPendientes.Value;
                    }
                }
                return num;
            }
        }

        /// <summary>
        /// The first read creates the collection and fills it from the service. Later reads return
        /// the same instance, which RefreshServiciosPendientes reloads in place.
        /// </summary>
        public ObservableCollection<ClienteServicioPendienteItem> ServiciosPendientes
        {
            get
            {
                if (_serviciosPendientes == null)
                {
                    _serviciosPendientes = new ObservableCollection<ClienteServicioPendienteItem>();
                    RefreshServiciosPendientes();
                }
                return _serviciosPendientes;
            }
        }

        /// <summary>
        /// Live view over _lineas that keeps only lines linked to a customer bono
        /// (ClienteServicioBonoID set). RefreshServiciosPendientes re-applies the filter.
        /// </summary>
        public ICollectionView LineasServiciosBonos
        {
            get
            {
                if (_lineasServiciosBonosView == null)
                {
                    _lineasServiciosBonosView = new ListCollectionView(_lineas);
                    _lineasServiciosBonosView.Filter = line => ((TicketItemLine)line).ClienteServicioBonoID.HasValue;
                }
                return _lineasServiciosBonosView;
            }
        }

        public List<TicketPagoRow> Pagos
        {
            get { return _pagos; }
        }

        public Cliente Cliente
        {
            get { return _cliente; }
            set
            {
                _cliente = value;
                OnPropertyChanged("Cliente");
            }
        }

        /// <summary>
        /// Joins address and postal code with " / " when both are present, otherwise returns
        /// whichever one is set, or empty. The three conditions exclude each other. Example: "Calle
        /// Mayor 1" and "28001" give "Calle Mayor 1 / 28001".
        /// </summary>
        public string DomicilioCp
        {
            get
            {
                string domicilioCp = string.Empty;
                if (! string.IsNullOrEmpty(_cliente.Domicilio)
                    && string.IsNullOrEmpty(_cliente.Cp))
                {
                    domicilioCp = _cliente.Domicilio;
                }
                if (string.IsNullOrEmpty(_cliente.Domicilio)
                    && ! string.IsNullOrEmpty(_cliente.Cp))
                {
                    domicilioCp = _cliente.Cp;
                }
                if (! string.IsNullOrEmpty(_cliente.Domicilio) 
                    && ! string.IsNullOrEmpty(_cliente.Cp))
                {
                    domicilioCp = string.Format("{0} / {1}", _cliente.Domicilio, _cliente.Cp);
                }
                return domicilioCp;
            }
        }

        /// <summary>
        /// Same rule as DomicilioCp, applied to the landline and mobile numbers.
        /// </summary>
        public string TelFijoTelMovil
        {
            get
            {
                string telFijoTelMovil = string.Empty;
                if (!string.IsNullOrEmpty(_cliente.TelefonoFijo)
                    && string.IsNullOrEmpty(_cliente.TelefonoMovil))
                {
                    telFijoTelMovil = _cliente.TelefonoFijo;
                }
                if (string.IsNullOrEmpty(_cliente.TelefonoFijo)
                    && !string.IsNullOrEmpty(_cliente.TelefonoMovil))
                {
                    telFijoTelMovil = _cliente.TelefonoMovil;
                }
                if (!string.IsNullOrEmpty(_cliente.TelefonoFijo)
                    && !string.IsNullOrEmpty(_cliente.TelefonoMovil))
                {
                    telFijoTelMovil = string.Format("{0} / {1}", _cliente.TelefonoFijo, _cliente.TelefonoMovil);
                }
                return telFijoTelMovil;
            }
        }

        public Guid EmpleadoID
        {
            get { return _empleadoId; }
            set { _empleadoId = value; }
        }

        public Guid? EmpleadoCierreID
        {
            get { return _innerData.EmpleadoCierreID; }
        }

        //¿El ticket es una compensación?
        public bool Compensacion
        {
            get { return _innerData.TicketOriginalID.HasValue; }
        }

        public bool IsClosed
        {
            get { return _innerData.Cerrado; }
        }

        /// <summary>
        /// Nombre y Apellido/os del cliente
        /// </summary>
        public string NombreCompleto
        {
            get { return string.Format("{0} {1}", _cliente.Nombre, _cliente.Apellidos); }
        }

        /// <summary>
        /// Fecha y Hora del ticket
        /// </summary>
        public DateTime Fecha
        {
            get { return _innerData.FechaHora; }
        }

        public string TicketCode
        {
            get { return _innerData.TicketCode; }
        }

        /// <summary>
        /// A closed ticket returns the stored total. An open ticket recomputes it through
        /// TotalToPayment.
        /// </summary>
        public decimal Total
        {
            get
            {
                if (_innerData.Cerrado)
                {
                    return _innerData.Total;
                }
                return TotalToPayment;
            }
        }

        /// <summary>
        /// Sums each line's SubTotalOriginal, then subtracts DescuentoGeneral as a percentage and
        /// rounds to 2 decimals with banker's rounding. Example: 120.00 at 15 gives 102.00; 0.50 at
        /// 1 gives 0.495, which rounds to 0.50. It ignores Cerrado.
        /// </summary>
        public decimal TotalToPayment
        {
            get
            {
                decimal subTotal = _lineas.Sum(line => line.SubTotalOriginal);

                if (_innerData.DescuentoGeneral != 0)
                {
                    subTotal = Decimal.Round(subTotal - (subTotal * (decimal) _innerData.DescuentoGeneral)/100, 2, MidpointRounding.ToEven);
                }
                return subTotal;
            }
        }

        /// <summary>
        /// Line sum before the general discount. DescuentoGeneralString shows SubTotal minus Total
        /// as the discount amount.
        /// </summary>
        public decimal SubTotal
        {
            get { return _lineas.Sum(line => line.SubTotalOriginal); }
        }

        /// <summary>
        /// Total and TotalImpuestos both switch to stored values when the ticket is closed, so this
        /// difference does too.
        /// </summary>
        public decimal BaseImponible
        {
            get { return Total - TotalImpuestos; }
        }

        /// <summary>
        /// An open ticket sums the line taxes and applies the general discount with the same
        /// rounding as TotalToPayment. Taxes and total are rounded separately.
        /// </summary>
        public decimal TotalImpuestos
        {
            get
            {
                if (IsClosed)
                {
                    return _innerData.ImporteImpuesto;
                }
                decimal impuestos = _lineas.Select(line => line.TotalImpuesto).Sum();
                if (_innerData.DescuentoGeneral != 0)
                {
                    impuestos = Decimal.Round(impuestos - (impuestos * (decimal) _innerData.DescuentoGeneral)/100, 2, MidpointRounding.ToEven);
                }
                return impuestos;
            }
        }

        /// <summary>
        /// Recomputed total minus the sum of payments held in memory. The result is negative when
        /// overpaid, e.g. 102.00 − 110.00 = −8.00.
        /// </summary>
        public decimal TotalPendientePago
        {
            get
            {
                decimal totalPago = _pagos.Sum(item => item.Importe);
                return TotalToPayment - totalPago;
            }
        }

        public decimal Invitacion
        {
            get { return _innerData.Invitacion;}
        }

        public decimal PagoPorPuntos
        {
            get { return _innerData.PagoPorPuntos; }
        }

        /// <summary>
        /// The value is a percentage, for example 15 for 15%. Changes to a closed ticket are
        /// ignored. Otherwise the Ticket column is written immediately by TicketID before the total
        /// notifications are raised.
        /// </summary>
        public double DescuentoGeneral
        {
            get { return _innerData.DescuentoGeneral; }
            set
            {
                if (_innerData.Cerrado)
                {
                    return;
                }
                _innerData.DescuentoGeneral = value;
                Service.Common.Update("Ticket", "DescuentoGeneral", value, "TicketID", _innerData.TicketID);
                OnPropertyChanged("DescuentoGeneral");
                OnPropertyChanged("DescuentoGeneralString");
                NotifyTotalesChanged();
            }
        }

        /// <summary>
        /// Divides by 100 because the "P" format multiplies by 100. Example: 15 with SubTotal 120
        /// and Total 102 gives 15% plus the currency amount 18, formatted by the current culture.
        /// </summary>
        public string DescuentoGeneralString
        {
            get {
                if (DescuentoGeneral == 0)
                {
                    return (DescuentoGeneral/100).ToString("P");
                }
                double porcDto = DescuentoGeneral / 100;
                decimal dto = SubTotal - Total;
                return string.Format("{0:P} ({1:C})", porcDto, dto);
            }
        }

        /// <summary>
        /// Builds a new key from the current TicketID on each read, so it reflects the ID assigned
        /// by Save.
        /// </summary>
        private TicketRowKey TicketKey
        {
            get
            {
                return new TicketRowKey { TicketID = _innerData.TicketID };
            }
        }
    #endregion Propiedades

    #region MetodosPublicos
        /// <summary>
        /// Añade una línea de producto, servicio o bono para el ticket actual
        /// </summary>
        /// <param name="itemID">ID de un Producto, un Servicio o un Bono</param>
        /// <param name="empleado">ID del empleado asociado a la línea (empleado que realiza el servicio)</param>
        public void AddLinea(long itemID, EmpleadoRowKey empleado)
        {
            AddLinea(itemID, 1, null, empleado);
        }

        /// <summary>
        /// Asks the catalog which kind of item itemID is and returns silently if it is none of
        /// them. Services take priority, then products, then bonos. tl, when given, copies an
        /// existing line's price, discount and employee onto the new line.
        /// </summary>
        public void AddLinea(long itemID, int cant, TicketLinea tl, EmpleadoRowKey empleado)
        {
            ProductoRow producto;
            ServicioRow servicio;
            BonoRow bono;

            Service.Catalogo.GetProductoOrServicioOrBono(itemID, out producto, out servicio, out bono);

            if (producto == null && servicio == null && bono == null)
                return;

            TicketItemLine newLine = null;
            if (servicio != null)
            {
                ClienteServicioBonoRow cliSerBon = Service.Venta.GetClienteServicioBonoByServicioAndCliente(servicio.ServicioID, this.Cliente.ClienteID);
                if (cliSerBon != null)
                {
                    // Caps the quantity at the customer's remaining bono uses. Example: NumUsos 10
                    // and NumUsosRealizados 8 with cant 5 give 2.
                    int usosMax = cliSerBon.NumUsos - cliSerBon.NumUsosRealizados;

                    if (cant > usosMax)
                    {
                        cant = usosMax;
                    }

                    newLine = new TicketItemLine(this, servicio, cant, empleado, cliSerBon.ClienteServicioBonoID);
                }
                else
                {
                    // Generic services outside compensations open the price dialog. The line is
                    // abandoned only when the dialog returns an explicit false; a null result
                    // still adds the line.
                    if (!Compensacion && servicio.ActivarGenerico)
                    {
                        PrecioVenta precioVenta = new PrecioVenta(null, servicio);
                        precioVenta.CustomShowDialog();
                        if (precioVenta.DialogResult.HasValue)
                        {
                            if (!precioVenta.DialogResult.Value)
                            {
                                return;
                            }
                        }
                    }
                    newLine = new TicketItemLine(this, servicio, cant, empleado, null);
                }

                if (tl != null)
                {
                    newLine.Pvp = tl.Pvp;
                    newLine.Descuento = tl.Descuento;
                    newLine.EmpleadoID = tl.EmpleadoID;
                    // The secondary employee and the main employee's commission share are copied
                    // only for an active composite service.
                    if (tl.EmpleadoSecundarioID.HasValue && servicio != null && servicio.ServicioCompuestoActivo)
                    {
                            newLine.EmpleadoSecundarioID = tl.EmpleadoSecundarioID.Value;
                            newLine.PorcComisionEmpPrincipal = servicio.TagServicioCompuestoComision1;
                    }

                }

                // The line joins the bound collection, then persists itself through its own Save.
                _lineas.Add(newLine);
                newLine.Save();


                // A bono-linked line uses up pending sessions, so the pending list and the session
                // count are reloaded.
                if (newLine.ClienteServicioBonoID != null)
                {
                   RefreshServiciosPendientes();
                   OnPropertyChanged("NumSesiones");
                }
            }
            else if (producto != null)
            {
                // Same price-dialog rule as for generic services.
                if (!Compensacion && producto.ActivarGenerico)
                {
                    PrecioVenta precioVenta = new PrecioVenta(producto, null);
                    precioVenta.CustomShowDialog();
                    if (precioVenta.DialogResult.HasValue)
                    {
                        if (!precioVenta.DialogResult.Value)
                        {
                            return;
                        }
                    }
                }
                
                newLine = new TicketItemLine(this, producto, cant, empleado);
                if (tl != null)
                {
                    newLine.Pvp = tl.Pvp;
                    newLine.Descuento = tl.Descuento;
                    newLine.EmpleadoID = tl.EmpleadoID;
                }

                _lineas.Add(newLine);
                newLine.Save();

            }
            else if (bono != null)
            {
                // Bonos open no price dialog.
                newLine = new TicketItemLine(this, bono, cant, empleado);
                if (tl != null)
                {
                    newLine.Pvp = tl.Pvp;
                    newLine.Descuento = tl.Descuento;
                    newLine.EmpleadoID = tl.EmpleadoID;
                }
                _lineas.Add(newLine);
                newLine.Save();
            }
            // Reached only when a line was added. The early returns for an unknown item or a
            // cancelled dialog skip these notifications.
            NotifyTotalesChanged();
        }
        
        //Eliminar linea de Ticket
        public void DeleteLinea (int ticketLineaID)
        {
            // An unknown ID does nothing. Otherwise the line leaves the collection, is deleted in
            // the database, and the pending services, session count and totals are refreshed.
            TicketItemLine linea = Lineas.Where(tl => tl.TicketLineaID == ticketLineaID).FirstOrDefault();
            if (linea != null)
            {
                Lineas.Remove(linea);
                Service.Venta.DeleteTicketLinea(new TicketLineaRowKey { TicketLineaID = linea.TicketLineaID });
                RefreshServiciosPendientes();
                OnPropertyChanged("NumSesiones");
                NotifyTotalesChanged();
            }

        }

        /// <summary>
        /// Adds the payment in memory only, with no service call and no notification.
        /// </summary>
        public void AddPago(TicketPagoRow pago)
        {
            _pagos.Add(pago);
        }

        /// <summary>
        /// Does nothing on a closed ticket. Otherwise it fills the header from the current box,
        /// customer, employee and creation time, clears both status flags, adds the row, and adopts
        /// the TicketID returned by the service.
        /// </summary>
        public void Save()
        {
            if (_innerData.Cerrado)
            {
                return;
            }
            _innerData.CajaID = CajaManager.Current.CajaID;
            _innerData.Cancelado = false;
            _innerData.Cerrado = false;
            _innerData.ClienteID = _cliente.ClienteID;
            _innerData.EmpleadoID = _empleadoId;
            _innerData.FechaHora = _fechaCreacion;
            _innerData.FechaHoraCreacion = _fechaCreacion;
            TicketRowKey keyOut;
            Service.Venta.AddTicket(_innerData, out keyOut);
            _innerData.TicketID = keyOut.TicketID;
        }

        /// <summary>
        /// Applies only to an open, non-compensation ticket with payments. Payments with
        /// TicketPagoID &gt; 0 are deleted from the database; the rest are dropped from the list.
        /// </summary>
        public void ResetPagos()
        {
            if (_innerData.Cerrado)
            {
                return;
            }
            if (! TicketOriginalID.HasValue && Pagos.Count > 0)
            {
                foreach (TicketPagoRow ticket in Pagos)
                {
                    if (ticket.TicketPagoID > 0)
                    {
                        TicketPagoRowKey key = new TicketPagoRowKey { TicketPagoID = ticket.TicketPagoID };
                        Service.Venta.DeleteTicketPago(key);
                    }
                }
                Pagos.Clear();
            }
        }

        /// <summary>
        /// Cancela el ticket para que el cliente pueda volver a ser atendido por el mismo empleado
        /// </summary>
        public void Cancel(EmpleadoRowKey empleadoKey)
        {
            // Closes the ticket with the cancel flag true, then detaches it from its manager if it
            // has one.
            if (_innerData.Cerrado)
            {
                return;
            }
            Service.Venta.CloseTicket(TicketKey, empleadoKey, true);

            if (_manager != null)
            {
                _manager.DetachTicket(this);
            }
        }

        public void Close(List<TicketPagoRow> pagos)
        {
            if (_innerData.Cerrado)
            {
                return;
            }

            // The default closing employee is the ticket's own employee. With a manager,
            // TicketManager.Current's current employee wins when set; without one, the logged-in
            // employee is used.
            EmpleadoRowKey empleadoKey = new EmpleadoRowKey { EmpleadoID = _innerData.EmpleadoID };
            if (_manager != null)
            {
                if (TicketManager.Current.EmpleadoManager.CurrentKey != null)
                {
                    empleadoKey = TicketManager.Current.EmpleadoManager.CurrentKey;
                }
            }
            else if (Security.IsEmpleadoLogged)
            {
                empleadoKey = new EmpleadoRowKey { EmpleadoID = Security.Current.EmpleadoID };
            }

            // Stores the given payments before closing, with the cancel flag false.
            Service.Venta.ChangeTicketPayment(TicketKey, pagos);
            Service.Venta.CloseTicket(TicketKey, empleadoKey, false);

            if (_manager != null)
            {
                _manager.DetachTicket(this);
            }

            // Clears the cached list of today's appointments once the ticket is closed.
            NotificationHoyCache.InvalidateCitasHoy();
        }

        /// <summary>
        /// Reloads the pending services only if the collection already exists. It always raises
        /// NumSesiones and re-filters the bono view when that view is built.
        /// </summary>
        public void RefreshServiciosPendientes()
        {
            if (_serviciosPendientes != null)
            {
                _serviciosPendientes.Clear();
                foreach (ClienteServicioPendiente pendiente in Service.Venta.GetServiciosPendientesByCliente(this.Cliente.ClienteID))
                {
                    _serviciosPendientes.Add(new ClienteServicioPendienteItem(pendiente));
                }
            }

            OnPropertyChanged("NumSesiones");
            if (_lineasServiciosBonosView != null)
            {
                _lineasServiciosBonosView.Refresh();
            }
        }

        /// <summary>
        /// Notifies the bound amount properties. SubTotal, TotalToPayment and TotalPendientePago
        /// are not raised here.
        /// </summary>
        public void NotifyTotalesChanged()
        {
            OnPropertyChanged("Invitacion");
            OnPropertyChanged("PagoPorPuntos");
            OnPropertyChanged("DescuentoGeneral");
            OnPropertyChanged("DescuentoGeneralString");
            OnPropertyChanged("BaseImponible");
            OnPropertyChanged("TotalImpuestos");
            OnPropertyChanged("Total");
        }
    #endregion MetodosPublicos
    }
}
