/*
 * Drives the report screen: it steps the selected period forward, decides when stepping forward is
 * allowed, builds report XML on a thread-pool thread and renders it as a FlowDocument, and exports
 * the current report to a spreadsheet file through an XSLT. NextCommandHandler moves either the
 * main range (_firstDay/_lastDay) or, in SecondDate popup mode, the comparison range
 * (_firstDayPrev/_lastDayPrev), then calls CargarReporte. CargarReporte stores a new ReportRunData
 * in _currentReportData and hands it to a worker. There GetReportData fills its XmlDocument
 * through a per-type loader, and the template from ReportTypeToDocumentXslt turns that into XAML
 * that is parsed on the UI thread. Each stage compares the run's RunOn with _currentReportData, so
 * a superseded run never changes the screen. Export reuses _currentReportData.Data with the
 * template from ReportTypeToExcelXslt, and it is gated by the datos count that GetReportData
 * resets.
 */
using ixsaNex.Pridabex.Biz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.IO;
using Pridabex.Windows.Source;
using ixsaNex.Pridabex.Data.Entities;
using System.Threading;

namespace Pridabex.Windows.Controller
{
    partial class InformeController : BaseController
    {
        #region NextCommand

        /// <summary>
        /// Moves the displayed period one step forward for the current view type and then reloads
        /// the report. _popupMode chooses which pair moves: in SecondDate mode only
        /// _firstDayPrev/_lastDayPrev change, and otherwise only _firstDay/_lastDay, so the two
        /// ranges step independently. The new last day is computed from the new first day in every
        /// case rather than shifted on its own. A view type without a case leaves both ranges
        /// untouched but still refreshes the picker and reloads. UpdateDatePicker runs before
        /// CargarReporte, whose worker reads the range fields later.
        /// </summary>
        private void NextCommandHandler(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            switch (_typeView)
            {
                case TypeView.Day:
                    if (_popupMode != PopupMode.SecondDate)
                    {
                        // Day view: the first day advances one day and the last day is recomputed
                        // from it through FinDia.
                        _firstDay = _firstDay.AddDays(1);
                        _lastDay = _firstDay.FinDia();
                    }
                    else
                    {
                        _firstDayPrev = _firstDayPrev.AddDays(1);
                        _lastDayPrev = _firstDayPrev.FinDia();
                    }
                    break;
                case TypeView.Week:
                    if (_popupMode != PopupMode.SecondDate)
                    {
                        // Week view: seven days are added to the current first day, and the end
                        // comes from FinSemana of the new first day followed by FinDia.
                        _firstDay = _firstDay.AddDays(7);
                        _lastDay = _firstDay.FinSemana().FinDia();
                    }
                    else
                    {
                        _firstDayPrev = _firstDayPrev.AddDays(7);
                        _lastDayPrev = _firstDayPrev.FinSemana().FinDia();
                    }
                    break;
                case TypeView.Fortnight:
                    if (_popupMode != PopupMode.SecondDate)
                    {
                        // Fortnights split each month at the 16th. A first day on the 1st moves to
                        // the 16th of the same month, and the last day comes from FinMes. Any
                        // other first day goes through PrimerDiaMes and AddMonths(1), and the last
                        // day is set to the 15th of the resulting month. Example: a first day on
                        // the 16th leads to a range that ends on the 15th of the next month. A
                        // first day on the 10th takes the same else branch.
                        if (_firstDay.Day == 1)
                        {
                            _firstDay = new DateTime(_firstDay.Year, _firstDay.Month, 16);
                            _lastDay = _firstDay.FinMes().FinDia();
                        }
                        else
                        {
                            _firstDay = _firstDay.PrimerDiaMes().AddMonths(1);
                            _lastDay = new DateTime(_firstDay.Year, _firstDay.Month, 15).FinDia();
                        }
                    }
                    else
                    {
                        // The comparison range follows the same fortnight rule, using only its own
                        // first day.
                        if (_firstDayPrev.Day == 1)
                        {
                            _firstDayPrev = new DateTime(_firstDayPrev.Year, _firstDayPrev.Month, 16);
                            _lastDayPrev = _firstDayPrev.FinMes().FinDia();
                        }
                        else
                        {
                            _firstDayPrev = _firstDayPrev.PrimerDiaMes().AddMonths(1);
                            _lastDayPrev = new DateTime(_firstDayPrev.Year, _firstDayPrev.Month, 15).FinDia();
                        }
                    }
                    break;
                case TypeView.Month:
                    if (_popupMode != PopupMode.SecondDate)
                    {
                        // AddMonths(1) keeps the day of the month where the target month has it
                        // and otherwise clamps to that month's last day. The end of the range is
                        // FinMes of the result, then FinDia.
                        _firstDay = _firstDay.AddMonths(1);
                        _lastDay = _firstDay.FinMes().FinDia();
                    }
                    else
                    {
                        _firstDayPrev = _firstDayPrev.AddMonths(1);
                        _lastDayPrev = _firstDayPrev.FinMes().FinDia();
                    }
                    break;
                case TypeView.Trimestre:
                    if (_popupMode != PopupMode.SecondDate)
                    {
                        // Quarter view adds three months to the first day, and the last day comes
                        // from the Trimestre helper applied to the new first day.
                        _firstDay = _firstDay.AddMonths(3);
                        _lastDay = _firstDay.Trimestre().FinDia();
                    }
                    else
                    {
                        _firstDayPrev = _firstDayPrev.AddMonths(3);
                        _lastDayPrev = _firstDayPrev.Trimestre().FinDia();
                    }
                    break;
                case TypeView.Year:
                    if (_popupMode != PopupMode.SecondDate)
                    {
                        // Year view passes the first day through PrimerDiaYear before adding one
                        // year, and the last day comes from Anoyal of that result.
                        _firstDay = _firstDay.PrimerDiaYear().AddYears(1);
                        _lastDay = _firstDay.Anoyal().FinDia();
                    }
                    else
                    {
                        _firstDayPrev = _firstDayPrev.PrimerDiaYear().AddYears(1);
                        _lastDayPrev = _firstDayPrev.Anoyal().FinDia();
                    }
                    break;
            }
            UpdateDatePicker();
            CargarReporte();
        }

