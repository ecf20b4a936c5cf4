/*
 * View model for an invoice built from one client's tickets, wrapping a Factura that the service
 * either loads or that a constructor creates for binding. There are three starting points: an
 * existing invoice, an empty invoice for a client, or a new invoice seeded from one ticket. While
 * FacturaID is 0, the client's unbilled tickets, searched one month further back per request, can
 * be checked or unchecked through TicketCheckedCommand. AddTicket and RemoveTicket copy ticket
 * lines into Lineas and TicketsKey, then recompute the allowed date window and the totals.
 * IDataErrorInfo flags a FechaHora outside that window, and Guardar lets the service assign the
 * FacturaID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

using ixsaNex.Pridabex.Data.Entities;

using Pridabex.Windows.Localization;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows.Source
{
    internal class FacturaItem : ViewModelBase , IDataErrorInfo
    {
        private Factura _innerData;
        /// <summary>
        /// Start of the ticket search window; GetMoreTicketsFactura moves it back one month per
        /// call.
        /// </summary>
        private DateTime _ultimaFechaBusqueda;
        private ObservableCollection<FacturaTicketItem> _tickets;
        private ObservableCollection<FacturaLinea> _lineas;
        private DelegateCommand _getMoreTickets;
        private DelegateCommand _ticketChecked;
        /// <summary>
        /// The earliest allowed invoice date is stored here, and _maxFechaTicket holds the latest
        /// selected ticket time. MinFechaFactura combines the two.
        /// </summary>
        private DateTime _minFechaFactura;
        private DateTime _maxFechaTicket;
        private bool _guardarAdmitido;

        /// <summary>
        /// Datos de la factura
        /// </summary>
        public Factura Factura
        {
            get { return _innerData; }
        }

        /// <summary>
        /// Atributo FacturaID de la factura
        /// </summary>
        public int FacturaID
        {
            get { return _innerData.FacturaID; }
            set 
            { 
                _innerData.FacturaID = value;
                // Only FacturaID and FechaHora raise PropertyChanged in their setters; the other
                // pass-through setters change the Factura silently, and NotifyTotalesChanged
                // announces the totals.
                OnPropertyChanged("FacturaID");
            }
        }

        /// <summary>
        /// Atributo CodigoFactura de la factura
        /// </summary>
        public String FacturaCode
        {
            get { return _innerData.FacturaCode; }
            set { _innerData.FacturaCode = value; }
        }

        /// <summary>
        /// Atributo ClienteID de la factura
        /// </summary>
        public Guid ClienteID
        {
            get { return _innerData.ClienteID; }
            set { _innerData.ClienteID = value; }
        }

        /// <summary>
        /// Atributo ClienteNombreApellidos de la factura
        /// </summary>
        public String ClienteNombreApellidos
        {
            get { return _innerData.ClienteNombreApellidos; }
            set { _innerData.ClienteNombreApellidos = value; }
        }

        /// <summary>
        /// Atributo ClienteNif de la factura
        /// </summary>
        public String ClienteNif
        {
            get { return _innerData.ClienteNif; }
            set { _innerData.ClienteNif = value; }
        }

        /// <summary>
        /// Atributo ClienteDomicilio de la factura
        /// </summary>
        public String ClienteDomicilio
        {
            get { return _innerData.ClienteDomicilio; }
            set { _innerData.ClienteDomicilio = value; }
        }

        /// <summary>
        /// Atributo ClienteCP de la factura
        /// </summary>
        public String ClienteCP
        {
            get { return _innerData.ClienteCP; }
            set { _innerData.ClienteCP = value; }
        }

        /// <summary>
        /// Atributo ClienteProvincia de la factura
        /// </summary>
        public String ClienteProvincia
        {
            get { return _innerData.ClienteProvincia; }
            set { _innerData.ClienteProvincia = value; }
        }

        /// <summary>
        /// Atributo ClientePoblacion de la factura
        /// </summary>
        public String ClientePoblacion
        {
            get { return _innerData.ClientePoblacion; }
            set { _innerData.ClientePoblacion = value; }
        }

        /// <summary>
        /// Atributo EmpleadoID de la factura
        /// </summary>
        public Guid EmpleadoID
        {
            get { return _innerData.EmpleadoID; }
            set { _innerData.EmpleadoID = value; }
        }

        /// <summary>
        /// Clave utilizada en la relación 'FK_Factura_Empleado'.
        /// </summary>
        public EmpleadoRowKey EmpleadoRowKey
        {
            get
            {
                return _innerData.EmpleadoRowKey;
            }
        }

        /// <summary>
        /// Clave utilizada en la relación 'FK_Factura_Cliente'.
        /// </summary>
        public ClienteRowKey ClienteRowKey
        {
            get
            {
                return _innerData.ClienteRowKey;
            }
        }
        
        /// <summary>
        /// Atributo FechaHora de la factura
        /// </summary>
        public DateTime FechaHora
        {
            get { return _innerData.FechaHora; }
            set 
            { 
                _innerData.FechaHora = value;
                OnPropertyChanged("FechaHora");
            }
        }

        /// <summary>
        /// Atributo ImporteImpuesto de la factura
        /// </summary>
        public Decimal ImporteImpuesto
        {
            get { return _innerData.ImporteImpuesto; }
            set { _innerData.ImporteImpuesto = value; }
        }

        /// <summary>
        /// Atributo Total de la factura
        /// </summary>
        public Decimal Total
        {
            get { return _innerData.Total; }
            set { _innerData.Total = value; }
        }

        public ObservableCollection<FacturaLinea> Lineas
        {
            get 
            {
                // Copied from the Factura's list on first read only; after that, Add and Remove
                // change this ObservableCollection and not _innerData.Lineas.
                if (_lineas == null)
                {
                    _lineas = new ObservableCollection<FacturaLinea>();
                    foreach (var item in _innerData.Lineas)
                    {
                        _lineas.Add(item);
                    }
                }
                return _lineas;
            }
        }

        public List<TicketRowKey> TicketsKey
        {
            // Returns the Factura's own list, so Add and Remove edit the keys that Guardar later
            // sends.
            get { return _innerData.TicketsKey; }
        }

        public ObservableCollection<FacturaTicketItem> Tickets
        {
            get { return _tickets; }
        }

        public String UltimaFechaBusqueda
        {
            get
            {
                // The search text is shown only for an unsaved invoice, with the start formatted
                // as dd/MM/yyyy; a saved invoice shows an empty string.
                if (_innerData.FacturaID == 0)
                {
                    return string.Format("Tickets desde el {0}", _ultimaFechaBusqueda.ToString("dd/MM/yyyy"));
                }
                else
                {
                    return string.Empty;
                }           
            }
        }

        public DateTime MinFechaFactura
        {
            get 
            {
                // Returns the later of the stored minimum and the date part of the newest ticket.
                // For example, a minimum on day 10 and a ticket on day 12 at 17:30 of the same
                // month give day 12 at 00:00.
                if (_minFechaFactura >= _maxFechaTicket.Date) return _minFechaFactura;
                else return _maxFechaTicket.Date;
            }
            set 
            { 
                _minFechaFactura = value;
                OnPropertyChanged("MinFechaFactura");
            }
        }

        public DateTime MaxFechaFactura
        {
            get 
            {
                // Ends the window one millisecond before the next 1 January after
                // MinFechaFactura's year. If that moment is still in the future, the end of today
                // (23:59:59.999) is used instead, so a future invoice date is never allowed.
                DateTime newValue = new DateTime(MinFechaFactura.Year + 1, 1, 1).AddMilliseconds(-1);
                if (newValue > DateTime.Now)
                {
                    return DateTime.Now.Date.AddDays(1).AddMilliseconds(-1);
                }
                else
                {
                    return newValue;
                }
            }
        }

        public bool GuardarAdmitido
        {
            get
            {
                return _guardarAdmitido;
            }

            set
            {
                _guardarAdmitido = value;
            }
        }

        public Visibility FechaEditVisibility
        {
            get
            {
                // The editable date is visible only while the invoice is unsaved;
                // FechaViewVisibility below returns the exact opposite.
                if (FacturaID == 0)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
                
            }
        }

        public Visibility FechaViewVisibility
        {
            get
            {
                if (FacturaID == 0)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }

            }
        }

        public String Cliente_Direccion
        {
            get
            {
                // Trim removes only outer whitespace, so empty parts still leave their separating
                // commas, e.g. ", , X, Y".
                return string.Format(
                        "{0}, {1}, {2}, {3}",
                        _innerData.ClienteDomicilio,
                        _innerData.ClienteCP,
                        _innerData.ClientePoblacion,
                        _innerData.ClienteProvincia).Trim();
            }
        }

        public Decimal BaseImponible
        {
            get
            {
                // Derived rather than stored, e.g. a Total of 121.00 with 21.00 of tax gives
                // 100.00.
                return _innerData.Total - _innerData.ImporteImpuesto;
            }
        }

        public bool FechaHoraIsValid
        {
            get
            {
                bool isValid = true;
                // Reading this can change state: when FechaHora falls in another year, the minimum
                // for that year is reloaded from the service and announced before the comparison.
                // Validation through IDataErrorInfo therefore calls the service as well.
                if (FechaHora.Year != MinFechaFactura.Year)
                {
                    MinFechaFactura = Service.Venta.GetLastDateFromFactura(FechaHora.Year);
                }
                if (FechaHora < MinFechaFactura || FechaHora > MaxFechaFactura)
                {
                    isValid = false;
                }
                return isValid;
            }
        }
        

        public FacturaItem(FacturaRowKey facturaKey)
        {
            // An existing invoice starts its window at its own date; _maxFechaTicket keeps its
            // default, so MinFechaFactura returns that date.
            _innerData = Service.Venta.GetFactura(facturaKey);

            _minFechaFactura = _innerData.FechaHora;

            _tickets = new ObservableCollection<FacturaTicketItem>();
            // Tickets already linked to this invoice are listed as checked; null entries returned
            // by the service are skipped.
            foreach (TicketRow ticket in Service.Venta.GetTicketsFromFactura(facturaKey))
            {
                if (ticket != null) 
                    _tickets.Add(new FacturaTicketItem(ticket, true));
            }
        }

        public FacturaItem(ClienteRowKey clienteKey)
        {
            Cliente cliente = Service.Venta.GetCliente(clienteKey);

            // The service's date for the current year seeds both the minimum and _maxFechaTicket,
            // and the new invoice's date starts there.
            _minFechaFactura = _maxFechaTicket = Service.Venta.GetLastDateFromFactura(DateTime.Now.Year);

            _innerData = new Factura();
            _innerData.FechaHora = _minFechaFactura;
            _innerData.ClienteCP = cliente.Cp;
            _innerData.ClienteDomicilio = cliente.Domicilio;
            _innerData.ClienteID = cliente.ClienteID;
            _innerData.ClienteNif = cliente.Nif;
            // First name and surnames are joined with a space and trimmed, so a missing part
            // leaves no stray outer space.
            _innerData.ClienteNombreApellidos = string.Format("{0} {1}", cliente.Nombre, cliente.Apellidos).Trim();
            _innerData.ClientePoblacion = cliente.Poblacion;
            _innerData.ClienteProvincia = cliente.Provincia;
            _innerData.EmpleadoID = Security.Current.EmpleadoID;
            _innerData.Lineas = new List<FacturaLinea>();
            _innerData.TicketsKey = new List<TicketRowKey>();
            // The initial ticket list covers from one month before today up to now, with every
            // ticket unchecked.
            _ultimaFechaBusqueda = DateTime.Now.Date.AddMonths(-1);

            _tickets = new ObservableCollection<FacturaTicketItem>();
            foreach (TicketRow ticket in Service.VentaHistory.GetTicketsNoFacturados(null, null, ClienteRowKey, _ultimaFechaBusqueda, DateTime.Now))
            {
                _tickets.Add(new FacturaTicketItem(ticket, false));
            }
            
        }

        public FacturaItem(TicketRowKey ticketKey)
        {
            Ticket ticket = Service.Venta.GetTicket(ticketKey);
            // The minimum comes from the ticket's year rather than the current year. The ticket's
            // own time becomes _maxFechaTicket, so the invoice date cannot fall before that
            // ticket's day.
            _minFechaFactura = Service.Venta.GetLastDateFromFactura(ticket.FechaHora.Year);
            _maxFechaTicket = ticket.FechaHora;

            Cliente cliente = Service.Venta.GetCliente(new ClienteRowKey { ClienteID = ticket.ClienteID });
            ticket.Cliente = cliente;

            _innerData = new Factura();
            // Set through the property rather than the field, so the date is already the later of
            // the year minimum and the ticket's day.
            _innerData.FechaHora = MinFechaFactura;
            _innerData.ClienteCP = cliente.Cp;
            _innerData.ClienteDomicilio = cliente.Domicilio;
            _innerData.ClienteID = cliente.ClienteID;
            _innerData.ClienteNif = cliente.Nif;
            _innerData.ClienteNombreApellidos = string.Format("{0} {1}", cliente.Nombre, cliente.Apellidos).Trim();
            _innerData.ClientePoblacion = cliente.Poblacion;
            _innerData.ClienteProvincia = cliente.Provincia;
            _innerData.EmpleadoID = Security.Current.EmpleadoID;
            _innerData.Lineas = new List<FacturaLinea>();
            _innerData.TicketsKey = new List<TicketRowKey>();

            _ultimaFechaBusqueda = DateTime.Now.Date.AddMonths(-1);
            // Moves the search start back in whole months until it reaches the ticket. For
            // example, a ticket 70 days old moves the start from one month back to three months
            // back.
            while (ticket.FechaHora < _ultimaFechaBusqueda)
            {
                _ultimaFechaBusqueda = _ultimaFechaBusqueda.AddMonths(-1);
            }

            _tickets = new ObservableCollection<FacturaTicketItem>();
            foreach (TicketRow t in Service.VentaHistory.GetTicketsNoFacturados(null, null, ClienteRowKey, _ultimaFechaBusqueda, DateTime.Now))
            {
                // Only the originating ticket is pre-checked in the list.
                _tickets.Add(new FacturaTicketItem(t, t.TicketID == ticket.TicketID));
            }
            // The originating ticket is added without CumpleRestriccionesDeTicket or
            // RecalcularFechas; the window was already set from it above.
            Add(ticket);
            RecalcularTotales();
        }

        public Boolean AddTicket(TicketRowKey ticketKey)
        {
            Boolean result = false;

            // Only an unsaved invoice accepts changes; otherwise false is returned and nothing is
            // fetched.
            if (FacturaID == 0)
            {
                Ticket ticket = Service.Venta.GetTicket(ticketKey);
                if (CumpleRestriccionesDeTicket(ticket))
                {
                    // Removing first means that re-adding a ticket replaces its lines and key
                    // rather than duplicating them.
                    Remove(ticket);
                    Add(ticket);
                    // RecalcularFechas reads the IsSelected flags in Tickets, not TicketsKey, so
                    // the flag must already be set before this runs. TicketCheckedCommandExecute
                    // sets it.
                    RecalcularFechas();
                    RecalcularTotales();
                    result = true;
                }
            }
            return result;
        }

        public Boolean RemoveTicket(TicketRowKey ticketKey)
        {
            Boolean result = false;

            if (FacturaID == 0)
            {
                Ticket ticket = Service.Venta.GetTicket(ticketKey);
                // The same checks as adding apply, so a ticket that fails them cannot be removed
                // either, and the command re-checks its box.
                if (CumpleRestriccionesDeTicket(ticket))
                {
                    Remove(ticket);
                    RecalcularFechas();
                    RecalcularTotales();
                    result = true;
                }
            }
            return result;
        }

        public void Guardar()
        {
            // Only the ticket keys, the employee key and the date reach the service. The returned
            // ID is set through the property so bindings are notified; the commands refresh only
            // after ResetCommandBinding.
            FacturaRowKey newFacturaKey = Service.Venta.AddFactura(TicketsKey, EmpleadoRowKey, FechaHora);
            FacturaID = newFacturaKey.FacturaID;
        }

        public void GetMoreTicketsFactura()
        {
            // Queries the month before the previous start, from the new start up to the old one.
            // For example, a start one month back becomes two months back, and the new results are
            // appended to Tickets unchecked.
            DateTime tempUltBuscada = _ultimaFechaBusqueda;
            _ultimaFechaBusqueda = _ultimaFechaBusqueda.AddMonths(-1);

            foreach (TicketRow ticket in Service.VentaHistory.GetTicketsNoFacturados(null, null, ClienteRowKey, _ultimaFechaBusqueda, tempUltBuscada))
            {
                _tickets.Add(new FacturaTicketItem(ticket, false));
            }

            // Added tickets already reach the UI through the ObservableCollection; these notices
            // mainly refresh the UltimaFechaBusqueda text.
            OnPropertyChanged("Tickets");
            OnPropertyChanged("UltimaFechaBusqueda");
        }

        private Boolean CumpleRestriccionesDeTicket(Ticket ticket)
        {
            bool result = true;
            
            // A missing ticket returns at once. The two later checks both run, so a ticket that
            // belongs to another client and is already invoiced shows two warnings.
            if (ticket == null)
            {
                MessageBoxPridaBex.Show(TextResources.NoEncontradoTicket, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                result = false;
                return result;
            }

            if (ticket.ClienteID != _innerData.ClienteID)
            {
                MessageBoxPridaBex.Show(TextResources.TicketPerteneceCliente, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                result = false;
            }

            // A ticket carrying a positive FacturaID is rejected with the TicketYaIncluido
            // warning.
            if (ticket.FacturaID > 0)
            {
                MessageBoxPridaBex.Show(TextResources.TicketYaIncluido, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                result = false;
            }

            return result;
        }

        private void Remove(Ticket ticket)
        {
            // Drops the key and every line whose TicketLineaID belongs to this ticket. If a line
            // is not present, FirstOrDefault yields null and removing null leaves the collection
            // unchanged.
            TicketsKey.RemoveAll(t => t.TicketID == ticket.TicketID);

            foreach (TicketLinea item in ticket.Lineas)
            {
                FacturaLinea fl = Lineas.Where(flp => flp.TicketLineaID == item.TicketLineaID).FirstOrDefault();
                Lineas.Remove(fl);
            }
        }

        private void Add(Ticket ticket)
        {
            TicketsKey.Add(new TicketRowKey { TicketID = ticket.TicketID });

            foreach (TicketLinea item in ticket.Lineas)
            {
                // Each ticket line becomes an invoice line with FacturaID 0. Its base is the total
                // minus tax, and its unit price is that base divided by Cantidad, rounded to 4
                // decimals with ToEven. For example, (12.10 - 2.10) / 3 gives 3.3333; a Cantidad
                // of 0 throws DivideByZeroException.
                FacturaLinea facturaLinea = new FacturaLinea()
                {
                    TicketLineaID = item.TicketLineaID,
                    FacturaID = 0,
                    Cantidad = item.Cantidad,
                    Bonificacion = item.Bonificacion,
                    TotalLinea = item.TotalLinea,
                    TotalImpuesto = item.TotalImpuesto,
                    TotalBase = item.TotalLinea - item.TotalImpuesto,
                    PorcImpuesto = item.PorcImpuesto,
                    PU = decimal.Round((item.TotalLinea - item.TotalImpuesto) / item.Cantidad, 4, MidpointRounding.ToEven),
                    ProductoID = item.ProductoID,
                    ServicioID = item.ServicioID,
                    BonoID = item.BonoID,
                    TicketCode = ticket.TicketCode
                };
                // The name comes from whichever of Producto, Servicio or Bono is set, checked in
                // that order; with none set, ItemName is left unset.
                if (item.Producto != null)
                {
                    facturaLinea.ItemName = item.Producto.Nombre;
                }
                else if (item.Servicio != null)
                {
                    facturaLinea.ItemName = item.Servicio.Nombre;
                }
                else if (item.Bono != null)
                {
                    facturaLinea.ItemName = item.Bono.Nombre;
                }
                Lineas.Add(facturaLinea);
            }
        }

        private void RecalcularTotales()
        {
            // Sums over Lineas, e.g. lines of 12.10 and 30.25 give a Total of 42.35. These setters
            // don't notify, so NotifyTotalesChanged announces the results.
            Total = Lineas.Sum(l => l.TotalLinea);

            ImporteImpuesto = Lineas.Sum(l => l.TotalImpuesto);

            NotifyTotalesChanged();
        }

        private void RecalcularFechas()
        {
            // The latest checked ticket's time becomes _maxFechaTicket; with none checked it falls
            // back to the stored minimum, leaving only that minimum as the lower bound.
            if (Tickets.Where(t => t.IsSelected == true).Count() > 0)
            {
                _maxFechaTicket = Tickets.Where(t => t.IsSelected == true).Max(t => t.FechaHora);
            }
            else
            {
                _maxFechaTicket = _minFechaFactura;
            }
            // When the latest ticket falls in another year, the minimum is reloaded for that year
            // from the service.
            if (_maxFechaTicket.Year != _minFechaFactura.Year)
            {
                _minFechaFactura = Service.Venta.GetLastDateFromFactura(_maxFechaTicket.Year);
            }

            // An invoice date outside the recomputed window is moved to the window's start.
            if (FechaHora < MinFechaFactura || FechaHora > MaxFechaFactura)
            {
                FechaHora = MinFechaFactura;
                OnPropertyChanged("FechaHora");
            }
        }

        private void NotifyTotalesChanged()
        {
            // BaseImponible is derived from Total and ImporteImpuesto, so it is announced together
            // with them.
            OnPropertyChanged("TicketsKey");
            OnPropertyChanged("Lineas");
            OnPropertyChanged("Total");
            OnPropertyChanged("ImporteImpuesto");
            OnPropertyChanged("BaseImponible");
        }

        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                string result = null;
                if (!FechaHoraIsValid)
                {
                    // Gives the same message as the FechaHora column, built from
                    // TextResources.SeleccionarFechaEntre and the window bounds as dd/MM/yyyy;
                    // null means the date is valid.
                    result = string.Format(TextResources.SeleccionarFechaEntre + " {0} y {1}.", MinFechaFactura.ToString("dd/MM/yyyy"), MaxFechaFactura.ToString("dd/MM/yyyy"));
                }
                return result;
            }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Only FechaHora is validated; any other column reports no error.
                if (columnName == "FechaHora")
                {
                    if (!FechaHoraIsValid)
                    {
                        result = string.Format(TextResources.SeleccionarFechaEntre + " {0} y {1}.", MinFechaFactura.ToString("dd/MM/yyyy"), MaxFechaFactura.ToString("dd/MM/yyyy"));
                    }
                }
                return result;
            }
        }

        #endregion

        public void ResetCommandBinding()
        {
            // Both commands check FacturaID in CanExecute, so after Guardar this must run for the
            // bound controls to notice the change. A command never read is still null and is
            // skipped.
            if (this._getMoreTickets != null)
            {
                _getMoreTickets.RaiseCanExecuteChanged();
            }
            if (this._ticketChecked != null)
            {
                _ticketChecked.RaiseCanExecuteChanged();
            }
        }

        #region GetMoreTickets (Command)

        // Commands
        public ICommand GetMoreTicketsCommand
        {
            get
            {
                // Created on first read and then reused, so every binding shares one command
                // instance.
                if (_getMoreTickets == null)
                {
                    _getMoreTickets = new DelegateCommand(
                        GetMoreTicketsCommandExecute,
                        GetMoreTicketsCommandCanExecute);
                }
                return _getMoreTickets;
            }
        }

        private void GetMoreTicketsCommandExecute()
        {
            GetMoreTicketsFactura();
        }

        private bool GetMoreTicketsCommandCanExecute()
        {
            // Enabled only while the invoice is unsaved (FacturaID 0).
            return (FacturaID == 0);
        }
        #endregion

        #region TicketChecked (Command)

        // Commands
        public ICommand TicketCheckedCommand
        {
            get
            {
                if (_ticketChecked == null)
                {
                    _ticketChecked = new DelegateCommand(
                        TicketCheckedCommandExecute,
                        TicketCheckedCommandCanExecute);
                }
                return _ticketChecked;
            }
        }

        private void TicketCheckedCommandExecute(object parameter)
        {
            int ticketID = 0;
            try
            {
                // A parameter that is not a boxed int makes the command do nothing.
                ticketID = (int)parameter;
            }
            catch
            {
                return;
            }

            FacturaTicketItem ticket = Tickets.Where(t => t.TicketID == ticketID).FirstOrDefault();
            if (ticket != null)
            {
                // IsSelected already holds the new checkbox state when this runs. If the add or
                // remove is refused, the flag is reverted so the list stays in step with the
                // invoice.
                if (ticket.IsSelected)
                {
                    if (!AddTicket(new TicketRowKey { TicketID = ticket.TicketID }))
                    {
                        ticket.IsSelected = false;
                    }
                }
                else
                {
                    if (!RemoveTicket(new TicketRowKey { TicketID = ticket.TicketID }))
                    {
                        ticket.IsSelected = true;
                    }
                }
            }
        }

        private bool TicketCheckedCommandCanExecute(object parameter)
        {
            // Enabled only while the invoice is unsaved (FacturaID 0), as with
            // GetMoreTicketsCommand.
            return (FacturaID == 0);
        }
        #endregion
    }
}
