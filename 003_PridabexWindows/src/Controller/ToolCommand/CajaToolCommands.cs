/*
 * Supplies the commands behind the cash desk screen: opening and closing the register, money in
 * and out, opening the drawer, ticket history, printing the closing report, sending the closing
 * summary by SMS or email, and bulk ticket printing. Each command is built the first time its
 * property is read and pairs an execute method with an optional can-execute check. Most checks
 * read one of two pieces of controller state: Current, the register being worked on, or
 * CurrentSearch, the historical record selected in the list. Both bulk print commands share one
 * BackgroundWorker, attaching their handlers just before a run and removing them when it
 * completes.
 */
#region Usings

using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Source;
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using MessageBoxResult = System.Windows.MessageBoxResult;

#endregion

namespace Pridabex.Windows.Controller.ToolCommand
{
    class CajaToolCommands : ToolCommandsEditBase
    {
        /// <summary>
        /// Command fields stay null until their property getter first runs; RaiseCanExecutedChanged
        /// at the end of the class refreshes all of them.
        /// </summary>
        DelegateCommandAsyncCanExecute _closeCashDeskCommand;
        DelegateCommand _gotoCurrentCommand;
        DelegateCommandAsyncCanExecute _inMoneyCommand;
        DelegateCommandAsyncCanExecute _openCashDeskCommand;
        DelegateCommand _openCashDrawerCommand;
        DelegateCommandAsyncCanExecute _outMoneyCommand;
        DelegateCommand _printReportCashDeskCommand;
        DelegateCommand _sendSmsCommand;
        DelegateCommand _sendEmailCajaCommand;
        DelegateCommandAsyncCanExecute _ticketHistoryCommand;
        DelegateCommand _printAllTicketsCommand;
        DelegateCommand _printAllTicketsAllCashdeskCommand;
        /// <summary>
        /// Shared by both print-all commands, so only one bulk print can run at a time; its IsBusy
        /// flag is what disables both commands during a run.
        /// </summary>
        BackgroundWorker _printAllWorker;

        #region Contructors

