/*
 * Drives the product maintenance screen. It loads a product into the Producto detail view, saves
 * edits one control at a time through DoUpdate and inserts new rows through DoInsert. It also
 * builds, on first use, a history tab that charts sales and stock over a date range. Two fields
 * hold that range: _fechaFinal is the earlier bound and _fechaInicial the later one. View
 * commands, step buttons, date pickers and the calendar popup all rewrite them, and RangoFechas
 * turns them into text that the cancel button parses back. RefreshHistorial snapshots the product
 * and range, computes chart data on a thread-pool thread, and publishes it only while the snapshot
 * still matches the live range.
 */
namespace Pridabex.Windows.Source
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using ixsaNex.Pridabex.Data.Entities;
    using Pridabex.Windows.Cache;
    using Pridabex.Windows.Controller;
    using Pridabex.Windows.Controller.SearchParam;
    using Pridabex.Windows.Controls;
    using Pridabex.Windows.Input;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Charting;
    using Pridabex.Windows.Localization;
    using Application = System.Windows.Application;
    using Control = System.Windows.Controls.Control;
    using PrintDialog = System.Windows.Controls.PrintDialog;
    using Size = System.Windows.Size;
    using TabControl = System.Windows.Controls.TabControl;
    using TextBox = System.Windows.Controls.TextBox;

    /// <summary>
    /// Controlador de la pantalla Producto
    /// </summary>
    internal class ProductoController : EditBaseController
    {
        /// <summary>
        /// Holds the product id as last loaded, inserted or re-keyed. GetParamsUpdate, the image
        /// delete and the code-change rollback use it as the row key, so it can differ from
        /// _current.ProductoID while a new code is being saved. The field is readonly, but the
        /// ProductoID inside it is rewritten many times.
        /// </summary>
        private readonly ProductoRowKey _keySaved;

        /// <summary>
        /// Set true when a product loads or the screen initialises, and false when an insert fails.
        /// OnActivate drops _current when this is false, so the next activation does not resume a
        /// half-inserted row.
        /// </summary>
        private bool _callService = false;
        /// <summary>
        /// Code text captured when the code box gains focus. TxtCodigoLostFocus writes it back if
        /// the box is left empty outside Add mode.
        /// </summary>
        private string _codigo;
        private ProductoRow _current;
        private Producto _detailContent;
        /// <summary>
        /// Earlier bound of the history range, despite its name. Every setter places it before
        /// _fechaInicial; for example, the tab opens with it twelve months before today.
        /// </summary>
        private DateTime _fechaFinal;
        /// <summary>
        /// Later bound of the history range. It starts as today, and the "inicio" date picker shows
        /// it.
        /// </summary>
        private DateTime _fechaInicial;
        private ProductHistoryControl _historialProducto;
        private ProductoSearchParams _params;
        private BackgroundWorker _backgroundWorkerComision;

        public ProductoRowKey Key;

        private List<ProductoSearchResult> _productos;
        private Guid? _selectedEmpleado;
        /// <summary>
        /// Purchases spline for the stock chart. The same instance is cleared and refilled on each
        /// refresh, so the chart area never holds it twice.
        /// </summary>
        private DataSeries _splineInSeries;
        /// <summary>
        /// Consumption spline, reused in the same way as the purchases series.
        /// </summary>
        private DataSeries _splineConsumoSeries;
        //// Historial Ventas
        private List<VentasInforme> _tempVentasInforme;
        /// <summary>
        /// Stays true until the stock view is first opened, and forces that first stock load. The
        /// first sales load can store the very same object in _stockDateRange, which would
        /// otherwise match the current range and skip the load.
        /// </summary>
        private bool _firstTimeCom = true;
        /// <summary>
        /// Set from the visual-configuration popup. When true, RefreshHistorialData adds a
        /// purchases series to the stock chart.
        /// </summary>
        private bool _isCompraSelected;
        /// <summary>
        /// Consumption counterpart of _isCompraSelected; when true, a consumption series is added.
        /// </summary>
        private bool _isConsumoSelected;
        /// <summary>
        /// Chooses which branch RefreshHistorialData runs: sales or stock.
        /// </summary>
        private HistoryTabMode _historialMode;
        private ProductoSearchResult _currentSearch;
        /// <summary>
        /// Days last shown or picked on the calendar. Null after the calendar is accepted with
        /// nothing picked.
        /// </summary>
        private IList<DateTime> _selectedDates;

        /// <summary>
        /// Current bucketing view. Year and Trimestre chart by month, the others by day, and the
        /// step commands move by its period.
        /// </summary>
        private HistoryTabTypeView _typeView;

        /// <summary>
        /// Product and bounds of the last sales request. SelectorInformeCkecked compares against it
        /// to avoid reloading unchanged sales data.
        /// </summary>
        private ProductRefreshHistorialData _salesDateRange;
        /// <summary>
        /// Product and bounds of the last stock request, compared in the same way when switching to
        /// the stock view.
        /// </summary>
        private ProductRefreshHistorialData _stockDateRange;
        /// <summary>
        /// Whether the loaded product has a stored photo. This flag is needed because
        /// RefreshCurrent puts a placeholder image into Foto when there is none, so Foto alone
        /// cannot tell.
        /// </summary>
        private bool _currentHasPhoto;

        public ProductoController()
        {
            this._keySaved = new ProductoRowKey();
        }

        public delegate void ProductDelegate();

        #region HistoryTab

        private string RangoFechas
        {
            get
            {
                // Puts the earlier bound first, then the later one, joined by " - ".
                // BtnPopupCancelarClick splits this text on '-' to restore both bounds, so the
                // order here and there must stay the same.
                return string.Format("{0} - {1}", this._fechaFinal.ToShortDateString(), this._fechaInicial.ToShortDateString());
            }
        }

        public ProductoRow Current
        {
            get
            {
                return this._current;
            }
        }

        public ProductoRowKey ControllerKey
        {
            get
            {
                // Builds a new key on each read and returns null while no product is loaded.
                if (this._current != null)
                {
                    return new ProductoRowKey { ProductoID = this._current.ProductoID };
                }
                return null;
            }
        }

        protected override Control DetailContent
        {
            get
            {
                // The view is built on first access only. The events hooked here and the command
                // bindings added by InitCommandBinding are therefore attached once, to this single
                // instance.
                if (this._detailContent == null)
                {
                    this._detailContent = new Producto(this);
                    this._detailContent.btCambiarClasificacion.Click += this.BtCambiarClasificacionClick;
                    this._detailContent.lstProveedores.MouseDoubleClick += this.LstProveedoresMouseDoubleClick;
                    this._detailContent.txtCodigo.GotFocus += this.TxtCodigoGotFocus;
                    this._detailContent.txtCodigo.LostFocus += this.TxtCodigoLostFocus;
                    this._detailContent.cbActivarGenerico.Click += this.CbActivarGenericoClick;
                    this._detailContent.tbiHistorial.PreviewMouseUp += this.TbiHistorialPreviewMouseUp;
                    this._detailContent.txtNombre.LostFocus += this.txtNombreLostFocus;

                    //// Startup commands
                    this.InitCommandBinding();
                    this.Classic = true;
                }
                return this._detailContent;
            }
        }

        protected override void OnClose(CancelEventArgs e)
        {
            base.OnClose(e);
            // Photo preview is switched off only when the close goes ahead; a cancelled close
            // leaves it as it was.
            if (!e.Cancel)
            {
                this._detailContent.fotoProducto.IsInPreview = false;
            }
        }

        void txtNombreLostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the name box takes the screen from Edit back to View; other states are left
            // alone.
            if (this.State == EditBaseControllerState.Edit)
            {
                this.State = EditBaseControllerState.View;
            }
        }

        public override bool RefreshCurrentAsync
        {
            get
            {
                return true;
            }
        }

        public override SearchParams SearchParams
        {
            get
            {
                // Search parameters are created on first read and then reused, so OnExecSearch and
                // the price dialog see the same filters.
                return this._params ?? (this._params = new ProductoSearchParams());
            }
        }

        protected override bool HasData
        {
            get
            {
                var hasData = false;
                // && binds tighter than ||. The form has data when the name is non-empty, or when
                // the code is non-empty and not exactly "0". With an empty name, code "0" gives
                // false and code "17" gives true.
                if (!string.IsNullOrEmpty(this._detailContent.txtNombre.Text) || !string.IsNullOrEmpty(this._detailContent.txtCodigo.Text) && string.Compare(this._detailContent.txtCodigo.Text, "0", false) != 0)
                {
                    hasData = true;
                }

                return hasData;
            }
        }

        /// <summary>The init command binding.</summary>
        private void InitCommandBinding()
        {
            //// Eliminar Imagen
            var cb = new CommandBinding(Photo.EliminarImagen, this.EliminarImagenCommandHandler, this.EliminarImagenCanExecuteHandler);
            // All bindings go on Content, so the commands work from anywhere inside the form. This
            // runs once, from the first build of DetailContent.
            this.Content.CommandBindings.Add(cb);

            //// Modificar precio categoria
            var cbModificarPrecio = new CommandBinding(ItemCommands.ModificarPrecio, this.modificarPrecioCommandHandler, this.modificarPrecioCanExecuteHandler);
            this.Content.CommandBindings.Add(cbModificarPrecio);

            // The ticket handler is static and takes its ticket id from the command parameter, not
            // from controller state.
            var cbViewTicket = new CommandBinding(ItemCommands.ViewTicket, verTicketCommandHandler, this.verTicketCanExecuteHandler);
            this.Content.CommandBindings.Add(cbViewTicket);

            //// Fortnight View
            var cb_FortnightView = new CommandBinding(ReportCommands.FortnightView, this.FortnightViewCommandHandler, this.FortnightViewCanExecuteHandler);
            this.Content.CommandBindings.Add(cb_FortnightView);

            //// Month View
            var cb_MonthView = new CommandBinding(ReportCommands.MonthView, this.MonthViewCommandHandler, this.MonthViewCanExecuteHandler);
            this.Content.CommandBindings.Add(cb_MonthView);
            
            //// Trimestre View
            var cb_TrimestreView = new CommandBinding(ReportCommands.TrimestreView, this.TrimestreViewCommandHandler, this.TrimestreViewCanExecuteHandler);
            this.Content.CommandBindings.Add(cb_TrimestreView);

            //// Year View
            var cb_YearView = new CommandBinding(ReportCommands.YearView, this.YearViewCommandHandler, this.YearViewCanExecuteHandler);
            this.Content.CommandBindings.Add(cb_YearView);

            //// Prev
            var cb_Prev = new CommandBinding(ReportCommands.Prev, this.PrevCommandHandler, this.PrevCanExecuteHandler);
            this.Content.CommandBindings.Add(cb_Prev);

            //// Next
            var cb_Next = new CommandBinding(ReportCommands.Next, this.NexttCommandHandler, this.NexttCanExecuteHandler);
            this.Content.CommandBindings.Add(cb_Next);

            //// BackToStartView
            var cb_BackToStartView = new CommandBinding(ReportCommands.BackToStartView, this.BackToStartViewCommandHandler, this.BackToStartViewCommandHandlerCanExecuteHandler);
            // Every report navigation command can always execute. Their handlers ignore the views
            // they do not cover, so an unsupported view does nothing instead of being disabled.
            this.Content.CommandBindings.Add(cb_BackToStartView);
        }

        private void TbiHistorialPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // iniMessage is visible only until the first click builds the history control. Hiding
            // it here makes the whole setup run once per screen, so each handler is hooked only
            // once.
            if (this._detailContent.iniMessage.Visibility == Visibility.Visible)
            {
                this._historialProducto = new ProductHistoryControl();
                this._detailContent.iniMessage.Visibility = Visibility.Hidden;
                this._detailContent.tbiHistorial.Content = this._historialProducto;

                // Ventas and Stock share one Checked handler, which tells them apart by the
                // button's Name.
                this._historialProducto.btnVentas.Checked += this.SelectorInformeCkecked;
                this._historialProducto.btnStock.Checked += this.SelectorInformeCkecked;
                this._historialProducto.btnOpenCalendar.Click += this.BtnOpenCalendarClick;
                this._historialProducto.btnPopupAceptar.Click += this.BtnPopupAceptarClick;
                this._historialProducto.btnPopupCancelar.Click += this.BtnPopupCancelarClick;
                // Both accept/cancel pairs of the calendar popup go to the same handlers,
                // whichever tab shows them.
                this._historialProducto.btnPopupCancelarr.Click += this.BtnPopupCancelarClick;
                this._historialProducto.btnPopupAceptarr.Click += this.BtnPopupAceptarClick;
                this._historialProducto.dtFechaInicio.SelectionChanged += this.DtFechaInicioSelectionChanged;
                this._historialProducto.dtFechaFin.SelectionChanged += this.DtFechaFinSelectionChanged;
                this._historialProducto.btnConfVisual.Click += this.BtnConfVisualClick;
                this._historialProducto.btnPopupConfVisualAceptar.Click += this.BtnPopupConfVisualAceptarClick;
                this._historialProducto.btnPopupConfVisualCancelar.Click += this.BtnPopupCancelarClick;
                this._historialProducto.btnConfEmpleados.Click += this.BtnConfEmpleadosClick;
                this._historialProducto.btnPopupConfEmpleadosAceptar.Click += this.BtnPopupConfEmpleadosAceptarClick;
                this._historialProducto.btnPopupConfEmpleadosCancelar.Click += this.BtnPopupConfEmpleadosCancelarClick;
                this._historialProducto.btnExport.Click += this.BtnExportClick;
                this._historialProducto.btnPopupExportAceptar.Click += this.BtnPopupExportAceptarClick;
                this._historialProducto.btnPopupExportCancelar.Click += this.BtnPopupExportCancelarClick;
                this._historialProducto.btnPrintHistorial.Click += this.BtnPrintHistorialClick;
                this._historialProducto.radChartArea.ItemClick += this.RadChartAreaItemClick;
                this._historialProducto.radChartArea.ItemToolTipOpening += RadChartAreaItemToolTipOpening;
                // Starts in sales mode with the sales grid visible, matching the _historialMode
                // set below.
                this._historialProducto.btnVentas.IsChecked = true;
                this._historialProducto.btnStock.IsChecked = false;
                this._historialProducto.grdVentas.Visibility = Visibility.Visible;
                this._historialProducto.grdStock.Visibility = Visibility.Hidden;

                // Default range runs from twelve months back to today. Opening on the 10th of a
                // month gives the 10th of the same month a year earlier through today.
                this._fechaInicial = DateTime.Today;
                this._fechaFinal = DateTime.Today.AddMonths(-12);
                this._splineInSeries = new DataSeries();
                this._splineConsumoSeries = new DataSeries();
                this._selectedEmpleado = null;
                // SetTypeView writes the Year labels onto btnPrev/btnNext. RefreshToolTipButtons
                // further down copies them onto the visible step buttons, so this call must come
                // first.
                this.SetTypeView(HistoryTabTypeView.Year);

                // Comunes
                this._fechaInicial = DateTime.Today;
                this._fechaFinal = DateTime.Today.AddMonths(-12);

                this._historialProducto.txtSelectedDate.Text = this.RangoFechas;
                this._historialProducto.dtFechaInicio.SelectedDate = this._fechaInicial;
                this._historialProducto.dtFechaFin.SelectedDate = this._fechaFinal;

                // RefreshHistorial reads _historialMode on the worker thread, so the mode is set
                // before the first load. The format list is read back by ExportTheFile and
                // PrepareSaveDialog, where each entry also serves as the file extension.
                this._historialProducto.cmbFormato.ItemsSource = new[] { "PNG", "BMP", "XLSX", "XPS" };
                this._historialMode = HistoryTabMode.Sales;

                this.RefreshToolTipButtons();
                this.RefreshHistorial();
            }
        }

        private void DtFechaInicioSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The "inicio" picker edits the later bound; an empty selection keeps the previous
            // value.
            if (this._historialProducto.dtFechaInicio.SelectedDate.HasValue)
            {
                this._fechaInicial = this._historialProducto.dtFechaInicio.SelectedDate.Value;
            }

            // Equal bounds count as invalid too. In that case the later bound is set equal to the
            // earlier one, and the warning is queued on the dispatcher so the box opens after this
            // event has returned.
            if (this._fechaFinal >= this._fechaInicial)
            {
                this._historialProducto.dtFechaInicio.SelectedDate = this._historialProducto.dtFechaFin.SelectedDate.Value;
                this._fechaInicial = this._fechaFinal;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(a => { MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning); return null; }), null);
            }
        }

        private void DtFechaFinSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The "fin" picker edits the earlier bound; an empty selection keeps the previous
            // value.
            if (this._historialProducto.dtFechaFin.SelectedDate.HasValue)
            {
                // The picked day is kept at its start, the earlier bound, so that day stays in
                // range.
                this._fechaFinal = this._historialProducto.dtFechaFin.SelectedDate.Value;
            }

            // Mirror of the later-bound check: if the earlier bound is not before the later one,
            // it takes the later bound's date and the same warning is queued.
            if (this._fechaFinal >= this._fechaInicial)
            {
                this._historialProducto.dtFechaFin.SelectedDate = this._historialProducto.dtFechaInicio.SelectedDate.Value;
                this._fechaFinal = this._fechaInicial;

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(a => { MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning); return null; }), null);
            }
        }

        public void RefreshCalendarSelection()
        {
            // The list is created on first use and reused afterwards.
            if (this._selectedDates == null)
            {
                this._selectedDates = new List<DateTime>();
            }

            // Span from the earlier to the later bound. The 1st to the 3rd of a month gives 2
            // days.
            var diffDays = this._fechaInicial - this._fechaFinal;

            // Up to 92 days, the calendar shows every day of the range with both ends included, so
            // the 1st to the 3rd selects 3 days. Longer ranges leave the calendar and
            // _selectedDates as they were.
            if (diffDays.Days <= 92)
            {
                this._selectedDates.Clear();
                for (var day = this._fechaFinal; day.Date <= this._fechaInicial.Date; day = day.AddDays(1))
                {
                    this._selectedDates.Add(day);
                }

                this._historialProducto.calendar.SelectedDates.Clear();
                this._historialProducto.calendar.SelectedDates.AddRange(this._selectedDates);
            }

            // A span of 60 days or less charts by day (Month view); anything longer charts by
            // month (Year view). _typeView is set directly here, so the step-button labels are not
            // rewritten.
            this._typeView = diffDays.Days <= 60 ? HistoryTabTypeView.Month : HistoryTabTypeView.Year;
        }

        #region Commands

        private void BackToStartViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Reset starts from the current month: the earlier bound goes to its start and the
            // later bound to today. Each view then widens this to a whole fortnight, month,
            // quarter or year that contains today.
            this._fechaFinal = DateTime.Today.StartOfMonth();
            this._fechaInicial = DateTime.Today;
            switch (this._typeView)
            {
                case HistoryTabTypeView.None:
                    break;
                case HistoryTabTypeView.Day:
                    break;
                case HistoryTabTypeView.Fortnight:
                    // Both bounds were just taken from today, so year and month are today's. On
                    // the 10th the range becomes the 1st through the last second of the 15th; on
                    // the 20th it becomes the 16th through the last second of the month.
                    if (DateTime.Today.Day < 16)
                    {
                        this._fechaInicial = new DateTime(this._fechaInicial.Year, this._fechaFinal.Month, 16).AddSeconds(-1);
                        this._fechaFinal = new DateTime(this._fechaInicial.Year, this._fechaFinal.Month, 1);
                    }
                    else
                    {
                        this._fechaInicial = new DateTime(this._fechaInicial.Year, this._fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                        this._fechaFinal = new DateTime(this._fechaInicial.Year, this._fechaFinal.Month, 16);
                    }

                    break;
                case HistoryTabTypeView.Month:
                    // Month and quarter ends come from the EndOf extensions applied to the
                    // matching start.
                    this._fechaFinal = this._fechaFinal.StartOfMonth();
                    this._fechaInicial = this._fechaFinal.EndOfMonth();
                    break;
                case HistoryTabTypeView.Trimestre:
                    this._fechaFinal = this._fechaFinal.StartOfQuarter();
                    this._fechaInicial = this._fechaFinal.EndOfQuarter();
                    break;
                case HistoryTabTypeView.Year:
                    // For Year, the later bound is fixed first, and its year start then gives the
                    // earlier bound.
                    this._fechaInicial = this._fechaInicial.EndOfYear();
                    this._fechaFinal = this._fechaInicial.StartOfYear();
                    break;
            }

            // Only the pickers change here. This command does not reload the chart or the range
            // text.
            this.UpdateDatePicker();
        }

        private void BackToStartViewCommandHandlerCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void FortnightViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Each view command first relabels the step buttons, then snaps the earlier bound to
            // the start of its period and derives the later bound from that start. The range is
            // not reloaded until the calendar popup is accepted or a step button is clicked.
            this.SetTypeView(HistoryTabTypeView.Fortnight);
            this._fechaFinal = this._fechaFinal.StartOfFortnight();
            this._fechaInicial = this._fechaFinal.EndOfFortnight();
            this.UpdateDatePicker();
        }

        private void FortnightViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void MonthViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetTypeView(HistoryTabTypeView.Month);
            // An earlier bound on the 20th becomes the 1st, and the later bound becomes the month
            // end from EndOfMonth.
            this._fechaFinal = this._fechaFinal.StartOfMonth();
            this._fechaInicial = this._fechaFinal.EndOfMonth();
            this.UpdateDatePicker();
        }

        private void MonthViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void TrimestreViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetTypeView(HistoryTabTypeView.Trimestre);
            // The quarter is the one containing the earlier bound, so a range that began
            // mid-quarter moves to that quarter's first day.
            this._fechaFinal = this._fechaFinal.StartOfQuarter();
            this._fechaInicial = this._fechaFinal.EndOfQuarter();
            this.UpdateDatePicker();
        }

        private void TrimestreViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void YearViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetTypeView(HistoryTabTypeView.Year);
            // The year is the calendar year of the earlier bound, not the year that ends today.
            this._fechaFinal = this._fechaFinal.StartOfYear();
            this._fechaInicial = this._fechaFinal.EndOfYear();
            this.UpdateDatePicker();
        }

        private void YearViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void PrevCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Each step moves both bounds to the neighbouring period of the current view. None and
            // Day leave the range unchanged.
            switch (this._typeView)
            {
                case HistoryTabTypeView.None:
                    break;
                case HistoryTabTypeView.Day:
                    break;
                case HistoryTabTypeView.Fortnight:
                    // Fortnights are the 1st–15th and the 16th–month end, told apart by the
                    // earlier bound's day. From the 1st–15th a step back lands on the 16th through
                    // the end of the previous month; from the 16th–end it lands on the 1st–15th of
                    // the same month.
                    if (this._fechaFinal.Day == 1)
                    {
                        this._fechaFinal = new DateTime(this._fechaFinal.AddMonths(-1).Year, this._fechaFinal.AddMonths(-1).Month, 16);
                        this._fechaInicial = new DateTime(this._fechaFinal.Year, this._fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else
                    {
                        this._fechaFinal = new DateTime(this._fechaFinal.Year, this._fechaFinal.Month, 1);
                        this._fechaInicial = new DateTime(this._fechaFinal.Year, this._fechaFinal.Month, 16).AddSeconds(-1);
                    }

                    break;
                case HistoryTabTypeView.Month:
                    // A month step moves the earlier bound back one month. The later bound becomes
                    // one second before what EndOfMonth returns for the new earlier bound.
                    this._fechaFinal = this._fechaFinal.AddMonths(-1);
                    this._fechaInicial = this._fechaFinal.EndOfMonth().AddSeconds(-1);
                    break;
                case HistoryTabTypeView.Trimestre:
                    // A quarter step moves both bounds by three months and keeps the span
                    // unchanged. The end moves from the day after it, so a month end stays a month
                    // end.
                    this._fechaFinal = this._fechaFinal.AddMonths(-3);
                    this._fechaInicial = this._fechaInicial.AddDays(1).AddMonths(-3).AddDays(-1);
                    break;
                case HistoryTabTypeView.Year:
                    // A year step moves the earlier bound back twelve months. The later bound
                    // becomes one second before EndOfYear of the new earlier bound.
                    this._fechaFinal = this._fechaFinal.AddMonths(-12);
                    this._fechaInicial = this._fechaFinal.EndOfYear().AddSeconds(-1);
                    break;
            }

            this.UpdateDatePicker();

            // The range text, calendar and chart reload only while one of the four step buttons
            // reports pressed, which means the command came from a click on one of them. Any other
            // way of invoking it only moves the pickers.
            if (this._historialProducto.btnNextt.IsPressed || this._historialProducto.btnBackk.IsPressed || this._historialProducto.btnNex.IsPressed || this._historialProducto.btnBack.IsPressed)
            {
                this._historialProducto.txtSelectedDate.Text = this.RangoFechas;
                this.RefreshCalendarSelection();
                this.RefreshHistorial();
            }
        }

        private void PrevCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void NexttCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            switch (this._typeView)
            {
                case HistoryTabTypeView.None:
                    break;
                case HistoryTabTypeView.Day:
                    break;
                case HistoryTabTypeView.Fortnight:
                    // Forward step: the 1st–15th moves to the 16th through the end of the same
                    // month; the 16th–end moves to the 1st–15th of the next month, which is why
                    // that month is built from AddMonths(1).
                    if (this._fechaFinal.Day == 1)
                    {
                        this._fechaFinal = new DateTime(this._fechaFinal.Year, this._fechaFinal.Month, 16);
                        this._fechaInicial = new DateTime(this._fechaFinal.Year, this._fechaFinal.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else
                    {
                        this._fechaFinal = new DateTime(this._fechaFinal.AddMonths(1).Year, this._fechaFinal.AddMonths(1).Month, 1);
                        this._fechaInicial = new DateTime(this._fechaFinal.Year, this._fechaFinal.Month, 16).AddSeconds(-1);
                    }

                    break;
                case HistoryTabTypeView.Month:
                    // A month step moves the earlier bound forward one month, with the later bound
                    // derived as in the backward step.
                    this._fechaFinal = this._fechaFinal.AddMonths(1);
                    this._fechaInicial = this._fechaFinal.EndOfMonth().AddSeconds(-1);
                    break;
                case HistoryTabTypeView.Trimestre:
                    this._fechaFinal = this._fechaFinal.AddMonths(3);
                    // A later bound on the 30th of September becomes the 1st of October, then the
                    // 1st of January, then the 31st of December. Adding three months directly
                    // would have stopped at the 30th of December.
                    this._fechaInicial = this._fechaInicial.AddDays(1).AddMonths(3).AddDays(-1);
                    break;
                case HistoryTabTypeView.Year:
                    this._fechaFinal = this._fechaFinal.AddMonths(12);
                    this._fechaInicial = this._fechaFinal.EndOfYear().AddSeconds(-1);
                    break;
            }

            this.UpdateDatePicker();

            if (this._historialProducto.btnNextt.IsPressed || this._historialProducto.btnBackk.IsPressed || this._historialProducto.btnNex.IsPressed || this._historialProducto.btnBack.IsPressed)
            {
                this._historialProducto.txtSelectedDate.Text = this.RangoFechas;
                this.RefreshCalendarSelection();
                this.RefreshHistorial();
            }
        }

        private void NexttCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        /// <summary>The update date picker.</summary>
        private void UpdateDatePicker()
        {
            // The later bound goes into the "inicio" picker and the earlier one into the "fin"
            // picker, matching what the fields actually hold.
            this._historialProducto.dtFechaInicio.SelectedDate = this._fechaInicial;
            this._historialProducto.dtFechaFin.SelectedDate = this._fechaFinal;
        }

        /// <summary>
        /// The selector informe ckecked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void SelectorInformeCkecked(object sender, RoutedEventArgs e)
        {
            var button = (ToggleButton)sender;
            var key = new ProductoRowKey();
            key.ProductoID = this._current.ProductoID;

            if (button != null)
            {
                // The two toggle buttons act as a radio pair. Checking one unchecks the other and
                // swaps which grid is visible.
                switch (button.Name)
                {
                    case "btnVentas":
                        this._historialProducto.btnVentas.IsChecked = true;
                        this._historialProducto.btnStock.IsChecked = false;

                        this._historialProducto.grdVentas.Visibility = Visibility.Visible;
                        this._historialProducto.grdStock.Visibility = Visibility.Hidden;
                        // The sales view offers the calendar and the employee filter; visual
                        // configuration applies only to stock.
                        this._historialProducto.btnOpenCalendar.Visibility = Visibility.Visible;
                        this._historialProducto.btnConfEmpleados.Visibility = Visibility.Visible;
                        this._historialProducto.btnConfVisual.Visibility = Visibility.Hidden;
                        // Fortnight and the second month button are enabled only for sales,
                        // because stock is computed only in the Year and Trimestre views.
                        this._historialProducto.btnFortnightView.IsEnabled = true;
                        this._historialProducto.btnMonthViewDos.IsEnabled = true;
                        this._historialMode = HistoryTabMode.Sales;
                        // The sales view reloads unless the product is the same and both bounds
                        // match the last sales request. _salesDateRange must already be set by
                        // an earlier RefreshHistorialData before this runs.
                        if ((this._salesDateRange.FechaInicial == this._fechaInicial && this._salesDateRange.FechaFinal == this._fechaFinal) && this._current.ProductoID == this._salesDateRange.EntityID.ProductoID)
                        {
                            return;
                        }

                        this.RefreshHistorial();
                        break;

                    case "btnStock":
                        this._historialProducto.btnVentas.IsChecked = false;
                        this._historialProducto.btnStock.IsChecked = true;

                        this._historialProducto.grdVentas.Visibility = Visibility.Hidden;
                        this._historialProducto.grdStock.Visibility = Visibility.Visible;
                        // Disabling these buttons keeps the stock view from being switched to a
                        // daily view, which RefreshHistorialData would leave undrawn.
                        this._historialProducto.btnFortnightView.IsEnabled = false;
                        this._historialProducto.btnMonthViewDos.IsEnabled = false;
                        this._historialProducto.btnConfEmpleados.Visibility = Visibility.Hidden;
                        this._historialProducto.btnConfVisual.Visibility = Visibility.Visible;
                        this._historialMode = HistoryTabMode.Stock;
                        // The first visit always loads, because _stockDateRange may be the object
                        // recorded by the first sales load and would match the current range.
                        if (this._firstTimeCom)
                        {
                            this.RefreshHistorial();
                        }
                        else
                        {
                            // After the first time, the stock view reloads if either bound
                            // differs from the last stock request or the product has changed.
                            if ((this._stockDateRange.FechaInicial != this._fechaInicial || this._stockDateRange.FechaFinal != this._fechaFinal) || this._current.ProductoID != this._stockDateRange.EntityID.ProductoID)
                            {
                                this.RefreshHistorial();
                            }
                        }

                        // From now on, the stock view reloads only when the range or product
                        // differs from the last stock request.
                        this._firstTimeCom = false;

                        break;
                }
            }
        }

        /// <summary>
        /// Callers pass the earlier bound as fechaInicial. Each calendar month the range touches
        /// gets one entry, queried over the whole month: the 10th of January to the 5th of March
        /// gives January, February and March, with January counted from its 1st.
        /// </summary>
        private List<VentasInforme> CreateDataByMonth(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            var informeItems = new List<VentasInforme>();

            var startFecha = fechaInicial.Date;
            // The end is the last millisecond of the final day, so a month starting on that day is
            // still included.
            var endFecha = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);
            var dateItem = new DateTime(startFecha.Year, startFecha.Month, 1);
            var lastDayOfTheMonth = dateItem.EndOfMonth();
            // Abbreviated month name and year in the current culture. RadChartAreaItemClick parses
            // this label back when a point has no data item.
            string monthFormat = "{0:MMM} {1:yyyy}";
            while (dateItem < endFecha)
            {
                informeItems.Add(new VentasInforme(TotalVentasMonth(productoID, empleadoID, dateItem, lastDayOfTheMonth), string.Format(monthFormat, dateItem, dateItem), dateItem));

                dateItem = dateItem.AddMonths(1);
                lastDayOfTheMonth = dateItem.EndOfMonth();
            }

            return informeItems;
        }

        private static decimal TotalVentasMonth(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            decimal totalVentas;

            try
            {
                // If the service call for a month throws, that month counts as 0 and the remaining
                // months are still built.
                totalVentas = Service.VentaHistory.GetTotalVentasProductoByProductoID(productoID, empleadoID, fechaInicial, fechaFinal);
            }
            catch (Exception)
            {
                totalVentas = 0;
            }

            return totalVentas;
        }

        /// <summary>
        /// One entry per day, each queried from midnight to the last millisecond, so the 1st to the
        /// 3rd gives three entries. Unlike the monthly version, a failing query is not caught here
        /// and ends the whole load.
        /// </summary>
        private static List<VentasInforme> CreateDataByDay(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            var informeItems = new List<VentasInforme>();

            var startFecha = fechaInicial.Date;
            var endFecha = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);

            var dateItem = startFecha;
            var dateItemFinal = dateItem.AddDays(1).AddMilliseconds(-1);

            // Day number followed by the full month name, in the current culture.
            string dayFormat = "{0:dd} {1:MMMM}";
            while (dateItem < endFecha)
            {
                informeItems.Add(new VentasInforme(TotalVentasDay(productoID, empleadoID, dateItem, dateItemFinal), string.Format(dayFormat, dateItem, dateItem), dateItem));

                dateItem = dateItem.AddDays(1);
                dateItemFinal = dateItem.AddDays(1).AddMilliseconds(-1);
            }

            return informeItems;
        }

        private static decimal TotalVentasDay(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            return Service.VentaHistory.GetTotalVentasProductoByProductoID(productoID, empleadoID, fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Uses the same monthly bucketing as CreateDataByMonth, but each month is valued in units
        /// sold instead of the sales total.
        /// </summary>
        private List<VentasInforme> CreateDataStockVentasByMonth(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            var informeItems = new List<VentasInforme>();

            var startFecha = fechaInicial.Date;
            var endFecha = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);
            var dateItem = new DateTime(startFecha.Year, startFecha.Month, 1);
            var lastDayOfTheMonth = dateItem.EndOfMonth();
            const string MonthFormat = "{0:MMM} {1:yyyy}";
            while (dateItem < endFecha)
            {
                informeItems.Add(new VentasInforme(this.TotalStockOutMonth(productoID, empleadoID, dateItem, lastDayOfTheMonth), string.Format(MonthFormat, dateItem, dateItem), dateItem));

                dateItem = dateItem.AddMonths(1);
                lastDayOfTheMonth = dateItem.EndOfMonth();
            }

            return informeItems;
        }

        private int TotalStockOutMonth(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            // Sums the sold quantity of every sale row returned. .Value requires each row's
            // quantity to be present.
            return Service.VentaHistory.GetVentasProductoByProductoID(productoID, empleadoID, fechaInicial, fechaFinal).Sum(vphd => vphd.CantidadVendida.Value);
        }

        /// <summary>
        /// Monthly purchased units, bucketed like the other monthly builders.
        /// </summary>
        private List<VentasInforme> CreateDataStockComprasByMonth(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            var informeItems = new List<VentasInforme>();

            var startFecha = fechaInicial.Date;
            var endFecha = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);
            var dateItem = new DateTime(startFecha.Year, startFecha.Month, 1);
            var lastDayOfTheMonth = dateItem.EndOfMonth();
            const string MonthFormat = "{0:MMM} {1:yyyy}";
            while (dateItem < endFecha)
            {
                informeItems.Add(new VentasInforme(this.TotalStockInMonth(productoID, empleadoID, dateItem, lastDayOfTheMonth), string.Format(MonthFormat, dateItem, dateItem), dateItem));

                dateItem = dateItem.AddMonths(1);
                lastDayOfTheMonth = dateItem.EndOfMonth();
            }

            return informeItems;
        }

        private int TotalStockInMonth(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            // Uses _current rather than the productoID argument. Purchases are gathered across
            // every supplier of the loaded product, with one key object reused for each supplier.
            var proovedoresByProduct = new ProductoRowKey { ProductoID = this._current.ProductoID };
            var lstProveedors = Service.Catalogo.GetProveedoresByProducto(proovedoresByProduct);
            var proveedorID = new ProveedorRowKey();
            var lstPedidos = new List<ProductosPedidosHistoryRow>();
            foreach (var proveedor in lstProveedors)
            {
                proveedorID.ProveedorID = proveedor.ProveedorID;
                var lst = Service.Compra.GetProductosPedidosByProveedorYFecha(proveedorID, fechaInicial, fechaFinal);
                // Order rows are matched to the product by exact, case-sensitive name equality,
                // not by id.
                lstPedidos.AddRange(lst.Where(pph => pph.Nombre.Equals(this._current.Nombre)));
            }

            // With no suppliers or no matching rows, the sum is 0.
            return lstPedidos.Sum(pedidos => pedidos.Cantidad.Value);
        }

        private List<VentasInforme> CreateDataStockConsumoByMonth(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            var informeItems = new List<VentasInforme>();

            var startFecha = fechaInicial.Date;
            var endFecha = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);
            var dateItem = new DateTime(startFecha.Year, startFecha.Month, 1);
            var lastDayOfTheMonth = dateItem.EndOfMonth();
            const string MonthFormat = "{0:MMM} {1:yyyy}";
            while (dateItem < endFecha)
            {
                informeItems.Add(new VentasInforme(this.TotalStockConsumoMonth(productoID, empleadoID, dateItem, lastDayOfTheMonth), string.Format(MonthFormat, dateItem, dateItem), dateItem));

                dateItem = dateItem.AddMonths(1);
                lastDayOfTheMonth = dateItem.EndOfMonth();
            }

            return informeItems;
        }

        private int TotalStockConsumoMonth(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<ConsumoProductoHistory> lstConsumos;
            // With an employee set, only that employee's consumption is fetched; otherwise null
            // requests everyone's.
            if (empleadoID.HasValue)
            {
                var empRowKey = new EmpleadoRowKey { EmpleadoID = empleadoID.Value };
                lstConsumos = Service.VentaHistory.GetConsumoProductoHistory(fechaInicial, fechaFinal, empRowKey);
            }
            else
            {
                lstConsumos = Service.VentaHistory.GetConsumoProductoHistory(fechaInicial, fechaFinal, null);
            }

            // Rows are filtered to the loaded product before summing, so a month without
            // consumption gives 0.
            return lstConsumos.Where(cph => cph.ProductoID == this._current.ProductoID).ToList().Sum(con => con.Cantidad);
        }

        /// <summary>
        /// The btn open calendar click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BtnOpenCalendarClick(object sender, RoutedEventArgs e)
        {
            // Toggles the calendar popup and closes the employee, general and export popups so
            // they do not stack.
            this._historialProducto.calendarPopup.IsOpen = !this._historialProducto.calendarPopup.IsOpen;

            if (this._historialProducto.confEmpleadosPopup.IsOpen)
            {
                this._historialProducto.confEmpleadosPopup.IsOpen = false;
            }

            if (this._historialProducto.confGeneralPopup.IsOpen)
            {
                this._historialProducto.confGeneralPopup.IsOpen = false;
            }

            if (this._historialProducto.exportPopup.IsOpen)
            {
                this._historialProducto.exportPopup.IsOpen = false;
            }

            // The calendar allows picking up to a year ahead and resets its selected date to today
            // each time this button is clicked.
            this._historialProducto.calendar.SelectableDateEnd = DateTime.Today.AddYears(1);
            this._historialProducto.calendar.SelectedDate = DateTime.Today;
        }

        private void BtnPopupCancelarClick(object sender, RoutedEventArgs e)
        {
            // Restores the bounds from the last accepted range text: the part before '-' is the
            // earlier bound and the part after is the later one. This undoes picker edits that
            // were never applied.
            var dates = this._historialProducto.txtSelectedDate.Text.Split('-');
            this._fechaInicial = Convert.ToDateTime(dates[1]);
            this._fechaFinal = Convert.ToDateTime(dates[0]);
            this.UpdateDatePicker();
            this.ResetPopup();
        }

        /// <summary>
        /// The btn popup aceptar click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BtnPopupAceptarClick(object sender, RoutedEventArgs e)
        {
            // The calendar tab and the advanced tab are applied separately. Only the advanced
            // branch closes the popup.
            if (this._historialProducto.tabCalendar.IsSelected)
            {
                this._historialProducto.radChart.DefaultView.ChartArea.EnableAnimations = true;
                // With nothing picked, the span depends on the view, always ending today: three
                // months back for Trimestre, twelve for Year, thirty days otherwise.
                if (this._historialProducto.calendar.SelectedDates.Count == 0)
                {
                    if (this._typeView == HistoryTabTypeView.Trimestre)
                    {
                        this._fechaInicial = DateTime.Today;
                        this._fechaFinal = DateTime.Today.AddMonths(-3);
                    }
                    else if (this._typeView == HistoryTabTypeView.Year)
                    {
                        this._fechaInicial = DateTime.Today;
                        this._fechaFinal = DateTime.Today.AddMonths(-12);
                    }
                    else
                    {
                        this._fechaInicial = DateTime.Today;
                        this._fechaFinal = this._fechaInicial.AddDays(-30);
                    }

                    this._selectedDates = null;
                }
                else
                {
                    // Sorting puts the earliest pick first. It becomes the earlier bound, and the
                    // last pick becomes the later bound.
                    var probabelFechas = new List<DateTime>();
                    probabelFechas.AddRange(this._historialProducto.calendar.SelectedDates);
                    probabelFechas.Sort();
                    this._selectedDates = probabelFechas;

                    this._fechaFinal = probabelFechas[0];
                    this._fechaInicial = probabelFechas[probabelFechas.Count - 1];

                    // The view follows how many days were picked, not their span. Thirty-two or
                    // more picked days chart by month, thirty-one or fewer by day, and the
                    // step-button labels stay as they were.
                    if (probabelFechas.Count > 31)
                    {
                        this._typeView = HistoryTabTypeView.Year;
                    }
                    else
                    {
                        this._typeView = HistoryTabTypeView.Month;
                    }
                }

                this._historialProducto.txtSelectedDate.Text = this.RangoFechas;
                this._historialProducto.dtFechaInicio.SelectedDate = this._fechaInicial;
                this._historialProducto.dtFechaFin.SelectedDate = this._fechaFinal;
                this.RefreshHistorial();
            }

            if (this._historialProducto.tabAdvance.IsSelected)
            {
                // The advanced tab takes the bounds from the pickers, redraws the calendar and
                // relabels the step buttons before reloading.
                this._historialProducto.txtSelectedDate.Text = this.RangoFechas;
                this.RefreshCalendarSelection();
                this.RefreshToolTipButtons();
                this.RefreshHistorial();
                this._historialProducto.calendarPopup.IsOpen = false;
            }
        }

        private void RefreshToolTipButtons()
        {
            // Copies the labels SetTypeView wrote on btnPrev/btnNext onto both visible pairs of
            // step buttons. Call it after SetTypeView, or the buttons keep the previous view's
            // names.
            this._historialProducto.btnBackk.Content = this._historialProducto.btnPrev.Text;
            this._historialProducto.btnBackk.ToolTip = this._historialProducto.btnPrev.ToolTip;
            this._historialProducto.btnNextt.Content = this._historialProducto.btnNext.Text;
            this._historialProducto.btnNextt.ToolTip = this._historialProducto.btnNext.ToolTip;
            this._historialProducto.btnBack.Content = this._historialProducto.btnPrev.Text;
            this._historialProducto.btnBack.ToolTip = this._historialProducto.btnPrev.ToolTip;
            this._historialProducto.btnNex.Content = this._historialProducto.btnNext.Text;
            this._historialProducto.btnNex.ToolTip = this._historialProducto.btnNext.ToolTip;
        }

        /// <summary>
        /// The refresh historial.
        /// </summary>
        private void RefreshHistorial()
        {
            // The product and bounds are snapshotted on the UI thread before queuing; the worker
            // compares the snapshot with the live fields to drop stale results. _current must be
            // loaded when this runs.
            var probableEntity = new ProductRefreshHistorialData { EntityID = new ProductoRowKey { ProductoID = this._current.ProductoID }, FechaInicial = this._fechaInicial, FechaFinal = this._fechaFinal };
            this._historialProducto.LoadingSmall.Visibility = Visibility.Visible;
            // The load runs on a thread-pool thread. If it throws, the spinner is hidden and the
            // previous chart stays as it was.
            ThreadPool.QueueUserWorkItem(refresHistTabData =>
            {
                try
                {
                    this.RefreshHistorialData(refresHistTabData as ProductRefreshHistorialData);
                }
                catch (Exception)
                {
                    this._historialProducto.LoadingSmall.Dispatch(load => load.Visibility = Visibility.Hidden);
                }
            }, probableEntity);
        }

        /// <summary>
        /// The refresh historial data.
        /// </summary>
        /// <param name="refresHistTabData">
        /// The refres hist tab data.
        /// </param>
        private void RefreshHistorialData(ProductRefreshHistorialData refresHistTabData)
        {
            // Runs off the UI thread, so every control change goes through Dispatch. The mode is
            // read live, not from the snapshot.
            switch (this._historialMode)
            {
                case HistoryTabMode.Sales:
                    // The request is recorded before any data is computed, so switching back to
                    // sales during the load treats this range as already requested.
                    this._salesDateRange = new ProductRefreshHistorialData() { EntityID = new ProductoRowKey { ProductoID = refresHistTabData.EntityID.ProductoID }, FechaInicial = refresHistTabData.FechaInicial, FechaFinal = refresHistTabData.FechaFinal };
                    // The first sales load also seeds the stock range, using the same object.
                    if (this._stockDateRange == null)
                    {
                        this._stockDateRange = this._salesDateRange;
                    }

                    List<VentasInforme> salesData;
                    // Year and Trimestre bucket by month; every other view buckets by day.
                    if (this._typeView == HistoryTabTypeView.Year || this._typeView == HistoryTabTypeView.Trimestre)
                    {
                        // Passes FechaFinal (the earlier bound) as the start and FechaInicial (the
                        // later bound) as the end.
                        salesData = this.CreateDataByMonth(refresHistTabData.EntityID.ProductoID, this._selectedEmpleado, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial);
                    }
                    else
                    {
                        salesData = CreateDataByDay(refresHistTabData.EntityID.ProductoID, this._selectedEmpleado, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial);
                    }

                    // Results are shown only if the bounds and product still match. Otherwise the
                    // method returns without hiding the spinner, leaving that to the newer
                    // request.
                    if (refresHistTabData.FechaInicial == this._fechaInicial && refresHistTabData.FechaFinal == this._fechaFinal && this._current != null && refresHistTabData.EntityID.ProductoID == this._current.ProductoID)
                    {
                        this._historialProducto.radChart.Dispatch(r => r.ItemsSource = salesData);
                        // The chart gets chronological order, while the list gets a reversed copy
                        // with the newest bucket first.
                        var listData = new List<VentasInforme>(salesData);
                        listData.Reverse();
                        this._historialProducto.lstResultadoVentas.Dispatch(r => r.ItemsSource = listData);
                    }
                    else
                    {
                        return;
                    }

                    break;

                case HistoryTabMode.Stock:
                    this._stockDateRange = new ProductRefreshHistorialData() { EntityID = new ProductoRowKey { ProductoID = refresHistTabData.EntityID.ProductoID }, FechaInicial = refresHistTabData.FechaInicial, FechaFinal = refresHistTabData.FechaFinal };

                    List<VentasInforme> stockData;
                    // Stock is charted only by month. In other views this leaves the switch without
                    // touching the stock charts.
                    if (this._typeView == HistoryTabTypeView.Year || this._typeView == HistoryTabTypeView.Trimestre)
                    {
                        // Units sold per month form the base stock chart; in any other view the
                        // break leaves the stock chart untouched.
                        stockData = this.CreateDataStockVentasByMonth(refresHistTabData.EntityID.ProductoID, this._selectedEmpleado, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial);
                    }
                    else
                    {
                        break;
                    }

                    // For stock, only the bounds are compared with the live fields before the data
                    // is assigned.
                    if (refresHistTabData.FechaInicial == this._fechaInicial && refresHistTabData.FechaFinal == this._fechaFinal)
                    {
                        this._historialProducto.radChartStock.Dispatch(r => r.ItemsSource = stockData);
                        this._historialProducto.radChartStock.Dispatch(r => r.ItemsSource = stockData);
                    }

                    if (this._isCompraSelected)
                        {
                            // Purchases per month are reversed and turned into points, with the
                            // total as Y and the month label as category.
                            stockData = this.CreateDataStockComprasByMonth(refresHistTabData.EntityID.ProductoID, this._selectedEmpleado, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial);
                        stockData.Reverse();
                            List<DataPoint> stockInSeries = stockData.Select(itemData => new DataPoint { YValue = (double)itemData.Total, XCategory = itemData.NombreMes }).ToList();
                        if (refresHistTabData.FechaInicial == this._fechaInicial && refresHistTabData.FechaFinal == this._fechaFinal)
                        {
                            this._historialProducto.radChartStock.Dispatch(
                                (rad, d) =>
                                    {
                                        // The series is rebuilt on the UI thread: cleared,
                                        // restyled and refilled from the passed points. Contains
                                        // keeps it from being added to the chart area twice.
                                        this._splineInSeries.Clear();
                                        this._splineInSeries.LegendLabel = "Compras";
                                        this._splineInSeries.Definition = new SplineSeriesDefinition();
                                        this._splineInSeries.Definition.Appearance.StrokeThickness = 1.5;
                                        this._splineInSeries.Definition.Appearance.Foreground = new SolidColorBrush(Colors.Black);
                                        this._splineInSeries.Definition.Appearance.PointMark.Shape = MarkerShape.Diamond;
                                        this._splineInSeries.Definition.Appearance.PointMark.Fill = new SolidColorBrush(Colors.Transparent);
                                        this._splineInSeries.AddRange(d);
                                        if (!rad.DefaultView.ChartArea.DataSeries.Contains(this._splineInSeries))
                                        {
                                            rad.DefaultView.ChartArea.DataSeries.Add(this._splineInSeries);
                                        }
                                    }, 
                                stockInSeries);
                        }
                    }

                    if (this._isConsumoSelected)
                    {
                        // Consumption follows the same steps with its own series and legend.
                        stockData = this.CreateDataStockConsumoByMonth(refresHistTabData.EntityID.ProductoID, this._selectedEmpleado, refresHistTabData.FechaFinal, refresHistTabData.FechaInicial);
                        stockData.Reverse();
                        List<DataPoint> stockConInSeries = stockData.Select(
                            itemData => new DataPoint { YValue = (double)itemData.Total, XCategory = itemData.NombreMes }).ToList();
                        if (refresHistTabData.FechaInicial == this._fechaInicial && refresHistTabData.FechaFinal == this._fechaFinal)
                        {
                            this._historialProducto.radChartStock.Dispatch(
                                (rad, d) =>
                                    {
                                        this._splineConsumoSeries.Clear();
                                        this._splineConsumoSeries.LegendLabel = "Consumo";
                                        this._splineConsumoSeries.Definition = new SplineSeriesDefinition();
                                        this._splineConsumoSeries.Definition.Appearance.StrokeThickness = 1.5;
                                        this._splineConsumoSeries.Definition.Appearance.Foreground = new SolidColorBrush(Colors.Black);
                                        this._splineConsumoSeries.Definition.Appearance.PointMark.Shape = MarkerShape.Diamond;
                                        this._splineConsumoSeries.Definition.Appearance.PointMark.Fill = new SolidColorBrush(Colors.Transparent);
                                        this._splineConsumoSeries.AddRange(d);
                                        if (!rad.DefaultView.ChartArea.DataSeries.Contains(this._splineConsumoSeries))
                                        {
                                            rad.DefaultView.ChartArea.DataSeries.Add(this._splineConsumoSeries);
                                        }
                                    }, 
                                stockConInSeries);
                        }
                    }

                    break;
            }

            // The spinner is hidden only when this request's bounds are still the current ones.
            if (refresHistTabData.FechaInicial == this._fechaInicial && refresHistTabData.FechaFinal == this._fechaFinal)
            {
                this._historialProducto.LoadingSmall.Dispatch(load => load.Visibility = Visibility.Hidden);
            }
        }

        private void BtnConfVisualClick(object sender, RoutedEventArgs e)
        {
            // Clicking while the popup is open just closes it, because ResetPopup closes all four
            // popups first.
            bool popupWasOpen = this._historialProducto.confVisualPopup.IsOpen;
            this.ResetPopup();

            if (popupWasOpen)
            {
                return;
            }

            // The checkboxes are reloaded from the saved flags, so edits made in a cancelled popup
            // are discarded.
            this._historialProducto.cbConsumo.IsChecked = this._isConsumoSelected;
            this._historialProducto.cbCompra.IsChecked = this._isCompraSelected;

            this._historialProducto.confVisualPopup.IsOpen = !this._historialProducto.confVisualPopup.IsOpen;
        }

        private void ResetPopup()
        {
            this._historialProducto.exportPopup.IsOpen = false;
            this._historialProducto.confVisualPopup.IsOpen = false;
            this._historialProducto.confGeneralPopup.IsOpen = false;
            this._historialProducto.calendarPopup.IsOpen = false;
        }

        private void BtnPopupConfVisualAceptarClick(object sender, RoutedEventArgs e)
        {
            this._historialProducto.radChart.DefaultView.ChartArea.EnableAnimations = true;
            this._historialProducto.confVisualPopup.IsOpen = false;

            // The flags change only when the checkbox states have values, and the consumption flag
            // is read only when the purchases box has one. The stock chart then reloads with the
            // new series choice.
            if (this._historialProducto.cbCompra.IsChecked.HasValue)
            {
                this._isCompraSelected = this._historialProducto.cbCompra.IsChecked.Value;
                if (this._historialProducto.cbConsumo.IsChecked.HasValue)
                {
                    this._isConsumoSelected = this._historialProducto.cbConsumo.IsChecked.Value;
                }
            }

            this.RefreshHistorial();
        }

        private void BtnConfEmpleadosClick(object sender, RoutedEventArgs e)
        {
            this._historialProducto.confEmpleadosPopup.IsOpen = !this._historialProducto.confEmpleadosPopup.IsOpen;

            if (this._historialProducto.confGeneralPopup.IsOpen)
            {
                this._historialProducto.confGeneralPopup.IsOpen = false;
            }

            if (this._historialProducto.calendarPopup.IsOpen)
            {
                this._historialProducto.calendarPopup.IsOpen = false;
            }

            var lstEmpleados = new List<EmpleadoRow>();
            var all = new EmpleadoRow { EmpleadoID = Guid.Empty, Nombre = "Todos" };
            lstEmpleados.Add(all);
            lstEmpleados.AddRange(TicketManager.Current.EmpleadoManager.View.Cast<EmpleadoRow>());
            this._historialProducto.lstEmpleados.ItemsSource = lstEmpleados;

            // Reselects the saved employee by id. With no filter set, nothing is selected.
            if (this._selectedEmpleado.HasValue)
            {
                foreach (var empleado in lstEmpleados)
                {
                    if (empleado.EmpleadoID.Equals(this._selectedEmpleado.Value))
                    {
                        this._historialProducto.lstEmpleados.SelectedItem = empleado;
                    }
                }
            }
        }

        private void BtnPopupConfEmpleadosCancelarClick(object sender, RoutedEventArgs e)
        {
            this._historialProducto.confEmpleadosPopup.IsOpen = false;
        }

        private void BtnPopupConfEmpleadosAceptarClick(object sender, RoutedEventArgs e)
        {
            this._historialProducto.radChart.DefaultView.ChartArea.EnableAnimations = true;
            this._historialProducto.confEmpleadosPopup.IsOpen = false;
            var empleadoSeleccionado = this._historialProducto.lstEmpleados.SelectedItem as EmpleadoRow;
            this._selectedEmpleado = empleadoSeleccionado != null && empleadoSeleccionado.Nombre != "Todos" ? empleadoSeleccionado.EmpleadoID : (Guid?)null;

            this.RefreshHistorial();
        }

        private void BtnExportClick(object sender, RoutedEventArgs e)
        {
            // Toggles the export popup and closes the employee, general and calendar popups.
            this._historialProducto.exportPopup.IsOpen = !this._historialProducto.exportPopup.IsOpen;

            if (this._historialProducto.confEmpleadosPopup.IsOpen)
            {
                this._historialProducto.confEmpleadosPopup.IsOpen = false;
            }

            if (this._historialProducto.confGeneralPopup.IsOpen)
            {
                this._historialProducto.confGeneralPopup.IsOpen = false;
            }

            if (this._historialProducto.calendarPopup.IsOpen)
            {
                this._historialProducto.calendarPopup.IsOpen = false;
            }
        }

        private void BtnPopupExportCancelarClick(object sender, RoutedEventArgs e)
        {
            this._historialProducto.exportPopup.IsOpen = false;
        }

        private void BtnPopupExportAceptarClick(object sender, RoutedEventArgs e)
        {
            this._historialProducto.exportPopup.IsOpen = false;
            if (MessageBoxPridaBex.Show(TextResources.QuestionExportNow, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
            {
                try
                {
                    // Exports the stock chart when the stock grid is visible, otherwise the sales
                    // chart.
                    bool appearanceVentas = true;
                    if (this._historialProducto.grdStock.Visibility == Visibility.Visible)
                    {
                        appearanceVentas = false;
                    }

                    var saveFileDialog = this.PrepareSaveDialog();
                    saveFileDialog.ShowDialog();
                    // The dialog result is not checked. A cancelled dialog leaves FileName empty,
                    // so nothing is written and no confirmation is shown.
                    var fileName = saveFileDialog.FileName;
                    if (fileName != string.Empty)
                    {
                        this.ExportTheFile(fileName, appearanceVentas);
                        MessageBoxPridaBex.Show(TextResources.InfoExportar, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception)
                {
                    // Any failure while preparing the dialog or writing the file shows the
                    // export-path warning.
                    MessageBoxPridaBex.Show(TextResources.ErrorRutaExportar, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void ExportTheFile(string fileName, bool isVentas)
        {
            // Image formats render at 96 dpi. XLSX and XPS use the chart's own exports, and any
            // other text falls back to PNG. A format must be selected in cmbFormato.
            switch (this._historialProducto.cmbFormato.SelectedItem.ToString())
            {
                case "PNG":
                    if (isVentas)
                    {
                        this._historialProducto.radChart.Save(fileName, 96, 96, new PngBitmapEncoder());
                    }
                    else
                    {
                        this._historialProducto.radChartStock.Save(fileName, 96, 96, new PngBitmapEncoder());
                    }

                    break;
                case "BMP":
                    if (!isVentas)
                    {
                        this._historialProducto.radChartStock.Save(fileName, 96, 96, new BmpBitmapEncoder());
                    }
                    else
                    {
                        this._historialProducto.radChart.Save(fileName, 96, 96, new BmpBitmapEncoder());
                    }

                    break;
                case "XLSX":
                    if (!isVentas)
                    {
                        this._historialProducto.radChartStock.ExportToExcelML(fileName);
                    }
                    else
                    {
                        this._historialProducto.radChart.ExportToExcelML(fileName);
                    }

                    break;
                case "XPS":
                    if (!isVentas)
                    {
                        this._historialProducto.radChartStock.ExportToXps(fileName);
                    }
                    else
                    {
                        this._historialProducto.radChart.ExportToXps(fileName);
                    }

                    break;
                default:
                    if (!isVentas)
                    {
                        this._historialProducto.radChartStock.Save(fileName, 96, 96, new PngBitmapEncoder());
                    }
                    else
                    {
                        this._historialProducto.radChart.Save(fileName, 96, 96, new PngBitmapEncoder());
                    }

                    break;
            }
        }

        /// <summary>
        /// The btn print historial click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BtnPrintHistorialClick(object sender, RoutedEventArgs e)
        {
            // Ventas checked prints sales, unchecked prints stock, and an indeterminate state
            // prints nothing.
            if (this._historialProducto.btnVentas.IsChecked != null && this._historialProducto.btnVentas.IsChecked.Value)
            {
                // Accordion index 0 prints the chart visual immediately without showing the
                // dialog. Any other index shows the dialog and, on acceptance, paginates the list
                // rows to the printable area.
                if (this._historialProducto.historialAccordionVentas.SelectedIndex == 0)
                {
                    var printDialog = new PrintDialog();
                    printDialog.PrintVisual(this._historialProducto.radChart, "Gráfica Historial de Ventas");
                }
                else
                {
                    var pd = new PrintDialog();

                    var result = pd.ShowDialog();
                    if (result == true)
                    {
                        var dataVentaPaginator = new TabularPaginator(this._historialProducto.lstResultadoVentas.Items.Cast<VentasInforme>().Cast<object>().ToList(), "Listado Historial de Ventas por Producto", true, new Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight));
                        pd.PrintDocument(dataVentaPaginator, "Listado Historial de Ventas");
                    }
                }
            }
            else if (this._historialProducto.btnVentas.IsChecked != null)
            {
                // Same split for stock: the chart at index 0, otherwise the paginated stock list.
                if (this._historialProducto.stockAccordion.SelectedIndex == 0)
                {
                    var printDialog = new PrintDialog();
                    printDialog.PrintVisual(this._historialProducto.radChartStock, "Gráfica Historial de Stock");
                }
                else
                {
                    var pd = new PrintDialog();
                    
                    var result = pd.ShowDialog();
                    if (result == true)
                    {
                        var dataVentaPaginator = new TabularPaginator(this._historialProducto.lstResultadoStock.Items.Cast<VentasInforme>().Cast<object>().ToList(), "Listado Historial de Stock por Producto", true, new Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight));
                        pd.PrintDocument(dataVentaPaginator, "Listado Historial de Stock");
                    }
                }
            }
        }

        /// <summary>
        /// The rad chart area item click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void RadChartAreaItemClick(object sender, ChartItemClickEventArgs e)
        {
            // Ignored in None and Month views. Anywhere else, a click narrows the range to the
            // clicked item's month and switches to daily buckets.
            if (this._typeView == HistoryTabTypeView.None || this._typeView == HistoryTabTypeView.Month)
            {
                return;
            }

            try
            {
                // Sales points carry a VentasInforme. Spline points built from DataPoints carry
                // only their category label, which is parsed back below.
                var dataItem = e.DataPoint.DataItem as VentasInforme;
                if (dataItem == null)
                {
                    var xCategory = e.DataPoint.XCategory;
                    int month = 0;
                    int indexYear = xCategory.IndexOf(" ");
                    // The year is the text after the first space. Convert.ToInt32 accepts the
                    // leading space that Substring keeps.
                    int year = Convert.ToInt32(xCategory.Substring(indexYear, xCategory.Length - indexYear));
                    // The month comes from a lowercase Spanish abbreviation. Any other text leaves
                    // month at 0, the DateTime constructor then throws, and the catch ignores the
                    // click.
                    switch (xCategory.Substring(0, indexYear))
                    {
                        case "ene":
                            month = 1;
                            break;
                        case "feb":
                            month = 2;
                            break;
                        case "mar":
                            month = 3;
                            break;
                        case "abr":
                            month = 4;
                            break;
                        case "may":
                            month = 5;
                            break;
                        case "jun":
                            month = 6;
                            break;
                        case "jul":
                            month = 7;
                            break;
                        case "ago":
                            month = 8;
                            break;
                        case "sep":
                            month = 9;
                            break;
                        case "oct":
                            month = 10;
                            break;
                        case "nov":
                            month = 11;
                            break;
                        case "dic":
                            month = 12;
                            break;
                    }

                    DateTime date = new DateTime(year, month, 1);
                    this._fechaInicial = date.EndOfMonth();
                    this._fechaFinal = date.StartOfMonth();
                }
                else
                {
                    // Whether from the item or the label, the range becomes that month's start
                    // through its end.
                    this._fechaInicial = dataItem.Fecha.EndOfMonth();
                    this._fechaFinal = dataItem.Fecha.StartOfMonth();
                }

                this._historialProducto.txtSelectedDate.Text = this.RangoFechas;
                // Month view is set directly before reloading, so the step-button labels are not
                // changed here.
                this._typeView = HistoryTabTypeView.Month;
                this.RefreshHistorial();
            }
            catch
            {
                return;
            }
        }

        private static void RadChartAreaItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            // C0 shows the value as current-culture currency with no decimals.
            tooltip.Content = string.Format("Total {0:C0}", e.DataPoint.YValue);
        }

        private void SetTypeView(HistoryTabTypeView value)
        {
            // Only the labels of btnPrev/btnNext change here; None and Day keep the previous
            // labels. RefreshToolTipButtons must then run to carry them to the visible step
            // buttons.
            this._typeView = value;

            switch (this._typeView)
            {
                case HistoryTabTypeView.None:
                    break;
                case HistoryTabTypeView.Day:
                    break;
                case HistoryTabTypeView.Fortnight:
                    this._historialProducto.btnPrev.Text = TextResources.QuinAnt;
                    this._historialProducto.btnPrev.ToolTip = TextResources.QuinAnt;
                    this._historialProducto.btnNext.Text = TextResources.QuinSig;
                    this._historialProducto.btnNext.ToolTip = TextResources.QuinSig;

                    break;
                case HistoryTabTypeView.Month:
                    this._historialProducto.btnPrev.Text = TextResources.MesAnt;
                    this._historialProducto.btnPrev.ToolTip = TextResources.MesAnt;
                    this._historialProducto.btnNext.Text = TextResources.MesSig;
                    this._historialProducto.btnNext.ToolTip = TextResources.MesSig;

                    break;
                case HistoryTabTypeView.Trimestre:
                    this._historialProducto.btnPrev.Text = TextResources.TriAnt;
                    this._historialProducto.btnPrev.ToolTip = TextResources.TriAnt;
                    this._historialProducto.btnNext.Text = TextResources.TriSig;
                    this._historialProducto.btnNext.ToolTip = TextResources.TriSig;

                    break;
                case HistoryTabTypeView.Year:
                    this._historialProducto.btnPrev.Text = TextResources.AñoAnt;
                    this._historialProducto.btnPrev.ToolTip = TextResources.AñoAnt;
                    this._historialProducto.btnNext.Text = TextResources.AñoSig;
                    this._historialProducto.btnNext.ToolTip = TextResources.AñoSig;

                    break;
            }
        }

        /// <summary>
        /// The cb activar generico click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void CbActivarGenericoClick(object sender, RoutedEventArgs e)
        {
            // An indeterminate state leaves the fields and stored values untouched.
            if (this._detailContent.cbActivarGenerico.IsChecked != null)
            {
                this._detailContent.txtPVPMin.IsEnabled = this._detailContent.cbActivarGenerico.
                    IsChecked.Value;
                this._detailContent.txtPVPMax.IsEnabled = this._detailContent.cbActivarGenerico.
                    IsChecked.Value;

                // Turning generic pricing on saves the flag at once and fills any missing limit
                // with the current price, saving it too. With price 12 and no limits, both the
                // minimum and maximum become 12.
                if (this._detailContent.cbActivarGenerico.IsChecked.Value)
                {
                    Service.Common.Update("Producto", "ActivarGenerico", true, "ProductoID", this._current.ProductoID);

                    if (this._current.PvpMax.HasValue)
                    {
                        this._detailContent.txtPVPMax.Value = this._current.PvpMax.Value;
                    }
                    else
                    {
                        this._detailContent.txtPVPMax.Value = this._current.Pvp;
                        this._current.PvpMax = this._current.Pvp;
                        Service.Common.Update("Producto", "PvpMax", this._current.Pvp, "ProductoID", this._current.ProductoID);
                    }

                    if (this._current.PvpMin.HasValue)
                    {
                        this._detailContent.txtPVPMin.Value = this._current.PvpMin.Value;
                    }
                    else
                    {
                        this._detailContent.txtPVPMin.Value = this._current.Pvp;
                        this._current.PvpMin = this._current.Pvp;
                        Service.Common.Update("Producto", "PvpMin", this._current.Pvp, "ProductoID", this._current.ProductoID);
                    }
                }
                else
                {
                    // Turning generic pricing off saves only the flag; the stored limits are kept
                    // for the next time it is turned on.
                    Service.Common.Update("Producto", "ActivarGenerico", false, "ProductoID", this._current.ProductoID);
                }
            }
        }

        /// <summary>
        /// The txt codigo got focus.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TxtCodigoGotFocus(object sender, RoutedEventArgs e)
        {
            // Remembers the code as it was before editing, so an emptied box can be restored.
            this._codigo = this._detailContent.txtCodigo.Text;
        }

        /// <summary>
        /// The txt codigo lost focus.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TxtCodigoLostFocus(object sender, RoutedEventArgs e)
        {

            // An empty code outside Add mode puts back the code captured on focus and returns to
            // View.
            if (string.IsNullOrEmpty(this._detailContent.txtCodigo.Text) && this.State != EditBaseControllerState.Add)
            {
                this._detailContent.txtCodigo.Text = this._codigo;
                this.ChangeState(EditBaseControllerState.View);
            }
            else if (this.State == EditBaseControllerState.Edit)
            {
                this.State = EditBaseControllerState.View;
            }
            else if (this.State == EditBaseControllerState.Add && !string.IsNullOrEmpty(this._detailContent.txtNombre.Text))
            {
                this._current.ProductoID = 0;
                this._codigo = null;
                this.DoInsert();
                this.ChangeState(EditBaseControllerState.View);
            }
        }

        protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
        {
            tableName = "producto";
            tableKeyName = "productoid";
            // Uses _keySaved, the id as loaded, so an update still finds the row while the edited
            // id differs from it.
            tableKeyValue = this._keySaved.ProductoID;
        }

        protected override IList OnExecSearch()
        {
            // Results are kept in _productos, which the price and ticket commands and
            // OnLocalizarRegistro depend on. The last three filters are always passed as null.
            this._productos = Service.Catalogo.SearchProducto(this._params.ProductoID, this._params.Marca, this._params.Nombre, this._params.Departamento, this._params.Categoria, this._params.Clase, null, null, null);
            return this._productos;
        }

        protected override void InitDataControls()
        {
            // DoUpdate compares its control argument against these same instances to pick its
            // checks.
            this.RegisterDataControl(this._detailContent.txtCodigo);
            this.RegisterDataControl(this._detailContent.txtNombre);
            this.RegisterDataControl(this._detailContent.txtPVP);
            this.RegisterDataControl(this._detailContent.txtStock);
            this.RegisterDataControl(this._detailContent.txtStockMin);
            this.RegisterDataControl(this._detailContent.txtStockMax);
            this.RegisterDataControl(this._detailContent.txtCoste);
            this.RegisterDataControl(this._detailContent.cbImpCompra);
            this.RegisterDataControl(this._detailContent.cbImpVenta);
            this.RegisterDataControl(this._detailContent.cbxActivo);
            this.RegisterDataControl(this._detailContent.fotoProducto);
            this.RegisterDataControl(this._detailContent.fotoProducto2);
            this.RegisterDataControl(this._detailContent.txtDescripcion);
            this.RegisterDataControl(this._detailContent.txtPuntos);
            this.RegisterDataControl(this._detailContent.chActivarPuntos);
            this.RegisterDataControl(this._detailContent.cbActivarComision);
            this.RegisterDataControl(this._detailContent.txtComision);
            this.RegisterDataControl(this._detailContent.txtDescuento);
            this.RegisterDataControl(this._detailContent.cbActivarGenerico);
            this.RegisterDataControl(this._detailContent.txtPVPMin);
            this.RegisterDataControl(this._detailContent.txtPVPMax);
            this.RegisterDataControl(this._detailContent.cbxInterno);
        }

        protected override void OnSearchCurrentChanged(object current)
        {
            // A null selection leaves the loaded product as it is.
            if (current == null)
            {
                return;
            }

            var sr = current as ProductoSearchResult;
            this._currentSearch = sr;
            // Loads the product first; the photo search text is then taken from the freshly loaded
            // name.
            this.RefreshCurrent(sr.ProductoID);
            this.ActualizaGoogleSearchText();
        }

        protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
        {
            dataResult = null;
            // Builds the data that OnRefreshCurrentAsync applies. It fetches suppliers for Key
            // and, only when the history tab exists, the sales series for the current bounds and
            // filter, using the same bucketing rule as RefreshHistorialData.
            if (current != null)
	        {
                ProductoDataAsync pda = new ProductoDataAsync();
                pda.LstProveedores = Service.Catalogo.GetProveedoresByProducto(this.Key);
                if (this._historialProducto != null)
	            {
		            if (this._typeView == HistoryTabTypeView.Year || this._typeView == HistoryTabTypeView.Trimestre)
                    {
                        this._tempVentasInforme = this.CreateDataByMonth(this._current.ProductoID, this._selectedEmpleado, this._fechaFinal, this._fechaInicial);
                    }
                    else
                    {
                        this._tempVentasInforme = CreateDataByDay(this._current.ProductoID, this._selectedEmpleado, this._fechaFinal, this._fechaInicial);
                    }

                    pda.LstVentasInforme = this._tempVentasInforme;
	            }

                dataResult = pda;
	        }
        }

        protected override bool DoInsert()
        {
            ProductoRowKey key = null;
            var isInserted = false;
            this._current.Nombre = this._current.Nombre.Trim();
            try
            {
                // AddProducto returns the new key through key, which is used only when the insert
                // succeeds.
                Service.Catalogo.AddProducto(this._current, out key);
                isInserted = true;
            }
            catch (PrimaryKeyConstraintException ex)
            {
                ProductoRow producto;
                ServicioRow servicio;
                BonoRow bono;

                // A failed insert clears _callService, so the next OnActivate discards the unsaved
                // row.
                this._callService = false;
                this.TranslateErrorMessageOnUpdate(ex);
                // Finds which product, service or bono already owns the typed code, read from the
                // code box as a whole number.
                Service.Catalogo.GetProductoOrServicioOrBono(Convert.ToInt64(this._detailContent.txtCodigo.Text), out producto, out servicio, out bono);

                #region Services reference

                if (producto != null)
                {
                    // A deleted product with that code can be restored instead. Clearing its
                    // deleted flag, refreshing the list and loading it counts as a successful
                    // insert.
                    if (producto.Eliminado)
                    {
                        var question = string.Format(TextResources.QuestionAddProductoCodigoErrorProducto, producto.Nombre);
                        var answer = MessageBoxPridaBex.Show(question, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        if (answer == System.Windows.MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Producto", "eliminado", 0, "productoID", producto.ProductoID);
                            this.Search();
                            this.RefreshCurrent(producto.ProductoID);
                            return true;
                        }
                        else
                        {
                            MessageBoxPridaBex.Show(string.Format("Se Generará un código automáticamente."), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        // When an active product holds the code, the user is told its id, the list
                        // is refreshed, and the code box is marked invalid and focused.
                        MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddProductoCodigoErrorProductoActual, producto.ProductoID), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.Search();
                    }

                    var codigoBind1 = this._detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(codigoBind1, new ValidationError(new ExceptionValidationRule(), codigoBind1, TextResources.ErrorEditCodigoProducto, null));
                    this._detailContent.txtCodigo.Focus();
                    return false;
                }

                // A service or bono holding the code only produces a message and a list refresh.
                // The code box is marked invalid below, and the method returns false.
                if (servicio != null)
                {
                    MessageBoxPridaBex.Show( string.Format(TextResources.QuestionAddServicioCodigoErrorServicioActual, servicio.ServicioID), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.Search();
                }
                else if (bono != null)
                {
                    MessageBoxPridaBex.Show( string.Format(TextResources.QuestionAddBonoCodigoErrorBonoActual, bono.BonoID), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.Search();
                }

                var codigoBind = this._detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                Validation.MarkInvalid(codigoBind, new ValidationError(new ExceptionValidationRule(), codigoBind, TextResources.ErrorEditCodigoProducto, ex));
                #endregion
            }
            catch (DuplicateMainNameConstraintException ex)
            {
                this._callService = false;
                this.TranslateErrorMessageOnUpdate(ex);
                var prod = Service.Catalogo.GetProductoByName(this._detailContent.txtNombre.Text);
                
                // A deleted product with the same name can be restored and loaded. Declining that
                // offer falls through to the invalid marking, while an active or unfound clash
                // shows a message first.
                if (prod != null && prod.Eliminado)
                {
                    var question = string.Format(TextResources.QuestionEditProductoNombreErrorProducto, prod.Nombre);
                    var answer = MessageBoxPridaBex.Show(question, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (answer == System.Windows.MessageBoxResult.Yes)
                    {
                        Service.Common.Update("Producto", "eliminado", 0, "productoID", prod.ProductoID);
                        this.Search();
                        this.RefreshCurrent(prod.ProductoID);
                        return true;
                    }
                }
                else
                {
                    MessageBoxPridaBex.Show(string.Format("Ya existe un producto llamada {0} registrado.", prod != null ? prod.Nombre : this._current.Nombre), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.Search();
                }

                // Unless a product was restored, the name box is marked invalid with the clashing
                // id (empty when none was found) and then cleared.
                var nombreBind1 = this._detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                Validation.MarkInvalid(nombreBind1, new ValidationError(new ExceptionValidationRule(), nombreBind1, string.Format(TextResources.ErrorEditNombreProducto, prod?.ProductoID), ex));
                this._detailContent.txtNombre.Clear();
            }

            if (isInserted)
            {
                // On success, the search filters are reset, the low-stock list is rebuilt, the new
                // id is stored in both _current and _keySaved, and the controls disabled during
                // Add are enabled again.
                this._params.Reset(true);
                NotificationHoyCache.BuildBajoStockList();
                this._current.ProductoID = key.ProductoID;
                this._keySaved.ProductoID = key.ProductoID;
                this._detailContent.grpClasificacion.IsEnabled = true;
                this._detailContent.cbActivarComision.IsEnabled = true;
                this._detailContent.cbActivarGenerico.IsEnabled = true;
                this._detailContent.chActivarPuntos.IsEnabled = true;
                this._detailContent.fotoProducto.IsEnabled = true;
                this._detailContent.txtPVP.IsEnabled = true;
                this._detailContent.cbImpVenta.IsEnabled = true;
                this._detailContent.txtDescuento.IsEnabled = true;
                this._detailContent.txtCoste.IsEnabled = true;
                this._detailContent.cbImpCompra.IsEnabled = true;
                this._detailContent.txtStockMin.IsEnabled = true;
                this._detailContent.txtStockMax.IsEnabled = true;
                this._detailContent.cbxActivo.IsEnabled = true;
                this._detailContent.tbiTarifas.IsEnabled = true;
                this._detailContent.tbiProveedor.IsEnabled = true;
                this._detailContent.tbiDescripcion.IsEnabled = true;
                this._detailContent.cbxInterno.IsEnabled = true;

                // The points and commission inputs follow their activation flags on the new row.
                this._detailContent.txtPuntos.IsEnabled = this._current.ActivarPuntos;
                this._detailContent.txtComision.IsEnabled = this._current.ActivarComision;
                this.EnableOnInsert(true);
                return true;
            }

            return false;
        }

        protected override void OnInitInsert()
        {
            // New rows start with fixed department, tax and brand ids, zeroed prices and stock,
            // active and not internal.
            this._current = new ProductoRow { DepartamentoID = Parameters.Default.Departamento, ImpuestoCompraID = 1, ImpuestoVentaID = 1, MarcaID = new Guid("330a3421-67e5-4ffa-aa91-1dadb5ef1108"), ActivarPuntos = false, Puntos = 0.0, ActivarComision = false, Comision = 0.0, ActivarGenerico = false };
            this._current.PvpMin = 0;
            this._current.PvpMax = 0;
            this._current.Stock = 0.0;
            this._current.StockMinimo = 0.0;
            this._current.StockMaximo = 0.0;
            this._current.Pvp = 0;
            this._current.Activo = true;
            this._current.UsoInterno = false;
            this._current.Eliminado = false;
            // _keySaved takes the new row's unset id until DoInsert stores the real one.
            this._keySaved.ProductoID = this._current.ProductoID;
            this._detailContent.DataContext = this._current;
            // The code box starts blank for the user to type the code; HasData also treats "0" as
            // no data.
            this._detailContent.txtCodigo.Text = string.Empty;
        }

        protected override void OnInitDelete()
        {
            // Any answer other than Yes cancels. After the delete, _current and the search
            // selection are cleared before the base class runs.
            if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionDeleteProducto, this._current.Nombre), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }

            Service.Catalogo.DeleteProducto(new ProductoRowKey { ProductoID = this._current.ProductoID });
            this._current = null;
            this._currentSearch = null;

            base.OnInitDelete();
        }

        protected override void OnStateChanged(EditBaseControllerStateChangedEventArgs e)
        {
            switch (this.State)
            {
                case EditBaseControllerState.Add:
                    // Add mode disables generic pricing and classification, selects the General
                    // tab and focuses the code box. EnableOnInsert(false) blocks the other tabs
                    // and the toolbar until DoInsert succeeds.
                    this._detailContent.cbActivarGenerico.IsEnabled = false;
                    this._detailContent.btCambiarClasificacion.IsEnabled = false;
                    this._detailContent.tbiGeneral.IsSelected = true;
                    this._detailContent.lstProveedores.ItemsSource = null;
                    this._detailContent.tbiGeneral.Focus();
                    this._detailContent.txtCodigo.Focus();
                    this.EnableOnInsert(false);
                    break;

                case EditBaseControllerState.Search:
                    break;
                case EditBaseControllerState.Edit:
                    break;
                case EditBaseControllerState.View:
                    break;
            }

            base.OnStateChanged(e);
        }

        private void EnableOnInsert(bool enabled)
        {
            this._detailContent.tbiDescripcion.IsEnabled = enabled;
            this._detailContent.tbiProveedor.IsEnabled = enabled;
            this._detailContent.tbiTarifas.IsEnabled = enabled;
            // The toolbar is toggled only when Content is a FormBase.
            var form = this.Content as FormBase;
            if (form != null)
            {
                form.toolMain.IsEnabled = enabled;
            }
        }

        protected override object OnLocalizarRegistro(IList view)
        {
            if (this._current != null)
            {
                // Finds the loaded product in the new results. view must be a
                // List<ProductoSearchResult>, and null is returned when no product matches.
                return (view as List<ProductoSearchResult>).FirstOrDefault(item => item.ProductoID == this._current.ProductoID);
            }

            return null;
        }

        protected override void OnTableKeyUpdated()
        {
            // Once the key has changed, later updates address the row by its new id.
            this._keySaved.ProductoID = this._current.ProductoID;
        }

        private void BtCambiarClasificacionClick(object sender, EventArgs e)
        {
            // The classification dialog works on _current. On acceptance, the product is reloaded
            // and the list refreshed.
            var result = new SelectorClasificacion(this._current, null, null).CustomShowDialog();

            if (result.HasValue && result.Value)
            {
                this.RefreshCurrent(this._current.ProductoID);
                this.Search();
            }
        }

        private void LstProveedoresMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedProveedor = this._detailContent.lstProveedores.SelectedItem as ProveedorRow;
            if (selectedProveedor != null)
            {
                // Opens the supplier screen, passing the supplier id under "proveedorID".
                var data = new Dictionary<string, object> { { "proveedorID", selectedProveedor.ProveedorID } };
                PantallaController.Show(typeof(ProveedorController), data);
            }
        }

        private void RefreshCurrent(long productID)
        {
            // Spinners are shown for history and suppliers; OnRefreshCurrentAsync hides them
            // again.
            if (this._historialProducto != null)
            {
                this._historialProducto.LoadingSmall.Visibility = Visibility.Visible;
            }

            this._detailContent.panProveedor.Visibility = Visibility.Collapsed;
            this._detailContent.panProveedorLoading.Visibility = Visibility.Visible;

            this.Key = new ProductoRowKey { ProductoID = productID };

            try
            {
                // If GetProducto returns null, the screen stays as it was. If anything in this
                // method throws, a new search runs instead.
                this._current = Service.Catalogo.GetProducto(this.Key);

                if (this._current != null)
                {
                    this._keySaved.ProductoID = this._current.ProductoID;
                    this._callService = true;
                    // Without a stored photo, a placeholder bitmap encoded as BMP goes into Foto
                    // so the photo control shows an image. _currentHasPhoto stays false, which
                    // keeps EliminarImagen disabled.
                    if (this._current.Foto != null)
                    {
                        this._currentHasPhoto = true;
                        this._detailContent.fotoProducto.IsVisibleEliminarImagen = System.Windows.Visibility.Visible;
                        this._detailContent.fotoProducto2.IsVisibleEliminarImagen = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this._currentHasPhoto = false;
                        this._detailContent.fotoProducto.IsVisibleEliminarImagen = System.Windows.Visibility.Hidden;
                        this._detailContent.fotoProducto2.IsVisibleEliminarImagen = System.Windows.Visibility.Hidden;

                        var bmp = Pridabex.Windows.Properties.Resources.ProductoSinFoto;
                        var ms = new MemoryStream();
                        bmp.Save(ms, ImageFormat.Bmp);
                        this._current.Foto = ms.ToArray();
                    }

                    this._detailContent.DataContext = this._current;
                    this._detailContent.grpClasificacion.IsEnabled = true;
                    this._detailContent.cbActivarComision.IsEnabled = true;
                    this._detailContent.cbActivarGenerico.IsEnabled = true;
                    this._detailContent.chActivarPuntos.IsEnabled = true;
                    this._detailContent.fotoProducto.IsEnabled = true;
                    this._detailContent.txtPVP.IsEnabled = true;
                    this._detailContent.cbImpVenta.IsEnabled = true;
                    this._detailContent.txtDescuento.IsEnabled = true;
                    this._detailContent.txtCoste.IsEnabled = true;
                    this._detailContent.cbImpCompra.IsEnabled = true;
                    this._detailContent.txtStockMin.IsEnabled = true;
                    this._detailContent.txtStockMax.IsEnabled = true;
                    this._detailContent.cbxActivo.IsEnabled = true;
                    this._detailContent.tbiTarifas.IsEnabled = true;
                    this._detailContent.tbiProveedor.IsEnabled = true;
                    this._detailContent.tbiDescripcion.IsEnabled = true;
                    this._detailContent.btCambiarClasificacion.IsEnabled = true;
                    this._detailContent.cbxInterno.IsEnabled = true;

                    this._detailContent.LoadTarifas(this._current);

                    // Price limits, points and commission inputs follow the loaded product's
                    // activation flags.
                    this._detailContent.txtPVPMin.IsEnabled = this._current.ActivarGenerico;
                    this._detailContent.txtPVPMax.IsEnabled = this._current.ActivarGenerico;
                    this._detailContent.txtPuntos.IsEnabled = this._current.ActivarPuntos;
                    this._detailContent.txtComision.IsEnabled = this._current.ActivarComision;

                    this.EnableOnInsert(true);

                    this._detailContent.btnAddInfo.Visibility = Visibility.Collapsed;
                    ((FormBase)this.Content).grdMain.IsEnabled = true;

                    // A cost above the sale price is flagged on load but does not block anything.
                    if (this._detailContent.txtCoste.Value > this._detailContent.txtPVP.Value)
                    {
                        var precioCosteBi = this._detailContent.txtCoste.GetBindingExpression(TextBoxDecimal.ValueProperty);
                        Validation.MarkInvalid(precioCosteBi, new ValidationError(new ExceptionValidationRule(), precioCosteBi, TextResources.ErrorPrecioCoste, null));
                    }
                }
            }
            catch
            {
                this.Search();
            }
        }

        protected override void OnRefreshCurrentAsync(object data)
        {
            // Applies data built by OnSearchCurrentChangedAsync. Data of any other type skips the
            // list updates, but the panels below are still restored.
            ProductoDataAsync pda = data as ProductoDataAsync;

            if (pda != null)
            {
                this._detailContent.lstProveedores.ItemsSource = pda.LstProveedores;
                if (this._historialProducto != null)
                {
                    this._historialProducto.radChart.ItemsSource = pda.LstVentasInforme;
                    this._historialProducto.lstResultadoVentas.ItemsSource = pda.LstVentasInforme;
                }

                this._detailContent.tbIndexChanged = true;
            }

            if (this._historialProducto != null)
            {
                this._historialProducto.btnOpenCalendar.Visibility = Visibility.Visible;
                this._historialProducto.btnConfEmpleados.Visibility = Visibility.Visible;
                this._historialProducto.panHistorial.Visibility = Visibility.Visible;
                // The async data covers sales only, so a visible stock view reloads through
                // RefreshHistorial.
                if (this._historialProducto.grdStock.Visibility == Visibility.Visible)
                {
                    this.RefreshHistorial();
                }

                this._historialProducto.LoadingSmall.Visibility = Visibility.Hidden;
            }

            this._detailContent.panProveedor.Visibility = Visibility.Visible;
            this._detailContent.panProveedorLoading.Visibility = Visibility.Collapsed;
        }

        protected override bool ValidateCurrent(bool notificar)
        {
            // An empty name fails without running the base validation, because || short-circuits.
            // The message appears only in Add mode.
            if (string.IsNullOrEmpty(this._current.Nombre) || !base.ValidateCurrent(notificar))
            {
                if (this.State == EditBaseControllerState.Add && string.IsNullOrEmpty(this._current.Nombre))
                {
                    var nombreBind = this._detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(nombreBind, new ValidationError(new ExceptionValidationRule(), nombreBind, "Debe rellenar el nombre al menos.", new System.Exception()));
                    MessageBoxPridaBex.Show("¡Atención!\nEl campo nombre está vacío.", "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return false;
            }

            return true;
        }

        protected override bool DoUpdate(Control control)
        {
            #region Extra Validation
            // The checks below are keyed on which control changed; a false return rejects the
            // edit.
            if (control == this._detailContent.txtNombre)
            {
                this._detailContent.txtNombre.Text = this._detailContent.txtNombre.Text.Trim();
                if (this._detailContent.txtNombre.Text.Length < 1)
                {
                    MessageBoxPridaBex.Show("El nombre no puede estar vacío", "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // An emptied name is refused, and the stored name is read back into the box.
                    ProductoRowKey probableKey = new ProductoRowKey { ProductoID = this._current.ProductoID };
                    ProductoRow probableProducto = Service.Catalogo.GetProducto(probableKey);
                    this._detailContent.txtNombre.Text = probableProducto.Nombre;
                    return false;
                }
            }

            // The generic checkbox is saved by CbActivarGenericoClick, so this update path skips
            // it.
            if (control == this._detailContent.cbActivarGenerico)
            {
                return false;
            }

            if (control == this._detailContent.txtPVPMin)
            {
                // The minimum must lie between 0 and the price. With price 10, a minimum of 12 or
                // -1 is refused, and anything from 0 to 10 passes.
                if (this._detailContent.txtPVPMin.Value < 0 || this._detailContent.txtPVPMin.Value > this._detailContent.txtPVP.Value)
                {
                    var minimoBind = this._detailContent.txtPVPMin.GetBindingExpression(TextBoxDecimal.ValueProperty);
                    Validation.MarkInvalid(minimoBind, new ValidationError(new ExceptionValidationRule(), minimoBind, TextResources.ErrorPrecioMinimo, null));
                    return false;
                }
            }

            // The maximum must be at least the price; with price 10, a maximum of 8 is refused.
            if (control == this._detailContent.txtPVPMax && this._detailContent.txtPVPMax.Value < this._detailContent.txtPVP.Value)
            {
                var maximoBind = this._detailContent.txtPVPMax.GetBindingExpression(TextBoxDecimal.ValueProperty);
                Validation.MarkInvalid(maximoBind, new ValidationError(new ExceptionValidationRule(), maximoBind, TextResources.ErrorPrecioMaximo, null));
                return false;
            }

            if (control == this._detailContent.txtPVP)
            {
                // With generic pricing on, the price must lie within the minimum and maximum and
                // not fall below cost. With minimum 5, maximum 15 and cost 6, a price of 5.5 is
                // refused and 8 passes.
                if (this._detailContent.cbActivarGenerico.IsChecked.Value && (this._detailContent.txtPVP.Value < this._detailContent.txtPVPMin.Value || this._detailContent.txtPVP.Value > this._detailContent.txtPVPMax.Value || this._detailContent.txtPVP.Value < this._detailContent.txtCoste.Value))
                {
                    var precioVentaBi = this._detailContent.txtPVP.GetBindingExpression(TextBoxDecimal.ValueProperty);
                    Validation.MarkInvalid(precioVentaBi, new ValidationError(new ExceptionValidationRule(), precioVentaBi, TextResources.ErrorPrecioVenta, null));
                    return false;
                }
            }

            if (control == this._detailContent.txtCoste)
            {
                // For a non-internal product, a cost above the price is flagged but not returned,
                // so base.DoUpdate below still saves it.
                if (this._detailContent.cbxInterno.IsChecked != null && (!this._detailContent.cbxInterno.IsChecked.Value && this._detailContent.txtCoste.Value > this._detailContent.txtPVP.Value))
                {
                    var precioCosteBi = this._detailContent.txtCoste.GetBindingExpression(TextBoxDecimal.ValueProperty);
                    Validation.MarkInvalid(precioCosteBi, new ValidationError(new ExceptionValidationRule(), precioCosteBi, TextResources.ErrorPrecioCoste, null));
                }
            }

            // Marking the product internal while cost exceeds price also sets the stored cost to
            // the price, then saves the flag. In other cases the flag goes through base.DoUpdate.
            if (control == this._detailContent.cbxInterno && this._detailContent.txtCoste.Value > this._detailContent.txtPVP.Value)
            {
                Service.Common.Update("Producto", "coste", this._current.Pvp, "productoID", this._current.ProductoID);
                string pathColumnName = null;
                object valueToUpdate = null;

                pathColumnName = BindingOperations.GetBinding(control, ToggleButton.IsCheckedProperty).Path.Path;
                valueToUpdate = this._current.UsoInterno;

                return this.DoInternalUpdate(pathColumnName, valueToUpdate);
            }

            // Either photo control saves the same Foto bytes under its bound column.
            if (control == this._detailContent.fotoProducto || control == this._detailContent.fotoProducto2)
            {
                string pathColumnName = null;
                object valueToUpdate = null;

                pathColumnName = BindingOperations.GetBinding(control, Photo.ImageProperty).Path.Path;
                valueToUpdate = this._current.Foto;

                return this.DoInternalUpdate(pathColumnName, valueToUpdate);
            }

            if (control == this._detailContent.txtCodigo)
            {
                if (string.IsNullOrWhiteSpace(this._detailContent.txtCodigo.Text))
                {
                    MessageBoxPridaBex.Show(TextResources.ITEM_CODIGO_EMPTY, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                string pathColumnName = BindingOperations.GetBinding(control, TextBox.TextProperty).Path.Path;
                // The code box stands for ProductoID, so the new code is written as the product
                // id.
                object valueToUpdate = this._current.ProductoID;

                #region Try
                try
                {
                    this.DoInternalUpdate(pathColumnName, valueToUpdate);
                    return true;
                }
                catch (PrimaryKeyConstraintException)
                {
                    ProductoRow producto;
                    ServicioRow servicio;
                    BonoRow bono;
                    // On a key conflict, looks up what already owns the attempted id.
                    Service.Catalogo.GetProductoOrServicioOrBono(this._current.ProductoID, out producto, out servicio, out bono);

                    #region Services reference
                    if (producto != null)
                    {
                        // A deleted product owning the id may be restored and loaded instead; the
                        // code change itself still reports false.
                        if (producto.Eliminado)
                        {
                            var question = string.Format(TextResources.QuestionEditProductoCodigoErrorProducto, producto.Nombre);
                            var answer = MessageBoxPridaBex.Show(question, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                            if (answer == System.Windows.MessageBoxResult.Yes)
                            {
                                Service.Common.Update("Producto", "eliminado", 0, "productoID", producto.ProductoID);
                                this.Search();
                                this.RefreshCurrent(producto.ProductoID);
                                return false;
                            }
                        }

                        var codigoBind1 = this._detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                        Validation.MarkInvalid(codigoBind1, new ValidationError(new ExceptionValidationRule(), codigoBind1, null, null));
                        return false;
                    }

                    if (servicio != null)
                    {
                        // A deleted service owning the id may be restored on request. The code box
                        // stays invalid either way.
                        if (servicio.Eliminado)
                        {
                            var question = string.Format(TextResources.QuestionEditServicioCodigoErrorProducto, servicio.Nombre);
                            var answer = MessageBoxPridaBex.Show(question, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                            if (answer == System.Windows.MessageBoxResult.Yes)
                            {
                                Service.Common.Update("Servicio", "eliminado", 0, "servicioID", servicio.ServicioID);
                            }
                        }

                        var codigoBind1 = this._detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                        Validation.MarkInvalid(codigoBind1, new ValidationError(new ExceptionValidationRule(), codigoBind1, null, null));
                        return false;
                    }

                    // A deleted bono is handled the same way; an active bono falls through to the
                    // generic invalid marking.
                    if (bono != null && bono.Eliminado)
                    {
                        var question = string.Format(TextResources.QuestionEditBonoCodigoErrorProducto, bono.Nombre);
                        var answer = MessageBoxPridaBex.Show(question, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        if (bono.Eliminado)
                        {
                            if (answer == System.Windows.MessageBoxResult.Yes)
                            {
                                Service.Common.Update("Bono", "eliminado", 0, "bonoID", bono.BonoID);
                            }
                        }

                        var codigoBind1 = this._detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                        Validation.MarkInvalid(codigoBind1, new ValidationError(new ExceptionValidationRule(), codigoBind1, null, null));
                        return false;
                    }

                    #endregion
                    var codigoBind = this._detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(codigoBind, new ValidationError(new ExceptionValidationRule(), codigoBind, null, null));
                    return false;
                }
                catch (ConstraintException ex)
                {
                    // An "Item" message means tariffs block the change. Otherwise the item row is
                    // moved back from the attempted id to the saved one, and _current takes the
                    // saved id again.
                    if (ex.Message == "Item")
                    {
                        MessageBoxPridaBex.Show("No se ha podido cambiar el código porque tiene una tarifa asociada. Acceda a la sección de tarifa y elimine todas.", "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        Service.Common.Update("Item", "itemID", this._keySaved.ProductoID, "itemID", valueToUpdate);
                        this._current.ProductoID = this._keySaved.ProductoID;
                        MessageBoxPridaBex.Show("No se ha podido cambiar el código porque este servicio está asociado a un Bono o a un Presupuesto.", "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    var codigoBind1 = this._detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(codigoBind1, new ValidationError(new ExceptionValidationRule(), codigoBind1, null, null));

                    return false;
                }
                #endregion
            }
            #endregion

            if (control == this._detailContent.txtNombre)
            {
                this._detailContent.txtNombre.Text = this._detailContent.txtNombre.Text.Trim();
                string pathColumnName = BindingOperations.GetBinding(control, TextBox.TextProperty).Path.Path;
                object valueToUpdate = this._current.Nombre;
                #region Try
                try
                {
                    return this.DoInternalUpdate(pathColumnName, valueToUpdate);
                }
                catch (DuplicateMainNameConstraintException)
                {
                    // Handles a name clash as in DoInsert: a deleted product may be restored and
                    // loaded; otherwise the name box is marked invalid.
                    var prod = Service.Catalogo.GetProductoByName(this._detailContent.txtNombre.Text);
                    if (prod != null && prod.Eliminado)
                    {
                        var question = string.Format(TextResources.QuestionEditProductoNombreErrorProducto, prod.Nombre);
                        var answer = MessageBoxPridaBex.Show(question, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        if (answer == System.Windows.MessageBoxResult.Yes)
                        {
                            Service.Common.Update("Producto", "eliminado", 0, "productoID", prod.ProductoID);
                            this.Search();
                            this.RefreshCurrent(prod.ProductoID);
                        }

                        return false;
                    }
                    else
                    {
                        var nombreBind1 = this._detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
                        Validation.MarkInvalid(nombreBind1, new ValidationError(new ExceptionValidationRule(), nombreBind1, null, null));
                        return false;
                    }
                }
                #endregion
            }

            #region Stock Validation
            if (control == this._detailContent.txtStockMax)
            {
                // The minimum stock must not exceed the maximum. A refused value reloads the
                // product to discard the edit.
                if (this._current.StockMinimo > this._current.StockMaximo)
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorStockValues, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    var nombreBind1 = this._detailContent.txtStockMax.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(nombreBind1, new ValidationError(new ExceptionValidationRule(), nombreBind1, null, null));
                    this.RefreshCurrent(this._current.ProductoID);
                    return false;
                }
            }

            if (control == this._detailContent.txtStockMin)
            {
                // Same rule as the maximum check, triggered from the other field. A minimum of 10
                // with a maximum of 5 is refused from either box.
                if (this._current.StockMinimo > this._current.StockMaximo)
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorStockValues, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    var nombreBind1 = this._detailContent.txtStockMin.GetBindingExpression(TextBox.TextProperty);
                    Validation.MarkInvalid(nombreBind1, new ValidationError(new ExceptionValidationRule(), nombreBind1, null, null));
                    this.RefreshCurrent(this._current.ProductoID);
                    return false;
                }
            }
            #endregion

            // If the base update fails, a warning naming the product is shown. The method still
            // returns true.
            if (!base.DoUpdate(control))
            {
                MessageBoxPridaBex.Show(string.Format(TextResources.ProductoEliminadoEnterprise, this._current?.Nombre), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return true;
        }

        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);

            // Tariff controls are set from the parameters on start and again on each activation.
            this.CheckTarifasEnabled();
            
            this._backgroundWorkerComision = new BackgroundWorker { WorkerSupportsCancellation = true };
            this._detailContent.btnAddInfo.Visibility = Visibility.Collapsed;
            // Marks the screen as having loaded normally, so the first OnActivate keeps _current.
            this._callService = true;
        }

        protected override void OnActivate(Dictionary<string, object> data)
        {
            // After a failed insert, the unsaved row is dropped and the tabs and toolbar are
            // enabled again.
            if (!this._callService)
            {
                this._current = null;
                this.EnableOnInsert(true);
            }
            this.Search();
            
            // A product with a non-zero id is reloaded. Otherwise the screen is emptied and its
            // main grid disabled.
            if (this._current != null && this._current.ProductoID != 0)
            {
                this.RefreshCurrent(this._current.ProductoID);
            }
            else
            {
                this._detailContent.DataContext = null;
                ((FormBase)this.Content).grdMain.IsEnabled = false;
            }
            
            // Reselects the last search result, which returns at once when there is none. Tariff
            // controls are checked on every activation, so a parameter change takes effect.
            this.OnSearchCurrentChanged(this._currentSearch);
            this.CheckTarifasEnabled();
            
            base.OnActivate(data);
            // Activation always ends in View state.
            this.ChangeState(EditBaseControllerState.View);
            this._detailContent.btnAddInfo.Visibility = Visibility.Collapsed;
        }

        private void CheckTarifasEnabled()
        {
            // TarifasActivas drives all twelve tariff controls. The "disabled" label is shown only
            // when tariffs are off.
            this._detailContent.lblTarifasDesactivadas.Visibility = Parameters.Default.TarifasActivas ? Visibility.Hidden : Visibility.Visible;
            this._detailContent.cbTarifa1.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.cbTarifa2.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.cbTarifa3.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.cbTarifa4.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.txtTarifa1.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.txtTarifa2.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.txtTarifa3.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.txtTarifa4.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.tbTarifa1.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.tbTarifa2.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.tbTarifa3.IsEnabled = Parameters.Default.TarifasActivas;
            this._detailContent.tbTarifa4.IsEnabled = Parameters.Default.TarifasActivas;
        }

        private void ActualizaGoogleSearchText()
        {
            // Passes the loaded product's name to the photo control's Search property.
            this._detailContent.fotoProducto.Search = this._current.Nombre;
        }

        private SaveFileDialog PrepareSaveDialog()
        {
            // The format "XLSX" gives the default extension "xlsx" and the filter "XLSX
            // File|*.xlsx".
            return new SaveFileDialog { DefaultExt = this._historialProducto.cmbFormato.SelectedItem.ToString().ToLower(), Filter = this.GetDefaulExt() };
        }

        private string GetDefaulExt()
        {
            return string.Format("{1} File|*.{0}", this._historialProducto.cmbFormato.SelectedItem.ToString().ToLower(), this._historialProducto.cmbFormato.SelectedItem);
        }

        public override bool IsDeleteAllowed
        {
            get
            {
                // Requires a saved product, so an unsaved new row with id 0 cannot be deleted.
                return base.IsDeleteAllowed && this._current != null && this._current.ProductoID != 0;
            }
        }

        private void EliminarImagenCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteImage, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
            {
                // Clears the stored photo by _keySaved and reloads, which brings back the
                // placeholder and disables this command.
                Service.Common.Update("Producto", "foto", null, "ProductoID", this._keySaved.ProductoID);
                this.RefreshCurrent(this.Current.ProductoID);
            }
        }

        private void EliminarImagenCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Checks _currentHasPhoto because Foto is also filled with the placeholder when no
            // photo is stored.
            e.CanExecute = ((this.Current != null) && (this.Current.Foto != null) && (this._currentHasPhoto));
        }

        private void modificarPrecioCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The bulk price dialog receives the current search filters. On acceptance, the list
            // and the product are reloaded.
            var modificarPrecio = new ModificarItem(ModificarItem.ItemType.Productos, this._params.ProductoID, this._params.Nombre, this._params.Departamento, this._params.Categoria, this._params.Clase);
            var result = modificarPrecio.CustomShowDialog();

            if (result.HasValue && result.Value)
            {
                this.Search();
                this.RefreshCurrent(this._current.ProductoID);
            }
        }

        private void modificarPrecioCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this._productos != null)
            {
                // Enabled only after a search has returned at least one product.
                e.CanExecute = this._productos.Count > 0;
                return;
            }

            e.CanExecute = false;
        }

        private static void verTicketCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is converted to an integer ticket id.
            var ticketCliente = new TicketCliente(new TicketRowKey { TicketID = Convert.ToInt32(e.Parameter) });
            ticketCliente.CustomShowDialog();
        }

        private void verTicketCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this._productos != null)
            {
                // Like the price command, this is enabled only while the last search returned
                // products.
                e.CanExecute = this._productos.Count > 0;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Carries what OnSearchCurrentChangedAsync builds to OnRefreshCurrentAsync: the suppliers,
        /// and the sales series when the history tab exists.
        /// </summary>
        internal class ProductoDataAsync
        {
            public List<ProveedorRow> LstProveedores;

            public List<VentasInforme> LstVentasInforme;
        }

        /// <summary>
        /// Snapshot of a history request's product key and bounds, compared with live state to
        /// discard stale results.
        /// </summary>
        private class ProductRefreshHistorialData : RefreshHistoralDataEntity<ProductoRowKey>
        {
        }
        #endregion
    }
}