        /// <summary>
        /// Decides whether the next-period command is enabled; in most views it is disabled while
        /// the shown period contains today. ReportType.Null, the four InventarioProductos variants
        /// listed here, BonosPendientes and Impagos never allow stepping, and PrevisionVentas
        /// always does. InventarioProductosPorProveedor is not in that list, so it falls to the
        /// default branch. InformePrevisiones checks whichever range _popupMode selects, as
        /// NextCommandHandler does.
        /// </summary>
        private void NextCanExecuteHandler(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            switch (_reportType)
            {
                case ReportType.Null:
                case ReportType.InventarioProductos:
                case ReportType.InventarioProductosValorado:
                case ReportType.InventarioProductosMinStock:
                case ReportType.InventarioProductosMinStockValorado:
                case ReportType.BonosPendientes:
                case ReportType.Impagos:
                    e.CanExecute = false;
                    break;
                case ReportType.PrevisionVentas:
                    e.CanExecute = true;
                    break;
                case ReportType.InformePrevisiones:
                    switch (this._typeView)
                    {

                        case TypeView.Day:
                            if (_popupMode != PopupMode.SecondDate)
                            {
                                // DateTime.Equals compares the full value, including the time of
                                // day, so this disables the command only when the first day is
                                // exactly midnight of today.
                                e.CanExecute = !_firstDay.Equals(DateTime.Today);
                            }
                            else
                            {
                                e.CanExecute = !_firstDayPrev.Equals(DateTime.Today);
                            }
                            break;
                        case TypeView.Week:
                        case TypeView.Fortnight:
                            if (_popupMode != PopupMode.SecondDate)
                            {
                                e.CanExecute = true;
                                // Walks the range one day at a time from the first day while the
                                // step is still before the last day. The command is disabled if
                                // any step equals today's midnight. Each step keeps the first
                                // day's time of day, so a match also needs the first day to sit at
                                // midnight.
                                for (int i = 0; _firstDay.AddDays(i) < _lastDay; i++)
                                {
                                    DateTime dayPevisual = _firstDay.AddDays(i);
                                    if (dayPevisual.Equals(DateTime.Today))
                                    {
                                        e.CanExecute = false;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                e.CanExecute = true;
                                // Same day-by-day scan, over the comparison range.
                                for (int i = 0; _firstDayPrev.AddDays(i) < _lastDayPrev; i++)
                                {
                                    DateTime dayPevisual = _firstDayPrev.AddDays(i);
                                    if (dayPevisual.Equals(DateTime.Today))
                                    {
                                        e.CanExecute = false;
                                        break;
                                    }
                                }
                            }
                            break;
                        case TypeView.Month:
                            if (_popupMode != PopupMode.SecondDate)
                            {
                                // Month view is disabled only while the first day falls in today's
                                // month and year, so earlier and later months stay enabled. Each
                                // branch ends with its own break, so no case falls through to the
                                // quarter check.
                                if (_firstDay.Month.Equals(DateTime.Today.Month) && _firstDay.Year.Equals(DateTime.Today.Year))
                                {
                                    e.CanExecute = false;
                                    break;
                                }
                                else
                                {
                                    e.CanExecute = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (_firstDayPrev.Month.Equals(DateTime.Today.Month) && _firstDayPrev.Year.Equals(DateTime.Today.Year))
                                {
                                    e.CanExecute = false;
                                    break;
                                }
                                else
                                {
                                    e.CanExecute = true;
                                    break;
                                }
                            }
                        case TypeView.Trimestre:
                            if (_popupMode != PopupMode.SecondDate)
                            {
                                // Quarter view stays disabled while today is earlier than two
                                // months after the first day. Example: for a first day on the 1st
                                // of a quarter's opening month, the command turns on from the 1st
                                // of its third month onward. A first day later than today also
                                // keeps it disabled.
                                if (DateTime.Today < _firstDay.AddMonths(2))
                                {
                                    e.CanExecute = false;
                                    break;
                                }
                                else
                                {
                                    e.CanExecute = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (DateTime.Today < _firstDayPrev.AddMonths(2))
                                {
                                    e.CanExecute = false;
                                    break;
                                }
                                else
                                {
                                    e.CanExecute = true;
                                    break;
                                }
                            }
                        case TypeView.Year:
                            if (_popupMode != PopupMode.SecondDate)
                            {
                                // Year view is disabled only while the first day's year equals the
                                // current year, so past and future years stay enabled.
                                e.CanExecute = (_firstDay.Year.Equals(DateTime.Today.Year)) ? false : true;
                            }
                            else
                            {
                                e.CanExecute = (_firstDayPrev.Year.Equals(DateTime.Today.Year)) ? false : true;
                            }
                            break;

                        default:
                            e.CanExecute = false;
                            break;
                    }
                    break;
                // Every other report type checks only the main range, whatever _popupMode is, with
                // the same per-view rules as above.
                default:
                    switch (_typeView)
                    {
                        case TypeView.Day:
                            e.CanExecute = !_firstDay.Equals(DateTime.Today);
                            break;
                        case TypeView.Week:
                        case TypeView.Fortnight:
                            e.CanExecute = true;
                            for (int i = 0; _firstDay.AddDays(i) < _lastDay; i++)
                            {
                                DateTime dayPevisual = _firstDay.AddDays(i);
                                if (dayPevisual.Equals(DateTime.Today))
                                {
                                    e.CanExecute = false;
                                    break;
                                }
                            }
                            break;
                        case TypeView.Month:
                            if (_firstDay.Month.Equals(DateTime.Today.Month) && _firstDay.Year.Equals(DateTime.Today.Year))
                            {
                                e.CanExecute = false;
                                break;
                            }
                            else
                            {
                                e.CanExecute = true;
                                break;
                            }
                        case TypeView.Trimestre:
                            if (DateTime.Today < _firstDay.AddMonths(2))
                            {
                                e.CanExecute = false;
                                break;
                            }
                            else
                            {
                                e.CanExecute = true;
                                break;
                            }
                        case TypeView.Year:
                            // The limit is the current calendar year.
                            e.CanExecute = !_firstDay.Year.Equals(DateTime.Today.Year);
                            break;
                        // View types without a case leave the command disabled.
                        default:
                            e.CanExecute = false;
                            break;
                    }
                    break;

            }
        }
        #endregion

        /// <summary>
        /// Exports the report held in _currentReportData by running its data XML through the
        /// spreadsheet XSLT and opening the output. It does nothing when there is no report or no
        /// template for its type. The output goes to a new randomly named file with an .xls
        /// extension in the user temp folder. Process.Start then hands that file to whatever
        /// program the system associates with the extension. A failure while parsing the template,
        /// transforming, writing or launching is shown in a message box instead of propagating.
        /// </summary>
        private void ExportToExcelCommandHandler(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (this._currentReportData == null) return;

            string xslt = this.ReportTypeToExcelXslt(this._currentReportData.Type);

            // An empty result means neither a custom file nor a built-in template exists for this
            // type.
            if (string.IsNullOrEmpty(xslt)) return;

            try
            {
                XmlDocument styleSheet = new XmlDocument();
                // Assigning InnerXml parses the template text, so malformed XSLT, including a
                // custom file from disk, throws here and ends in the catch below.
                styleSheet.InnerXml = xslt;

                // GetRandomFileName returns a name with its own random extension. ChangeExtension
                // replaces that with .xls before the name is joined to the temp path.
                string tempFileName = Path.GetRandomFileName();
                tempFileName = Path.ChangeExtension(tempFileName, ".xls");
                tempFileName = Path.Combine(Path.GetTempPath(), tempFileName);


                // Both parameters are added with an empty namespace URI, so the stylesheet reaches
                // them as unprefixed top-level parameters named current_date and current_datetime.
                XsltArgumentList args = new XsltArgumentList();
                args.AddParam("current_date", "", DateTime.Today);
                args.AddParam("current_datetime", "", DateTime.Now);


                using (StringWriter stringWriter = new StringWriter())
                {
                    // The inner using disposes the XmlTextWriter before the StringWriter is read,
                    // so all of the transform output is in the string by then.
                    using (XmlTextWriter xmlTW = new XmlTextWriter(stringWriter))
                    {
                        XslCompiledTransform xslCompiled = new XslCompiledTransform();
                        xslCompiled.Load(styleSheet);
                        // The run's XmlDocument is transformed exactly as its loader built it; it
                        // is not reloaded for export.
                        xslCompiled.Transform(this._currentReportData.Data, args, xmlTW);
                    }
                    File.WriteAllText(tempFileName, stringWriter.ToString());
                    // The file is opened only after it has been fully written. It is left in the
                    // temp folder afterwards.
                    System.Diagnostics.Process.Start(tempFileName);
                }

            }
            catch (Exception ex)
            {
                MessageBoxPridaBex.Show("Error en la generación del Excel." + Environment.NewLine + ex.Message, "Pridabex");
            }
        }

        private void ExportToExcelCanExecuteHandler(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Disabled is the default, so the early return below keeps the command off while no
            // report has been started.
            e.CanExecute = false;
            if (this._currentReportData == null) return;
            string xslt = this.ReportTypeToExcelXslt(this._currentReportData.Type);

            // WPF re-queries this often, and each query repeats the File.Exists check in
            // ReportTypeToExcelXslt. Export also needs datos above zero, so an empty result cannot
            // be exported.
            e.CanExecute = (!string.IsNullOrEmpty(xslt) && this.datos > 0);
        }

        /// <summary>
        /// Shows or hides the loading indicator. Hidden, unlike Collapsed, keeps the indicator's
        /// layout space while it is not shown.
        /// </summary>
        public void CargaLoading(bool visibility)
        {
            this.Informes.Loading.Visibility = visibility ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Starts loading the report for _reportType over the current ranges without blocking the
        /// UI thread. A fresh ReportRunData, stamped with DateTime.Now.Ticks, replaces
        /// _currentReportData first and serves as the identity of this run. Any earlier run still
        /// on a worker then finds that its RunOn no longer matches and throws its output away. The
        /// indicator is shown and both viewers are hidden until a UI-thread callback puts in the
        /// new document or reports an error.
        /// </summary>
        public void CargarReporte()
        {
            this._currentReportData = new ReportRunData { RunOn = DateTime.Now.Ticks, Type = this._reportType };

            CargaLoading(true);
            this.ShowReportControls(true);
            this.Informes.svInforme.Visibility = System.Windows.Visibility.Hidden;
            this.Informes.docViewer.Visibility = System.Windows.Visibility.Hidden;


            // Passing _currentReportData as the work-item state gives the worker this exact
            // instance, so rundata keeps pointing at this run even after a later call replaces the
            // field.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                ReportRunData rundata = o as ReportRunData;

                // GetReportData runs on the thread-pool thread, so the loaders and their service
                // calls stay off the UI thread.
                this.GetReportData(rundata);

                // This early check skips the transform for a run that is no longer current. The
                // same check is repeated inside each dispatched callback, because the field can
                // change again before that callback runs.
                if (this._currentReportData == null || rundata.RunOn != this._currentReportData.RunOn)
                {
                    //Ha cambiado el informe a generar antes de terminar el thread, cancelamos mostrar informe;
                    return;
                }

                // A non-empty ErrorMessage takes precedence over any data: the error is shown and
                // the report controls are hidden instead of a document being rendered.
                if (!string.IsNullOrEmpty(rundata.ErrorMessage))
                {
                    this.Content.Dispatch(() =>
                    {
                        // Rechecked on the UI thread so an error from an outdated run is never
                        // shown.
                        if (this._currentReportData == null || rundata.RunOn != this._currentReportData.RunOn) return;
                        this.CargaLoading(false);
                        MessageBoxPridaBex.Show(rundata.ErrorMessage, "Pridabex");
                        this.ShowReportControls(false);
                        return;
                    });
                }
                else
                {
                    // The XSLT transform and the string clean-up run on the worker thread. Only
                    // parsing the XAML is dispatched, because WPF elements such as FlowDocument
                    // belong to the thread that creates them and the viewer lives on the UI
                    // thread.
                    string xslt = ReportTypeToDocumentXslt(rundata.Type);
                    XmlDocument docXslt = new XmlDocument();

                    docXslt.InnerXml = xslt;

                    // With trace logging enabled, the complete data XML that the template receives
                    // is written to the log before transforming.
                    if (Log.IsTraceEnabled)
                    {
                        using (StringWriter writer = new StringWriter())
                        {
                            rundata.Data.Save(writer);
                            Log.Trace(writer.ToString());
                        }
                    }

                    using (StringWriter xmlWritter = new StringWriter())
                    {
                        using (XmlTextWriter xmlTW = new XmlTextWriter(xmlWritter))
                        {
                            XslCompiledTransform xslCompiled = new XslCompiledTransform();
                            xslCompiled.Load(docXslt);
                            xslCompiled.Transform(rundata.Data, xmlTW);
                        }
                        // Removing xmlns="" lets elements that the transform emitted with an empty
                        // namespace declaration inherit the default namespace of their ancestors
                        // instead of falling into no namespace, which XamlReader could not map to
                        // WPF types. Only that exact text is removed.
                        string documentXaml = xmlWritter.ToString().Replace("xmlns=\"\"", string.Empty);

                        this.Content.Dispatch(() =>
                        {

                            // This runs later on the UI thread. If _currentReportData was set to
                            // null or replaced by a newer run in the meantime, nothing on the
                            // screen is changed.
                            if (this._currentReportData == null || rundata.RunOn != this._currentReportData.RunOn) return;

                            // The XAML string is turned back into UTF-8 bytes for XamlReader.Load.
                            // Because of the as cast, the viewer gets a null document if the root
                            // element is not a FlowDocument.
                            using (MemoryStream streamGenerator = new MemoryStream(Encoding.UTF8.GetBytes(documentXaml)))
                            {
                                streamGenerator.Position = 0;
                                FlowDocument flowDoc = XamlReader.Load(streamGenerator) as FlowDocument;

                                this.Informes.docViewer.Document = flowDoc;
                            }
                            // The indicator is cleared only after the document has been assigned,
                            // so the loading state covers the whole parse.
                            this.CargaLoading(false);
                            this.ShowReportControls(true);
                            return;
                        });
                    }
                }
            }
            , this._currentReportData);
        }

        /// <summary>
        /// Fills data.Data for data.Type by calling the matching loader. Date-bounded loaders
        /// receive _firstDay and _lastDay, and InformePrevisiones also gets _firstDayPrev and
        /// _lastDayPrev. These fields are read when this method runs on the worker thread, not when
        /// CargarReporte was called. The stock, BonosPendientes and Impagos loaders take no dates
        /// at all.
        /// </summary>
        private void GetReportData(ReportRunData data)
        {
            // Each run gets a new XmlDocument and a zeroed datos count, so nodes and counts from an
            // earlier run are never mixed in. A report type with no case below leaves this document empty.
            datos = 0;
            data.Data = new XmlDocument();
            ReportType reportType = data.Type;
            #region Informes de ventas
            switch (reportType)
            {
                case ReportType.AperturaCaja:
                    this.LoadReportAperturaCaja(_firstDay, _lastDay, data);
                    break;
                case ReportType.ResumenCaja:
                    this.LoadReportResumenCajaXml(_firstDay, _lastDay, data);
                    break;
                case ReportType.Produccion:
                    this.LoadReportResumenProduccionXml(_firstDay, _lastDay, data);
                    break;
                case ReportType.Ventas:
                    this.LoadReportVentasXML(_firstDay, _lastDay, data);
                    break;
                case ReportType.EstadisticasVenta:
                    this.LoadReportEstadisticasVenta(_firstDay, _lastDay, data);
                    break;
                case ReportType.HistorialVentas:
                    this.LoadReportHistorialVentasXML(_firstDay, _lastDay, data);
                    break;
                case ReportType.HistorialVentasFamiliasYSubfamilias:
                    this.LoadReportHistorialVentasFamiliasYSubfamiliasXML(_firstDay, _lastDay, data);
                    break;
                case ReportType.HistorialVentasEmpleados:
                    this.LoadReportHistorialVentasEmpleadoXML(_firstDay, _lastDay, data);
                    break;
                case ReportType.HistorialVentasEmpleadosDesglosado:
                    this.LoadReportHistorialVentasEmpleadosDesglosadoXML(_firstDay, _lastDay, data);
                    break;
                case ReportType.HistorialVentasFamilias:
                    this.LoadReportHistorialVentasFamiliaXML(_firstDay, _lastDay, data);
                    break;
                case ReportType.HistorialMovimientos:
                    this.LoadReportHistorialMovimientosXml(_firstDay, _lastDay, data);
                    break;
                case ReportType.PrevisionVentas:
                    this.LoadReportPrevisionVentasXml(_firstDay, _lastDay, data);
                    break;
                case ReportType.TicketAgrupado:
                    this.LoadReportHistorialTicketsAgrupadoXml(_firstDay, _lastDay, data);
                    break;
                case ReportType.TicketExtenso:
                    this.LoadReportHistorialTicketsXml(_firstDay, _lastDay, data);
                    break;
                #endregion

                #region Stock
                // The plain and valued inventories share one loader. Only the template chosen in
                // ReportTypeToDocumentXslt tells them apart, and the same holds for the
                // minimum-stock pair.
                case ReportType.InventarioProductos:
                case ReportType.InventarioProductosValorado:
                    this.LoadReportStockProductos(data);
                    break;
                // Products by supplier has its own loader and its own document template.
                case ReportType.InventarioProductosPorProveedor:
                    this.LoadReportStockProductosProveedor(data);
                    break;
                case ReportType.InventarioProductosMinStock:
                case ReportType.InventarioProductosMinStockValorado:
                    this.LoadReportStockMinProductos(data);
                    break;
                case ReportType.BonosPendientes:
                    this.LoadReportBonosPendientes(data);
                    break;
                case ReportType.Impagos:
                    this.LoadReportImpagos(data);
                    break;
                #endregion

                #region Informes de RRHH
                case ReportType.ConsumoEmpleados:
                    this.LoadReportConsumoEmpleados(_firstDay, _lastDay, data);
                    break;
                case ReportType.ConsumoEmpleadosAgrupado:
                    this.LoadReportConsumoEmpleadosAgrupado(_firstDay, _lastDay, data);
                    break;
                case ReportType.InformeEmpleados:
                    this.LoadReportInformeEmpleadosXML(_firstDay, _lastDay, data);
                    break;
                case ReportType.InformeAsistencias:
                    this.LoadReportInformeAsistenciasXML(_firstDay, _lastDay, data);
                    break;
                case ReportType.InformePrevisiones:
                    // Only this loader receives the comparison range, which matches the popup
                    // handling in the two command handlers above.
                    this.LoadReportInformePrevisionesXML(_firstDay, _lastDay, _firstDayPrev, _lastDayPrev, data);
                    break;
                case ReportType.InformeVacaciones:
                    this.LoadReportInformeVacacionesXML(_firstDay, _lastDay, data);
                    break;
                #endregion

                #region Informes de Clientes
                case ReportType.RankingClientesVentas:
                    this.LoadReportRankingClientesVentas(_firstDay, _lastDay, data);
                    break;
                case ReportType.RankingClientesAsistencias:
                    this.LoadReportRankingClientesAsistencias(_firstDay, _lastDay, data);
                    break;
                case ReportType.MovimientosTarjeta:
                    this.LoadReportMovimientosTarjetas(_firstDay, _lastDay, data);
                    break;
                case ReportType.RankingClientesNuevos:
                    this.LoadReportRankingClientesNuevos(_firstDay, _lastDay, data);
                    break;
                case ReportType.ProcedenciaClientes:
                    this.LoadProcedenciaClientes(_firstDay, _lastDay, data);
                    break;
                case ReportType.ClienteNoPresentado:
                    this.LoadClienteNoPresentado(_firstDay, _lastDay, data);
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Maps a report type to the compiled-in XSLT that turns its data XML into FlowDocument
        /// XAML. Some template names differ from their type; for example, ResumenCaja uses
        /// EstadoCaja and PrevisionVentas uses PrevisionVenta. Types without a case, such as
        /// ReportType.Null, get an empty string.
        /// </summary>
        private string ReportTypeToDocumentXslt(ReportType type)
        {
            switch (type)
            {
                case ReportType.AperturaCaja:
                    return Pridabex.Windows.Reports.Plantillas.AperturaCaja;
                case ReportType.ResumenCaja:
                    return Pridabex.Windows.Reports.Plantillas.EstadoCaja;
                case ReportType.Produccion:
                    return Pridabex.Windows.Reports.Plantillas.Produccion;
                case ReportType.Ventas:
                    return Pridabex.Windows.Reports.Plantillas.Ventas;
                case ReportType.EstadisticasVenta:
                    return Pridabex.Windows.Reports.Plantillas.EstadisticasVenta;
                case ReportType.HistorialVentas:
                    return Pridabex.Windows.Reports.Plantillas.HistorialVentas;
                case ReportType.HistorialVentasFamiliasYSubfamilias:
                    return Pridabex.Windows.Reports.Plantillas.HistorialVentasFamiliasYSubfamilias;
                case ReportType.HistorialVentasEmpleados:
                    return Pridabex.Windows.Reports.Plantillas.HistorialVentasEmpleados;
                case ReportType.HistorialVentasEmpleadosDesglosado:
                    return Pridabex.Windows.Reports.Plantillas.HistorialVentasEmpleadosDesglosado;
                case ReportType.HistorialVentasFamilias:
                    return Pridabex.Windows.Reports.Plantillas.HistorialVentasFamilias;
                case ReportType.HistorialMovimientos:
                    return Pridabex.Windows.Reports.Plantillas.HistorialMovimientos;
                case ReportType.PrevisionVentas:
                    return Pridabex.Windows.Reports.Plantillas.PrevisionVenta;
                case ReportType.TicketAgrupado:
                    return Pridabex.Windows.Reports.Plantillas.TicketsAgrupados;
                case ReportType.TicketExtenso:
                    return Pridabex.Windows.Reports.Plantillas.TicketsExtenso;

                case ReportType.InventarioProductos:
                case ReportType.InventarioProductosMinStock:
                    return Pridabex.Windows.Reports.Plantillas.StockProductos;
                case ReportType.InventarioProductosValorado:
                case ReportType.InventarioProductosMinStockValorado:
                    return Pridabex.Windows.Reports.Plantillas.StockProductosValorado;
                case ReportType.InventarioProductosPorProveedor:
                    return Pridabex.Windows.Reports.Plantillas.StockProductosProveedor;
                case ReportType.BonosPendientes:
                    return Pridabex.Windows.Reports.Plantillas.BonosPendientes;
                case ReportType.Impagos:
                    return Pridabex.Windows.Reports.Plantillas.Impagos;

                case ReportType.ConsumoEmpleados:
                    return Pridabex.Windows.Reports.Plantillas.ConsumoEmpleados;
                case ReportType.ConsumoEmpleadosAgrupado:
                    return Pridabex.Windows.Reports.Plantillas.ConsumoEmpleadosAgrupado;
                case ReportType.InformeEmpleados:
                    return Pridabex.Windows.Reports.Plantillas.InformeEmpleados;
                case ReportType.InformeAsistencias:
                    return Pridabex.Windows.Reports.Plantillas.InformeAsistencias;
                case ReportType.InformePrevisiones:
                    return Pridabex.Windows.Reports.Plantillas.InformePrevisiones;
                case ReportType.InformeVacaciones:
                    return Pridabex.Windows.Reports.Plantillas.InformeVacaciones;

                case ReportType.RankingClientesVentas:
                    return Pridabex.Windows.Reports.Plantillas.RankingClientesVentas;
                case ReportType.RankingClientesAsistencias:
                    return Pridabex.Windows.Reports.Plantillas.RankingClientesAsistencias;
                case ReportType.MovimientosTarjeta:
                    return Pridabex.Windows.Reports.Plantillas.MovimientosTarjeta;
                case ReportType.RankingClientesNuevos:
                    return Pridabex.Windows.Reports.Plantillas.RankingClientesNuevos;
                case ReportType.ProcedenciaClientes:
                    return Pridabex.Windows.Reports.Plantillas.ProcedenciaClientes;
                case ReportType.ClienteNoPresentado:
                    return Pridabex.Windows.Reports.Plantillas.ClienteNoPresentado;

				default:

                    return string.Empty;
            }
        }
        /// <summary>
        /// Returns the spreadsheet XSLT for a type, and a file on disk takes priority over the
        /// compiled-in template. The path comes from the enum name; for ResumenCaja it is
        /// ReportsExcel\ResumenCaja.xslt under COMMON_APP_DATA_FOLDER. Types with no built-in case,
        /// such as Produccion, EstadisticasVenta, PrevisionVentas, ClienteNoPresentado and the
        /// inventory lists other than InventarioProductosPorProveedor, get an empty string, which
        /// disables export, unless such a file exists.
        /// </summary>
        private string ReportTypeToExcelXslt(ReportType type)
        {
            //Detectar si hay un custom
            string xsltPath = Path.Combine(ixsaNex.Pridabex.Biz.Consts.COMMON_APP_DATA_FOLDER, "ReportsExcel");
            xsltPath = Path.Combine(xsltPath, type.ToString() + ".xslt");

            if (File.Exists(xsltPath))
            {
                // The whole file is returned as text without any check here; parsing happens in
                // the export handler.
                return File.ReadAllText(xsltPath);
            }

            switch (type)
            {
                case ReportType.AperturaCaja:
                    return Pridabex.Windows.ReportsExcel.Plantillas.AperturaCaja;
                case ReportType.ResumenCaja:
                    return Pridabex.Windows.ReportsExcel.Plantillas.ResumenCaja;
                case ReportType.Ventas:
                    return Pridabex.Windows.ReportsExcel.Plantillas.Ventas;
                case ReportType.HistorialVentasFamiliasYSubfamilias:
                    return Pridabex.Windows.ReportsExcel.Plantillas.HistorialVentasFamiliasYSubfamilias;
                case ReportType.HistorialVentas:
                    return Pridabex.Windows.ReportsExcel.Plantillas.HistorialVentas;
                case ReportType.HistorialVentasEmpleados:
                    return Pridabex.Windows.ReportsExcel.Plantillas.HistorialVentasEmpleados;
                case ReportType.HistorialVentasEmpleadosDesglosado:
                    return Pridabex.Windows.ReportsExcel.Plantillas.HistorialVentasEmpleadosDesglosado;
                case ReportType.TicketAgrupado:
                    // Grouped tickets use the TicketExtensoAgrupado template.
                    return Pridabex.Windows.ReportsExcel.Plantillas.TicketExtensoAgrupado;
                case ReportType.TicketExtenso:
                    return Pridabex.Windows.ReportsExcel.Plantillas.TicketExtenso;
                case ReportType.InventarioProductosPorProveedor:
                    return Pridabex.Windows.ReportsExcel.Plantillas.InventarioProductosPorProveedor;
                case ReportType.Impagos:
                    return Pridabex.Windows.ReportsExcel.Plantillas.Impagos;
                case ReportType.ConsumoEmpleados:
                    return Pridabex.Windows.ReportsExcel.Plantillas.ConsumoEmpleados;
                case ReportType.ConsumoEmpleadosAgrupado:
                    return Pridabex.Windows.ReportsExcel.Plantillas.ConsumoEmpleadosAgrupado;
                case ReportType.InformeEmpleados:
                    return Pridabex.Windows.ReportsExcel.Plantillas.InformeEmpleados;
                case ReportType.RankingClientesVentas:
                    return Pridabex.Windows.ReportsExcel.Plantillas.RankingClientesVentas;
                case ReportType.RankingClientesAsistencias:
                    return Pridabex.Windows.ReportsExcel.Plantillas.RankingClientesAsistencias;
                case ReportType.MovimientosTarjeta:
                    return Pridabex.Windows.ReportsExcel.Plantillas.MovimientosTarjeta;
                case ReportType.RankingClientesNuevos:
                    return Pridabex.Windows.ReportsExcel.Plantillas.RankingClientesNuevos;
                case ReportType.ProcedenciaClientes:
                    return Pridabex.Windows.ReportsExcel.Plantillas.ProcedenciaClientes;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Renders a given data document with a given XSLT synchronously on the calling thread. It
        /// applies the same transform and xmlns="" clean-up as CargarReporte, but without the
        /// run-identity checks. It assigns the viewer's document, so it has to be called on the UI
        /// thread.
        /// </summary>
        public void MuestraReporte(XmlDocument docXml, XmlDocument docXslt)
        {
            if (Log.IsTraceEnabled)
            {
                using (StringWriter writer = new StringWriter())
                {
                    docXml.Save(writer);
                    Log.Trace(writer.ToString());
                }
            }

            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlTW = new XmlTextWriter(stringWriter);

            MemoryStream streamGenerator = new MemoryStream();
            XslCompiledTransform xslCompiled = new XslCompiledTransform();

            xslCompiled.Load(docXslt);
            xslCompiled.Transform(docXml, xmlTW);

            // LoadXml replaces the content of docXml, so after this call the caller's document
            // holds the XAML instead of the report data. The output must be well-formed XML with a
            // single root to load here.
            docXml.LoadXml(stringWriter.ToString().Replace("xmlns=\"\"", string.Empty));

            xmlTW.Close();
            // Save writes the XAML into the stream, which is rewound before XamlReader reads it.
            docXml.Save(streamGenerator);
            streamGenerator.Position = 0;
            FlowDocument flowDoc = XamlReader.Load(streamGenerator) as FlowDocument;

            this.Informes.docViewer.Document = flowDoc;
        }

        #region RRHH

        /// <summary>
        /// Builds the data for ClienteNoPresentado into data.Data in place. A Documento root holds
        /// Cabecera, with the title and Security.Current.Nombre, followed by Datos, with the range
        /// parameters and then the client list. The loader returns nothing, so the template sees
        /// whatever structure was built.
        /// </summary>
        void LoadClienteNoPresentado(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            #region XML génerico
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode RootNodeInf = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode nodo1 = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            // Documento is appended as the document element, so it is the root that templates
            // match against, and Cabecera and Datos sit under it in that order.
            data.Data.AppendChild(nodo1);

            #region Cabecera de Empresa VENTAS
            XmlNode nodeCabecera = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(nodeCabecera, "Clientes No Presentados", Pridabex.Windows.Source.Security.Current.Nombre);
            nodo1.AppendChild(nodeCabecera);
            #endregion

            #region Contenido
            XmlNode nodeContenido = data.Data.CreateElement("Datos");

            // The parameters are written into Datos before the list, so they come first among its
            // children.
            CreaParametros(nodeContenido, fechaInicial, fechaFinal);
            CreaListaClienteNoPresentado(nodeContenido, fechaInicial, fechaFinal);

            nodo1.AppendChild(nodeContenido);
            #endregion

            #endregion
        }

        /// <summary>
        /// Lists one Cliente element per agenda row in the range that has a client. A client with several
        /// appointments appears once for each of them. Returns true when at least one row was
        /// written.
        /// </summary>
        bool CreaListaClienteNoPresentado(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            // Fetches every agenda row between the two dates from the Centro service; the
            // filtering below looks only at whether a client is set.
            List<AgendaRow> agendaRows = Service.Centro.GetAgendaListDate(fechaInicial, fechaFinal);
            // Clientes is appended before the loop, so the template always finds the container,
            // even when it stays empty.
            XmlNode nodoClientes = AñadeElemento("Clientes", string.Empty, nodoAbuelo);
            int regs = 0;
            bool ret = false;

            foreach (AgendaRow agendaRow in agendaRows)
            {
                // Rows without a client are skipped. Each row costs one separate client lookup.
                if (!agendaRow.ClienteID.HasValue) continue;
                Cliente cliente = Service.Venta.GetCliente(new ClienteRowKey { ClienteID = agendaRow.ClienteID.Value });

                XmlNode nodeCliente = AñadeElemento("Cliente", string.Empty, nodoClientes);
                // Formatting through "{0}" uses the current culture's default date and time
                // pattern for FechaInicio.
                AñadeAtributo("Creacion", string.Format("{0}", agendaRow.FechaInicio), nodeCliente);
                // Nombre and Apellidos are joined with a space. Email and TelefonoMovil fall back
                // to empty strings so AñadeAtributo never receives null for them.
                AñadeAtributo("Nombre", cliente.Nombre + " " + cliente.Apellidos, nodeCliente);
                AñadeAtributo("Email", cliente.Email ?? "", nodeCliente);
                AñadeAtributo("Telefono", cliente.TelefonoMovil ?? "", nodeCliente);
                regs++;
            }

            if (regs > 0)
                ret = true;

            return ret;
        }
        #endregion

        #region Ranking Clientes
        /// <summary>
        /// Builds the data for ProcedenciaClientes with the same Documento, Cabecera and Datos
        /// layout. The full list of client origins is fetched with no date argument, then passed
        /// together with the date range to CreaProcedenciaClienteAgrupado, which writes the grouped
        /// content under Datos.
        /// </summary>
        void LoadProcedenciaClientes(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            #region XML génerico
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode RootNodeInf = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode nodo1 = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(nodo1);

            #region Cabecera de Empresa VENTAS
            XmlNode nodeCabecera = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(nodeCabecera, "Procedencia de Clientes", Pridabex.Windows.Source.Security.Current.Nombre);

            nodo1.AppendChild(nodeCabecera);
            #endregion

            #region Contenido
            XmlNode nodeContenido = data.Data.CreateElement("Datos");

            CreaParametros(nodeContenido, fechaInicial, fechaFinal);
            // ToList runs the origin query once, so the grouping method receives a fixed list.
            List<ClienteProcedenciaRow> procedencias = Service.Venta.GetClienteProcedencias().ToList();
            CreaProcedenciaClienteAgrupado(nodeContenido, fechaInicial, fechaFinal,procedencias);

            nodo1.AppendChild(nodeContenido);
            #endregion

            #endregion
        }



        #endregion

    }

}
