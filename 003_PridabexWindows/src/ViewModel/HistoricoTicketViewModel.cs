/*
 * Shows the tickets of one cash-register session, either the one passed in or else the latest
 * session of the current register, and lets the user print, change payments, refund or invoice the
 * selected ticket. RefreshTickets loads the ticket rows on a pool thread. Back on the UI thread it
 * refills the list behind TicketsView and moves to the first row. The view's CurrentChanged
 * handler calls ShowTicket, which loads the full ticket, builds the line details and the flow
 * document, and re-announces every visibility and command state. Full tickets stay cached in
 * _fullTickets until the next refresh, and refund eligibility is judged from that cache.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    public class HistoricoTicketViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Prints the selected ticket on demand, while _imprimirFlow renders the same ticket as an
        /// on-screen FlowDocument.
        /// </summary>
        private Print _imprimir = new Print();
        private PrintFlow _imprimirFlow = new PrintFlow();
        /// <summary>
        /// Set to true after another screen is opened from the invoice command, so the hosting
        /// dialog can close itself.
        /// </summary>
        private bool? _isDialogClose;

        private List<TicketRow> _tickets;
        /// <summary>
        /// Full tickets already fetched for display, looked up by TicketID; cleared on each refresh
        /// so that changed tickets are fetched again.
        /// </summary>
        private List<Ticket> _fullTickets;
        private CollectionView _ticketsView;
        /// <summary>
        /// The session whose FechaInicio and FechaCierre bound the listed tickets; filled on the
        /// first refresh when no session was given.
        /// </summary>
        private CajaHistoricoRow _hist;
        private bool _isLoading;
        private System.Windows.Documents.FlowDocument _document;
        private List<TicketLineDetail> _ticketLinesDetails;

        private DelegateCommand _printTicketCommand;
        private DelegateCommand _changePaymentsCommand;
        private DelegateCommand _refundTicketCommand;
        private DelegateCommand _createInvoiceCommand;
        private DelegateCommand _configuracionCommand;

        #endregion

        #region Constructors

        public HistoricoTicketViewModel()
        {
            _tickets = new List<TicketRow>();
            _fullTickets = new List<Ticket>();

            RefreshTickets();
        }

        /// <summary>
        /// Uses the given session, so its tickets are listed instead of those of the current
        /// register's latest session.
        /// </summary>
        public HistoricoTicketViewModel(CajaHistoricoRow cajaHistorico)
        {
            _tickets = new List<TicketRow>();
            _fullTickets = new List<Ticket>();
            _hist = cajaHistorico;
            RefreshTickets();
        }

        #endregion

        #region Properties

        public List<TicketLineDetail> TicketLinesDetails
        {
            get
            {
                return _ticketLinesDetails;
            }
            private set
            {
                _ticketLinesDetails = value;
                OnPropertyChanged("TicketLinesDetails");
            }
        }


        public bool? IsDialogClose
        {
            get
            {
                return _isDialogClose;
            }
            private set
            {
                _isDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public CollectionView TicketsView
        {
            get
            {
                if (_ticketsView == null)
                {
                    // The default view of _tickets reflects the same list that RefreshTickets
                    // refills; the handler is attached once, when the view is first requested.
                    _ticketsView = (CollectionView)CollectionViewSource.GetDefaultView(_tickets);
                    _ticketsView.CurrentChanged += _ticketsView_CurrentChanged;
                }

                return _ticketsView;
            }
        }

        public Boolean IsLoading
        {
            get
            {
                return _isLoading;
            }
            private set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
                OnPropertyChanged("LoadingVisibility");
            }
        }

        public Visibility LoadingVisibility
        {
            get
            {
                return _isLoading ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility CreateInvoiceVisibility
        {
            get
            {
                TicketRow row = CurrentTicket;

                // Hidden without invoicing permission, with no selection, or for a cancelled
                // ticket.
                if (!Security.IsUserAllowTo(SecurityPermission.Facturacion) || row == null || row.Cancelado)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility PrintTicketVisibility
        {
            get
            {
                if (CurrentTicket == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility ChangePaymentsVisibility
        {
            get
            {
                TicketRow tic = CurrentTicket;

                // Only a logged-in Gerente or Encargado may change payments, and only for a ticket
                // made after the start of a session that is still open; a ticket from before
                // FechaInicio, or any ticket once FechaCierre is set, hides the button.
                if (Security.IsEmpleadoLogged
                    && (Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente || Security.Current.PerfilSeguridadID == (int)SecurityProfile.Encargado)
                     && _hist != null && !_hist.FechaCierre.HasValue
                     && tic != null && tic.FechaHora > _hist.FechaInicio)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility RefundTicketVisibility
        {
            get
            {
                // Depends only on the employee profile; whether the selected ticket can actually
                // be refunded is decided by RefundTicketCommandCanExecute.
                if (Security.IsEmpleadoLogged
                    && (Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente || Security.Current.PerfilSeguridadID == (int)SecurityProfile.Encargado))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public System.Windows.Documents.FlowDocument TicketDocument
        {
            get
            {
                return _document;
            }
        }

        public Visibility TicketCanceladoVisibility
        {
            get
            {
                TicketRow row = CurrentTicket;

                if (row != null && row.Cancelado)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public ICommand PrintTicketCommand
        {
            get
            {
                if (_printTicketCommand == null)
                    _printTicketCommand = new DelegateCommand(PrintTicketCommandExecute, PrintTicketCommandCanExecute);

                return _printTicketCommand;
            }
        }

        private void PrintTicketCommandExecute()
        {
            TicketRow tktRow = CurrentTicket;

            if (tktRow == null)
                return;

            // The row carries no client, so the full ticket and its client are loaded before
            // printing.
            Ticket tkt = Service.Venta.GetTicket(new TicketRowKey() { TicketID = tktRow.TicketID });
            tkt.Cliente = Service.Venta.GetCliente(new ClienteRowKey() { ClienteID = tkt.ClienteID });

            _imprimir.Ticket(new TicketItem(tkt, null));
        }

        private Boolean PrintTicketCommandCanExecute()
        {
            return CurrentTicket != null;
        }

        public ICommand ChangePaymentsCommand
        {
            get
            {
                if (_changePaymentsCommand == null)
                    _changePaymentsCommand = new DelegateCommand(ChangePaymentsCommandExecute, ChangePaymentsCommandCanExecute);

                return _changePaymentsCommand;
            }
        }

        private void ChangePaymentsCommandExecute()
        {
            TicketRow tktRow = CurrentTicket;

            if (tktRow == null)
            {
                return;
            }

            Ticket tkt = Service.Venta.GetTicket(new TicketRowKey() { TicketID = tktRow.TicketID });


            // A ticket already compensated can still have its payments changed, but only if the
            // user does not answer No to the warning.
            if (tkt.TicketCompensado && MessageBoxPridaBex.Show(TextResources.TICKETS_QuestionChangePayment_Refunded, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == MessageBoxResult.No)
            {
                return;
            }

            // The list is reloaded only when the payment dialog returns true.
            bool? ok = new Pago(new TicketItem(tkt, null)).CustomShowDialog();
            if (ok.HasValue && ok.Value)
                RefreshTickets();
        }



        private Boolean ChangePaymentsCommandCanExecute()
        {
            bool retVal = false;
            TicketRow tktRow = CurrentTicket;

            if (tktRow != null && !tktRow.Cancelado)
                retVal = true;

            return retVal;
        }

        public ICommand RefundTicketCommand
        {
            get
            {
                if (_refundTicketCommand == null)
                    _refundTicketCommand = new DelegateCommand(RefundTicketCommandExecute, RefundTicketCommandCanExecute);

                return _refundTicketCommand;
            }
        }

        private void RefundTicketCommandExecute()
        {
            TicketRow tkt = CurrentTicket;

            if (tkt == null)
                return;

            if (MessageBoxPridaBex.Show(TextResources.QuestionRevertTicket, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                TicketRowKey trk = new TicketRowKey() { TicketID = tkt.TicketID };

                // A ticket that used a bond is not refunded; the user is warned and no refund
                // ticket is created.
                if (Service.Venta.HasTicketUsedBond(trk))
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorBonoCompensacion, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }

                Ticket tick = Service.Venta.GetTicket(trk);

                EmpleadoRowKey erk = new EmpleadoRowKey { EmpleadoID = Pridabex.Windows.Source.Security.Current.EmpleadoID };

                // Creates the refund ticket for the logged-in employee on the current register;
                // its payment is then taken through the same payment dialog.
                TicketRowKey ticketDevolucion = Service.Venta.AddTicketRefund(trk, erk, CajaManager.Current.Key);

                // Whether the payment dialog is cancelled, returns no result, or throws, the
                // refund ticket is closed through CloseTicket with true.
                try
                {
                    bool? isCancel = new Pago(new TicketItem(Service.Venta.GetTicket(ticketDevolucion), null)).CustomShowDialog();

                    if (!isCancel.HasValue || !isCancel.Value)
                    {
                        Service.Venta.CloseTicket(ticketDevolucion, erk, true);
                    }
                }
                catch (Exception)
                {
                    Service.Venta.CloseTicket(ticketDevolucion, erk, true);
                }

                // Reloads the list so the new refund ticket and the original ticket show their new
                // state.
                RefreshTickets();

            }
        }

        private Boolean RefundTicketCommandCanExecute()
        {
            bool retVal = false;
            TicketRow tr = CurrentTicket;

            if (tr != null)
            {

                //Optenemos el ticket con el método de los ticket.
                Ticket ticket = _fullTickets.Find(t => t.TicketID == tr.TicketID);

                if (ticket != null)
                {
                    // A ticket with a negative total is never refundable.
                    if (ticket.Total < 0)
                    {
                        return retVal;
                    }

                    // Refunds need the register's latest session to still be open, whichever
                    // session is being browsed.
                    if (Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key).FechaCierre != null)
                        return retVal;

                    // Compensated, cancelled or invoiced tickets, and tickets that point to an
                    // original ticket, are all excluded.
                    if (ticket.TicketCompensado)
                        return retVal;

                    if (ticket.Cancelado)
                        return retVal;

                    if (ticket.TicketOriginalID != null)
                        return retVal;

                    if (ticket.FacturaID != null)
                        return retVal;

                    retVal = true;
                }
            }

            return retVal;
        }

        public ICommand CreateInvoiceCommand
        {
            get
            {
                if (_createInvoiceCommand == null)
                    _createInvoiceCommand = new DelegateCommand(CreateInvoiceCommandExecute, CreateInvoiceCommandCanExecute);

                return _createInvoiceCommand;
            }
        }

        private void CreateInvoiceCommandExecute()
        {
            TicketRow tktRow = CurrentTicket;

            if (tktRow == null)
                return;

            Cliente cli = Service.Venta.GetCliente(new ClienteRowKey() { ClienteID = tktRow.ClienteID });

            // An invoice needs the client's NIF and full address; if any of these five fields is
            // empty, the user may open the client screen to complete them instead.
            if (string.IsNullOrEmpty(cli.Nif) ||
                 string.IsNullOrEmpty(cli.Domicilio) ||
                 string.IsNullOrEmpty(cli.Cp) ||
                 string.IsNullOrEmpty(cli.Poblacion) ||
                 string.IsNullOrEmpty(cli.Provincia))
            {
                if (MessageBoxPridaBex.Show("Para realizar una factura el cliente debe tener definidos su NIF y su dirección completa. ¿Quiere introducir dichos datos ahora?", "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                {
                    Dictionary<string, object> par = new Dictionary<string, object>();
                    par.Add("clienteID", cli.ClienteID);
                    PantallaController.Show(typeof(ClienteController), par);
                    // After another screen is opened, this dialog is asked to close through
                    // IsDialogClose.
                    IsDialogClose = true;
                }
            }
            else
            {
                if (MessageBoxPridaBex.Show(TextResources.QuestionFacturaTicket, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                {
                    Dictionary<string, object> par = new Dictionary<string, object>();
                    par.Add("ticketID", tktRow.TicketID);
                    PantallaController.Show(typeof(FacturaController), par);
                    IsDialogClose = true;
                }
            }
        }

        private Boolean CreateInvoiceCommandCanExecute()
        {
            bool retVal = false;
            TicketRow tr = CurrentTicket;

            if (tr != null &&
                tr != null &&
                !tr.Cancelado)
            {
                // Tickets with a TicketOriginalID, tickets already invoiced, and tickets whose
                // client matches Const.IsClienteVarios cannot be invoiced.
                if (tr.TicketOriginalID == null &&
                       tr.FacturaID == null &&
                       !Const.IsClienteVarios(tr.ClienteID))
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Collects the product, service or bond name of each line with its employee's full name;
        /// lines with none of the three are skipped.
        /// </summary>
        private void LoadTicketsDetailst(Ticket tick)
        {

            TicketLinesDetails.Clear();
            foreach (TicketLinea tL in tick.Lineas)
            {
                if (tL.ProductoID != null)
                {
                    var e = Service.Centro.GetEmpleado(new EmpleadoRowKey() { EmpleadoID = tL.EmpleadoID });

                    // Each line is added twice, so every name and employee pair forms a group of
                    // at least two below.
                    TicketLinesDetails.Add(new TicketLineDetail() { NameLine = tL.Producto.Nombre, Empleado = e.NombreCompleto() });
                    TicketLinesDetails.Add(new TicketLineDetail() { NameLine = tL.Producto.Nombre, Empleado = e.NombreCompleto() });
                }
                else if (tL.ServicioID != null)
                {
                    var e = Service.Centro.GetEmpleado(new EmpleadoRowKey() { EmpleadoID = tL.EmpleadoID });

                    TicketLinesDetails.Add(new TicketLineDetail() { NameLine = tL.Servicio.Nombre, Empleado = e.NombreCompleto() });
                    TicketLinesDetails.Add(new TicketLineDetail() { NameLine = tL.Servicio.Nombre, Empleado = e.NombreCompleto() });
                }
                else if (tL.BonoID != null)
                {
                    var e = Service.Centro.GetEmpleado(new EmpleadoRowKey() { EmpleadoID = tL.EmpleadoID });

                    TicketLinesDetails.Add(new TicketLineDetail() { NameLine = tL.Bono.Nombre, Empleado = e.NombreCompleto() });
                    TicketLinesDetails.Add(new TicketLineDetail() { NameLine = tL.Bono.Nombre, Empleado = e.NombreCompleto() });
                }
            }

            OnPropertyChanged("TicketLinesDetails");

            // Because every pair appears at least twice, this keeps one entry per distinct pair;
            // two lines of the same service by the same employee end up as one entry.
            var gruposDeRepetidos = TicketLinesDetails.GroupBy(p => new { p.NameLine, p.Empleado })
                       .Where(grupo => grupo.Count() > 1)
                       .Select(grupo => new TicketLineDetail() { NameLine = grupo.Key.NameLine, Empleado = grupo.Key.Empleado });

            // Assigning through the setter replaces the list object and raises the change for the
            // view.
            TicketLinesDetails = gruposDeRepetidos.ToList();

            OnPropertyChanged("TicketLinesDetails");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Null until the binding has requested TicketsView.
        /// </summary>
        private TicketRow CurrentTicket
        {
            get
            {
                if (_ticketsView != null)
                    return _ticketsView.CurrentItem as TicketRow;
                else
                    return null;
            }
        }

        private void _ticketsView_CurrentChanged(object sender, EventArgs e)
        {
            ShowTicket(CurrentTicket);
        }


        private void RefreshTickets()
        {
            IsLoading = true;

            System.Windows.Threading.Dispatcher uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // The service calls run off the UI thread, so the window stays responsive while
            // IsLoading shows the loading indicator.
            ThreadPool.QueueUserWorkItem(o =>
                       {
                           // Resolved once; later refreshes reuse the same session.
                           if (_hist == null)
                           {
                               _hist = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
                           }

                           List<TicketRow> tmp = Service.VentaHistory.GetTickets(null, null, _hist.FechaInicio, _hist.FechaCierre);

                           // The lists and the view belong to the UI thread, so they are changed
                           // and refreshed there. MoveCurrentToFirst fires CurrentChanged, which
                           // shows the first ticket.
                           uiDispatcher.Invoke(new Action(() =>
                           {
                               _tickets.Clear();
                               // Clearing the cache makes ShowTicket fetch each ticket again after
                               // a payment change or a refund.
                               _fullTickets.Clear();
                               _tickets.AddRange(tmp);

                               // Before the view exists there is nothing to refresh; the view
                               // reads the filled list when it is created.
                               if (_ticketsView != null)
                               {
                                   _ticketsView.Refresh();
                                   _ticketsView.MoveCurrentToFirst();
                               }
                           }));

                           IsLoading = false;
                       });
        }

        private void ShowTicket(TicketRow ticketRow)
        {

            if (ticketRow == null)
            {
                _document = null;
            }

            else

            {
                // A fresh list is needed because LoadTicketsDetailst clears and fills whatever
                // list TicketLinesDetails holds.
                TicketLinesDetails = new List<TicketLineDetail>();
                OnPropertyChanged("TicketLinesDetails");



                //Optenemos el ticket con el método de los ticket.
                Ticket tick = _fullTickets.Find(t => t.TicketID == ticketRow.TicketID);

                //Si no existe el ticket en la variable global tick, lo obtenemos de la base de datos y lo 
                //añadimos a la variable global.
                if (tick == null)
                {
                    //Optenemos el ticket con el método de la caja.
                    tick = Service.Venta.GetTicket(new TicketRowKey() { TicketID = ticketRow.TicketID });
                    _fullTickets.Add(tick);
                }

                LoadTicketsDetailst(tick);

                TicketItem ticket = new TicketItem(tick, null);

                _document = _imprimirFlow.Ticket(ticket);

            }

            // All these visibilities are derived from the current ticket, so each is announced
            // after the selection changes.
            OnPropertyChanged("TicketDocument");
            OnPropertyChanged("PrintTicketVisibility");
            OnPropertyChanged("RefundTicketVisibility");
            OnPropertyChanged("ChangePaymentsVisibility");
            OnPropertyChanged("CreateInvoiceVisibility");
            OnPropertyChanged("TicketCanceladoVisibility");

            // Commands are created lazily, so only those already created can re-query CanExecute.
            if (_createInvoiceCommand != null)
                _createInvoiceCommand.RaiseCanExecuteChanged();
            if (_printTicketCommand != null)
                _printTicketCommand.RaiseCanExecuteChanged();
            if (_refundTicketCommand != null)
                _refundTicketCommand.RaiseCanExecuteChanged();
            if (_changePaymentsCommand != null)
                _changePaymentsCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }


    /// <summary>
    /// One row of the line detail list: the name of the item sold and the full name of the employee
    /// on that line.
    /// </summary>
    public class TicketLineDetail
    {
        public TicketLineDetail()
        {

        }
        public string NameLine { get; set; }

        public string Empleado { get; set; }

    }
}
