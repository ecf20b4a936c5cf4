/*
 * Drives the employee detail form: it edits one employee in `_current`, manages that employee's
 * vacation days and commission percentages, and shows a sales and commissions history tab.
 * `DetailContent` builds the `Empleado` view once, wires its events and adds the routed command
 * bindings. `RefreshCurrent` loads an employee from `Service.Centro` into `_current` and binds it.
 * `DoUpdate` then saves each edited control on its own, through `DoInternalUpdate`,
 * `ActualizaProcentajeComision` or `base.DoUpdate`. The history tab is built on its first click.
 * Its range lives in `_fechaFinal` (earlier bound) and `_fechaInicial` (later bound), and
 * `RefreshHistorial` loads chart data on a thread-pool thread, discarding results whose range has
 * changed meanwhile.
 */
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Extensions;
using Pridabex.Windows.Input;
using Pridabex.Windows.Properties;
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
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using MessageBox = System.Windows.MessageBox;

namespace Pridabex.Windows.Controller {
    /// <summary>
    /// Most members read `_current` and `_detailContent` directly, so they expect `DetailContent`
    /// to have been built and, for anything tied to an employee, an employee to be loaded or being
    /// inserted. History members also expect `_historialEmpleado`, which exists only after the
    /// history tab was first clicked.
    /// </summary>
    internal class EmpleadoController : EditBaseController {
        /// <summary>
        /// A catalogue service instance of its own, used for the main history filter lists
        /// (`lstCategoria`, `lstClase`). The popup filter lists call `Service.Catalogo` instead.
        /// </summary>
        private readonly CatalogoService _ctl = new CatalogoService();
        /// <summary>
        /// The category last chosen in `lstCategoria`. It starts as an empty row so the first real
        /// click never counts as a repeat; a repeat click on the same row clears the selection.
        /// </summary>
        private CategoriaRow _categoriaSelected = new CategoriaRow();
        /// <summary>
        /// The class last chosen in `lstClase`, compared in `lstClase_MouseUp` so a second click on
        /// the same row deselects it. It starts as an empty row.
        /// </summary>
        private ClaseRow _claseSelected = new ClaseRow();
        /// <summary>
        /// How many days back from today the services list (`CheckResult`) and the cash statistics
        /// (`CalculaCajaEmpleadoStat`) reach. `OnInit` sets it to 7, and `tbtDia_Checked` sets 7,
        /// 30, or 365/366.
        /// </summary>
        public int _cantDias;
        /// <summary>
        /// Category ID picked in the filter popup; null means no category is picked. Reset to null
        /// every time the history tab is built.
        /// </summary>
        private int? _catID;
        /// <summary>
        /// Class ID picked in the filter popup; null means none. Reset together with `_catID` when
        /// the history tab is built.
        /// </summary>
        private int? _clasID;
        /// <summary>
        /// Wrapper over the loaded employee's commission rows, rebuilt in `RefreshCurrent`. It is
        /// bound to the commissions tab, and `ActualizaProcentajeComision` reads its percentages
        /// and row IDs and writes new row IDs back into it.
        /// </summary>
        private EmpleadoComisionControl _comisiones;
        /// <summary>
        /// The employee being shown or inserted. `RefreshCurrent` replaces it from the service,
        /// `OnInitInsert` sets a fresh unsaved row, and `OnInitDelete` sets it to null.
        /// </summary>
        private EmpleadoRow _current;
        /// <summary>
        /// True only when the stored record has a photo. The placeholder bitmap that
        /// `RefreshCurrent` puts into `_current.Foto` leaves it false, which keeps the delete-image
        /// button and command off.
        /// </summary>
        private bool _currentHasPhoto;
        /// <summary>
        /// Department chosen in the history filter popup. `btnConfFiltro_Click` stores 0, 1 or 2,
        /// while `SelectDepartamento` stores null instead of 0.
        /// </summary>
        private int? _departamentoID;
        /// <summary>
        /// The detail view, created lazily by `DetailContent`; every handler in the class goes
        /// through it.
        /// </summary>
        private Empleado _detailContent;
        /// <summary>
        /// The earlier bound of the history range, despite its name. `RangoFechas` prints it first,
        /// and the data builders receive it as their start date.
        /// </summary>
        private DateTime _fechaFinal;
        /// <summary>
        /// The later bound of the history range. When the tab opens it is today and `_fechaFinal`
        /// is twelve months before.
        /// </summary>
        private DateTime _fechaInicial;
        /// <summary>
        /// The history control. It stays null until the first click on the history tab, which is
        /// why `OnSearchCurrentChangedAsync`, `OnRefreshCurrentAsync`, `RefreshCurrent` and
        /// `CheckResult` test it before use.
        /// </summary>
        private EmployeeHistoryControl _historialEmpleado;
        /// <summary>
        /// Makes the first switch to commissions always reload. Until then `_commissionsDateRange`
        /// may be the same object as the sales range, so comparing against it would wrongly skip
        /// the load.
        /// </summary>
        private bool _firstTimeCom = true;
        /// <summary>
        /// Set in `OnInit`. While false, `tbtDia_Checked`, `tbtViewHist_Checked` and `CheckResult`
        /// do nothing, so toggle events raised while controls are being set up run no queries.
        /// </summary>
        public bool _loadComplete;
        /// <summary>
        /// Search criteria for `OnExecSearch`, created on first read of `SearchParams`.
        /// </summary>
        private EmpleadoSearchParams _params;
        /// <summary>
        /// Spline series for products, overlaid on the sales chart by `ShowProdServGraph`. The same
        /// instance is reused, so the `Contains` checks there add it at most once.
        /// </summary>
        private DataSeries _splineProdSeries;
        /// <summary>
        /// Spline series for services, handled exactly like the products series.
        /// </summary>
        private DataSeries _splineServSeries;
        /// <summary>
        /// Sales chart points built in `OnSearchCurrentChangedAsync` and handed to
        /// `OnRefreshCurrentAsync` inside `EmpleadoDataAsync`.
        /// </summary>
        private List<VentasInforme> _tempVentasInforme;

        /// <summary>
        /// Shows the range with the earlier bound first in short date format: from the 1st to the
        /// 31st of a month reads "01/.. - 31/..". `btnPopupCancelar_Click` splits this text on '-'
        /// to rebuild both bounds, so the order matters.
        /// </summary>
        private string RangoFechas => string.Format("{0} - {1}", _fechaFinal.ToShortDateString(), _fechaInicial.ToShortDateString());
        /// <summary>
        /// Cash statistics for the current employee over the last `_cantDias` days. Only its first
        /// element feeds the summary in `OnSearchCurrentChangedAsync`.
        /// </summary>
        public List<CajaEmpleadoStat> ListCajaEmpleadoStat;
        /// <summary>
        /// The last services or products list loaded by `CheckResult`. It is handed to the history
        /// control through `EmpleadoDataAsync`.
        /// </summary>
        public List<VentaEmpleadoHistory> ListadoVeh;
        /// <summary>
        /// The year whose vacation days are listed. `InitDataControls` sets it to the current year,
        /// and the prev/next buttons step it by one.
        /// </summary>
        private int _year;
        /// <summary>
        /// Which grid the history shows, sales or commissions. `RefreshHistorialData` reads it when
        /// the work item runs, not when it was queued.
        /// </summary>
        private HistoryTabMode _historialMode;
        /// <summary>
        /// Dates last selected in the calendar popup; null after accepting the popup with nothing
        /// selected.
        /// </summary>
        private IList<DateTime> _selectedDates;
        /// <summary>
        /// Granularity of the history range. `Year` and `Trimestre` chart one point per month,
        /// `Fortnight` and `Month` one per day, and `Prev`/`Next` step by this unit.
        /// </summary>
        private HistoryTabTypeView _typeView;
        /// <summary>
        /// Employee and range of the last sales load, written on the worker thread by
        /// `RefreshHistorialData`. It is null until the first sales load runs, and
        /// `selectorInforme_Ckecked` and `ShowProdServGraph` compare against it.
        /// </summary>
        private EmpleadoRefreshHistorialData _salesDateRange;
        /// <summary>
        /// Employee and range of the last commissions load. The first sales load sets it to the
        /// same object as `_salesDateRange` when it is still null.
        /// </summary>
        private EmpleadoRefreshHistorialData _commissionsDateRange;
        /// <summary>
        /// While true, `CheckResult` returns at once. Filter handlers raise it around their list
        /// changes so the query runs once, from their final `CheckResult` call.
        /// </summary>
        public bool Busy;
        public EmployeeHistoryControl HistorialEmpleado => _historialEmpleado;

        /// <summary>
        /// Turns off the photo preview only when the base class did not cancel the close.
        /// </summary>
        protected override void OnClose(CancelEventArgs e) {
            base.OnClose(e);
            if (!e.Cancel) {
                _detailContent.phoFoto.IsInPreview = false;
            }
        }

