/*
 * Drives the bono editing screen. It builds the detail view once, loads a selected bono and its
 * included services from the catalog service, and saves field edits one control at a time. It also
 * inserts and deletes bonos, and can restore a deleted item whose code or name clashes with the
 * one being entered. A history tab, built on its first click, charts the bono's sales per day or
 * per month over a date range held in _fechaFinal (earlier bound) and _fechaInicial (later bound),
 * filtered by employee; its navigation, calendar, export and print handlers all read and write
 * those shared fields. Loading a bono is split between a step that gathers data into BonoDataAsync
 * and OnRefreshCurrentAsync, which binds it and hides the loading panels, while history reloads
 * run on a thread-pool worker over copies of the current state. The cached BonoCanBeModified
 * answer guards changes to the service lines, the generic flag and deletion, and is reset each
 * time RefreshCurrent loads a bono.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ixsaNex.Pridabex.Data.Entities;
using MessageBoxPridaBex = Pridabex.Windows.MessageBoxPridaBex;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Holds one bono at a time in _current. _keySaved tracks the key its database row is stored
    /// under, so column updates still find the row while a code edit sends _current.BonoID as the
    /// new value.
    /// </summary>
    class BonoController : Source.EditBaseController
    {
        /// <summary>
        /// Carries the lists that OnSearchCurrentChangedAsync gathers for a newly selected bono to
        /// OnRefreshCurrentAsync, which casts the result back to this type and binds it.
        /// LstVentasInforme stays null unless the history tab has been built.
        /// </summary>
        internal class BonoDataAsync
        {
            public List<ServicioFotoSearchResult> LstServicios;
            /// <summary>
            /// Wrapped service lines. While the list view holds these instead of BonoServicios,
            /// AddServicioALista's first duplicate test throws and its catch branch repeats the
            /// test with this type.
            /// </summary>
            public List<Pridabex.Windows.Source.BonoServiciosLine> LstServiciosBono;
            public List<VentasInforme> LstVentasInforme;
        }

        /// <summary>
        /// Days last pushed into the history calendar: the sorted calendar selection after an
        /// accepted pick, the full run of days built by RefreshCalendarSelection, or null after an
        /// accept with nothing selected.
        /// </summary>
        private IList<DateTime> _selectedDates;
        /// <summary>
        /// Raised only through OnPropertyChanged, which the TotalBonoService setter calls.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Key of the row as stored. GetParamsUpdate and image deletion use it to locate the row.
        /// It is set on load, on insert and in OnTableKeyUpdated, so it can differ from
        /// _current.BonoID while a code change is being saved.
        /// </summary>
        private BonoRowKey _keySaved = new BonoRowKey();
        /// <summary>
        /// Code text captured when the code box gains focus. TxtCodigoLostFocus puts it back if the
        /// box is left empty outside Add mode.
        /// </summary>
        private string _codigo;
        /// <summary>
        /// Bono being shown or inserted. It is null before any load, after a delete and after
        /// OnActivate discards a failed insert. Many handlers dereference it directly, so they
        /// expect a bono to be loaded.
        /// </summary>
        private BonoRow _current;
        /// <summary>
        /// View created on first read of DetailContent and reused afterwards. Most members reach it
        /// directly, so that getter must have run before they are called.
        /// </summary>
        private Bono _detailContent;

        /// <summary>
        /// _fechaFinal holds the earlier bound of the history range and _fechaInicial the later
        /// one. TbiHistorialPreviewMouseUp sets them to twelve months ago and today, and the
        /// navigation, picker and chart handlers keep that order.
        /// </summary>
        private DateTime _fechaFinal;
        private DateTime _fechaInicial;
        /// <summary>
        /// History tab control, null until the tab is first clicked. RefreshCurrent,
        /// OnSearchCurrentChangedAsync and OnRefreshCurrentAsync check it for null before using it.
        /// Its own event handlers are wired only once it exists.
        /// </summary>
        private Controls.BondHistoryControl _historialBono;

        /// <summary>
        /// Name captured when the name box gains focus. It is read only by the warning DoUpdate
        /// shows when the base update fails.
        /// </summary>
        private string _nombre;

        /// <summary>
        /// Created on the first read of SearchParams. OnExecSearch, DoInsert and the price dialog
        /// read the field directly, so it must already exist through that property.
        /// </summary>
        private Controller.SearchParam.BonoSearchParams _params;
        /// <summary>
        /// Results of the last search. The price-change and ticket commands are enabled only while
        /// this list has rows.
        /// </summary>
        private List<BonoSearchResult> _bonos;

        /// <summary>
        /// Key of the bono last requested by RefreshCurrent, set even when that load fails.
        /// OnSearchCurrentChangedAsync fetches service lines with it.
        /// </summary>
        public BonoRowKey Key;
        /// <summary>
        /// Service catalog captured in RefreshCurrent with the current name filter. It is handed
        /// through the async data to the service picker list.
        /// </summary>
        public List<ServicioFotoSearchResult> LstServiciosTemp = new List<ServicioFotoSearchResult>();

        private Guid? _selectedEmpleado;
        /// <summary>
        /// Sales rows computed for the history during an async load. Each load clears the previous
        /// list and replaces it while the tab exists.
        /// </summary>
        private List<VentasInforme> _tempVentasInforme;
        /// <summary>
        /// Cached result of BonoCanBeModified. Null means the loaded bono has not been checked yet;
        /// RefreshCurrent resets it before reading it.
        /// </summary>
        private bool? _bonoCanBeModified = null;
        /// <summary>
        /// Grouping and step size for the history. Year and Trimestre chart by month, Fortnight and
        /// Month by day. Several handlers assign it directly, which leaves the prev/next labels
        /// from the last SetTypeView call.
        /// </summary>
        private HistoryTabTypeView _typeView;
        /// <summary>
        /// False from the start of DoInsert until an insert succeeds or a bono loads. OnActivate
        /// treats false as a half-inserted bono and discards it.
        /// </summary>
        private bool _resultInsert;

        /// <summary>
        /// Formats the range as earlier bound, " - ", later bound, each as a current-culture short
        /// date. The default yearly range therefore shows the date twelve months ago first.
        /// BtnPopupCancelarClick splits this text on '-' to restore the fields, so the two must
        /// stay in step.
        /// </summary>
        private String RangoFechas
        {
            get
            {
                return String.Format("{0} - {1}", _fechaFinal.ToShortDateString(),_fechaInicial.ToShortDateString());
            }
        }

        public BonoRow Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Returns a new key built from the loaded bono's ID, or null when no bono is loaded.
        /// </summary>
        public BonoRowKey ControllerKey
        {
            get
            {
                return _current != null 
                           ? new BonoRowKey
                                 {
                                     BonoID = _current.BonoID
                                 } 
                           : null;
            }
        }

        /// <summary>
        /// Once the base close completes without being cancelled, the photo preview is switched
        /// off. A cancelled close leaves the preview running.
        /// </summary>
        protected override void OnClose(CancelEventArgs e)
        {
            base.OnClose(e);
            if (!e.Cancel)
                _detailContent.fotoBono.IsInPreview = false;
        }

        /// <summary>
        /// Obtiene el control que se utilizará como vista principal del frame.
        /// </summary>
        protected override Control DetailContent
        {
            // The view is created on first access, and its events and command bindings are wired
            // at that moment. Later reads return the same instance, so the handlers are attached
            // only once.
            get
            {
                if (_detailContent == null)
                {
                    _detailContent = new Bono(this);
                    // Eventos
                    _detailContent.btCambiarClasificacion.Click +=
                        BtCambiarClasificacionClick;

                    _detailContent.txtCodigo.GotFocus +=
                        TxtCodigoGotFocus;

                    _detailContent.txtCodigo.LostFocus +=
                        TxtCodigoLostFocus;

                    _detailContent.txtNombre.GotFocus +=
                        TxtNombreGotFocus;

                    // The history tab builds its content on mouse-up, not when the view is
                    // created.
                    _detailContent.tbiHistorial.PreviewMouseUp += TbiHistorialPreviewMouseUp;

                    // Buttons inside the service lines raise a routed Click that is caught here at
                    // the list, so one handler serves the delete button of every row.
                    _detailContent.lvServiciosBono.AddHandler(
                        Button.ClickEvent, new RoutedEventHandler(
                                               lvServiciosBono_OnClickEvent));

                    _detailContent.lstServicio.MouseUp += lstServicio_MouseUp;

                    _detailContent.txtSearchCodigoServicio.PreviewKeyDown +=
                        txtSearchCodigoServicio_PreviewKeyDown;
                    _detailContent.txtSearchNombreServicio.TextChanged +=
                        txtSearchNombreServicio_TextChanged;

                    _detailContent.txtNombre.LostFocus += txtNombreLostFocus;

                    // Bindings are added to Content, so the commands are handled for any element
                    // inside the form.
                    InitCommandBinding();

                    // Info para clasificación clásica
                    this.Classic = true;
                }

                return _detailContent;
            }
        }

        /// <summary>
        /// Leaving the name box ends Edit mode; any other state is left alone.
        /// </summary>
        private void txtNombreLostFocus(object sender, RoutedEventArgs e)
        {
            if (State == Source.EditBaseControllerState.Edit)
                State = Source.EditBaseControllerState.View;
        }

        /// <summary>
        /// Handles two cases. A code emptied outside Add mode is reverted to the code captured on
        /// focus. In Add mode with a name present, the bono is inserted at once with BonoID set to
        /// 0. State becomes View in both cases, whatever DoInsert returns; any other combination
        /// does nothing.
        /// </summary>
        private void TxtCodigoLostFocus(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(_detailContent.txtCodigo.Text) && State != Source.EditBaseControllerState.Add)
            {
                _detailContent.txtCodigo.Text = _codigo;
                ChangeState(Source.EditBaseControllerState.View);
            }
            else if(State == Source.EditBaseControllerState.Add && !String.IsNullOrEmpty(_detailContent.txtNombre.Text))
            {
                _current.BonoID = 0;
                _codigo = null;
                DoInsert();
                ChangeState(Source.EditBaseControllerState.View);
            }
        }

        public override bool RefreshCurrentAsync
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the search parameters on first read and keeps them in _params for later
        /// searches.
        /// </summary>
        public override Source.SearchParams SearchParams
        {
            get { return _params ?? (_params = new Controller.SearchParam.BonoSearchParams()); }
        }

        /// <summary>
        /// The form counts as holding data when the name has text or the code is anything other
        /// than "0" or empty. For example, code "0" with a blank name gives false, and code "12"
        /// with a blank name gives true.
        /// </summary>
        protected override bool HasData
        {
            get
            {
                bool tieneDatos = false;
                if (!String.IsNullOrEmpty(_detailContent.txtNombre.Text) ||
                    !(_detailContent.txtCodigo.Text == "0" || _detailContent.txtCodigo.Text == ""))
                    tieneDatos = true;
                return tieneDatos;
            }
        }
        /// <summary>
        /// Deletes one service line after a Yes answer. The line ID comes from the clicked button's
        /// Tag. On a bono that cannot be modified a warning appears instead, and in either case the
        /// line list is reloaded from the loaded bono.
        /// </summary>
        private void lvServiciosBono_OnClickEvent(object sender, RoutedEventArgs e)
        {
            Button btn = e.OriginalSource as Button;
            if (btn != null)
            {
                if (MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.QuestionDeleteServicioInBono, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    // Unboxing requires the Tag to hold exactly an int, otherwise the cast throws.
                    int tag = (int)btn.Tag;

                    var key = new BonoLineaRowKey
                    {
                        BonoLineaID = tag
                    };
                    if(BonoCanBeModified())
                        Service.Catalogo.DeleteServiciosBono(key);
                    else
                        MessageBoxPridaBex.Show(TextResources.BONO_Warning_EditNotAllowed, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

                    RefreshServiciosInBono(Current.BonoID);
                }
            }
        }

        /// <summary>
        /// Clicking a catalog service adds it to the bono. The click is ignored when no bono is
        /// loaded or the selection is not a ServicioFotoSearchResult.
        /// </summary>
        private void lstServicio_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Current == null)
                return;

            if (_detailContent.lstServicio.SelectedItem != null)
            {
                if (_detailContent.lstServicio.SelectedItem is ServicioFotoSearchResult)
                {
                    ServicioFotoSearchResult item = (ServicioFotoSearchResult)_detailContent.lstServicio.SelectedItem;
                    AddServicioALista(item.ServicioID);
                }
            }
        }

        /// <summary>
        /// Reloads the lines from the catalog service and binds them as BonoServicios, the type
        /// AddServicioALista's first duplicate test expects. Totals are recomputed from this list
        /// through the b parameter.
        /// </summary>
        internal void RefreshServiciosInBono(long bonoID)
        {
            var key = new BonoRowKey{
                                        BonoID= bonoID
                                    };
            var bonos = Service.Catalogo.GetServiciosByBono(key);
            _detailContent.lvServiciosBono.ItemsSource = 
                                   bonos;
            RefreshTotalServicesBono(null, bonos);
        }

        /// <summary>
        /// Adds one service line to the loaded bono. The duplicate, modifiable and quantity rules
        /// are applied first, and the list is reloaded from the service afterwards.
        /// </summary>
        private void AddServicioALista(long servicioID)
        {
            var baseEntity = new BonoLineaRow
                                 {
                                     BonoID = Current.BonoID
                                 };

            bool isDuplicated = false;
            // The list can hold either BonoServicios after RefreshServiciosInBono or
            // BonoServiciosLine after an async load. Cast is lazy, so Any throws at the first item
            // of the other type, and the catch repeats the test with that type. An empty list
            // returns false without throwing.
            try
            {
                if (_detailContent.lvServiciosBono.Items.Cast<BonoServicios>().Any(linea => linea.ServicioID1 == servicioID))
                {
                    isDuplicated = true;
                }
            }
            catch (Exception)
            {
                if (_detailContent.lvServiciosBono.Items.Cast<Source.BonoServiciosLine>().Any(linea => linea.ServicioID1 == servicioID))
                {
                    isDuplicated = true;
                }
            }
            
            // Duplicates are reported before the modifiable check, so a locked bono still shows
            // the duplicate message first.
            if (isDuplicated)
            {
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.BONO_Warning_ServiceAlreadyIncluded, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }

            if (!BonoCanBeModified())
            {
                MessageBoxPridaBex.Show(TextResources.BONO_Warning_EditNotAllowed, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            baseEntity.ServicioID1 = servicioID;
            // A generic bono always adds quantity 1. Otherwise the quantity box value is converted
            // to int.
            baseEntity.Cantidad1 = _detailContent.chGenerico.IsChecked.HasValue && _detailContent.chGenerico.IsChecked.Value ? 1 : System.Convert.ToInt32(_detailContent.txtCantidad.Value);

            BonoLineaRowKey key;
            // The key of the new line is returned, but the list is reloaded from the service
            // instead of using it.
            Service.Catalogo.AddServiciosBono(baseEntity, out key);
            RefreshServiciosInBono(Current.BonoID);

            // The inputs are reset so the next add starts from an empty code and quantity 1.
            _detailContent.txtSearchCodigoServicio.Text = string.Empty;
            _detailContent.txtCantidad.Value = 1;
        }

        /// <summary>
        /// On Enter, parses the typed code as a long and adds the matching service. Non-numeric,
        /// argument-error or out-of-range text each show the same numeric warning and clear the
        /// box.
        /// </summary>
        private void txtSearchCodigoServicio_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Return)
                return;

            // An empty box is ignored, so pressing Enter alone does nothing.
            if (_detailContent.txtSearchCodigoServicio.Text == String.Empty)
                return;
            long codigo = 0;
            bool parseOk = false;
            try
            {
                codigo = Convert.ToInt64(_detailContent.txtSearchCodigoServicio.Text);
                parseOk = true;
            } catch (FormatException)
            {
                MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                _detailContent.txtSearchCodigoServicio.Text = String.Empty;
            } catch (ArgumentException)
            {
                MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                _detailContent.txtSearchCodigoServicio.Text = String.Empty;
            } catch (OverflowException)
            {
                MessageBoxPridaBex.Show(TextResources.ErrorValoresNumericos, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                _detailContent.txtSearchCodigoServicio.Text = String.Empty;
            }
               

            if (!parseOk)
                return;

            var key = new ServicioRowKey()
            {
                ServicioID = codigo
            };

            ServicioRow servicio = null;
            // A lookup that throws leaves servicio null and ends in the not-found message, the
            // same as a code with no match.
            try
            {
                 servicio = Service.Catalogo.GetServicio(key);
            }
            catch
            {
            }
            
            if (servicio != null)
            {
                AddServicioALista(servicio.ServicioID);
                _detailContent.txtSearchCodigoServicio.Text = String.Empty;
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.ErrorNoServicioCodigo, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Each text change re-runs the catalog search with the typed name as the only filter and
        /// replaces the service list.
        /// </summary>
        private void txtSearchNombreServicio_TextChanged(object sender, TextChangedEventArgs e)
        {
            _detailContent.lstServicio.ItemsSource =
                Service.Catalogo.SearchServicioFotoTarifa(null, _detailContent.txtSearchNombreServicio.Text, String.Empty,
                                                     String.Empty, String.Empty, null);
        }

        /// <summary>
        /// Registers the form's command handlers: image delete, price change and ticket view, plus
        /// the history toolbar's view and navigation commands. Only the first three have
        /// conditional CanExecute handlers; the history ones always allow execution.
        /// </summary>
        void InitCommandBinding()
        {
            // Eliminar imagen
            CommandBinding comProductoDeleteImage = new CommandBinding(
                                                                       Controls.Photo.EliminarImagen,
                                                                       EliminarImagenCommandHandler,
                                                                       EliminarImagenCanExecuteHandler);
            Content.CommandBindings.Add(comProductoDeleteImage);

            // Modificar precios
            CommandBinding modificarPrecio = new CommandBinding(
               Input.ItemCommands.ModificarPrecio,
               modificarPrecioCommandHandler,
               modificarPrecioCanExecuteHandler);
            Content.CommandBindings.Add(modificarPrecio);
            // Ver Tiquet
            CommandBinding verTicket = new CommandBinding(
               Pridabex.Windows.Input.ItemCommands.ViewTicket,
               verTicketCommandHandler,
               verTicketCanExecuteHandler);
            Content.CommandBindings.Add(verTicket);
            #region ToolBar Historial Bonos Click
            // Click en la vista 15 días
            CommandBinding FortnightView = new CommandBinding(
              Pridabex.Windows.Input.ReportCommands.FortnightView,
              FortnightViewCommandHandler,
              FortnightViewCanExecuteHandler);
            Content.CommandBindings.Add(FortnightView);
            // Click en la vista Mensual
            CommandBinding MonthView = new CommandBinding(
              Pridabex.Windows.Input.ReportCommands.MonthView,
              MonthViewCommandHandler,
              MonthViewCanExecuteHandler);
            Content.CommandBindings.Add(MonthView);
            // Click en la vista Trimestral
            CommandBinding TrimestreView = new CommandBinding(
              Pridabex.Windows.Input.ReportCommands.TrimestreView,
              TrimestreViewCommandHandler,
              TrimestreViewCanExecuteHandler);
            Content.CommandBindings.Add(TrimestreView);
            // Click en la vista Anual
            CommandBinding YearView = new CommandBinding(
              Pridabex.Windows.Input.ReportCommands.YearView,
              YearViewCommandHandler,
              YearViewCanExecuteHandler);
            Content.CommandBindings.Add(YearView);
            // Click para atrás
            CommandBinding Prev = new CommandBinding(
              Pridabex.Windows.Input.ReportCommands.Prev,
              PrevCommandHandler,
              PrevCanExecuteHandler);
            Content.CommandBindings.Add(Prev);
            // Click para siguiente
            CommandBinding Next = new CommandBinding(
              Pridabex.Windows.Input.ReportCommands.Next,
              NexttCommandHandler,
              NexttCanExecuteHandler);
            Content.CommandBindings.Add(Next);
            // Click para hoy
            CommandBinding BackToStartView = new CommandBinding(
              Pridabex.Windows.Input.ReportCommands.BackToStartView,
              BackToStartViewCommandHandler,
              BackToStartViewCommandHandlerCanExecuteHandler);
            Content.CommandBindings.Add(BackToStartView);
            #endregion
        }

        /// <summary>
        /// Builds the history tab on its first click. The visible message acts as the built flag:
        /// it is hidden here, so later clicks skip this block and keep the existing control, range
        /// and employee filter.
        /// </summary>
        void TbiHistorialPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            //si el mensaje 'no hay imagen' es visible, es porque aun no se ha pulsado en el historial (solo se realiza la carga cuando se pulsa por primera vez en el tab de historial)
            if (_detailContent.iniMessage.Visibility == Visibility.Visible)
            {
                _historialBono = new Controls.BondHistoryControl();
                _detailContent.iniMessage.Visibility = Visibility.Hidden;
                _detailContent.tbiHistorial.Content = _historialBono;

                // Both accept buttons share one handler and both cancel buttons share another, so
                // the popup behaves the same whichever pair is clicked.
                _historialBono.btnOpenCalendar.Click += this.BtnOpenCalendarClick;
                _historialBono.btnPopupAceptar.Click += this.BtnPopupAceptarClick;
                _historialBono.btnPopupCancelar.Click += this.BtnPopupCancelarClick;
                _historialBono.btnPopupCancelarr.Click += this.BtnPopupCancelarClick;
                _historialBono.btnPopupAceptarr.Click += this.BtnPopupAceptarClick;
                _historialBono.dtFechaInicio.SelectionChanged += this.DtFechaInicioSelectionChanged;
                _historialBono.dtFechaFin.SelectionChanged += this.DtFechaFinSelectionChanged;
                _historialBono.btnConfEmpleados.Click += this.BtnConfEmpleadosClick;
                _historialBono.btnPopupConfEmpleadosAceptar.Click += this.BtnPopupConfEmpleadosAceptarClick;
                _historialBono.btnPopupConfEmpleadosCancelar.Click += this.BtnPopupConfEmpleadosCancelarClick;
                _historialBono.btnExport.Click += this.BtnExportClick;
                _historialBono.btnPopupExportAceptar.Click += this.BtnPopupExportAceptarClick;
                _historialBono.btnPopupExportCancelar.Click += this.BtnPopupExportCancelarClick;
                _historialBono.btnPrintHistorial.Click += this.BtnPrintHistorialClick;
                _historialBono.radChartArea.ItemClick += this.RadChartAreaItemClick;
                _historialBono.radChartArea.ItemToolTipOpening += radChartArea_ItemToolTipOpening;

                // SetTypeView must run after _historialBono is assigned because it writes the
                // control's prev/next labels. The starting state is a yearly, month-grouped view
                // for all employees.
                SetTypeView(HistoryTabTypeView.Year);
                _selectedEmpleado = null;

                // Default range: today back to the same day twelve months earlier.
                _fechaInicial = System.DateTime.Today;
                _fechaFinal = System.DateTime.Today.AddMonths(-12);

                // The fields are set before the pickers. Writing the pickers raises their
                // SelectionChanged handlers, which compare both fields and find the pair valid.
                _historialBono.txtSelectedDate.Text = this.RangoFechas;
                _historialBono.dtFechaInicio.SelectedDate = _fechaInicial;
                _historialBono.dtFechaFin.SelectedDate = _fechaFinal;
                _historialBono.cmbFormato.ItemsSource = new string[] { "PNG", "BMP", "XLSX", "XPS"};

                // Labels are copied only after SetTypeView has set them, then the first history
                // load starts.
                this.RefreshToolTipButtons();
                this.RefreshHistorial();
            }
        }

        
        /// <summary>
        /// Takes the later bound from its picker. If it is not after the earlier bound, the picker
        /// is set back to the earlier picker's date and both bounds become equal. The warning is
        /// posted to the dispatcher, so it appears after the current selection change finishes
        /// instead of inside it.
        /// </summary>
        private void DtFechaInicioSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_historialBono.dtFechaInicio.SelectedDate.HasValue)
                _fechaInicial = _historialBono.dtFechaInicio.SelectedDate.Value;                
               
            if (_fechaFinal >= _fechaInicial)
            {
                _historialBono.dtFechaInicio.SelectedDate = _historialBono.dtFechaFin.SelectedDate.Value;
                _fechaInicial = _fechaFinal;
                //logica fecha fin si es superior a fecha inicial
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                       (DispatcherOperationCallback)delegate
                        {
                            MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                            return null;
                        }, null);
            }
      
        }

        /// <summary>
        /// Mirrors the start-picker check for the earlier bound. A value on or after the later
        /// bound is replaced by the later picker's date, making both bounds equal, and the same
        /// warning is queued.
        /// </summary>
        private void DtFechaFinSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_historialBono.dtFechaFin.SelectedDate.HasValue)
                _fechaFinal = _historialBono.dtFechaFin.SelectedDate.Value;
                
            if (_fechaFinal >= _fechaInicial)
            {

                _historialBono.dtFechaFin.SelectedDate = _historialBono.dtFechaInicio.SelectedDate.Value;
                _fechaFinal = _fechaInicial;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        (DispatcherOperationCallback)delegate
                        {
                            MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                            return null;
                        }, null);
            }
        }

        /// <summary>
        /// Keeps the calendar in step with the range. Spans of up to 92 days select every day from
        /// the earlier to the later bound inclusive, so a 10-day span at midnight bounds selects 11
        /// days; longer spans leave the calendar as it was. _typeView is then set from the span
        /// alone: Month up to 60 days, Year beyond. A 91-day quarter therefore becomes Year and a
        /// 15-day fortnight becomes Month, without touching the button labels.
        /// </summary>
        public void RefreshCalendarSelection()
        {
            if (_selectedDates == null)
                _selectedDates = new List<DateTime>();

            TimeSpan diferencia = _fechaInicial - _fechaFinal;
            if (diferencia.Days <= 92)
            {
                _selectedDates.Clear();

                for (DateTime fecha = _fechaFinal; fecha.Date <= _fechaInicial.Date; fecha = fecha.AddDays(1))
                    _selectedDates.Add(fecha);
                _historialBono.calendar.SelectedDates.Clear();
                Telerik.Windows.Controls.CollectionExtensions.AddRange(_historialBono.calendar.SelectedDates, _selectedDates);
            }
            _typeView = (diferencia.Days <= 60) ? HistoryTabTypeView.Month : HistoryTabTypeView.Year;
        }

        /// <summary>
        /// Jumps to the period that contains today for the current view, starting from the first of
        /// this month and today. Only the pickers are updated; nothing here reloads the history or
        /// the range text.
        /// </summary>
        void BackToStartViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _fechaFinal = DateUtils.FirstDayOfMonth(System.DateTime.Today);
            _fechaInicial = System.DateTime.Today;

            switch (_typeView)
            {
                case HistoryTabTypeView.Fortnight:
                    // The earlier bound is day 1 at this point, so this branch gives day 1 at
                    // 00:00 to day 15 at 23:59:59, built as the 16th minus one second.
                    if (_fechaFinal.Day <= 15)
                    {
                        _fechaInicial = new System.DateTime(_fechaInicial.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                        _fechaFinal = new System.DateTime(_fechaInicial.Year, _fechaFinal.Month, 1);
                    }
                    else
                    {
                        _fechaInicial = new System.DateTime(_fechaInicial.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                        _fechaFinal = new System.DateTime(_fechaInicial.Year, _fechaFinal.Month, 16);
                    }
                    break;
                case HistoryTabTypeView.Month:
                    _fechaFinal = DateUtils.FirstDayOfMonth(_fechaFinal);
                    _fechaInicial = DateUtils.LastDayOfMonth(_fechaFinal);
                    break;
                case HistoryTabTypeView.Trimestre:
                    _fechaFinal = DateUtils.FirstDayOfQuarter(_fechaFinal);
                    _fechaInicial = DateUtils.LastDayOfQuarter(_fechaFinal);
                    break;
                // For Year, the later bound moves to the year's last day first and the earlier
                // bound is derived from it, the reverse of the other cases.
                case HistoryTabTypeView.Year:
                    _fechaInicial = DateUtils.LastDayOfYear(_fechaInicial);
                    _fechaFinal = DateUtils.FirstDayOfYear(_fechaInicial);
                    break;
            }

            UpdateDatePicker();
            return;
        }

        void BackToStartViewCommandHandlerCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Switches to fortnight steps and snaps the earlier bound to its fortnight through
        /// DateUtils, then derives the later bound from it. Like the other view commands, it only
        /// updates the pickers.
        /// </summary>
        void FortnightViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SetTypeView(HistoryTabTypeView.Fortnight);
                
            _fechaFinal = DateUtils.FirstDayOfFortnight(_fechaFinal);
            _fechaInicial = DateUtils.LastDayOfFortnight(_fechaFinal);

            UpdateDatePicker();
        }

        void FortnightViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Switches to month steps and snaps the range to the month that holds the earlier bound;
        /// only the pickers change.
        /// </summary>
        void MonthViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SetTypeView(HistoryTabTypeView.Month);
            
            _fechaFinal = DateUtils.FirstDayOfMonth(_fechaFinal);
            _fechaInicial = DateUtils.LastDayOfMonth(_fechaFinal);

            UpdateDatePicker();
        }

        void MonthViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Switches to quarter steps and snaps the range to the quarter that holds the earlier
        /// bound; only the pickers change.
        /// </summary>
        void TrimestreViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SetTypeView(HistoryTabTypeView.Trimestre);
           
            _fechaFinal = DateUtils.FirstDayOfQuarter(_fechaFinal);
            _fechaInicial = DateUtils.LastDayOfQuarter(_fechaFinal);

            UpdateDatePicker();
        }

        void TrimestreViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Switches to year steps and snaps the range to the year that holds the earlier bound;
        /// only the pickers change.
        /// </summary>
        void YearViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SetTypeView(HistoryTabTypeView.Year);
            
            _fechaFinal = DateUtils.FirstDayOfYear(_fechaFinal);
            _fechaInicial = DateUtils.LastDayOfYear(_fechaFinal);
            
            UpdateDatePicker();
        }

        void YearViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Steps the range one period back. Fortnight alternates halves: from a first half (day 1)
        /// it moves to the previous month's 16th through the last second of that month; from a
        /// second half it moves to day 1 through the 15th at 23:59:59. Trimestre shifts the later
        /// bound through the next day so month ends stay right: 30 June becomes 1 July, then 1
        /// April, then 31 March, where AddMonths(-3) alone would give 30 March.
        /// </summary>
        void PrevCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            switch (_typeView)
            {
                case HistoryTabTypeView.Fortnight:
                    if (_fechaFinal.Day == 1)
                    {
                        _fechaFinal = new System.DateTime(_fechaFinal.AddMonths(-1).Year, _fechaFinal.AddMonths(-1).Month, 16);
                        _fechaInicial = new System.DateTime(_fechaFinal.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else
                    {
                        _fechaFinal = new System.DateTime(_fechaFinal.Year, _fechaFinal.Month, 1);
                        _fechaInicial = new System.DateTime(_fechaFinal.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                    }
                    break;
                case HistoryTabTypeView.Month:
                    _fechaFinal = _fechaFinal.AddMonths(-1);
                    _fechaInicial = DateUtils.LastDayOfMonth(_fechaFinal).AddSeconds(-1);
                    break;
                case HistoryTabTypeView.Trimestre:
                    _fechaFinal = _fechaFinal.AddMonths(-3);
                    _fechaInicial = _fechaInicial.AddDays(1).AddMonths(-3).AddDays(-1);
                    break;
                case HistoryTabTypeView.Year:
                    _fechaFinal = _fechaFinal.AddMonths(-12);
                    _fechaInicial = DateUtils.LastDayOfYear(_fechaFinal).AddSeconds(-1);
                    break;
            }
            UpdateDatePicker();
            // The history reloads only when the command arrives while btnNextt or btnBackk is in
            // its pressed state. Otherwise only the pickers move until BtnPopupAceptarClick
            // applies the range.
            if (_historialBono.btnNextt.IsPressed || _historialBono.btnBackk.IsPressed)
            {
                _historialBono.txtSelectedDate.Text = RangoFechas;
                this.RefreshCalendarSelection();
                this.RefreshHistorial();
            }
            return;
        }

        void PrevCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Forward counterpart of PrevCommandHandler. A first half moves to the 16th of the same
        /// month through its last second, and a second half moves to day 1 of the next month
        /// through the 15th at 23:59:59. Trimestre uses the same next-day step, so 31 March becomes
        /// 1 April, then 1 July, then 30 June.
        /// </summary>
        void NexttCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            switch (_typeView)
            {
                case HistoryTabTypeView.Fortnight:
                    if (_fechaFinal.Day == 1)
                    {
                        _fechaFinal = new System.DateTime(_fechaFinal.Year, _fechaFinal.Month, 16);
                        _fechaInicial = new System.DateTime(_fechaFinal.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else
                    {
                        _fechaFinal = new System.DateTime(_fechaFinal.AddMonths(1).Year, _fechaFinal.AddMonths(1).Month, 1);
                        _fechaInicial = new System.DateTime(_fechaFinal.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                    }
                    break;
                case HistoryTabTypeView.Month:
                    _fechaFinal = _fechaFinal.AddMonths(1);
                    _fechaInicial = DateUtils.LastDayOfMonth(_fechaFinal).AddSeconds(-1);
                    break;
                case HistoryTabTypeView.Trimestre:
                    _fechaFinal = _fechaFinal.AddMonths(3);
                    _fechaInicial = _fechaInicial.AddDays(1).AddMonths(3).AddDays(-1);
                    break;
                case HistoryTabTypeView.Year:
                    _fechaFinal = _fechaFinal.AddMonths(12);
                    _fechaInicial = DateUtils.LastDayOfYear(_fechaFinal).AddSeconds(-1);
                    break;
            }
            UpdateDatePicker();
            if (_historialBono.btnNextt.IsPressed || _historialBono.btnBackk.IsPressed)
            {
                _historialBono.txtSelectedDate.Text = RangoFechas;
                this.RefreshCalendarSelection();
                this.RefreshHistorial();
            }
            return;
        }

        void NexttCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Writing the pickers raises their SelectionChanged handlers, which re-read both fields
        /// and may collapse an inverted pair, so the fields must hold their final values before
        /// this call.
        /// </summary>
        private void UpdateDatePicker()
        {
            _historialBono.dtFechaInicio.SelectedDate = _fechaInicial;
            _historialBono.dtFechaFin.SelectedDate = _fechaFinal;
        }

        /// <summary>
        /// Copies the labels and tooltips that SetTypeView placed on btnPrev and btnNext to
        /// btnBackk and btnNextt. If SetTypeView has not run since the last view change, the old
        /// labels are copied.
        /// </summary>
        private void RefreshToolTipButtons()
        {
            _historialBono.btnBackk.Content = _historialBono.btnPrev.Text;
            _historialBono.btnBackk.ToolTip = _historialBono.btnPrev.ToolTip;
            _historialBono.btnNextt.Content = _historialBono.btnNext.Text;
            _historialBono.btnNextt.ToolTip = _historialBono.btnNext.ToolTip;
        }

        /// <summary>
        /// Shows the small spinner. The worker hides it in RefreshHistorialData on success, or in
        /// the catch below on failure. A bono must be loaded, because the key state is built from
        /// _current before the work is queued.
        /// </summary>
        private void RefreshHistorial()
        {
            _historialBono.LoadingSmall.Visibility = Visibility.Visible;
            // The sales queries run on a thread-pool thread. The key is a fresh copy of the
            // current ID, so the worker receives the bono that was current when the request was
            // made.
            // The view, employee and dates are copied here in the same way.
            var typeView = _typeView;
            var empleadoID = _selectedEmpleado;
            var fechaFinal = _fechaFinal;
            var fechaInicial = _fechaInicial;
            ThreadPool.QueueUserWorkItem(prodKey =>
            {
                try
                {
                    RefreshHistorialData(prodKey as BonoRowKey, typeView, empleadoID, fechaFinal, fechaInicial);
                }
                catch (Exception)
                {
                    _historialBono.LoadingSmall.Dispatch(load => load.Visibility = Visibility.Hidden);
                }
            }, new BonoRowKey { BonoID = _current.BonoID });
        }

        /// <summary>
        /// Runs on the worker. Year and Trimestre views total by month and the others by day; the
        /// earlier bound is passed as the helpers' start parameter.
        /// </summary>
        private void RefreshHistorialData(BonoRowKey bonoKey, HistoryTabTypeView typeView, Guid? empleadoID, DateTime fechaFinal, DateTime fechaInicial)
        {
            IList salesData;
            if (typeView == HistoryTabTypeView.Year || typeView == HistoryTabTypeView.Trimestre)
                salesData = this.CreateDataByMonth(bonoKey.BonoID, empleadoID, fechaFinal, fechaInicial);
            else
                salesData = this.CreateDataByDay(bonoKey.BonoID, empleadoID, fechaFinal, fechaInicial);

            // Results reach the controls through each control's Dispatch helper, in the same way
            // the spinner is hidden.
            _historialBono.radChart.Dispatch(r => r.ItemsSource = salesData);
            // The chart keeps chronological order while the results list gets a reversed copy, so
            // the newest period is listed first. The cast holds because both helpers return
            // List<VentasInforme>.
            var listaOrdenada = new List<VentasInforme>((List<VentasInforme>)salesData);
            listaOrdenada.Reverse();

            _historialBono.lstResultadoVentas.Dispatch(r => r.ItemsSource = listaOrdenada);
            _historialBono.LoadingSmall.Dispatch(load => load.Visibility = Visibility.Hidden);
        }

        /// <summary>
        /// Stores the view and sets the prev/next label and tooltip for it from the localized
        /// resources. It needs the history control to exist.
        /// </summary>
        private void SetTypeView(HistoryTabTypeView value)
        {
            _typeView = value;
            switch (_typeView)            
            {
                case HistoryTabTypeView.Fortnight:
                    _historialBono.btnPrev.Text = TextResources.QuinAnt;
                    _historialBono.btnPrev.ToolTip = TextResources.QuinAnt;
                    _historialBono.btnNext.Text = TextResources.QuinSig;
                    _historialBono.btnNext.ToolTip = TextResources.QuinSig;
                    break;
                case HistoryTabTypeView.Month:
                    _historialBono.btnPrev.Text = TextResources.MesAnt;
                    _historialBono.btnPrev.ToolTip = TextResources.MesAnt;
                    _historialBono.btnNext.Text = TextResources.MesSig;
                    _historialBono.btnNext.ToolTip = TextResources.MesSig;
                    break;
                case HistoryTabTypeView.Trimestre:
                    _historialBono.btnPrev.Text = TextResources.TriAnt;
                    _historialBono.btnPrev.ToolTip = TextResources.TriAnt;
                    _historialBono.btnNext.Text = TextResources.TriSig;
                    _historialBono.btnNext.ToolTip = TextResources.TriSig;
                    break;
                case HistoryTabTypeView.Year:
                    _historialBono.btnPrev.Text = TextResources.AñoAnt;
                    _historialBono.btnPrev.ToolTip = TextResources.AñoAnt;
                    _historialBono.btnNext.Text = TextResources.AñoSig;
                    _historialBono.btnNext.ToolTip = TextResources.AñoSig;
                    break;                
            }
        }

        /// <summary>
        /// Toggles the calendar popup and closes the other popups so only one is open. On each
        /// click the calendar's selectable range is set to end a year from today and its selected
        /// date is reset to today.
        /// </summary>
        void BtnOpenCalendarClick(object sender, RoutedEventArgs e)
        {
            _historialBono.calendarPopup.IsOpen = !_historialBono.calendarPopup.IsOpen;

            if (_historialBono.confEmpleadosPopup.IsOpen)
                _historialBono.confEmpleadosPopup.IsOpen = false;
            if (_historialBono.confGeneralPopup.IsOpen)
                _historialBono.confGeneralPopup.IsOpen = false;
            if (_historialBono.exportPopup.IsOpen)
                _historialBono.exportPopup.IsOpen = false;

            _historialBono.calendar.SelectableDateEnd = System.DateTime.Today.AddYears(1);
            _historialBono.calendar.SelectedDate = System.DateTime.Today;
        }

        /// <summary>
        /// Cancel restores the fields from the range text, which RangoFechas wrote as earlier,
        /// hyphen, later, so temp[0] is the earlier bound and temp[1] the later. Convert.ToDateTime
        /// parses with the current culture, the same culture that wrote the short dates.
        /// </summary>
        void BtnPopupCancelarClick(object sender, RoutedEventArgs e)
        {
            string[] temp = _historialBono.txtSelectedDate.Text.Split('-');
            _fechaInicial = System.Convert.ToDateTime(temp[1]);
            _fechaFinal = System.Convert.ToDateTime(temp[0]);
            UpdateDatePicker();

            _historialBono.calendarPopup.IsOpen = false;
        }

        /// <summary>
        /// Applies the range from whichever popup tab is selected. On the calendar tab with no
        /// selection, a default length ending today is chosen by view: 3 months, 12 months, or
        /// otherwise 30 days. A selection is sorted and its first and last days become the bounds.
        /// More than 31 selected days groups by month (Year) and up to 31 by day (Month). The count
        /// decides, not the span, so 20 scattered days across three months still chart by day.
        /// </summary>
        void BtnPopupAceptarClick(object sender, RoutedEventArgs e)
        {
            //si la selección viene del calendario
            if (_historialBono.tabCalendar.IsSelected)
            {
                _historialBono.radChart.DefaultView.ChartArea.EnableAnimations = true;
                if (_historialBono.calendar.SelectedDates.Count == 0)
                {
                    if (_typeView == HistoryTabTypeView.Trimestre)
                    {
                        _fechaInicial = System.DateTime.Today;
                        _fechaFinal = System.DateTime.Today.AddMonths(-3);
                    }
                    else if (_typeView == HistoryTabTypeView.Year)
                    {
                        _fechaInicial = System.DateTime.Today;
                        _fechaFinal = System.DateTime.Today.AddMonths(-12);
                    }
                    else
                    {
                        _fechaInicial = System.DateTime.Today;
                        _fechaFinal = _fechaInicial.AddDays(-30);
                    }
                    _selectedDates = null;
                }
                else
                {
                    List<System.DateTime> fechasSeleccionadas = new List<System.DateTime>();
                    fechasSeleccionadas.AddRange(_historialBono.calendar.SelectedDates);
                    fechasSeleccionadas.Sort();
                    _selectedDates = fechasSeleccionadas;

                    _fechaFinal = fechasSeleccionadas[0];
                    _fechaInicial = fechasSeleccionadas[fechasSeleccionadas.Count - 1];
                    if (fechasSeleccionadas.Count > 31)
                        _typeView = HistoryTabTypeView.Year;
                    else
                        _typeView = HistoryTabTypeView.Month;

                }
                _historialBono.txtSelectedDate.Text = RangoFechas;
                _historialBono.dtFechaInicio.SelectedDate = _fechaInicial;
                _historialBono.dtFechaFin.SelectedDate = _fechaFinal;
                RefreshHistorial();
            }
            //si la selección viene del avance por botones
            if (_historialBono.tabAdvance.IsSelected)
            {
                _historialBono.txtSelectedDate.Text = RangoFechas;
                RefreshCalendarSelection();
                RefreshToolTipButtons();
                RefreshHistorial();
                _historialBono.calendarPopup.IsOpen = false;
            }
        }

        void BtnConfEmpleadosClick(object sender, RoutedEventArgs e)
        {
            _historialBono.confEmpleadosPopup.IsOpen = !_historialBono.confEmpleadosPopup.IsOpen;
            if (_historialBono.confGeneralPopup.IsOpen)
                _historialBono.confGeneralPopup.IsOpen = false;
            if (_historialBono.calendarPopup.IsOpen)
                _historialBono.calendarPopup.IsOpen = false;
            List<EmpleadoRow> lstEmpleados = new List<EmpleadoRow>();
            EmpleadoRow empleadoTodos = new EmpleadoRow();
            empleadoTodos.EmpleadoID = Guid.Empty;
            empleadoTodos.Nombre = "Todos";
            lstEmpleados.Add(empleadoTodos);
            lstEmpleados.AddRange(Source.TicketManager.Current.EmpleadoManager.View.Cast<EmpleadoRow>());
            _historialBono.lstEmpleados.ItemsSource = lstEmpleados;
            //utilizado para la carga de la configuración guardada
            if (_selectedEmpleado != null)
            {
                // Seleccionar los empleados guardados
                foreach (EmpleadoRow empleado in lstEmpleados.Where(empleado => empleado.EmpleadoID.Equals(_selectedEmpleado.Value)))
                    _historialBono.lstEmpleados.SelectedItem = empleado;
            }
        }

        void BtnPopupConfEmpleadosCancelarClick(object sender, RoutedEventArgs e)
        {
            _historialBono.confEmpleadosPopup.IsOpen = false;
        }

        void BtnPopupConfEmpleadosAceptarClick(object sender, RoutedEventArgs e)
        {
            _historialBono.radChart.DefaultView.ChartArea.EnableAnimations = true;
            _historialBono.confEmpleadosPopup.IsOpen = false;

            var empleadoSeleccionado = _historialBono.lstEmpleados.SelectedItem as EmpleadoRow;
            _selectedEmpleado = empleadoSeleccionado == null || empleadoSeleccionado.Nombre == "Todos" ?
                                              (Guid?)null : empleadoSeleccionado.EmpleadoID;
            this.RefreshHistorial();
        }

        /// <summary>
        /// Toggles the export popup and closes the employee, general and calendar popups.
        /// </summary>
        void BtnExportClick(object sender, RoutedEventArgs e)
        {
            _historialBono.exportPopup.IsOpen = !_historialBono.exportPopup.IsOpen;
            if (_historialBono.confEmpleadosPopup.IsOpen)
                _historialBono.confEmpleadosPopup.IsOpen = false;
            if (_historialBono.confGeneralPopup.IsOpen)
                _historialBono.confGeneralPopup.IsOpen = false;
            if (_historialBono.calendarPopup.IsOpen)
                _historialBono.calendarPopup.IsOpen = false;
        }

        void BtnPopupExportCancelarClick(object sender, RoutedEventArgs e)
        {
            _historialBono.exportPopup.IsOpen = false;
        }

        /// <summary>
        /// Asks for confirmation, then shows a save dialog; an empty file name, as from a cancelled
        /// dialog, skips the export. Any exception, including having no format selected when the
        /// dialog is built, shows the export-path error.
        /// </summary>
        void BtnPopupExportAceptarClick(object sender, RoutedEventArgs e)
        {
            _historialBono.exportPopup.IsOpen = false;
            if (MessageBoxPridaBex.Show(TextResources.QuestionExportNow, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    System.Windows.Forms.SaveFileDialog dialog = PrepareSaveDialog();

                    dialog.ShowDialog();
                    if (dialog.FileName != String.Empty)
                    {
                        ExportTheFile(dialog.FileName, true);
                        MessageBoxPridaBex.Show(TextResources.InfoExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                catch (Exception)
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorRutaExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Writes the chart in the chosen format: PNG or BMP images at 96 dpi, Excel XML for XLSX,
        /// or XPS. Any other value falls back to PNG.
        /// </summary>
        private void ExportTheFile(string fileName, bool isVentas)
        {
            switch (_historialBono.cmbFormato.SelectedItem.ToString())
            {
                case "PNG":
                    _historialBono.radChart.Save(fileName, 96, 96, new PngBitmapEncoder());
                    break;
                case "BMP":
                    _historialBono.radChart.Save(fileName, 96, 96, new BmpBitmapEncoder());
                    break;
                case "XLSX":
                    _historialBono.radChart.ExportToExcelML(fileName);
                    break;
                case "XPS":
                    _historialBono.radChart.ExportToXps(fileName);
                    break;
                default:
                    _historialBono.radChart.Save(fileName, 96, 96, new PngBitmapEncoder());
                    break;
            }
        }

        /// <summary>
        /// Accordion index 0 sends the chart straight to PrintVisual without showing the dialog.
        /// Any other index shows the dialog and, if confirmed, paginates the result list's rows
        /// into a table sized to the printable area.
        /// </summary>
        private void BtnPrintHistorialClick(object sender, RoutedEventArgs e)
        {
            if (_historialBono.historialAccordionVentas.SelectedIndex == 0)
            {
                PrintDialog pd = new PrintDialog();
                pd.PrintVisual(_historialBono.radChart, "Gráfica Historial de Ventas");
            }
            else
            {
                PrintDialog dialog = new PrintDialog();
                if (dialog.ShowDialog() == true)
                {
                    Pridabex.Windows.Controls.TabularPaginator paginator = new Pridabex.Windows.Controls.TabularPaginator(_historialBono.lstResultadoVentas.Items.Cast<VentasInforme>().Cast<object>().ToList(), "Listado Historial de Ventas por Bono", true, new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight));
                    dialog.PrintDocument(paginator, "Listado Historial de Ventas");
                }
            }            
        }

        /// <summary>
        /// Drills from a month bar into that month, and only in the month-grouped Year and
        /// Trimestre views. The month comes from the data item's Fecha, or, when the item is not a
        /// VentasInforme, from the category label read as a Spanish three-letter month, a space and
        /// a year. An unmatched abbreviation leaves mes at 0, the DateTime constructor throws, and
        /// the empty catch leaves the range unchanged.
        /// </summary>
        void RadChartAreaItemClick(object sender, Telerik.Windows.Controls.Charting.ChartItemClickEventArgs e)
        {
            if (_typeView == HistoryTabTypeView.Fortnight || _typeView == HistoryTabTypeView.Month)
                return;

            try
            {
                VentasInforme item = e.DataPoint.DataItem as VentasInforme;
                if (item == null)
                {
                    string label = e.DataPoint.XCategory;
                    int mes = 0;
                    int space = label.IndexOf(" ");
                    // Taking the substring from the space keeps a leading space, which
                    // Convert.ToInt32 accepts. For a label of "ago", a space and four digits,
                    // space is 3 and the month text "ago" maps to 8.
                    int year = Convert.ToInt32(label.Substring(space, label.Length - space));
                    switch (label.Substring(0, space))
                    {
                        case "ene":
                            mes = 1;
                            break;
                        case "feb":
                            mes = 2;
                            break;
                        case "mar":
                            mes = 3;
                            break;
                        case "abr":
                            mes = 4;
                            break;
                        case "may":
                            mes = 5;
                            break;
                        case "jun":
                            mes = 6;
                            break;
                        case "jul":
                            mes = 7;
                            break;
                        case "ago":
                            mes = 8;
                            break;
                        case "sep":
                            mes = 9;
                            break;
                        case "oct":
                            mes = 10;
                            break;
                        case "nov":
                            mes = 11;
                            break;
                        case "dic":
                            mes = 12;
                            break;
                    }
                    System.DateTime fecha = new System.DateTime(year, mes, 1);
                    _fechaInicial = DateUtils.LastDayOfMonth(fecha);
                    _fechaFinal = DateUtils.FirstDayOfMonth(fecha);
                }
                else
                {
                    _fechaInicial = DateUtils.LastDayOfMonth(item.Fecha);
                    _fechaFinal = DateUtils.FirstDayOfMonth(item.Fecha);
                }
                // _typeView is set to Month directly, so the reload groups by day. The pickers and
                // button labels are not updated here.
                _historialBono.txtSelectedDate.Text = RangoFechas;
                _typeView = HistoryTabTypeView.Month;
                RefreshHistorial();
            }
            catch { }
        }

        /// <summary>
        /// Formats the tooltip as currency with no decimal places, so 1234.56 is shown rounded to
        /// 1,235 with the current culture's symbol and separators.
        /// </summary>
        static void radChartArea_ItemToolTipOpening(Telerik.Windows.Controls.Charting.ItemToolTip2D tooltip, Telerik.Windows.Controls.Charting.ItemToolTipEventArgs e)
        {
            tooltip.Content = string.Format("Total {0:C0}", e.DataPoint.YValue);
        }

        //Método equivalente a CreateData de ConsultaVentas pero en este caso sustituye el servicioID por el bonoID y filtra solo las ventas de bono.
        private List<VentasInforme> CreateDataByMonth(long? bonoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            //solo si el tipo de busqueda es anual o trimestral se mostrará por meses
            List<VentasInforme> SalesData = new List<VentasInforme>();
            // Builds one entry per calendar month the range touches. The first entry starts on the
            // 1st of the start month, and the loop runs while that month start is before the last
            // millisecond of the end day. A start on the 15th of January and an end on the 10th of
            // March give three entries, each totalled over the whole month and labelled with the
            // culture's abbreviated month name and the year.
            DateTime fechaIni = fechaInicial.Date;
            DateTime ficFin = (fechaFinal.Date.AddDays(1)).AddMilliseconds(-1);

            DateTime tempDateIni = new DateTime(fechaIni.Year, fechaIni.Month, 1);
            DateTime tempDateFin = DateUtils.LastDayOfMonth(tempDateIni);

            while (tempDateIni < ficFin)
            {
                SalesData.Add(new VentasInforme(
                                TotalVentasMonth(bonoID, empleadoID, tempDateIni, tempDateFin),
                                tempDateIni.ToString("MMM", System.Globalization.CultureInfo.CurrentCulture) + " " + tempDateIni.Year,
                                tempDateIni));
                tempDateIni = tempDateIni.AddMonths(1);
                tempDateFin = DateUtils.LastDayOfMonth(tempDateIni);
            }
            return SalesData;
        }

        /// <summary>
        /// Sums TotalVentas over the bono's sale rows in the period, skipping rows without a value.
        /// The 0 seed makes an empty result 0, so the cast from decimal? always succeeds.
        /// </summary>
        private static decimal TotalVentasMonth(long? bonoID, Guid? empleadoID, System.DateTime fechaInicial, System.DateTime fechaFinal)
        {
            //Queremos el total por mes, por ejemplo queremos el total de ventas del servicio1, en agosto 2012
            var lstService = Service.VentaHistory.GetVentasBonoByBonoID(bonoID,empleadoID, fechaInicial, fechaFinal).Where(vbhd => vbhd.TotalVentas.HasValue);
            decimal? sumaTotalMes = lstService.Aggregate((decimal?)0, (current, vbhd) => current + vbhd.TotalVentas.Value);
            return (decimal) sumaTotalMes;
        }

        /// <summary>
        /// Builds one entry per day from the start date's midnight. Each day is queried from 00:00
        /// to 23:59:59.999 and labelled as a two-digit day plus the full month name, so the 1st to
        /// the 3rd give three entries.
        /// </summary>
        private List<VentasInforme> CreateDataByDay(long? bonoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        //Método con la misma operativa que el CreateData de los informes pero con filtros específicos
        {
            List<VentasInforme> SalesData = new List<VentasInforme>();
            DateTime fechaIni = fechaInicial.Date;
            DateTime ficFin = (fechaFinal.Date.AddDays(1)).AddMilliseconds(-1);

            DateTime tempDateIni = fechaIni;
            DateTime tempDateFin = tempDateIni.AddDays(1).AddMilliseconds(-1);

            while (tempDateIni < ficFin)
            {
                SalesData.Add(new VentasInforme(
                                TotalVentasDay(bonoID, empleadoID, tempDateIni, tempDateFin),
                                tempDateIni.ToString("dd") + " " + tempDateIni.ToString("MMMM", System.Globalization.CultureInfo.CurrentCulture),
                                tempDateIni));
                tempDateIni = tempDateIni.AddDays(1);
                tempDateFin = tempDateIni.AddDays(1).AddMilliseconds(-1);
            }
            return SalesData;
        }

        /// <summary>
        /// Same summation as TotalVentasMonth over a one-day window; rows with no total are skipped
        /// and no rows give 0.
        /// </summary>
        private static decimal TotalVentasDay(long? bonoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            var lstService = Service.VentaHistory.GetVentasBonoByBonoID(bonoID, empleadoID, fechaInicial, fechaFinal).Where(vbhd => vbhd.TotalVentas.HasValue);
            decimal? sumaTotalMes = lstService.Aggregate((decimal?)0, (current, vbhd) => current + vbhd.TotalVentas.Value);
            return (decimal)sumaTotalMes;
        }

        /// <summary>
        /// Tells the base update which row to change: table bono, key column bonoid, matched by
        /// _keySaved.BonoID. Because of this, a new code held in _current.BonoID does not redirect
        /// the update to another row.
        /// </summary>
        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            tableName = "bono";
            tableKeyName = "bonoid";
            tableKeyValue = _keySaved.BonoID;
        }

        /// <summary>
        /// Runs the catalog search with the stored filters (ID, name, department, category, class)
        /// and keeps the results for the command guards.
        /// </summary>
        protected override IList OnExecSearch()
        {
            _bonos =
                Service.Catalogo.SearchBono(_params.BonoID, _params.Nombre, _params.Departamento, _params.Categoria, _params.Clase,
                                       null, null);
          
            return _bonos;
        }

        /// <summary>
        /// Registers the form's editable controls with the base as data controls, including both
        /// photo controls and the period radios.
        /// </summary>
        protected override void InitDataControls()
        {
            RegisterDataControl(_detailContent.txtCodigo);
            RegisterDataControl(_detailContent.txtNombre);
            RegisterDataControl(_detailContent.txtPvp);
            RegisterDataControl(_detailContent.cbImpVenta);
            RegisterDataControl(_detailContent.chActivo);
            RegisterDataControl(_detailContent.fotoBono);
            RegisterDataControl(_detailContent.fotoBono2);
            RegisterDataControl(_detailContent.rbSemana);
            RegisterDataControl(_detailContent.rbQuincena);
            RegisterDataControl(_detailContent.rbMes);
            RegisterDataControl(_detailContent.txtDescripcion);
            RegisterDataControl(_detailContent.txtPuntos);
            RegisterDataControl(_detailContent.chActivarPuntos);
            RegisterDataControl(_detailContent.chGenerico);
            RegisterDataControl(_detailContent.txtNumSesiones);
        }

        /// <summary>
        /// On a new search selection, loads the bono synchronously and passes its name to the photo
        /// control's image search.
        /// </summary>
        protected override void OnSearchCurrentChanged(object current)
        {
            if (current == null)
                return;

            BonoSearchResult c = current as BonoSearchResult;
            RefreshCurrent(c.BonoID);

            ActualizaGoogleSearchText();
        }

        /// <summary>
        /// Gathers data for OnRefreshCurrentAsync: the service lines of Key wrapped as
        /// BonoServiciosLine, and the service list captured by RefreshCurrent. Once the history tab
        /// exists, it also adds sales rows for the current range, employee and grouping, using the
        /// same month-or-day choice as RefreshHistorialData but computed here directly.
        /// </summary>
        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;
            if (current == null)
                return;

            BonoDataAsync data = new BonoDataAsync();
            
            data.LstServiciosBono = new List<Pridabex.Windows.Source.BonoServiciosLine>();
            foreach (
                var item in
                    Service.Catalogo.GetServiciosByBono(Key).Select(bs => new Pridabex.Windows.Source.BonoServiciosLine(bs)))
            {
                data.LstServiciosBono.Add(item);
            }
            data.LstServicios = LstServiciosTemp;
            if (_historialBono != null)
            {
                if (_tempVentasInforme != null)
                    _tempVentasInforme.Clear();

                if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre)
                    _tempVentasInforme = this.CreateDataByMonth(_current.BonoID, _selectedEmpleado, _fechaFinal, _fechaInicial);
                else
                    _tempVentasInforme = this.CreateDataByDay(_current.BonoID, _selectedEmpleado, _fechaFinal, _fechaInicial);

                data.LstVentasInforme = _tempVentasInforme;
            }

            dataResult = data;
        }

        /// <summary>
        /// Loads a bono and prepares the form. The content panel is hidden behind the loading
        /// panel, which OnRefreshCurrentAsync shows again, and then the editors are enabled. If the
        /// bono is not found, the panels stay as set here. Any exception re-runs the search
        /// instead.
        /// </summary>
        private void RefreshCurrent(long bonoID)
        {
            if (_historialBono != null)
                _historialBono.LoadingSmall.Visibility = Visibility.Visible;
            _detailContent.panContenido.Visibility = Visibility.Hidden;
            _detailContent.panContenidoLoading.Visibility = Visibility.Visible;
            Key = new BonoRowKey
            {
                BonoID = bonoID
            };
            try
            {
                _current = Service.Catalogo.GetBono(Key);
                if (_current != null)
                {
                    _keySaved.BonoID = _current.BonoID;
                    var services = Service.Catalogo.GetServiciosByBono(_keySaved);
                    // Marks the load as complete, so OnActivate will not discard this bono as a
                    // failed insert.
                    _resultInsert = true;

                    _detailContent.DataContext = _current;
                    _detailContent.tbiContenido.DataContext = services;

                    _detailContent.grpClasificacion.IsEnabled = true;
                    _detailContent.chActivarPuntos.IsEnabled = true;
                    _detailContent.txtPvp.IsEnabled = true;
                    _detailContent.cbImpVenta.IsEnabled = true;
                    _detailContent.chActivo.IsEnabled = true;
                    _detailContent.tbiTarifas.IsEnabled = true;
                    _detailContent.tbiContenido.IsEnabled = true;
                    _detailContent.tbiDescripcion.IsEnabled = true;
                    _detailContent.tbiHistorial.IsEnabled = true;
                    _detailContent.rbAño.IsEnabled = true;
                    _detailContent.rbMes.IsEnabled = true;
                    _detailContent.rbQuincena.IsEnabled = true;
                    _detailContent.rbSemana.IsEnabled = true;
                    _detailContent.rbSinCaducidad.IsEnabled = true;
                    _detailContent.fotoBono.IsEnabled = true;
                    _detailContent.btCambiarClasificacion.IsEnabled = true;

                    _detailContent.txtPuntos.IsEnabled = _current.ActivarPuntos;

                    // The modifiable answer is cached per bono, so it is cleared before being read
                    // for the newly loaded one. Generic can be changed only on a modifiable bono,
                    // and the session count only when generic is both enabled and checked.
                    ResetBonoCanBeModified();
                    _detailContent.chGenerico.IsEnabled = BonoCanBeModified();

                    _detailContent.txtNumSesiones.IsEnabled = _detailContent.chGenerico.IsEnabled && _detailContent.chGenerico.IsChecked.GetValueOrDefault();

                    this.EnableOnInsert();

                    // Checks the radio button that matches the stored period; a period with no
                    // matching radio leaves the radios as they were.
                    if (_current.BonoPeriodoID == (int)BonoPeriodo.Semana)
                        _detailContent.rbSemana.IsChecked = true;
                    if (_current.BonoPeriodoID == (int)BonoPeriodo.Quincena)
                        _detailContent.rbQuincena.IsChecked = true;
                    if (_current.BonoPeriodoID == (int)BonoPeriodo.Mes)
                        _detailContent.rbMes.IsChecked = true;
                    if (_current.BonoPeriodoID == (int)BonoPeriodo.SinCaducidad)
                        _detailContent.rbSinCaducidad.IsChecked = true;
                    if (_current.BonoPeriodoID == (int)BonoPeriodo.Año)
                        _detailContent.rbAño.IsChecked = true;

                    // The tariff hour selector is reset to tariff 0 before this bono's tariffs are
                    // loaded.
                    _detailContent.selectHoursWeek.Tarifa = 0;
                    _detailContent.LoadTarifas(_current);
                    _detailContent.lblTarifasDesactivadas.Visibility = (Parameters.Default.TarifasActivas) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;

                    // Captures the service catalog with the current name filter for the picker
                    // list, which the async half binds.
                    LstServiciosTemp = Service.Catalogo.SearchServicioFotoTarifa(null, _detailContent.txtSearchNombreServicio.Text, String.Empty,
                                                     String.Empty, String.Empty, null);
                    // The image delete buttons are shown only when the bono has a photo.
                    if (Current.Foto != null)
                    {
                        _detailContent.fotoBono.IsVisibleEliminarImagen = Visibility.Visible;
                        _detailContent.fotoBono2.IsVisibleEliminarImagen = Visibility.Visible;
                    }
                    else
                    {
                        _detailContent.fotoBono.IsVisibleEliminarImagen = Visibility.Hidden;
                        _detailContent.fotoBono2.IsVisibleEliminarImagen = Visibility.Hidden;
                    }

                    (Content as FormBase).grdMain.IsEnabled = true;

                }
            }
            catch
            {
                this.Search();
            }
        }

        private string _totalBonoServ;
        /// <summary>
        /// Total of the services as text; setting it raises PropertyChanged.
        /// </summary>
        public String TotalBonoService
        {
            get { return _totalBonoServ; }
            set
            {
                _totalBonoServ = value;
                OnPropertyChanged("TotalBonoService");
            }
        }

        /// <summary>
        /// Sums the service prices from whichever list is given (bs when not null, otherwise b). It
        /// shows the total, the bono price and the margin, which is the total minus the price with
        /// its share of the total. Services of 100 and a price of 80 give a margin of 20 and
        /// 20.00%, while a total of 0 shows just "0".
        /// </summary>
        private void RefreshTotalServicesBono(List<Pridabex.Windows.Source.BonoServiciosLine> bs, List<BonoServicios> b)
        {
            decimal temp = 0;
            if (bs == null)
            {
                //resultado del método get services
                foreach (var item in b)
                {
                    temp += item.PvpServicio1;
                }
            }
            else
            {
                // resultado del metodo Async
                foreach (var item in bs)
                    {
                        temp += item.PvpServicio1;
                    }
                }     

            _detailContent.lbTotal.Content = temp.ToString("c");
            _detailContent.lblpvpCont.Content = _current.Pvp.ToString("c");
            _detailContent.lblMargin.Content = (temp == 0 ? "0" : (temp - _current.Pvp).ToString("c") + "  (" + (((temp - _current.Pvp) * 100) / (temp == 0 ? 1 : temp)).ToString("0.00") + "%)");
        }

        /// <summary>
        /// Binds the async data on the UI thread side: the service catalog, the bono lines as
        /// BonoServiciosLine, the totals, and, when the history tab exists, the sales rows to both
        /// chart and list in the same chronological order. The panels are restored even when data
        /// is null, so the loading state always ends here.
        /// </summary>
        protected override void OnRefreshCurrentAsync(object data)
        {           
            var concreteData = data as BonoDataAsync;

            if (concreteData != null)
            {
                _detailContent.lstServicio.ItemsSource = concreteData.LstServicios;

                _detailContent.lvServiciosBono.ItemsSource = concreteData.LstServiciosBono;
                RefreshTotalServicesBono(bs: concreteData.LstServiciosBono, b: null);
                
                if (_historialBono != null)
                {
                    _historialBono.radChart.ItemsSource = concreteData.LstVentasInforme;
                    _historialBono.lstResultadoVentas.ItemsSource = concreteData.LstVentasInforme;
                }
                _detailContent.tbIndexChanged = true;
            }

            if (_historialBono != null)
            {
                _historialBono.panHistorial.Visibility = Visibility.Visible;
                _historialBono.LoadingSmall.Visibility = Visibility.Hidden;

            }
            _detailContent.panContenido.Visibility = Visibility.Visible;
            _detailContent.panContenidoLoading.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the classification selector for the bono. Only an explicit true reloads the bono
        /// and re-runs the search; false or null changes nothing.
        /// </summary>
        void BtCambiarClasificacionClick(object sender, EventArgs e)
        {
            bool? resultado = Source.ModalWindowExtensions.CustomShowDialog(new SelectorClasificacion(null, null, _current));
            if (resultado != null)
            {
                if ((bool) resultado)
                {
                    RefreshCurrent(_current.BonoID);
                    this.Search();
                }
            }
        }

        /// <summary>
        /// Inserts _current after trimming its name. On a code clash it finds which product,
        /// service or bono already uses the typed code: a deleted bono can be restored and loaded
        /// instead (returning true), while an active item is reported and the search re-run. On a
        /// name clash it offers the same restore for a deleted bono with that name, and otherwise
        /// marks the name invalid and clears it. Only a successful AddBono reaches the success
        /// block.
        /// </summary>
        protected override bool DoInsert()
        {
            _resultInsert = false;
            BonoRowKey key = null;

            _current.Nombre = _current.Nombre.Trim();

            try
            {
                Service.Catalogo.AddBono(_current, out key);
                _resultInsert = true;
            }
            catch (PrimaryKeyConstraintException exc)
            {
                ProductoRow producto = null;
                ServicioRow servicio = null;
                BonoRow bono = null;
                // Mensaje de error
                TranslateErrorMessageOnUpdate(exc);
                _resultInsert = false;

                // Marcar ErrorContent
                BindingExpression be = null;

                // The lookup converts the code box text, so that text must parse as a number here.
                Service.Catalogo.GetProductoOrServicioOrBono(Convert.ToInt64(_detailContent.txtCodigo.Text), out producto, out servicio, out bono);

                if (bono != null)
                {
                    if (bono.Eliminado == true)
                    {
                        if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionCreateBonoCodigoErrorBono, bono.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Bono", "eliminado", 0, "bonoID", bono.BonoID);
                            this.Search();
                            this.RefreshCurrent(bono.BonoID);
                            return true;
                        }

                        MessageBoxPridaBex.Show(string.Format("Se Generará un código automáticamente." ), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddBonoCodigoErrorBonoActual, bono.BonoID), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        this.Search();
                    }
                }
                else if (producto != null)
                {
                    MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddProductoCodigoErrorProductoActual, producto.ProductoID), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    this.Search();
                }
                else if (servicio != null)
                {
                    MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddServicioCodigoErrorServicioActual, servicio.ServicioID), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    this.Search();
                }

                be = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);

                // Error content is attached to the code box only when the clash is with a bono;
                // clashes with products and services are reported only by their message box.
                if(bono != null)
                System.Windows.Controls.Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, string.Format(TextResources.QuestionAddBonoCodigoErrorBonoActual, bono.BonoID), exc));

                _detailContent.txtCodigo.Focus();
               
            }
            catch (DuplicateMainNameConstraintException exc)
            {
                // Mensaje de error
                TranslateErrorMessageOnUpdate(exc);
                _resultInsert = false;

                // Marcar ErrorContent
                BindingExpression be = null;
                var bono = Service.Catalogo.GetBonoByName(_detailContent.txtNombre.Text);
                if (bono != null && bono.Eliminado == true)
                {
                    if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionCreateBonoNombreErrorBono, bono.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                    {

                        Service.Common.Update("Bono", "eliminado", 0, "bonoID", bono.BonoID);
                        this.Search();
                        this.RefreshCurrent(bono.BonoID);
                        return true;
                    }
                }

                be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                System.Windows.Controls.Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, "Ya existe un bono con ese nombre.", exc));
                _detailContent.txtNombre.Clear();
            }

            // On success the search filters are reset, the new key becomes both the current and
            // the saved key, and the editors and tabs disabled for the insert are enabled again.
            if (_resultInsert == true)
            {
                _params.Reset(true);
                _current.BonoID = key.BonoID;
                _keySaved.BonoID = key.BonoID;

                _detailContent.grpClasificacion.IsEnabled = true;
                _detailContent.chActivarPuntos.IsEnabled = true;
                _detailContent.txtPvp.IsEnabled = true;
                _detailContent.cbImpVenta.IsEnabled = true;
                _detailContent.txtPuntos.IsEnabled = _current.ActivarPuntos;
                _detailContent.chActivo.IsEnabled = true;
                _detailContent.tbiTarifas.IsEnabled = true;
                _detailContent.tbiContenido.IsEnabled = true;
                _detailContent.tbiDescripcion.IsEnabled = true;
                _detailContent.tbiHistorial.IsEnabled = true;
                _detailContent.rbAño.IsEnabled = true;
                _detailContent.rbMes.IsEnabled = true;
                _detailContent.rbQuincena.IsEnabled = true;
                _detailContent.rbSemana.IsEnabled = true;
                _detailContent.rbSinCaducidad.IsEnabled = true;
                _detailContent.fotoBono.IsEnabled = true;
                _detailContent.btCambiarClasificacion.IsEnabled = true;

                this.EnableOnInsert();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts a new bono unless the demo limit is reached. Without a valid license, the
        /// non-deleted bonos are counted and compared with Const.MaxBonos; with a valid license the
        /// count stays 0. The new row gets default department, tax, period and flag values and is
        /// bound with an empty code. At the limit a stop message is shown and the state returns to
        /// View.
        /// </summary>
        protected override void OnInitInsert()
        {
            int totalBonos = 0;
            if (!Service.Licensing.IsValid())
            {
                totalBonos +=
                    Service.Catalogo.GetAllBonos().Count(
                        b => b.Eliminado != true);
                
            }
            else
            {
                totalBonos = 0;
            }
            if (totalBonos < Pridabex.Windows.Source.Base.Const.MaxBonos)
            {

                _current = new BonoRow
                               {
                                   DepartamentoID = Parameters.Default.Departamento,
                                   ImpuestoID = 1,
                                   BonoPeriodoID = 4,
                                   Activo = true,
                                   Generico = false,
                                   NumSesiones = null
                               };

                // Service lines are fetched and bound for the new row's key, which has not been
                // saved yet, in the same way as for a loaded bono.
                _keySaved.BonoID = _current.BonoID;
                var services = Service.Catalogo.GetServiciosByBono(_keySaved);

                _current.ActivarPuntos = false;
                _current.Puntos = 0;
                _current.Eliminado = false;
                _current.Pvp = 0;
                _detailContent.DataContext = _current;
                _detailContent.txtCodigo.Text = string.Empty;
                _detailContent.tbiContenido.DataContext = services;

                RefreshServiciosInBono(_current.BonoID);

                _detailContent.rbSinCaducidad.IsChecked = true;
                _detailContent.txtPuntos.IsEnabled = false;
                _detailContent.txtNumSesiones.IsEnabled = false;

                _detailContent.LoadTarifas(_current);
                _detailContent.tbiGeneral.IsSelected = true;
                _detailContent.tbiGeneral.Focus();
                // Focus ends on the code box after the General tab is selected. The tabs and
                // toolbar then stay disabled until an insert succeeds.
                _detailContent.txtCodigo.Focus();
                _detailContent.btCambiarClasificacion.IsEnabled = false;
                this.DisableOnInsert();
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.LimiteBonosDemo, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                ChangeState(Source.EditBaseControllerState.View);
            }
        }

        /// <summary>
        /// Deletes the bono only if it can be modified and the user confirms. It then clears
        /// _current and lets the base finish. Declining returns with nothing changed.
        /// </summary>
        protected override void OnInitDelete()
        {
            if (!BonoCanBeModified())
            {
                MessageBoxPridaBex.Show(TextResources.BONO_Warning_EditNotAllowed, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionDeleteBono, _current.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.MessageBoxResult.Yes)
                return;
            BonoRowKey key = new BonoRowKey
                                 {
                                     BonoID = _current.BonoID
                                 };
            Service.Catalogo.DeleteBono(key);
            _current = null;
            base.OnInitDelete();
        }

        private void DisableOnInsert()
        {
            EnableOnInsert(false);
        }

        private void EnableOnInsert()
        {
            EnableOnInsert(true);
        }

        /// <summary>
        /// Enables or disables the content, description, tariff and history tabs and the form
        /// toolbar together. DisableOnInsert runs from OnInitInsert; EnableOnInsert runs after a
        /// load, a successful insert and a discarded insert in OnActivate.
        /// </summary>
        private void EnableOnInsert(bool enable)
        {
            _detailContent.tbiContenido.IsEnabled = enable;
            _detailContent.tbiDescripcion.IsEnabled = enable;
            _detailContent.tbiTarifas.IsEnabled = enable;
            _detailContent.tbiHistorial.IsEnabled = enable;
            (Content as FormBase).toolMain.IsEnabled = enable;
        }

        /// <summary>
        /// Finds the loaded bono's row in the search results by ID. Returns null when nothing is
        /// loaded or the row is not in the list. The view is expected to be a
        /// List&lt;BonoSearchResult&gt;.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view)
        {
            if (_current == null)
                return null;

            return
                (view as List<BonoSearchResult>).FirstOrDefault(
                    item => item.BonoID == _current.BonoID);
        }

        /// <summary>
        /// Copies the current code into the saved key, so later column updates locate the row under
        /// its new key.
        /// </summary>
        protected override void OnTableKeyUpdated()
        {
            _keySaved.BonoID = _current.BonoID;
        }

        /// <summary>
        /// Fails when the name is empty or the base validation fails; an empty name short-circuits,
        /// so the base check is not run then. Only in Add mode with an empty name is the name box
        /// marked and a warning shown; other failures return false with no message here.
        /// </summary>
        protected override bool ValidateCurrent(bool notificar)
        {
            if (String.IsNullOrEmpty(_current.Nombre) || !base.ValidateCurrent(notificar))
            {
                if (State == Source.EditBaseControllerState.Add && String.IsNullOrEmpty(_current.Nombre))
                {
                    BindingExpression b2 = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    System.Windows.Controls.Validation.MarkInvalid(b2, new ValidationError(new ExceptionValidationRule(), b2, "Debe rellenar el nombre al menos.", new Exception()));

                    MessageBoxPridaBex.Show("¡Atención!\nEl campo nombre está vacío.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves one edited control. An empty name is first reverted from the database. Photo and
        /// code each go through DoInternalUpdate with the bound property path, and the code branch
        /// turns constraint errors into prompts and an invalid mark. The name has its own duplicate
        /// handling. Every other control goes to the base update, whose failure only shows a
        /// warning while true is still returned.
        /// </summary>
        protected override bool DoUpdate(Control control)
        {
            if (control == _detailContent.txtNombre)
            {
                _detailContent.txtNombre.Text = _detailContent.txtNombre.Text.Trim();
                if (_detailContent.txtNombre.Text.Length < 1)
                {
                    MessageBoxPridaBex.Show("El nombre no puede estar vacío", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    // Reloads the stored bono by its current ID to put its name back into the box.
                    BonoRowKey key = new BonoRowKey { BonoID = _current.BonoID };
                    BonoRow b = Service.Catalogo.GetBono(key);
                    _detailContent.txtNombre.Text = b.Nombre;
                    return false;
                }

            }

            if (control == _detailContent.fotoBono || control == _detailContent.fotoBono2)
            {
                string propertyName = BindingOperations.GetBinding(control, Controls.Photo.ImageProperty).Path.Path;
                object value = _current.Foto;
                return DoInternalUpdate(propertyName, value);
            }
            // Empty or whitespace codes are refused before any update; otherwise the value sent is
            // _current.BonoID.
            if (control == _detailContent.txtCodigo)
            {
                if (String.IsNullOrWhiteSpace(_detailContent.txtCodigo.Text))
                {
                    MessageBoxPridaBex.Show(Localization.TextResources.ITEM_CODIGO_EMPTY, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }

                string propertyName = BindingOperations.GetBinding(control, TextBox.TextProperty).Path.Path;
                object value = _current.BonoID;

                try
                {
                    return DoInternalUpdate(propertyName, value);
                }
                catch (PrimaryKeyConstraintException)
                {
                    ProductoRow producto = null;
                    ServicioRow servicio = null;
                    BonoRow bono = null;
                    Service.Catalogo.GetProductoOrServicioOrBono(_current.BonoID, out producto, out servicio,
                                                                 out bono);

                    // A deleted product that uses the code can be restored on request. The search
                    // then re-runs and the bono is reloaded under _keySaved, its unchanged stored
                    // key, but the code change itself still returns false.
                    if (producto != null)
                    {
                        if (producto.Eliminado == true && MessageBoxPridaBex.Show(string.Format(TextResources.QuestionEditProductoCodigoErrorBono, producto.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Producto", "eliminado", 0, "productoID", producto.ProductoID);
                            this.Search();
                            this.RefreshCurrent(_keySaved.BonoID);
                            return false;
                        }

                        BindingExpression be =
                            _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                        System.Windows.Controls.Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
                        return false;
                    }
                    // Deleted services and bonos can also be restored on request, but in either
                    // case the box is marked invalid and false is returned.
                    if (servicio != null)
                    {
                        if (servicio.Eliminado == true && MessageBoxPridaBex.Show(string.Format(TextResources.QuestionEditServicioCodigoErrorBono, servicio.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Servicio", "eliminado", 0, "servicioID", servicio.ServicioID);
                        }
                        BindingExpression be =
                           _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                        System.Windows.Controls.Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
                        return false;

                    }
                    if (bono != null && bono.Eliminado == true)
                    {
                        if (bono.Eliminado == true && MessageBoxPridaBex.Show(string.Format(TextResources.QuestionEditBonoCodigoErrorBono, bono.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Bono", "eliminado", 0, "bonoID", bono.BonoID);
                            
                        }
                        BindingExpression be =
                           _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                        System.Windows.Controls.Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
                        return false;
                    }
                    BindingExpression beCodigo =
                        _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                    System.Windows.Controls.Validation.MarkInvalid(beCodigo, new ValidationError(new ExceptionValidationRule(), beCodigo, null, null));
                    return false;
                }
                catch (ConstraintException exc)
                {
                    // Error textos
                    if (exc.Message == "Item")
                    {
                        MessageBoxPridaBex.Show("No se ha podido cambiar el código porque tiene una tarifa asociada. Acceda a la sección de tarifa y elimine todas.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }

                    BindingExpression be =
                        _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                    System.Windows.Controls.Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
                    return false;
                }
            }
            // The name branch sends the trimmed _current.Nombre. The matching else sends every
            // control not handled above to the base update.
            if (control == _detailContent.txtNombre)
            {
                _detailContent.txtNombre.Text = _detailContent.txtNombre.Text.Trim();
                string propertyName = string.Empty;
                object value = null;

                propertyName = BindingOperations.GetBinding(control, TextBox.TextProperty).Path.Path;
                value = _current.Nombre;

                try
                {
                    return DoInternalUpdate(propertyName, value);
                }
                catch (DuplicateMainNameConstraintException)
                {
                    // Confirmación para si nombre procede de bono eliminado
                    BonoRow bono = Service.Catalogo.GetBonoByName(_detailContent.txtNombre.Text);
                    if (bono != null && bono.Eliminado == true)
                    {
                        if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionEditBonoNombreErrorBono, bono.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Bono", "eliminado", 0, "bonoID", bono.BonoID);
                            this.Search();
                            this.RefreshCurrent(bono.BonoID);
                        }
                        return false;
                    }


                    BindingExpression be =
                        _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    System.Windows.Controls.Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
                    return false;
                }

            }
            else
            {
                // Checking generic on a bono with no session count puts 1 in the sessions box
                // before the base update.
                if (control == _detailContent.chGenerico)
                {
                    if (_detailContent.chGenerico.IsChecked.HasValue)
                    {
                        if (_detailContent.chGenerico.IsChecked.Value)
                        {
                            if (!_current.NumSesiones.HasValue)
                            {
                                _detailContent.txtNumSesiones.Value = 1;
                            }
                        }
                    }
                }

                // A failed base update shows a warning with the name captured on focus, and the
                // method still returns true.
                if (!base.DoUpdate(control))
                    MessageBoxPridaBex.Show(string.Format(TextResources.ServicioEliminadoEnterprise, _nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return true;
            }
        }


        /// <summary>
        /// After base init, applies the tariff setting and marks that no insert is pending.
        /// </summary>
        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);
            CheckTarifasEnabled();
            _resultInsert = true;
        }

        /// <summary>
        /// On reactivation, a bono left by a failed insert is dropped and the tabs are re-enabled.
        /// A saved bono (nonzero ID) is reloaded; otherwise the form is cleared and its grid
        /// disabled. The tariff setting is then reapplied and the state ends in View.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data)
        {

            if (!_resultInsert)
            {
                _current = null;
                EnableOnInsert();
            }

            if (_current != null && _current.BonoID != 0)
            {
                // Actualizado porque ha entrado en ventas y necesita refrescar
                RefreshCurrent(_current.BonoID);
            }
            else
            {
                _detailContent.DataContext = null;
                (Content as FormBase).grdMain.IsEnabled = false;
            }
            CheckTarifasEnabled();
            base.OnActivate(data);
            ChangeState(Source.EditBaseControllerState.View);
        }
        /// <summary>
        /// Enables the four tariff combos, text boxes and tbTarifa controls only when tariffs are
        /// active, and shows the disabled label otherwise.
        /// </summary>
        private void CheckTarifasEnabled()
        {
            _detailContent.lblTarifasDesactivadas.Visibility = (Parameters.Default.TarifasActivas) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            _detailContent.cbTarifa1.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.cbTarifa2.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.cbTarifa3.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.cbTarifa4.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.txtTarifa1.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.txtTarifa2.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.txtTarifa3.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.txtTarifa4.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.tbTarifa1.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.tbTarifa2.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.tbTarifa3.IsEnabled = Parameters.Default.TarifasActivas;
            _detailContent.tbTarifa4.IsEnabled = Parameters.Default.TarifasActivas;
        }

        /// <summary>
        /// Passes the bono name to the photo control's search; a bono must be loaded.
        /// </summary>
        private void ActualizaGoogleSearchText()
        {
            _detailContent.fotoBono.Search = _current.Nombre;
        }

        /// <summary>
        /// Writes the period column directly for a saved bono; a missing bono or one with ID 0 is
        /// skipped.
        /// </summary>
        public void ActualizaPeriodo()
        {
            if (_current != null && _current.BonoID != 0)
            {
                Service.Common.Update("bono", "bonoPeriodoID", _current.BonoPeriodoID, "bonoID",
                                _current.BonoID);
            }
        }

        /// <summary>
        /// Writes the session count directly when it is not 0. A null count also passes this test,
        /// because a lifted != with a null operand yields true.
        /// </summary>
        public void ActualizaNumSesiones()
        {
            if (_current != null)
            {
                if (_current.NumSesiones != 0)
                {
                    Service.Common.Update("bono", "numSesiones", _current.NumSesiones, "bonoID",
                                _current.BonoID);
                }
            }
        }

        /// <summary>
        /// Captures the code before editing so TxtCodigoLostFocus can restore it.
        /// </summary>
        private void TxtCodigoGotFocus(object sender, RoutedEventArgs e)
        {
            _codigo = _detailContent.txtCodigo.Text;
        }

        /// <summary>
        /// Captures the name before editing for DoUpdate's failure warning.
        /// </summary>
        private void TxtNombreGotFocus(object sender, RoutedEventArgs e)
        {
            _nombre = _detailContent.txtNombre.Text;
        }

        /// <summary>
        /// Builds a save dialog whose default extension and single filter come from the chosen
        /// format, so "PNG" gives extension "png" and filter "PNG File|*.png".
        /// </summary>
        private System.Windows.Forms.SaveFileDialog PrepareSaveDialog()
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.DefaultExt = _historialBono.cmbFormato.SelectedItem.ToString().ToLower();
            dialog.Filter = GetDefaulExt();

            return dialog;
        }

        private string GetDefaulExt()
        {
            return string.Format("{1} File|*.{0}", _historialBono.cmbFormato.SelectedItem.ToString().ToLower(), _historialBono.cmbFormato.SelectedItem);
        }

        /// <summary>
        /// Asks the catalog service once per loaded bono whether it has outstanding services and
        /// caches the inverse; with no bono the answer is false. Callers get the cached answer
        /// until ResetBonoCanBeModified runs, which RefreshCurrent does on each successful load.
        /// </summary>
        public bool BonoCanBeModified()
        {
            if (Current == null)
                return false;

            if (_bonoCanBeModified == null)
            {
                _bonoCanBeModified = Service.Catalogo.HasBondOutstandingService(new BonoRowKey() { BonoID = Current.BonoID }) == false;
            }
            return _bonoCanBeModified.Value;
        }

        public void ResetBonoCanBeModified()
        {
            _bonoCanBeModified = null;
        }

        /// <summary>
        /// Delete is allowed only when the base allows it and a saved bono (nonzero ID) is loaded.
        /// </summary>
        public override bool IsDeleteAllowed
        {
            get
            {
                return base.IsDeleteAllowed && _current != null && _current.BonoID != 0;
            }
        }

        /// <summary>
        /// After confirmation, clears the photo column of the stored row (_keySaved) and reloads
        /// the bono so the image and its delete buttons update.
        /// </summary>
        void EliminarImagenCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteImage, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
            {
                Service.Common.Update("Bono", "foto", null,
                                "BonoID", _keySaved.BonoID);
                RefreshCurrent(Current.BonoID);
            }
        }

        /// <summary>
        /// Enabled only while the loaded bono has a photo.
        /// </summary>
        void EliminarImagenCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Current != null && Current.Foto != null;
        }

        /// <summary>
        /// Opens the bulk price dialog with the current search filters. A true result re-runs the
        /// search and reloads the bono.
        /// </summary>
        void modificarPrecioCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {            
            bool? resultado = Source.ModalWindowExtensions.CustomShowDialog(new ModificarItem(ModificarItem.ItemType.Bonos, _params.BonoID, _params.Nombre, _params.Departamento, _params.Categoria, _params.Clase));
            if (resultado != null)
            {
                if ((bool)resultado)
                {
                    this.Search();
                    this.RefreshCurrent(_current.BonoID);
                }
            }
        }

        /// <summary>
        /// Enabled only while the last search returned bonos.
        /// </summary>
        void modificarPrecioCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _bonos != null && _bonos.Count > 0;
        }

        /// <summary>
        /// Opens the ticket whose ID is the command parameter converted to int.
        /// </summary>
        static void verTicketCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            Source.ModalWindowExtensions.CustomShowDialog(new TicketCliente(new TicketRowKey { TicketID = Convert.ToInt32(e.Parameter) }));
        }

        /// <summary>
        /// Uses the same guard as the price command: the last search must have returned bonos.
        /// </summary>
        void verTicketCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute
                = _bonos != null && _bonos.Count > 0;
        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is subscribed; with no
        /// subscribers nothing happens.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);

                PropertyChanged(this, e);
            }
        }

        #endregion
    }


}