        public CajaToolCommands(CajaController controller) : base(controller)
        {
            // Created here rather than lazily because both print-all can-execute checks read
            // IsBusy as soon as the commands are bound.
            _printAllWorker = new BackgroundWorker();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The base class stores the controller under its base type; this cast exposes Current,
        /// CurrentSearch and SearchParams.
        /// </summary>
        CajaController Controller => base.Controller as CajaController;

        public ICommand GotoCurrentCommand
        {
            get
            {
                if (_gotoCurrentCommand == null)
                {
                    _gotoCurrentCommand = new DelegateCommand(this.GotoCurrentCommandExecute);
                }

                return _gotoCurrentCommand;
            }
        }


        /// <summary>
        /// Most execute methods in this class call this after their dialog closes, so the screen
        /// returns to the current register state and shows the change just made.
        /// </summary>
        void GotoCurrentCommandExecute()
        {
            Controller.ShowEstadoActualCaja();
        }


        public ICommand OpenCashDrawerCommand
        {
            get
            {
                if (_openCashDrawerCommand == null)
                {
                    _openCashDrawerCommand = new DelegateCommand(this.OpenCashDrawerCommandExecute);
                }

                return _openCashDrawerCommand;
            }
        }


        /// <summary>
        /// The null arguments and the screen-request reason tell the print layer that this drawer
        /// opening came from the cash desk screen and is not tied to a sale.
        /// </summary>
        void OpenCashDrawerCommandExecute()
        {
            Source.Print.AbrirCajon(null, TipoAperturaCajon.APeticionDesdePantallaCaja, null);
            GotoCurrentCommandExecute();
        }


        public ICommand OutMoneyCommand
        {
            get
            {
                if (_outMoneyCommand == null)
                {
                    _outMoneyCommand = new DelegateCommandAsyncCanExecute(this.OutMoneyCommandExecute, this.OutMoneyCommandCanExecute);
                }

                return _outMoneyCommand;
            }
        }


        /// <summary>
        /// Passes true to the movement dialog; InMoneyCommandExecute opens the same dialog with
        /// false, so the flag alone selects the direction of the movement.
        /// </summary>
        void OutMoneyCommandExecute()
        {
            new CajaMovimiento(true).CustomShowDialog();
            GotoCurrentCommandExecute();
        }


        /// <summary>
        /// Enabled only while a register is open, meaning Current exists with no FechaCierre (or the
        /// 1900-01-01 placeholder that opening also treats as open), and a
        /// user is logged in. The in-money and close commands use the same rule.
        /// </summary>
        Boolean OutMoneyCommandCanExecute()
        {
            if (Controller.Current != null)
            {
                if (!Controller.Current.FechaCierre.HasValue || Controller.Current.FechaCierre.Value.Date == new DateTime(1900, 1, 1))
                {
                    return Security.Current != null;
                }
            }
            return false;
        }


        public ICommand InMoneyCommand
        {
            get
            {
                if (_inMoneyCommand == null)
                {
                    _inMoneyCommand = new DelegateCommandAsyncCanExecute(this.InMoneyCommandExecute, this.InMoneyCommandCanExecute);
                }

                return _inMoneyCommand;
            }
        }


        /// <summary>
        /// Same dialog as OutMoneyCommandExecute, opened with false for the other direction,
        /// followed by the same refresh.
        /// </summary>
        void InMoneyCommandExecute()
        {
            new CajaMovimiento(false).CustomShowDialog();
            GotoCurrentCommandExecute();
        }


        /// <summary>
        /// Same open-register-and-logged-in rule as OutMoneyCommandCanExecute: a FechaCierre whose
        /// date part is the placeholder still counts as open.
        /// </summary>
        Boolean InMoneyCommandCanExecute()
        {
            if (Controller.Current != null)
            {
                if (!Controller.Current.FechaCierre.HasValue || Controller.Current.FechaCierre.Value.Date == new DateTime(1900, 1, 1))
                {
                    return Security.Current != null;
                }
            }
            return false;
        }


        /// <summary>
        /// Gets the CloseCashDeskCommand.
        /// </summary>
        public ICommand CloseCashDeskCommand
        {
            get
            {
                if (_closeCashDeskCommand == null)
                {
                    _closeCashDeskCommand = new DelegateCommandAsyncCanExecute(this.CloseCashDeskCommandExecute, this.CloseCashDeskCommandCanExecute);
                }

                return _closeCashDeskCommand;
            }
        }


        /// <summary>
        /// Method to invoke when the Command is executed.
        /// </summary>
        void CloseCashDeskCommandExecute()
        {
            // Closing is refused while the sales screen still holds tickets, so no pending sale is
            // left outside the register being closed.
            if (TicketManager.Current.Tickets.Count == 0)
            {
                // Reads the latest history record for this cash desk to check that its start time
                // is not later than the machine clock.
                CajaHistoricoRow hist = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
                // A start time equal to or after now means the clock is behind the opening time,
                // and closing would record a close earlier than the open, so an error is shown
                // instead.
                if (hist.FechaInicio >= DateTime.Now)
                {
                    MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorCierreCajaFecha1 + Environment.NewLine +
                                 Pridabex.Windows.Localization.TextResources.ErrorCierreCajaFecha2, "Pridabex");
                    return;
                }

                // Opens the closing dialog for the cash desk's key, then refreshes the view to
                // show the result.
                new CajaCierre(CajaManager.Current.Key).CustomShowDialog();
                GotoCurrentCommandExecute();
            }
            else
            {
                //Existen tickets en pantalla de venta
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorCierreCajaTickets, "Pridabex");
                return;
            }
        }


        /// <summary>
        /// Method to check whether the Command can be executed.
        /// </summary>
        Boolean CloseCashDeskCommandCanExecute()
        {
            // Mirrors the open-register rule used by the money commands: the register can be
            // closed only while it counts as open and a user is logged in.
            if (Controller.Current != null)
            {
                if (!Controller.Current.FechaCierre.HasValue || Controller.Current.FechaCierre.Value.Date == new DateTime(1900, 1, 1))
                {
                    return Security.Current != null;
                }
            }
            return false;
        }