        /// <summary>
        /// Builds the view and wires its handlers only on the first read, so later reads return the
        /// same instance without adding handlers again. `InitCommandBinding` runs here too, once,
        /// after the view exists.
        /// </summary>
        protected override System.Windows.Controls.Control DetailContent {
            get {
                if (_detailContent == null) {
                    _detailContent = new Empleado(this);
                    _detailContent.cbActivo.Unchecked += CbActivoUnchecked;
                    _detailContent.tabHistorial.PreviewMouseUp += TabHistorialPreviewMouseUp;
                    _detailContent.tcControl.SelectionChanged += tbControl_SelectionChanged;
                    _detailContent.txtNombre.LostFocus += txtNombreLostFocus;
                    _detailContent.btnNext.Click += btnNextAddYearClick;
                    _detailContent.btnPrev.Click += btnPrevSubtractYearClick;
                    // Registers on the routed `Button.ClickEvent`, so a click on any button inside
                    // a vacation row bubbles up to `OnClickEvent`, which deletes that row's
                    // vacation day.
                    _detailContent.lsvLineasVacaciones.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnClickEvent));
                    _detailContent.btnAddVacaciones.Click += btnAddVacacionesClick;
                    _detailContent.btnCambiarModo.Click += btnCambiarModoClick;
                    _detailContent.cbColor.Checked += CbColor_Checked;
                    // Unchecking is routed to the same handler, which branches on `IsChecked`.
                    _detailContent.cbColor.Unchecked += CbColor_Checked;
                    Classic = true;
                    InitCommandBinding();
                }
                return _detailContent;
            }
        }

        /// <summary>
        /// Checking enables the picker and darkens its label. Unchecking sets the all-transparent
        /// colour, which `DoUpdate` turns into a null stored colour; the picker's enabled state is
        /// only reset by `RefreshCurrent`.
        /// </summary>
        private void CbColor_Checked(object sender,RoutedEventArgs e) {
            if (_detailContent.cbColor.IsChecked == true) {
                _detailContent.colorName.IsEnabled = true;
                _detailContent.lblSelectColor.Foreground = System.Windows.Media.Brushes.Black;
            } else {
                _detailContent.colorName.SelectedColor = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            }
        }
        

        /// <summary>
        /// Toggles between adding a single day and a range. Entering range mode copies the start
        /// date into the end picker, so the range starts as one day. `btnAddVacacionesClick` uses
        /// the label's visibility to tell which mode is active.
        /// </summary>
        private void btnCambiarModoClick(object sender, RoutedEventArgs e) {
            if (_detailContent.dtFechaFinVac.Visibility == Visibility.Hidden) {
                _detailContent.dtFechaFinVac.Visibility = Visibility.Visible;
                _detailContent.lbFechaFinalVac.Visibility = Visibility.Visible;
                _detailContent.dtFechaFinVac.SelectedDate = _detailContent.dtFechaInicioVac.SelectedDate;
                _detailContent.fotoDos.Source = Main.GetImage("IMGS\\Iconos\\Hoy.png");
            } else {
                _detailContent.dtFechaFinVac.Visibility = Visibility.Hidden;
                _detailContent.lbFechaFinalVac.Visibility = Visibility.Hidden;
                _detailContent.fotoDos.Source = Main.GetImage("IMGS\\Iconos\\Agenda.png");
            }
        }

        /// <summary>
        /// Adds vacation days for `_current` and then reloads the year's list. Range mode applies
        /// only when the end label is visible and the end is after the start; otherwise only the
        /// start day is added. Days with appointments need a second confirmation, and declining any
        /// question adds nothing. Any exception, such as an empty picker or a failing add, ends in
        /// the "day already exists" message and skips the reload.
        /// </summary>
        private void btnAddVacacionesClick(object sender, RoutedEventArgs e) {
            try {
                // `.Value` throws when a picker has no date, which lands in the catch below.
                var fechaInicio = _detailContent.dtFechaInicioVac.SelectedDate.Value.Date;
                var fechaFinal = _detailContent.dtFechaFinVac.SelectedDate.Value.Date;

                // All appointments of the employee are read once and reused for both the
                // single-day and the range checks.
                var citas = Service.Centro.GetAgendaRowList(_current.EmpleadoID);
                var citasDiaSeleccionado = citas.Where(l => l.FechaInicio.Date == fechaInicio.Date).Select(l => l.FechaInicio.Date).ToList();
                // Example: start on the 3rd and end on the 5th in range mode take this branch.
                // With the end equal to the start, or range mode off, the single-day branch below
                // runs.
                if (_detailContent.lbFechaFinalVac.Visibility != Visibility.Hidden && fechaFinal > fechaInicio) {
                    if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionAddEmpleadoVacacionDays, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes) {
                        var dateListDay = new List<DateTime>();
                        // The loop is inclusive: the 3rd to the 5th yields three days.
                        for (var dt = fechaInicio; dt <= fechaFinal; dt = dt.AddDays(1)) {
                            dateListDay.Add(dt);
                        }

                        // The join yields one entry per appointment whose day falls in the range.
                        // A non-empty result therefore means at least one day is busy; only the
                        // count is used.
                        var citasDias = citas.Join(dateListDay, l => l.FechaInicio.Date, f => f.Date, (l, f) => f.Date).ToList();
                        if (citasDias.ToList().Count != 0) {
                            // Declining here adds none of the days, not only the busy ones.
                            if (MessageBoxPridaBex.Show(Localization.TextResources.VerificacionCitasParaVacacion, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes) {
                                foreach (var dia in dateListDay) {
                                    var emplVacacInfo = new EmpleadoVacacionRow() {
                                        EmpleadoID = _current.EmpleadoID,
                                        Fecha = dia
                                    };
                                    Service.Centro.AddEmpleadoVacacion(emplVacacInfo);
                                }
                            }
                        }
                        else {
                            // No appointment falls in the range, so every day is added without a
                            // second question.
                            foreach (var dia in dateListDay) {
                                var emplVacacInfo = new EmpleadoVacacionRow() {
                                    EmpleadoID = _current.EmpleadoID,
                                    Fecha = dia
                                };
                                Service.Centro.AddEmpleadoVacacion(emplVacacInfo);
                            }
                        }       
                    }
                }
                else {
                    // Single-day path: only appointments starting on the start date count.
                    if (citasDiaSeleccionado.ToList().Count != 0) {
                        if (MessageBoxPridaBex.Show(Localization.TextResources.VerificacionCitasParaVacacionUnica, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes) {
                            var emplVacacInfo = new EmpleadoVacacionRow() {
                                EmpleadoID = _current.EmpleadoID,
                                Fecha = fechaInicio
                            };
                            Service.Centro.AddEmpleadoVacacion(emplVacacInfo);
                        }
                    }
                    else {
                        var emplVacacInfo = new EmpleadoVacacionRow() {
                            EmpleadoID = _current.EmpleadoID,
                            Fecha = fechaInicio
                        };
                        Service.Centro.AddEmpleadoVacacion(emplVacacInfo);
                    }
                }
                   
                // Reloads the list for `_year`, so an added day outside that year does not appear
                // until the year is changed.
                RefreshEmpleadoVacaciones();
            } catch {
                // Every failure in the method is reported with this one message.
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorEmpleadoVacacionDayExists, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }


        /// <summary>
        /// `e.OriginalSource` is the button clicked inside a row; clicks that do not come from a
        /// button are ignored. After confirmation, the vacation ID is taken from the button's
        /// `Tag`, which must hold an `int`. The delete runs only while the list has a selected
        /// item.
        /// </summary>
        private void OnClickEvent(object sender,RoutedEventArgs e) {
            var buttonClicked = e.OriginalSource as Button;
            if (buttonClicked == null)
                return;
            if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionDeleteEmpleadoVacacion, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes) {
                if (_detailContent.lsvLineasVacaciones.SelectedItem != null) {
                    var id = (int) buttonClicked.Tag;
                    var empVacKey = new EmpleadoVacacionRowKey {
                        EmpleadoVacacionID = id
                    };
                    Service.Centro.DeleteEmpleadoVacacion(empVacKey);
                    RefreshEmpleadoVacaciones();
                }
            }
        }

        /// <summary>
        /// Steps to the previous year and reloads that year's vacation days, from 1 January to 31
        /// December.
        /// </summary>
        private void btnPrevSubtractYearClick(object sender,RoutedEventArgs e) {
            _year--;
            _detailContent.txbAniovac.Content = _year.ToString();
            RefreshEmpleadoVacaciones();
        }

        /// <summary>
        /// Steps to the next year and reloads its vacation days.
        /// </summary>
        private void btnNextAddYearClick(object sender, RoutedEventArgs e) {
            _year++;
            _detailContent.txbAniovac.Content = _year.ToString();
            RefreshEmpleadoVacaciones();
        }

        /// <summary>
        /// In Edit state, leaving the name box empty restores the loaded name. Leaving it in either
        /// case switches the form back to View.
        /// </summary>
        private void txtNombreLostFocus(object sender,RoutedEventArgs e) {
            if (State == EditBaseControllerState.Edit) {
                if (String.IsNullOrEmpty(_detailContent.txtNombre.Text)) {
                    _detailContent.txtNombre.Text = _current.Nombre;
                }
                State = EditBaseControllerState.View;
            }
        }

        public override bool RefreshCurrentAsync =>
            true;


        /// <summary>
        /// Creates the criteria on first read. `OnExecSearch` reads `_params` directly, so this
        /// getter must have been used before a search runs.
        /// </summary>
        public override SearchParams SearchParams =>
            _params ?? (_params = new EmpleadoSearchParams());

        

        /// <summary>
        /// A new key object on each read, or null with no employee loaded. `CheckResult` stops on
        /// null.
        /// </summary>
        public EmpleadoRowKey ControllerKey => _current == null ? null : new EmpleadoRowKey {EmpleadoID = _current.EmpleadoID};

        /// <summary>
        /// Binds every routed command the form raises to its handler on the form's `Content`. WPF
        /// re-queries the `CanExecute` handlers to enable or disable the matching buttons. It runs
        /// once, from `DetailContent`.
        /// </summary>
        private void InitCommandBinding() {
            var cbCustomizar = new CommandBinding(
                EmpleadoCommands.CreatePago,
                CreatePagoEmpleadoCommandHandler,
                CreatePagoEmpleadoCanExecuteHandler);
            Content.CommandBindings.Add(cbCustomizar);

            var cb = new CommandBinding(
                EmpleadoCommands.EnviarSMS,
                EnviarSMSHandler,
                EnviarSMSCanExecuteHandler);
            Content.CommandBindings.Add(cb);

            var ce = new CommandBinding(
                EmpleadoCommands.EnviarMail,
                EnviarMailHandler,
                EnviarMailCanExecuteHandler);
            Content.CommandBindings.Add(ce);

            var cbHistorialSaldo = new CommandBinding(
                EmpleadoCommands.HistorialSaldo,
                HistorialSaldoCommandHandler,
                HistorialSaldoCanExecuteHandler);
            Content.CommandBindings.Add(cbHistorialSaldo);

            var cbEliminarFoto = new CommandBinding(
                Photo.EliminarImagen,
                EliminarImagenCommandHandler,
                EliminarImagenCanExecuteHandler);
            Content.CommandBindings.Add(cbEliminarFoto);

            var cbResetPassword = new CommandBinding(
                EmpleadoCommands.ResetPassword,
                ResetPasswordCommandHandler,
                ResetPasswordrCanExecuteHandler);
            Content.CommandBindings.Add(cbResetPassword);

            var cbFortnight = new CommandBinding(
                ReportCommands.FortnightView,
                FortnightViewCommandHandler,
                FortnightViewCanExecuteHandler);
            Content.CommandBindings.Add(cbFortnight);

            var cbMonth = new CommandBinding(
                ReportCommands.MonthView,
                MonthViewCommandHandler,
                MonthViewCanExecuteHandler);
            Content.CommandBindings.Add(cbMonth);

            var cbTrimestre = new CommandBinding(
                ReportCommands.TrimestreView,
                TrimestreViewCommandHandler,
                TrimestreViewCanExecuteHandler);
            Content.CommandBindings.Add(cbTrimestre);

            var cbYear = new CommandBinding(
                ReportCommands.YearView,
                YearViewCommandHandler,
                YearViewCanExecuteHandler);
            Content.CommandBindings.Add(cbYear);

            var cbPrev = new CommandBinding(
                ReportCommands.Prev,
                PrevCommandHandler,
                PrevCanExecuteHandler);
            Content.CommandBindings.Add(cbPrev);

            var cbNext = new CommandBinding(
                ReportCommands.Next,
                NexttCommandHandler,
                NexttCanExecuteHandler);
            Content.CommandBindings.Add(cbNext);
            // `BackToStartView` resets the history range to the period that contains today.
            var cbBackToStartView = new CommandBinding(
                ReportCommands.BackToStartView,
                BackToStartViewCommandHandler,
                BackToStartViewCommandHandlerCanExecuteHandler);
            Content.CommandBindings.Add(cbBackToStartView);
        }

        #region Tabs de Empleado

        #region Historial

        /// <summary>
        /// Builds the history control on the first click only: while `iniMessage` is visible it
        /// creates and wires the control, then hides the message, so later clicks return at the
        /// first check. The range starts as the last twelve months in `Year` view and sales mode,
        /// and the first load is queued.
        /// </summary>
        private void TabHistorialPreviewMouseUp(object sender, MouseButtonEventArgs e) {
            if (_detailContent.iniMessage.Visibility != Visibility.Visible) return;
            _historialEmpleado = new EmployeeHistoryControl();

            // Al hacer click en la pestaña se inicializan las funciones
            _detailContent.iniMessage.Visibility = Visibility.Hidden;
            _detailContent.tabHistorial.Content = _historialEmpleado;
            _historialEmpleado.btnVentas.Checked += selectorInforme_Ckecked;
            _historialEmpleado.btnComisiones.Checked += selectorInforme_Ckecked;
            _historialEmpleado.btnOpenCalendar.Click += BtnOpenCalendarClick;
            _historialEmpleado.btnPopupAceptar.Click += btnPopupAceptar_Click;
            _historialEmpleado.btnPopupCancelar.Click += btnPopupCancelar_Click;
            _historialEmpleado.btnPopupCancelarr.Click += btnPopupCancelar_Click;
            _historialEmpleado.btnPopupAceptarr.Click += btnPopupAceptar_Click;
            _historialEmpleado.dtFechaInicio.SelectionChanged += DtFechaInicioSelectionChanged;
            _historialEmpleado.dtFechaFin.SelectionChanged += DtFechaFinSelectionChanged;
            _historialEmpleado.btnConfVisual.Click += btnConfVisual_Click;
            _historialEmpleado.btnPopupConfVisualAceptar.Click += btnPopupConfVisualAceptar_Click;
            _historialEmpleado.btnPopupConfVisualCancelar.Click += btnPopupConfVisualCancelar_Click;
            _historialEmpleado.btnConfFiltro.Click += btnConfFiltro_Click;
            _historialEmpleado.btnPopupConfGeneralAceptar.Click += btnPopupConfGeneralAceptar_Click;
            _historialEmpleado.btnPopupConfGeneralCancelar.Click += btnPopupConfGeneralCancelar_Click;
            _historialEmpleado.btnExport.Click += btnExport_Click;
            _historialEmpleado.btnPopupExportAceptar.Click += btnPopupExportAceptar_Click;
            _historialEmpleado.btnPopupExportCancelar.Click += btnPopupExportCancelar_Click;
            _historialEmpleado.btnPrintHistorial.Click += btnPrintHistorial_Click;
            // The popup department radios only reload the popup category list; the main radios and
            // lists below drive `CheckResult`.
            _historialEmpleado.rbtTodosPopup.Checked += rbt_Checked;
            _historialEmpleado.rbtPeluqueriaPopup.Checked += rbt_Checked;
            _historialEmpleado.rbtEsteticaPopup.Checked += rbt_Checked;
            _historialEmpleado.lstCategoriaPopup.MouseUp += lstCategoriaPopup_MouseUp;
            _historialEmpleado.lstClasePopup.MouseUp += lstClasePopup_MouseUp;
            _historialEmpleado.radChartArea.ItemClick += radChartArea_ItemClick;
            _historialEmpleado.radChartArea.ItemToolTipOpening += radChartArea_ItemToolTipOpening;
            _historialEmpleado.radChartAreaComisiones.ItemClick += radChartArea_ItemClick;
            _historialEmpleado.radChartAreaComisiones.ItemToolTipOpening += radChartAreaComisiones_ItemToolTipOpening;
            _historialEmpleado.rbtTodo.Checked += radiobutton_Checked;
            _historialEmpleado.rbtPeluqueria.Checked += radiobutton_Checked;
            _historialEmpleado.rbtEstetica.Checked += radiobutton_Checked;
            _historialEmpleado.lstCategoria.MouseUp += lstCategoria_MouseUp;
            _historialEmpleado.lstClase.MouseUp += lstClase_MouseUp;
            _historialEmpleado.tbtSemana.Checked += tbtDia_Checked;
            _historialEmpleado.tbtMes.Checked += tbtDia_Checked;
            _historialEmpleado.tbtAgno.Checked += tbtDia_Checked;
            _historialEmpleado.tbtServRealizados.Checked += tbtViewHist_Checked;
            _historialEmpleado.tbtProdVendidos.Checked += tbtViewHist_Checked;

            // Inicializar historial
            _splineProdSeries = new DataSeries();
            _splineServSeries = new DataSeries();
            // Sales grid shown first, to match the sales mode set below.
            _historialEmpleado.grdVentas.Visibility = Visibility.Visible;
            _historialEmpleado.grdComisiones.Visibility = Visibility.Hidden;
            _catID = null;
            _clasID = null;
            // `SetTypeView` writes the `btnPrev`/`btnNext` labels that `RefreshToolTipButtons`
            // later copies to the four navigation buttons, so it has to run before that copy.
            SetTypeView(HistoryTabTypeView.Year);
            // The later bound is today and the earlier one is twelve months back: today and the
            // same day a year ago.
            _fechaInicial = DateTime.Today;
            _fechaFinal = DateTime.Today.AddMonths(-12);
            _historialEmpleado.txtSelectedDate.Text = RangoFechas;
            _historialEmpleado.dtFechaInicio.SelectedDate = _fechaInicial;
            _historialEmpleado.dtFechaFin.SelectedDate = _fechaFinal;
            // `ExportTheFile` and the save dialog use these exact strings.
            _historialEmpleado.cmbFormato.ItemsSource = new[] {"PNG", "BMP", "XLSX", "XPS"};
            // Setting these flags raises the Checked handlers wired above whenever a value
            // changes, so the department, view and period handlers run here. With `_loadComplete`
            // already true they query the services list.
            _historialEmpleado.rbtTodo.IsChecked = true;
            _historialEmpleado.tbtProdVendidos.IsChecked = true;
            _historialEmpleado.tbtServRealizados.IsChecked = false;
            _historialEmpleado.tbtSemana.IsChecked = true;
            _historialEmpleado.tbtMes.IsChecked = false;
            _historialEmpleado.tbtAgno.IsChecked = false;
            // The mode is set just before the first load because `RefreshHistorialData` reads it
            // on the worker thread.
            _historialMode = HistoryTabMode.Sales;

            RefreshToolTipButtons();
            RefreshHistorial();
        }

        /// <summary>
        /// Keeps the later bound strictly after the earlier one. Example: with the earlier bound on
        /// the 10th, picking the 5th (or the 10th) resets this picker to the end picker's date,
        /// leaves both bounds equal, and shows the error through `BeginInvoke` once the current
        /// event has finished. `UpdateDatePicker` also raises this handler, which then re-reads the
        /// same values.
        /// </summary>
        private void DtFechaInicioSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (_historialEmpleado.dtFechaInicio.SelectedDate != null) {
                _fechaInicial = _historialEmpleado.dtFechaInicio.SelectedDate.Value;
            }
            if (_fechaFinal >= _fechaInicial) {
                _historialEmpleado.dtFechaInicio.SelectedDate = _historialEmpleado.dtFechaFin.SelectedDate;
                _fechaInicial = _fechaFinal;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg) {
                    MessageBoxPridaBex.Show(Localization.TextResources.ErrorFechaFinal, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return null;
                }, null);
            }
        }

        private void DtFechaFinSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (_historialEmpleado.dtFechaFin.SelectedDate != null) {
                // Stores the start of the picked day, the earlier bound, so that day stays in
                // range. With the check below, any day after the later bound is rejected.
                _fechaFinal = _historialEmpleado.dtFechaFin.SelectedDate.Value;
            }
            // The same rule, seen from the earlier bound: a pick on or after the later bound
            // resets this picker to the start picker's date and makes both bounds equal.
            if (_fechaFinal >= _fechaInicial) {
                _historialEmpleado.dtFechaFin.SelectedDate = _historialEmpleado.dtFechaInicio.SelectedDate;
                _fechaFinal = _fechaInicial;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg) {
                    MessageBoxPridaBex.Show(Localization.TextResources.ErrorFechaFinal, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return null;
                }, null);
            }
        }
        
        /// <summary>
        /// Mirrors the range into the calendar and picks a granularity from its length. Example: 30
        /// days gives 31 selected dates (both ends included) and `Month`. Seventy days still fills
        /// the calendar but gives `Year`, and 120 days leaves the calendar as it was. It sets
        /// `_typeView` directly, so the button labels that `SetTypeView` writes are not changed
        /// here.
        /// </summary>
        public void RefreshCalendarSelection() {
            if (_selectedDates == null) {
                _selectedDates = new List<DateTime>();
            }
            var dif = _fechaInicial - _fechaFinal;
            // Ranges longer than 92 days are not shown in the calendar at all.
            if (dif.Days <= 92) {
                _selectedDates.Clear();
                for (var dt = _fechaFinal; dt.Date <= _fechaInicial.Date; dt = dt.AddDays(1)) {
                    _selectedDates.Add(dt);
                }
                _historialEmpleado.calendar.SelectedDates.Clear();
                _historialEmpleado.calendar.SelectedDates.AddRange(_selectedDates);
            }
            _typeView = dif.Days > 60 ? HistoryTabTypeView.Year : HistoryTabTypeView.Month;
        }

        /// <summary>
        /// Resets the range to the period of the current view that contains today. For `Fortnight`,
        /// a day before the 16th gives the 1st up to one second before the 16th; otherwise the 16th
        /// up to one second before next month starts. Only the pickers are moved; the text,
        /// calendar and chart are not refreshed here.
        /// </summary>
        private void BackToStartViewCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            _fechaFinal = DateTime.Today.GetThisMonth();
            _fechaInicial = DateTime.Today;
            switch (_typeView) {
                case HistoryTabTypeView.Fortnight:
                    if (DateTime.Today.Day < 16) {
                        _fechaInicial = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                        _fechaFinal = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 1);
                    }
                    else {
                        _fechaInicial = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                        _fechaFinal = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 16);
                    }
                    break;
                case HistoryTabTypeView.Month:
                    _fechaFinal = _fechaFinal.GetThisMonth();
                    _fechaInicial = _fechaFinal.GetEndDateOfMonth();
                    break;
                case HistoryTabTypeView.Trimestre:
                    _fechaFinal = _fechaFinal.GetThisQuarter();
                    _fechaInicial = _fechaFinal.GetEndDateQuarter();
                    break;
                case HistoryTabTypeView.Year:
                    _fechaInicial = _fechaInicial.GetEndDateOfYear();
                    _fechaFinal = _fechaInicial.GetThisYear();
                    break;
            }
            UpdateDatePicker();
        }

        private void BackToStartViewCommandHandlerCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Snaps the earlier bound to its fortnight with the date extensions and derives the later
        /// bound from it. Like the other view handlers, it changes the labels and pickers only; the
        /// data is reloaded by `btnPopupAceptar_Click` or a navigation button.
        /// </summary>
        private void FortnightViewCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            SetTypeView(HistoryTabTypeView.Fortnight);
            _fechaFinal = _fechaFinal.GetFirstDateFortnight();
            _fechaInicial = _fechaFinal.GetEndDateFortnight();
            UpdateDatePicker();
        }

        /// <summary>
        /// Always enabled, like the other view-change and navigation `CanExecute` handlers in this
        /// region.
        /// </summary>
        private void FortnightViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Snaps the range to the calendar month of the earlier bound through the date extensions.
        /// </summary>
        private void MonthViewCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            SetTypeView(HistoryTabTypeView.Month);
            _fechaFinal = _fechaFinal.GetThisMonth();
            _fechaInicial = _fechaFinal.GetEndDateOfMonth();
            UpdateDatePicker();
        }

        private void MonthViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Snaps the range to the quarter of the earlier bound through the date extensions.
        /// </summary>
        private void TrimestreViewCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            SetTypeView(HistoryTabTypeView.Trimestre);
            _fechaFinal = _fechaFinal.GetThisQuarter();
            _fechaInicial = _fechaFinal.GetEndDateQuarter();
            UpdateDatePicker();
        }

        private void TrimestreViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Snaps the range to the calendar year of the earlier bound through the date extensions.
        /// </summary>
        private void YearViewCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            SetTypeView(HistoryTabTypeView.Year);
            _fechaFinal = _fechaFinal.GetThisYear();
            _fechaInicial = _fechaFinal.GetEndDateOfYear();
            UpdateDatePicker();
        }

        private void YearViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Moves the range back by one unit of `_typeView`. For fortnights, from the 16th–month end
        /// it goes to the 1st–15th of the same month, and from the 1st–15th to the 16th–month end
        /// of the previous month. `Month` and `Year` shift the earlier bound and derive the later
        /// one with the date extensions.
        /// </summary>
        private void PrevCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            switch (_typeView) {
                case HistoryTabTypeView.Fortnight:
                    if (_fechaFinal.Day == 1) {
                        // Bloque de código en el que la fecha inicial es día 1
                        _fechaFinal = new DateTime(_fechaFinal.AddMonths(-1).Year, _fechaFinal.AddMonths(-1).Month, 16);
                        _fechaInicial = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else {
                        _fechaFinal = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1);
                        _fechaInicial = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                    }
                    break;
                case HistoryTabTypeView.Month:
                    _fechaFinal = _fechaFinal.AddMonths(-1);
                    _fechaInicial = _fechaFinal.GetEndDateOfMonth().AddSeconds(-1);
                    break;
                case HistoryTabTypeView.Trimestre:
                    // For quarters the later bound steps through the first of the next month so a
                    // month end stays a month end. Example: June 30 → July 1 → April 1 → March 31.
                    _fechaFinal = _fechaFinal.AddMonths(-3);
                    _fechaInicial = _fechaInicial.AddDays(1).AddMonths(-3).AddDays(-1);
                    break;
                case HistoryTabTypeView.Year:
                    _fechaFinal = _fechaFinal.AddMonths(-12);
                    _fechaInicial = _fechaFinal.GetEndDateOfYear().AddSeconds(-1);
                    break;
            }
            UpdateDatePicker();
            // Text, calendar and data refresh only while one of the four navigation buttons is
            // pressed, that is, during their click. A command raised any other way moves the
            // pickers only.
            if (_historialEmpleado.btnNextt.IsPressed || _historialEmpleado.btnBackk.IsPressed ||
                _historialEmpleado.btnNex.IsPressed || _historialEmpleado.btnBack.IsPressed) {
                _historialEmpleado.txtSelectedDate.Text = RangoFechas;
                RefreshCalendarSelection();
                RefreshHistorial();
            }
        }

        private void PrevCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Moves the range forward by one unit of `_typeView`. For fortnights, from the 1st–15th it
        /// goes to the 16th–month end, and from the 16th–month end to the 1st–15th of the next
        /// month.
        /// </summary>
        private void NexttCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            switch (_typeView) {
                case HistoryTabTypeView.Fortnight:
                    if (_fechaFinal.Day == 1) {
                        // Bloque de código en el que la fecha inicial es día 1
                        _fechaFinal = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16);
                        _fechaInicial = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else {
                        _fechaFinal = new DateTime(_fechaFinal.AddMonths(+1).Year, _fechaFinal.AddMonths(+1).Month, 1);
                        _fechaInicial = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16).AddSeconds(-1);
                    }
                    break;
                case HistoryTabTypeView.Month:
                    _fechaFinal = _fechaFinal.AddMonths(1);
                    _fechaInicial = _fechaFinal.GetEndDateOfMonth().AddSeconds(-1);
                    break;
                case HistoryTabTypeView.Trimestre:
                    _fechaFinal = _fechaFinal.AddMonths(3);
                    // Same month-end handling going forward: March 31 → April 1 → July 1 → June
                    // 30.
                    _fechaInicial = _fechaInicial.AddDays(1).AddMonths(3).AddDays(-1);
                    break;
                case HistoryTabTypeView.Year:
                    _fechaFinal = _fechaFinal.AddMonths(12);
                    _fechaInicial = _fechaFinal.GetEndDateOfYear().AddSeconds(-1);
                    break;
            }
            UpdateDatePicker();
            // Refreshes only when the command came from a pressed navigation button, as in
            // `PrevCommandHandler`.
            if (_historialEmpleado.btnNextt.IsPressed || _historialEmpleado.btnBackk.IsPressed ||
                _historialEmpleado.btnNex.IsPressed || _historialEmpleado.btnBack.IsPressed) {
                _historialEmpleado.txtSelectedDate.Text = RangoFechas;
                RefreshCalendarSelection();
                RefreshHistorial();
            }
        }

        private void NexttCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Each assignment raises the matching `SelectionChanged` handler, which re-reads the value
        /// and re-checks that the later bound is after the earlier one. The start picker is set
        /// first.
        /// </summary>
        private void UpdateDatePicker() {
            _historialEmpleado.dtFechaInicio.SelectedDate = _fechaInicial;
            _historialEmpleado.dtFechaFin.SelectedDate = _fechaFinal;
        }

        /// <summary>
        /// Switches between the sales and commissions grids and reloads only when needed. `sender`
        /// must be a `ToggleButton`, since the cast throws otherwise, and the branch is picked by
        /// the control's `Name`.
        /// </summary>
        private void selectorInforme_Ckecked(object sender, RoutedEventArgs e) {
            var rb = (ToggleButton)sender;
            var key = new EmpleadoRowKey();
            key.EmpleadoID = _current.EmpleadoID;
            if (rb == null) return;
            switch (rb.Name) {
                case "btnVentas":
                    _historialEmpleado.btnVentas.IsChecked = true;
                    _historialEmpleado.btnComisiones.IsChecked = false;
                    _historialEmpleado.btnExport.Visibility = Visibility.Visible;
                    _historialEmpleado.grdVentas.Visibility = Visibility.Visible;
                    _historialEmpleado.grdComisiones.Visibility = Visibility.Hidden;
                    _historialMode = HistoryTabMode.Sales;
                    // Sales are not reloaded when the last loaded sales range matches both bounds
                    // of the current range for the same employee.
                    if ((_salesDateRange.FechaInicial == _fechaInicial && _salesDateRange.FechaFinal == _fechaFinal) && _current.EmpleadoID == _salesDateRange.EntityID.EmpleadoID)
                        break;
                    RefreshHistorial();
                    break;
                case "btnComisiones":
                    _historialEmpleado.btnVentas.IsChecked = false;
                    _historialEmpleado.btnComisiones.IsChecked = true;
                    _historialEmpleado.btnExport.Visibility = Visibility.Visible;
                    _historialEmpleado.grdVentas.Visibility = Visibility.Hidden;
                    _historialEmpleado.grdComisiones.Visibility = Visibility.Visible;
                    _historialMode = HistoryTabMode.Commissions;
                    // The first switch always reloads; see `_firstTimeCom`.
                    if (!_firstTimeCom) {
                        // Commissions are reloaded when either bound has changed or another
                        // employee is shown.
                        if ((_commissionsDateRange.FechaInicial != _fechaInicial || _commissionsDateRange.FechaFinal != _fechaFinal) || _current.EmpleadoID != _commissionsDateRange.EntityID.EmpleadoID)
                            RefreshHistorial();
                    }
                    else {
                        RefreshHistorial();
                    }
                    // Cleared after any switch to commissions, whether or not a reload ran.
                    _firstTimeCom = false;
                    break;
            }
        }

        /// <summary>
        /// Copies the labels and tooltips that `SetTypeView` put on `btnPrev`/`btnNext` onto the
        /// two pairs of navigation buttons, so it must run after each `SetTypeView` for them to
        /// match.
        /// </summary>
        private void RefreshToolTipButtons() {
            _historialEmpleado.btnBackk.Content = _historialEmpleado.btnPrev.Text;
            _historialEmpleado.btnBackk.ToolTip = _historialEmpleado.btnPrev.ToolTip;
            _historialEmpleado.btnNextt.Content = _historialEmpleado.btnNext.Text;
            _historialEmpleado.btnNextt.ToolTip = _historialEmpleado.btnNext.ToolTip;
            _historialEmpleado.btnBack.Content = _historialEmpleado.btnPrev.Text;
            _historialEmpleado.btnBack.ToolTip = _historialEmpleado.btnPrev.ToolTip;
            _historialEmpleado.btnNex.Content = _historialEmpleado.btnNext.Text;
            _historialEmpleado.btnNex.ToolTip = _historialEmpleado.btnNext.ToolTip;
        }

        /// <summary>
        /// Snapshots the employee and both bounds, shows the loading indicator and queues
        /// `RefreshHistorialData` on the thread pool with that snapshot. Several quick requests run
        /// side by side; only one whose snapshot still matches the fields shows its results. If the
        /// work throws, the indicator is hidden and nothing else changes.
        /// </summary>
        private void RefreshHistorial() {
            var refreshTabData = new EmpleadoRefreshHistorialData {
                EntityID = new EmpleadoRowKey {
                    EmpleadoID = _current.EmpleadoID
                },
                FechaInicial = _fechaInicial,
                FechaFinal = _fechaFinal
            };
            _historialEmpleado.LoadingSmall.Visibility = Visibility.Visible;
            System.Threading.ThreadPool.QueueUserWorkItem(obj => {
                try {
                    RefreshHistorialData(obj as EmpleadoRefreshHistorialData);
                } catch (Exception) {
                    _historialEmpleado.LoadingSmall.Dispatch(load => load.Visibility = Visibility.Hidden);
                }
            }, refreshTabData);
        }

        /// <summary>
        /// Runs on a worker thread. It records the requested range for the active mode, builds
        /// monthly points for `Year` and `Trimestre` or daily points otherwise, and hands controls
        /// their new data through `Dispatch`. When the fields moved on while it was working, the
        /// results are dropped and the indicator stays for the newer request.
        /// </summary>
        private void RefreshHistorialData(EmpleadoRefreshHistorialData refresHistTabData) {
            switch (_historialMode) {
                case HistoryTabMode.Sales:
                    _salesDateRange = new EmpleadoRefreshHistorialData {
                        EntityID = new EmpleadoRowKey {
                            EmpleadoID = refresHistTabData.EntityID.EmpleadoID
                        },
                        FechaInicial = refresHistTabData.FechaInicial,
                        FechaFinal = refresHistTabData.FechaFinal
                    };
                    // The first sales load also fills the commissions range with the same object;
                    // `_firstTimeCom` keeps that from blocking the first commissions load.
                    if (_commissionsDateRange == null)
                        _commissionsDateRange = _salesDateRange;
                    List<VentasInforme> salesData;
                    if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre) {
                        // The earlier bound (`FechaFinal`) goes into the builders' `fechaInicial`
                        // parameter, so the points run from the earlier date to the later one.
                        salesData = this.CreateDataByMonth(refresHistTabData.EntityID.EmpleadoID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, null);
                    }
                    else {
                        salesData = this.CreateDataByDay(refresHistTabData.EntityID.EmpleadoID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, null);
                    }
                    if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal) {
                        _historialEmpleado.radChart.Dispatch(r => r.ItemsSource = salesData);
                        // The list gets a reversed copy, newest first, while the chart keeps
                        // chronological order.
                        var listData = new List<VentasInforme>(salesData);
                        listData.Reverse();
                        _historialEmpleado.lstResultadoVentas.Dispatch(r => r.ItemsSource = listData);
                    }
                    else {
                        return;
                    }
                    break;
                case HistoryTabMode.Commissions:
                    _commissionsDateRange = new EmpleadoRefreshHistorialData {
                        EntityID = new EmpleadoRowKey {
                            EmpleadoID = refresHistTabData.EntityID.EmpleadoID
                        },
                        FechaInicial = refresHistTabData.FechaInicial,
                        FechaFinal = refresHistTabData.FechaFinal
                    };
                    List<VentasInforme> commissionsData;
                    if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre) {
                        commissionsData = this.CreateComisionesByMonth(refresHistTabData.EntityID.EmpleadoID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, null);
                    }
                    else {
                        commissionsData = this.CreateComisionesByDay(refresHistTabData.EntityID.EmpleadoID, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial, null);
                    }
                    if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal) {
                        // Unlike sales, the commissions chart and list share one list in
                        // chronological order.
                        _historialEmpleado.radChartComisiones.Dispatch(r => r.ItemsSource = commissionsData);
                        _historialEmpleado.lstResultadoComisiones.Dispatch(r => r.ItemsSource = commissionsData);
                    }
                    else {
                        return;
                    }
                    break;
            }
            // Hides the indicator only for a result that is still current.
            if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal) {
                _historialEmpleado.LoadingSmall.Dispatch(load => load.Visibility = Visibility.Hidden);
            }
        }

        /// <summary>
        /// Stores the granularity and sets the `btnPrev`/`btnNext` labels for it. The range is left
        /// untouched.
        /// </summary>
        private void SetTypeView(HistoryTabTypeView value) {
            _typeView = value;
            switch (_typeView) {
                case HistoryTabTypeView.Fortnight:
                    _historialEmpleado.btnPrev.Text = Localization.TextResources.QuinAnt;
                    _historialEmpleado.btnPrev.ToolTip = Localization.TextResources.QuinAnt;
                    _historialEmpleado.btnNext.Text = Localization.TextResources.QuinSig;
                    _historialEmpleado.btnNext.ToolTip = Localization.TextResources.QuinSig;
                    break;
                case HistoryTabTypeView.Month:
                    _historialEmpleado.btnPrev.Text = Localization.TextResources.MesAnt;
                    _historialEmpleado.btnPrev.ToolTip = Localization.TextResources.MesAnt;
                    _historialEmpleado.btnNext.Text = Localization.TextResources.MesSig;
                    _historialEmpleado.btnNext.ToolTip = Localization.TextResources.MesSig;
                    break;
                case HistoryTabTypeView.Trimestre:
                    _historialEmpleado.btnPrev.Text = Localization.TextResources.TriAnt;
                    _historialEmpleado.btnPrev.ToolTip = Localization.TextResources.TriAnt;
                    _historialEmpleado.btnNext.Text = Localization.TextResources.TriSig;
                    _historialEmpleado.btnNext.ToolTip = Localization.TextResources.TriSig;
                    break;
                case HistoryTabTypeView.Year:
                    _historialEmpleado.btnPrev.Text = Localization.TextResources.AñoAnt;
                    _historialEmpleado.btnPrev.ToolTip = Localization.TextResources.AñoAnt;
                    _historialEmpleado.btnNext.Text = Localization.TextResources.AñoSig;
                    _historialEmpleado.btnNext.ToolTip = Localization.TextResources.AñoSig;
                    break;
            }
        }

        /// <summary>
        /// Toggles the calendar popup and closes the other three popups, so only one is open at a
        /// time. Each toggle also limits the calendar to one year ahead of today and selects today.
        /// </summary>
        private void BtnOpenCalendarClick(object sender, RoutedEventArgs e) {
            _historialEmpleado.calendarPopup.IsOpen = !_historialEmpleado.calendarPopup.IsOpen;
            if (_historialEmpleado.confVisualPopup.IsOpen)
                _historialEmpleado.confVisualPopup.IsOpen = false;
            if (_historialEmpleado.confGeneralPopup.IsOpen)
                _historialEmpleado.confGeneralPopup.IsOpen = false;
            if (_historialEmpleado.exportPopup.IsOpen)
                _historialEmpleado.exportPopup.IsOpen = false;
            _historialEmpleado.calendar.SelectableDateEnd = DateTime.Today.AddYears(1);
            _historialEmpleado.calendar.SelectedDate = DateTime.Today;
        }

        /// <summary>
        /// Restores the range last written to the text box and closes the popup. `RangoFechas`
        /// writes the earlier bound first, so part 0 goes to `_fechaFinal` and part 1 to
        /// `_fechaInicial`.
        /// </summary>
        private void btnPopupCancelar_Click(object sender, RoutedEventArgs e) {
            var date2 = _historialEmpleado.txtSelectedDate.Text.Split('-');
            _fechaInicial = Convert.ToDateTime(date2[1]);
            _fechaFinal = Convert.ToDateTime(date2[0]);
            UpdateDatePicker();
            _historialEmpleado.calendarPopup.IsOpen = false;
        }

        /// <summary>
        /// Applies the calendar popup. On the calendar tab, an empty selection falls back to the
        /// last 3 months (`Trimestre`), 12 months (`Year`) or 30 days. Otherwise the first and last
        /// sorted dates become the bounds, and more than 31 dates selects `Year`, else `Month`.
        /// Example: picking only the 5th and the 20th gives two dates, `Month`, and sixteen daily
        /// points. The advanced tab keeps the current bounds, refreshes and closes.
        /// </summary>
        private void btnPopupAceptar_Click(object sender, RoutedEventArgs e) {
            if (_historialEmpleado.tabCalendar.IsSelected) {
                _historialEmpleado.radChart.DefaultView.ChartArea.EnableAnimations = true;
                if (_historialEmpleado.calendar.SelectedDates.Count == 0) {
                    if (_typeView == HistoryTabTypeView.Trimestre) {
                        _fechaInicial = DateTime.Today;
                        _fechaFinal = DateTime.Today.AddMonths(-3);
                    }
                    else if (_typeView == HistoryTabTypeView.Year) {
                        _fechaInicial = DateTime.Today;
                        _fechaFinal = DateTime.Today.AddMonths(-12);
                    }
                    else {
                        _fechaInicial = DateTime.Today;
                        _fechaFinal = _fechaInicial.AddDays(-30);
                    }
                    // Clears the stored selection so no stale dates remain after the fallback
                    // range.
                    _selectedDates = null;
                }
                else {
                    List<DateTime> dates = new List<DateTime>();
                    dates.AddRange(_historialEmpleado.calendar.SelectedDates);
                    dates.Sort();
                    _selectedDates = dates;
                    // After sorting, the first date is the earlier bound and the last the later
                    // one; dates between non-adjacent picks are included.
                    _fechaFinal = dates[0];
                    _fechaInicial = dates[dates.Count - 1];
                    if (dates.Count > 31) {
                        _typeView = HistoryTabTypeView.Year;
                    }
                    else {
                        _typeView = HistoryTabTypeView.Month;
                    }
                }
                _historialEmpleado.txtSelectedDate.Text = RangoFechas;
                _historialEmpleado.dtFechaInicio.SelectedDate = _fechaInicial;
                _historialEmpleado.dtFechaFin.SelectedDate = _fechaFinal;
                RefreshHistorial();
            }
            // The advanced tab applies bounds already set through the pickers or the view
            // commands, and only this path closes the popup.
            if (_historialEmpleado.tabAdvance.IsSelected) {
                _historialEmpleado.txtSelectedDate.Text = RangoFechas;
                RefreshCalendarSelection();
                RefreshToolTipButtons();
                RefreshHistorial();
                _historialEmpleado.calendarPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Toggles the visual settings popup and closes the filter and calendar popups.
        /// </summary>
        private void btnConfVisual_Click(object sender, System.Windows.RoutedEventArgs e) {
            _historialEmpleado.confVisualPopup.IsOpen = !_historialEmpleado.confVisualPopup.IsOpen;
            if (_historialEmpleado.confGeneralPopup.IsOpen)
                _historialEmpleado.confGeneralPopup.IsOpen = false;
            if (_historialEmpleado.calendarPopup.IsOpen)
                _historialEmpleado.calendarPopup.IsOpen = false;
        }

        private void btnPopupConfVisualCancelar_Click(object sender, RoutedEventArgs e) {
            _historialEmpleado.confVisualPopup.IsOpen = false;
        }

        /// <summary>
        /// Closes the visual popup and redraws the product and service overlays for the current
        /// checkboxes.
        /// </summary>
        private void btnPopupConfVisualAceptar_Click(object sender, RoutedEventArgs e) {
            _historialEmpleado.radChart.DefaultView.ChartArea.EnableAnimations = true;
            _historialEmpleado.confVisualPopup.IsOpen = false;
            ShowProdServGraph();
        }

        /// <summary>
        /// Opens or closes the filter popup, closes the others and loads the popup categories for
        /// the department picked with the main radios. Hairdressing maps to 1, aesthetics to 2 and
        /// all to 0, which loads every category. A stored `_catID` is selected again when it is in
        /// the new list.
        /// </summary>
        private void btnConfFiltro_Click(object sender, RoutedEventArgs e) {
            _historialEmpleado.confGeneralPopup.IsOpen = !_historialEmpleado.confGeneralPopup.IsOpen;
            if (_historialEmpleado.confVisualPopup.IsOpen)
                _historialEmpleado.confVisualPopup.IsOpen = false;
            if (_historialEmpleado.calendarPopup.IsOpen)
                _historialEmpleado.calendarPopup.IsOpen = false;
            if (_historialEmpleado.exportPopup.IsOpen)
                _historialEmpleado.exportPopup.IsOpen = false;
            DepartamentoRowKey departamento = new DepartamentoRowKey();
            if (_historialEmpleado.rbtPeluqueria.IsChecked.Value) {
                departamento.DepartamentoID = 1;
            }
            else if (_historialEmpleado.rbtEstetica.IsChecked.Value) {
                departamento.DepartamentoID = 2;
            }
            else {
                departamento.DepartamentoID = 0;
            }
            _departamentoID = departamento.DepartamentoID;
            var categorias = departamento.DepartamentoID == 0
                ? Service.Catalogo.GetAllCategoria()
                : Service.Catalogo.GetSearchCategoriaByDepartamento(departamento);
            _historialEmpleado.lstCategoriaPopup.ItemsSource = categorias;
            if (_catID == null) {
                _historialEmpleado.lstCategoriaPopup.SelectedItem = null;
                return;
            }
            // Only a category whose ID equals `_catID` is selected again; with no match the list
            // keeps no selection.
            foreach (var categoria in categorias.Where(categoria => categoria.CategoriaID.Equals(_catID))) {
                _historialEmpleado.lstCategoriaPopup.SelectedItem = categoria;
            }
        }

        private void btnPopupConfGeneralCancelar_Click(object sender, RoutedEventArgs e) {
            _historialEmpleado.confGeneralPopup.IsOpen = false;
        }

        /// <summary>
        /// Closes the filter popup, queues the background reload and redraws the overlays at once
        /// on this thread.
        /// </summary>
        private void btnPopupConfGeneralAceptar_Click(object sender, RoutedEventArgs e) {
            _historialEmpleado.radChart.DefaultView.ChartArea.EnableAnimations = true;
            _historialEmpleado.confGeneralPopup.IsOpen = false;
            RefreshHistorial();
            ShowProdServGraph();
        }

        /// <summary>
        /// Toggles the export popup and closes the other three popups.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e) {
            _historialEmpleado.exportPopup.IsOpen = !_historialEmpleado.exportPopup.IsOpen;
            if (_historialEmpleado.confVisualPopup.IsOpen)
                _historialEmpleado.confVisualPopup.IsOpen = false;
            if (_historialEmpleado.confGeneralPopup.IsOpen)
                _historialEmpleado.confGeneralPopup.IsOpen = false;
            if (_historialEmpleado.calendarPopup.IsOpen)
                _historialEmpleado.calendarPopup.IsOpen = false;
        }

        private void btnPopupExportCancelar_Click(object sender, RoutedEventArgs e) {
            _historialEmpleado.exportPopup.IsOpen = false;
        }

        /// <summary>
        /// After confirmation, exports the chart of whichever grid is visible in the format chosen
        /// in `cmbFormato`. Cancelling the save dialog leaves `FileName` empty and nothing is
        /// written. Any exception while preparing or writing is reported as a bad export path.
        /// </summary>
        private void btnPopupExportAceptar_Click(object sender, RoutedEventArgs e) {
            _historialEmpleado.exportPopup.IsOpen = false;
            if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionExportNow, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes) {
                try {
                    var esVenta = true;
                    if (_historialEmpleado.grdComisiones.Visibility == Visibility.Visible) {
                        esVenta = false;
                    }
                    var sfd = this.PrepareSaveDialog();
                    sfd.ShowDialog();
                    var fileName = sfd.FileName;
                    if (fileName != string.Empty) {
                        ExportTheFile(fileName, esVenta);
                        MessageBoxPridaBex.Show(Localization.TextResources.InfoExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                } catch (Exception) {
                    MessageBoxPridaBex.Show(Localization.TextResources.ErrorRutaExportar, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Prints the sales or commissions history. Accordion index 0 prints the chart through
        /// `PrintVisual` without showing the dialog; any other index asks for a printer and
        /// paginates the list rows.
        /// </summary>
        private void btnPrintHistorial_Click(object sender, RoutedEventArgs e) {
            if (_historialEmpleado.btnVentas.IsChecked == true) {
                if (_historialEmpleado.historialAccordion.SelectedIndex == 0) {
                    var pd = new PrintDialog();
                    pd.PrintVisual(_historialEmpleado.radChart, "Gráfica Historial de Ventas");
                }
                else {
                    var pd = new PrintDialog();
                    if (pd.ShowDialog() == true) {
                        var paginador = new TabularPaginator(_historialEmpleado.lstResultadoVentas.Items.Cast<VentasInforme>().Cast<object>().ToList(),
                                                              "Listado Historial de Ventas por Empleado", true, new System.Windows.Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight));
                        pd.PrintDocument(paginador, "Listado Historial de Ventas");
                    }
                }
            } else {
                if (_historialEmpleado.comisionAccordion.SelectedIndex == 0) {
                    var pd = new PrintDialog();
                    pd.PrintVisual(_historialEmpleado.radChartComisiones, "Gráfica Historial de Comisiones");
                }
                else {
                    var pd = new PrintDialog();
                    if (pd.ShowDialog() == true) {
                        var paginador = new TabularPaginator(_historialEmpleado.lstResultadoComisiones.Items.Cast<VentasInforme>().Cast<object>().ToList(),
                                                              "Listado Historial de Comisiones por Empleado", true, new System.Windows.Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight));
                        pd.PrintDocument(paginador, "Listado Historial de Comisiones");
                    }
                }
            }
        }
      

        /// <summary>
        /// Drills from one month of a monthly chart into a daily `Month` view of that month; in the
        /// daily views a click does nothing. Bars carry a `VentasInforme` with a date. Spline
        /// points from `ShowProdServGraph` carry only a label, which is parsed instead. Any
        /// exception is swallowed, leaving the range unchanged.
        /// </summary>
        private void radChartArea_ItemClick(object sender, ChartItemClickEventArgs e) {
            if (_typeView == HistoryTabTypeView.Fortnight || _typeView == HistoryTabTypeView.Month) return;
            try {
                var venta = e.DataPoint.DataItem as VentasInforme;
                if (venta == null) {
                    // The label comes from the builders' "MMM yyyy" format. Example: "mar 2023"
                    // gives `posEsp` 3, year " 2023" (`ToInt32` accepts the leading space) and
                    // month 3.
                    string xCatagory = e.DataPoint.XCategory;
                    var numMes = 0;
                    var posEsp = xCatagory.IndexOf(" ");
                    var yearInform = Convert.ToInt32(xCatagory.Substring(posEsp, xCatagory.Length - posEsp));
                    switch (xCatagory.Substring(0, posEsp)) {
                        case "ene":
                            numMes = 1;
                            break;
                        case "feb":
                            numMes = 2;
                            break;
                        case "mar":
                            numMes = 3;
                            break;
                        case "abr":
                            numMes = 4;
                            break;
                        case "may":
                            numMes = 5;
                            break;
                        case "jun":
                            numMes = 6;
                            break;
                        case "jul":
                            numMes = 7;
                            break;
                        case "ago":
                            numMes = 8;
                            break;
                        case "sep":
                            numMes = 9;
                            break;
                        case "oct":
                            numMes = 10;
                            break;
                        case "nov":
                            numMes = 11;
                            break;
                        case "dic":
                            numMes = 12;
                            break;
                    }
                    // A label whose month is not in the switch leaves `numMes` at 0. The
                    // constructor then throws and the empty catch below ends the click.
                    var newFecha = new DateTime(yearInform, numMes, 1);
                    _fechaInicial = newFecha.GetEndDateOfMonth();
                    _fechaFinal = newFecha.GetThisMonth();
                }
                else {
                    _fechaInicial = venta.Fecha.GetEndDateOfMonth();
                    _fechaFinal = venta.Fecha.GetThisMonth();
                }
                // Sets the view directly; the pickers and button labels are not changed here.
                _typeView = HistoryTabTypeView.Month;
                RefreshHistorial();
                _historialEmpleado.txtSelectedDate.Text = RangoFechas;
                // Overlays are redrawn only when the sales grid is shown.
                if (_historialEmpleado.grdVentas.Visibility == Visibility.Visible) {
                    ShowProdServGraph();
                }
            } catch { }
        }

        /// <summary>
        /// Rounds the point's value to whole currency units in the current culture: 1234.56 shows
        /// as "Total" followed by 1235 with the currency symbol.
        /// </summary>
        private void radChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, Telerik.Windows.Controls.Charting.ItemToolTipEventArgs e) {
            tooltip.Content = string.Format("Total {0:C0}", e.DataPoint.YValue);
        }

        private void radChartAreaComisiones_ItemToolTipOpening(ItemToolTip2D tooltip, Telerik.Windows.Controls.Charting.ItemToolTipEventArgs e) {
            tooltip.Content = string.Format("Total {0:C0}", e.DataPoint.YValue);
        }

        /// <summary>
        /// One point per calendar month from the month of the earlier date through the later date,
        /// each covering the whole month. Example: 15 January to 10 March gives January, February
        /// and March; the January point starts on the 1st, not the 15th. Each point makes one
        /// service call.
        /// </summary>
        private List<VentasInforme> CreateDataByMonth(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod) {
            var salesData = new List<VentasInforme>();
            var fIni = fechaInicial.Date;
            // The last millisecond of the later day, so a month starting on that day is still
            // included.
            var fFin = fechaFinal.Date.AddDays(+1).AddMilliseconds(-1);
            var fechaAux = new DateTime(fIni.Year, fIni.Month, 1);
            var fechaAux2 = fechaAux.GetEndDateOfMonth();
            // The month abbreviation in the current culture plus the year;
            // `radChartArea_ItemClick` parses these labels back.
            const string temp = "{0:MMM} {1:yyyy}";
            while (fechaAux < fFin) {
                salesData.Add(new VentasInforme(TotalVentasMonth(empleadoID, fechaAux, fechaAux2, prod), String.Format(temp, fechaAux, fechaAux), fechaAux));
                fechaAux = fechaAux.AddMonths(1);
                fechaAux2 = fechaAux.GetEndDateOfMonth();
            }
            return salesData;
        }

        /// <summary>
        /// Sums the sales totals in the window, skipping rows with no total. `prod` goes straight
        /// to the service: `ShowProdServGraph` passes true for the products series and false for
        /// services, and the main chart passes null.
        /// </summary>
        private static decimal TotalVentasMonth(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod) {
            var empKey = new EmpleadoRowKey {
                EmpleadoID = empleadoID ?? new Guid()
            };
            return
                Service.VentaHistory.GetVentasEmpleadoInforme(empKey, fechaInicial, fechaFinal, prod).Where(veh => veh.TotalVentas.HasValue).Sum(veh => veh.TotalVentas.Value);
        }

        /// <summary>
        /// One point per day, both ends included; from the 1st to the 15th gives 15 points. Each
        /// window runs from midnight to one millisecond before the next midnight.
        /// </summary>
        private List<VentasInforme> CreateDataByDay(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod) {
            var salesData = new List<VentasInforme>();
            var fIni = fechaInicial.Date;
            var fFin = fechaFinal.Date.AddDays(+1).AddMilliseconds(-1);
            var fechaAux = fIni;
            var fechaAux2 = fechaAux.AddDays(+1).AddMilliseconds(-1);
            const string temp = "{0:dd} {1:MMMM}";
            while (fechaAux < fFin) {
                salesData.Add(new VentasInforme(TotalVentasDay(empleadoID, fechaAux, fechaAux2, prod), String.Format(temp, fechaAux, fechaAux), fechaAux));
                fechaAux = fechaAux.AddDays(1);
                fechaAux2 = fechaAux.AddDays(1).AddMilliseconds(-1);
            }
            return salesData;
        }

        /// <summary>
        /// The same query as `TotalVentasMonth`; only the window passed in differs.
        /// </summary>
        private static decimal TotalVentasDay(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod) {
            var empKey = new EmpleadoRowKey {
                EmpleadoID = empleadoID ?? new Guid()
            };
            return
                Service.VentaHistory.GetVentasEmpleadoInforme(empKey, fechaInicial, fechaFinal, prod).Where(veh => veh.TotalVentas.HasValue).Sum(veh => veh.TotalVentas.Value);
        }

        /// <summary>
        /// The same month walk as `CreateDataByMonth`, but totals come from balance movements;
        /// `prod` is passed down without being used in the query.
        /// </summary>
        private List<VentasInforme> CreateComisionesByMonth(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod) {
            var salesData = new List<VentasInforme>();
            var fIni = fechaInicial.Date;
            var fFin = fechaFinal.Date.AddDays(+1).AddMilliseconds(-1);
            var fechaAux = new DateTime(fIni.Year, fIni.Month, 1);
            var fechaAux2 = fechaAux.GetEndDateOfMonth();
            const string temp = "{0:MMM} {1:yyyy}";
            while (fechaAux < fFin) {
                salesData.Add(new VentasInforme(TotalComisionesMonth(empleadoID, fechaAux, fechaAux2, prod), String.Format(temp, fechaAux, fechaAux), fechaAux));
                fechaAux = fechaAux.AddMonths(1);
                fechaAux2 = fechaAux.GetEndDateOfMonth();
            }
            return salesData;
        }

        /// <summary>
        /// Sums the amounts of the employee's balance movements in the window, taking only rows
        /// whose amount is not zero.
        /// </summary>
        private static decimal TotalComisionesMonth(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod) {
            var empKey = new EmpleadoRowKey {
                EmpleadoID = empleadoID ?? new Guid()
            };
            return
                Service.Centro.GetEmpleadoSaldoByDate(empKey, fechaInicial, fechaFinal).Where(esh => esh.Importe != 0.00M).Sum(esh => esh.Importe);
        }

        /// <summary>
        /// Daily commission points. Unlike the sales version, each window ends at the next midnight
        /// rather than one millisecond before it.
        /// </summary>
        private List<VentasInforme> CreateComisionesByDay(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod) {
            var salesData = new List<VentasInforme>();
            var fIni = fechaInicial.Date;
            var fFin = fechaFinal.Date.AddDays(+1).AddMilliseconds(-1);
            var fechaAux = fIni;
            var fechaAux2 = fechaAux.AddDays(+1);
            const string temp = "{0:dd} {1:MMMM}";
            while (fechaAux < fFin) {
                salesData.Add(new VentasInforme(TotalComisionesDay(empleadoID, fechaAux, fechaAux2, prod), String.Format(temp, fechaAux, fechaAux), fechaAux));
                fechaAux = fechaAux.AddDays(1);
                fechaAux2 = fechaAux.AddDays(1);
            }
            return salesData;
        }

        /// <summary>
        /// The same query as `TotalComisionesMonth` over a single day's window.
        /// </summary>
        private static decimal TotalComisionesDay(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod) {
            var empKey = new EmpleadoRowKey {
                EmpleadoID = empleadoID ?? new Guid()
            };
            return
                Service.Centro.GetEmpleadoSaldoByDate(empKey, fechaInicial, fechaFinal).Where(esh => esh.Importe != 0.00M).Sum(esh => esh.Importe);
        }
        #endregion
        #endregion

        /// <summary>
        /// Each activation reloads the shown employee from the service, so changes made in other
        /// forms appear, and then returns to View state.
        /// </summary>
        protected override void OnActivate(Dictionary<string, object> data) {
            base.OnActivate(data);
            if (_current != null && _current.EmpleadoID != Guid.Empty)
                RefreshCurrent(_current.EmpleadoID);
            ChangeState(EditBaseControllerState.View);
        }

        /// <summary>
        /// Fills the photo control's search text with first name and surnames, or clears it with no
        /// employee loaded.
        /// </summary>
        private void ActualizaGoogleSearchText() {
            if (_current == null) {
                _detailContent.phoFoto.Search = string.Empty;
            }
            else {
                _detailContent.phoFoto.Search = string.Format("{0} {1}", _current.Nombre, _current.Apellidos);
            }
        }

        /// <summary>
        /// An employee with the `Gerente` profile cannot be unchecked as active: the box is checked
        /// again at once. `DoUpdate` also keeps `Activo` true for them.
        /// </summary>
        private void CbActivoUnchecked(object sender, RoutedEventArgs e) {
            if (_current == null) {
                return;
            }
            if (_current.PerfilSeguridadID == (int)SecurityProfile.Gerente) {
                _detailContent.cbActivo.IsChecked = true;
            }
        }

        /// <summary>
        /// Table, key column and key value that the base class uses for generic field updates of
        /// this employee.
        /// </summary>
        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue) {
            tableName = "empleado";
            tableKeyName = "empleadoId";
            tableKeyValue = _current.EmpleadoID;
        }

        /// <summary>
        /// Reads the criteria from `_params`, which exists only after `SearchParams` has been read.
        /// </summary>
        protected override IList OnExecSearch() {
            return Service.Centro.SearchEmpleado(_params.Nombre, _params.Apellidos, _params.TelefonoFijo, _params.TelefonoMovil, _params.Nif);
        }

        /// <summary>
        /// Runs a fresh search with every criterion set to `String.Empty` and returns the default
        /// view over that new list, so each call gets a view over a different list.
        /// </summary>
        public CollectionView SearchEmpleados() {
            return (CollectionView) CollectionViewSource.GetDefaultView(Service.Centro.SearchEmpleado(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty));
        }

        /// <summary>
        /// Registers the editable controls with the base controller; the branches in `DoUpdate`
        /// test against these same controls. It also sets the vacation year to the current year and
        /// both vacation pickers to today.
        /// </summary>
        protected override void InitDataControls() {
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
            RegisterDataControl(_detailContent.txtCodigo);
            RegisterDataControl(_detailContent.cbActivo);
            RegisterDataControl(_detailContent.gbSexo);
            RegisterDataControl(_detailContent.rbtHombre);
            RegisterDataControl(_detailContent.rbtMujer);
            RegisterDataControl(_detailContent.phoFoto);
            RegisterDataControl(_detailContent.cmbCategoria);
            RegisterDataControl(_detailContent.txtPorcProd);
            RegisterDataControl(_detailContent.txtPorcServ);
            RegisterDataControl(_detailContent.txtPorcProdPelu);
            RegisterDataControl(_detailContent.txtPorcServPelu);
            RegisterDataControl(_detailContent.txtPorcProdEst);
            RegisterDataControl(_detailContent.txtPorcServEst);
            RegisterDataControl(_detailContent.lsvLineasVacaciones);
            RegisterDataControl(_detailContent.dtFechaInicioVac);
            RegisterDataControl(_detailContent.dtFechaFinVac);
            RegisterDataControl(_detailContent.txbAniovac);
            RegisterDataControl(_detailContent.colorName);

            _year = DateTime.Now.Year;
            _detailContent.txbAniovac.Content = _year.ToString();

            _detailContent.dtFechaInicioVac.SelectedDate = DateTime.Today;
            _detailContent.dtFechaFinVac.SelectedDate = DateTime.Today;
        }

        /// <summary>
        /// Loads the selected search row, then refreshes the photo search text and the services
        /// list for the new employee.
        /// </summary>
        protected override void OnSearchCurrentChanged(object current) {
            if (current != null) {
                var row = current as EmpleadoSearchResult;

                if (row != null && row.EmpleadoID != new Guid()) {
                    RefreshCurrent(row.EmpleadoID);
                }
                ActualizaGoogleSearchText();
                this.CheckResult();
            }
        }

        /// <summary>
        /// Collects history data for `OnRefreshCurrentAsync`: the last services list, fresh cash
        /// statistics, a summary taken from the first statistic (zeros when there is none) and,
        /// once the history tab exists, the sales chart points for the current range.
        /// </summary>
        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult) {
            dataResult = null;
            if (current != null) {
                var dataAsync = new EmpleadoDataAsync {
                    LstServRealizados = ListadoVeh
                };
                CalculaCajaEmpleadoStat();
                // Ventas y Comisiones 
                dataAsync.ListCajaEmpleadoStat = ListCajaEmpleadoStat;
                dataAsync.CajaEmpleadoSat = new CajaEmpleadoStat();
                if (dataAsync.ListCajaEmpleadoStat != null && dataAsync.ListCajaEmpleadoStat.Count > 0) {
                    var caja = dataAsync.ListCajaEmpleadoStat[0];
                    dataAsync.CajaEmpleadoSat.TotalVenta = caja.TotalVenta;
                    dataAsync.CajaEmpleadoSat.PorcVentas = caja.PorcVentas;
                    dataAsync.CajaEmpleadoSat.TotalComisiones = caja.TotalComisiones;
                }
                else {
                    dataAsync.CajaEmpleadoSat.TotalVenta = 0.00M;
                    dataAsync.CajaEmpleadoSat.PorcVentas = 0.00D;
                    dataAsync.CajaEmpleadoSat.TotalComisiones = 0.00M;
                }
                if (_historialEmpleado != null) {
                    // Monthly points for `Year` and `Trimestre`, daily points otherwise, as in
                    // `RefreshHistorialData`.
                    if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre) {
                        _tempVentasInforme = this.CreateDataByMonth(_current.EmpleadoID, _fechaFinal, _fechaInicial, null);
                    }
                    else {
                        _tempVentasInforme = this.CreateDataByDay(_current.EmpleadoID, _fechaFinal, _fechaInicial, null);
                    }
                    dataAsync.LstVentasInforme = _tempVentasInforme;
                }
                dataResult = dataAsync;
            }
        }

        /// <summary>
        /// Applies the `EmpleadoDataAsync` built by `OnSearchCurrentChangedAsync` to the history
        /// controls, when they exist, and shows the grid matching the sales button. When
        /// commissions are shown, it queues a reload. The employee cache is invalidated in every
        /// case.
        /// </summary>
        protected override void OnRefreshCurrentAsync(object data) {
            // Historial
            var param = data as EmpleadoDataAsync;
            if (_historialEmpleado != null) {
                if (param != null) {
                    _historialEmpleado.txtVentas.DataContext = param.CajaEmpleadoSat.TotalVenta;
                    _historialEmpleado.txtPorcentaje.DataContext = param.CajaEmpleadoSat.PorcVentas;
                    _historialEmpleado.txtComision.DataContext = param.CajaEmpleadoSat.TotalComisiones;
                    _historialEmpleado.lstServRealizados.ItemsSource = param.LstServRealizados;
                    _historialEmpleado.radChart.ItemsSource = param.LstVentasInforme;
                    _historialEmpleado.lstResultadoVentas.ItemsSource = param.LstVentasInforme;
                    ShowProdServGraph();
                }
                // Botón de exportar siempre activado cuando se carga una ficha de empleado
                _historialEmpleado.btnExport.Visibility = Visibility.Visible;
                if (_historialEmpleado.btnVentas.IsChecked == true) {
                    _historialEmpleado.grdVentas.Visibility = Visibility.Visible;
                    _historialEmpleado.grdComisiones.Visibility = Visibility.Hidden;
                }
                else {
                    _historialEmpleado.grdVentas.Visibility = Visibility.Hidden;
                    _historialEmpleado.grdComisiones.Visibility = Visibility.Visible;
                }
                if (_historialEmpleado.grdComisiones.Visibility == Visibility.Visible) {
                    RefreshHistorial();
                }
                _historialEmpleado.panHistorial.Visibility = Visibility.Visible;
            }
            EmpleadoCache.InvalidateEmpleados();
        }

        /// <summary>
        /// Loads the vacation days of `_current` from 1 January to 31 December of `_year` into the
        /// list.
        /// </summary>
        private void RefreshEmpleadoVacaciones() {
            DateTime firstDayYear = new DateTime(_year,1,1);
            DateTime lastDayYear = new DateTime(_year, 12, 31);
            var listaEmpleadoVacaciones = Service.Centro.GetEmpleadoVacacionByEmployee(_current.EmpleadoID, firstDayYear, lastDayYear);
            _detailContent.lsvLineasVacaciones.ItemsSource = listaEmpleadoVacaciones;
        }

        /// <summary>
        /// Loads the employee into `_current` and binds every detail control to it. If anything
        /// throws, the previous employee is restored unless the view is already bound to the new
        /// one. The history loading indicator is shown here but not hidden; callers such as
        /// `CreatePagoEmpleadoCommandHandler` and the history loads hide it.
        /// </summary>
        private void RefreshCurrent(Guid empleadoID) {
            var previous = _current;
            try {
                if (_historialEmpleado != null) {
                    _historialEmpleado.LoadingSmall.Visibility = Visibility.Visible;
                }
                EmpleadoRowKey keyEmpleado = new EmpleadoRowKey {
                    EmpleadoID = empleadoID
                };
                _current = Service.Centro.GetEmpleado(keyEmpleado);
                
                if (_current != null) {
                    RefreshEmpleadoVacaciones();
                    // The commission wrapper is built from a second read of the same employee.
                    _comisiones = new EmpleadoComisionControl(Service.Centro.GetEmpleado(keyEmpleado).Comisiones);
                    PerfilSeguridadRow perfil;
                    PerfilSeguridadRowKey perfilKey;
                    if (_current.Foto == null) {
                        _currentHasPhoto = false;
                        // With no stored photo, the placeholder for the employee's sex goes into
                        // `_current.Foto` as BMP bytes (`Tio` when `Sexo` is true, `Tia`
                        // otherwise), so the photo control has something to show.
                        Bitmap image = Resources.Tia;
                        if (_current.Sexo) image = Resources.Tio;
                        var ms = new MemoryStream();
                        image.Save(ms, ImageFormat.Bmp);
                        _current.Foto = ms.ToArray();
                    }
                    else {
                        _currentHasPhoto = true;
                    }
                    
                    if (_current.Color == null) {
                        _detailContent.cbColor.IsChecked = false;
                        _detailContent.colorName.IsEnabled = false;
                        _detailContent.lblSelectColor.Foreground = System.Windows.Media.Brushes.Gray;
                    }
                    else {
                        _detailContent.cbColor.IsChecked = true;
                        _detailContent.colorName.IsEnabled = true;
                        _detailContent.lblSelectColor.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    
                    _detailContent.DataContext = _current;
                    (Content as FormBase).grdMain.IsEnabled = true;

                    _detailContent.tabComisiones.DataContext = _comisiones;
                    // The balance is shown negated.
                    _detailContent.txtSaldo.DataContext = -_current.Saldo;
                    _detailContent.txtSaldo2.DataContext = -_current.Saldo;
                    _detailContent.dtFechaNacimiento.SelectableDateEnd = DateTime.Today.Date;
                    perfilKey = new PerfilSeguridadRowKey {PerfilSeguridadID = _current.PerfilSeguridadID};
                    perfil = Service.Sistema.GetPerfilSeguridad(perfilKey);
                    _detailContent.txtPerfil2.Content = perfil.Nombre;
                    this.EnableOnInsert();
                    var saldoEmpleado = _current.Saldo;
                    // Red when the shown value is negative, that is, when the stored balance is
                    // positive: a stored balance of 50 shows as -50 in red.
                    if (-saldoEmpleado < 0.00M) {
                        var brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
                        _detailContent.txtSaldo.Foreground = brush;
                    }
                    else {
                        var brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
                        _detailContent.txtSaldo.Foreground = brush;
                    }
                    _detailContent.phoFoto.IsVisibleEliminarImagen = _currentHasPhoto ? Visibility.Visible : Visibility.Hidden;
                    // The stored colour holds hex digits without '#', so one is added before
                    // parsing; with no stored colour a fixed default is shown.
                    var colorSelected = _current.Color != null ? "#" + _current.Color : "#82E0AA";
                    _detailContent.colorName.SelectedColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colorSelected);
                    _detailContent.lbNombreApellido.Content = string.Format("{0}\n{1}", _current.Nombre, _current.Apellidos);
                    _detailContent.txtSexo.Content = _current.Sexo ? Localization.TextResources.Hombre : Localization.TextResources.Mujer;
                    // The profile combo is editable only for another employee, and only by a
                    // `Gerente`, or by an `Encargado` when the employee is not a `Gerente`.
                    _detailContent.cmbCategoria.IsEnabled = Security.Current.EmpleadoID != _current.EmpleadoID && (Security.CurrentProfile == SecurityProfile.Gerente || (Security.CurrentProfile == SecurityProfile.Encargado && _current.PerfilSeguridadID != (int)SecurityProfile.Gerente));
                }
            } catch {
                if (!ReferenceEquals(_detailContent.DataContext, _current)) _current = previous;
            }
        }

        /// <summary>
        /// Trims the name, inserts the employee, copies the returned ID into `_current`, reloads
        /// the employee cache and re-enables the tabs and toolbar that `OnInitInsert` disabled.
        /// </summary>
        protected override bool DoInsert() {
            _current.Nombre = _current.Nombre.Trim();
            EmpleadoRowKey row;
            Service.Centro.AddEmpleado(_current, out row);
            EmpleadoCache.AddEmpleadoToCache(_current);
            _current.EmpleadoID = row.EmpleadoID;
            EmpleadoCache.Init(null);
            this.EnableOnInsert();
            return true;
        }

        /// <summary>
        /// Starts a new employee when the limit allows. Without a valid licence, the cached
        /// employees are counted against `Const.MaxEmpleados`; with a valid licence the count is
        /// taken as 0, so the check passes whenever the maximum is positive. Otherwise a message is
        /// shown and the form returns to View state.
        /// </summary>
        protected override void OnInitInsert() {
            int numEmpleados;
            if (!Service.Licensing.IsValid()) {
                EmpleadoCache.InvalidateEmpleados();
                numEmpleados = EmpleadoCache.Empleados.Count;
            }
            else {
                numEmpleados = 0;
            }
            if (numEmpleados < Const.MaxEmpleados) {
                _current = new EmpleadoRow {
                    Apellidos = String.Empty,
                    Saldo = 0.0M,
                    Eliminado = false,
                    Activo = true,
                    Sexo = Parameters.Default.Sexo
                };
                
                // A new employee has a zero balance, so both balance texts start black.
                _detailContent.txtSaldo.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
                _detailContent.txtSaldo2.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
                _detailContent.DataContext = _current;
                _detailContent.tabComisiones.DataContext = _comisiones;
                _detailContent.txtSaldo.DataContext = -_current.Saldo;
                _detailContent.txtSaldo2.DataContext = -_current.Saldo;
                // The profile label shows the logged-in user's profile, since the new row has no
                // profile set here.
                var perfil = new PerfilSeguridadRow();
                var perfilKey = new PerfilSeguridadRowKey {PerfilSeguridadID = Security.Current.PerfilSeguridadID};
                perfil = Service.Sistema.GetPerfilSeguridad(perfilKey);
                _detailContent.txtPerfil2.Content = perfil.Nombre;
                EmpleadoCache.Init(null);
                CentroCache.InvalidateEmpleados();
                EmpleadoCache.InvalidateEmpleados();
                // The commission and history tabs and the toolbar stay disabled until `DoInsert`
                // succeeds.
                this.DisableOnInsert();
                this.Search();
                _detailContent.tabGeneral.Focus();
                _detailContent.txtNombre.Focus();
                return;
            }
            MessageBoxPridaBex.Show(Localization.TextResources.LimiteEmpleadosDemo, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            ChangeState(EditBaseControllerState.View);
        }

        /// <summary>
        /// Creates the lists the async path reads, turns on `_loadComplete`, sets the default 7-day
        /// window, fills the profile combo and computes the first statistics and services list.
        /// </summary>
        protected override void OnInit(Dictionary<string, object> data) {
            base.OnInit(data);
            ListadoVeh = new List<VentaEmpleadoHistory>();
            ListCajaEmpleadoStat = new List<CajaEmpleadoStat>();
            _loadComplete = true; _cantDias = 7;
            // Combos
            _detailContent.cmbCategoria.ItemsSource = Service.Sistema.GetAllPerfilSeguridad();
            CalculaCajaEmpleadoStat();
            this.CheckResult();
        }

        /// <summary>
        /// After confirmation, deletes the employee. If it was the default sales employee, that
        /// parameter is cleared. `_current` is then dropped and both employee caches invalidated
        /// before the base delete logic runs.
        /// </summary>
        protected override void OnInitDelete() {
            if (MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionDeleteEmpleado, _current.Nombre, _current.Apellidos), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes) {
                return;
            }
            Service.Centro.DeleteEmpleado(new EmpleadoRowKey {EmpleadoID = _current.EmpleadoID});
            if (Parameters.Default.EmpleadoVentas == _current.EmpleadoID.ToString()) {
                Parameters.Default.EmpleadoVentas = String.Empty;
            }
            _current = null;
            CentroCache.InvalidateEmpleados();
            EmpleadoCache.InvalidateEmpleados();
            base.OnInitDelete();
        }


        /// <summary>
        /// Locks the commission and history tabs and the main toolbar while a new employee is
        /// unsaved.
        /// </summary>
        private void DisableOnInsert() {
            _detailContent.tabComisiones.IsEnabled = false;
            _detailContent.tabHistorial.IsEnabled = false;
            (Content as FormBase).toolMain.IsEnabled = false;
        }

        /// <summary>
        /// Unlocks what `DisableOnInsert` locked.
        /// </summary>
        private void EnableOnInsert() {
            _detailContent.tabComisiones.IsEnabled = true;
            _detailContent.tabHistorial.IsEnabled = true;
            (Content as FormBase).toolMain.IsEnabled = true;
        }

        /// <summary>
        /// Finds the row of the current employee in the search results, or null when there is none.
        /// `view` is cast to `List&lt;EmpleadoSearchResult&gt;`.
        /// </summary>
        protected override object OnLocalizarRegistro(IList view) {
            if (_current == null) return null;
            return (view as List<EmpleadoSearchResult>).FirstOrDefault(item => item.EmpleadoID == _current.EmpleadoID);
        }

        /// <summary>
        /// Saves one edited control and returns false to reject the edit. Some controls have their
        /// own save: colour, sex, code, birth date, photo, profile, active flag and the six
        /// commission percentages. The name and surname branches only trim and then fall through to
        /// `base.DoUpdate` at the end. When the base update fails, the employee is read again; if
        /// it is gone, the user is told it was deleted, yet the method still returns true.
        /// </summary>
        protected override bool DoUpdate(System.Windows.Controls.Control control) {
            if (control == _detailContent.txtNombre) {
                // An empty name is rejected: the box is marked invalid and refilled with the name
                // stored in the database.
                if (String.IsNullOrEmpty(_detailContent.txtNombre.Text)) {
                    MessageBoxPridaBex.Show("El nombre no puede estar vacío", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    var textBindingExpression = _detailContent.txtNombre.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                    Validation.MarkInvalid(textBindingExpression, new ValidationError(new ExceptionValidationRule(), textBindingExpression, "Debe rellenar el nombre.", new Exception()));
                    var keyEmpleado = new EmpleadoRowKey { EmpleadoID = _current.EmpleadoID };
                    var empleado = Service.Centro.GetEmpleado(keyEmpleado);
                    _detailContent.txtNombre.Text = empleado.Nombre;
                    return false;
                }
                _detailContent.txtNombre.Text = _detailContent.txtNombre.Text.Trim();
            }
            // Stores the colour as hex digits without '#'. The all-transparent value set by
            // `CbColor_Checked`, compared as a string, is stored as null.
            if (control == _detailContent.colorName) {
                string member = String.Empty;
                object value = null;
                member = BindingOperations.GetBinding(control, Pridabex.Windows.Controls.CustomColorPicker.SelectedColorProperty).Path.Path;
                value = _current.Color;
                if (value != null) {
                    if ((string)value == System.Windows.Media.Color.FromArgb(0, 0, 0, 0).ToString()) {
                        value = null;
                    }
                    else {
                        var valueString = value.ToString();
                        // A picker string such as "#AARRGGBB" keeps only its last six digits,
                        // RRGGBB, dropping the alpha part.
                        if (valueString.Length > 6) {
                            valueString = valueString.Substring(valueString.Length - 6, 6);
                        }
                        value = valueString;
                    }
                }
                return DoInternalUpdate(member, value);
            }
            if (control == _detailContent.txtApellidos) {
                _detailContent.txtApellidos.Text = _detailContent.txtApellidos.Text.Trim();
            }
            if (control == _detailContent.rbtHombre || control == _detailContent.rbtMujer) {
                string member = String.Empty;
                member = BindingOperations.GetBinding(control, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).Path.Path;
                bool? value = _current.Sexo;
                return DoInternalUpdate(member, value);
            }
            // Saves the code only if no other employee already has it; an empty code is always
            // accepted. A clash marks the box invalid and rejects the edit.
            if (control == _detailContent.txtCodigo) {
                bool codigoExiste = false;
                if (!string.IsNullOrEmpty(_detailContent.txtCodigo.Text)) {
                    var codigo = _detailContent.txtCodigo.Text.Trim();
                    var listaEmpleado = Service.Centro.SearchEmpleadoByCode(codigo);
                    foreach (var empleado in listaEmpleado) {
                        if (empleado.EmpleadoID != _current.EmpleadoID) {
                            codigoExiste = true;
                            break;
                        }
                    }
                }
                if (codigoExiste == false || string.IsNullOrEmpty(_detailContent.txtCodigo.Text)) {
                    string member = BindingOperations.GetBinding(control, System.Windows.Controls.TextBox.TextProperty).Path.Path;
                    object value = _current.Codigo;
                    return DoInternalUpdate(member, value);
                }
                else {
                    var textBindingExpression = _detailContent.txtCodigo.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                    Validation.MarkInvalid(textBindingExpression, new ValidationError(new ExceptionValidationRule(), textBindingExpression, "Ya existe un empleado con ese código.", new Exception()));
                    return false;
                }
            }
            if (control == _detailContent.dtFechaNacimiento) {
                bool flagResult = false;
                if (_current.FechaNacimiento == null) {
                    string member = BindingOperations.GetBinding(control, Telerik.Windows.Controls.RadDatePicker.SelectedDateProperty).Path.Path;
                    var value = _current.FechaNacimiento;
                    flagResult =  DoInternalUpdate(member, value);
                }
                else {
                    string member = BindingOperations.GetBinding(control, Telerik.Windows.Controls.RadDatePicker.SelectedDateProperty).Path.Path;
                    var value = _current.FechaNacimiento;
                    flagResult = DoInternalUpdate(member, value);
                }
                return flagResult;
            }
            if (control == _detailContent.phoFoto) {
                string member = String.Empty;
                object value = null;
                member = BindingOperations.GetBinding(control, Controls.Photo.ImageProperty).Path.Path;
                value = _current.Foto;
                return DoInternalUpdate(member, value);
            }
            if (control == _detailContent.cmbCategoria) {
                string member = String.Empty;
                int? value = 0;
                member = BindingOperations.GetBinding(control, System.Windows.Controls.Primitives.Selector.SelectedValueProperty).Path.Path;
                value = _current.PerfilSeguridadID;
                // Only a `Gerente` may assign the `Gerente` profile. Otherwise the combo goes back
                // to the stored profile, using `PerfilSeguridadID - 1` as the index, which
                // requires the items to be in ID order starting at 1.
                if (Security.CurrentProfile != SecurityProfile.Gerente && _current.PerfilSeguridadID == (int)SecurityProfile.Gerente) {
                    MessageBoxPridaBex.Show(Localization.TextResources.ErrorPermisos, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    var keyEmpleado = new EmpleadoRowKey { EmpleadoID = _current.EmpleadoID };
                    var empleado = Service.Centro.GetEmpleado(keyEmpleado);
                    _detailContent.cmbCategoria.SelectedIndex = (empleado.PerfilSeguridadID - 1);
                    return false;
                }
                try {
                    return DoInternalUpdate(member, value);
                } catch (ixsaNex.Pridabex.Biz.MinGerenteConstraintException)  {
                    MessageBoxPridaBex.Show(Localization.TextResources.ErrorDeleteGerente, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    _detailContent.cmbCategoria.SelectedIndex = 0;
                    return false;
                } 
            }
            if (control == _detailContent.cbActivo) {
                // A `Gerente` stays active in memory and nothing is saved in this branch;
                // execution then falls through to `base.DoUpdate` below.
                if (_current.PerfilSeguridadID == (int)SecurityProfile.Gerente) {
                    _current.Activo = true;
                }
                else {
                    string member = BindingOperations.GetBinding(control, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).Path.Path;
                    bool? value = _current.Activo;
                    DoInternalUpdate(member, value);
                    EmpleadoCache.UpdateActivo(_current);
                    EmpleadoCache.InvalidateEmpleados();
                    return true;
                }
            }
            // Each percentage box maps to one department (general, hairdressing or aesthetics) and
            // one kind (product or service).
            if (control == _detailContent.txtPorcProd) {
                return this.ActualizaProcentajeComision(TipoComision.General, TipoPorcentajeComision.Producto);
            }
            if (control == _detailContent.txtPorcServ) {
                return this.ActualizaProcentajeComision(TipoComision.General, TipoPorcentajeComision.Servicio);
            }
            if (control == _detailContent.txtPorcProdPelu) {
                return this.ActualizaProcentajeComision(TipoComision.Peluqueria, TipoPorcentajeComision.Producto);
            }
            if (control == _detailContent.txtPorcServPelu) {
                return this.ActualizaProcentajeComision(TipoComision.Peluqueria, TipoPorcentajeComision.Servicio);
            }
            if (control == _detailContent.txtPorcProdEst) {
                return this.ActualizaProcentajeComision(TipoComision.Estetica, TipoPorcentajeComision.Producto);
            }
            if (control == _detailContent.txtPorcServEst) {
                return this.ActualizaProcentajeComision(TipoComision.Estetica, TipoPorcentajeComision.Servicio);
            }
            if (base.DoUpdate(control) == false) {
                var keyEmpleado = new EmpleadoRowKey();
                ixsaNex.Pridabex.Data.Entities.Empleado empleado = new ixsaNex.Pridabex.Data.Entities.Empleado();
                keyEmpleado.EmpleadoID = _current.EmpleadoID;
                try { empleado = Service.Centro.GetEmpleado(keyEmpleado); } catch (Exception) { empleado = null; }
                if (empleado == null) {
                    MessageBoxPridaBex.Show(string.Format(Localization.TextResources.EmpleadoEliminadoEnterprise, _current.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            return true;
        }

        /// <summary>
        /// Saves one commission percentage. The department picks the `_comisiones` value and row
        /// ID, and the kind picks the column. With no row yet, a row is inserted with both
        /// percentages of that department and its new ID is kept; otherwise only the one column is
        /// updated.
        /// </summary>
        private bool ActualizaProcentajeComision(TipoComision tipoComision, TipoPorcentajeComision tipoPorcentajeComision) {
            string member = string.Empty;
            double? value = null;
            int idNum = 0;
            switch (tipoComision) {
                case TipoComision.General:
                    switch (tipoPorcentajeComision) {
                        case TipoPorcentajeComision.Producto:
                            member = "porcProducto";
                            value = _comisiones.PorcProducto;
                            break;
                        case TipoPorcentajeComision.Servicio:
                            member = "porcServicio";
                            value = _comisiones.PorcServicio;
                            break;
                    }
                    idNum = _comisiones.EmpleadoComisionGeneralID;
                    break;
                case TipoComision.Peluqueria:
                    switch (tipoPorcentajeComision) {
                        case TipoPorcentajeComision.Producto:
                            member = "porcProducto";
                            value = _comisiones.PorcProductoPeluqueria;
                            break;
                        case TipoPorcentajeComision.Servicio:
                            member = "porcServicio";
                            value = _comisiones.PorcServicioPeluqueria;
                            break;
                    }
                    idNum = _comisiones.EmpleadoComisionPeluqueriaID;
                    break;
                case TipoComision.Estetica:
                    switch (tipoPorcentajeComision) {
                        case TipoPorcentajeComision.Producto:
                            member = "porcProducto";
                            value = _comisiones.PorcProductoEstetica;
                            break;
                        case TipoPorcentajeComision.Servicio:
                            member = "porcServicio";
                            value = _comisiones.PorcServicioEstetica;
                            break;
                    }
                    idNum = _comisiones.EmpleadoComisionEsteticaID;
                    break;
            }
            // Example: the first hairdressing product edit for an employee with no hairdressing
            // row inserts a row with department 1 and both hairdressing percentages. It then
            // stores the new ID, so the next edit takes the update path.
            if (idNum == 0) {
                var Empcom = new EmpleadoComisionRow();
                var Empcomkey = new EmpleadoComisionRowKey();
                Empcom.EmpleadoID = _current.EmpleadoID;
                switch (tipoComision) {
                    case TipoComision.General:
                        Empcom.DepartamentoID = null;
                        Empcom.PorcProducto = _comisiones.PorcProducto;
                        Empcom.PorcServicio = _comisiones.PorcServicio;
                        break;
                    case TipoComision.Peluqueria:
                        Empcom.DepartamentoID = 1;
                        Empcom.PorcProducto = _comisiones.PorcProductoPeluqueria;
                        Empcom.PorcServicio = _comisiones.PorcServicioPeluqueria;
                        break;
                    case TipoComision.Estetica:
                        Empcom.DepartamentoID = 2;
                        Empcom.PorcProducto = _comisiones.PorcProductoEstetica;
                        Empcom.PorcServicio = _comisiones.PorcServicioEstetica;
                        break;
                }
                Service.Centro.AddEmpleadoComision(Empcom, out Empcomkey);
                switch (tipoComision) {
                    case TipoComision.General:
                        _comisiones.EmpleadoComisionGeneralID = Empcomkey.EmpleadoComisionID;
                        break;
                    case TipoComision.Peluqueria:
                        _comisiones.EmpleadoComisionPeluqueriaID = Empcomkey.EmpleadoComisionID;
                        break;
                    case TipoComision.Estetica:
                        _comisiones.EmpleadoComisionEsteticaID = Empcomkey.EmpleadoComisionID;
                        break;
                }
            }
            else {
                Service.Common.Update("EmpleadoComision", member, value, "empleadoComisionID", idNum);
            }
            if (member.ToLower() == "empleadoComisionID".ToLower()) {
                this.OnTableKeyUpdated();
            }
            return true;
        }

        /// <summary>
        /// Rejects the record when the name is empty or the base validation fails. The invalid mark
        /// and warning appear only in Add state and only for an empty name.
        /// </summary>
        protected override bool ValidateCurrent(bool notificar) {
            if (String.IsNullOrEmpty(_current.Nombre) || base.ValidateCurrent(notificar) == false) {
                if (State == EditBaseControllerState.Add) {
                    if (String.IsNullOrEmpty(_current.Nombre)) {
                        var textBindingExpression = _detailContent.txtNombre.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                        Validation.MarkInvalid(textBindingExpression, new ValidationError(new ExceptionValidationRule(), textBindingExpression, "Debe rellenar el nombre al menos.", new Exception()));
                        MessageBoxPridaBex.Show("¡Atención!\nEl campo nombre está vacío.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                }
                return false;
            } 
            return true;
        }

        /// <summary>
        /// Returns 1 when the mobile starts with "6" (any length) or starts with "7" and has nine
        /// characters, else 0. Example: "612" → 1, "712345678" → 1, "71234" → 0, and a missing
        /// number → 0.
        /// </summary>
        private int ValidateTelephone() {
            string movil = string.Empty;
            if (_current != null && _current.TelefonoMovil != null) {
                movil = _current.TelefonoMovil;
            }
            if (!(movil.StartsWith("6") || (movil.StartsWith("7") && movil.Length == 9))) {
                return 0;
            };
            return 1;
        }

        private int ValidateEmail() {
            string email = string.Empty;
            if (_current != null && _current.Email != null) {
                email = _current.Email;
            }
            if (email.Length < 6 || !(email.Contains("@")) || !(email.Contains("."))) {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Deletion needs the base permission, a loaded employee, a logged-in user, a target other
        /// than oneself, and a target profile ID not lower than the user's. Example: a user with
        /// profile ID 2 cannot delete an employee with profile ID 1.
        /// </summary>
        public override bool IsDeleteAllowed {
            get {
                if (base.IsDeleteAllowed) {
                    if (_current != null && !_current.EmpleadoID.Equals(Guid.Empty) && Security.Current != null) {
                        if (!_current.EmpleadoID.Equals(Security.Current.EmpleadoID)) {
                            return _current.PerfilSeguridadID >= Security.Current.PerfilSeguridadID;
                        }
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Save dialog whose default extension is the chosen format in lower case; `cmbFormato`
        /// must have a selection.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog PrepareSaveDialog() {
            return new System.Windows.Forms.SaveFileDialog
            {
                DefaultExt = _historialEmpleado.cmbFormato.SelectedItem.ToString().ToLower(),
                Filter = this.GetDefaulExt()
            };
        }

        /// <summary>
        /// Builds a filter such as "XLSX File|*.xlsx" from the chosen format.
        /// </summary>
        private string GetDefaulExt() {
            return string.Format("{1} File|*.{0}",_historialEmpleado.cmbFormato.SelectedItem.ToString().ToLower() ,_historialEmpleado.cmbFormato.SelectedItem);
        }

        /// <summary>
        /// Writes the sales or commissions chart in the chosen format: PNG and BMP images at 96
        /// dpi, an Excel ML file for XLSX, and XPS. Any other value is saved as PNG.
        /// </summary>
        private void ExportTheFile(string fileName, bool isVentas) {
            switch (_historialEmpleado.cmbFormato.SelectedItem.ToString()) {
                case "PNG":
                    if (isVentas)
                        _historialEmpleado.radChart.Save(fileName, 96, 96, new System.Windows.Media.Imaging.PngBitmapEncoder());
                    else
                        _historialEmpleado.radChartComisiones.Save(fileName, 96, 96, new System.Windows.Media.Imaging.PngBitmapEncoder());
                    break;
                case "BMP":
                    if (isVentas)
                        _historialEmpleado.radChart.Save(fileName, 96, 96, new System.Windows.Media.Imaging.BmpBitmapEncoder());
                    else
                        _historialEmpleado.radChartComisiones.Save(fileName, 96, 96, new System.Windows.Media.Imaging.BmpBitmapEncoder());
                    break;
                case "XLSX":
                    if (isVentas)
                        _historialEmpleado.radChart.ExportToExcelML(fileName);
                    else
                        _historialEmpleado.radChartComisiones.ExportToExcelML(fileName);
                    break;
                case "XPS":
                    if (isVentas)
                        _historialEmpleado.radChart.ExportToXps(fileName);
                    else
                        _historialEmpleado.radChartComisiones.ExportToXps(fileName);
                    break;
                default:
                    if (isVentas)
                        _historialEmpleado.radChart.Save(fileName, 96, 96, new System.Windows.Media.Imaging.PngBitmapEncoder());
                    else
                        _historialEmpleado.radChartComisiones.Save(fileName, 96, 96, new System.Windows.Media.Imaging.PngBitmapEncoder());
                    break;
            }
        }

        /// <summary>
        /// Draws the product and service overlays on the sales chart according to the two
        /// checkboxes, rebuilding their style each time. Data is fetched synchronously on the
        /// calling thread: monthly for `Year` and `Trimestre`, daily otherwise, one service call
        /// per point. The loading indicator is hidden only when the last sales load matches the
        /// current range.
        /// </summary>
        private void ShowProdServGraph() {
            if (_salesDateRange.FechaInicial == _fechaInicial && _salesDateRange.FechaFinal == _fechaFinal) {
                _historialEmpleado.LoadingSmall.Visibility = Visibility.Hidden;
            }
            _splineProdSeries.LegendLabel = "Prod.";
            _splineProdSeries.Definition = new SplineSeriesDefinition();
            _splineProdSeries.Definition.Appearance.StrokeThickness = 1.5;
            _splineProdSeries.Definition.Appearance.Foreground = new SolidColorBrush(Colors.LightGray);
            _splineProdSeries.Definition.Appearance.PointMark.Shape = MarkerShape.Diamond;
            _splineProdSeries.Definition.Appearance.PointMark.Fill = new SolidColorBrush(Colors.Transparent);

            _splineServSeries.LegendLabel = "S./ B.";
            _splineServSeries.Definition = new SplineSeriesDefinition();
            _splineServSeries.Definition.Appearance.StrokeThickness = 1.5;
            _splineServSeries.Definition.Appearance.Foreground = new SolidColorBrush(Colors.LightGray);
            _splineServSeries.Definition.Appearance.PointMark.Shape = MarkerShape.Diamond;
            _splineServSeries.Definition.Appearance.PointMark.Fill = new SolidColorBrush(Colors.Transparent);

            if (_historialEmpleado.cbProductos.IsChecked.Value) {
                var lstProducts = _typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre ? this.CreateDataByMonth(_current.EmpleadoID, _fechaFinal, _fechaInicial, true) :
                                                                                                              this.CreateDataByDay(_current.EmpleadoID, _fechaFinal, _fechaInicial, true);
                // The series is cleared before the new points are added, so it never holds points
                // from two ranges.
                _splineProdSeries.Clear();
                foreach (var ventasInforme in lstProducts) {
                    _splineProdSeries.Add(new DataPoint { YValue = (double)ventasInforme.Total, XCategory = ventasInforme.NombreMes });
                }
                if (!_historialEmpleado.radChart.DefaultView.ChartArea.DataSeries.Contains(_splineProdSeries)) {
                    _historialEmpleado.radChart.DefaultView.ChartArea.DataSeries.Add(_splineProdSeries);
                }
            }
            else {
                if (_historialEmpleado.radChart.DefaultView.ChartArea.DataSeries.Contains(_splineProdSeries)) {
                    _historialEmpleado.radChart.DefaultView.ChartArea.DataSeries.Remove(_splineProdSeries);
                }
            }

            if (_historialEmpleado.cbServicios.IsChecked.Value) {
                var lstServices = _typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre ? this.CreateDataByMonth(_current.EmpleadoID, _fechaFinal, _fechaInicial, false) :
                                                                                                              this.CreateDataByDay(_current.EmpleadoID, _fechaFinal, _fechaInicial, false);
                _splineServSeries.Clear();
                foreach (var ventasInforme in lstServices) {
                    _splineServSeries.Add(new DataPoint { YValue = (double)ventasInforme.Total, XCategory = ventasInforme.NombreMes });
                }
                if (!_historialEmpleado.radChart.DefaultView.ChartArea.DataSeries.Contains(_splineServSeries)) {
                    _historialEmpleado.radChart.DefaultView.ChartArea.DataSeries.Add(_splineServSeries);
                }
            }
            else {
                if (_historialEmpleado.radChart.DefaultView.ChartArea.DataSeries.Contains(_splineServSeries)) {
                    _historialEmpleado.radChart.DefaultView.ChartArea.DataSeries.Remove(_splineServSeries);
                }
            }
        }
        #region Events
        /// <summary>
        /// Any popup department radio reloads the popup categories.
        /// </summary>
        private void rbt_Checked(object sender, RoutedEventArgs e) {
            this.SelectDepartamento();
        }

        /// <summary>
        /// Reads the popup radios: all gives 0, hairdressing 1, anything else 2. For "all",
        /// `_departamentoID` becomes null and every category is loaded. The popup category
        /// selection is cleared.
        /// </summary>
        private void SelectDepartamento() {
            var departamento = new DepartamentoRowKey();
            departamento.DepartamentoID = _historialEmpleado.rbtTodosPopup.IsChecked.Value ? 0 : _historialEmpleado.rbtPeluqueriaPopup.IsChecked.Value ? 1 : 2;
            _departamentoID = departamento.DepartamentoID == 0 ? null as int? : departamento.DepartamentoID;
            var categorias = departamento.DepartamentoID == 0 ? Service.Catalogo.GetAllCategoria() : Service.Catalogo.GetSearchCategoriaByDepartamento(departamento);
            _historialEmpleado.lstCategoriaPopup.ItemsSource = categorias;
            _historialEmpleado.lstCategoriaPopup.SelectedItem = null;
        }

        /// <summary>
        /// Reacts only when the mouse-up's original source is a `Rectangle`. A second click on the
        /// category already in `_catID` clears it and its class list; another category loads the
        /// classes for it and the chosen department (null when "all" is on). A click with nothing
        /// selected clears `_catID`.
        /// </summary>
        private void lstCategoriaPopup_MouseUp(object sender, MouseButtonEventArgs e) {
            if (e.OriginalSource.GetType() == typeof(System.Windows.Shapes.Rectangle)) {
                DepartamentoRowKey departamento = null;
                var catKeyAux = new CategoriaRowKey();
                var row = _historialEmpleado.lstCategoriaPopup.SelectedItem as CategoriaRow;
                if (row != null) {
                    if (row.CategoriaID.Equals(_catID)) {
                        _historialEmpleado.lstClasePopup.ItemsSource = null;
                        _historialEmpleado.lstCategoriaPopup.SelectedItem = null;
                        _catID = null;
                    }
                    else {
                        if (_historialEmpleado.rbtTodosPopup.IsChecked != true) {
                            departamento = new DepartamentoRowKey();
                            departamento.DepartamentoID = _historialEmpleado.rbtPeluqueriaPopup.IsChecked.Value ? 1 : 2;
                        }
                        if (departamento != null) {
                            _departamentoID = departamento.DepartamentoID;
                        }
                        catKeyAux.CategoriaID = row.CategoriaID;
                        var categoriaKey = new CategoriaRowKey {CategoriaID = row.CategoriaID};
                        _historialEmpleado.lstClasePopup.ItemsSource = Service.Catalogo.GetSearchClaseInProductoByDepartamentoAndCategoria(departamento, categoriaKey, null);
                        _catID = row.CategoriaID;
                    }
                }
                else {
                    _catID = null;
                }
                _historialEmpleado.lstClasePopup.SelectedItem = null;
            }
        }

        /// <summary>
        /// A second click on the class already in `_clasID` only clears the list selection and
        /// leaves `_clasID` as it is. A click with nothing selected clears it.
        /// </summary>
        private void lstClasePopup_MouseUp(object sender, MouseButtonEventArgs e) {
            if (e.OriginalSource.GetType() != typeof(System.Windows.Shapes.Rectangle)) {
                return;
            }
            var row = _historialEmpleado.lstClasePopup.SelectedItem as ClaseRow;
            if (row != null) {
                if (row.ClaseID.Equals(_clasID)) {
                    _historialEmpleado.lstClasePopup.SelectedItem = null;
                }
                else {
                    _clasID = row.ClaseID;
                }
            }
            else {
                _clasID = null;
            }
        }

        /// <summary>
        /// With a specific department chosen, the category and class lists are enabled and the
        /// categories for that department reloaded. With "all", both lists are disabled and
        /// emptied. The services list is then requeried either way.
        /// </summary>
        private void radiobutton_Checked(object sender, RoutedEventArgs e) {
            if (_historialEmpleado.rbtTodo.IsChecked != null && !_historialEmpleado.rbtTodo.IsChecked.Value) {
                _historialEmpleado.lstCategoria.IsEnabled = true;
                _historialEmpleado.lstClase.IsEnabled = true;
                this.ChangeDepartment(_historialEmpleado.rbtPeluqueria.IsChecked);
            }
            else {
                _historialEmpleado.lstCategoria.IsEnabled = false;
                _historialEmpleado.lstClase.IsEnabled = false;
                _historialEmpleado.lstCategoria.ItemsSource = null;
                _historialEmpleado.lstClase.ItemsSource = null;
                this.ChangeDepartment(null);
            }
            this.CheckResult();
        }

        /// <summary>
        /// Same `Rectangle` filter as the popup list. A second click on the same category deselects
        /// it and empties the classes. A new one loads product or service classes for the chosen
        /// department and that category. `Busy` holds back `CheckResult` until the final call.
        /// </summary>
        private void lstCategoria_MouseUp(object sender, MouseButtonEventArgs e) {
            if (e.OriginalSource.GetType() == typeof(System.Windows.Shapes.Rectangle)) {
                var categoria = new CategoriaRowKey();
                var row = _historialEmpleado.lstCategoria.SelectedItem as CategoriaRow;
                Busy = true;
                if (row != null) {
                    if (row.Equals(_categoriaSelected)) {
                        _historialEmpleado.lstClase.ItemsSource = null;
                        _historialEmpleado.lstCategoria.SelectedItem = null;
                    }
                    else {
                        var departamento = new DepartamentoRowKey();
                        // The aesthetics department (2) is used whenever hairdressing is not
                        // checked.
                        departamento.DepartamentoID = _historialEmpleado.rbtPeluqueria.IsChecked.Value ? 1 : 2;
                        categoria.CategoriaID = row.CategoriaID;
                        _historialEmpleado.lstClase.ItemsSource = _historialEmpleado.tbtProdVendidos.IsChecked.Value ? _ctl.GetSearchClaseInProductoByDepartamentoAndCategoria(departamento, categoria, null) : _ctl.GetSearchClaseInServicioByDepartamentoAndCategoria(departamento, categoria);
                    }
                }
                _historialEmpleado.lstClase.SelectedItem = null;
                _categoriaSelected = _historialEmpleado.lstCategoria.SelectedItem as CategoriaRow;
                Busy = false;
                this.CheckResult();
            }
        }

        /// <summary>
        /// A second click on the same class deselects it; the remembered class is then updated and
        /// the services list requeried.
        /// </summary>
        private void lstClase_MouseUp(object sender, MouseButtonEventArgs e) {
            if (e.OriginalSource.GetType() != typeof(System.Windows.Shapes.Rectangle)) return;
            var row = _historialEmpleado.lstClase.SelectedItem as ClaseRow;
            if (row != null && row.Equals(_claseSelected)) {
                _historialEmpleado.lstClase.SelectedItem = null;
            }
            _claseSelected = _historialEmpleado.lstClase.SelectedItem as ClaseRow;
            this.CheckResult();
        }

        /// <summary>
        /// Makes the three period toggles exclusive and sets the look-back window: 7 days, 30 days,
        /// or one year counted as 365 or 366. Statistics and the services list are then recomputed.
        /// Example for the year: in January after a leap year the window reaches back over that
        /// year's February, so it is 366.
        /// </summary>
        private void tbtDia_Checked(object sender, RoutedEventArgs e) {
            if (!_loadComplete) return;
            var rb = (ToggleButton)sender;
            if (rb != null) {
                Busy = true;
                switch (rb.Name) {
                    case "tbtAgno":
                        _historialEmpleado.tbtSemana.IsChecked = false;
                        _historialEmpleado.tbtMes.IsChecked = false;
                        _cantDias = DateTime.Today.Month <= 2 //mes actual es menor o igual a 2 --> feb
                            ? DateTime.IsLeapYear(DateTime.Today.Year - 1) ? 366 : 365 //Si el año es biciesto Feb : 29 dias
                            : DateTime.IsLeapYear(DateTime.Today.Year) ? 366 : 365;
                        break;
                    case "tbtSemana":
                        _historialEmpleado.tbtAgno.IsChecked = false;
                        _historialEmpleado.tbtMes.IsChecked = false;
                        _cantDias = 7;
                        break;
                    case "tbtMes":
                        _historialEmpleado.tbtAgno.IsChecked = false;
                        _historialEmpleado.tbtSemana.IsChecked = false;
                        _cantDias = 30;
                        break;
                }
                CalculaCajaEmpleadoStat();
                Busy = false;
                this.CheckResult();
            }
        }

        /// <summary>
        /// Makes the products and services toggles exclusive and reloads the category list, because
        /// categories are queried separately for products and services. It then requeries the
        /// services list.
        /// </summary>
        private void tbtViewHist_Checked(object sender, RoutedEventArgs e) {
            if (!_loadComplete) return;
            var rb = (ToggleButton)sender;
            if (rb != null) {
                Busy = true;
                switch (rb.Name) {
                    case "tbtServRealizados":
                        _historialEmpleado.tbtProdVendidos.IsChecked = false;
                        break;
                    case "tbtProdVendidos":
                        _historialEmpleado.tbtServRealizados.IsChecked = false;
                        break;
                }
                if (_historialEmpleado.rbtTodo.IsChecked != null && !_historialEmpleado.rbtTodo.IsChecked.Value) {
                    _historialEmpleado.lstCategoria.IsEnabled = true;
                    _historialEmpleado.lstClase.IsEnabled = true;
                    this.ChangeDepartment(_historialEmpleado.rbtPeluqueria.IsChecked);
                }
                else {
                    _historialEmpleado.lstCategoria.IsEnabled = false;
                    _historialEmpleado.lstClase.IsEnabled = false;
                    _historialEmpleado.lstCategoria.ItemsSource = null;
                    _historialEmpleado.lstClase.ItemsSource = null;
                    this.ChangeDepartment(null);
                }
                Busy = false;
                this.CheckResult();
            }
        }

        #endregion Events
       

        /// <summary>
        /// null empties the categories; true loads hairdressing (1) and false aesthetics (2), from
        /// products or services according to `tbtProdVendidos`. Class list and category selection
        /// are always cleared.
        /// </summary>
        public void ChangeDepartment(bool? esPeluqueria) {
            List<CategoriaRow> categorias = null;
            if (esPeluqueria != null) {
                var departamento = new DepartamentoRowKey { DepartamentoID = (bool)esPeluqueria ? 1 : 2 };
                categorias = _historialEmpleado.tbtProdVendidos.IsChecked.Value ? _ctl.GetSearchCategoriaInProductoByDepartamento(departamento, null) : _ctl.GetSearchCategoriaInServicioByDepartamento(departamento);
            }
            _historialEmpleado.lstCategoria.ItemsSource = categorias;
            _historialEmpleado.lstCategoria.SelectedItem = null;
            _historialEmpleado.lstClase.ItemsSource = null;
        }

        /// <summary>
        /// Loads the services or products list for the last `_cantDias` days, from midnight that
        /// many days ago to now. It does nothing while the history tab is missing, setup is
        /// incomplete, `Busy` is set or no employee is loaded. With "all", every filter ID is 0.
        /// Otherwise the department comes from the radios, and category and class come from the
        /// selected items or stay at their defaults.
        /// </summary>
        public void CheckResult() {
            if (_historialEmpleado == null || !_loadComplete || Busy) return;
            var empleado = ControllerKey;
            if (empleado != null) {
                var fFin = DateTime.Today;
                var fIni = fFin.AddDays(-_cantDias);
                var esServ = false;
                if (_historialEmpleado.tbtServRealizados.IsChecked != null && _historialEmpleado.tbtServRealizados.IsChecked.Value) {
                    esServ = true;
                }
                var departamento = new DepartamentoRowKey();
                var categoria = new CategoriaRowKey();
                var clase = new ClaseRowKey();
                List<VentaEmpleadoHistory> lstVenEmpHist;
                if (_historialEmpleado.rbtTodo.IsChecked != null && _historialEmpleado.rbtTodo.IsChecked.Value) {
                    departamento.DepartamentoID = 0;
                    categoria.CategoriaID = 0;
                    clase.ClaseID = 0;
                    lstVenEmpHist = Service.VentaHistory.GetVentasEmpleado(empleado, fIni, DateTime.Now, departamento,
                                                                                    categoria, clase, esServ);
                    _historialEmpleado.lstServRealizados.ItemsSource = lstVenEmpHist;
                    this.ListadoVeh = lstVenEmpHist;
                }
                else {
                    departamento.DepartamentoID = _historialEmpleado.rbtPeluqueria.IsChecked != null && _historialEmpleado.rbtPeluqueria.IsChecked.Value ? 1 : 2;
                    var categoriaSel = _historialEmpleado.lstCategoria.SelectedItem as CategoriaRow;
                    if (categoriaSel != null) {
                        categoria.CategoriaID = categoriaSel.CategoriaID;
                    }
                    var claseSel = _historialEmpleado.lstClase.SelectedItem as ClaseRow;
                    if (claseSel != null) {
                        clase.ClaseID = claseSel.ClaseID;
                    }
                    this.ListadoVeh = Service.VentaHistory.GetVentasEmpleado(empleado, fIni, DateTime.Now, departamento,
                                                                                      categoria, clase, esServ);
                    _historialEmpleado.lstServRealizados.ItemsSource = this.ListadoVeh;
                }
            }
        }

        /// <summary>
        /// Cash statistics for the current employee and the current cash register over the same
        /// window as `CheckResult`.
        /// </summary>
        public void CalculaCajaEmpleadoStat() {
            ListCajaEmpleadoStat = Service.VentaHistory.GetCajaEmpleadoStat(ControllerKey, CajaManager.Current.Key, DateTime.Today.AddDays(-_cantDias), DateTime.Now);
        }

        /// <summary>
        /// Shows the first photo panel on the first tab and the second on the second tab; every
        /// other tab hides both.
        /// </summary>
        private void tbControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            switch (_detailContent.tcControl.SelectedIndex) {
                case 0:
                    _detailContent.grdControlFoto.Visibility = Visibility.Visible;
                    _detailContent.grdControlFoto2.Visibility = Visibility.Hidden;
                    break;
                case 1:
                    _detailContent.grdControlFoto.Visibility = Visibility.Hidden;
                    _detailContent.grdControlFoto2.Visibility = Visibility.Visible;
                    break;
                default:
                    _detailContent.grdControlFoto.Visibility = Visibility.Hidden;
                    _detailContent.grdControlFoto2.Visibility = Visibility.Hidden;
                    break;
            }
        }

        #region Command Handlers

        /// <summary>
        /// Opens the payment dialog, then reloads the employee so the new balance shows.
        /// `RefreshCurrent` shows the history loading indicator, so it is hidden again here.
        /// </summary>
        private void CreatePagoEmpleadoCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            new EmpleadoMovimiento(_current.EmpleadoID).CustomShowDialog();
            RefreshCurrent(_current.EmpleadoID);
            if (_historialEmpleado != null) {
                _historialEmpleado.LoadingSmall.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Disabled while adding; in Search, Edit and View it needs a loaded employee. Any other
        /// state leaves `CanExecute` false.
        /// </summary>
        private void CreatePagoEmpleadoCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            switch (this.State) {
                case EditBaseControllerState.Add:
                    e.CanExecute = false;
                    break;
                case EditBaseControllerState.Search:
                case EditBaseControllerState.Edit:
                case EditBaseControllerState.View:
                    if (_current == null) {
                        e.CanExecute = false;
                    }
                    else {
                        e.CanExecute = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// After confirmation, clears the stored photo with a generic update and reloads. The
        /// placeholder then appears and `_currentHasPhoto` turns false, which disables this
        /// command.
        /// </summary>
        private void EliminarImagenCommandHandler(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            if (MessageBoxPridaBex.Show(Localization.TextResources.QuestionDeleteImage, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes) {
                return;
            }
            Service.Common.Update("Empleado", "foto", null, "EmpleadoID", _current.EmpleadoID);
            RefreshCurrent(_current.EmpleadoID);
        }

        private void EliminarImagenCanExecuteHandler(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            // Enabled only for a loaded employee whose stored record has a photo.
            e.CanExecute = _current != null && _currentHasPhoto;
        }

        private void EnviarMailHandler(object sender, ExecutedRoutedEventArgs e) {
            // Opens the mail dialog with the trimmed, lower-cased address; the `CanExecute`
            // handler keeps this off when the address fails `ValidateEmail`.
            new SendEmailView(_current.Email.Trim().ToLower()).CustomShowDialog();
        }

        /// <summary>
        /// Needs an address that passes `ValidateEmail` and a sender account configured in
        /// `Parameters.Default.UserMail`.
        /// </summary>
        private void EnviarMailCanExecuteHandler(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            int result = ValidateEmail();
            string usuario = Parameters.Default.UserMail;

            if (result == 0 || usuario.Length == 0) {
                e.CanExecute = false;
            }
            else {
                e.CanExecute = true;
            }
        }

        private void EnviarSMSHandler(object sender, ExecutedRoutedEventArgs e) {
            new EnvioSMS(_current.TelefonoMovil, null).CustomShowDialog();
        }

        /// <summary>
        /// Enabled only for a mobile number that passes `ValidateTelephone`.
        /// </summary>
        private void EnviarSMSCanExecuteHandler(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            int result = ValidateTelephone();

            if (result == 0) {
                e.CanExecute = false;
            }
            else {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Shows the balance history dialog, or a message when the employee has no balance
        /// movements.
        /// </summary>
        private void HistorialSaldoCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            if (_current == null) { return; }
            if (!Service.Centro.EmpleadoSaldo_HasHistory(new EmpleadoRowKey { EmpleadoID = _current.EmpleadoID })) {
                MessageBoxPridaBex.Show(Localization.TextResources.NoHistorialSaldoEmpleado, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            new HistorialMovsSaldo(_current.EmpleadoID, true).CustomShowDialog();
        }

        private static void HistorialSaldoCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private void ResetPasswordCommandHandler(object sender, ExecutedRoutedEventArgs e) {
            new CambioClaveAdmin(new EmpleadoRowKey { EmpleadoID = _current.EmpleadoID }).CustomShowDialog();
        }

        /// <summary>
        /// Requires a logged-in user. A `Gerente` may always reset; an `Encargado` only for an
        /// employee who is not a `Gerente`; everyone else never.
        /// </summary>
        private void ResetPasswordrCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            if (!Security.IsEmpleadoLogged) return;
            if (Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente) {
                e.CanExecute = true;
                return;
            }
            if (Security.Current.PerfilSeguridadID == (int)SecurityProfile.Encargado) {
                if (_current != null && _current.PerfilSeguridadID != (int)SecurityProfile.Gerente) {
                    e.CanExecute = true;
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Carries the data gathered in `OnSearchCurrentChangedAsync` to `OnRefreshCurrentAsync`.
        /// </summary>
        internal class EmpleadoDataAsync {
            public CajaEmpleadoStat CajaEmpleadoSat;
            public List<CajaEmpleadoStat> ListCajaEmpleadoStat;
            public List<VentaEmpleadoHistory> LstServRealizados;
            public List<VentasInforme> LstVentasInforme;
        }

        /// <summary>
        /// Snapshot of the employee and both bounds for one history load, with `FechaFinal` as the
        /// earlier bound. It is also kept as the last loaded range to spot stale results.
        /// </summary>
        private class EmpleadoRefreshHistorialData : RefreshHistoralDataEntity<EmpleadoRowKey> {
        }
    }
}
