/*
 * Drives the reports screen: it lazily builds the Informes view, fills a two-level menu of report
 * groups and reports from an XML template, and routes the view's commands to handlers in this
 * controller. Choosing a group through GetReport lists its reports; choosing a report parses its
 * type, lays out the date controls that report needs and loads it through CargarReporte. Two date
 * ranges live in fields and are mirrored in four pickers whose change handlers check start against
 * end and then reload the report. The vuelve flag carries the previous menu step into
 * ShowReportControls to decide whether print and export buttons show, and printing paginates the
 * viewer's FlowDocument with a footer.
 */
namespace Pridabex.Windows.Controller
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Runtime;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Pridabex.Biz.Logging;
    using Pridabex.Windows.Helpers;
    using Pridabex.Windows.Input;
    using Pridabex.Windows.Source;
    using ixsaNex.Pridabex.Data.Entities;
    using Pridabex.Windows;
    using Pridabex.Windows.Localization;
    using Pridabex.Windows.Reports;
    using System.Xml.Serialization;
    using Application = System.Windows.Application;
    using Control = System.Windows.Controls.Control;

    internal partial class InformeController: BaseController
    {
        #region Atributos

        /// <summary>
        /// Backing field for Content; stays null until the first read of Content or Informes, which
        /// creates the view.
        /// </summary>
        private Informes _content;
        private string report = string.Empty;

        /// <summary>
        /// Main date range. _firstDay keeps the picker's value as chosen, while _lastDay is always
        /// stored through EndTheDay; UpdateDatePicker copies both back into the pickers.
        /// </summary>
        private DateTime _firstDay;
        private DateTime _lastDay;

        /// <summary>
        /// Second date range, edited through the "Dos" pickers, which ShowReportControls makes
        /// visible only for InformePrevisiones. Its handlers check it only against itself, never
        /// against the main range.
        /// </summary>
        private DateTime _firstDayPrev;
        private DateTime _lastDayPrev;

        /// <summary>
        /// Selected report; Null until a ReportItem is chosen in GetReportCommandHandler.
        /// ShowReportControls and PrintCommandHandler read it.
        /// </summary>
        private ReportType _reportType;
        private TypeView _typeView;
        /// <summary>
        /// Pagination settings, rebuilt each time the print dialog is confirmed in
        /// PrintCommandHandler.
        /// </summary>
        private PimpedPaginator.Definition _definition;
        private ReportRunData _currentReportData;

        private EmpresaRow empresa;
        private int datos;
        /// <summary>
        /// Which date range the shared FechasButtonsPopup was last opened for; set by the two mode
        /// buttons and reset to None whenever a single-range report is laid out.
        /// </summary>
        private PopupMode _popupMode;
        /// <summary>
        /// Report groups read by CargarMenu; also the ItemsSource of SampleList.
        /// </summary>
        private List<ReportGroup> reportGroup;
        /// <summary>
        /// True after a group was chosen, false after a report was opened. GetReportCommandHandler
        /// changes it only after calling ShowReportControls, so that method always sees the
        /// previous step's value.
        /// </summary>
        private bool vuelve;
        /// <summary>
        /// Set only while UpdateDatePicker writes the pickers, so the four SelectionChanged
        /// handlers return early instead of validating and reloading.
        /// </summary>
        private bool _updatingDatePicker;

        #endregion

        #region Constructor
        public InformeController()
        {
            this.LOG_NAME = NLogSources.Report;

            // Both ranges start as the last month up to the end of today.
            this._firstDay = DateTime.Today.AddMonths(-1);
            this._lastDay = DateTime.Today.EndTheDay();

            this._firstDayPrev = DateTime.Today.AddMonths(-1);
            this._lastDayPrev = DateTime.Today.EndTheDay();

            this.SetTypeView(TypeView.Month);

            this._reportType = ReportType.Null;

            // ShowReportControls reads Informes, which goes through Content, so the view and its
            // command bindings exist from here on; with vuelve still false it also hides the print
            // and export buttons.
            ShowReportControls(false);

            // Inicializar DatePicker
            this.Informes.dtFechaInicio.SelectedDate = this._firstDay;
            // Each handler is attached only after its picker got its first value, so that initial
            // assignment triggers no validation or report load; the same order is kept for all
            // four pickers.
            this.Informes.dtFechaInicio.SelectionChanged += DtFechaInicioSelectionChanged;
            this.Informes.dtFechaFin.SelectedDate = this._lastDay;
            this.Informes.dtFechaFin.SelectionChanged += DtFechaFinSelectionChanged;
            this.Informes.dtFechaInicioDos.SelectedDate = this._firstDayPrev;
            this.Informes.dtFechaInicioDos.SelectionChanged += DtFechaInicioDosSelectionChanged;
            this.Informes.dtFechaFinDos.SelectedDate = this._lastDayPrev;
            this.Informes.dtFechaFinDos.SelectionChanged += DtFechaFinDosSelectionChanged;

            // The two mode buttons and btnPopupAceptar all toggle the same popup; only the mode
            // buttons also record which range it applies to.
            this.Informes.btnCambiarModoFechaPrimero.Click += btnCambiarModoFecha_Click;
            this.Informes.btnCambiarModoFechasegundo.Click += btnCambiarModoFechaSegundo_Click;
            this.Informes.btnPopupAceptar.Click += btnPopupAceptar_Click;
           
            //su hamos 30 se suavisa pero tarda mas en dibujar y en ptros pcsde 40 ni parpadea
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(a =>
                    {
                        // The frame-rate override for every Timeline is posted to the dispatcher
                        // rather than run inline, and any exception from OverrideMetadata is
                        // swallowed so the constructor still finishes.
                        try
                        {
                            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = 20 });
                        }
                        catch (Exception)
                        {

                        }
                        // DispatcherOperationCallback must return an object; nothing reads it
                        // here.
                        return null;
                    }), null);
           
            CargaLoading(false);

            // CargarMenu fills the group list and then collapses toolMain2, which
            // ShowReportControls(false) above had made visible.
            CargarMenu();

        }

        /// <summary>
        /// Only opens or closes the date popup; unlike the two mode buttons it leaves _popupMode
        /// unchanged.
        /// </summary>
        void btnPopupAceptar_Click(object sender, RoutedEventArgs e)
        {
            if (Informes.FechasButtonsPopup.IsOpen)
			{
                Informes.FechasButtonsPopup.IsOpen = false;
                
				return;
			}

            Informes.FechasButtonsPopup.IsOpen = true;
        }

        void btnCambiarModoFechaSegundo_Click(object sender, RoutedEventArgs e)
		{
            // The mode is recorded even when the click closes the popup, so _popupMode reflects
            // the last button pressed, not whether the popup is open.
            _popupMode = PopupMode.SecondDate;

			if (Informes.FechasButtonsPopup.IsOpen)
			{
				Informes.FechasButtonsPopup.IsOpen = false;

				return;
			}
			Informes.FechasButtonsPopup.IsOpen = true;
		}

		void btnCambiarModoFecha_Click(object sender, RoutedEventArgs e)
		{
            // Same toggle as btnCambiarModoFechaSegundo_Click, but marks the main range.
            _popupMode = PopupMode.FirstDate;

			if (Informes.FechasButtonsPopup.IsOpen)
			{
				Informes.FechasButtonsPopup.IsOpen = false;

                return;
			}
			Informes.FechasButtonsPopup.IsOpen = true;
		}
        #endregion

        #region Propiedades

        public override Control Content
        {
            get
            {
                if (this._content == null)
                {
                    // _content is assigned before InitCommandBinding runs because that method
                    // reads Content for every binding; with the field already set those reads
                    // return this same view instead of building another one and recursing.
                    this._content = new Informes(this);
                    InitCommandBinding();
                }
                return this._content;
            }
        }

        /// <summary>
        /// Every read goes through Content, so the first use anywhere creates the view.
        /// </summary>
        public Informes Informes
        {
            get { return this.Content as Informes; }
        }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Handles a new start date for the main range. It returns early while UpdateDatePicker is
        /// writing, when the picker is cleared, or when the day is unchanged (time of day ignored),
        /// so only real changes reload the report.
        /// </summary>
        private void DtFechaInicioSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._updatingDatePicker)
            {
                return;
            }

            if (!this.Informes.dtFechaInicio.SelectedDate.HasValue)
                return;

            if (this._firstDay.Date == this.Informes.dtFechaInicio.SelectedDate.Value.Date)
                return;

            this._firstDay = (DateTime)this.Informes.dtFechaInicio.SelectedDate;

            // A start on or after the end is rejected: the picker and _firstDay are snapped to the
            // end's day, and the error is posted to the dispatcher so it shows after this handler;
            // CargarReporte below still runs with the corrected range.
            if (this._firstDay >= this._lastDay)
            {
                this.Informes.dtFechaInicio.SelectedDate = this.Informes.dtFechaFin.SelectedDate.Value;
                this._firstDay = this._lastDay.Date;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(a =>
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }), null);
            }

            CargarReporte();
        }

        /// <summary>
        /// Mirror of the start handler for the main end date; the picked day is stored through
        /// EndTheDay, the same way the constructor sets _lastDay.
        /// </summary>
        private void DtFechaFinSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._updatingDatePicker)
            {
                return;
            }

            if (!this.Informes.dtFechaFin.SelectedDate.HasValue)
                return;

            if (this._lastDay.Date == this.Informes.dtFechaFin.SelectedDate.Value.Date)
                return;

            this._lastDay = ((DateTime)this.Informes.dtFechaFin.SelectedDate).EndTheDay();

            // On an invalid range the end, not the start, is moved: it becomes the start's day
            // passed through EndTheDay, and the same ErrorFechaFinal message is posted.
            if (this._firstDay >= this._lastDay)
            {
                this.Informes.dtFechaFin.SelectedDate = this.Informes.dtFechaInicio.SelectedDate.Value;
                this._lastDay = this._firstDay.EndTheDay();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(a =>
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }), null);
            }
            
            CargarReporte();
        }

        /// <summary>
        /// Same checks as DtFechaInicioSelectionChanged, applied to the second range only;
        /// _firstDay and _lastDay are not consulted.
        /// </summary>
        private void DtFechaInicioDosSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._updatingDatePicker)
            {
                return;
            }

            if (!this.Informes.dtFechaInicioDos.SelectedDate.HasValue)
                return;

            if (this._firstDayPrev.Date == this.Informes.dtFechaInicioDos.SelectedDate.Value.Date)
                return;

            this._firstDayPrev = (DateTime)this.Informes.dtFechaInicioDos.SelectedDate;

            if (this._firstDayPrev >= this._lastDayPrev)
            {
                this.Informes.dtFechaInicioDos.SelectedDate = this.Informes.dtFechaFinDos.SelectedDate.Value;
                this._firstDayPrev = this._lastDayPrev.Date;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(a =>
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }), null);
            }

            CargarReporte();
        }

        /// <summary>
        /// Same checks as DtFechaFinSelectionChanged for the second range's end date.
        /// </summary>
        private void DtFechaFinDosSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._updatingDatePicker)
            {
                return;
            }

            if (!this.Informes.dtFechaFinDos.SelectedDate.HasValue)
                return;

            if (this._lastDayPrev.Date == this.Informes.dtFechaFinDos.SelectedDate.Value.Date)
                return;

            this._lastDayPrev = ((DateTime)this.Informes.dtFechaFinDos.SelectedDate).EndTheDay();

            if (this._firstDayPrev >= this._lastDayPrev)
            {
                this.Informes.dtFechaFinDos.SelectedDate = this.Informes.dtFechaInicioDos.SelectedDate.Value;
                this._lastDayPrev = this._firstDayPrev.EndTheDay();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(a =>
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }), null);
            }

            CargarReporte();
        }

        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);

            // Each activation returns the screen to the group list, hiding any report or report
            // list that was open.
            ShowRepotControsDos();
        }

        /// <summary>
        /// Copies the four range fields into the pickers. The flag makes the handlers skip the
        /// resulting SelectionChanged events, so this neither validates nor reloads; finally clears
        /// it even if a setter throws, otherwise every later date change would be ignored.
        /// </summary>
        private void UpdateDatePicker()
        {
            try
            {
                this._updatingDatePicker = true;

                this.Informes.dtFechaInicio.SelectedDate = this._firstDay;
                this.Informes.dtFechaFin.SelectedDate = this._lastDay;
                this.Informes.dtFechaInicioDos.SelectedDate = this._firstDayPrev;
                this.Informes.dtFechaFinDos.SelectedDate = this._lastDayPrev;
            }
            finally
            {
                this._updatingDatePicker = false;
            }
        }

        /// <summary>
        /// Top-level menu layout: only the group list is shown; the report list, date grid, report
        /// view and toolbar are collapsed, and the print and export buttons keep their state.
        /// </summary>
        private void ShowRepotControsDos()
        {
            this.Informes.listReportt.Visibility = Visibility.Collapsed;
            this.Informes.listReports.Visibility = Visibility.Visible;
            this.Informes.grdChooseDate.Visibility = Visibility.Collapsed;
            this.Informes.svInforme.Visibility = Visibility.Collapsed;
            this.Informes.docViewer.Visibility = Visibility.Collapsed;
            this.Informes.toolMain2.Visibility = Visibility.Collapsed;            
        }

        /// <summary>
        /// Lays out the screen for an opened report (show true) or for a group's report list (show
        /// false). The true branch depends on _reportType, so callers set it first.
        /// </summary>
        private void ShowReportControls(bool show)
        {
            if (show)
            {
                this.Informes.listReportt.Visibility = Visibility.Collapsed;

                // An empty stylesheet from ReportTypeToExcelXslt means the report has no Excel
                // export, so the button is hidden.
                string xslt = this.ReportTypeToExcelXslt(this._reportType);
                
                // Ver botón exportar a Excel
                if (string.IsNullOrEmpty(xslt))
                    this.Informes.btnExportToExcel.Visibility = Visibility.Hidden;
                else
                    this.Informes.btnExportToExcel.Visibility = Visibility.Visible;

                // The report type decides which date controls appear: none, both ranges with the
                // popup mode buttons, or the main range with period buttons.
                switch (this._reportType)
                {
                    //REPORTES SIN FECHAS
                    case ReportType.InventarioProductos:
                    case ReportType.InventarioProductosValorado:
                    case ReportType.InventarioProductosPorProveedor:
                    case ReportType.InventarioProductosMinStock:
                    case ReportType.InventarioProductosMinStockValorado:
                    case ReportType.BonosPendientes:
                    case ReportType.Impagos:
                        // Only the date grid is collapsed here; the period buttons and
                        // second-range controls keep whatever state an earlier report left.
                        this.Informes.grdChooseDate.Visibility = Visibility.Collapsed;
                        break;
                    //REPORTE 3 FECHAS
                    case ReportType.InformePrevisiones:
                        // InformePrevisiones is the only type that shows the second range and the
                        // two mode buttons, and it hides the period buttons.
                        this.Informes.grdChooseDate.Visibility = Visibility.Visible;
                        this.Informes.dtFechaInicioDos.Visibility = Visibility.Visible;
                        this.Informes.lbFechaInicialDos.Visibility = Visibility.Visible;
                        this.Informes.dtFechaFinDos.Visibility = Visibility.Visible;
                        this.Informes.lbFechaFinDos.Visibility = Visibility.Visible;
                        this.Informes.tabBotones.Visibility = Visibility.Hidden;
                        this.Informes.grdBotones.Visibility = Visibility.Hidden;

						this.Informes.btnCambiarModoFechaPrimero.Visibility = Visibility.Visible;
						this.Informes.btnCambiarModoFechasegundo.Visibility = Visibility.Visible;
                        this.Informes.tabDatePicker.Focus();
                        break;
                    // HistorialMovimientos gets the same layout as every type not listed above.
                    case ReportType.HistorialMovimientos:
                    default:
                        this.Informes.grdChooseDate.Visibility = Visibility.Visible;
                        this.Informes.tabBotones.Visibility = Visibility.Visible;
                        this.Informes.grdBotones.Visibility = Visibility.Visible;
                        this.Informes.dtFechaInicioDos.Visibility = Visibility.Collapsed;
                        this.Informes.lbFechaInicialDos.Visibility = Visibility.Collapsed;
                        this.Informes.dtFechaFinDos.Visibility = Visibility.Collapsed;
                        this.Informes.lbFechaFinDos.Visibility = Visibility.Collapsed;

                        this.Informes.DatePicker.Visibility = Visibility.Visible;
						this.Informes.btnCambiarModoFechaPrimero.Visibility = Visibility.Hidden;
						this.Informes.btnCambiarModoFechasegundo.Visibility = Visibility.Hidden;
                        // Reset so the popup carries no mode left over from InformePrevisiones.
                        this._popupMode = PopupMode.None;

                        // Without a valid license the year view button is disabled; this method
                        // never enables it again.
                        if (!Service.Licensing.IsValid())
                        {
                            this.Informes.btnYearView.IsEnabled = false;
                        }
                        
                        break;
                }

                this.Informes.svInforme.Visibility = Visibility.Visible;
                this.Informes.docViewer.Visibility = Visibility.Visible;
                this.Informes.toolMain2.Visibility = Visibility.Visible;
                
                // This check runs after the switch and the stylesheet check, so when vuelve is
                // true the print button is shown, and the export button only for reports with an
                // Excel stylesheet.
                if (vuelve == true)
                {
                    if (!string.IsNullOrEmpty(xslt))
                        this.Informes.btnExportToExcel.Visibility = Visibility.Visible;
                    this.Informes.btnPrint.Visibility = Visibility.Visible;
                }

            }
            else
            {
                // Report list layout: the item list is shown and the date grid and report view
                // collapsed, while toolMain2 stays visible.
                this.Informes.listReportt.Visibility = Visibility.Visible;
                this.Informes.grdChooseDate.Visibility = Visibility.Collapsed;
                this.Informes.svInforme.Visibility = Visibility.Collapsed;
                this.Informes.docViewer.Visibility = Visibility.Collapsed;
                this.Informes.toolMain2.Visibility = Visibility.Visible;
                
                // vuelve is false here when the constructor calls this or when the previous step
                // opened a report, so in those cases print and export are hidden; after a previous
                // group choice they keep their state.
                if (vuelve == false)
                {
                    this.Informes.btnExportToExcel.Visibility = Visibility.Hidden;
                    this.Informes.btnPrint.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Binds the view's routed commands to this controller's handlers; since the bindings sit
        /// on the Informes control, commands raised from inside it reach them. All but GetReport
        /// also get a CanExecute handler that controls their enabled state.
        /// </summary>
        private void InitCommandBinding()
        {
            CommandBinding GetReportCommandBinding = new CommandBinding(
                ReportCommands.GetReport,
                this.GetReportCommandHandler);
            this.Content.CommandBindings.Add(GetReportCommandBinding);

            CommandBinding PrintCommandBinding = new CommandBinding(
                ApplicationCommands.Print,
                this.PrintCommandHandler,
                this.PrintCanExecuteHandler);
            this.Content.CommandBindings.Add(PrintCommandBinding);

            CommandBinding GoBackCommandBinding = new CommandBinding(
                ReportCommands.GoBack,
                this.GoBackCommandHandler,
                this.GoBackCanExecuteHandler);
            this.Content.CommandBindings.Add(GoBackCommandBinding);

            CommandBinding DayViewCommandBinding = new CommandBinding(
                ReportCommands.DayView,
                this.DayViewCommandHandler,
                this.DayViewCanExecuteHandler);
            this.Content.CommandBindings.Add(DayViewCommandBinding);

            CommandBinding WeekViewCommandBinding = new CommandBinding(
                ReportCommands.WeekView,
                this.WeekViewCommandHandler,
                this.WeekViewCanExecuteHandler);
            this.Content.CommandBindings.Add(WeekViewCommandBinding);

            CommandBinding FortnightViewCommandBinding = new CommandBinding(
                ReportCommands.FortnightView,
                this.FortnightViewCommandHandler,
                this.FortnightViewCanExecuteHandler);
            this.Content.CommandBindings.Add(FortnightViewCommandBinding);

            CommandBinding MonthViewCommandBinding = new CommandBinding(
                ReportCommands.MonthView,
                this.MonthViewCommandHandler,
                this.MonthViewCanExecuteHandler);
            this.Content.CommandBindings.Add(MonthViewCommandBinding);

            CommandBinding TrimestreViewCommandBinding = new CommandBinding(
                ReportCommands.TrimestreView,
                this.TrimestreViewCommandHandler,
                this.TrimestreViewCanExecuteHandler);
            this.Content.CommandBindings.Add(TrimestreViewCommandBinding);

            CommandBinding YearViewCommandBinding = new CommandBinding(
                ReportCommands.YearView,
                this.YearViewCommandHandler,
                this.YearViewCanExecuteHandler);
            this.Content.CommandBindings.Add(YearViewCommandBinding);

            CommandBinding PrevCommandBinding = new CommandBinding(
                ReportCommands.Prev,
                this.PrevCommandHandler, this.PrevCanExecuteHandler);
            this.Content.CommandBindings.Add(PrevCommandBinding);

            CommandBinding NextCommandBinding = new CommandBinding(
                ReportCommands.Next,
                this.NextCommandHandler,
                this.NextCanExecuteHandler);
            this.Content.CommandBindings.Add(NextCommandBinding);

            CommandBinding ExportToExcelCommandBinding = new CommandBinding(
                ReportCommands.ExportToExcel,
                this.ExportToExcelCommandHandler,
                this.ExportToExcelCanExecuteHandler);
            this.Content.CommandBindings.Add(ExportToExcelCommandBinding);
        }
  
        /// <summary>
        /// Builds the group menu from the XML string Plantillas.Menu. Malformed XML makes
        /// Deserialize throw, which propagates out of the constructor.
        /// </summary>
        private void CargarMenu()
        {
            ReportsCollection collection = null;

            XmlSerializer serializer = new XmlSerializer(typeof(ReportsCollection));
            StringReader textReader = new StringReader(Plantillas.Menu);
            collection = (ReportsCollection)serializer.Deserialize(textReader);
            textReader.Close();

            // Each group is projected into a new ReportGroup carrying the four fields the menu
            // uses.
            reportGroup = collection.ReportGroup.Select(nodo => new ReportGroup
                {
                    Name = nodo.Name,
                    Descripcion = nodo.Descripcion,
                    Image = nodo.Image,
                    ReportItem = nodo.ReportItem
                }).ToList();

            // The list's selected value is the group Name, and the first group is preselected.
            this.Informes.SampleList.ItemsSource = reportGroup;
            this.Informes.SampleList.SelectedValuePath = "Name";
            this.Informes.SampleList.SelectedIndex = 0;

            this.Informes.toolMain2.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Manejador de comandos

        /// <summary>
        /// Handles both menu levels: the parameter is a ReportGroup when a group is chosen and a
        /// ReportItem when a report is chosen; any other parameter does nothing.
        /// </summary>
        private void GetReportCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {

            ReportGroup nodo = e.Parameter as ReportGroup;
            if (e.Parameter is ReportGroup)
            {
                // The group's items become the report list, with Report as the selected value and
                // the first item preselected.
                List<ReportItem> listDetails = nodo.ReportItem.Select(listado => new ReportItem
                    {
                        Report = listado.Report,
                        Description = listado.Description,
                        Title = listado.Title,
                        Image = listado.Image
                    }).ToList();

                this.Informes.SampleListt.ItemsSource = listDetails;
                this.Informes.SampleListt.SelectedValuePath = "Report";
                this.Informes.SampleListt.SelectedIndex = 0;

                this.Informes.listReports.Visibility = Visibility.Collapsed;

                // ShowReportControls runs before vuelve is set, so it still sees the value from
                // the previous step.
                this.ShowReportControls(false);
                vuelve = true;
            }
            else if (e.Parameter is ReportItem)
            {
                ReportItem item = e.Parameter as ReportItem;

                // item.Report must be the exact name of a ReportType member or Enum.Parse throws.
                // _reportType is set before ShowReportControls because its layout switch and Excel
                // check read it.
                this._reportType = (ReportType)Enum.Parse(typeof(ReportType), item.Report);

                this.Informes.listReportt.Visibility = Visibility.Collapsed;
                this.ShowReportControls(true);
                this.CargarReporte();
                // In a group-then-report sequence, ShowReportControls(true) above saw vuelve true
                // and showed print (and export if a stylesheet exists); resetting it here makes
                // the next group choice hide both.
                vuelve = false;
            }
            
        }

        private void PrintCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The PrintOnDefaultAndRevert scope, built from Parameters.Default.ImpresoraGeneral,
            // wraps the whole dialog loop and is disposed when it ends, whether the job printed or
            // the dialog was cancelled.
            using (new PrintOnDefaultAndRevert(Parameters.Default.ImpresoraGeneral))
            {
                System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
                printDialog.PrintTicket.PageOrientation = PageOrientation.Portrait;
                bool bPrintError;

                // The dialog reappears only when PrintDocument throws; a cancel leaves bPrintError
                // false and ends the loop, as does a successful print.
                do
                {
                    bPrintError = false;
                    if (printDialog.ShowDialog() == true)
                    {
                        FlowDocument printdoc = this.Informes.docViewer.Document;

                        //Send the doc to the document paginator
                        this._definition = new PimpedPaginator.Definition()
                        {
                            Margins = new Thickness(20)
                        };
                        // Pages get margins of 20, table headers repeated on each page, a header
                        // of zero height and a footer 20 high drawn by DoFooter; the paginator
                        // wraps the viewer's own FlowDocument.
                        this._definition.RepeatTableHeaders = true;
                        this._definition.HeaderHeight = 0;
                        this._definition.Header = new PimpedPaginator.DrawHeaderFooter(this.DoHeader);
                        this._definition.FooterHeight = 20;
                        this._definition.Footer = new PimpedPaginator.DrawHeaderFooter(this.DoFooter);
                        DocumentPaginator paginator =
                            new PimpedPaginator(
                            printdoc,
                            this._definition);
                        try
                        {
                            // The report type name becomes the print job description.
                            printDialog.PrintDocument(paginator, this._reportType.ToString());
                        }
                        catch
                        {
                            // Any exception is caught without logging and marks an error, so the
                            // dialog opens again and the user can change printer or settings and
                            // retry.
                            bPrintError = true;
                        }
                    }
                }
                while (bPrintError);
            }
        }
        #endregion
    }
}
