/*
 * Runs the client screen: it supplies client search, loading, per-field saves, insert, delete and
 * printing of the technical sheet through the overrides that EditBaseController calls, plus a
 * history tab that is built on first use. Selecting a search result loads the client at once in
 * OnSearchCurrentChanged, while the technical sheet, comments and photos come through
 * OnSearchCurrentChangedAsync and are bound by OnRefreshCurrentAsync. The history tab shares one
 * date range, _fechaFinal as the earlier bound and _fechaInicial as the later one. Commands,
 * pickers, the calendar popup and chart clicks rewrite that pair and call RefreshHistorial, which
 * loads the active mode on a pool thread. Each background stage compares its captured range with
 * the live fields and stops if they changed, so an older load never overwrites a newer one.
 */
namespace Pridabex.Windows.Controller
{
    using ixsaNex.Pridabex.Data.Entities;

    using Pridabex.Windows.Controller.SearchParam;
    using Pridabex.Windows.Controller.ToolCommand;
    using Pridabex.Windows.Cache;
    using Pridabex.Windows.Controls;
    using Pridabex.Windows.Helpers;
    using Pridabex.Windows.Input;
    using Pridabex.Windows.Localization;
    using Pridabex.Windows.Properties;
    using Pridabex.Windows.Reports;
    using Pridabex.Windows.Source;
    using Pridabex.Windows.Source.Base;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Xsl;

    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Charting;

    using Clipboard = System.Windows.Clipboard;
    using Clipboard2 = System.Windows.Forms.Clipboard;
    using BMessageBoxButton = System.Windows.Forms.MessageBoxButtons;
    using BMessageBoxImage = System.Windows.Forms.MessageBoxIcon;
    using Color = System.Windows.Media.Color;
    using DataFormats = System.Windows.Forms.DataFormats;
    using MenuItem = System.Windows.Controls.MenuItem;
    using MessageBox = System.Windows.MessageBox;
    using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

    using System.Windows.Controls.Primitives;
    using Source;

    internal class ClienteController : EditBaseController
    {
        /// <summary>
        /// The client being shown or edited; null after a delete. Most handlers read its ClienteID
        /// without a null check, so they need a client to be loaded.
        /// </summary>
        private Cliente _current;

        /// <summary>
        /// Search criteria read directly by OnExecSearch; created on first read of SearchParams and
        /// reset after an insert and in InitCliente.
        /// </summary>
        private ClienteSearchParams _params;

        /// <summary>
        /// Result of the last OnExecSearch call, also returned to the base class.
        /// </summary>
        private List<ClienteSearchResult> _clientes;

        /// <summary>
        /// Category filter for the sales history queries; null means no filter. Set from the item
        /// selector in BtnPopupConfGeneralAceptarClick and cleared each time the history control is
        /// built.
        /// </summary>
        private int? _catId;

        /// <summary>
        /// Class filter for the sales queries, with the same null-means-all rule as _catId.
        /// </summary>
        private int? _clasId;

        private ClienteSearchResult _currentSearch;

        /// <summary>
        /// Department filter for the sales queries; null means all departments.
        /// </summary>
        private int? _departamentoId;

        /// <summary>
        /// The client form, built once by DetailContent; almost every member reaches the UI through
        /// it.
        /// </summary>
        private Clientes _detailContent;

        /// <summary>
        /// Earlier bound of the history range: RangoFechas prints it first, and the ByMonth/ByDay
        /// queries receive it as their start date.
        /// </summary>
        private DateTime _fechaFinal;

        /// <summary>
        /// Later bound of the history range. The picker handlers reject any state where _fechaFinal
        /// is on or after this value.
        /// </summary>
        private DateTime _fechaInicial;

        /// <summary>
        /// Points-history button command; OnSearchCurrentChanged raises CanExecuteChanged on it
        /// after every client switch.
        /// </summary>
        private DelegateCommandAsyncCanExecute _histPuntosCommand;

        /// <summary>
        /// Balance-history button command, refreshed the same way as _histPuntosCommand.
        /// </summary>
        private DelegateCommandAsyncCanExecute _histSaldoCommand;

        /// <summary>
        /// History tab content, null until the tab is first clicked; OnRefreshCurrentAsync uses
        /// that null to skip history reloads.
        /// </summary>
        private ClientHistoryControl _historialCliente;

        /// <summary>
        /// Which of the four history views is active. RefreshHistorialData reads it on the worker
        /// thread when the load runs; it is not captured with the range.
        /// </summary>
        private HistoryTabMode _historialMode;

        /// <summary>
        /// When true, sales loads also draw a product-only spline over the main chart; set from the
        /// visual settings popup.
        /// </summary>
        private bool _isProdSelected;

        /// <summary>
        /// When true, sales loads also draw a service-only spline; the consumption queries use both
        /// flags as filters.
        /// </summary>
        private bool _isServSelected;

        /// <summary>
        /// Department, category and class picker behind the filter popup, created on its first
        /// opening and kept as its DataContext so the last choice persists.
        /// </summary>
        private ItemSelectorController _itemsSelector;

        /// <summary>
        /// Days last pushed into the history calendar by RefreshCalendarSelection; set to null when
        /// the calendar tab is accepted with nothing selected.
        /// </summary>
        private IList<DateTime> _selectedDates;

        /// <summary>
        /// Product spline series reused across loads: each load clears and refills this same
        /// object, and it is added to the chart only once.
        /// </summary>
        private DataSeries _splineProdSeries;

        /// <summary>
        /// Service spline series, reused in the same way as _splineProdSeries.
        /// </summary>
        private DataSeries _splineServSeries;

        /// <summary>
        /// Grouping of the range: Year and Trimestre load month totals, Fortnight and Month load
        /// day totals. SetTypeView also relabels the navigation buttons, while several handlers
        /// assign this field directly and leave the labels as they were.
        /// </summary>
        private HistoryTabTypeView _typeView;

        /// <summary>
        /// Client and range of the last sales load; SelectorInformeCkecked compares them with the
        /// live values to decide whether a return to sales needs a reload.
        /// </summary>
        private ClienteRefreshHistorialData _salesDateRange;

        /// <summary>
        /// Client and range of the last consumption load, compared the same way when the
        /// consumption view is reopened.
        /// </summary>
        private ClienteRefreshHistorialData _consumptionDateRange;

        /// <summary>
        /// Client and range of the last assistance load, compared when the assistance view is
        /// reopened.
        /// </summary>
        private ClienteRefreshHistorialData _assistanceDateRange;

        /// <summary>
        /// Client and range of the last tickets load, compared when the tickets view is reopened.
        /// </summary>
        private ClienteRefreshHistorialData _ticketsDateRange;

        /// <summary>
        /// Rating as loaded by ActualizaDatos; DoUpdate clears the rating when the user picks this
        /// same value again.
        /// </summary>
        private int? _puntuacionPrev;

        /// <summary>
        /// True until the tickets view has been opened once; that first opening always loads
        /// instead of comparing ranges.
        /// </summary>
        private bool _firstTimeTicket = true;
        /// <summary>
        /// Same first-opening rule for the assistance view.
        /// </summary>
        private bool _firstTimeAsis = true;
        /// <summary>
        /// Same first-opening rule for the consumption view.
        /// </summary>
        private bool _firstTimeCons = true;

        /// <summary>
        /// RangoFechas recorrido entre las fechas
        /// </summary>
        private string RangoFechas => string.Format("{0} - {1}", _fechaFinal.ToShortDateString(), _fechaInicial.ToShortDateString());

        #region Public Properties

        /// <summary>
        /// Plain wrapper over _current; setting it does not rebind the form, which ActualizaDatos
        /// and OnInitInsert do by assigning DataContext.
        /// </summary>
        public Cliente Current
        {
            get
            {
                return _current;
            }

            set
            {
                _current = value;
            }
        }

        /// <summary>
        /// Setting this replaces the criteria object that OnExecSearch reads.
        /// </summary>
        public ClienteSearchParams Params
        {
            get
            {
                return _params;
            }

            set
            {
                _params = value;
            }
        }

        /// <summary>
        /// Builds the form on first access and wires its handlers once; later reads return the same
        /// instance. InitCommandBinding assigns commands onto _detailContent's buttons, so it can
        /// only run after the form exists here.
        /// </summary>
        protected override Control DetailContent
        {
            get
            {
                if (_detailContent == null)
                {
                    _detailContent = new Clientes(this);
                    // LostFocus bubbles, so one handler on the list sees focus leaving the text
                    // box of any item; OnlstTecnicoLostFocusEvent finds the box through
                    // OriginalSource.
                    _detailContent.lstTecnico.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(OnlstTecnicoLostFocusEvent));
                    // Button clicks from inside comment items bubble up to one handler,
                    // OnClickEvent, which tells the buttons apart by name.
                    _detailContent.lstComentario.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnClickEvent));
                    _detailContent.txtObservacionesTecnica.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(OntxtObservacionLostFocusEvent));
                    // The history control is not created with the form; it is built on the first
                    // mouse-up on this tab.
                    _detailContent.tbiHistorial.PreviewMouseUp += new MouseButtonEventHandler(TbiHistorialPreviewMouseUp);
                    _detailContent.cmbRecomendadoPor.SelectedItemChanged += new SelectionChangedEventHandler(cmbRecomendadoPor_SelectedItemChanged);
                    _detailContent.txtNombre.LostFocus += new RoutedEventHandler(txtNombreLostFocus);