        /// <summary>
        /// Gets the OpenCashDeskCommand.
        /// </summary>
        public ICommand OpenCashDeskCommand
        {
            get
            {
                if (_openCashDeskCommand == null)
                {
                    _openCashDeskCommand = new DelegateCommandAsyncCanExecute(this.OpenCashDeskCommandExecute, this.OpenCashDeskCommandCanExecute);
                }

                return _openCashDeskCommand;
            }
        }


        /// <summary>
        /// Method to invoke when the Command is executed.
        /// </summary>
        void OpenCashDeskCommandExecute()
        {
            // The opening dialog does the work; the refresh afterwards lets the other commands
            // re-evaluate against the newly opened register.
            new CajaApertura().CustomShowDialog();
            GotoCurrentCommandExecute();
        }


        /// <summary>
        /// Method to check whether the Command can be executed.
        /// </summary>
        Boolean OpenCashDeskCommandCanExecute()
        {
            // The inverse of the close rule: with a logged-in user, opening is allowed when there
            // is no register, or when the register has a real closing date whose date part is not
            // the placeholder. A record closed with a real date enables this command, while one
            // holding the placeholder disables it because it still counts as open.
            if (Security.Current != null)
            {
                if (Controller.Current == null)
                {
                    return true;
                }
                else if (Controller.Current.FechaCierre.HasValue && Controller.Current.FechaCierre.Value.Date != new DateTime(1900, 1, 1))
                {
                    return true;
                }
            }
            return false;
        }


        public ICommand TicketHistoryCommand
        {
            get
            {
                if (_ticketHistoryCommand == null)
                {
                    _ticketHistoryCommand = new DelegateCommandAsyncCanExecute(this.TicketHistoryCommandExecute, this.TicketHistoryCommandCanExecute);
                }

                return _ticketHistoryCommand;
            }
        }


        void TicketHistoryCommandExecute()
        {
            // With a history record selected, its tickets are shown in a dialog; otherwise the
            // ticket manager shows the history for the current session.
            if (Controller.CurrentSearch != null)
            {
                new HistoricoTickets(Controller.CurrentSearch.CajaHistorico).CustomShowDialog();
            }
            else
            {
                TicketManager.Current.HistorialTickets();
            }
        }


        /// <summary>
        /// Runs a service query every time the command's state is checked, and enables the command
        /// only if the chosen range holds at least one ticket.
        /// </summary>
        Boolean TicketHistoryCommandCanExecute()
        {
            if (Controller.CurrentSearch != null)
            {
                // The selected record's start and close dates bound the query; a null FechaCierre
                // is passed on as it stands.
                return Service.VentaHistory.GetTickets(CajaManager.Current.Key, null, null, Controller.CurrentSearch.FechaInicio,
                                                        Controller.CurrentSearch.FechaCierre).Count() > 0;
            }
            else
            {
                var hist = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
                // Without a selection the latest history record gives the range; if this cash desk
                // has none, the command stays disabled.
                return hist != null && Service.VentaHistory.GetTickets(CajaManager.Current.Key, null, null, hist.FechaInicio,
                                                         hist.FechaCierre).Count() > 0;
            }
        }


        public ICommand PrintReportCashDeskCommand
        {
            get
            {
                if (_printReportCashDeskCommand == null)
                {
                    _printReportCashDeskCommand = new DelegateCommand(this.PrintReportCashDeskCommandExecute, this.PrintReportCashDeskCanExecute);
                }

                return _printReportCashDeskCommand;
            }
        }


        void PrintReportCashDeskCommandExecute()
        {
            try
            {
                // The report goes to the printer configured for closings; any exception while
                // creating or printing is reported as a missing printer.
                Source.PrintInformeCaja meascript = new Source.PrintInformeCaja(Parameters.Default.ImpresoraCierre);
                if (Controller.CurrentSearch != null)
                {
                    // The selected history item is passed as a whole, together with an empty
                    // second argument.
                    meascript.Ticket(Controller.CurrentSearch, "");
                }
                else
                {
                    var lastCaja = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);
                    if (lastCaja != null)
                    {
                        // Without a selection the report is keyed by the latest record's CajaID;
                        // if there is no such record, nothing is printed.
                        CajaRowKey key = new CajaRowKey();
                        key.CajaID = lastCaja.CajaID;
                        meascript.Ticket(key);
                    }
                }
            }
            catch (Exception)
            {
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }


