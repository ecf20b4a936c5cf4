/*
 * Drives a read-only cash-register screen for the register in CajaManager.Current. It lists cash
 * states for that register filtered by the date range and employee in _params, and shows the
 * cash-history period of the selected row in the detail panel. Two items are kept apart:
 * _cajaHistItem follows the search selection, and _currentCajaHistorico is the latest period for
 * the register. RefreshCurrent compares them so the detail is refreshed only when the selected
 * period is the latest one. Several methods use _detailContent and _params directly, so
 * DetailContent and SearchParams must have been read once before they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Controller.ToolCommand;
using Pridabex.Windows.Data;
using Pridabex.Windows.Source;
using Pridabex.Windows.Controller.SearchParam;

namespace Pridabex.Windows.Controller
{
    class CajaController : EditBaseController
    {
        #region Campos
        /// <summary>
        /// Built lazily by DetailContent, so its handlers are attached only once.
        /// </summary>
        private Caja _detailContent;
        private CajaSearchParams _params;
        /// <summary>
        /// Period picked from the search results; null when nothing is selected.
        /// </summary>
        private CajaHistoricoItem _cajaHistItem;
        /// <summary>
        /// Latest period of the current register, reloaded by RefreshCurrent.
        /// </summary>
        private CajaHistoricoItem _currentCajaHistorico;
        #endregion

        #region Propiedades
        /// <summary>
        /// The screen only queries cash states, so new and delete are turned off.
        /// </summary>
        public override bool AllowNew => false;
        public override bool AllowDelete => false;
        public CajaHistoricoItem CurrentSearch => _cajaHistItem;
        /// <summary>
        /// Loaded on first read; if the register has no history it stays null and the load is
        /// retried on every read.
        /// </summary>
        public CajaHistoricoItem Current
        {
            get
            {
                if (_currentCajaHistorico == null)
                    RefreshCurrent();

                return _currentCajaHistorico;
            }
        }

        public void RefreshCurrent()
        {
            // When the service returns null, nothing below runs and any earlier value is kept.
            CajaHistoricoRow currentUltimaCajaHist = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);

            if (currentUltimaCajaHist != null)
            {
                // The same item is reused and only its ID is replaced on later refreshes.
                if (_currentCajaHistorico == null)
                    _currentCajaHistorico = new CajaHistoricoItem();

                _currentCajaHistorico.CajaHistoricoID = currentUltimaCajaHist.CajaHistoricoID;

                // The query item is refreshed only when the period selected in the search is the
                // latest one.
                if (_cajaHistItem != null && _cajaHistItem.CajaHistoricoID == _currentCajaHistorico.CajaHistoricoID)
                {
                    _cajaHistItem.Refresh(); // actualiza el item de consulta del historico actual;
                    enableControls(true); // habilita el formulario de consulta
                }
                else
                {
                    enableControls(false); // Deshabilitando el formulario de consulta de caja cuando necesita ser actualizado      
                }
            }  
        }
        #endregion

        #region Override EditBaseController
        protected override void OnInit(Dictionary<string, object> data)
        {
            // Loads the latest period first so its start date can become the default start of the
            // search before base.OnInit runs.
            RefreshCurrent();

            if (_currentCajaHistorico != null)
                ((CajaSearchParams)SearchParams).FechaInicial = _currentCajaHistorico.CajaHistorico.FechaInicio.Date;

            base.OnInit(data);
            Expand();
        }

        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);

            RefreshCurrent();

            if (_cajaHistItem != null)
            {
                _cajaHistItem.Refresh();
                enableControls(true);
            }
            else
                enableControls(false);

            Expand();

            // Reads _detailContent directly, so DetailContent must already have been built.
            _detailContent.tbiEmpleados.Visibility = TbiEmployeesDisable();
        }

        protected override Control DetailContent
        {
            get
            {
                if (_detailContent == null)
                {
                    _detailContent = new Caja(this);

                    // Hides the register group and shifts the other groups up to fill the space.
                    _detailContent.gbCaja.Visibility = Visibility.Collapsed;
                    _detailContent.gbInicio.Margin = new Thickness(8, 20, 0, 0);
                    _detailContent.gbCierre.Margin = new Thickness(8, 160, 0, 0);
                    _detailContent.gbTotales.Margin = new Thickness(8, -250, 0, 20);
                    _detailContent.gbTotales.Height = 250;

                    _detailContent.lstOperaciones.Margin = new Thickness(-1, 00, 0, 0);
                    _detailContent.lstOperaciones.Height = 220;

                    // AddHandler on ButtonBase.ClickEvent catches clicks that bubble up from
                    // buttons inside the list items, which OnClickEvent then sends by the button's
                    // Tag.
                    _detailContent.lstTickets.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnClickEvent));
                    _detailContent.lstMovimientosTarjeta.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnClickEvent));
                    _detailContent.listApertCajon.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnClickEvent));
                    _detailContent.tbtTodos.Checked += TbtTicketsChecked;
                    _detailContent.tbtVendidos.Checked += TbtTicketsChecked;
                    _detailContent.tbtCancelados.Checked += TbtTicketsChecked;

                    _detailContent.tbiEmpleados.Visibility = TbiEmployeesDisable();

                    var form = Content as FormBase;
                    if (form != null)
                        form.lvResult.ItemContainerStyleSelector = CajaSelectorEstilo;
                }

                return _detailContent;
            }
        }

        /// <summary>
        /// Hides the employee tab when the user is an employee whose profile is not Gerente,
        /// Encargado or EmpleadoControlCaja; a user with no EmpleadoID always sees it.
        /// </summary>
        private Visibility TbiEmployeesDisable()
        {
            if (Security.Current.EmpleadoID != null
                && Security.CurrentProfile != SecurityProfile.Gerente
                && Security.CurrentProfile != SecurityProfile.Encargado
                && Security.CurrentProfile != SecurityProfile.EmpleadoControlCaja)
            {
                return Visibility.Collapsed;
            }
            else
                return Visibility.Visible;
        }

        private static void enableControls(bool enable)
        {


        }

        /// <summary>
        /// Makes the three ticket toggles act as one choice and sets the ticket filter. Only
        /// Checked is handled, so setting the other buttons to false does not call back into this
        /// method. With no period selected it returns before doing anything.
        /// </summary>
        private void TbtTicketsChecked(object sender, RoutedEventArgs e)
        {
            if (_cajaHistItem == null) return;

            var tb = (ToggleButton)sender;
            if (tb != null)
            {
                switch (tb.Name)
                {
                    case "tbtTodos":
                        _detailContent.tbtVendidos.IsChecked = false;
                        _detailContent.tbtCancelados.IsChecked = false;
                        _cajaHistItem.TicketFilterMode = CajaHistoricoItem.TicketFilterModes.All;
                        break;

                    case "tbtVendidos":
                        _detailContent.tbtTodos.IsChecked = false;
                        _detailContent.tbtCancelados.IsChecked = false;
                        _cajaHistItem.TicketFilterMode = CajaHistoricoItem.TicketFilterModes.Sell;
                        break;

                    case "tbtCancelados":
                        _detailContent.tbtTodos.IsChecked = false;
                        _detailContent.tbtVendidos.IsChecked = false;
                        _cajaHistItem.TicketFilterMode = CajaHistoricoItem.TicketFilterModes.Cancelled;
                        break;

                    default:
                        break;
                }
            }
        }

        public override SearchParams SearchParams
        {
            get
            {
                // The default range runs from 30 days ago to the start of tomorrow. For example,
                // on 10 March it runs from 8 February 00:00 to 11 March 00:00, with no employee
                // filter.
                if (_params == null)
                    _params = new CajaSearchParams()
                    {
                        FechaInicial = DateTime.Now.Date.AddDays(-30),
                        FechaFinal = DateTime.Now.Date.AddDays(1),
                        EmpleadoID = Guid.Empty
                    };

                return _params;
            }
        }

        protected override ToolCommandsEditBase OnCreateToolCommands()
        {
            return new CajaToolCommands(this);
        }

        /// <summary>
        /// Uses _params directly, so the SearchParams getter must have created it first.
        /// </summary>
        protected override IList OnExecSearch()
        {
            var emple = new EmpleadoRowKey { EmpleadoID = _params.EmpleadoID };
            return Service.Venta.GetCajaEstado(CajaManager.Current.Key, emple, _params.FechaInicial, _params.FechaFinal.AjustarFecha());
        }

        /// <summary>
        /// Loads the period for the selected row into the detail panel, and skips the load when
        /// that period is already shown.
        /// </summary>
        protected override void OnSearchCurrentChanged(object current)
        {
            if (current != null)
            {
                var estado = current as CajaEstado;
                CajaHistoricoRowKey cajahist = null;

                if (_cajaHistItem != null)
                {
                    if (estado.CajaHistoricoID == _cajaHistItem.CajaHistorico.CajaHistoricoID) return;

                    // A row with no period ID that falls inside the shown period belongs to it.
                    // For example, with a period opened at 09:00 and not yet closed, a row at
                    // 11:30 returns here and no lookup is done.
                    if (estado.CajaHistoricoID == 0
                        && estado.Fecha > _cajaHistItem.FechaInicio
                        && (_cajaHistItem.FechaCierre == null
                        || _cajaHistItem.FechaCierre > estado.Fecha))
                    {
                        return;
                    }

                    enableControls(true);
                }
                else enableControls(false);

                // A row with no period ID is matched to a period by its date through the service;
                // a row with an ID uses it as it is.
                if (estado.CajaHistoricoID == 0)
                {
                    if (estado.Fecha != null)
                        cajahist = Service.Venta.GetCajaHistoricoByFecha(CajaManager.Current.Key, estado.Fecha.Value);

                    if (_cajaHistItem != null && cajahist != null && _cajaHistItem.CajaHistorico.CajaHistoricoID == cajahist.CajaHistoricoID) return;
                }
                else
                {
                    cajahist = new CajaHistoricoRowKey { CajaHistoricoID = estado.CajaHistoricoID };
                }

                if (_cajaHistItem == null)
                    _cajaHistItem = new CajaHistoricoItem();

                // If the date lookup finds no period, the item keeps its previous ID but is still
                // bound below.
                if (cajahist != null)
                    _cajaHistItem.CajaHistoricoID = cajahist.CajaHistoricoID;

                _detailContent.grCajaInfo.DataContext = _cajaHistItem;
                                                   
            }
            else
            {
                // Clearing the selection also clears the panel's binding.
                _cajaHistItem = null;
                _detailContent.grCajaInfo.DataContext = _cajaHistItem;
            }
        }

        /// <summary>
        /// Points the search at the latest period, using its start date and the employee who opened
        /// it. The search itself is not run here; only the tool commands are told to re-check
        /// whether they can execute.
        /// </summary>
        public void ShowEstadoActualCaja()
        {
            RefreshCurrent();

            if (_currentCajaHistorico != null)
            {
                _params.FechaInicial = _currentCajaHistorico.CajaHistorico.FechaInicio.Date;
                _params.EmpleadoID = _currentCajaHistorico.CajaHistorico.EmpleadoInicioID;
            }

            ToolCommands.RaiseCanExecutedChanged();
        }

        /// <summary>
        /// A new selector is created on every read.
        /// </summary>
        private static StyleSelector CajaSelectorEstilo => new CajaStyleSelector();

        #endregion

        /// <summary>
        /// A card movement opens a dialog chosen by its Origen: "Pago Saldo" opens the balance
        /// history for its date and "Pago Ticket" opens its ticket. Any other origin does nothing.
        /// A Tag holding an int is treated as a ticket ID.
        /// </summary>
        private static void OnClickEvent(object sender, RoutedEventArgs e)
        {
            var bt = e.OriginalSource as Button;

            if (bt != null)
            {
                var movTarj = bt.Tag as CajaMovimientoTarjeta;
                if (movTarj != null)
                {
                    switch (movTarj.Origen)
                    {
                        case "Pago Saldo":
                            new HistorialMovsSaldo(movTarj.Fecha).CustomShowDialog();
                            break;
                        case "Pago Ticket":
                            new TicketCliente(new TicketRowKey { TicketID = movTarj.TicketID }).CustomShowDialog();
                            break;
                    }
                }
                else
                {
                    var ticket = bt.Tag as int?;
                    if (ticket != null)
                        new TicketCliente(new TicketRowKey { TicketID = ticket.Value }).CustomShowDialog();
                }
            }
        }
    }
}
