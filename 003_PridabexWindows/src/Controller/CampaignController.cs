/*
 * Drives the campaign screen through the EditBaseController hooks for search, selection, insert
 * and delete. Choosing a result calls RefreshCurrent, which rereads the row, rebinds the detail
 * view, reloads the customers and the template panel, and re-evaluates the toolbar commands.
 * Medium and template edits write single columns through Service.Common.Update and then run Search
 * and RefreshCurrent, so what is shown matches what is stored. IsEditable gates most of the
 * commands. Saved templates and customer selectors come from local XML cache files. DetailContent
 * must be read first, because most members dereference _detailContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Serialization;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Controller.ToolCommand;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Input;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Control = System.Windows.Controls.Control;
using Estado = ixsaNex.Pridabex.Data.Entities.Campaign.EstadosCampaña;

namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Controlador de la pantalla de campañas de marketing: la ficha de la campaña, sus clientes y
    /// su plantilla. El lanzamiento, la pausa y la copia están en CampaignToolCommands.
    /// </summary>
    internal class CampaignController : EditBaseController
    {
        /// <summary>
        /// Values compared with MedioID. Email is edited in the plain-text Editor, SMS in the
        /// rtbPlantilla rich text box.
        /// </summary>
        private const short MedioEmail = 1;
        private const short MedioSms = 2;

        /// <summary>
        /// Built on the first read of DetailContent; null before that.
        /// </summary>
        private Campaign _detailContent;
        private CampaignSearchParams _params;
        private CampaignRow _current = new CampaignRow();
        /// <summary>
        /// Kept for its Estado and Medio texts, which fill the state and medium labels; null after
        /// an insert or delete.
        /// </summary>
        private CampaignSearchResult _currentResult;
        /// <summary>
        /// Customers of the current campaign. Their count decides whether saving a template moves
        /// the campaign to Lista.
        /// </summary>
        private List<CampaignClienteRow> _clientes = new List<CampaignClienteRow>();
        /// <summary>
        /// Null until Plantillas is first read, then kept.
        /// </summary>
        private List<PlantillaRow> _plantillas;

        #region Propiedades

        /// <summary>
        /// Nunca es nulo: sin campaña seleccionada es una fila vacía con CampaignID 0.
        /// </summary>
        public CampaignRow Current
        {
            get { return _current; }
        }

        public CampaignSearchParams Params
        {
            // The cast holds because the SearchParams override below always builds a
            // CampaignSearchParams.
            get { return (CampaignSearchParams)SearchParams; }
        }

        public override SearchParams SearchParams
        {
            get { return _params ?? (_params = new CampaignSearchParams()); }
        }

        /// <summary>
        /// Lista para lanzar: tiene clientes y plantilla (estado Lista).
        /// </summary>
        public bool IsReadyForLaunch
        {
            // An id of 0 is the unsaved empty row, so it is never ready, stoppable or editable.
            get { return _current.CampaignID != 0 && _current.CampaignEstadoID == (short)Estado.Lista; }
        }

        public bool IsReadyForStop
        {
            // Only a Pendiente campaign can be stopped, and IsDeleteAllowed uses this to block
            // deleting it.
            get { return _current.CampaignID != 0 && _current.CampaignEstadoID == (short)Estado.Pendiente; }
        }

        /// <summary>
        /// Clientes y plantilla solo se cambian antes del lanzamiento.
        /// </summary>
        private bool IsEditable
        {
            get { return _current.CampaignID != 0 && (_current.CampaignEstadoID == (short)Estado.EnEdición || _current.CampaignEstadoID == (short)Estado.Lista); }
        }

        private CampaignRowKey CampaignKey
        {
            get { return new CampaignRowKey { CampaignID = _current.CampaignID }; }
        }

        protected override Control DetailContent
        {
            get
            {
                // The first read builds the view, attaches the toolbar as the toolButtons
                // resource, wires commands, and makes losing focus in either editor save the
                // template.
                if (_detailContent == null)
                {
                    _detailContent = new Campaign(this);
                    _detailContent.Resources["toolButtons"] = CreateToolButtons();
                    InitCommands();
                    _detailContent.Editor.LostFocus += (s, e) => GuardarPlantilla();
                    _detailContent.rtbPlantilla.LostFocus += (s, e) => GuardarPlantilla();
                    // The counter shows the SMS length without trailing line breaks: text "Hola"
                    // shows 4, not 6.
                    _detailContent.rtbPlantilla.TextChanged += (s, e) => _detailContent.lbInfoCharCount.Content = TextoSms().Length;
                    // Previews the highlighted saved template; no selection shows an empty
                    // document.
                    _detailContent.lstPlantilla.SelectionChanged += (s, e) => MostrarTexto(_detailContent.rtbPrevisualizacionPlantilla, (_detailContent.lstPlantilla.SelectedItem as PlantillaRow)?.PlantillaXML);
                    Classic = true;
                }
                return _detailContent;
            }
        }

        #endregion

        #region EditBaseController

        protected override ToolCommandsEditBase OnCreateToolCommands()
        {
            return new CampaignToolCommands(this);
        }

        protected override void InitDataControls()
        {
            RegisterDataControl(_detailContent.txtNombre);
            RegisterDataControl(_detailContent.txtDescripcion);
        }

        protected override IList OnExecSearch()
        {
            // Filters by the name, medium and state held in the search parameters.
            return Service.Campaign.SearchCampaign(_params.Nombre, _params.Medio, _params.Estado);
        }

        /// <summary>
        /// Tras cada búsqueda la campaña en pantalla se vuelve a leer, porque lanzarla, pausarla o
        /// cambiar sus clientes cambia su estado.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view)
        {
            // Finds the on-screen campaign again by id in the new results; null when it is not
            // among them.
            var found = view.Cast<CampaignSearchResult>().FirstOrDefault(c => c.CampaignID == _current.CampaignID);
            if (found != null)
            {
                _currentResult = found;
                // The reload is queued on the dispatcher rather than run here, so it happens after
                // this hook returns to the search code.
                _detailContent.Dispatcher.BeginInvoke(new Action(() => RefreshCurrent(found.CampaignID)));
            }
            return found;
        }

        protected override void OnSearchCurrentChanged(object current)
        {
            _currentResult = current as CampaignSearchResult;
            if (_currentResult != null)
            {
                // Clearing the saved-template list lets RefreshPlantilla show the editor when the
                // campaign has a medium.
                _detailContent.lstPlantilla.ItemsSource = null;
                RefreshCurrent(_currentResult.CampaignID);
            }
        }

        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            // The base update writes to table Campaign, row campaignID = current id.
            tableName = "Campaign";
            tableKeyName = "campaignID";
            tableKeyValue = _current.CampaignID;
        }

        protected override void OnInitInsert()
        {
            // A fresh row with id 0, so RefreshClientes shows no customers without asking the
            // service.
            _current = new CampaignRow();
            _currentResult = null;
            _detailContent.DataContext = _current;
            _detailContent.lstPlantilla.ItemsSource = null;
            RefreshClientes();
            RefreshPlantilla();
        }

        /// <summary>
        /// La campaña nueva nace en edición, en esta máquina y sin medio.
        /// </summary>
        protected override bool DoInsert()
        {
            // MedioID stays null, so the new campaign opens with the template selector instead of
            // an editor until a medium is chosen.
            _current.CampaignEstadoID = (short)Estado.EnEdición;
            _current.Fechacreacion = DateTime.Now;
            _current.MachineID = Environment.MachineName;
            CampaignRowKey key;
            // The stored id comes back through key, and RefreshCurrent rereads the row.
            // _currentResult is null, so the state and medium labels stay empty until a search
            // selects the campaign.
            Service.Campaign.AddCampaign(_current, out key);
            RefreshCurrent(key.CampaignID);
            return true;
        }

        protected override void OnInitDelete()
        {
            // Nothing is deleted for the unsaved row or unless the answer is Yes.
            if (_current.CampaignID == 0 || MessageBoxPridaBex.Show(TextResources.QuestionDeleteCampaign, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            // Customers are removed first, then the campaign; the view then returns to the empty
            // row.
            Service.Campaign.RemoveAllCustomers(CampaignKey);
            Service.Campaign.DeleteCampaign(CampaignKey);
            _current = new CampaignRow();
            _currentResult = null;
            RefreshClientes();
            base.OnInitDelete();
        }

        public override bool IsDeleteAllowed
        {
            // A launched (Pendiente) campaign cannot be deleted.
            get { return base.IsDeleteAllowed && _current.CampaignID != 0 && !IsReadyForStop; }
        }

        #endregion

        #region Carga

        private void RefreshCurrent(int campaignID)
        {
            // Replaces _current with a fresh copy, so the view is rebound and any unsaved changes
            // on the old object are dropped.
            _current = Service.Campaign.GetCampaign(new CampaignRowKey { CampaignID = campaignID });
            _detailContent.DataContext = _current;
            // Labels come from the search result, not the row; empty when there is none.
            _detailContent.txtEstado.Content = _currentResult != null ? _currentResult.Estado : string.Empty;
            _detailContent.txtMedio.Content = _currentResult != null ? _currentResult.Medio : string.Empty;
            RefreshClientes();
            RefreshPlantilla();
            // State, customers or template may have changed, so the toolbar commands recheck
            // whether they can run.
            ToolCommands.RaiseCanExecutedChanged();
        }

        /// <summary>
        /// Clientes de la campaña y estadísticas de los envíos.
        /// </summary>
        private void RefreshClientes()
        {
            // Id 0 gives an empty list without a service call.
            _clientes = _current.CampaignID != 0 ? Service.Campaign.GetCustomersList(CampaignKey) : new List<CampaignClienteRow>();
            // Any previous filter is dropped and all customers are shown.
            MostrarClientes(c => true);
            _detailContent.lbCantidadSelectorTotal.Content = _clientes.Count;

            // HuboError is nullable: success counts sent rows whose flag is not true, so null
            // counts as success. A row with HuboError true and no FechaEjecucion counts as both
            // error and pending.
            _detailContent.lstOperaciones.ItemsSource = new List<string>
            {
                string.Format("{0}: {1}", TextResources.CampaignMensajesExito, _clientes.Count(c => c.FechaEjecucion.HasValue && c.HuboError != true)),
                string.Format("{0}: {1}", TextResources.CampaignMensajesError, _clientes.Count(c => c.HuboError == true)),
                string.Format("{0}: {1}", TextResources.CampaignMensajesPendientes, _clientes.Count(c => !c.FechaEjecucion.HasValue)),
                string.Format("{0}: {1}", TextResources.CampaignClientesTotal, _clientes.Count),
                string.Format("{0}: {1}", TextResources.CampaignClientesTotalEmail, _clientes.Count(c => !string.IsNullOrEmpty(c.ClienteEmail))),
                string.Format("{0}: {1}", TextResources.CampaignClientesTotalSMS, _clientes.Count(c => !string.IsNullOrEmpty(c.ClienteMovil)))
            };
        }

        private void MostrarClientes(Func<CampaignClienteRow, bool> filtro)
        {
            // The filtered count is shown next to the unfiltered total in lbCantidadSelectorTotal.
            var lista = _clientes.Where(filtro).ToList();
            _detailContent.lstClientes.ItemsSource = lista;
            _detailContent.lbCantidadSelector.Content = lista.Count;
        }

        /// <summary>
        /// Con medio elegido se muestra el editor de la plantilla de ese medio, salvo mientras se
        /// elige una de las plantillas guardadas.
        /// </summary>
        private void RefreshPlantilla()
        {
            // The editor shows only when a medium is set and no saved-template list is waiting.
            // After CambiarMedio finds saved templates, the selector stays until
            // EditPlantillaHandler clears the list.
            bool editor = _current.MedioID.HasValue && _detailContent.lstPlantilla.ItemsSource == null;
            _detailContent.gPlantilla.Visibility = editor ? Visibility.Visible : Visibility.Collapsed;
            _detailContent.gSelectorPlantillas.Visibility = editor ? Visibility.Collapsed : Visibility.Visible;

            // Email shows the bordered plain-text Editor; any other medium shows rtbPlantilla.
            bool email = _current.MedioID == MedioEmail;
            _detailContent.BorderEditor.Visibility = email ? Visibility.Visible : Visibility.Collapsed;
            _detailContent.rtbPlantilla.Visibility = email ? Visibility.Collapsed : Visibility.Visible;
            // Both editors and the preview are reloaded from the stored text; null becomes empty.
            _detailContent.Editor.Text = _current.PlantillaXML ?? string.Empty;
            MostrarTexto(_detailContent.rtbPlantilla, _current.PlantillaXML);
            MostrarTexto(_detailContent.rtbEditorPlantillaVistaPrevia, _current.PlantillaXML);
            // Outside EnEdición or Lista, the template and medium cannot be changed.
            _detailContent.gPlantilla.IsEnabled = IsEditable;
            _detailContent.gMedio.IsEnabled = IsEditable;
        }

        private static void MostrarTexto(RichTextBox rtb, string texto)
        {
            // Replaces the whole document with one paragraph, showing the text as literal
            // characters.
            rtb.Document = new FlowDocument(new Paragraph(new Run(texto ?? string.Empty)));
        }

        private string TextoSms()
        {
            var rtb = _detailContent.rtbPlantilla;
            // The document text ends with a paragraph break; trimming it keeps the stored SMS text
            // and the counter free of it.
            return new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).Text.TrimEnd('\r', '\n');
        }

        /// <summary>
        /// Plantillas guardadas en la caché local (CampaignTemplates.xml); sin ella la lista queda
        /// vacía.
        /// </summary>
        private List<PlantillaRow> Plantillas
        {
            get
            {
                if (_plantillas == null)
                {
                    // The file is read once per controller; a missing file gives an empty list,
                    // and later changes to the file are not seen.
                    _plantillas = LeerCache<List<PlantillaRow>>(Consts.COMMON_APP_DATA_TEMPLATE_FILE) ?? new List<PlantillaRow>();
                }
                return _plantillas;
            }
        }

        private static T LeerCache<T>(string fichero) where T : class
        {
            // A missing file returns null. Plantillas turns that into an empty list, while the
            // selector handler shows a no-connection message.
            if (!File.Exists(fichero))
            {
                return null;
            }

            using (var stream = File.OpenRead(fichero))
            {
                // Malformed XML makes XmlSerializer throw InvalidOperationException; content of
                // another type yields null through as.
                return new XmlSerializer(typeof(T)).Deserialize(stream) as T;
            }
        }

        #endregion

        #region Plantilla

        /// <summary>
        /// Cambiar de medio borra el mensaje de la campaña.
        /// </summary>
        private void CambiarMedio(short medioID)
        {
            // No-op when not editable or when the medium is unchanged.
            if (!IsEditable || _current.MedioID == medioID)
            {
                return;
            }

            // Confirmation is asked only when a message would be lost.
            if (!string.IsNullOrEmpty(_current.PlantillaXML))
            {
                if (MessageBoxPridaBex.Show(TextResources.QuestionChangeCampaignMedio, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            Service.Campaign.ResetCampaignMedio(CampaignKey);
            // The new medium id is written straight to the campaign's medioID column.
            Service.Common.Update("Campaign", "medioID", medioID, "campaignID", _current.CampaignID);

            // Con plantillas guardadas para el medio, se elige una antes de abrir el editor.
            var plantillas = Plantillas.Where(p => p.MedioID == medioID).ToList();
            // Null rather than an empty list, because RefreshPlantilla tests for null to show the
            // editor.
            _detailContent.lstPlantilla.ItemsSource = plantillas.Count > 0 ? plantillas : null;
            // Search refreshes the result list and labels, and RefreshCurrent rereads the row so
            // the panel reflects the new medium.
            Search();
            RefreshCurrent(_current.CampaignID);
        }

        /// <summary>
        /// Guarda el texto del editor como plantilla de la campaña. Con clientes y plantilla, la
        /// campaña en edición pasa a Lista.
        /// </summary>
        private void GuardarPlantilla()
        {
            if (IsEditable && _current.MedioID.HasValue)
            {
                // Email takes the Editor text; SMS takes the rich text without trailing line
                // breaks.
                GuardarPlantilla(_current.MedioID == MedioEmail ? _detailContent.Editor.Text : TextoSms());
            }
        }

        private void GuardarPlantilla(string texto)
        {
            // Unchanged text causes no write and no search, which matters because every loss of
            // focus calls here. A null stored template compares as empty.
            if (texto == (_current.PlantillaXML ?? string.Empty))
            {
                return;
            }

            Service.Common.Update("Campaign", "PlantillaXML", texto, "campaignID", _current.CampaignID);
            // Moves EnEdición to Lista only with at least one customer and non-empty text. Saving
            // an empty text leaves a Lista campaign as Lista.
            if (_current.CampaignEstadoID == (short)Estado.EnEdición && _clientes.Count > 0 && !string.IsNullOrEmpty(texto))
            {
                Service.Common.Update("Campaign", "campaignEstadoID", (short)Estado.Lista, "campaignID", _current.CampaignID);
            }
            Search();
            RefreshCurrent(_current.CampaignID);
        }

        #endregion

        #region Commands

        private ContentControl CreateToolButtons()
        {
            // The cast relies on OnCreateToolCommands returning a CampaignToolCommands.
            var tools = (CampaignToolCommands)ToolCommands;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new ToolBarButton { Text = "Ejecutar", Command = tools.ExecuteCampaignCommand });
            panel.Children.Add(new ToolBarButton { Text = "Detener", Command = tools.StopCampaignCommand });
            panel.Children.Add(new ToolBarButton { Text = "Duplicar", Command = tools.CloneCampaignCommand });
            panel.Children.Add(new ToolBarButton { Text = "Repetir errores", Command = tools.CreateCampaignErrorsCommand });
            return new ContentControl { Content = panel };
        }

        private void InitCommands()
        {
            _detailContent.btnAddClientes.Command = CampaignCommands.ConfigurarListaClientes;
            _detailContent.btnListDelete.Command = CampaignCommands.BorrarListaClientes;
            _detailContent.btnListDeleteSelection.Command = CampaignCommands.BorrarSeleccionClientes;
            _detailContent.btnShowAll.Command = CampaignCommands.ShowAllClients;
            _detailContent.btnShowEmail.Command = CampaignCommands.ShowEmailClients;
            _detailContent.btnShowSMS.Command = CampaignCommands.ShowTelephoneClients;
            _detailContent.btnShowFacebook.Command = CampaignCommands.ShowFacebookClients;
            _detailContent.btnShowTwitter.Command = CampaignCommands.ShowTwitterClients;
            _detailContent.btnAceptarPlantilla.Command = CampaignCommands.EditPlantilla;
            _detailContent.btnEmail.Click += (s, e) => CambiarMedio(MedioEmail);
            _detailContent.btnSMS.Click += (s, e) => CambiarMedio(MedioSms);
            // Offers the email Editor text to be saved as a reusable template.
            _detailContent.btnGuardarPlantilla.Click += (s, e) => new GuardarPlantillaView(_detailContent.Editor.Text) { Title = "Guardar como plantilla" }.CustomShowDialog();

            // Each button sends AddParametro with its placeholder as the command parameter.
            foreach (var param in new[] { Tuple.Create(_detailContent.btnAddNombre, "{c:nombre}"), Tuple.Create(_detailContent.btnAddApellidos, "{c:apellidos}"),
                                          Tuple.Create(_detailContent.btnAddMail, "{c:email}"), Tuple.Create(_detailContent.btnAddMovil, "{c:movil}") })
            {
                param.Item1.Command = CampaignCommands.AddParametro;
                param.Item1.CommandParameter = param.Item2;
            }

            CanExecuteRoutedEventHandler editable = (s, e) => e.CanExecute = IsEditable;
            // These bindings handle the routed commands the buttons raise inside the detail view.
            var bindings = Content.CommandBindings;
            bindings.Add(new CommandBinding(CampaignCommands.ConfigurarListaClientes, ConfigurarListaClientesHandler, editable));
            // Clearing the list also needs at least one customer.
            bindings.Add(new CommandBinding(CampaignCommands.BorrarListaClientes, BorrarListaClientesHandler, (s, e) => e.CanExecute = IsEditable && _clientes.Count > 0));
            // Needs at least one highlighted customer.
            bindings.Add(new CommandBinding(CampaignCommands.BorrarSeleccionClientes, BorrarSeleccionClientesHandler, (s, e) => e.CanExecute = IsEditable && _detailContent.lstClientes.SelectedItems.Count > 0));
            // Needs a saved template picked, which lets EditPlantillaHandler cast SelectedItem
            // without a null check.
            bindings.Add(new CommandBinding(CampaignCommands.EditPlantilla, EditPlantillaHandler, (s, e) => e.CanExecute = IsEditable && _detailContent.lstPlantilla.SelectedItem != null));
            bindings.Add(new CommandBinding(CampaignCommands.AddParametro, AddParametroHandler, editable));
            // The filter commands have no CanExecute, so they stay available on a campaign that is
            // not editable.
            bindings.Add(new CommandBinding(CampaignCommands.ShowAllClients, (s, e) => MostrarClientes(c => true)));
            bindings.Add(new CommandBinding(CampaignCommands.ShowEmailClients, (s, e) => MostrarClientes(c => !string.IsNullOrEmpty(c.ClienteEmail))));
            bindings.Add(new CommandBinding(CampaignCommands.ShowTelephoneClients, (s, e) => MostrarClientes(c => !string.IsNullOrEmpty(c.ClienteMovil))));
            bindings.Add(new CommandBinding(CampaignCommands.ShowFacebookClients, (s, e) => MostrarClientes(c => !string.IsNullOrEmpty(c.ClienteFacebookID))));
            bindings.Add(new CommandBinding(CampaignCommands.ShowTwitterClients, (s, e) => MostrarClientes(c => !string.IsNullOrEmpty(c.ClienteTwitterID))));
        }

        /// <summary>
        /// Abre el selector de clientes con los selectores guardados en la caché local
        /// (CampaignSelectors.xml).
        /// </summary>
        private void ConfigurarListaClientesHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Without the selector cache, the user gets a no-connection message and no dialog
            // opens.
            var selectores = LeerCache<List<Selector>>(Consts.COMMON_APP_DATA_SELECTOR_FILE);
            if (selectores == null)
            {
                MessageBoxPridaBex.Show(TextResources.NoConexion, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                return;
            }

            // The dialog is modal; after it closes, the search and the customer list are
            // refreshed.
            new CampaignSelectorClientes(CampaignKey, false, _clientes, selectores) { Title = TextResources.AddCampaignUsers }.CustomShowDialog();
            Search();
            RefreshClientes();
        }

        private void BorrarListaClientesHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteAllClientesCampaign, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // Only Search runs here; the customer list reloads through the refresh that
                // OnLocalizarRegistro queues when the campaign is found again.
                Service.Campaign.RemoveAllCustomers(CampaignKey);
                Search();
            }
        }

        private void BorrarSeleccionClientesHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteClienteCampaign, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                // The selection is copied first because the removals run against that snapshot.
                foreach (CampaignClienteRow cliente in _detailContent.lstClientes.SelectedItems.Cast<CampaignClienteRow>().ToList())
                {
                    Service.Campaign.RemoveCustomer(CampaignKey, new ClienteRowKey { ClienteID = cliente.ClienteID });
                }
                RefreshClientes();
            }
        }

        /// <summary>
        /// Toma la plantilla elegida como mensaje de la campaña y abre el editor.
        /// </summary>
        private void EditPlantillaHandler(object sender, ExecutedRoutedEventArgs e)
        {
            var plantilla = (PlantillaRow)_detailContent.lstPlantilla.SelectedItem;
            // The list is cleared before saving, so the refresh inside GuardarPlantilla shows the
            // editor.
            _detailContent.lstPlantilla.ItemsSource = null;
            // The chosen template's id is stored on the campaign before its text is saved.
            Service.Common.Update("Campaign", "plantillaID", plantilla.PlantillaID, "campaignID", _current.CampaignID);
            GuardarPlantilla(plantilla.PlantillaXML);
        }

        /// <summary>
        /// Inserta el parámetro ({c:nombre}, {c:email}...) en el editor del medio, donde está el
        /// cursor.
        /// </summary>
        private void AddParametroHandler(object sender, ExecutedRoutedEventArgs e)
        {
            string parametro = (string)e.Parameter;
            if (_current.MedioID == MedioEmail)
            {
                // Inserts at the caret and moves it past the text: "Hola " with the caret at 5
                // plus "{c:nombre}" gives "Hola {c:nombre}" with the caret at 15.
                int pos = _detailContent.Editor.CaretIndex;
                _detailContent.Editor.Text = _detailContent.Editor.Text.Insert(pos, parametro);
                _detailContent.Editor.CaretIndex = pos + parametro.Length;
            }
            else
            {
                // The SMS box inserts at its own caret position.
                _detailContent.rtbPlantilla.CaretPosition.InsertTextInRun(parametro);
            }
            // The change is saved at once instead of waiting for focus to leave.
            GuardarPlantilla();
        }

        #endregion
    }
}