        /// <summary>
        /// Only a selected record that already has a closing date can be printed, so reports are
        /// limited to closed sessions.
        /// </summary>
        Boolean PrintReportCashDeskCanExecute()
        {
            Boolean canExecute = false;
            if (Controller.CurrentSearch != null)
            {
                if (Controller.CurrentSearch.CajaHistorico.FechaCierre.HasValue)
                {
                    canExecute = true;
                }
            }
            return canExecute;
        }


        public ICommand SendSMSCommand
        {
            get
            {
                if (_sendSmsCommand == null)
                {
                    _sendSmsCommand = new DelegateCommand(this.SendSMSCommandExecute, this.SendSMSCommandCanExecute);
                }

                return _sendSmsCommand;
            }
        }


        void SendSMSCommandExecute()
        {
            // Builds the closing summary as name-value pairs, turns them into message text through
            // the notification service, and shows it in the SMS window.
            if (Controller.CurrentSearch != null)
            {
                CajaHistoricoItem caHistorico = Controller.CurrentSearch;
                CajaInfo cajaresume = Controller.CurrentSearch.CajaResume;
                var dictionary = new Dictionary<String, String>();
                // Times are written day-first with seconds; a record without a closing date gets
                // an empty string for fechaCierre.
                dictionary.Add("fechaInicio", caHistorico.FechaInicio.ToString("dd/MM/yyyy, HH:mm:ss"));
                dictionary.Add("fechaCierre", caHistorico.FechaCierre.HasValue ? 
                                        caHistorico.FechaCierre.Value.ToString("dd/MM/yyyy, HH:mm:ss") : string.Empty);
                String simbol = RegionInfo.CurrentRegion.ISOCurrencySymbol;
                // Amounts use two decimals under the current culture, so 1234.5 becomes "1234.50",
                // or "1234,50" where the decimal separator is a comma.
                dictionary.Add("totalCaja", string.Format("{0:f2}", cajaresume.TotalCaja));
                dictionary.Add("efectivoVentas", string.Format("{0:f2}", cajaresume.TotalEfectivo));
                dictionary.Add("entregaCuenta", string.Format("{0:f2}", cajaresume.TotalEntregaCuentaEfectivo));
                dictionary.Add("movCaja", string.Format("{0:f2}", cajaresume.TotalIngresoRetiradaEfectivo));
                dictionary.Add("totalVentas", string.Format("{0:f2}", cajaresume.TotalVentas));
                dictionary.Add("efectivo", string.Format("{0:f2}", cajaresume.TotalEfectivo));
                dictionary.Add("tarjeta", string.Format("{0:f2}", cajaresume.TotalTarjeta));
                dictionary.Add("aCredito", string.Format("{0:f2}", cajaresume.TotalSaldos));
                dictionary.Add("invitaciones", string.Format("{0:f2}", cajaresume.TotalInvitaciones));
                // Points and ticket counts are written with plain ToString, with no fixed number
                // of decimals.
                dictionary.Add("puntos", cajaresume.TotalPuntos.ToString());
                dictionary.Add("numTickets", cajaresume.NumTicket.ToString());
                dictionary.Add("numTicketsC", cajaresume.NumTicketCancelados.ToString());
                dictionary.Add("vProd", string.Format("{0:f2}", cajaresume.TotalProductos));
                dictionary.Add("vServ", string.Format("{0:f2}", cajaresume.TotalServicios));
                dictionary.Add("vBono", string.Format("{0:f2}", cajaresume.TotalBonos));
                // The dictionary keys are the names the CierreCaja resource expects; renaming a
                // key here changes what that template receives.
                String caja = Service.Notification.CreateNotificationFromXsl(dictionary, Pridabex.Windows.Properties.Resources.CierreCaja);

                // Opened with no preset recipient; the message is read-only so the summary cannot
                // be edited, and focus goes to the recipient box.
                EnvioSMS envioSMS = new EnvioSMS("", null);
                envioSMS.txtMensaje.Text = caja;
                envioSMS.txtMensaje.IsReadOnly = true;
                envioSMS.txtDestinatario.Focus();
                envioSMS.CustomShowDialog();
            }
        }


