/*
 * Backs a window that lists an employee's or client's balance movements for a chosen period and
 * previews the matching ticket or receipt. CheckResult fills one of two lists from the service and
 * keeps the same list instance, so the lazily created default collection view stays bound.
 * LoadDocument then reads that view's current item to build a FlowDocument and remembers any
 * ticket it loaded. PrintCommand prints that remembered ticket if one was loaded, or otherwise a
 * receipt for the current movement. The period commands change the day span and reload the list,
 * but the preview is only rebuilt through ViewTicket.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    class HistorialMovsSaldoViewModel : ViewModelBase
    {
        /// <summary>
        /// Only one of these two lists is filled, chosen by _isEmpleado; each is reused across
        /// reloads.
        /// </summary>
        List<ClienteSaldoHistory> _clienteSaldo;
        List<EmpleadoSaldoHistory> _empleadoSaldo;
        CollectionView _saldoView;
        /// <summary>
        /// Number of days back from today that CheckResult asks the service for.
        /// </summary>
        int _cantDias;
        bool _semana;
        bool _mes;
        bool _agno;
        Decimal _saldo;
        readonly bool _isEmpleado;
        readonly Guid _clienteEmpleadoID;
        FlowDocument _document;
        /// <summary>
        /// True when neither a ticket nor a receipt could be built for the current item; drives
        /// NoTicket and IsVisiblePrintCommand.
        /// </summary>
        bool _noTicket;
        /// <summary>
        /// When not null, PrintCommandExecute prints this ticket instead of a receipt.
        /// </summary>
        ixsaNex.Pridabex.Data.Entities.Ticket _currentTicket;
        bool? _blnIsDialogClose;
        bool _isEnabled;


        public FlowDocument Document
        {
            get
            {
                return this._document;
            }
            set
            {
                this._document = value;
                OnPropertyChanged("Document");
            }
        }

        /// <summary>
        /// Created on first access over whichever list _isEmpleado selects, so _isEmpleado must
        /// already be set by then; later reloads refresh this same view.
        /// </summary>
        public CollectionView HistorialMovsSaldoView
        {
            get
            {
                if (_saldoView == null)
                    this._saldoView = (_isEmpleado) ? (CollectionView)CollectionViewSource.GetDefaultView(_empleadoSaldo) : (CollectionView)CollectionViewSource.GetDefaultView(_clienteSaldo);
                return this._saldoView;
            }
        }

        public bool IsCheckedSemana
        {
            get
            {
                return this._semana;
            }
            set
            {
                this._semana = value;
                OnPropertyChanged("IsCheckedSemana");
            }
        }
        public bool IsCheckedMes
        {
            get
            {
                return this._mes;
            }
            set
            {
                this._mes = value;
                OnPropertyChanged("IsCheckedMes");
            }
        }
        public bool IsCheckedAgno
        {
            get
            {
                return this._agno;
            }
            set
            {
                this._agno = value;
                OnPropertyChanged("IsCheckedAgno");
            }
        }

        public decimal Saldo
        {
            get
            {
                return this._saldo;
            }
            set
            {
                this._saldo = value;
                OnPropertyChanged("Saldo");
            }
        }

        public Visibility IsCliente
        {
            get { return (_isEmpleado == false) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Shown when no document exists, while IsVisiblePrintCommand is its exact opposite.
        /// </summary>
        public Visibility NoTicket
        {
            get { return (_noTicket == false) ? Visibility.Collapsed : Visibility.Visible; }
        }
        public Visibility IsVisiblePrintCommand
        {
            get { return (_noTicket == true) ? Visibility.Collapsed : Visibility.Visible; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool? IsDialogClose
        {
            get { return _blnIsDialogClose; }
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        /// <summary>
        /// Loads movements since today minus _cantDias, newest first, into the list the view is
        /// bound to. For clients it also recomputes Saldo; a fechaMovSaldo switches to the
        /// single-date client query.
        /// </summary>
        public void CheckResult(Guid guidID, DateTime? fechaMovSaldo = null)
        {
            // Starts at midnight, since DateTime.Today has no time part; with _cantDias 7 this is
            // the same time of day one week earlier.
            DateTime fechaDesde = DateTime.Today.AddDays(-_cantDias);

            if (_isEmpleado == true)
            {
                var newList = Service.Centro.GetEmpleadoSaldo(new EmpleadoRowKey { EmpleadoID = guidID }, fechaDesde).OrderByDescending(e => e.FechaHora).ToList();

                // The first load adopts the new list; later loads copy into the existing one so
                // the collection view keeps its source.
                if (_empleadoSaldo == null)
                    _empleadoSaldo = newList;
                else
                {
                    _empleadoSaldo.Clear();
                    _empleadoSaldo.AddRange(newList);
                    if (HistorialMovsSaldoView != null)
                        HistorialMovsSaldoView.Refresh();
                }
            }

            else
            {
                List<ClienteSaldoHistory> newList;
                // Client rows are de-duplicated by FechaHora, so only the first row for each
                // timestamp is kept.
                if (!fechaMovSaldo.HasValue)
                    newList = Service.Centro.GetClienteSaldo(new ClienteRowKey { ClienteID = guidID }, fechaDesde)
                    .DistinctBy(s => s.FechaHora).OrderByDescending(e => e.FechaHora).ToList();

                else
                    newList = Service.Centro.GetClienteSaldoMoviemientoByUniqueDate((DateTime)fechaMovSaldo)
                        .DistinctBy(s => s.FechaHora).OrderByDescending(e => e.FechaHora).ToList();

                if (_clienteSaldo == null)
                    _clienteSaldo = newList;

                else
                {
                    _clienteSaldo.Clear();
                    _clienteSaldo.AddRange(newList);
                    if (HistorialMovsSaldoView != null)
                        HistorialMovsSaldoView.Refresh();
                }

                // Each row's Importe is negated in place and summed. For example, rows of 10 and
                // -4 become -10 and 4, giving a Saldo of -6.
                Saldo = 0;
                foreach (var cliente in _clienteSaldo)
                {
                    cliente.Importe = -cliente.Importe;
                    Saldo += cliente.Importe;
                }
            }

            // On the first call _saldoView is still null and this is skipped; the view is created
            // later, when LoadDocument first reads HistorialMovsSaldoView.
            if (_saldoView != null && _saldoView.IsEmpty == false)
                _saldoView.MoveCurrentToFirst();
        }

        /// <summary>
        /// Without a date, the window opens on the week period for guidID. With a date and a
        /// window, it reshapes the window to show only the document viewer, hiding the list, period
        /// toggles and balance grid.
        /// </summary>
        public HistorialMovsSaldoViewModel(Guid guidID, bool isEmpleado, DateTime? fechaMovSaldo, HistorialMovsSaldo hms)
        {
            // Set properties
            if (!fechaMovSaldo.HasValue)
            {
                this._semana = true;
                this._mes = false;
                this._agno = false;
                this._cantDias = 7;
                this._clienteEmpleadoID = guidID;
            }

            else if (fechaMovSaldo.HasValue && hms != null)
            {
                hms.Width = hms.docViewer.Width;
                hms.docViwerScroll.Margin = new Thickness(0, 0, 0, 0);
                hms.docViewer.Margin = new Thickness(0, 25, 10, 75);
                hms.docViewer.HorizontalAlignment = HorizontalAlignment.Left;
                hms.spButton.HorizontalAlignment = HorizontalAlignment.Center;
                hms.spButton.Margin = new Thickness(0, 0, 240, 10);
                hms.lstHistorialSaldo.Visibility = Visibility.Collapsed;
                hms.tbtSemana.Visibility = Visibility.Collapsed;
                hms.tbtMes.Visibility = Visibility.Collapsed;
                hms.tbtAgno.Visibility = Visibility.Collapsed;
                hms.grdSaldo.Visibility = Visibility.Collapsed;
            }
            // Must come before CheckResult and LoadDocument, since both branch on it and the
            // view's source is chosen from it.
            this._isEmpleado = isEmpleado;
            this.CheckResult(this._clienteEmpleadoID, fechaMovSaldo);
            // Builds the initial preview from whatever item is current after the load.
            this.LoadDocument();
        }

        private Source.Print _imprimir = new Source.Print();
        private Source.PrintFlow _imprimirFlow = new Source.PrintFlow();
        /// <summary>
        /// Builds the preview for the current item. A nonzero TicketID loads that ticket directly.
        /// Otherwise employees fall back to a ticket search by date and code, and clients get a
        /// receipt for the movement. It ends by raising notifications for the fields it set
        /// directly.
        /// </summary>
        void LoadDocument()
        {
            var ticketID = 0;
            if (this.HistorialMovsSaldoView != null && this.HistorialMovsSaldoView.CurrentItem != null)
            {
                ticketID = (_isEmpleado == true) ? ((EmpleadoSaldoHistory)this.HistorialMovsSaldoView.CurrentItem).TicketID :
                    ((ClienteSaldoHistory)this.HistorialMovsSaldoView.CurrentItem).TicketID;
            }

            // Zero means the movement carries no ticket reference, including when no item is
            // current.
            if (ticketID == 0)
            {
                _currentTicket = null;
                _noTicket = false;

                if (_isEmpleado == true)
                {
                    var trk = new TicketRowKey();
                    if (this.HistorialMovsSaldoView != null && this.HistorialMovsSaldoView.CurrentItem != null)
                    {
                        // For employees, the ticket is searched for within one day either side of
                        // the movement. It is matched by the code left in Concepto after its
                        // "Ticket Nº " prefix is removed. A match is loaded into _currentTicket so
                        // that printing reproduces the ticket shown.
                        var listTickets = Service.VentaHistory.GetTickets(null, null, ((((EmpleadoSaldoHistory)this.HistorialMovsSaldoView.CurrentItem)).FechaHora).AddDays(-1), ((((EmpleadoSaldoHistory)this.HistorialMovsSaldoView.CurrentItem)).FechaHora).AddDays(1));
                        foreach (var ticket in listTickets)
                        {
                            if (ticket.TicketCode == ((EmpleadoSaldoHistory)this.HistorialMovsSaldoView.CurrentItem).Concepto.Replace("Ticket Nº ", string.Empty))
                            {
                                trk.TicketID = ticket.TicketID;
                                break;
                            }
                        }
                    }

                    // TicketID remains 0 when no item is current or no code matched, leading to
                    // the empty preview below.
                    if (trk.TicketID != 0)
                    {
                        _currentTicket = Service.Venta.GetTicket(trk);
                        var ticketItem = new Source.TicketItem(_currentTicket, null);

                        this._document = _imprimirFlow.Ticket(ticketItem);
                    }
                    else
                    {
                        _document = null;
                        _noTicket = true;
                    }
                }

                else
                {
                    // Client movements without a ticket preview as a receipt, and _currentTicket
                    // stays null, so printing goes down the receipt path.
                    if (this.HistorialMovsSaldoView != null && this.HistorialMovsSaldoView.CurrentItem != null)
                    {
                        var rowkeymov = new ClienteSaldoMovimientoRowKey { ClienteSaldoMovimientoID = ((ClienteSaldoHistory)this.HistorialMovsSaldoView.CurrentItem).ClienteSaldoMovimientoID };
                        var movSaldo = Service.Centro.GetClienteSaldoMovimiento(rowkeymov);
                        _document = _imprimirFlow.Justificante(movSaldo);
                    }
                    else
                    {
                        _document = null;
                        _noTicket = true;
                    }
                }
            }

            else
            {
                // A directly referenced ticket is always loaded, without the date-window search
                // used for employees.
                _noTicket = false;
                var trk = new TicketRowKey { TicketID = ticketID };
                _currentTicket = Service.Venta.GetTicket(trk);
                var ticketItem = new Source.TicketItem(_currentTicket, null);
                this._document = _imprimirFlow.Ticket(ticketItem);
            }
            // Printing and viewing are only enabled while the view has a current item.
            if (this.HistorialMovsSaldoView.CurrentItem != null)
            {
                _isEnabled = true;
            }
            else
            {
                _isEnabled = false;
            }
            // _document, _noTicket and _isEnabled were assigned through fields, so the bindings
            // only learn of the changes here.
            OnPropertyChanged("Document");
            OnPropertyChanged("NoTicket");
            OnPropertyChanged("IsVisiblePrintCommand");
            OnPropertyChanged("IsEnabled");
        }

        ICommand _semanaCommand;
        /// <summary>
        /// The command is created on first access and then reused; the same pattern holds for the
        /// other commands below.
        /// </summary>
        public ICommand SemanaCommand
        {
            get
            {
                if (_semanaCommand == null)
                {
                    _semanaCommand = new DelegateCommand(SemanaCommandExecute);
                }
                return _semanaCommand;
            }
        }

        /// <summary>
        /// Clears the other two period flags and reloads seven days. The pressed toggle's own flag
        /// is not set here.
        /// </summary>
        void SemanaCommandExecute()
        {
            this.IsCheckedAgno = false;
            this.IsCheckedMes = false;
            this._cantDias = 7;
            // Only the list is reloaded; the preview keeps showing the previous document until
            // ViewTicket runs.
            this.CheckResult(this._clienteEmpleadoID);
        }

        ICommand _mesCommand;
        public ICommand MesCommand
        {
            get
            {
                if (_mesCommand == null)
                {
                    _mesCommand = new DelegateCommand(MesCommandExecute);
                }
                return _mesCommand;
            }
        }

        /// <summary>
        /// Same as the week command, but with a 30-day span.
        /// </summary>
        void MesCommandExecute()
        {
            this.IsCheckedAgno = false;
            this.IsCheckedSemana = false;
            this._cantDias = 30;
            this.CheckResult(this._clienteEmpleadoID);
        }

        ICommand _agnoCommand;
        public ICommand AgnoCommand
        {
            get
            {
                if (_agnoCommand == null)
                {
                    _agnoCommand = new DelegateCommand(AgnoCommandExecute);
                }
                return _agnoCommand;
            }
        }

        void AgnoCommandExecute()
        {
            this.IsCheckedSemana = false;
            this.IsCheckedMes = false;
            // Uses the length of the year that ends today: after February, the current year's
            // February is in range, and earlier in the year it is the previous year's. In March of
            // a leap year, and in January just after one, this gives 366.
            this._cantDias = ((DateTime.Today.Month > 2)
                ? (DateTime.IsLeapYear(DateTime.Today.Year) ? 366 : 365)
                : (DateTime.IsLeapYear(DateTime.Today.Year - 1) ? 366 : 365));
            this.CheckResult(this._clienteEmpleadoID);
        }

        ICommand _viewTicket;
        public ICommand ViewTicket
        {
            get
            {
                if (_viewTicket == null)
                {
                    _viewTicket = new DelegateCommand(ViewTicketCommandExecute);
                }
                return _viewTicket;
            }
        }

        /// <summary>
        /// Rebuilds the preview for whichever item the view currently holds.
        /// </summary>
        void ViewTicketCommandExecute()
        {
            this.LoadDocument();
        }
        ICommand _print;
        public ICommand PrintCommand
        {
            get
            {
                if (_print == null)
                {
                    _print = new DelegateCommand(PrintCommandExecute);
                }
                return _print;
            }
        }

        /// <summary>
        /// A ticket loaded by LoadDocument takes priority. Otherwise a receipt key is built from
        /// the current item's movement ID.
        /// </summary>
        void PrintCommandExecute()
        {
            ClienteSaldoMovimientoRowKey rowkeymov = null;
            if (_currentTicket != null)
            {
                _imprimir.Ticket(new Source.TicketItem(_currentTicket, null), 0);
                return;
            }
            if (this.HistorialMovsSaldoView.CurrentItem is EmpleadoSaldoHistory)
            {
                // Employee rows also pass their EmpleadoSaldoMovimientoID inside a
                // ClienteSaldoMovimientoRowKey.
                rowkeymov = new ClienteSaldoMovimientoRowKey { ClienteSaldoMovimientoID = ((EmpleadoSaldoHistory)this.HistorialMovsSaldoView.CurrentItem).EmpleadoSaldoMovimientoID };
            }
            else if (this.HistorialMovsSaldoView.CurrentItem is ClienteSaldoHistory)
            {
                rowkeymov = new ClienteSaldoMovimientoRowKey { ClienteSaldoMovimientoID = ((ClienteSaldoHistory)this.HistorialMovsSaldoView.CurrentItem).ClienteSaldoMovimientoID };
            }
            _imprimir.Justificante(rowkeymov);
        }
    }
}
