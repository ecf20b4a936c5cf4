/*
 * Runs the invoice screen. It searches saved invoices by name, tax id, code and date range, and
 * shows the selected invoice in a detail view. It can also start a new invoice when the activation
 * data carries a client or ticket id, validates it, and saves it. The detail view and the search
 * parameters are created on first access. OnInit, OnActivate, OnExecSearch and RefreshFactura use
 * `_detailContent` and `_params` directly, so the `DetailContent` and `SearchParams` getters must
 * run first. `_current` is the shared state: it is always what `grdFactura` is bound to, and
 * selection changes, inserts and saves all replace it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pridabex.Biz.Logging;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Controller.ToolCommand;
using Pridabex.Windows.Input;
using Pridabex.Windows.Source;
using System.Windows.Documents;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Controller
{
    internal class FacturaController : EditBaseController
    {
        private readonly ClienteRowKey _clienteKey = new ClienteRowKey();
        private readonly EmpleadoRowKey _empladoKey = new EmpleadoRowKey();
        /// <summary>
        /// Invoice being shown or built, and always the DataContext of `grdFactura`; null when no
        /// search row is selected.
        /// </summary>
        private FacturaItem _current;
        private FacturaView _detailContent;
        private FacturaSearchParams _params;

        public FacturaItem Current
        {
            get { return _current; }
            set { _current = value; }
        }

        /// <summary>
        /// Returning false turns off the base controller's generic new action; here a new invoice
        /// starts only from activation data with a "clienteID" or "ticketID" key.
        /// </summary>
        public override bool AllowNew
        {
            get { return false; }
        }

        public override bool AllowDelete
        {
            get { return false; }
        }

        /// <summary>
        /// With false, selection changes go through the synchronous OnSearchCurrentChanged, and the
        /// async variant below only returns a null result.
        /// </summary>
        public override bool RefreshCurrentAsync
        {
            get { return false; }
        }

        protected override Control DetailContent
        {
            get
            {
                // Built once; command bindings are added only on this first creation, so they are
                // not registered twice.
                if (_detailContent == null)
                {
                    _detailContent = new FacturaView(this);
                    InitCommandBinding();
                }
                return _detailContent;
            }
        }

        public override SearchParams SearchParams
        {
            get
            {
                // On first access, the date range is reset around the current date; DoInsert later
                // resets it to the saved invoice's date.
                if (_params == null) 
                {
                    _params = new FacturaSearchParams();
                    _params.ResetToDate(DateTime.Now);
                }

                return _params;
            }
        }

        /// <summary>
        /// Passes every filter field to the sales service and returns its result list as the search
        /// results.
        /// </summary>
        protected override System.Collections.IList OnExecSearch()
        {
            return Service.Venta.SearchFactura(_params.Nombre,
                                            _params.Nif,
                                            _params.FacturaCode,
                                            _params.FechaInicial,
                                            _params.FechaFinal);
        }

        protected override void OnInit(System.Collections.Generic.Dictionary<string, object> data)
        {
            base.OnInit(data);

            if (data == null) return;
            // Without a client or ticket key, only the base initialisation runs and nothing is put
            // into insert mode.
            if (!data.ContainsKey("clienteID") && !data.ContainsKey("ticketID")) return;

            InitInsert();
            InitFactura(data);
            // Se ha solicitado una nueva factura a partir de un ticket
            _detailContent.grdFactura.DataContext = _current;
            _detailContent.grdFactura.IsEnabled = true;

            // A loaded item gets its command bindings reset. With no item, the date picker is
            // collapsed rather than hidden, because the DataForm does not behave correctly with
            // Hidden.
            if (_current != null)
            {
                _current.ResetCommandBinding();
            }
            else
            {
                // Usar el visibility collapsed para que no aparezca en el dataContext,
                // con la propiedad Hidden no funciona correctamente el Dataform
                _detailContent.dtFecha.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnActivate(System.Collections.Generic.Dictionary<string, object> data)
        {
            base.OnActivate(data);

            // Without creation keys, this only rebinds the grid to the existing `_current`. With a
            // key, it takes the same insert path as OnInit.
            if (data == null || (!data.ContainsKey("clienteID") && !data.ContainsKey("ticketID")))
            {
                _detailContent.grdFactura.DataContext = _current;
            }
            else
            {
                InitInsert();
                InitFactura(data);
                // Se ha solicitado una nueva factura a partir de un ticket
                _detailContent.grdFactura.DataContext = _current;
                _detailContent.grdFactura.IsEnabled = true;
            }

            if (_current != null)
            {
                _current.ResetCommandBinding();
            }
            else
            {
                // Usar el visibility collapsed para que no aparezca en el dataContext,
                // con la propiedad Hidden no funciona correctamente el Dataform
                _detailContent.dtFecha.Visibility = Visibility.Collapsed;
            }

            // Makes the toolbar re-query its commands, since insert state and the current item may
            // have changed.
            ToolCommands.RaiseCanExecutedChanged();
        }

        protected override void OnSearchCurrentChanged(object current)
        {
            RefreshFactura(current);
        }

        protected override object OnLocalizarRegistro(System.Collections.IList view)
        {
            if (_current != null)
            {
                // Expects `view` to be a `List<FacturaSearchResult>` and returns the row whose
                // FacturaID matches the current invoice, or null if none matches.
                return (view as System.Collections.Generic.List<FacturaSearchResult>).FirstOrDefault(item => item.FacturaID == _current.FacturaID);
            }
            return null;
        }

        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;
        }

        protected override void InitDataControls()
        {
            RegisterDataControl(_detailContent.dtFecha);
        }

        protected override ToolCommandsEditBase OnCreateToolCommands()
        {
            return new FacturaToolCommands(this);
        }

        protected override bool HasData
        {
            // True only when the invoice has at least one ticket and at least one line; AllowClose
            // uses this to decide whether to ask before leaving.
            get { return Current != null && Current.TicketsKey != null && Current.TicketsKey.Count > 0 && Current.Lineas != null && Current.Lineas.Count>0; }
        }

        /// <summary>
        /// Checks run in order, and each runs only while `result` is still true, so at most one
        /// message is shown. For example, with tickets but no lines, only the "no line" message
        /// appears and the client checks are skipped. `notificar` controls only whether messages
        /// are shown.
        /// </summary>
        protected override bool ValidateCurrent(bool notificar)
        {
            bool result = true;

            if (Current == null)
            {
                result = false;
            }
            else
            {
                if (Current.TicketsKey == null || Current.TicketsKey.Count == 0)
                {
                    result = false;
                    if (notificar)
                        MessageBoxPridaBex.Show("No se ha seleccionado ningún ticket.", "Pridabex", 
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                if (result)
                {
                    if (Current.Lineas == null || Current.Lineas.Count == 0)
                    {
                        result = false;
                        if (notificar)
                            MessageBoxPridaBex.Show("No se ha añadido ninguna linea a la factura.", "Pridabex",
                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }


                if (result && string.IsNullOrEmpty(Current.ClienteNombreApellidos))
                {
                    result = false;
                    if (notificar)
                        MessageBoxPridaBex.Show("El Cliente no tiene definido su nombre y apellidos.", "Pridabex", 
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                if (result)
                {
                    // A single empty field among address, postal code, town or province fails the
                    // check.
                    if (string.IsNullOrEmpty(Current.ClienteDomicilio) ||
                        string.IsNullOrEmpty(Current.ClienteCP) ||
                        string.IsNullOrEmpty(Current.ClientePoblacion) ||
                        string.IsNullOrEmpty(Current.ClienteProvincia))
                    {
                        result = false;
                        if (notificar)
                            MessageBoxPridaBex.Show("El cliente tiene su direción incompleta.", "Pridabex", 
                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }

                if (result && !Current.FechaHoraIsValid)
                {
                    result = false;
                    if (notificar)
                        MessageBoxPridaBex.Show(Current.Error, "Pridabex", 
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                // Checked whatever the earlier outcome, and it fails silently without a message.
                if (!Current.GuardarAdmitido)
                {
                    result = false;
                }
            }


            return result;
        }

        /// <summary>
        /// Saves the item, moves the search date range to the invoice's date, then replaces
        /// `_current` with a fresh item loaded by the saved FacturaID. Any exception is logged and
        /// turned into a false result.
        /// </summary>
        protected override bool DoInsert()
        {
            bool result = false;
            try
            {
                Current.Guardar();
                _params.ResetToDate(Current.FechaHora);
                // FacturaID is read only after Guardar has run.
                FacturaRowKey facturaKey = new FacturaRowKey { FacturaID = Current.FacturaID };
                _current = new FacturaItem(facturaKey);
                _detailContent.grdFactura.DataContext = _current;
                result = true;
            }
            catch (Exception e)
            {
                result = false;
                Logger.Instance.Error(e, "Error en salvar Factura");
            }
            return result;
        }

        public override bool AllowClose
        {
            get
            {
                bool allow = true;
                // Confirmation is asked only while adding an invoice that already has data;
                // answering No keeps the screen open. Edit mode and empty new invoices close
                // without asking.
                if (State == EditBaseControllerState.Add) 
                {
                    if ((HasData) && 
                        (MessageBoxPridaBex.Show(Localization.TextResources.QuestionLeaveInvoice, "Pridabex", 
                            System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == MessageBoxResult.No))
                        allow = false;
                }
                return allow;
            }
        }

        private void InitFactura(System.Collections.Generic.Dictionary<string, object> data)
        {
            // The casts require a boxed Guid for "clienteID" and a boxed int for "ticketID". If
            // both keys are present, the ticket-based item is built second and replaces the
            // client-based one. If neither is present, `_current` is left unchanged.
            if (data.ContainsKey("clienteID"))
            {
                Guid clienteID = (Guid)data["clienteID"];
                ClienteRowKey clienteKey = new ClienteRowKey { ClienteID = clienteID };

                _current = new FacturaItem(clienteKey);
            }
            if (data.ContainsKey("ticketID"))
            {
                int ticketID = (int)data["ticketID"];
                TicketRowKey ticketKey = new TicketRowKey { TicketID = ticketID };

                _current = new FacturaItem(ticketKey);
            }
        }

        protected void RefreshFactura(object current)
        {
            FacturaSearchResult facturaView = current as FacturaSearchResult;
            // Anything that is not a `FacturaSearchResult`, including null, clears the detail
            // view.
            if (facturaView == null)
            {
                _current = null;
                _detailContent.grdFactura.DataContext = _current;
            }
            else
            {
                // Reselecting the row already loaded keeps the existing item; a new one is built
                // only when the FacturaID differs.
                if (_current == null || _current.FacturaID != facturaView.FacturaID)
                {
                    FacturaRowKey facturaKey = new FacturaRowKey { FacturaID = facturaView.FacturaID };
                    _current = new FacturaItem(facturaKey);
                    _detailContent.grdFactura.DataContext = _current;
                }
            }
        }

        /// <summary>
        /// Both print methods need a non-null Current. Print sends the invoice straight to Print,
        /// while Print2 first lays it out as a FlowDocument through PrintFlow.
        /// </summary>
        public void Print()
        {
            Print print = new Print();
            print.Factura(Current.Factura);
        }

        public void Print2()
        {
            PrintFlow printFlow = new PrintFlow();
            FlowDocument doc = printFlow.Factura(Current.Factura);
            Print print = new Print();
            print.PrintFactura(false, doc);
        }

        #region Command bindings y handlers
        /// <summary>
        /// Bindings go on the base Content control; this is called from the DetailContent getter on
        /// first creation.
        /// </summary>
        private void InitCommandBinding() 
        {
            CommandBinding cbViewTicket = new CommandBinding(ClienteCommands.ViewTicket, ViewTicketHandler);
            Content.CommandBindings.Add(cbViewTicket);

            CommandBinding cbGoToCliente = new CommandBinding(DiaryCommands.GoToCliente, GoToClientHandler, GoToClientCanExecute);
            Content.CommandBindings.Add(cbGoToCliente);
        }

        private void ViewTicketHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is converted to the ticket id, which is then opened in a modal
            // ticket dialog.
            int ticketID = Convert.ToInt32(e.Parameter);
            TicketRowKey ticketRowKey = new TicketRowKey { TicketID = ticketID };
            new TicketCliente(ticketRowKey, false).CustomShowDialog();
        }
        
        private void GoToClientHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Navigates to the client screen, passing the invoice's client id under the
            // "clienteID" key.
            Guid clientId = Current.ClienteID;
            System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object>();
            param.Add("clienteID", clientId);
            PantallaController.Show(typeof(ClienteController), param);
        }

        private void GoToClientCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only with a current invoice whose client id is not Guid.Empty, which keeps
            // GoToClientHandler from running without a current invoice.
            e.CanExecute = Current != null && !Current.ClienteID.Equals(System.Guid.Empty);
        }
        #endregion
    }
}