        /// <summary>
        /// Same rule as the report command: a selected record that has a closing date.
        /// </summary>
        Boolean SendSMSCommandCanExecute()
        {
            Boolean canExecute = false;
            if (Controller.CurrentSearch != null)
            {
                if (Controller.CurrentSearch.CajaHistorico.FechaCierre.HasValue)
                {
                    canExecute = true;
                }
            }

            return canExecute;
        }


        public ICommand SendEmailCajaCommand
        {
            get
            {
                if (_sendEmailCajaCommand == null)
                {
                    _sendEmailCajaCommand = new DelegateCommand(this.SendEmailCajaCommandExecute, this.SendEmailCajaCommandCanExecute);
                }

                return _sendEmailCajaCommand;
            }
        }


        void SendEmailCajaCommandExecute()
        {           
            // The service call runs only after the user confirms, and on a background thread so
            // the UI stays responsive while the email is sent.
            if (Controller.CurrentSearch != null &&
                MessageBoxPridaBex.Show("¿Realmente quiere enviar por correo los datos seleccionados?", "Pridabex",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // The record is read once on the UI thread; the worker uses this captured
                // reference even if the selection changes while it runs.
                CajaHistoricoRow histItem = Controller.CurrentSearch.CajaHistorico;
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += ((sender, e) =>
                {
                    try
                    {
                        Service.Venta.SendEmailCaja(histItem);
                    }
                    catch
                    {
                        // Setting Cancel makes the completion handler skip its success message,
                        // and the error box is marshalled to the UI dispatcher because DoWork runs
                        // off the UI thread.
                        e.Cancel = true;
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            MessageBoxPridaBex.Show(string.Format(Pridabex.Windows.Localization.TextResources.EmailError), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }));
                    }
                });
                backgroundWorker.RunWorkerCompleted += ((sendere, ee) =>
                {
                    // The success message appears only when the send neither failed nor was marked
                    // cancelled by the catch above.
                    if (!ee.Cancelled && ee.Error == null)
                    {
                        MessageBoxPridaBex.Show(string.Format("Se han enviado el mensaje correctamente"), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                });
                backgroundWorker.RunWorkerAsync();
            }
        }


        /// <summary>
        /// Also requires a configured user mail address; an empty UserMail disables sending.
        /// </summary>
        Boolean SendEmailCajaCommandCanExecute()
        {
            Boolean canExecute = false;
            if (Controller.CurrentSearch != null)
            {
                if ((Controller.CurrentSearch.CajaHistorico.FechaCierre.HasValue) && Parameters.Default.UserMail != "")
                {
                    canExecute = true;
                }
            }

            return canExecute;
        }


        #region Print All Tickets

        /// <summary>
        /// Gets the PrintAllTicketsCommand.
        /// </summary>
        public ICommand PrintAllTicketsCommand
        {
            get
            {
                if (_printAllTicketsCommand == null)
                {
                    _printAllTicketsCommand = new DelegateCommand(this.PrintAllTicketsCommandExecute, this.PrintAllTicketsCommandCanExecute);
                }

                return _printAllTicketsCommand;
            }
        }


        void PrintAllTicketsCommandExecute()
        {
            // After confirmation, this command's handlers are attached to the shared worker for
            // this one run, so the other print-all command's DoWork does not fire with it.
            if (Controller.CurrentSearch != null &&
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.QuestionPrintAllTicket, "Pridabex",
                   MessageBoxButtons.YesNo, MessageBoxIcon.Information) == MessageBoxResult.Yes)
            {
                //Print All Tickets
                _printAllWorker.DoWork += _printAllWorker_DoWork;
                _printAllWorker.RunWorkerCompleted += _printAllWorker_RunWorkerCompleted;
                _printAllWorker.RunWorkerAsync(Controller.CurrentSearch.CajaHistorico);
                // Raised after RunWorkerAsync so IsBusy is already true and both print-all
                // commands are shown as disabled.
                _printAllTicketsCommand.RaiseCanExecuteChanged();
                _printAllTicketsAllCashdeskCommand.RaiseCanExecuteChanged();
            }
        }