                    Classic = true;
                    InitCommandBinding();
                }

                return _detailContent;
            }
        }

        private void txtNombreLostFocus(object sender, RoutedEventArgs e)
        {
            if (State == EditBaseControllerState.Edit)
            {
                State = EditBaseControllerState.View;
            }
        }

        /// <summary>
        /// Writes the recommender as soon as the combo changes. In Add the choice is only stored on
        /// the entity and travels with the insert; in View it is written straight to the row.
        /// </summary>
        private void cmbRecomendadoPor_SelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            ClienteFotoSearchResult item = _detailContent.cmbRecomendadoPor.SelectedItem as ClienteFotoSearchResult;
            if (State == EditBaseControllerState.Add)
            {
                _current.RecomendadoPor = ((item != null) ? new Guid?(item.ClienteID) : null);
                return;
            }
            if (State == EditBaseControllerState.View)
            {
                if (item != null)
                {
                    // Only a client with no stored recommender gets one written. ActualizaDatos
                    // sets SelectedItem from the stored value, which fires this handler, and this
                    // check keeps that from writing it back; choosing a different recommender over
                    // an existing one writes nothing.
                    if (_current.RecomendadoPor == null)
                    {
                        // The catch treats InvalidOperationException as a referral loop, as its
                        // message says. The entity changes only after the write succeeds, and the
                        // combo is cleared so it matches the unchanged row.
                        try
                        {
                            DoInternalUpdate("RecomendadoPor", item.ClienteID);
                            _current.RecomendadoPor = new Guid?(item.ClienteID);
                        }
                        catch (InvalidOperationException)
                        {
                            MessageBoxPridaBex.Show("Un cliente no puede estar recomendado a sí mismo, directa o indirectamente", "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Exclamation);
                            _detailContent.cmbRecomendadoPor.SelectedItem = null;
                        }
                    }
                }
                else if (_current.RecomendadoPor != null)
                {
                    DoInternalUpdate("RecomendadoPor", null);
                    _current.RecomendadoPor = null;
                }
            }
        }

        /// <summary>
        /// Opts into the asynchronous pair OnSearchCurrentChangedAsync and OnRefreshCurrentAsync
        /// for the slower per-client lists.
        /// </summary>
        public override bool RefreshCurrentAsync
        {
            get { return true; }
        }

        /// <summary>
        /// Created on first read with empty code and rating strings and Procedencia 0; later reads
        /// return the same object.
        /// </summary>
        public override SearchParams SearchParams => _params ?? (_params = new ClienteSearchParams { Codigo = string.Empty, Puntuacion = string.Empty, Procedencia = 0});

        /// <summary>
        /// Same object as Current, exposed read-only.
        /// </summary>
        public Cliente Cliente => _current;

        /// <summary>
        /// Returns a new key object on each read, or null when no client is loaded.
        /// </summary>
        public ClienteRowKey ControllerKey
        {
            get
            {
                if (_current == null)
                {
                    return null;
                }

                return new ClienteRowKey
                {
                    ClienteID = _current.ClienteID
                };
            }
        }

        /// <summary>NeedPreviewInput</summary>
        /// <value>True</value>
        public override bool NeedPreviewInput
        {
            // Opts in to the preview key and text hooks below, which send keys typed outside text
            // boxes to the numeric search box.
            get { return true; }
        }

        /// <summary>Método para PreviewKeyDown</summary>
        /// <param name="e">Evento con el codigo presionado</param>
        public override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Cuando sea un textBox no hacemos nada
            if (e.OriginalSource.GetType().Equals(typeof(TextBox)) ||
                e.OriginalSource.GetType().Equals(typeof(TextBoxDecimal)) ||
                e.OriginalSource.GetType().Equals(typeof(AutoCompleteTextBox)) ||
                e.OriginalSource.GetType().Equals(typeof(EntityAutoCompleteTextBox)))
            {
                return;
            }

            // The type tests above are exact, so a subclass of a listed box is not skipped. Keys
            // inside popups, whose visual tree ends in a PopupRoot, are left to the popup.
            if ((e.OriginalSource as DependencyObject).HasVisualParentTypeEndWith("PopupRoot"))
            {
                return;
            }

            // Enter, Back and Delete act on the first numeric box in the search panel that has
            // text and a non-empty Tag; all other keys pass through untouched.
            switch (e.Key)
            {
                case Key.Enter:
                    {
                        // The search panel is the paramSearch resource of the detail form. Enter
                        // is marked handled even when that resource or a matching box is missing.
                        ContentControl theControl = DetailContent.TryFindResource("paramSearch") as ContentControl;

                        if (theControl != null)
                        {
                            StackPanel thePanel = (StackPanel)theControl.Content;

                            TextBoxOnlyNumeric theTextBox = null;

                            try
                            {
                                // A box with a null Tag throws inside this lambda; the catch turns
                                // that into no box found, unlike the Back/Delete branch, which
                                // tests Tag for null.
                                theTextBox = thePanel.FindVisualChildren<TextBoxOnlyNumeric>().FirstOrDefault(tb => tb.Text.Length > 0 && tb.Tag.ToString().Length > 0);
                            }
                            catch
                            {
                                theTextBox = null;
                            }

                            if (theTextBox != null)
                            {
                                // Pushes the typed text to its bound search parameter, then focus
                                // and select-all let the next keystrokes replace it.
                                theTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                                theTextBox.Focus();
                                theTextBox.SelectAll();
                            }
                        }

                        e.Handled = true;
                        break;
                    }
                case Key.Back:
                case Key.Delete:
                    {
                        ContentControl theControl = DetailContent.TryFindResource("paramSearch") as ContentControl;

                        if (theControl != null)
                        {
                            StackPanel thePanel = (StackPanel)theControl.Content;

                            TextBoxOnlyNumeric theTextBox = thePanel.FindVisualChildren<TextBoxOnlyNumeric>().FirstOrDefault(tb => tb.Text.Length > 0 && tb.Tag != null && tb.Tag.ToString().Length > 0);

                            if (theTextBox != null)
                            {
                                UIElement focus = theTextBox;
                                // Re-raises the key as a KeyDown on the numeric box itself, so the
                                // box handles it even though focus was elsewhere.
                                KeyEventArgs textcom = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, e.Key)
                                {
                                    RoutedEvent = UIElement.KeyDownEvent,
                                    Source = focus
                                };
                                focus.RaiseEvent(textcom);

                                e.Handled = true;

                                // The binding is pushed only when the box ends up empty; while
                                // text remains, the key is handled and nothing is committed.
                                if (theTextBox.Text.Length != 0)
                                {
                                    return;
                                }

                                theTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>Método para PreviewTextInput</summary>
        /// <param name="e">Evento con el texto escrito</param>
        public override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (e.OriginalSource.GetType().Equals(typeof(TextBox)) ||
                e.OriginalSource.GetType().Equals(typeof(TextBoxDecimal)) ||
                e.OriginalSource.GetType().Equals(typeof(PickerTextBox)) ||
                e.OriginalSource.GetType().Equals(typeof(AutoCompleteTextBox)) ||
                e.OriginalSource.GetType().Equals(typeof(EntityAutoCompleteTextBox)))
            {
                return;
            }

            // Text typed anywhere else on the form is redirected into the numeric box of the
            // search panel.
            ContentControl theControl = DetailContent.TryFindResource("paramSearch") as ContentControl;

            if (theControl == null)
            {
                return;
            }

            try
            {
                // Se guía por el orden de los controles del panel de búsqueda

                Grid theGrid = ((StackPanel)theControl.Content).Children[5] as Grid;

                // Relies on the panel layout: the sixth child is a Grid whose first child is the
                // numeric box. Any other layout makes the cast yield null or the index throw, and
                // the empty catch then drops the keystroke.
                if (theGrid != null)
                {
                    TextBoxOnlyNumeric theTextBox = theGrid.Children[0] as TextBoxOnlyNumeric;

                    if (theTextBox != null)
                    {
                        if (e.OriginalSource.GetType().Equals(typeof(TextBoxOnlyNumeric)))
                        {
                            // Typing into the box itself while it already holds 13 or more
                            // characters starts over: the box is emptied before the new character
                            // arrives, because this runs in the preview phase.
                            if (theTextBox.Text.Length >= 13)
                            {
                                theTextBox.Text = string.Empty;
                            }
                        }
                        else
                        {
                            UIElement focus = theTextBox;
                            // A new TextComposition aimed at the box replays the typed characters
                            // there as a TextInput event.
                            TextComposition textCom = new TextComposition(InputManager.Current, focus, e.Text);
                            TextCompositionEventArgs args = new TextCompositionEventArgs(Keyboard.PrimaryDevice, textCom)
                            {
                                RoutedEvent = UIElement.TextInputEvent
                            };
                            focus.RaiseEvent(args);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion Public Properties
        #region Public Methods

        /// <summary>
        /// Supplies the client-specific toolbar commands to the base class.
        /// </summary>
        protected override ToolCommandsEditBase OnCreateToolCommands()
        {
            return new ClienteToolCommands(this);
        }

        /// <summary>
        /// Registers the form's command bindings on Content and assigns the two history buttons
        /// their delegate commands.
        /// </summary>
        private void InitCommandBinding()
        {
            CommandBinding deleteFoto = new CommandBinding(ClienteCommands.DeleteFoto, DeleteFotoClienteHandler);

            Content.CommandBindings.Add(deleteFoto);

            CommandBinding viewTicket = new CommandBinding(ClienteCommands.ViewTicket, ViewTicketHandler);

            Content.CommandBindings.Add(viewTicket);

            // The two history buttons use delegate commands rather than routed bindings, so
            // OnSearchCurrentChanged can call RaiseCanExecuteChanged on them directly.
            _histSaldoCommand = new DelegateCommandAsyncCanExecute(HistorialSaldoCommandHandler);

            _detailContent.btnHistorialSaldoCliente.Command = _histSaldoCommand;

            _histPuntosCommand = new DelegateCommandAsyncCanExecute(HistorialPuntosCommandHandler);

            _detailContent.btnHistorialPuntosCliente.Command = _histPuntosCommand;

            CommandBinding proximasCitas = new CommandBinding(ClienteCommands.ProximasCitas, ProximasCitasCommandHandler, ProximasCitasCanExecuteHandler);

            Content.CommandBindings.Add(proximasCitas);

            CommandBinding eliminarImagen = new CommandBinding(Photo.EliminarImagen, EliminarImagenCommandHandler, EliminarImagenCanExecuteHandler);

            Content.CommandBindings.Add(eliminarImagen);
        }

        /// <summary>
        /// Builds the history tab the first time it is clicked. iniMessage is visible only before
        /// that, and hiding it below makes every later click return at once.
        /// </summary>
        private void TbiHistorialPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_detailContent.iniMessage.Visibility != Visibility.Visible)
            {
                return;
            }

            _historialCliente = new ClientHistoryControl();

            _detailContent.iniMessage.Visibility = Visibility.Hidden;
            _detailContent.tbiHistorial.Content = _historialCliente;

            _historialCliente.lstCategoria.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);
            _historialCliente.lstClase.SetValue(ToggleListBox.IsSelectedTroggleProperty, true);

            // All four mode buttons share one Checked handler that dispatches on the button's
            // Name.
            _historialCliente.btnVentas.Checked += SelectorInformeCkecked;
            _historialCliente.btnTicket.Checked += SelectorInformeCkecked;
            _historialCliente.btnAsistencia.Checked += SelectorInformeCkecked;
            _historialCliente.btnConsumo.Checked += SelectorInformeCkecked;

            _historialCliente.btnOpenCalendar.Click += BtnOpenCalendarClick;

            // Two pairs of accept and cancel buttons lead to the same two handlers;
            // BtnPopupAceptarClick tells its cases apart by the selected tab.
            _historialCliente.btnPopupAceptar.Click += BtnPopupAceptarClick;
            _historialCliente.btnPopupCancelar.Click += BtnPopupCancelarClick;

            _historialCliente.btnPopupCancelarr.Click += BtnPopupCancelarClick;
            _historialCliente.btnPopupAceptarr.Click += BtnPopupAceptarClick;

            // Picker changes pass through handlers that keep the earlier bound strictly before the
            // later one.
            _historialCliente.dtFechaInicio.SelectionChanged += DtFechaInicioSelectionChanged;
            _historialCliente.dtFechaFin.SelectionChanged += DtFechaFinSelectionChanged;

            // Every popup's cancel button shares BtnPopupCancelarClick, which restores the range
            // from the displayed text.
            _historialCliente.btnConfVisual.Click += BtnConfVisualClick;
            _historialCliente.btnPopupConfVisualAceptar.Click += BtnPopupConfVisualAceptarClick;
            _historialCliente.btnPopupConfVisualCancelar.Click += BtnPopupCancelarClick;

            _historialCliente.btnConfFiltro.Click += BtnConfFiltroClick;
            _historialCliente.btnPopupConfGeneralAceptar.Click += BtnPopupConfGeneralAceptarClick;
            _historialCliente.btnPopupConfGeneralCancelar.Click += BtnPopupCancelarClick;

            _historialCliente.btnExport.Click += BtnExportClick;
            _historialCliente.btnPopupExportAceptar.Click += BtnPopupExportAceptarClick;
            _historialCliente.btnPopupExportCancelar.Click += BtnPopupCancelarClick;

            _historialCliente.btnPrintHistorial.Click += BtnPrintHistorialClick;

            _historialCliente.radChartArea.ItemClick += RadChartAreaItemClick;
            _historialCliente.radChartArea.ItemToolTipOpening += RadChartAreaItemToolTipOpening;

            _historialCliente.radChartAreaAsistencias.ItemClick += RadChartAreaAsistenciasItemClick;
            _historialCliente.radChartAreaAsistencias.ItemToolTipOpening += RadChartAreaAsistenciasItemToolTipOpening;

            // The navigation command bindings are added once, since later clicks return before
            // reaching this point.
            InitHistoryCommandBinding();

            //combos
            _catId = null;
            // Filters start cleared each time a history control is built.
            _clasId = null;

            //Consumo chart- Initial Values
            _splineProdSeries = new DataSeries();
            // Empty series objects that the product and service overlays refill on each load.
            _splineServSeries = new DataSeries();

            //Calendar - Initial Values in year range
            _fechaInicial = DateTime.Today;
            // The initial range ends today and starts twelve months back, so on the 10th of a
            // month it runs from the 10th of that month one year earlier to today.
            _fechaFinal = DateTime.Today.AddMonths(-12);
            _historialCliente.txtSelectedDate.Text = RangoFechas;

            // Setting the pickers fires their SelectionChanged handlers; the range is already
            // valid, earlier before later, so they leave it unchanged.
            _historialCliente.dtFechaInicio.SelectedDate = _fechaInicial;
            _historialCliente.dtFechaFin.SelectedDate = _fechaFinal;

            // Export choices; ExportTheFile and GetDefaulExt switch on these exact strings.
            _historialCliente.cmbFormato.ItemsSource = new[] { "PNG", "BMP", "XLSX", "XPS" };

            _historialCliente.btnVentas.IsChecked = true;
            _historialCliente.btnAsistencia.IsChecked = false;
            _historialCliente.btnTicket.IsChecked = false;

            _historialCliente.btnExport.Visibility = Visibility.Visible;
            _historialCliente.grdVentas.Visibility = Visibility.Visible;
            _historialCliente.grdTickets.Visibility = Visibility.Hidden;
            _historialCliente.grdAsistencias.Visibility = Visibility.Hidden;
            _historialCliente.grdConsumo.Visibility = Visibility.Hidden;

            _historialMode = HistoryTabMode.Sales;
            // SetTypeView must precede RefreshToolTipButtons, which copies the labels SetTypeView
            // writes onto the four navigation buttons.
            SetTypeView(HistoryTabTypeView.Year);
            RefreshToolTipButtons();
            RefreshHistorial();
        }

        /// <summary>
        /// Handles the later-bound picker. A pick on or before the earlier bound is undone: the
        /// picker and the field take the earlier date, and the warning is queued with BeginInvoke
        /// so it shows after the selection event has finished.
        /// </summary>
        private void DtFechaInicioSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared picker keeps the previous later bound, and the check below still runs
            // against it.
            if (_historialCliente.dtFechaInicio.SelectedDate != null)
            {
                _fechaInicial = (DateTime)_historialCliente.dtFechaInicio.SelectedDate;
            }

            if (_fechaFinal >= _fechaInicial)
            {
                _historialCliente.dtFechaInicio.SelectedDate = _historialCliente.dtFechaFin.SelectedDate;
                _fechaInicial = _fechaFinal;

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Exclamation);
                    return null;
                }, null);
            }
        }

        /// <summary>
        /// Mirror of DtFechaInicioSelectionChanged for the earlier-bound picker: a pick on or after
        /// the later bound is replaced by the later date and a warning is queued.
        /// </summary>
        private void DtFechaFinSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_historialCliente.dtFechaFin.SelectedDate != null)
            {
                // This picker holds the earlier bound, so the picked day is kept at its start and
                // the whole day stays in range.
                _fechaFinal = (DateTime)_historialCliente.dtFechaFin.SelectedDate;
            }

            if (_fechaFinal >= _fechaInicial)
            {
                _historialCliente.dtFechaFin.SelectedDate =
                    _historialCliente.dtFechaInicio.SelectedDate;
                _fechaFinal = _fechaInicial;

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Exclamation);
                    return null;
                }, null);
            }
        }

        /// <summary>
        /// Syncs the calendar with the current range and picks the view type from its span. Spans
        /// of up to 92 days put every day, both ends included, into the calendar; longer spans
        /// leave the calendar as it was. Example: an earlier bound on 1 March and a later one on 31
        /// May differ by 91 days, so 92 days are selected and the view becomes Trimestre.
        /// </summary>
        public void RefreshCalendarSelection()
        {
            if (_selectedDates == null)
            {
                _selectedDates = new List<DateTime>();
            }

            TimeSpan dateRange = _fechaInicial - _fechaFinal;

            if (dateRange.Days <= 92)
            {
                _selectedDates.Clear();

                for (var day = _fechaFinal; day.Date <= _fechaInicial.Date; day = day.AddDays(1))
                {
                    _selectedDates.Add(day);
                }

                _historialCliente.calendar.SelectedDates.Clear();
                _historialCliente.calendar.SelectedDates.AddRange(_selectedDates);
            }

            // Spans over 60 days group by quarter, shorter ones by month; Fortnight and Year are
            // never chosen here. The field is set directly, so the navigation labels are not
            // changed.
            _typeView = ((dateRange.Days > 60) ? HistoryTabTypeView.Trimestre : HistoryTabTypeView.Month);
        }

        /// <summary>
        /// All eight navigation commands are always executable; their handlers act only on the
        /// shared range fields and the pickers.
        /// </summary>
        private void InitHistoryCommandBinding()
        {
            CommandBinding fortnight = new CommandBinding(ReportCommands.FortnightView, FortnightViewCommandHandler, FortnightViewCanExecuteHandler);
            Content.CommandBindings.Add(fortnight);

            CommandBinding month = new CommandBinding(ReportCommands.MonthView, MonthViewCommandHandler, MonthViewCanExecuteHandler);
            Content.CommandBindings.Add(month);

            CommandBinding trimestre = new CommandBinding(ReportCommands.TrimestreView, TrimestreViewCommandHandler, TrimestreViewCanExecuteHandler);
            Content.CommandBindings.Add(trimestre);

            CommandBinding year = new CommandBinding(ReportCommands.YearView, YearViewCommandHandler, YearViewCanExecuteHandler);
            Content.CommandBindings.Add(year);

            CommandBinding prev = new CommandBinding(ReportCommands.Prev, PrevCommandHandler, PrevCanExecuteHandler);
            Content.CommandBindings.Add(prev);

            CommandBinding next = new CommandBinding(ReportCommands.Next, NexttCommandHandler, NexttCanExecuteHandler);
            Content.CommandBindings.Add(next);

            CommandBinding backtoStartView = new CommandBinding(ReportCommands.BackToStartView, BackToStartViewCommandHandler, BackToStartViewCommandHandlerCanExecuteHandler);
            Content.CommandBindings.Add(backtoStartView);

            CommandBinding goToLastRegister = new CommandBinding(ReportCommands.GoToLastRegister, GotoLastRegisterCommandHandler, GotoLastRegisterCommandHandlerCanExecuteHandler);
            Content.CommandBindings.Add(goToLastRegister);
        }

        private void GotoLastRegisterCommandHandlerCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Jumps the range to the calendar year of a record in the current mode. Each branch takes
        /// FechaHora from the first row the service returns, sets the earlier bound to InicioAño of
        /// that date and the later bound to one millisecond before the day after FinAño. An empty
        /// result only shows a message, and a first row with a null date changes nothing.
        /// </summary>
        private void GotoLastRegisterCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            DateTime? lastRegister = null;

            switch (_historialMode)
            {
                case HistoryTabMode.Sales:
                    // The sales lookup takes the same department, category and class filters as
                    // the chart, so the jump follows them.
                    var ventas = Service.VentaHistory.GetVentasClienteInformeGeneral(_current.ClienteID, _departamentoId, _catId, _clasId, true, true);
                    if (ventas.Count > 0)
                    {
                        lastRegister = ventas.Select(t => t.FechaHora).FirstOrDefault();

                        if (lastRegister.HasValue)
                        {
                            _fechaFinal = lastRegister.Value.InicioAño();
                            _fechaInicial = _fechaFinal.FinAño().AddDays(1).AddMilliseconds(-1);
                        }
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(TextResources.NoClientHistoryVentas, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Asterisk);
                    }

                    break;

                case HistoryTabMode.Tickets:
                    var tickets = Service.VentaHistory.GetLastVentasTicketInforme(new ClienteRowKey { ClienteID = _current.ClienteID });
                    if (tickets.Count > 0)
                    {
                        lastRegister = tickets.Select(t => t.FechaHora).FirstOrDefault();

                        if (lastRegister.HasValue)
                        {
                            _fechaFinal = lastRegister.Value.InicioAño();
                            _fechaInicial = _fechaFinal.FinAño().AddDays(1).AddMilliseconds(-1);
                        }
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(TextResources.NoClientHistoryTickets, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Asterisk);
                    }

                    break;

                case HistoryTabMode.Assistance:
                    var assistance = Service.VentaHistory.GetAssistanceClienteInformeGeneral(new ClienteRowKey { ClienteID = _current.ClienteID });

                    if (assistance.Count > 0)
                    {
                        lastRegister = assistance.Select(t => t.FechaHora).FirstOrDefault();

                        if (lastRegister.HasValue)
                        {
                            _fechaFinal = lastRegister.Value.InicioAño();
                            _fechaInicial = _fechaFinal.FinAño().AddDays(1).AddMilliseconds(-1);
                        }
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(TextResources.NoCLientHistoryAssitance, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Asterisk);
                    }

                    break;

                case HistoryTabMode.Consumption:
                    // The consumption lookup uses the product and service overlay flags as
                    // filters, as the consumption list does.
                    var ventaConsuHistory = Service.VentaHistory.GetConsumoClienteInformeGeneral(new ClienteRowKey { ClienteID = _current.ClienteID }, _isProdSelected, _isServSelected);

                    if (ventaConsuHistory.Count > 0)
                    {
                        lastRegister = ventaConsuHistory.Select(t => t.FechaHora).FirstOrDefault();

                        if (lastRegister.HasValue)
                        {
                            _fechaFinal = lastRegister.Value.InicioAño();
                            _fechaInicial = _fechaFinal.FinAño().AddDays(1).AddMilliseconds(-1);
                        }
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(TextResources.NoCLientHistoryConsumption, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Asterisk);
                    }

                    break;
            }

            if (lastRegister.HasValue)
            {
                // Pickers, summary text and data are refreshed only after a successful jump; the
                // view type stays as it was.
                UpdateDatePicker();
                _historialCliente.txtSelectedDate.Text = RangoFechas;
                RefreshHistorial();
            }
        }

        /// <summary>
        /// Resets the range to the period that holds today for the current view type. This handler
        /// updates the fields and pickers but does not call RefreshHistorial itself.
        /// </summary>
        private void BackToStartViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            _fechaFinal = DateTime.Today.InicioMes();
            _fechaInicial = DateTime.Today;

            switch (_typeView)
            {
                case HistoryTabTypeView.Fortnight:
                    // Fortnight example: on the 20th the range becomes the 16th at 00:00 up to the
                    // last second of the month; on the 9th it becomes the 1st up to the 15th at
                    // 23:59:59. Both use today's year and month.
                    if (DateTime.Today.Day < 16)
                    {
                        _fechaInicial = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                        _fechaFinal = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 1);
                    }
                    else
                    {
                        _fechaInicial = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                        _fechaFinal = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 16);
                    }

                    break;

                case HistoryTabTypeView.Month:
                    {
                        _fechaFinal = _fechaFinal.InicioMes();
                        _fechaInicial = _fechaFinal.UltimoDiaMes();
                        break;
                    }

                case HistoryTabTypeView.Trimestre:
                    {
                        _fechaFinal = _fechaFinal.InicioTrimestre();
                        _fechaInicial = _fechaFinal.FinTrimestre();
                        break;
                    }

                case HistoryTabTypeView.Year:
                    {
                        _fechaInicial = _fechaInicial.FinAño();
                        _fechaFinal = _fechaInicial.InicioAño();
                        break;
                    }
            }

            UpdateDatePicker();
        }

        private void BackToStartViewCommandHandlerCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Switches to fortnight grouping and snaps the range to the fortnight holding the current
        /// earlier bound. Like the other view commands, it moves only the fields and pickers.
        /// </summary>
        private void FortnightViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SetTypeView(HistoryTabTypeView.Fortnight);
            _fechaFinal = _fechaFinal.DiaQuincena();
            _fechaInicial = _fechaFinal.FinQuincena();
            UpdateDatePicker();
        }

        private void FortnightViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Switches to month grouping and snaps the range to the month holding the earlier bound.
        /// </summary>
        private void MonthViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SetTypeView(HistoryTabTypeView.Month);
            _fechaFinal = _fechaFinal.InicioMes();
            _fechaInicial = _fechaFinal.UltimoDiaMes();
            UpdateDatePicker();
        }

        private void MonthViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Switches to quarter grouping and snaps the range to the quarter holding the earlier
        /// bound.
        /// </summary>
        private void TrimestreViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SetTypeView(HistoryTabTypeView.Trimestre);
            _fechaFinal = _fechaFinal.InicioTrimestre();
            _fechaInicial = _fechaFinal.FinTrimestre();
            UpdateDatePicker();
        }

        private void TrimestreViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Switches to year grouping and snaps the range to the year holding the earlier bound.
        /// </summary>
        private void YearViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SetTypeView(HistoryTabTypeView.Year);
            _fechaFinal = _fechaFinal.InicioAño();
            _fechaInicial = _fechaFinal.FinAño();
            UpdateDatePicker();
        }

        private void YearViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Steps the range back one period of the current view. The history reloads only when one
        /// of the four navigation buttons reports IsPressed; any other invoker only moves the
        /// fields and pickers, which a later accept of the advanced popup tab applies.
        /// </summary>
        private void PrevCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            switch (_typeView)
            {
                case HistoryTabTypeView.Fortnight:
                    // The fortnight step expects the earlier bound on day 1 or 16. From 1 April it
                    // goes to 16 March through 31 March 23:59:59; from 16 April to 1 April through
                    // 15 April 23:59:59. Any other day takes the second branch, like the 16th.
                    if (_fechaFinal.Day == 1)
                    {
                        _fechaFinal = new DateTime(_fechaFinal.AddMonths(-1).Year, _fechaFinal.AddMonths(-1).Month, 16);
                        _fechaInicial = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else
                    {
                        _fechaFinal = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1);
                        _fechaInicial = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                    }

                    break;

                case HistoryTabTypeView.Month:
                    // Moves the earlier bound one month back and rebuilds the later bound from
                    // UltimoDiaMes of that month, minus one second.
                    _fechaFinal = _fechaFinal.AddMonths(-1);
                    _fechaInicial = _fechaFinal.UltimoDiaMes().AddSeconds(-1);
                    break;

                // Quarter navigation shifts both bounds by three months instead of recomputing the
                // end. The end moves from the day after it, so a month end stays a month end.
                case HistoryTabTypeView.Trimestre:
                    // Example: 1 January to 31 March steps back to 1 October, and 31 March plus
                    // one day is 1 April, minus three months is 1 January, minus one day is 31
                    // December.
                    _fechaFinal = _fechaFinal.AddMonths(-3);
                    _fechaInicial = _fechaInicial.AddDays(1).AddMonths(-3).AddDays(-1);
                    break;

                case HistoryTabTypeView.Year:
                    // Moves the earlier bound twelve months back and sets the later bound from
                    // FinAño of that date, minus one second; the earlier bound keeps its day and
                    // month, so an unaligned range such as the initial one stays unaligned at its
                    // start.
                    _fechaFinal = _fechaFinal.AddMonths(-12);
                    _fechaInicial = _fechaFinal.FinAño().AddSeconds(-1);
                    break;
            }

            UpdateDatePicker();

            // Four buttons are checked because the history has two pairs of previous and next
            // buttons bound to these commands.
            if (_historialCliente.btnNextt.IsPressed || _historialCliente.btnBackk.IsPressed || _historialCliente.btnNex.IsPressed || _historialCliente.btnBack.IsPressed)
            {
                _historialCliente.txtSelectedDate.Text = RangoFechas;
                RefreshCalendarSelection();
                RefreshHistorial();
            }
        }

        private void PrevCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Steps the range forward one period, with the same reload rule as PrevCommandHandler.
        /// </summary>
        private void NexttCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            switch (_typeView)
            {
                case HistoryTabTypeView.Fortnight:
                    // From the 1st the range moves to the 16th through the last second of the same
                    // month; from any other day it moves to the 1st through the 15th at 23:59:59
                    // of the next month.
                    if (_fechaFinal.Day == 1)
                    {
                        _fechaFinal = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16);
                        _fechaInicial = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else
                    {
                        _fechaFinal = new DateTime(_fechaFinal.AddMonths(1).Year, _fechaFinal.AddMonths(1).Month, 1);
                        _fechaInicial = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                    }

                    break;

                case HistoryTabTypeView.Month:
                    _fechaFinal = _fechaFinal.AddMonths(1);
                    _fechaInicial = _fechaFinal.UltimoDiaMes().AddSeconds(-1);
                    break;

                case HistoryTabTypeView.Trimestre:
                    // Example: 1 April to 30 June steps forward to 1 July, and 30 June plus one
                    // day is 1 July, plus three months is 1 October, minus one day is 30
                    // September.
                    _fechaFinal = _fechaFinal.AddMonths(3);
                    _fechaInicial = _fechaInicial.AddDays(1).AddMonths(3).AddDays(-1);
                    break;

                case HistoryTabTypeView.Year:
                    _fechaFinal = _fechaFinal.AddMonths(12);
                    _fechaInicial = _fechaFinal.FinAño().AddSeconds(-1);
                    break;
            }

            UpdateDatePicker();

            if (_historialCliente.btnNextt.IsPressed || _historialCliente.btnBackk.IsPressed || _historialCliente.btnNex.IsPressed || _historialCliente.btnBack.IsPressed)
            {
                _historialCliente.txtSelectedDate.Text = RangoFechas;
                RefreshCalendarSelection();
                RefreshHistorial();
            }
        }

        private void NexttCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Copies the fields to the pickers. Each assignment fires that picker's validation
        /// handler, which pulls a bound back if the range has become inverted or empty.
        /// </summary>
        private void UpdateDatePicker()
        {
            _historialCliente.dtFechaInicio.SelectedDate = _fechaInicial;
            _historialCliente.dtFechaFin.SelectedDate = _fechaFinal;
        }

        /// <summary>
        /// Starts a background load of the active history mode for the current client and range.
        /// </summary>
        private void RefreshHistorial()
        {
            // Generic varios clients have no history tab, since ActualizaDatos hides it, so
            // nothing is loaded for them.
            if (Const.IsClienteVarios(_current.ClienteID))
            {
                return;
            }

            // With the history-security parameter off, a load also needs a logged-in user.
            if (!Parameters.Default.SeguridadClienteHistorial && Security.Current == null)
            {
                return;
            }

            // Only the client and the two bounds are captured here; mode, view type, filters and
            // overlay flags are read from the fields when the worker runs.
            ClienteRefreshHistorialData athistabData = new ClienteRefreshHistorialData
                {
                    EntityID = new ClienteRowKey { ClienteID = _current.ClienteID },
                    FechaInicial = _fechaInicial,
                    FechaFinal = _fechaFinal
                };

            _historialCliente.LoadingSmall.Visibility = Visibility.Visible;
            // Runs the load on a pool thread, with UI writes routed through Dispatch. An exception
            // only hides the spinner and leaves the previous results on screen.
            ThreadPool.QueueUserWorkItem(refresHistTabData =>
            {
                try
                {
                    RefreshHistorialData(refresHistTabData as ClienteRefreshHistorialData);
                }
                catch (Exception)
                {
                    _historialCliente.LoadingSmall.Dispatch((load) => load.Visibility = Visibility.Hidden);
                }
            }, athistabData);
        }

        /// <summary>
        /// RefreshHistorialData_Sales
        /// </summary>
        private RefreshHistorialDataVentaCase RefreshHistorialData_Sales(ClienteRefreshHistorialData refresHistTabData, List<VentaClienteHistory> bulkData, string dateFormat)
        {
            // Records this range as the last sales load, which SelectorInformeCkecked compares on
            // the way back to sales.
            _salesDateRange = new ClienteRefreshHistorialData
            {
                EntityID = new ClienteRowKey { ClienteID = refresHistTabData.EntityID.ClienteID },
                FechaInicial = refresHistTabData.FechaInicial,
                FechaFinal = refresHistTabData.FechaFinal
            };

            // If any other mode's range is still unset, all three are pointed at this same object,
            // so the tab-switch comparisons have an object to read.
            if (_consumptionDateRange == null || _assistanceDateRange == null || _ticketsDateRange == null)
            {
                _consumptionDateRange = _salesDateRange;
                _assistanceDateRange = _salesDateRange;
                _ticketsDateRange = _salesDateRange;
            }

            // Year and quarter views get one row per month labelled with the MMM yyyy pattern;
            // shorter views get one row per day labelled dd MMMM. Labels follow the current
            // culture, and RadChartAreaItemClick parses the monthly form back.
            if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre)
            {
                bulkData = Service.VentaHistory.GetVentasClienteInformeByMonth(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, _departamentoId, _catId, _clasId, true, true);
                dateFormat = "{0:MMM} {1:yyyy}";
            }
            else
            {
                bulkData = Service.VentaHistory.GetVentasClienteInformeByDay(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, _departamentoId, _catId, _clasId, true, true);
                dateFormat = "{0:dd} {1:MMMM}";
            }

            // Rows without a date or an amount are left out of the chart data but stay in
            // bulkData, which the caller sums.
            var sData = bulkData.Where(itemData => itemData.FechaHora != null).
                Select(itemData => new { itemData, fecha = string.Format(dateFormat, itemData.FechaHora.Value, itemData.FechaHora.Value) })
                .Where(a => a.itemData.Importe != null).
             Select(a => new VentasInforme((decimal)a.itemData.Importe, a.fecha, a.itemData.FechaHora.GetValueOrDefault()));

            return new RefreshHistorialDataVentaCase
            {
                bulkData = bulkData,
                salesData = sData.ToList(),
                dateFormat = dateFormat
            };
        }

        /// <summary>
        /// Loads the product-only series (last two flags true, false) with the same grouping and
        /// draws it as a spline over the main chart. The list is reversed in place before plotting
        /// and is returned reversed; every row needs a date and an amount, since both are read with
        /// Value.
        /// </summary>
        private List<VentaClienteHistory> RefreshHistorialData_sales_isProdSelected(ClienteRefreshHistorialData refresHistTabData, List<VentaClienteHistory> bulkData, string dateFormat)
        {
            if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre)
            {
                bulkData = Service.VentaHistory.GetVentasClienteInformeByMonth(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, _departamentoId, _catId, _clasId, true, false);
            }
            else
            {
                bulkData = Service.VentaHistory.GetVentasClienteInformeByDay(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, _departamentoId, _catId, _clasId, true, false);
            }

            bulkData.Reverse();

            var points = bulkData.
                Select(itemData => new { itemData, fecha = string.Format(dateFormat, itemData.FechaHora.Value, itemData.FechaHora.Value) }).
                Select(a => new DataPoint { YValue = (double)a.itemData.Importe.Value, XCategory = a.fecha }).ToList();

            // A stale load skips the drawing but still returns its data.
            if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
            {
                _historialCliente.radChart.Dispatch(
                    (rad, d) =>
                    {
                        _splineProdSeries.Clear();

                        _splineProdSeries.LegendLabel = "Prod.";
                        _splineProdSeries.Definition = new SplineSeriesDefinition();
                        _splineProdSeries.Definition.Appearance.StrokeThickness = 1.5;
                        _splineProdSeries.Definition.Appearance.Foreground = new SolidColorBrush(Colors.Black);

                        _splineProdSeries.Definition.Appearance.PointMark.Shape = MarkerShape.Diamond;
                        _splineProdSeries.Definition.Appearance.PointMark.Fill = new SolidColorBrush(Colors.Transparent);

                        _splineProdSeries.AddRange(d);

                        // Contains keeps the reused series from being added twice; the ItemClick
                        // handler is attached together with that first add.
                        if (!rad.DefaultView.ChartArea.DataSeries.Contains(_splineProdSeries))
                        {
                            rad.DefaultView.ChartArea.DataSeries.Add(_splineProdSeries);
                            rad.DefaultView.ChartArea.ItemClick += RadChartAreaItemClick;
                        }
                    },
                    points);
            }

            return bulkData;
        }

        /// <summary>
        /// Service-only counterpart of the product overlay, with the last two flags false, true;
        /// the drawing is done by RefreshHistorialData_sales_isServSelected_RadchartPoints.
        /// </summary>
        private List<VentaClienteHistory> RefreshHistorialData_sales_isServSelected(ClienteRefreshHistorialData refresHistTabData, List<VentaClienteHistory> bulkData, string dateFormat)
        {
            if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre)
            {
                bulkData = Service.VentaHistory.GetVentasClienteInformeByMonth(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, _departamentoId, _catId, _clasId, false, true);
            }
            else
            {
                bulkData = Service.VentaHistory.GetVentasClienteInformeByDay(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, _departamentoId, _catId, _clasId, false, true);
            }

            bulkData.Reverse();

            var points = bulkData.Select(itemData => new { itemData, fecha = string.Format(dateFormat, itemData.FechaHora.Value, itemData.FechaHora.Value) })
                          .Select(a => new DataPoint { YValue = (double)a.itemData.Importe.Value, XCategory = a.fecha }).ToList();

            RefreshHistorialData_sales_isServSelected_RadchartPoints(refresHistTabData, points);
            return bulkData;
        }

        /// <summary>
        /// Redraws the service spline only if the range has not changed since the load began,
        /// reusing _splineServSeries like the product overlay does.
        /// </summary>
        private void RefreshHistorialData_sales_isServSelected_RadchartPoints(ClienteRefreshHistorialData refresHistTabData, List<DataPoint> points)
        {
            if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
            {
                _historialCliente.radChart.Dispatch(
                    (rad, d) =>
                    {
                        _splineServSeries.Clear();

                        _splineServSeries.LegendLabel = "S./ B.";
                        _splineServSeries.Definition = new SplineSeriesDefinition();
                        _splineServSeries.Definition.Appearance.StrokeThickness = 1.5;
                        _splineServSeries.Definition.Appearance.Foreground = new SolidColorBrush(Colors.Black);

                        _splineServSeries.Definition.Appearance.PointMark.Shape = MarkerShape.Diamond;
                        _splineServSeries.Definition.Appearance.PointMark.Fill = new SolidColorBrush(Colors.Transparent);

                        _splineServSeries.AddRange(d);

                        if (!rad.DefaultView.ChartArea.DataSeries.Contains(_splineServSeries))
                        {
                            rad.DefaultView.ChartArea.DataSeries.Add(_splineServSeries);
                            rad.DefaultView.ChartArea.ItemClick += RadChartAreaItemClick;
                        }
                    },
                    points);
            }
        }

        /// <summary>
        /// Records the assistance range and loads visit counts per month or per day with the same
        /// grouping rule as sales. A total of zero hides the chart accordion and both navigation
        /// buttons and shows the no-records panel, but the empty or all-zero list is still returned
        /// for binding.
        /// </summary>
        private List<VentasInforme> RefreshHistorialData_Assitance(ClienteRefreshHistorialData refresHistTabData, string dateFormat)
        {
            _assistanceDateRange = new ClienteRefreshHistorialData
            {
                EntityID = new ClienteRowKey { ClienteID = refresHistTabData.EntityID.ClienteID },
                FechaInicial = refresHistTabData.FechaInicial,
                FechaFinal = refresHistTabData.FechaFinal
            };

            List<AssistanceClienteHistory> asisData;

            if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre)
            {
                asisData = Service.VentaHistory.GetAsistenciaClienteInformeByMonth(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial);
                dateFormat = "{0:MMM} {1:yyyy}";
            }
            else
            {
                asisData = Service.VentaHistory.GetAsistenciaClienteInformeByDay(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial);
                dateFormat = "{0:dd} {1:MMMM}";
            }

            if (asisData.Select(asistencia => asistencia.AssistanceCount).Sum() == 0)
            {
                _historialCliente.asistenciaAccordion.Dispatch(((v, t) => v.Visibility = t), Visibility.Hidden);
                _historialCliente.lastTicketGrid.Dispatch((v, t) => v.Visibility = t, Visibility.Visible);
                _historialCliente.btnNex.Dispatch((v, t) => v.Visibility = t, Visibility.Hidden);
                _historialCliente.btnBack.Dispatch((v, t) => v.Visibility = t, Visibility.Hidden);
            }

            // Labels follow the sales format rule; every row needs a FechaHora, since it is read
            // with Value.
            var sData = asisData.
                Select(itemData => new { itemData, fecha = string.Format(dateFormat, itemData.FechaHora.Value, itemData.FechaHora.Value) }).
                Select(a => new VentasInforme(a.itemData.AssistanceCount, a.fecha, a.itemData.FechaHora.GetValueOrDefault())).ToList();

            return sData;
        }

        /// <summary>
        /// Worker-thread body of RefreshHistorial. It hides the no-records panel, loads the active
        /// mode and binds the results through Dispatch. Before each bind it checks that the
        /// captured range still equals the live fields and returns early otherwise, leaving the
        /// spinner to the newer load.
        /// </summary>
        private void RefreshHistorialData(ClienteRefreshHistorialData refresHistTabData)
        {
            _historialCliente.lastTicketGrid.Dispatch((v, t) => v.Visibility = t, Visibility.Hidden);

            string dateFormat = "";

            switch (_historialMode)
            {
                case HistoryTabMode.Sales:
                    // Sales mode first shows the chart, the list and their navigation buttons,
                    // then hides them again if the period has no sales.
                    List<VentaClienteHistory> bulkData = null;

                    _historialCliente.historialAccordion.Dispatch(((v, t) => v.Visibility = t), Visibility.Visible);
                    _historialCliente.btnNextt.Dispatch((v, t) => v.Visibility = t, Visibility.Visible);
                    _historialCliente.btnBackk.Dispatch((v, t) => v.Visibility = t, Visibility.Visible);

                    RefreshHistorialDataVentaCase refreshHistorialDataVentaCase = RefreshHistorialData_Sales(refresHistTabData, bulkData, dateFormat);

                    bulkData = refreshHistorialDataVentaCase.bulkData;
                    dateFormat = refreshHistorialDataVentaCase.dateFormat;

                    if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
                    {
                        _historialCliente.radChart.Dispatch((r, d) => r.ItemsSource = d, refreshHistorialDataVentaCase.salesData);

                        // The chart keeps the order the service returned, while the list shows a
                        // reversed copy.
                        var listData = new List<VentasInforme>(refreshHistorialDataVentaCase.salesData);
                        listData.Reverse();
                        _historialCliente.lstResultadoVentas.Dispatch((lst, d) => lst.ItemsSource = d, listData);
                    }
                    else
                    {
                        return;
                    }

                    // The overlays load after the main series and each replaces bulkData, so the
                    // zero check below uses the last list loaded: services if selected, otherwise
                    // products, otherwise the main series.
                    if (_isProdSelected)
                    {
                        bulkData = RefreshHistorialData_sales_isProdSelected(refresHistTabData, bulkData, dateFormat);
                    }

                    if (_isServSelected)
                    {
                        bulkData = RefreshHistorialData_sales_isServSelected(refresHistTabData, bulkData, dateFormat);
                    }

                    // Sum over decimal? skips nulls and returns 0 for an empty list, so an empty
                    // period takes the zero path below.
                    decimal? sales = bulkData.Select(ventas => ventas.Importe).Sum();

                    if (sales != null && sales != 0)
                    {
                        break;
                    }

                    // Nothing in range: the chart area and its navigation buttons give way to the
                    // message and the button that jumps to the last sale.
                    _historialCliente.historialAccordion.Dispatch(((v, t) => v.Visibility = t), Visibility.Hidden);
                    _historialCliente.btnNextt.Dispatch((v, t) => v.Visibility = t, Visibility.Hidden);
                    _historialCliente.btnBackk.Dispatch((v, t) => v.Visibility = t, Visibility.Hidden);
                    _historialCliente.tbNoRegisterMessage.Dispatch((v, t) => v.Text = t, TextResources.NoClientHistoryRangeVentas);
                    _historialCliente.btnGoToLast.Dispatch((v, t) => v.ToolTip = t, "Ir a Última Venta");
                    _historialCliente.btnGoToLast.Dispatch((v, t) => v.Text = t, "Ir a Última Venta");
                    _historialCliente.lastTicketGrid.Dispatch((v, t) => v.Visibility = t, Visibility.Visible);

                    break;

                case HistoryTabMode.Tickets:
                    // Tickets mode shows the grid and the total first and hides them again when
                    // the query finds nothing.
                    _historialCliente.grdResultadoTickets.Dispatch((v, t) => v.Visibility = t, Visibility.Visible);
                    _historialCliente.lbTotal.Dispatch((txt, t) => txt.Visibility = t, Visibility.Visible);
                    _historialCliente.txtTotal.Dispatch((txt, t) => txt.Visibility = t, Visibility.Visible);

                    _ticketsDateRange = new ClienteRefreshHistorialData
                    {
                        EntityID = new ClienteRowKey { ClienteID = refresHistTabData.EntityID.ClienteID },
                        FechaInicial = refresHistTabData.FechaInicial,
                        FechaFinal = refresHistTabData.FechaFinal
                    };

                    // The query needs the earlier date first, and its upper bound is pushed to one
                    // second before the next midnight so the whole last day counts. Example:
                    // earlier 1 March 00:00 and later 31 March 00:00 query 1 March 00:00 through
                    // 31 March 23:59:59.
                    var dataTicket = refresHistTabData.FechaFinal > refresHistTabData.FechaInicial
                                         ? Service.VentaHistory.
                                               GetVentasTicketInforme(refresHistTabData.EntityID, refresHistTabData.FechaInicial, refresHistTabData.FechaFinal.AddDays(1).AddSeconds(-1))
                                         : Service.VentaHistory.
                                               GetVentasTicketInforme(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial.AddDays(1).AddSeconds(-1));

                    if (dataTicket.Count == 0)
                    {
                        _historialCliente.grdResultadoTickets.Dispatch((v, t) => v.Visibility = t, Visibility.Hidden);
                        _historialCliente.lbTotal.Dispatch((txt, t) => txt.Visibility = t, Visibility.Hidden);
                        _historialCliente.txtTotal.Dispatch((txt, t) => txt.Visibility = t, Visibility.Hidden);
                        _historialCliente.lastTicketGrid.Dispatch((v, t) => v.Visibility = t, Visibility.Visible);
                    }

                    // The total is summed as decimal? from a seed of 0: an empty list gives 0, and
                    // a single null ImporteTotal makes the whole total null, in which case the
                    // total label keeps its previous text.
                    var dConver = dataTicket.Aggregate<VentaTicketHistory, decimal?>(0, (current, vth) => current + vth.ImporteTotal);

                    if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
                    {
                        _historialCliente.lstResultadoTickets.Dispatch((lst, d) => lst.ItemsSource = d, dataTicket);
                    }
                    else
                    {
                        return;
                    }

                    if (dConver != null)
                    {
                        if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
                        {
                            _historialCliente.txtTotal.Dispatch((txt, t) => txt.Content = t, dConver.Value.ToString("C"));
                        }
                        else
                        {
                            return;
                        }
                    }

                    break;

                case HistoryTabMode.Assistance:
                    // Assistance mode hides the btnNex and btnBack pair before loading.
                    _historialCliente.asistenciaAccordion.Dispatch(((v, t) => v.Visibility = t), Visibility.Visible);
                    _historialCliente.btnNex.Dispatch((v, t) => v.Visibility = t, Visibility.Hidden);
                    _historialCliente.btnBack.Dispatch((v, t) => v.Visibility = t, Visibility.Hidden);

                    var sData = RefreshHistorialData_Assitance(refresHistTabData, dateFormat);

                    if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
                    {
                        _historialCliente.radChartAsistencias.Dispatch((rad, d) => rad.ItemsSource = d, sData);

                        // As with sales, the chart gets the loaded order and the list a reversed
                        // copy.
                        var listData = new List<VentasInforme>(sData);
                        listData.Reverse();
                        _historialCliente.lstResultadoAsistencias.Dispatch((lst, d) => lst.ItemsSource = d, listData);
                    }
                    else
                    {
                        return;
                    }

                    break;

                case HistoryTabMode.Consumption:
                    // Records the range for the tab-switch check, then loads single consumption
                    // rows filtered by the product and service flags, using the same
                    // whole-last-day bound as tickets.
                    _consumptionDateRange = new ClienteRefreshHistorialData
                    {
                        EntityID = new ClienteRowKey { ClienteID = refresHistTabData.EntityID.ClienteID },
                        FechaInicial = refresHistTabData.FechaInicial,
                        FechaFinal = refresHistTabData.FechaFinal
                    };

                    _historialCliente.lstResultadoConsumo.Dispatch((v, t) => v.Visibility = t, Visibility.Visible);

                    var checkData = refresHistTabData.FechaFinal > refresHistTabData.FechaInicial
                                        ? Service.VentaHistory.GetConsumoClienteInforme(refresHistTabData.EntityID, refresHistTabData.FechaInicial, refresHistTabData.FechaFinal.AddDays(1).AddSeconds(-1), _isProdSelected, _isServSelected)
                                        : Service.VentaHistory.GetConsumoClienteInforme(refresHistTabData.EntityID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial.AddDays(1).AddSeconds(-1), _isProdSelected, _isServSelected);

                    // No rows collapses the list and shows the no-records panel; the empty list is
                    // still bound below.
                    if (checkData.Count == 0)
                    {
                        _historialCliente.lstResultadoConsumo.Dispatch((v, t) => v.Visibility = t, Visibility.Collapsed);
                        _historialCliente.lastTicketGrid.Dispatch((v, t) => v.Visibility = t, Visibility.Visible);
                    }

                    if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
                    {
                        _historialCliente.lstResultadoConsumo.Dispatch((lst, d) => lst.ItemsSource = d, checkData);
                    }
                    else
                    {
                        return;
                    }

                    break;
            }

            // Only a load whose range is still current hides the spinner.
            if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
            {
                _historialCliente.LoadingSmall.Dispatch((load) => load.Visibility = Visibility.Hidden);
            }
        }

        /// <summary>
        /// Drills down from a month bar to that month. Only the Year and Trimestre views have month
        /// bars, so clicks in day views are ignored. Main-series points carry a VentasInforme with
        /// its Fecha; spline points carry only their XCategory label, which is parsed back into a
        /// date.
        /// </summary>
        private void RadChartAreaItemClick(object sender, ChartItemClickEventArgs e)
        {
            if (_typeView == HistoryTabTypeView.Fortnight || _typeView == HistoryTabTypeView.Month)
            {
                return;
            }

            var itemData = e.DataPoint.DataItem as VentasInforme;

            if (itemData == null)
            {
                var fecha = e.DataPoint.XCategory;
                var mes = 0;

                // A label such as mar 2024 splits at the first space: egth is 3, the year text is
                // " 2024", which Convert.ToInt32 accepts with its leading space, and mar maps to
                // 3, giving 1 March 2024.
                var egth = fecha.IndexOf(" ");
                Int32 anio = Convert.ToInt32(fecha.Substring(egth, fecha.Length - egth));

                // Only these twelve lowercase Spanish abbreviations are recognised; any other text
                // leaves mes at 0, and the DateTime constructor below then throws
                // ArgumentOutOfRangeException.
                switch (fecha.Substring(0, egth))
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

                var theDate = new DateTime(anio, mes, 1);
                _fechaInicial = theDate.UltimoDiaMes();
                _fechaFinal = theDate.InicioMes();
            }
            else
            {
                _fechaInicial = itemData.Fecha.UltimoDiaMes();
                _fechaFinal = itemData.Fecha.InicioMes();
            }

            _historialCliente.txtSelectedDate.Text = RangoFechas;

            // The view switches to Month through the field only, so the navigation labels stay
            // those of the previous view.
            _typeView = HistoryTabTypeView.Month;

            RefreshHistorial();
        }

        /// <summary>
        /// Same drill-down for the assistance chart, without the label fallback: points without a
        /// VentasInforme are ignored.
        /// </summary>
        private void RadChartAreaAsistenciasItemClick(object sender, ChartItemClickEventArgs e)
        {
            if (_typeView == HistoryTabTypeView.Fortnight || _typeView == HistoryTabTypeView.Month)
            {
                return;
            }

            var itemData = e.DataPoint.DataItem as VentasInforme;

            if (itemData == null)
            {
                return;
            }

            _fechaInicial = itemData.Fecha.UltimoDiaMes();
            _fechaFinal = itemData.Fecha.InicioMes();

            _historialCliente.txtSelectedDate.Text = RangoFechas;

            _typeView = HistoryTabTypeView.Month;

            RefreshHistorial();
        }

        /// <summary>
        /// Works as a toggle: the open state is read before ResetPopup closes every popup, so a
        /// second click closes the calendar instead of reopening it. The calendar cannot show or
        /// select dates past the end of the current month.
        /// </summary>
        private void BtnOpenCalendarClick(object sender, RoutedEventArgs e)
        {
            bool popupIsOpen = _historialCliente.calendarPopup.IsOpen;

            ResetPopup();

            if (!popupIsOpen)
            {
                _historialCliente.calendar.DisplayDateEnd = DateTime.Today.UltimoDiaMes();
                _historialCliente.calendar.SelectableDateEnd = DateTime.Today.UltimoDiaMes();

                _historialCliente.calendarPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// Undoes popup edits by reparsing the range from txtSelectedDate, which RangoFechas writes
        /// as earlier date, dash, later date. The parse needs the short date pattern to contain no
        /// dash, so that index 0 is the earlier date and index 1 the later.
        /// </summary>
        private void BtnPopupCancelarClick(object sender, RoutedEventArgs e)
        {
            string[] date = _historialCliente.txtSelectedDate.Text.Split('-');
            _fechaInicial = Convert.ToDateTime(date[1]);
            _fechaFinal = Convert.ToDateTime(date[0]);

            UpdateDatePicker();
            ResetPopup();
        }

        /// <summary>
        /// Applies the open popup according to its selected tab: the calendar tab takes its range
        /// from the selected days, the advanced tab from the fields.
        /// </summary>
        private void BtnPopupAceptarClick(object sender, RoutedEventArgs e)
        {
            if (_historialCliente.tabCalendar.IsSelected)
            {
                _historialCliente.radChart.DefaultView.ChartArea.EnableAnimations = true;
                _historialCliente.calendarPopup.IsOpen = false;

                // With no day selected, the range falls back to a period ending today whose length
                // depends on the view: 3 months for Trimestre, 12 for Year, otherwise 30 days.
                if (_historialCliente.calendar.SelectedDates.Count == 0)
                {
                    if (_typeView == HistoryTabTypeView.Trimestre)
                    {
                        _fechaInicial = DateTime.Today;
                        _fechaFinal = DateTime.Today.AddMonths(-3);
                    }

                    else if (_typeView == HistoryTabTypeView.Year)
                    {
                        _fechaInicial = DateTime.Today;
                        _fechaFinal = DateTime.Today.AddMonths(-12);
                    }
                    else
                    {
                        _fechaInicial = DateTime.Today;
                        _fechaFinal = _fechaInicial.AddDays(-30);
                    }

                    _selectedDates = null;
                }
                else
                {
                    // Sorted selection: the first day becomes the earlier bound and the last day
                    // the later one. More than 31 selected days switches to Year grouping,
                    // otherwise Month; only the count of selected days matters, so two days far
                    // apart still give Month.
                    List<DateTime> theList = new List<DateTime>();
                    theList.AddRange(_historialCliente.calendar.SelectedDates);
                    theList.Sort();
                    _selectedDates = theList;

                    _fechaFinal = theList[0];
                    _fechaInicial = theList[theList.Count - 1];

                    if (theList.Count > 31)
                    {
                        _typeView = HistoryTabTypeView.Year;
                    }
                    else
                    {
                        _typeView = HistoryTabTypeView.Month;
                    }
                }

                _historialCliente.txtSelectedDate.Text = RangoFechas;

                // Setting the pickers runs their validation handlers. A single selected day gives
                // equal bounds, which the later-bound picker's handler rejects with a warning.
                _historialCliente.dtFechaInicio.SelectedDate = _fechaInicial;
                _historialCliente.dtFechaFin.SelectedDate = _fechaFinal;

                RefreshHistorial();
            }

            // Advanced tab: the range is already in the fields, moved by the pickers and the
            // navigation commands. This recomputes the calendar selection and the view type from
            // the span, relabels the navigation buttons and reloads.
            if (_historialCliente.tabAdvance.IsSelected)
            {
                _historialCliente.txtSelectedDate.Text = RangoFechas;
                RefreshCalendarSelection();
                RefreshToolTipButtons();
                RefreshHistorial();
                ResetPopup();
            }
        }

        /// <summary>
        /// Copies the texts and tooltips that SetTypeView writes on btnPrev and btnNext onto both
        /// pairs of navigation buttons.
        /// </summary>
        private void RefreshToolTipButtons()
        {
            _historialCliente.btnBackk.Content = _historialCliente.btnPrev.Text;
            _historialCliente.btnBackk.ToolTip = _historialCliente.btnPrev.ToolTip;

            _historialCliente.btnNextt.Content = _historialCliente.btnNext.Text;
            _historialCliente.btnNextt.ToolTip = _historialCliente.btnNext.ToolTip;

            _historialCliente.btnBack.Content = _historialCliente.btnPrev.Text;
            _historialCliente.btnBack.ToolTip = _historialCliente.btnPrev.ToolTip;

            _historialCliente.btnNex.Content = _historialCliente.btnNext.Text;
            _historialCliente.btnNex.ToolTip = _historialCliente.btnNext.ToolTip;
        }

        /// <summary>
        /// Same toggle pattern as the calendar; when opening, the checkboxes are loaded from the
        /// current flags so an earlier cancel leaves no stale ticks.
        /// </summary>
        private void BtnConfVisualClick(object sender, RoutedEventArgs e)
        {
            bool popupIsOpen = _historialCliente.confVisualPopup.IsOpen;
            ResetPopup();
            if (!popupIsOpen)
            {
                _historialCliente.cbProductos.IsChecked = _isProdSelected;
                _historialCliente.cbServicios.IsChecked = _isServSelected;

                _historialCliente.confVisualPopup.IsOpen = true;
            }
        }

        private void BtnPopupConfVisualAceptarClick(object sender, RoutedEventArgs e)
        {
            _historialCliente.radChart.DefaultView.ChartArea.EnableAnimations = true;
            _historialCliente.confVisualPopup.IsOpen = false;

            // A null product box leaves both flags as they were, because the service flag is read
            // inside that check.
            if (_historialCliente.cbProductos.IsChecked != null)
            {
                _isProdSelected = (bool)_historialCliente.cbProductos.IsChecked;

                if (_historialCliente.cbServicios.IsChecked != null)
                {
                    _isServSelected = (bool)_historialCliente.cbServicios.IsChecked;
                }
            }

            RefreshHistorial();
        }

        /// <summary>
        /// Same toggle pattern; the selector is created once with all departments and items
        /// selected and refreshed, then reused on later openings.
        /// </summary>
        private void BtnConfFiltroClick(object sender, RoutedEventArgs e)
        {
            bool popupIsOpen = _historialCliente.confGeneralPopup.IsOpen;
            ResetPopup();

            if (!popupIsOpen)
            {
                if (_itemsSelector == null)
                {
                    _itemsSelector = new ItemSelectorController
                    {
                        IsAllDepartamentSelected = true,
                        IsAllItemFilterSelected = true,
                        RefreshItems = false,
                    };

                    _itemsSelector.Refresh();

                    _historialCliente.confGeneralPopup.DataContext = _itemsSelector;
                }

                _historialCliente.confGeneralPopup.IsOpen = true;
            }
        }

        private void BtnPopupConfGeneralAceptarClick(object sender, RoutedEventArgs e)
        {
            _historialCliente.radChart.DefaultView.ChartArea.EnableAnimations = true;
            _historialCliente.confGeneralPopup.IsOpen = false;

            // A null selection clears that filter; all three IDs go to the sales queries on the
            // next load.
            _departamentoId = (_itemsSelector.DepartmentSelected != null) ? (int?)_itemsSelector.DepartmentSelected.DepartamentoID : null;
            _catId = (_itemsSelector.CategorySelected != null) ? (int?)_itemsSelector.CategorySelected.CategoriaID : null;
            _clasId = (_itemsSelector.ClassSelected != null) ? (int?)_itemsSelector.ClassSelected.ClaseID : null;

            RefreshHistorial();
        }

        /// <summary>
        /// Closes all four popups; each toggle handler calls this after reading its own popup's
        /// state.
        /// </summary>
        private void ResetPopup()
        {
            _historialCliente.exportPopup.IsOpen = false;
            _historialCliente.confVisualPopup.IsOpen = false;
            _historialCliente.confGeneralPopup.IsOpen = false;
            _historialCliente.calendarPopup.IsOpen = false;
        }

        private void BtnExportClick(object sender, RoutedEventArgs e)
        {
            bool popupIsOpen = _historialCliente.exportPopup.IsOpen;
            ResetPopup();
            if (!popupIsOpen)
            {
                _historialCliente.exportPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// After confirmation, asks for a file and exports the visible chart. The dialog's FileName
        /// stays empty when the user cancels, so nothing is written. Any exception, including one
        /// from the export itself, shows the path error message.
        /// </summary>
        private void BtnPopupExportAceptarClick(object sender, RoutedEventArgs e)
        {
            _historialCliente.exportPopup.IsOpen = false;

            if (MessageBoxPridaBex.Show(TextResources.QuestionExportNow, "Pridabex", BMessageBoxButton.YesNo, BMessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    bool isVentas = true;

                    // isVentas is false only while the assistance grid is visible; ExportTheFile
                    // then exports the assistance chart instead.
                    if (_historialCliente.grdAsistencias.Visibility == Visibility.Visible)
                    {
                        isVentas = false;
                    }

                    SaveFileDialog dialog = PrepareSaveDialog();
                    dialog.ShowDialog();

                    string fileName = dialog.FileName;

                    if (fileName != string.Empty)
                    {
                        ExportTheFile(fileName, isVentas);

                        MessageBoxPridaBex.Show(TextResources.InfoExportar, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Asterisk);
                    }
                }
                catch (Exception)
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorRutaExportar, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Sets the grouping and writes the matching localized labels onto btnPrev and btnNext;
        /// RefreshToolTipButtons then copies them to the visible buttons.
        /// </summary>
        private void SetTypeView(HistoryTabTypeView value)
        {
            _typeView = value;

            switch (_typeView)
            {
                case HistoryTabTypeView.Fortnight:
                    _historialCliente.btnPrev.Text = TextResources.QuinAnt;
                    _historialCliente.btnPrev.ToolTip = TextResources.QuinAnt;

                    _historialCliente.btnNext.Text = TextResources.QuinSig;
                    _historialCliente.btnNext.ToolTip = TextResources.QuinSig;
                    break;

                case HistoryTabTypeView.Month:
                    _historialCliente.btnPrev.Text = TextResources.MesAnt;
                    _historialCliente.btnPrev.ToolTip = TextResources.MesAnt;

                    _historialCliente.btnNext.Text = TextResources.MesSig;
                    _historialCliente.btnNext.ToolTip = TextResources.MesSig;
                    break;

                case HistoryTabTypeView.Trimestre:
                    _historialCliente.btnPrev.Text = TextResources.TriAnt;
                    _historialCliente.btnPrev.ToolTip = TextResources.TriAnt;

                    _historialCliente.btnNext.Text = TextResources.TriSig;
                    _historialCliente.btnNext.ToolTip = TextResources.TriSig;
                    break;

                case HistoryTabTypeView.Year:
                    _historialCliente.btnPrev.Text = TextResources.AñoAnt;
                    _historialCliente.btnPrev.ToolTip = TextResources.AñoAnt;

                    _historialCliente.btnNext.Text = TextResources.AñoSig;
                    _historialCliente.btnNext.ToolTip = TextResources.AñoSig;
                    break;
            }
        }

        /// <summary>
        /// Turns the four toggle buttons into one exclusive mode selector. Only sales mode shows
        /// the filter, visual and export buttons. Each mode reloads on its first opening, then only
        /// when the client or either bound differs from the range recorded by its last load.
        /// </summary>
        private void SelectorInformeCkecked(object sender, RoutedEventArgs e)
        {
            var theButton = (ToggleButton)sender;

            if (theButton == null)
            {
                return;
            }

            switch (theButton.Name)
            {
                case "btnVentas":
                    // Setting the sender's IsChecked again changes nothing, since it is already
                    // checked; clearing the others raises Unchecked, not Checked, so this handler
                    // does not run again.
                    _historialCliente.btnVentas.IsChecked = true;
                    _historialCliente.btnAsistencia.IsChecked = false;
                    _historialCliente.btnTicket.IsChecked = false;
                    _historialCliente.btnConsumo.IsChecked = false;

                    _historialCliente.btnConfFiltro.Visibility = Visibility.Visible;
                    _historialCliente.btnConfVisual.Visibility = Visibility.Visible;
                    _historialCliente.btnExport.Visibility = Visibility.Visible;
                    _historialCliente.grdVentas.Visibility = Visibility.Visible;
                    _historialCliente.grdTickets.Visibility = Visibility.Hidden;
                    _historialCliente.grdAsistencias.Visibility = Visibility.Hidden;
                    _historialCliente.grdConsumo.Visibility = Visibility.Hidden;

                    _historialCliente.tbNoRegisterMessage.Text = TextResources.NoClientHistoryRangeVentas;
                    _historialCliente.btnGoToLast.ToolTip = _historialCliente.btnGoToLast.Text = TextResources.IrAUltimaVenta;

                    _historialMode = HistoryTabMode.Sales;

                    // Reloads when no sales load is recorded yet, when the client changed, or when
                    // either bound differs from the last sales load.
                    if (_salesDateRange == null || _salesDateRange.FechaInicial != _fechaInicial || _salesDateRange.FechaFinal != _fechaFinal || _current.ClienteID != _salesDateRange.EntityID.ClienteID)
                    {
                        RefreshHistorial();
                    }

                    break;

                case "btnTicket":
                    _historialCliente.btnVentas.IsChecked = false;
                    _historialCliente.btnAsistencia.IsChecked = false;
                    _historialCliente.btnTicket.IsChecked = true;
                    _historialCliente.btnConsumo.IsChecked = false;

                    _historialCliente.btnConfFiltro.Visibility = Visibility.Collapsed;
                    _historialCliente.btnConfVisual.Visibility = Visibility.Collapsed;
                    _historialCliente.btnExport.Visibility = Visibility.Collapsed;
                    _historialCliente.grdVentas.Visibility = Visibility.Hidden;
                    _historialCliente.grdTickets.Visibility = Visibility.Visible;
                    _historialCliente.grdAsistencias.Visibility = Visibility.Hidden;
                    _historialCliente.grdConsumo.Visibility = Visibility.Hidden;

                    _historialCliente.tbNoRegisterMessage.Text = TextResources.NoClientHistoryRangeTickets;
                    _historialCliente.btnGoToLast.ToolTip = _historialCliente.btnGoToLast.Text = TextResources.IrAUltimoTicket;

                    _historialMode = HistoryTabMode.Tickets;

                    // The first opening always loads, whatever _ticketsDateRange holds.
                    if (_firstTimeTicket)
                        RefreshHistorial();
                    else
                    {
                        if (_ticketsDateRange.FechaInicial != _fechaInicial || _ticketsDateRange.FechaFinal != _fechaFinal || _current.ClienteID != _ticketsDateRange.EntityID.ClienteID)
                        {
                            RefreshHistorial();
                        }
                    }

                    _firstTimeTicket = false;
                    break;

                case "btnAsistencia":
                    _historialCliente.btnVentas.IsChecked = false;
                    _historialCliente.btnAsistencia.IsChecked = true;
                    _historialCliente.btnTicket.IsChecked = false;
                    _historialCliente.btnConsumo.IsChecked = false;

                    _historialCliente.btnConfFiltro.Visibility = Visibility.Collapsed;
                    _historialCliente.btnConfVisual.Visibility = Visibility.Collapsed;
                    _historialCliente.btnExport.Visibility = Visibility.Collapsed;
                    _historialCliente.grdVentas.Visibility = Visibility.Hidden;
                    _historialCliente.grdTickets.Visibility = Visibility.Hidden;
                    _historialCliente.grdAsistencias.Visibility = Visibility.Visible;
                    _historialCliente.grdConsumo.Visibility = Visibility.Hidden;

                    _historialCliente.tbNoRegisterMessage.Text = TextResources.NoClientHistoryRangeAssitance;
                    _historialCliente.btnGoToLast.ToolTip = _historialCliente.btnGoToLast.Text = TextResources.IrAUltimaAsistencia;

                    _historialMode = HistoryTabMode.Assistance;

                    if (_firstTimeAsis)
                        RefreshHistorial();
                    else
                    {
                        if (_assistanceDateRange.FechaInicial != _fechaInicial || _assistanceDateRange.FechaFinal != _fechaFinal || _current.ClienteID != _assistanceDateRange.EntityID.ClienteID)
                        {
                            RefreshHistorial();
                        }
                    }

                    _firstTimeAsis = false;
                    break;

                case "btnConsumo":
                    _historialCliente.btnVentas.IsChecked = false;
                    _historialCliente.btnAsistencia.IsChecked = false;
                    _historialCliente.btnTicket.IsChecked = false;
                    _historialCliente.btnConsumo.IsChecked = true;

                    _historialCliente.btnConfFiltro.Visibility = Visibility.Collapsed;
                    _historialCliente.btnConfVisual.Visibility = Visibility.Collapsed;
                    _historialCliente.btnExport.Visibility = Visibility.Collapsed;
                    _historialCliente.grdVentas.Visibility = Visibility.Hidden;
                    _historialCliente.grdTickets.Visibility = Visibility.Hidden;
                    _historialCliente.grdAsistencias.Visibility = Visibility.Hidden;
                    _historialCliente.grdConsumo.Visibility = Visibility.Visible;

                    _historialCliente.tbNoRegisterMessage.Text = TextResources.NoClientHistoryRangeConsumption;
                    _historialCliente.btnGoToLast.ToolTip = _historialCliente.btnGoToLast.Text = TextResources.IrAUltimoConsumo;

                    _historialMode = HistoryTabMode.Consumption;

                    if (_firstTimeCons)
                        RefreshHistorial();
                    else
                    {
                        if (_consumptionDateRange.FechaInicial != _fechaInicial || _consumptionDateRange.FechaFinal != _fechaFinal || _current.ClienteID != _consumptionDateRange.EntityID.ClienteID)
                        {
                            RefreshHistorial();
                        }
                    }

                    _firstTimeCons = false;
                    break;
            }
        }

        /// <summary>
        /// Returns the ID of the current register's last history row while that row has no closing
        /// time, otherwise 0: no row, or the last one is already closed.
        /// </summary>
        public int CheckIfCajaOpened()
        {
            CajaHistoricoRow theResult = Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key);

            if (theResult == null)
            {
                return 0;
            }

            if (theResult.FechaCierre != null)
            {
                return 0;
            }

            return theResult.CajaID;
        }

        /// <summary>Método para ValidateTelephone</summary>
        /// <returns>Devuele 1 si es es correcto o 0 si es incorrecto</returns>
        public int ValidateTelephone()
        {
            // The pattern comes from the text resources; a missing phone is tested as an empty
            // string. Returns 1 on a match and 0 otherwise.
            Regex precioRegex = new Regex(TextResources.VerificadorDeTelefonosMoviles);
            string movil = string.Empty;

            if (_current != null && _current.TelefonoMovil != null)
            {
                movil = _current.TelefonoMovil;
            }

            if (!precioRegex.IsMatch(movil))
            {
                return 0;
            }

            return 1;
        }

        /// <summary>Método para ValidateEmail</summary>
        /// <returns>Devuele 1 si es es correcto o 0 si es incorrecto</returns>
        public int ValidateEmail()
        {
            // Accepts a local part of letters, digits, underscore, dash and dot, then @, then
            // either dot-terminated domain labels or a bracketed three-number prefix, ending in 2
            // to 4 letters or 1 to 3 digits with an optional closing bracket. A null Email is
            // tested as empty, and no client gives 0.
            Regex precioRegex = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

            if (_current != null)
            {
                if (!precioRegex.IsMatch(_current.Email ?? string.Empty))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Saves one technical-sheet value when focus leaves its text box. It is skipped in Add
        /// mode, while the client row does not exist yet.
        /// </summary>
        private void OnlstTecnicoLostFocusEvent(object sender, RoutedEventArgs e)
        {
            if (State == EditBaseControllerState.Add)
            {
                return;
            }

            TextBox origSource = null;

            origSource = e.OriginalSource as TextBox;

            if (origSource == null)
            {
                return;
            }

            // The box sits in a ListBoxItem template, so its TemplatedParent is the item and the
            // item's Content is the Ficha.
            Ficha data = (origSource.TemplatedParent as ListBoxItem).Content as Ficha;

            // A Ficha without ClienteID has no row yet: a non-empty value inserts one, and the
            // returned IDs are written back so the next edit takes the update branch. An empty
            // value on such a Ficha stores nothing.
            if (data.ClienteID == null)
            {
                if (!string.IsNullOrEmpty(data.Valor))
                {
                    ClienteFichaTecnicoRow row = new ClienteFichaTecnicoRow
                    {
                        ClienteID = _current.ClienteID,
                        FichaTecnicoConceptoID = data.FichaTecnicoConceptoID,
                        Valor = data.Valor,
                        Concepto = data.Concepto
                    };

                    ClienteFichaTecnicoRowKey theClientFichaTecnico;

                    Service.Venta.AddClienteFichaTecnico(row, out theClientFichaTecnico);

                    data.ClienteID = _current.ClienteID;
                    data.ClienteFichaTecnicoID = theClientFichaTecnico.ClienteFichaTecnicoID;
                }
            }
            else
            {
                // Existing rows are updated by their ID, so an emptied value is stored as empty.
                Service.Common.Update("ClienteFichaTecnico", "valor", data.Valor, "clienteFichaTecnicoID", data.ClienteFichaTecnicoID);
            }
        }

        /// <summary>
        /// Same save rule for the free-text observation, whose Ficha is the box's DataContext as
        /// set by OnRefreshCurrentAsync; a null DataContext saves nothing.
        /// </summary>
        private void OntxtObservacionLostFocusEvent(object sender, RoutedEventArgs e)
        {
            if (State == EditBaseControllerState.Add)
            {
                return;
            }

            TextBox origSource = null;

            origSource = e.OriginalSource as TextBox;

            if (origSource == null)
            {
                return;
            }

            Ficha data = origSource.DataContext as Ficha;

            if (data != null)
            {
                if (data.ClienteID == null)
                {
                    if (!string.IsNullOrEmpty(data.Valor))
                    {
                        ClienteFichaTecnicoRow row = new ClienteFichaTecnicoRow
                        {
                            ClienteID = _current.ClienteID,
                            FichaTecnicoConceptoID = data.FichaTecnicoConceptoID,
                            Valor = data.Valor,
                            Concepto = data.Concepto
                        };

                        ClienteFichaTecnicoRowKey theClientFichaTecnico;

                        Service.Venta.AddClienteFichaTecnico(row, out theClientFichaTecnico);

                        data.ClienteID = _current.ClienteID;
                        data.ClienteFichaTecnicoID = theClientFichaTecnico.ClienteFichaTecnicoID;
                    }
                }
                else
                {
                    Service.Common.Update("ClienteFichaTecnico", "valor", data.Valor, "clienteFichaTecnicoID", data.ClienteFichaTecnicoID);
                }
            }
        }

        /// <summary>
        /// Handles button clicks that bubble out of the comment list. Only buttons whose
        /// DataContext is a Comentario count: btnEditarComentario edits that comment, and any other
        /// such button opens the client's comment history.
        /// </summary>
        private void OnClickEvent(object sender, RoutedEventArgs e)
        {
            Button orig = e.OriginalSource as Button;

            if (orig == null)
            {
                return;
            }

            if (orig.DataContext is Comentario)
            {
                if (orig.Name.Equals("btnEditarComentario"))
                {
                    if (Security.Current != null)
                    {
                        // Gerente and Encargado may edit any comment; other users only one whose
                        // Empleado equals their own Nombre, and no logged-in user means no edit.
                        // The button's Tag holds the comment ID, and Search reloads the data after
                        // the dialog closes.
                        if (Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente ||
                            Security.Current.PerfilSeguridadID == (int)SecurityProfile.Encargado ||
                            ((Comentario)orig.DataContext).Empleado ==
                            Security.Current.Nombre)
                        {
                            new TicketComentario((int)orig.Tag, true).CustomShowDialog();
                            Search();
                        }
                        else
                        {
                            MessageBoxPridaBex.Show(TextResources.NoPrivileges, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBoxPridaBex.Show(TextResources.NoPrivileges, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Error);
                    }
                }
                else
                {
                    new HistorialComentarios(_current.ClienteID).CustomShowDialog();
                }
            }
        }

        #region InitTicket

        /// <summary>
        /// Starts a sale for the current client: validates without notices, warns about a negative
        /// balance, summarizes a positive balance, points or rating, then opens the sales screen
        /// and adds a ticket for the client.
        /// </summary>
        public void InitTicket()
        {
            bool isValid = ValidateCurrent(false);

            if (isValid)
            {
                Cliente cliente = Cliente;

                if (cliente == null)
                {
                    return;
                }

                // With a null Saldo both messages are skipped, but the ticket still opens.
                if (cliente.Saldo != null)
                {
                    if (cliente.Saldo.Value < 0)
                    {
                        // The debt is shown as a positive amount: a Saldo of -12.5 is printed as
                        // the currency amount 12.50.
                        MessageBoxPridaBex.Show(string.Format(TextResources.InfoClienteMoroso, cliente.Nombre, cliente.Apellidos, (0 - cliente.Saldo.Value).ToString("c")), "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Exclamation);
                    }

                    if (cliente.Saldo.Value > 0 || cliente.Puntos > 0 || cliente.Puntuacion > 0)
                    {
                        string saldo = string.Empty;
                        string puntos = string.Empty;
                        string puntuacion = string.Empty;

                        if (cliente.Saldo.Value > 0)
                        {
                            saldo = "tiene en su cuenta actualmente un saldo de  " + cliente.Saldo.Value.ToString("c");
                        }

                        if (cliente.Puntos > 0)
                        {
                            puntos = "tiene en su cuenta actualmente  " + cliente.Puntos.Value.ToString("c") + " puntos";
                        }

                        if (cliente.Puntuacion > 0)
                        {
                            puntuacion = "tiene en su cuenta actualmente una puntacion de " + cliente.Puntuacion.Value.ToString("c");
                        }

                        MessageBoxPridaBex.Show(string.Format("{0} {1} {2} {3} {4}", cliente.Nombre, cliente.Apellidos, saldo, puntos, puntuacion), "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Asterisk);
                    }
                }

                PantallaController.Show(typeof(VentaController));
                TicketManager.Current.AddTicket(new ClienteRowKey { ClienteID = cliente.ClienteID });
            }
        }

        #endregion InitTicket

        /// <summary>
        /// Gives the base class the table name, key column and current client ID used by its
        /// single-column updates such as DoInternalUpdate.
        /// </summary>
        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            tableName = "cliente";
            tableKeyName = "clienteid";
            tableKeyValue = _current.ClienteID;
        }

        /// <summary>
        /// Runs the client search with every criterion from _params; the trailing null, 0, 0 are
        /// fixed values. The list is kept in _clientes and returned to the base class.
        /// </summary>
        protected override IList OnExecSearch()
        {
            string theCode = _params.Codigo;

            _clientes = Service.Venta.SearchCliente(_params.Nombre, _params.Apellidos, _params.TelefonoFijo, _params.TelefonoMovil, _params.Nif, theCode, _params.Puntuacion, _params.Procedencia, null, 0, 0);

            return _clientes;
        }

        /// <summary>
        /// Registers the form controls with the base class; DoUpdate below receives these as its
        /// control argument and treats several of them specially.
        /// </summary>
        protected override void InitDataControls()
        {
            RegisterDataControl(_detailContent.txtNombre);
            RegisterDataControl(_detailContent.txtApellidos);
            RegisterDataControl(_detailContent.txtDomicilio);
            RegisterDataControl(_detailContent.txtNIF);
            RegisterDataControl(_detailContent.txtCodPostal);
            RegisterDataControl(_detailContent.txtEmail);
            RegisterDataControl(_detailContent.dtFechaNacimiento);
            RegisterDataControl(_detailContent.txtPoblacion);
            RegisterDataControl(_detailContent.txtProvincia);
            RegisterDataControl(_detailContent.txtTelFijo);
            RegisterDataControl(_detailContent.txtTelMovil);
            RegisterDataControl(_detailContent.txtDescProd);
            RegisterDataControl(_detailContent.txtDescServ);
            RegisterDataControl(_detailContent.txtCodigo);
            RegisterDataControl(_detailContent.txtTwitter);
            RegisterDataControl(_detailContent.gbSexo);
            RegisterDataControl(_detailContent.rbtHombre);
            RegisterDataControl(_detailContent.rbtMujer);
            RegisterDataControl(_detailContent.fotoCliente);
            RegisterDataControl(_detailContent.txtObservaciones);
            RegisterDataControl(_detailContent.ratingCliente);
            RegisterDataControl(_detailContent.cbxEmail);
            RegisterDataControl(_detailContent.cbxTelMovil);
            RegisterDataControl(_detailContent.cmbProcedencia);
        }

        /// <summary>
        /// Loads a client and prepares the whole form for it. A failed load falls back to an empty
        /// Cliente and leaves _puntuacionPrev from the previous client. Null discounts and
        /// procedencia become 0, and 0 is the placeholder procedencia entry that OnInit adds to the
        /// combo.
        /// </summary>
        public void ActualizaDatos(ClienteRowKey key)
        {
            try
            {
                _current = Service.Venta.GetCliente(key);
                _puntuacionPrev = _current.Puntuacion;
            }
            catch (Exception)
            {
                _current = new Cliente();
            }
            if (_current.PorcDescuentoProducto == null)
            {
                _current.PorcDescuentoProducto = 0;
            }
            if (_current.PorcDescuentoServicio == null)
            {
                _current.PorcDescuentoServicio = 0;
            }
            if (_current.ClienteProcedenciaID == null)
            {
                _current.ClienteProcedenciaID = 0;
            }

            // The technical and album panels show loading placeholders until OnRefreshCurrentAsync
            // fills them.
            _detailContent.panTecnico.Visibility = Visibility.Collapsed;
            _detailContent.panTecnicoLoading.Visibility = Visibility.Visible;

            _detailContent.panAlbum.Visibility = Visibility.Collapsed;
            _detailContent.panAlbumLoading.Visibility = Visibility.Visible;

            // A client without a photo gets a generic picture chosen by sex, stored on the entity
            // as BMP bytes; _currentHasPhoto records that it is not a real photo, which disables
            // the delete-image command.
            if (_current.Foto == null)
            {
                _currentHasPhoto = false;
                var theBitmap = Resources.Tio;

                if (_current.SexoMujer)
                {
                    theBitmap = Resources.Tia;
                }

                var theStream = new MemoryStream();
                theBitmap.Save(theStream, ImageFormat.Bmp);
                _current.Foto = theStream.ToArray();
                theBitmap.Dispose();
            }
            else
            {
                _currentHasPhoto = true;
            }

            // The recommender combo gets a minimal search result built from the stored client; an
            // ArgumentException from that lookup resets the combo instead.
            if (_current.RecomendadoPor != null)
            {
                try
                {
                    Cliente cliente = Service.Venta.GetCliente(new ClienteRowKey() { ClienteID = _current.RecomendadoPor.Value });
                    ClienteFotoSearchResult searchCliente = new ClienteFotoSearchResult() { ClienteID = cliente.ClienteID, Nombre = cliente.Nombre, Apellidos = cliente.Apellidos };

                    _detailContent.cmbRecomendadoPor.SelectedItem = searchCliente;
                }
                catch (ArgumentException)
                {
                    _detailContent.cmbRecomendadoPor.Reset();
                }
            }
            else
            {
                _detailContent.cmbRecomendadoPor.Reset();
            }

            // DataContext is set after the defaults and the photo are in place, so the bindings
            // see them.
            _detailContent.DataContext = _current;

            // Balance colour: negative red, zero black, positive dark green.
            if (_current.Saldo < 0)
            {
                var brushRed = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
                _detailContent.txtSaldo.Foreground = brushRed;
            }
            else
            {
                var brushBlack = _current.Saldo == 0 ? new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)) : new SolidColorBrush(Color.FromArgb(255, 5, 89, 36));
                _detailContent.txtSaldo.Foreground = brushBlack;
            }

            // Generic varios clients get a reduced form: only the General tab, no history,
            // balance, points, rating, procedencia or recommender, and most fields disabled.
            if (Const.IsClienteVarios(_current.ClienteID))
            {
                _detailContent.tbiGeneral.IsSelected = true;
                _detailContent.tbiObservaciones.Visibility = Visibility.Hidden;
                _detailContent.tbiTecnico.Visibility = Visibility.Hidden;
                _detailContent.tbiHistorial.Visibility = Visibility.Hidden;
                _detailContent.tbiAlbum.Visibility = Visibility.Hidden;
                _detailContent.ratingCliente.Visibility = Visibility.Hidden;

                _detailContent.txtApellidos.IsEnabled = false;
                _detailContent.txtTelFijo.IsEnabled = false;
                _detailContent.txtTelMovil.IsEnabled = false;
                _detailContent.txtEmail.IsEnabled = false;
                _detailContent.txtDomicilio.IsEnabled = false;
                _detailContent.txtPoblacion.IsEnabled = false;
                _detailContent.txtCodPostal.IsEnabled = false;
                _detailContent.txtProvincia.IsEnabled = false;
                _detailContent.txtNIF.IsEnabled = false;
                _detailContent.txtCodigo.IsEnabled = false;
                _detailContent.txtTwitter.IsEnabled = false;
                _detailContent.dtFechaNacimiento.IsEnabled = false;
                _detailContent.lbSaldoLabel.Visibility = Visibility.Hidden;
                _detailContent.txtSaldo.Visibility = Visibility.Hidden;
                _detailContent.lbPuntosLabel.Visibility = Visibility.Hidden;
                _detailContent.txtPuntos.Visibility = Visibility.Hidden;
                _detailContent.rbtHombre.IsEnabled = false;
                _detailContent.rbtMujer.IsEnabled = false;
                _detailContent.ratingCliente.IsEnabled = false;
                _detailContent.lbProcedencia.Visibility = Visibility.Hidden;
                _detailContent.cmbProcedencia.Visibility = Visibility.Hidden;

                _detailContent.btnHistorialSaldoCliente.Visibility = Visibility.Collapsed;
                _detailContent.btnHistorialPuntosCliente.Visibility = Visibility.Collapsed;

                _detailContent.lbRecomendadoPor.Visibility = Visibility.Collapsed;
                _detailContent.cmbRecomendadoPor.Visibility = Visibility.Collapsed;
            }
            else
            {
                _detailContent.tbiObservaciones.Visibility = Visibility.Visible;
                _detailContent.tbiTecnico.Visibility = Visibility.Visible;

                // History tab visibility: Gerente and Encargado always see it; Empleado and
                // EmpleadoControlCaja only with the history-security parameter on; any other
                // profile, or no logged-in user, never.
                if (Security.Current != null)
                {
                    if (Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente || Security.Current.PerfilSeguridadID == (int)SecurityProfile.Encargado)
                    {
                        _detailContent.tbiHistorial.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if ((Security.Current.PerfilSeguridadID == (int)SecurityProfile.Empleado || Security.Current.PerfilSeguridadID == (int)SecurityProfile.EmpleadoControlCaja) && Parameters.Default.SeguridadClienteHistorial)
                        {
                            _detailContent.tbiHistorial.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _detailContent.tbiHistorial.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    _detailContent.tbiHistorial.Visibility = Visibility.Collapsed;
                }

                _detailContent.tbiAlbum.Visibility = Visibility.Visible;
                _detailContent.ratingCliente.Visibility = Visibility.Visible;

                _detailContent.txtApellidos.IsEnabled = true;
                _detailContent.txtTelFijo.IsEnabled = true;
                _detailContent.txtTelMovil.IsEnabled = true;
                _detailContent.txtEmail.IsEnabled = true;
                _detailContent.txtDomicilio.IsEnabled = true;
                _detailContent.txtPoblacion.IsEnabled = true;
                _detailContent.txtCodPostal.IsEnabled = true;
                _detailContent.txtProvincia.IsEnabled = true;
                _detailContent.txtNIF.IsEnabled = true;
                _detailContent.txtCodigo.IsEnabled = true;
                _detailContent.txtTwitter.IsEnabled = true;
                _detailContent.dtFechaNacimiento.IsEnabled = true;
                _detailContent.lbSaldoLabel.Visibility = Visibility.Visible;
                _detailContent.txtSaldo.Visibility = Visibility.Visible;
                _detailContent.lbPuntosLabel.Visibility = Visibility.Visible;
                _detailContent.txtPuntos.Visibility = Visibility.Visible;
                _detailContent.rbtHombre.IsEnabled = true;
                _detailContent.rbtMujer.IsEnabled = true;
                _detailContent.ratingCliente.IsEnabled = true;
                _detailContent.lbProcedencia.Visibility = Visibility.Visible;
                _detailContent.cmbProcedencia.Visibility = Visibility.Visible;

                _detailContent.btnHistorialSaldoCliente.Visibility = Visibility.Visible;
                _detailContent.btnHistorialPuntosCliente.Visibility = Visibility.Visible;

                _detailContent.lbRecomendadoPor.Visibility = Visibility.Visible;
                _detailContent.cmbRecomendadoPor.Visibility = Visibility.Visible;
            }

            // Birth dates cannot be set after today.
            _detailContent.dtFechaNacimiento.SelectableDateEnd = DateTime.Today.Date;
            _detailContent.lbNombreApellido.Content = string.Format("{0}\n{1}", _current.Nombre, _current.Apellidos);
            _detailContent.txtSexo.Content = _current.SexoMujer ? TextResources.Mujer : TextResources.Hombre;

            if (!Const.IsClienteVarios(_current.ClienteID))
            {
                _detailContent.btnFacebook.Visibility = Visibility.Hidden;
                _detailContent.btnTwitter.Visibility = Visibility.Hidden;
            }
            else
            {
                _detailContent.btnFacebook.Visibility = Visibility.Hidden;
                _detailContent.btnTwitter.Visibility = Visibility.Hidden;
            }

            ((FormBase)Content).grdMain.IsEnabled = true;
            // Re-enables the tabs, photo and toolbar that DisableOnInsert turns off during an
            // insert.
            EnableOnInsert();
        }

        /// <summary>
        /// Loads the selected search result synchronously before the base handling, then sets the
        /// photo search text and re-evaluates both history commands so their buttons follow the new
        /// client.
        /// </summary>
        protected override void OnSearchCurrentChanged(object current)
        {
            if (current == null)
            {
                return;
            }

            var cliente = current as ClienteSearchResult;

            _currentSearch = cliente;

            var theKey = new ClienteRowKey
            {
                ClienteID = cliente.ClienteID
            };

            ActualizaDatos(theKey);

            ActualizaGoogleSearchText();

            theKey = null;

            base.OnSearchCurrentChanged(current);

            _histPuntosCommand.RaiseCanExecuteChanged();
            _histSaldoCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Bundle of the slower per-client lists passed from OnSearchCurrentChangedAsync, or from
        /// the photo-delete handlers, to OnRefreshCurrentAsync.
        /// </summary>
        internal class ClienteDataAsync
        {
            public List<Ficha> LstFichaTecnico;

            public List<Comentario> LstComentarios;

            public List<ClienteFotoRow> LstFotos;

            public Ficha ObsTec;
        }

        /// <summary>
        /// Client and range snapshot used for each history load and for the per-mode tab-switch
        /// checks.
        /// </summary>
        private class ClienteRefreshHistorialData : RefreshHistoralDataEntity<ClienteRowKey>
        {
        }

        /// <summary>
        /// Result of RefreshHistorialData_Sales: the raw rows, the chart rows and the label format
        /// chosen for the view.
        /// </summary>
        private class RefreshHistorialDataVentaCase
        {
            public List<VentaClienteHistory> bulkData { get; set; }

            public List<VentasInforme> salesData { get; set; }

            public string dateFormat { get; set; }
        }

        /// <summary>
        /// Loads the technical sheet, comments, observation and photos for the selected client. No
        /// selection, or a varios client, yields a null result, which OnRefreshCurrentAsync
        /// ignores.
        /// </summary>
        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;

            if (current == null || Const.IsClienteVarios(_current.ClienteID))
            {
                return;
            }

            var cliente = current as ClienteSearchResult;

            var theKey = new ClienteRowKey
            {
                ClienteID = cliente.ClienteID
            };

            var data = new ClienteDataAsync
                           {
                               LstFichaTecnico = Service.Venta.GetClienteFichaTecnicoByCliente(theKey),
                               LstComentarios = Service.Venta.GetTicketComentariosByCliente(theKey),
                               ObsTec = Service.Venta.GetClienteFichaTecnicoObservacionByCliente(theKey),
                               LstFotos = Service.Venta.GetClienteFotos(theKey)
                           };

            dataResult = data;
        }

        /// <summary>
        /// Binds the lists delivered as a ClienteDataAsync; any other object, or null, leaves the
        /// form as it is.
        /// </summary>
        protected override void OnRefreshCurrentAsync(object data)
        {
            var data2 = data as ClienteDataAsync;

            if (data2 == null)
            {
                return;
            }

            // If the history tab is hidden for this client, General is selected so a hidden tab is
            // not left active.
            if (_detailContent.tbiHistorial.Visibility != Visibility.Visible)
            {
                _detailContent.tbiGeneral.IsSelected = true;
            }

            _detailContent.TbIndexChanged = true;

            if (data2.LstFichaTecnico != null)
            {
                // Entries with neither concept nor value are not shown.
                _detailContent.lstTecnico.ItemsSource = data2.LstFichaTecnico.Where(f => (!string.IsNullOrEmpty(f.Concepto) || !string.IsNullOrEmpty(f.Valor)));
            }
            else
            {
                _detailContent.lstTecnico.ItemsSource = null;
            }

            _detailContent.lstComentario.ItemsSource = data2.LstComentarios;
            _detailContent.txtObservacionesTecnica.DataContext = data2.ObsTec;

            _detailContent.lstAbumFotos.ItemsSource = data2.LstFotos;

            // With no photos the album shows its empty label and the delete button is hidden;
            // otherwise the first photo's ID becomes the delete command's parameter.
            if (_detailContent.lstAbumFotos.Items.Count == 0)
            {
                _detailContent.lblNoFotos.Visibility = Visibility.Visible;
                _detailContent.lstAbumFotos.Visibility = Visibility.Collapsed;
                _detailContent.fotoCliente.IsVisibleEliminarImagen = Visibility.Hidden;
            }
            else
            {
                _detailContent.lblNoFotos.Visibility = Visibility.Hidden;
                _detailContent.lstAbumFotos.Visibility = Visibility.Visible;

                var fotoCliente = data2.LstFotos[0];
                _detailContent.fotoCliente.CommandParameterEliminarImagen = fotoCliente.ClienteFotoID;
                _detailContent.fotoCliente.IsVisibleEliminarImagen = Visibility.Visible;
            }

            _detailContent.panTecnico.Visibility = Visibility.Visible;
            _detailContent.panTecnicoLoading.Visibility = Visibility.Collapsed;

            _detailContent.panAlbum.Visibility = Visibility.Visible;
            _detailContent.panAlbumLoading.Visibility = Visibility.Collapsed;

            // Once the history tab has been built, it reloads for the new client.
            if (_historialCliente != null)
            {
                RefreshHistorial();
            }
        }

        /// <summary>
        /// Inserts the new client. On success the search criteria are reset, the generated ID is
        /// copied back and the tabs are enabled; a duplicate code marks the code box invalid and
        /// returns false. Other exceptions are not caught here.
        /// </summary>
        protected override bool DoInsert()
        {
            var insert = false;

            // The name is trimmed before it is stored.
            Current.Nombre = Current.Nombre.Trim();

            try
            {
                ClienteRowKey key;
                Service.Venta.AddCliente(Current, out key);
                _params.Reset(true);
                Current.ClienteID = key.ClienteID;

                EnableOnInsert();

                insert = true;
            }
            catch (System.Data.DuplicateCodeException)
            {
                var bexp = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                Validation.MarkInvalid(bexp, new ValidationError(new ExceptionValidationRule(), bexp, "Ya existe un cliente con ese código.", new Exception()));
            }

            return insert;
        }

        /// <summary>
        /// Prepares a blank client: strings are empty rather than null, balance, points and rating
        /// are 0, sex comes from the settings, and both email and SMS sending start on. Tabs, photo
        /// and toolbar stay disabled until DoInsert succeeds.
        /// </summary>
        protected override void OnInitInsert()
        {
            _current = new Cliente
            {
                Apellidos = string.Empty,
                Nif = string.Empty,
                TelefonoFijo = string.Empty,
                TelefonoMovil = string.Empty,
                Email = string.Empty,
                Domicilio = string.Empty,
                Poblacion = string.Empty,
                Provincia = string.Empty,
                Cp = string.Empty,
                Saldo = 0,
                Puntos = 0,
                Sexo = Parameters.Default.Sexo,
                Activo = true,
                Eliminado = false,
                FacebookID = string.Empty,
                FacebookLinked = false,
                TwitterID = string.Empty,
                TwitterLinked = false,
                FechaCreacion = DateTime.Now,
                Puntuacion = 0,
                EnviarEmail = true,
                EnviarSMS = true
            };

            _detailContent.txtSaldo.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            _detailContent.DataContext = _current;

            DisableOnInsert();
            _detailContent.tbiGeneral.Focus();
            _detailContent.txtNombre.Focus();
        }

        /// <summary>
        /// Confirms and deletes the current client. A positive balance or a debt is named before
        /// the question, with a warning icon instead of the question icon. The delete is refused
        /// while any open ticket belongs to this client.
        /// </summary>
        protected override void OnInitDelete()
        {
            string msgconfirm = string.Empty;
            BMessageBoxImage msgicon = BMessageBoxImage.Question;

            if (_current.Saldo != null)
            {
                if (_current.Saldo.Value > 0)
                {
                    msgconfirm = string.Format(TextResources.InfoClienteCuenta, _current.Nombre, _current.Apellidos, _current.Saldo.Value.ToString("c")) + Environment.NewLine + Environment.NewLine;
                    msgicon = BMessageBoxImage.Exclamation;
                }
            }

            if (_current.Saldo != null)
            {
                if (_current.Saldo.Value < 0)
                {
                    msgconfirm = string.Format(TextResources.InfoClienteMoroso, _current.Nombre, _current.Apellidos, (0 - _current.Saldo.Value).ToString("c")) + Environment.NewLine + Environment.NewLine;
                    msgicon = BMessageBoxImage.Exclamation;
                }
            }

            msgconfirm = msgconfirm + string.Format(TextResources.QuestionDeleteCliente, _current.Nombre, _current.Apellidos);
            ClienteRowKey key = new ClienteRowKey { ClienteID = _current.ClienteID };

            // The loop moves the ticket collection's current position to inspect each item and
            // leaves it on the last item checked.
            for (int i = 0; i < TicketManager.Current.Tickets.Count; i++)
            {
                TicketManager.Current.Tickets.MoveCurrentToPosition(i);

                if (((TicketItem)TicketManager.Current.Tickets.CurrentItem).Cliente.ClienteID.Equals(key.ClienteID))
                {
                    MessageBoxPridaBex.Show(string.Format(TextResources.NoDeleteCliente, _current.Nombre, _current.Apellidos), "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Error);
                    return;
                }
            }

            if (MessageBoxPridaBex.Show(msgconfirm, "Pridabex", BMessageBoxButton.YesNo, msgicon) != MessageBoxResult.Yes)
            {
                return;
            }

            // After deletion _current is null, and the base class carries on from there.
            Service.Venta.DeleteCliente(key);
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
        /// Toggles the parts that need a stored client ID: the four detail tabs, the photo control
        /// and the main toolbar.
        /// </summary>
        private void EnableOnInsert(bool enable)
        {
            _detailContent.tbiAlbum.IsEnabled = enable;
            _detailContent.tbiHistorial.IsEnabled = enable;
            _detailContent.tbiTecnico.IsEnabled = enable;
            _detailContent.tbiObservaciones.IsEnabled = enable;
            _detailContent.fotoCliente.IsEnabled = enable;

            var fb = Content as FormBase;

            if (fb != null)
            {
                fb.toolMain.IsEnabled = enable;
            }
        }

        /// <summary>
        /// Finds the current client in a fresh result list by ID; null when no client is loaded or
        /// it is not in the list.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view)
        {
            if (_current == null)
            {
                return null;
            }

            return (view as List<ClienteSearchResult>).FirstOrDefault(item => item.ClienteID == Current.ClienteID);
        }

        /// <summary>
        /// Saves one edited control. Several controls have their own rules and return early; the
        /// rest go to base.DoUpdate at the end.
        /// </summary>
        protected override bool DoUpdate(Control control)
        {
            if (control == _detailContent.txtNombre)
            {
                // An empty name after trimming is refused: the box is marked invalid, its text is
                // restored from the stored row, and false is returned.
                _detailContent.txtNombre.Text = _detailContent.txtNombre.Text.Trim();

                if (_detailContent.txtNombre.Text.Length < 1)
                {
                    MessageBoxPridaBex.Show(TextResources.ClienteNombreLength, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Exclamation);
                    var bexp = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(bexp, new ValidationError(new ExceptionValidationRule(), bexp, "Debe rellenar el nombre.", new Exception()));
                    ClienteRowKey crwk = new ClienteRowKey { ClienteID = _current.ClienteID };
                    ClienteRow cliente = Service.Venta.GetCliente(crwk);
                    _detailContent.txtNombre.Text = cliente.Nombre;
                    return false;
                }
            }

            // Surnames are trimmed and then saved by the generic path at the end.
            if (control == _detailContent.txtApellidos)
            {
                _detailContent.txtApellidos.Text = _detailContent.txtApellidos.Text.Trim();
            }

            if (control == _detailContent.rbtHombre || control == _detailContent.rbtMujer)
            {
                // The column name is taken from the path of the control's binding; the sex value
                // is read from the entity.
                string colname = BindingOperations.GetBinding(control, ToggleButton.IsCheckedProperty).Path.Path;
                bool? val = Current.Sexo;

                return DoInternalUpdate(colname, val);
            }

            if (control == _detailContent.txtCodigo)
            {
                // A code is refused only when another client already has it; the current client's
                // own row is skipped, so re-saving its code is allowed. An empty code is always
                // written.
                bool codigocliente = false;
                if (!string.IsNullOrEmpty(_detailContent.txtCodigo.Text))
                {
                    string currentcodigo = _detailContent.txtCodigo.Text.Trim();
                    var clients = Service.Venta.SearchClienteByCode(currentcodigo);
                    foreach (ClienteSearchResult client in clients)
                    {
                        if (client.ClienteID != _current.ClienteID)
                        {
                            codigocliente = true;
                            break;
                        }
                    }
                }

                if (!codigocliente || string.IsNullOrEmpty(_detailContent.txtCodigo.Text))
                {
                    string colname = BindingOperations.GetBinding(control, TextBox.TextProperty).Path.Path;
                    string val = _current.Codigo;
                    return DoInternalUpdate(colname, val);
                }
                else
                {
                    var bexp = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(bexp, new ValidationError(new ExceptionValidationRule(), bexp, "Ya existe un cliente con ese código.", new Exception()));
                    return false;
                }
            }

            if (control == _detailContent.dtFechaNacimiento)
            {
                bool returnValue = false;

                if (Current.FechaNacimiento == null)
                {
                    string colname = BindingOperations.GetBinding(control, RadDatePicker.SelectedDateProperty).Path.Path;
                    DateTime? val = Current.FechaNacimiento;

                    returnValue = DoInternalUpdate(colname, val);
                }
                else
                {
                    string colname = BindingOperations.GetBinding(control, RadDatePicker.SelectedDateProperty).Path.Path;
                    DateTime? val = Current.FechaNacimiento;

                    returnValue = DoInternalUpdate(colname, val);
                }

                // A saved birth date rebuilds the birthday notification list.
                if (returnValue)
                {
                    NotificationHoyCache.BuildCumpleañosList();
                }

                return returnValue;
            }

            if (control == _detailContent.txtTwitter)
            {
                ClienteRowKey theKey = new ClienteRowKey { ClienteID = _current.ClienteID };
                Cliente cliente = Service.Venta.GetCliente(theKey);

                // Emptying the Twitter box asks to unlink: yes clears the ID, the linked flag and
                // the invitation, then continues to the generic update; no restores the stored ID
                // and returns false. A non-empty value takes only the generic path.
                if (_detailContent.txtTwitter.Text.Length < 1)
                {
                    if (MessageBoxPridaBex.Show(string.Format(TextResources.UnlinkTwitter, string.Format("{0} {1}", Cliente.Nombre, Cliente.Apellidos), cliente.TwitterID.ToUpper()), "Pridabex", BMessageBoxButton.YesNo, BMessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        Service.Common.Update("cliente", "TwitterID", string.Empty, "clienteid", _current.ClienteID);
                        Service.Common.Update("cliente", "TwitterLinked", false, "clienteid", _current.ClienteID);
                        Service.Common.Update("cliente", "TwitterInvitation", null, "clienteid", _current.ClienteID);
                    }
                    else
                    {
                        _detailContent.txtTwitter.Text = cliente.TwitterID;
                        return false;
                    }
                }
            }

            // A photo change is stored as a new album row with the entity's current picture and
            // the current time; the base update is not called.
            if (control == _detailContent.fotoCliente)
            {
                ClienteFotoRow row = new ClienteFotoRow
                {
                    ClienteID = _current.ClienteID,
                    Fecha = DateTime.Now,
                    Foto = _current.Foto
                };

                ClienteFotoRowKey theClientFoto;

                Service.Venta.AddClienteFoto(row, out theClientFoto);

                return true;
            }

            if (control == _detailContent.txtNIF)
            {
                bool access = false;

                if (_detailContent != null && _detailContent.txtNIF != null)
                {
                    access = _detailContent.txtNIF.ToString().Length > 0;
                }

                return access && base.DoUpdate(control);
            }

            // Picking the same rating as the loaded one clears it: loaded 3 and clicking 3 stores
            // null, clicking 4 stores 4. _puntuacionPrev is not updated afterwards.
            if (control == _detailContent.ratingCliente)
            {
                string colname = BindingOperations.GetBinding(control, Rating.ValueProperty).Path.Path;
                if (_puntuacionPrev == Current.Puntuacion)
                {
                    Current.Puntuacion = null;
                }

                return DoInternalUpdate(colname, Current.Puntuacion);
            }

            if (control == _detailContent.cbxEmail)
            {
                string colname = BindingOperations.GetBinding(control, ToggleButton.IsCheckedProperty).Path.Path;
                return DoInternalUpdate(colname, Current.EnviarEmail);
            }

            if (control == _detailContent.cbxTelMovil)
            {
                string colname = BindingOperations.GetBinding(control, ToggleButton.IsCheckedProperty).Path.Path;
                return DoInternalUpdate(colname, Current.EnviarSMS);
            }

            if (control == _detailContent.cmbProcedencia)
            {
                string colname = BindingOperations.GetBinding(control, ComboBox.SelectedValueProperty).Path.Path;

                // 0 is the placeholder procedencia entry and is stored as null.
                if (Current.ClienteProcedenciaID == 0)
                {
                    return DoInternalUpdate(colname, null);
                }
                return DoInternalUpdate(colname, Current.ClienteProcedenciaID);
            }

            // Generic path. When the base update fails the client is reloaded; if it no longer
            // exists, a null result or a failing lookup, the user is told it was deleted.
            var returnValue2 = base.DoUpdate(control);

            if (!returnValue2)
            {
                ClienteRowKey theKey = new ClienteRowKey();
                theKey.ClienteID = _current.ClienteID;

                Cliente cliente;

                try
                {
                    cliente = Service.Venta.GetCliente(theKey);
                }
                catch (Exception)
                {
                    cliente = null;
                }

                if (cliente == null)
                {
                    MessageBoxPridaBex.Show(string.Format(TextResources.ClienteEliminadoEnterprise, _current.Nombre), "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Exclamation);
                }
            }

            return true;
        }

        /// <summary>
        /// Needs a non-empty name and the base checks. Only in Add mode with an empty name does it
        /// mark the name box and show a message; other failures return false without a message
        /// here.
        /// </summary>
        protected override bool ValidateCurrent(bool notificar)
        {
            if (string.IsNullOrEmpty(_current.Nombre) || !base.ValidateCurrent(notificar))
            {
                if (State == EditBaseControllerState.Add && string.IsNullOrEmpty(_current.Nombre))
                {
                    BindingExpression bexp = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(bexp, new ValidationError(new ExceptionValidationRule(), bexp, "Debe rellenar el nombre al menos.", new Exception()));
                    MessageBoxPridaBex.Show("¡Atención!\nEl campo nombre está vacío.", "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Exclamation);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Base initialization runs first, and a clienteID in data opens that client. The
        /// procedencia list gets a placeholder row with ID 0 at the top, matching the 0 that
        /// ActualizaDatos gives clients without one.
        /// </summary>
        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);

            if (data != null && data.ContainsKey("clienteID"))
            {
                InitCliente(data);
            }

            VerificarSeguridadDescuentos();

            IList<ClienteProcedenciaRow> theProcedencias = Service.Venta.GetClienteProcedencias();
            theProcedencias.Insert(0, new ClienteProcedenciaRow { ClienteProcedenciaID = 0, Nombre = "(Desconocido)" });

            _detailContent.cmbProcedencia.ItemsSource = theProcedencias;
        }

        /// <summary>
        /// Activation with a clienteID opens that client instead of the base activation; either way
        /// discount permissions are rechecked and the controller returns to View.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data)
        {
            if (data != null && data.ContainsKey("clienteID"))
            {
                InitCliente(data);
            }
            else
            {
                base.OnActivate(data);
            }

            VerificarSeguridadDescuentos();
            ChangeState(EditBaseControllerState.View);
        }

        /// <summary>
        /// Turns off the photo preview only when the base did not cancel the close.
        /// </summary>
        protected override void OnClose(CancelEventArgs e)
        {
            base.OnClose(e);

            if (!e.Cancel)
            {
                _detailContent.fotoCliente.IsInPreview = false;
            }
        }

        /// <summary>
        /// Opens the client given by data["clienteID"], which must be a Guid: clears the criteria,
        /// loads the client, reruns the search, selects General and expands the detail.
        /// </summary>
        private void InitCliente(Dictionary<string, object> data)
        {
            if (data != null && data.ContainsKey("clienteID"))
            {
                _params.Reset(false);

                ClienteRowKey theKey = new ClienteRowKey { ClienteID = (Guid)data["clienteID"] };
                ActualizaDatos(theKey);
                Search();
                _detailContent.tbiGeneral.IsSelected = true;
                Expand();
            }
        }

        /// <summary>
        /// Seeds the photo control's search text with the client's full name.
        /// </summary>
        private void ActualizaGoogleSearchText()
        {
            _detailContent.fotoCliente.Search = string.Format("{0} {1}", _current.Nombre, _current.Apellidos);
        }

        /// <summary>
        /// Discount fields are editable only with the Descuentos permission.
        /// </summary>
        private void VerificarSeguridadDescuentos()
        {
            if (Security.IsUserAllowTo(SecurityPermission.Descuentos))
            {
                _detailContent.txtDescProd.IsEnabled = true;
                _detailContent.txtDescServ.IsEnabled = true;
            }
            else
            {
                _detailContent.txtDescProd.IsEnabled = false;
                _detailContent.txtDescServ.IsEnabled = false;
            }
        }

        /// <summary>
        /// CreatePieData -
        /// </summary>
        /// <param name="tickets">Para el grafico PieData</param>
        /// <returns>Devuelve Sumatorias para mostrar en el grafico PieData</returns>
        public List<VentasInforme> CreatePieData(List<VentaTicketHistory> tickets)
        {
            // Sums product, service and ImporteBono amounts over all tickets into three slices;
            // two tickets with products 10 and 5 give a Productos slice of 15. An empty list gives
            // three zero slices, and a null amount on any ticket makes that total null, so Value
            // then throws InvalidOperationException.
            decimal? totalProductos;
            decimal? totalServicios;
            decimal? totalBonos;

            totalProductos = 0;
            totalServicios = 0;
            totalBonos = 0;

            foreach (VentaTicketHistory item in tickets)
            {
                totalProductos = totalProductos + item.ImporteProducto;
                totalServicios = totalServicios + item.ImporteServicio;
                totalBonos = totalBonos + item.ImporteBono;
            }

            var returnValue = new List<VentasInforme>
                                  {
                                      new VentasInforme(totalProductos.Value, "Productos"),
                                      new VentasInforme(totalServicios.Value, "Servicios"),
                                      new VentasInforme(totalBonos.Value, "Bonos")
                                  };

            return returnValue;
        }

        private void RadChartAreaItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            // Shows the point's value as a currency total.
            tooltip.Content = string.Format("Total {0:C}", e.DataPoint.YValue);
        }

        private void RadChartAreaAsistenciasItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            // Shows the point's value as a plain visit count.
            tooltip.Content = string.Format("Número de Visitas: {0}", e.DataPoint.YValue);
        }

        /// <summary>
        /// The default extension is the lowercased format name; a format must be selected, since
        /// SelectedItem is dereferenced here and in GetDefaulExt.
        /// </summary>
        private SaveFileDialog PrepareSaveDialog()
        {
            return new SaveFileDialog
            {
                DefaultExt = _historialCliente.cmbFormato.SelectedItem.ToString().ToLower(),
                Filter = GetDefaulExt()
            };
        }

        /// <summary>
        /// Builds the dialog filter from the chosen format, e.g. "PNG" gives "PNG File|*.png".
        /// </summary>
        private string GetDefaulExt()
        {
            return string.Format("{1} File|*.{0}", _historialCliente.cmbFormato.SelectedItem.ToString().ToLower(), _historialCliente.cmbFormato.SelectedItem);
        }

        /// <summary>
        /// Images are rendered at 192 dpi; XLSX and XPS use the chart's own exporters. An unknown
        /// format falls back to PNG. With isVentas false and the assistance grid hidden, nothing is
        /// written.
        /// </summary>
        private void ExportTheFile(string fileName, bool isVentas)
        {
            switch (_historialCliente.cmbFormato.SelectedItem.ToString())
            {
                case "PNG":
                    if (isVentas)
                        _historialCliente.radChart.Save(fileName, 192d, 192d, new PngBitmapEncoder());
                    else if (_historialCliente.grdAsistencias.Visibility == Visibility.Visible)
                        _historialCliente.radChartAsistencias.Save(fileName, 192d, 192d, new PngBitmapEncoder());
                    break;

                case "BMP":
                    if (isVentas)
                        _historialCliente.radChart.Save(fileName, 192d, 192d, new BmpBitmapEncoder());
                    else if (_historialCliente.grdAsistencias.Visibility == Visibility.Visible)
                        _historialCliente.radChartAsistencias.Save(fileName, 192d, 192d, new BmpBitmapEncoder());
                    break;

                case "XLSX":
                    if (isVentas)
                        _historialCliente.radChart.ExportToExcelML(fileName);
                    else if (_historialCliente.grdAsistencias.Visibility == Visibility.Visible)
                        _historialCliente.radChartAsistencias.ExportToExcelML(fileName);
                    break;

                case "XPS":
                    if (isVentas)
                        _historialCliente.radChart.ExportToXps(fileName);
                    else if (_historialCliente.grdAsistencias.Visibility == Visibility.Visible)
                        _historialCliente.radChartAsistencias.ExportToXps(fileName);
                    break;
                default:
                    if (isVentas)
                        _historialCliente.radChart.Save(fileName, 192d, 192d, new PngBitmapEncoder());
                    else if (_historialCliente.grdAsistencias.Visibility == Visibility.Visible)
                        _historialCliente.radChartAsistencias.Save(fileName, 192d, 192d, new PngBitmapEncoder());
                    break;
            }
        }

        #region Handler PrintHistorial

        /// <summary>
        /// Prints what the active mode shows. With the accordion on its first item, sales and
        /// assistance print the chart visual through a print dialog; otherwise the list items are
        /// mapped to HistorialImpresion rows, turned into a document by an XSL template and shown
        /// in a print preview.
        /// </summary>
        private void BtnPrintHistorialClick(object sender, RoutedEventArgs e)
        {
            if (_historialCliente.btnVentas.IsChecked != null && (bool)_historialCliente.btnVentas.IsChecked)
            {
                if (_historialCliente.historialAccordion.SelectedIndex == 0)
                {
                    var printDlg = new PrintDialog();

                    if (printDlg.ShowDialog() == true)
                    {
                        printDlg.PrintVisual(_historialCliente.radChart, "Gráfica Historial de Ventas");
                    }
                }
                else
                {
                    var printDlg = new PrintDialog();

                    var data = _historialCliente.lstResultadoVentas.Items.Cast<VentasInforme>().Select(app => new { data = app }).Select(
                        a => new HistorialImpresion { Total = a.data.Total, NombreMes = a.data.NombreMes }).ToList();

                    new VistaPreliminarImpresion(Service.Notification.CreateNotificationFromXsl(data, Plantillas.PrintClienteHistorial), "Listado Historial de Ventas de " + Cliente.Nombre + " " + Cliente.Apellidos).CustomShowDialog();
                }
            }
            else
            {
                if (_historialCliente.btnTicket.IsChecked != null && (bool)_historialCliente.btnTicket.IsChecked)
                {
                    // Each ticket row needs FechaHora and all four amounts, since each is read
                    // with Value.
                    var data = _historialCliente.lstResultadoTickets.Items.Cast<VentaTicketHistory>().Select(app => new { data = app }).Select(a => new HistorialImpresion
                    {
                        NombreMes = a.data.FechaHora.Value.Date.ToShortDateString(),
                        Total = a.data.ImporteTotal.Value,
                        TotalBonos = a.data.ImporteBono.Value,
                        TotalServicios = a.data.ImporteServicio.Value,
                        TotalProductos = a.data.ImporteProducto.Value
                    }).ToList();

                    new VistaPreliminarImpresion(Service.Notification.CreateNotificationFromXsl(data, Plantillas.PrintClienteHistorialTickets), "Listado Historial de Tickets de " + Cliente.Nombre + " " + Cliente.Apellidos).CustomShowDialog();
                }
                else
                {
                    if (_historialCliente.btnAsistencia.IsChecked != null && (bool)_historialCliente.btnAsistencia.IsChecked)
                    {
                        if (_historialCliente.asistenciaAccordion.SelectedIndex == 0)
                        {
                            var printDlg = new PrintDialog();

                            if (printDlg.ShowDialog() == true)
                            {
                                printDlg.PrintVisual(_historialCliente.radChartAsistencias, "Gráfica Historial de Asistencias");
                            }
                        }
                        else
                        {
                            new PrintDialog();

                            var data = _historialCliente.lstResultadoAsistencias.Items.Cast<VentasInforme>().Select(app => new { app }).Select(a => new HistorialImpresion
                            {
                                Total = a.app.Total,
                                NombreMes = a.app.NombreMes
                            }).ToList();

                            new VistaPreliminarImpresion(Service.Notification.CreateNotificationFromXsl(data, Plantillas.PrintClienteHistorial), "Listado Historial de Asistencias de " + Cliente.Nombre + " " + Cliente.Apellidos).CustomShowDialog();
                        }
                    }
                    else
                    {
                        new PrintDialog();

                        // The last branch is consumption: any state where sales, tickets and
                        // assistance are all unchecked prints the consumption list.
                        var data = _historialCliente.lstResultadoConsumo.Items.Cast<VentaConsumoHistory>().Select(app => new { app }).Select(
                        a => new HistorialImpresion
                        {
                            Total = a.app.Importe.Value,
                            NombreMes = a.app.FechaHora.Value.Date.ToShortDateString(),
                            Nombre = a.app.Nombre,
                            Empleado = a.app.Empleado
                        }).ToList();

                        new VistaPreliminarImpresion(Service.Notification.CreateNotificationFromXsl(data, Plantillas.PrintClienteHistorialConsumo), "Listado Historial de Consumo de " + Cliente.Nombre + " " + Cliente.Apellidos).CustomShowDialog();
                    }
                }
            }
        }
        #endregion Handler PrintHistorial

        /// <summary>
        /// Imprmimir los datos tecnicos de un cliente
        /// </summary>
        /// <param name="fichaTecnica">Datos tecnicos</param>
        public void PrintDatosTecnicos(List<Ficha> fichaTecnica)
        {
            // The printer named by the ImpresoraTecnica setting is set as the default for the
            // duration of this using block.
            using (new PrintOnDefaultAndRevert(Parameters.Default.ImpresoraTecnica))
            {
                PrintDialog printDlg = new PrintDialog();

                XmlDocument docXml = new XmlDocument();
                Pridabex.Biz.Logging.Logger.Instance.Trace("ClienteController - PrintDatosTecnicos() - LoadReportDatosTecnicosClienteXml(ref docXml)");
                this.LoadReportDatosTecnicosClienteXml(ref docXml, fichaTecnica);

                Pridabex.Biz.Logging.Logger.Instance.Trace("ClienteController - PrintDatosTecnicos() - docXslt.InnerXml = Plantillas.ClienteTecnico");

                XmlDocument docXslt = new XmlDocument();
                // PrintableAreaWidth is in device-independent units of 1/96 inch; below 300, about
                // 3.1 inches, the narrow ticket template is used.
                if (printDlg.PrintableAreaWidth < 300d)
                {
                    docXslt.InnerXml = Plantillas.ClienteTecnicoTicket;
                }
                else
                {
                    docXslt.InnerXml = Plantillas.ClienteTecnico;
                }

                StringWriter sw = new StringWriter();
                XmlTextWriter xw = new XmlTextWriter(sw);
                MemoryStream stream = new MemoryStream();
                XslCompiledTransform xslt = new XslCompiledTransform();

                Pridabex.Biz.Logging.Logger.Instance.Trace("ClienteController - PrintDatosTecnicos() - xslt.Load(docXslt)");
                xslt.Load(docXslt);

                Pridabex.Biz.Logging.Logger.Instance.Trace("ClienteController - PrintDatosTecnicos() - xslt.Transform(docXml, writer)");
                xslt.Transform(docXml, xw);

                // The transform's output replaces docXml's content. Empty xmlns declarations are
                // removed so those elements fall under the default namespace their ancestors
                // declare, which XamlReader needs in order to read them as FlowDocument content.
                docXml.LoadXml(sw.ToString().Replace("xmlns=\"\"", string.Empty));

                xw.Close();

                // The cleaned XML is saved to memory and rewound so XamlReader reads it from the
                // start; the result must be a FlowDocument, or theReader is null.
                docXml.Save(stream);
                stream.Position = 0L;

                FlowDocument theReader = XamlReader.Load(stream) as FlowDocument;
                FlowDocumentScrollViewer theRichTextbox = new FlowDocumentScrollViewer { Document = theReader };
                // A FlowDocumentScrollViewer hosts the document only to use its Print method.
                theRichTextbox.Print();
            }
        }

        /// <summary>
        /// LoadReportDatosTecnicosClienteXml - Carga el informe
        /// </summary>
        /// <param name="docXml">Documento con la plantilla</param>
        /// <param name="fichaTecnica">Ficha tecnica del cliente</param>
        private void LoadReportDatosTecnicosClienteXml(ref XmlDocument docXml, List<Ficha> fichaTecnica)
        {
            docXml.CreateXmlDeclaration("1.0", "utf-8", null);

            docXml.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            // The report root is a Documento element holding a Cabecera header, with the company
            // header titled FICHA TÉCNICA and the logged-in user's Apodo or an empty string,
            // followed by a Datos section filled by CreaDatosTécnicos.
            XmlNode nodeInforme = docXml.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            docXml.AppendChild(nodeInforme);

            Pridabex.Biz.Logging.Logger.Instance.Trace("ClienteController - LoadReportDatosTecnicosClienteXml(docXml) - XmlNode nodeCabecera = docXml.CreateElement(\"Cabecera\")");

            XmlNode nodeCabecera = docXml.CreateElement("Cabecera");
            InformeController ic = new InformeController();

            Pridabex.Biz.Logging.Logger.Instance.Trace("ClienteController - LoadReportDatosTecnicosClienteXml(docXml) - ic.CreaCabeceraEmpresa(...)");
            ic.CreaCabeceraEmpresa(nodeCabecera, "FICHA TÉCNICA", Security.Current != null ? Security.Current.Apodo : string.Empty);
            nodeInforme.AppendChild(nodeCabecera);

            XmlNode nodeVenta = docXml.CreateElement("Datos");

            Pridabex.Biz.Logging.Logger.Instance.Trace("ClienteController - LoadReportDatosTecnicosClienteXml(docXml) - CreaDatosTécnicos(nodeDatos)");
            this.CreaDatosTécnicos(nodeVenta, fichaTecnica);
            nodeInforme.AppendChild(nodeVenta);
        }

        /// <summary>
        /// CreaDatosTécnicos - Crea los datos tecnicos de un cliente
        /// </summary>
        /// <param name="nodoAbuelo">Nodo al que pertenecen los datos tecnicos</param>
        /// <param name="fichaTecnica">Ficha tecnica del cliente</param>
        private void CreaDatosTécnicos(XmlNode nodoAbuelo, List<Ficha> fichaTecnica)
        {
            // Writes the client's name and surname as attributes of a Personal element.
            XmlNode nodePersonal = InformeController.AñadeElemento("Personal", string.Empty, nodoAbuelo);
            InformeController.AñadeAtributo("Nombre", this._current.Nombre, nodePersonal);
            InformeController.AñadeAtributo("Apellidos", this._current.Apellidos, nodePersonal);

            ClienteRowKey theKey = new ClienteRowKey() { ClienteID = this._current.ClienteID };

            // The Tecnicos element is created only for a non-empty sheet, and entries with neither
            // concept nor value are skipped.
            if (fichaTecnica.Count > 0)
            {
                XmlNode nodeTecnicos = InformeController.AñadeElemento("Tecnicos", string.Empty, nodoAbuelo);

                Pridabex.Biz.Logging.Logger.Instance.Trace("ClienteController - CreaDatosTécnicos(nodeDatos) - foreach (Ficha ft in fichaTecnica)");

                foreach (Ficha ft in fichaTecnica.Where(f => (!string.IsNullOrEmpty(f.Concepto) || !string.IsNullOrEmpty(f.Valor))))
                {
                    XmlNode nodeTecnico;

                    switch (ft.FichaTecnicoConceptoID)
                    {
                        #region tipo ficha
                        // Concept 10 is free text split into one Ficha element per non-empty line.
                        // A value of a, CR, LF, b splits on both CR and LF, and RemoveEmptyEntries
                        // drops the empty piece between them, giving the two lines a and b.
                        case 10:
                            if (string.IsNullOrWhiteSpace(ft.Valor))
                            {
                                continue;
                            }

                            string[] separadores = { "\n", "\r" };
                            string[] lineas = ft.Valor.Split(separadores, StringSplitOptions.RemoveEmptyEntries);

                            XmlNode nodeFichas = InformeController.AñadeElemento("Fichas", string.Empty, nodeTecnicos);

                            foreach (string item in lineas)
                            {
                                XmlNode nodeFicha = InformeController.AñadeElemento("Ficha", string.Empty, nodeFichas);
                                InformeController.AñadeAtributo("TextoFicha", item, nodeFicha);
                            }
                            break;

                        #endregion tipo ficha
                        #region tipo comentarios
                        // Concept 11 lists the client's comments from the last year, each with
                        // combined text, date and text attributes.
                        case 11:
                            List<Comentario> theComentarios = Service.Venta.GetClienteComentarios(theKey.ClienteID, DateTime.Now.AddYears(-1));

                            nodeTecnico = InformeController.AñadeElemento("Comentarios", string.Empty, nodeTecnicos);
                            foreach (Comentario comentario in theComentarios)
                            {
                                XmlNode nodeComentario = InformeController.AñadeElemento("Comentario", string.Empty, nodeTecnico);
                                InformeController.AñadeAtributo("TextoComentario", string.Format("{0} - {1}", comentario.Fecha, comentario.TextoComentario), nodeComentario);
                                InformeController.AñadeAtributo("Fecha", string.Format("{0}", comentario.Fecha), nodeComentario);
                                InformeController.AñadeAtributo("Texto", string.Format("{0}", comentario.TextoComentario), nodeComentario);
                            }

                            break;
                        #endregion tipo comentarios
                        // Any other concept writes its upper-cased name and its value.
                        default:
                            nodeTecnico = InformeController.AñadeElemento("Tecnico", string.Empty, nodeTecnicos);
                            InformeController.AñadeAtributo("TecnicoConcepto", ft.Concepto.ToUpper(), nodeTecnico);
                            InformeController.AñadeAtributo("TecnicoValor", ft.Valor, nodeTecnico);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// False when ActualizaDatos substituted the generic picture; gates the delete-image
        /// command.
        /// </summary>
        private bool _currentHasPhoto;

        /// <summary>
        /// Delete needs the base permission, a loaded client with a non-empty ID that is neither
        /// generic varios client, and a logged-in user whose profile ID is 1, 2, 3 or 5. Profile 4,
        /// any other value and no user all deny.
        /// </summary>
        public override bool IsDeleteAllowed
        {
            get
            {
                var isDeleteAllowed = false;

                if (base.IsDeleteAllowed && _current != null)
                {
                    if (!_current.ClienteID.Equals(Guid.Empty))
                    {
                        if (!_current.ClienteID.Equals(Const.ClienteVariosHombre))
                        {
                            if (!_current.ClienteID.Equals(Const.ClienteVariosMujer))
                            {
                                if (Security.Current != null)
                                {
                                    switch (Security.Current.PerfilSeguridadID)
                                    {
                                        case 1:
                                            isDeleteAllowed = true;
                                            break;
                                        case 2:
                                            isDeleteAllowed = true;
                                            break;
                                        case 3:
                                            isDeleteAllowed = true;
                                            break;
                                        case 4:
                                            isDeleteAllowed = false;
                                            break;
                                        case 5:
                                            isDeleteAllowed = true;
                                            break;
                                    }//switch
                                }
                            }
                        }
                    }//if
                }//if

                return isDeleteAllowed;
            }
        }

        /// <summary>
        /// Entering Add restores the tabs and fields that a previously shown varios client hid or
        /// disabled.
        /// </summary>
        protected override void OnStateChanged(EditBaseControllerStateChangedEventArgs e)
        {
            base.OnStateChanged(e);

            if (e.NewState == EditBaseControllerState.Add)
            {
                _detailContent.tbiObservaciones.Visibility = Visibility.Visible;
                _detailContent.tbiTecnico.Visibility = Visibility.Visible;
                _detailContent.tbiHistorial.Visibility = Visibility.Visible;
                _detailContent.tbiAlbum.Visibility = Visibility.Visible;

                _detailContent.txtApellidos.IsEnabled = true;
                _detailContent.txtTelFijo.IsEnabled = true;
                _detailContent.txtTelMovil.IsEnabled = true;
                _detailContent.txtEmail.IsEnabled = true;
                _detailContent.txtDomicilio.IsEnabled = true;
                _detailContent.txtPoblacion.IsEnabled = true;
                _detailContent.txtCodPostal.IsEnabled = true;
                _detailContent.txtProvincia.IsEnabled = true;
                _detailContent.txtNIF.IsEnabled = true;
                _detailContent.txtCodigo.IsEnabled = true;
                _detailContent.dtFechaNacimiento.IsEnabled = true;
                _detailContent.lbSaldoLabel.Visibility = Visibility.Visible;
                _detailContent.txtSaldo.Visibility = Visibility.Visible;
                _detailContent.lbPuntosLabel.Visibility = Visibility.Visible;
                _detailContent.txtPuntos.Visibility = Visibility.Visible;
                _detailContent.rbtHombre.IsEnabled = true;
                _detailContent.rbtMujer.IsEnabled = true;
            }
        }

        #region CommandHandlers

        /// <summary>
        /// Deletes the photo whose ID arrives as the command parameter, then reloads the client,
        /// rebinds the photos and the technical sheet, and reruns the search.
        /// </summary>
        private void DeleteFotoClienteHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteImage, "Pridabex", BMessageBoxButton.YesNo, BMessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            ClienteFotoRowKey key = new ClienteFotoRowKey { ClienteFotoID = Convert.ToInt32(e.Parameter) };
            Service.Venta.DeleteClienteFoto(key);

            ClienteRowKey clienteKey = new ClienteRowKey { ClienteID = _current.ClienteID };

            ClienteDataAsync data = new ClienteDataAsync
            {
                LstFotos = Service.Venta.GetClienteFotos(clienteKey),
                LstFichaTecnico = Service.Venta.GetClienteFichaTecnicoByCliente(clienteKey)
            };

            // ActualizaDatos runs before the rebind, so the panels it switches to loading are
            // shown again by OnRefreshCurrentAsync.
            ActualizaDatos(clienteKey);

            OnRefreshCurrentAsync(data);

            Search();
        }

        /// <summary>
        /// Opens the balance movement history, or reports that there is none; does nothing without
        /// a client.
        /// </summary>
        private void HistorialSaldoCommandHandler()
        {
            if (_current == null)
            {
                return;
            }

            var key = new ClienteRowKey
            {
                ClienteID = _current.ClienteID
            };

            if (!Service.Centro.ClienteSaldo_HasHistory(key))
            {
                MessageBoxPridaBex.Show(TextResources.NoHistorialSaldo, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Information);
                return;
            }

            new HistorialMovsSaldo(_current.ClienteID, false).CustomShowDialog();
        }

        private void HistorialPuntosCommandHandler()
        {
            if (_current == null)
            {
                return;
            }
            // Points expiry for this client runs before the history check and the dialog.
            Service.Sistema.CaducarPuntosByCliente(_current, null, true, false);
            var key = new ClienteRowKey
            {
                ClienteID = _current.ClienteID
            };

            if (!Service.Centro.ClientePuntos_HasHistory(key))
            {
                MessageBoxPridaBex.Show(TextResources.NoHistorialPuntos, "Pridabex", BMessageBoxButton.OK, BMessageBoxImage.Information);
                return;
            }

            new HistorialMovsPuntos(_current.ClienteID).CustomShowDialog();
            // The client is reloaded after the dialog so the form shows the stored points.
            ActualizaDatos(new ClienteRowKey { ClienteID = _current.ClienteID });
        }

        /// <summary>
        /// The command parameter is the ticket ID, converted to int.
        /// </summary>
        private void ViewTicketHandler(object sender, ExecutedRoutedEventArgs e)
        {
            var ticketKey = new TicketRowKey
            {
                TicketID = Convert.ToInt32(e.Parameter)
            };

            new TicketCliente(ticketKey).CustomShowDialog();
        }

        /// <summary>
        /// Deletes the first photo returned for the client, the same one whose ID
        /// OnRefreshCurrentAsync set as the photo control's parameter, then reloads and rebinds.
        /// </summary>
        private void EliminarImagenCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteImage, "Pridabex", BMessageBoxButton.YesNo, BMessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ClienteRowKey key = new ClienteRowKey { ClienteID = _current.ClienteID };

                ClienteDataAsync data = new ClienteDataAsync { LstFotos = Service.Venta.GetClienteFotos(key) };

                ClienteFotoRowKey fkey = new ClienteFotoRowKey { ClienteFotoID = data.LstFotos[0].ClienteFotoID };
                Service.Venta.DeleteClienteFoto(fkey);

                ActualizaDatos(key);

                OnRefreshCurrentAsync(data);

                Search();
            }
        }

        private void EliminarImagenCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only for a loaded client with a real photo, not the generic picture.
            e.CanExecute = _current != null && _currentHasPhoto;
        }

        private void ProximasCitasCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            ClienteRowKey key = new ClienteRowKey { ClienteID = this.Cliente.ClienteID };

            new ProximasCitas(key.ClienteID).CustomShowDialog();
        }

        /// <summary>
        /// Enabled only when the client has appointments from today to one year ahead; each
        /// evaluation makes one service query.
        /// </summary>
        private void ProximasCitasCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Cliente != null)
            {
                ClienteRowKey key = new ClienteRowKey { ClienteID = this.Cliente.ClienteID };

                DateTime desde = DateTime.Today;
                DateTime hasta = DateTime.Today.AddYears(1);

                List<ProximasCitasRow> theResult = Service.Centro.CitasByCliente(key, desde, hasta);

                e.CanExecute = (theResult.Count > 0);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        #endregion CommandHandlers

        #endregion Public Methods
    }
}