        /// <summary>
        /// Method to check whether the Command can be executed.
        /// </summary>
        Boolean PrintAllTicketsCommandCanExecute()
        {
            // Disabled while either bulk print is running, and otherwise only for a selected
            // record that has a closing date.
            Boolean canExecute = false;
            if (!_printAllWorker.IsBusy)
            {
                if (Controller.CurrentSearch != null)
                {
                    if (Controller.CurrentSearch.CajaHistorico.FechaCierre.HasValue)
                    {
                        canExecute = true;
                    }
                }
            }

            return canExecute;
        }


        /// <summary>
        /// Detaches both handlers so the next run, of either print-all command, starts with only
        /// its own handlers. The worker no longer reports busy here, so raising the commands
        /// re-enables them.
        /// </summary>
        void _printAllWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _printAllWorker.DoWork -= _printAllWorker_DoWork;
            _printAllWorker.RunWorkerCompleted -= _printAllWorker_RunWorkerCompleted;
            _printAllTicketsCommand.RaiseCanExecuteChanged();
            _printAllTicketsAllCashdeskCommand.RaiseCanExecuteChanged();
            // Any exception thrown in DoWork, including one from printing, arrives here as e.Error
            // and is reported as a missing printer.
            if (e.Error != null)
            {
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }


        void _printAllWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker backgroundWorker = sender as BackgroundWorker;

            // The argument is the CajaHistoricoRow passed to RunWorkerAsync; if it is not one, the
            // loop is skipped and an empty list is printed.
            CajaHistoricoRow cajaHistorico = e.Argument as CajaHistoricoRow;
            Int32 cnt = 0;
            List<TicketItem> tickets = new List<TicketItem>();
            if (cajaHistorico != null)
            {
                // Takes this cash desk's tickets in the record's date range, keeps only those that
                // are closed and not cancelled, and orders them by time so they print in sale
                // order.
                var ticketsCaja = Service.VentaHistory.GetTickets(CajaManager.Current.Key, null, null, cajaHistorico.FechaInicio, cajaHistorico.FechaCierre).ToList().
                    Where(ch => ch.Cancelado == false && ch.Cerrado).OrderBy(t => t.FechaHora);

                foreach (TicketRow ticket in ticketsCaja)
                {
                    // Stops collecting tickets once cancellation is requested and marks the run
                    // cancelled; the tickets gathered so far are still printed below.
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    // The history rows are re-read as full tickets by ID so that each printed
                    // ticket has its complete contents.
                    TicketItem ticketItem = new TicketItem(Service.Venta.GetTicket(
                        new ixsaNex.Pridabex.Data.Entities.TicketRowKey() { TicketID = ticket.TicketID }), null);
                    tickets.Add(ticketItem);
                    cnt++;
                }
            }

            // All tickets go to the printer in one call once the list is built.
            Source.Print print = new Source.Print();
            print.Ticket(tickets, 0);
        }
        #endregion

        #region Print All Tickets All Cashdesk

        /// <summary>
        /// Gets the PrintAllTicketsAllCashdeskCommand.
        /// </summary>
        public ICommand PrintAllTicketsAllCashdeskCommand
        {
            get
            {
                if (_printAllTicketsAllCashdeskCommand == null)
                {
                    _printAllTicketsAllCashdeskCommand = new DelegateCommand(this.PrintAllTicketsAllCashdeskCommandExecute, 
                                                                                this.PrintAllTicketsAllCashdeskCommandCanExecute);
                }

                return _printAllTicketsAllCashdeskCommand;
            }
        }

        /// <summary>
        /// Method to invoke when the Command is executed.
        /// </summary>
        void PrintAllTicketsAllCashdeskCommandExecute()
        {
            // Works like PrintAllTicketsCommandExecute, but attaches the all-cash-desk handlers
            // and passes the search date range instead of the selected record.
            if (Controller.CurrentSearch != null &&
              MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.QuestionPrintAllTicketAllCashdesk, "Pridabex",
                 MessageBoxButtons.YesNo, MessageBoxIcon.Information) == MessageBoxResult.Yes)
            {
                //Print All Tickets
                _printAllWorker.DoWork += printAllTicketsAllCashdeskWorker_DoWork;
                _printAllWorker.RunWorkerCompleted += _printAllTicketsAllCashdeskWorker_RunWorkerCompleted;
                PrintAllParams pp = new PrintAllParams();
                // The range comes from the screen's search fields, not from the selected record,
                // so it can cover several sessions.
                pp.InitialDate = (Controller.SearchParams as CajaSearchParams).FechaInicial;
                pp.FinishDate = (Controller.SearchParams as CajaSearchParams).FechaFinal;
                _printAllWorker.RunWorkerAsync(pp);
                _printAllTicketsCommand.RaiseCanExecuteChanged();
                _printAllTicketsAllCashdeskCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Method to check whether the Command can be executed.
        /// </summary>
        Boolean PrintAllTicketsAllCashdeskCommandCanExecute()
        {
            // Unlike the single-desk command, this does not require the selection to have a
            // closing date; it needs only an idle worker and a selected record.
            Boolean canExecute = false;
            if (!_printAllWorker.IsBusy)
            {
                if (Controller.CurrentSearch != null)
                {
                    canExecute = true;
                }
            }

            return canExecute;
        }


        /// <summary>
        /// Same cleanup as the single-desk completion handler, but it removes this command's pair
        /// of handlers.
        /// </summary>
        void _printAllTicketsAllCashdeskWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _printAllWorker.DoWork -= printAllTicketsAllCashdeskWorker_DoWork;
            _printAllWorker.RunWorkerCompleted -= _printAllTicketsAllCashdeskWorker_RunWorkerCompleted;
            _printAllTicketsCommand.RaiseCanExecuteChanged();
            _printAllTicketsAllCashdeskCommand.RaiseCanExecuteChanged();
            if (e.Error != null)
            {
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }


        void printAllTicketsAllCashdeskWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker backgroundWorker = sender as BackgroundWorker;

            PrintAllParams pp = e.Argument as PrintAllParams;
            Int32 cnt = 0;
            List<TicketItem> tickets = new List<TicketItem>();

            // This GetTickets overload takes no cash desk key, so tickets from every cash desk in
            // the range are collected, filtered to closed and not cancelled, and ordered by time.
            var ticketsCaja = Service.VentaHistory.GetTickets(null, null, pp.InitialDate, pp.FinishDate).ToList().
                Where(ch => ch.Cancelado == false && ch.Cerrado).OrderBy(t => t.FechaHora);

            foreach (TicketRow ticket in ticketsCaja)
            {
                // On cancellation the loop stops and the partial list is printed, as in the
                // single-desk worker.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                TicketItem ticketItem = new TicketItem(Service.Venta.GetTicket(
                    new ixsaNex.Pridabex.Data.Entities.TicketRowKey() { TicketID = ticket.TicketID }), null);
                tickets.Add(ticketItem);
                cnt++;
            }

            Source.Print print = new Source.Print();
            print.Ticket(tickets, 0);
        }

        /// <summary>
        /// Carries the start and end of the search range to the worker as its single argument.
        /// </summary>
        class PrintAllParams
        {
            public DateTime InitialDate { get; set; }
            public DateTime FinishDate { get; set; }

        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// The base commands are refreshed first, then each command in this class, so bound
        /// controls re-query their enabled state after the controller's state changes.
        /// </summary>
        public override void RaiseCanExecutedChanged()
        {
            base.RaiseCanExecutedChanged();

            _closeCashDeskCommand.RaiseCanExecuteChanged();
            _gotoCurrentCommand.RaiseCanExecuteChanged();
            _inMoneyCommand.RaiseCanExecuteChanged();
            _openCashDeskCommand.RaiseCanExecuteChanged();
            _openCashDrawerCommand.RaiseCanExecuteChanged();
            _outMoneyCommand.RaiseCanExecuteChanged();
            _printReportCashDeskCommand.RaiseCanExecuteChanged();
            _sendSmsCommand.RaiseCanExecuteChanged();
            _sendEmailCajaCommand.RaiseCanExecuteChanged();
            _ticketHistoryCommand.RaiseCanExecuteChanged();
            _printAllTicketsCommand.RaiseCanExecuteChanged();
            _printAllTicketsAllCashdeskCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
