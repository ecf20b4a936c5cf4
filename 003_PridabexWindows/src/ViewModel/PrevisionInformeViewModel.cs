/*
 * Builds a sales summary report for one forecast entry (`_previsionRow`) over a date range and
 * shows it as a WPF `FlowDocument` that can be printed. The range lives in `_firstDay`/`_lastDay`.
 * The period commands rebuild it around `_diaDeReferencia`, and Next/Previous move it by one
 * period; every one of them ends by calling `CargarReporte`. `CargarReporte` runs a
 * `BackgroundWorker`. Its `DoWork` fills `_docXml` from `ForecastReport` queries and returns the
 * XSLT template, and the completed handler transforms that XML into XAML and parses it into
 * `Document`. Printing copies `Document` and writes the copy through an XPS writer sized to the
 * chosen printer's page.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;
using System.Xml;
using System.Xml.Xsl;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;
using Pridabex.Windows.Reports;
using Pridabex.Windows.Localization;


namespace Pridabex.Windows.ViewModel
{
    internal class PrevisionInformeViewModel : ViewModelBase
    {
        #region Enum
        /// <summary>
        /// Period length of the current view; the Next/Previous handlers and
        /// `NextCommandCanExecute` all switch on it to decide how far to move and when moving
        /// forward is allowed.
        /// </summary>
        private enum TypeView
        {
            Day,
            Week,
            Fortnight,
            Month,
            Trimestre,
            Year
        }
        #endregion

        #region Fields
        /// <summary>
        /// Start of the range passed to every report query. The period commands set it to midnight
        /// of the period's first day.
        /// </summary>
        private DateTime _firstDay;
        /// <summary>
        /// End of the range, kept as one second before the next period starts, so a day view runs
        /// from 00:00:00 to 23:59:59 of that day.
        /// </summary>
        private DateTime _lastDay;
        /// <summary>
        /// Set only in the constructor, from its end date. Switching view therefore always
        /// reselects the period that contains that date, not the period currently navigated to.
        /// </summary>
        private DateTime _diaDeReferencia;
        /// <summary>
        /// Starts as `Month` and is changed only by the six view commands.
        /// </summary>
        private TypeView _typeView;
        /// <summary>
        /// Shared between the two worker handlers: `DoWork` replaces and fills it, and the
        /// completed handler passes it to `MuestraReporte`, which overwrites it with the
        /// transformed XAML.
        /// </summary>
        private XmlDocument _docXml;

        /// <summary>
        /// One worker is reused for every load; `CargarReporte` cancels a busy run instead of
        /// starting a second one.
        /// </summary>
        private readonly BackgroundWorker _bckwrkLoadReport;
        private readonly PrevisionRow _previsionRow;

        private string _infoNext;
        private string _infoPrevious;

        private bool _isLoading;
        private bool _isReport;
        /// <summary>
        /// Set when a load is requested while a run is busy; the completed handler checks it first
        /// and starts the newer load in place of showing the old result.
        /// </summary>
        private bool _recargar;
        #endregion

        #region Constructors
        /// <summary>
        /// The view starts in `Month` mode with the given range used as is, without aligning it to
        /// month boundaries, and the first load starts immediately. Next/Previous in this mode keep
        /// `_firstDay`'s day of month until a view command realigns it.
        /// </summary>
        public PrevisionInformeViewModel(DateTime fechaInicial, DateTime fechaFinal, PrevisionRow pr)
        {
            _typeView = TypeView.Month;
            InfoPrevious = TextResources.MesAnt;
            InfoNext = TextResources.MesSig;

            _firstDay = fechaInicial;
            _lastDay = fechaFinal;
            _diaDeReferencia = fechaFinal;
            _previsionRow = pr;

            _bckwrkLoadReport = new BackgroundWorker { WorkerSupportsCancellation = true };
            _bckwrkLoadReport.DoWork += BckwrkLoadReportDoWork;
            _bckwrkLoadReport.RunWorkerCompleted += BckwrkLoadReportRunWorkerCompleted;

            CargarReporte();
        }
        #endregion

        #region Properties
        public FlowDocument Document
        {
            get { return _document; }
            set
            {
                _document = value;
                OnPropertyChanged("Document");
            }
        }
        /// <summary>
        /// Backing field for `Document`; `PrintVisibility` and the print command read it directly.
        /// </summary>
        FlowDocument _document;

        public Visibility LoadingVisibility
        {
            get { return _isLoading ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Returns a bool rather than a `Visibility`: true only when no load is running and a
        /// parsed document exists.
        /// </summary>
        public bool PrintVisibility
        {
            get { return !_isLoading && _document != null; }
        }

        /// <summary>
        /// False during a load and true after any completion, including one that ended in an error.
        /// </summary>
        public Visibility ReportVisibility
        {
            get { return _isReport ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string InfoNext
        {
            get { return _infoNext; }
            set
            {
                _infoNext = value;
                OnPropertyChanged("InfoNext");
            }
        }

        public string InfoPrevious
        {
            get { return _infoPrevious; }
            set
            {
                _infoPrevious = value;
                OnPropertyChanged("InfoPrevious");
            }
        }
        #endregion

        #region Methods

        #region Load
        /// <summary>
        /// Every navigation path ends here. The flags switch the view into its loading state before
        /// the worker starts, and the visibility notifications are raised so bindings pick up the
        /// new state at once.
        /// </summary>
        public void CargarReporte()
        {
            _isLoading = true;
            OnPropertyChanged("LoadingVisibility");

            _isReport = false;
            OnPropertyChanged("ReportVisibility");
            OnPropertyChanged("PrintVisibility");
            (_nextCommand as DelegateCommand)?.RaiseCanExecuteChanged();

            // CancelAsync only requests cancellation, and IsBusy stays true until DoWork returns.
            // A new run starts here only when no worker was running at that moment; otherwise the
            // completed handler starts it.
            if (_bckwrkLoadReport.IsBusy)
            {
                // The completed handler of the running job sees this flag and calls
                // `CargarReporte` again, which then finds the worker idle and starts the new
                // range.
                _recargar = true;
                _bckwrkLoadReport.CancelAsync();
            }

            if (!_bckwrkLoadReport.IsBusy)
                _bckwrkLoadReport.RunWorkerAsync();
        }

        /// <summary>
        /// Runs the data XML through the XSLT into a string, then reparses that string into
        /// `docXml`. Every `xmlns=""` is stripped first, because an empty default-namespace
        /// declaration would place that element in no namespace at all. The result is saved to a
        /// memory stream and parsed with `XamlReader`. If the root is not a `FlowDocument`, the
        /// `as` cast yields null, `Document` becomes null, and printing stays disabled.
        /// </summary>
        public void MuestraReporte(XmlDocument docXml, XmlDocument docXslt)
        {
            var sw = new StringWriter();
            var r = new XmlTextWriter(sw);
            var sr = new MemoryStream();

            var xslt = new XslCompiledTransform();
            xslt.Load(docXslt);
            xslt.Transform(docXml, r);

            // From here on `docXml` holds the transformed XAML, not the report data; the caller's
            // `_docXml` is rebuilt from scratch on the next load.
            docXml.LoadXml(sw.ToString().Replace("xmlns=\"\"", String.Empty));

            r.Close();

            docXml.Save(sr);
            // `Save` leaves the stream positioned at its end; without rewinding, `XamlReader`
            // would start reading at the end of the data.
            sr.Position = 0;
            var doc = XamlReader.Load(sr) as FlowDocument;

            Document = doc;
        }

        /// <summary>
        /// Copies the document's content through a XAML round trip of `TextRange`s, so the page
        /// size, padding and column width set below change only the copy and never the displayed
        /// `Document`.
        /// </summary>
        static void DoThePrint(FlowDocument document)
        {
            var stream = new MemoryStream();
            var source = new TextRange(document.ContentStart, document.ContentEnd);
            source.Save(stream, DataFormats.Xaml);
            stream.Position = 0;

            var documentCopy = new FlowDocument();
            var dest = new TextRange(documentCopy.ContentStart, documentCopy.ContentEnd);
            dest.Load(stream, DataFormats.Xaml);


            // `imageableArea` is passed by `ref` and filled in by the print dialog; it stays null
            // if the dialog is cancelled.
            var retry = false;
            PrintDocumentImageableArea imageableArea = null;

            // Each pass shows the print dialog again. The loop ends when the dialog is cancelled
            // (writer or area null) or when a write completes without throwing; a write that
            // throws sets `retry` and reopens the dialog.
            do
            {
                retry = false;

                // `CreateXpsDocumentWriter(ref …)` shows the print dialog and returns null when
                // the user cancels it.
                var xpsDocumentWriter = PrintQueue.CreateXpsDocumentWriter(ref imageableArea);

                if (xpsDocumentWriter != null && imageableArea != null)
                {
                    DocumentPaginator paginator = ((IDocumentPaginatorSource)documentCopy).DocumentPaginator;

                    // Change the PageSize and PagePadding for the document to match the CanvasSize for the PrintTicket
                    paginator.PageSize = new Size(imageableArea.MediaSizeWidth, imageableArea.MediaSizeHeight);
                    // Each padding side is the larger of 72 device-independent units (0.75 inch at
                    // 96 per inch) and the printer's unprintable margin on that side. Example:
                    // media width 816, origin 20, extent 776 gives a right margin of 816 − (20 +
                    // 776) = 20, so 72 is used.
                    Thickness t = new Thickness(72);
                    documentCopy.PagePadding = new Thickness(
                                     Math.Max(imageableArea.OriginWidth, t.Left),
                                     Math.Max(imageableArea.OriginHeight, t.Top),
                                     Math.Max(imageableArea.MediaSizeWidth - (imageableArea.OriginWidth + imageableArea.ExtentWidth), t.Right),
                                     Math.Max(imageableArea.MediaSizeHeight - (imageableArea.OriginHeight + imageableArea.ExtentHeight), t.Bottom));

                    // An infinite column width makes the `FlowDocument` lay out one column across
                    // the page instead of splitting it into several.
                    documentCopy.ColumnWidth = double.PositiveInfinity;

                    // Send content to the printer.
                    try
                    {
                        xpsDocumentWriter.Write(paginator);
                    }
                    catch
                    {
                        retry = true;
                    }
                }

            } while (retry);
        }

        /// <summary>
        /// Runs on the worker thread: builds the report data into `_docXml`, then loads the XSLT
        /// template from `Plantillas.Prevision` and passes it back through `e.Result`. The
        /// transform and XAML parse are left to the completed handler, so the `FlowDocument` is not
        /// created on this thread.
        /// </summary>
        private void BckwrkLoadReportDoWork(object sender, DoWorkEventArgs e)
        {
            _docXml = new XmlDocument();
            var docXslt = new XmlDocument();

            LoadReportResumenCajaXml(_firstDay, _lastDay, ref _docXml);

            // Cancellation is checked only here, after all data queries have run; a cancel
            // requested earlier still waits for them to finish.
            if (_bckwrkLoadReport.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            docXslt.InnerXml = Plantillas.Prevision;

            e.Result = docXslt;
        }

        /// <summary>
        /// On error the loading state is cleared, the error is shown and the previous Document is
        /// removed. A run cancelled by a newer request starts that request.
        /// </summary>
        private void BckwrkLoadReportRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Handled before anything else, so a superseded run neither shows its data nor clears
            // the loading state. By the time this handler runs, `IsBusy` is already false, so
            // `CargarReporte` can start the worker again.
            if (_recargar)
            {
                _recargar = false;
                CargarReporte();
                return;
            }

            _isLoading = false;
            OnPropertyChanged("LoadingVisibility");

            _isReport = true;
            OnPropertyChanged("ReportVisibility");

            // A cancelled run without an error keeps the previous `Document`, so the view shows
            // the last finished report.
            if (e.Error != null || e.Cancelled)
            {
                if (e.Error != null)
                {
                    Document = null;
                    MessageBoxPridaBex.Show(e.Error.Message, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                OnPropertyChanged("PrintVisibility");
                return;
            }

            // `e.Result` is read only on this success path, because `RunWorkerCompleted` throws
            // when `Result` is read after an error or a cancellation.
            var docXslt = e.Result as XmlDocument;

            MuestraReporte(_docXml, docXslt);
            OnPropertyChanged("PrintVisibility");
        }

        /// <summary>
        /// Builds a root `Documento` element with two children: `Cabecera` (header attributes plus
        /// an `Empresa` element) and `Datos`. `Datos` receives `Parametros`, `Estadisticas`,
        /// `TicketsAgrupados` and `datosFacturacion` in that order; the last two are skipped when
        /// their queries return nothing. These element and attribute names must match what the XSLT
        /// template selects.
        /// </summary>
        private void LoadReportResumenCajaXml(DateTime fechaInicial, DateTime fechaFinal, ref XmlDocument docXml)
        {
            docXml.CreateXmlDeclaration("1.0", "utf-8", null);
            docXml.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

            var nodoPadre = docXml.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            docXml.AppendChild(nodoPadre);

            var nodo = docXml.CreateElement("Cabecera");
            CreaCabeceraEmpresa(nodo,"Resumen de Ventas", Security.Current.Nombre);
            nodoPadre.AppendChild(nodo);

            nodo = docXml.CreateElement("Datos");
            CreaParametros(nodo, fechaInicial, fechaFinal);
            CreaEstadisticas(nodo, fechaInicial, fechaFinal);
            CreaTicketsAgrupadoHistory(nodo, fechaInicial, fechaFinal);
            CreaDatosFacturacion(nodo, fechaInicial, fechaFinal);

            nodoPadre.AppendChild(nodo);
        }

        /// <summary>
        /// Queries the totals for the forecast entry with `CajaID` fixed at 1. It stores each
        /// figure as already-formatted text (currency format "c" for amounts, plain numbers for the
        /// two ticket counts), so the template only places values and does no formatting.
        /// </summary>
        private void CreaEstadisticas(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var ck = new CajaRowKey() { CajaID = 1 };
            var ci = ForecastReport.GetCajaInfo(_previsionRow.Nombre, ck, fechaInicial, fechaFinal);

            var nod = AñadeElemento("Estadisticas", string.Empty, nodoAbuelo);

            AñadeElemento("TotalCaja", ci.TotalCaja.ToString("c"), nod);
            AñadeElemento("Efectivo", ci.TotalEfectivo.ToString("c"), nod);
            AñadeElemento("Invitaciones", ci.TotalInvitaciones.ToString("c"), nod);
            AñadeElemento("Credito", ci.TotalSaldos.ToString("c"), nod);
            AñadeElemento("Tarjeta", ci.TotalTarjeta.ToString("c"), nod);
            AñadeElemento("Puntos", ci.TotalPuntos.ToString("c"), nod);
            AñadeElemento("TotalVentas", ci.TotalVentas.ToString("c"), nod);
            AñadeElemento("NumTickets", ci.NumTicket.ToString(), nod);
            AñadeElemento("TicketMedio", ci.TicketMedio.ToString("c"), nod);
            AñadeElemento("NumTicketsCanc", ci.NumTicketCancelados.ToString(), nod);
            AñadeElemento("VentasProd", ci.TotalProductos.ToString("c"), nod);
            AñadeElemento("VentasServ", ci.TotalServicios.ToString("c"), nod);
            AñadeElemento("VentasBonos", ci.TotalBonos.ToString("c"), nod);
        }

        /// <summary>
        /// Writes one `TicketAgrupado` element per item returned for the range, and writes nothing
        /// at all when the list is empty. Values go through an untyped `DataTable`: a column added
        /// by name alone is typed as string, so `Total` is stored as text and parsed back with
        /// `Convert.ToDecimal` before the currency formatting.
        /// </summary>
        private void CreaTicketsAgrupadoHistory(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var lt = ForecastReport.GetTicketsAgrupadosInformeByDate(_previsionRow.Nombre, fechaInicial, fechaFinal);
            var totalVentas = 0.0m;
            
            if (lt.Count <= 0)
                return;

            var dt = new DataTable();
            dt.Columns.Add("Dia");
            dt.Columns.Add("Fecha");
            dt.Columns.Add("NumTicket");
            dt.Columns.Add("Total");

            foreach (var tick in lt)
            {
                var dia = tick.FechaHora;
                // The `/` in a custom date format is the culture's date separator, so the replace
                // turns it into "de" only where that separator is `/`. Day 5 then reads "05 de
                // <month name> de <year>", with the spaces kept.
                var fechaFormat = dia.ToString("dd / MMMM / yyyy").Replace("/","de");
                dt.DefaultView.RowFilter = string.Format("Fecha = '{0}'", fechaFormat);

                var row = dt.NewRow();
                // Appends the weekday name with its first letter capitalised, for example "lunes"
                // becomes "(Lunes)", two spaces after the date. The weekday uses
                // `CurrentUICulture`, while the month name above uses the current culture.
                row["Fecha"] = string.Format("{0}  ({1}{2})", 
                                fechaFormat,
                                char.ToUpper(dia.ToString("dddd", CultureInfo.CurrentUICulture)[0]), 
                                dia.ToString("dddd", CultureInfo.CurrentUICulture).Substring(1));
                row["NumTicket"] = tick.TicketCode;
                row["Total"] = tick.Total;

                dt.Rows.Add(row);
            }
            // The view was filtered on each pass of the loop; clearing the filter makes
            // `DefaultView` count and enumerate every row added.
            dt.DefaultView.RowFilter = string.Empty;

            if (dt.DefaultView.Count <= 0)
                return;
                    
            var nod = AñadeElemento("TicketsAgrupados", string.Empty, nodoAbuelo);

            foreach (DataRowView row in dt.DefaultView)
            {
                var nod2 = AñadeElemento("TicketAgrupado", string.Empty, nod);
                AñadeAtributo("Fecha", row["Fecha"].ToString(), nod2);
                AñadeAtributo("NumTicket", row["NumTicket"].ToString(), nod2);
                AñadeAtributo("Total", Convert.ToDecimal(row["Total"]).ToString("c"), nod2);
                totalVentas += Convert.ToDecimal(row["Total"]);
            }
        }

        /// <summary>
        /// Per-ticket variant of the grouped list above. It writes one `Ticket` element per item,
        /// with the time shown as short date plus "HH:mm", under a `Tickets` element that is
        /// omitted when no items come back.
        /// </summary>
        private void CreaTicketsHistory(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var lt = ForecastReport.GetTicketsExtensoInformeByDate(_previsionRow.Nombre,fechaInicial, fechaFinal);
            var totalVentas = 0.0m;
            
            if (lt.Count <= 0)
                return;

            var dt = new DataTable();
            dt.Columns.Add("TicketCode");
            dt.Columns.Add("FechaHora");
            dt.Columns.Add("BaseImponible");
            dt.Columns.Add("ImporteImpuesto");
            dt.Columns.Add("Total");

            foreach (var tick in lt)
            {
                var dia = tick.FechaHora;
                var fecha = string.Format("{0} {1}",dia.ToShortDateString(), dia.ToString("HH:mm"));
                dt.DefaultView.RowFilter = string.Format("FechaHora = '{0}'", fecha);

                var row = dt.NewRow();
                row["TicketCode"] = tick.TicketCode;
                row["FechaHora"] = fecha;
                row["Total"] = tick.Total;
                row["Total"] = tick.Total;

                dt.Rows.Add(row);
            }
            dt.DefaultView.RowFilter = string.Empty;

            if (dt.DefaultView.Count <= 0)
                return;
                    
            var nod = AñadeElemento("Tickets", string.Empty, nodoAbuelo);

            foreach (DataRowView row in dt.DefaultView)
            {
                var nod2 = AñadeElemento("Ticket", string.Empty, nod);
                AñadeAtributo("TicketCode", row["TicketCode"].ToString(), nod2);
                AñadeAtributo("FechaHora", row["FechaHora"].ToString(), nod2);
                AñadeAtributo("Total", Convert.ToDecimal(row["Total"]).ToString("c"), nod2);
                totalVentas += Convert.ToDecimal(row["Total"]);
            }
        }

        /// <summary>
        /// Adds one `TipoImpuesto` element per tax entry and accumulates the nine running totals
        /// along the way. The totals are written as attributes on `datosFacturacion` only after the
        /// loop, so they cover every entry; nothing is added when the query returns no entries.
        /// </summary>
        private void CreaDatosFacturacion(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var lf = ForecastReport.GetDatosFacturacion(_previsionRow.Nombre, fechaInicial, fechaFinal);

            if (lf.Count <= 0)
                return;

            var totalFacturacionSinIVA = 0.0;
            var totalIVA = 0.0;
            var totalDescuentos = 0.0;
            var totalFacturacionPeluqueria = 0.0;
            var totalFacturacionPeluqueriaCuota = 0.0;
            var totalFacturacionPeluqueriaConIVA = 0.0;
            var totalFacturacionEstetica = 0.0;
            var totalFacturacionEsteticaCuota = 0.0;
            var totalFacturacionEsteticaConIVA = 0.0;

            var nod = AñadeElemento("datosFacturacion", string.Empty, nodoAbuelo);

            foreach (var d in lf)
            {
                totalFacturacionSinIVA += d.FacturacionSinIVA;
                totalIVA += d.IVA;
                totalDescuentos += d.Descuentos;
                totalFacturacionPeluqueria += d.FacturacionPeluqueria;
                totalFacturacionPeluqueriaCuota += d.FacturacionPeluqueriaCuota;
                totalFacturacionPeluqueriaConIVA += d.FacturacionPeluqueriaTotal;
                totalFacturacionEstetica += d.FacturacionEstetica;
                totalFacturacionEsteticaCuota += d.FacturacionEsteticaCuota;
                totalFacturacionEsteticaConIVA += d.FacturacionEsteticaTotal;

                var nod2 = AñadeElemento("TipoImpuesto", string.Empty, nod);
                
                // Falls back to a generated label when no tax name is set: a rate of 21 gives
                // "(Imp.) 21%".
                var porcImpuesto = String.IsNullOrEmpty(d.NombreImpuesto) ? "(Imp.) " + d.PorcImpuesto + "%" : d.NombreImpuesto;

                AñadeAtributo("porcImpuesto", porcImpuesto, nod2);
                AñadeAtributo("FacturacionSinIVA", d.FacturacionSinIVA.ToString("c"), nod2);
                AñadeAtributo("FacturacionConIVA", d.FacturacionConIVA.ToString("c"), nod2);
                AñadeAtributo("IVA", d.IVA.ToString("c"), nod2);
            }

            AñadeAtributo("TotalSinIVA", totalFacturacionSinIVA.ToString("c"), nod);
            AñadeAtributo("TotalIVA", totalIVA.ToString("c"), nod);
            // The grand total is the summed base plus summed tax, not a sum of the entries'
            // `FacturacionConIVA` values.
            AñadeAtributo("TotalConIVA", (totalFacturacionSinIVA + totalIVA).ToString("c"), nod);
            AñadeAtributo("TotalDescuentos", totalDescuentos.ToString("c"), nod);
            AñadeAtributo("FacturacionPeluqueria", totalFacturacionPeluqueria.ToString("c"), nod);
            AñadeAtributo("FacturacionPeluqueriaCuota", totalFacturacionPeluqueriaCuota.ToString("c"), nod);
            AñadeAtributo("FacturacionPeluqueriaTotal", totalFacturacionPeluqueriaConIVA.ToString("c"), nod);
            AñadeAtributo("FacturacionEstética", totalFacturacionEstetica.ToString("c"), nod);
            AñadeAtributo("FacturacionEstéticaCuota", totalFacturacionEsteticaCuota.ToString("c"), nod);
            AñadeAtributo("FacturacionEstéticaTotal", totalFacturacionEsteticaConIVA.ToString("c"), nod);
        }

        /// <summary>
        /// Fills the header element itself with title (upper-cased), user name, and the current
        /// date and time at build time. It then adds the company data for the forecast entry as an
        /// `Empresa` child.
        /// </summary>
        private void CreaCabeceraEmpresa(XmlNode nodoAbuelo, string titulo, string userName)
        {
            AñadeAtributo("Titulo", titulo.ToUpper(), nodoAbuelo);
            AñadeAtributo("Usuario", userName, nodoAbuelo);
            AñadeAtributo("Fecha", DateTime.Now.ToString("d"), nodoAbuelo);
            AñadeAtributo("Hora", DateTime.Now.ToString(TextResources.FormatoHora), nodoAbuelo);

            var empresaRow = ForecastReport.GetEmpresaPrevision(_previsionRow.Nombre);

            var nod = AñadeElemento("Empresa", string.Empty, nodoAbuelo);

            AñadeElemento("Nombre", empresaRow.Nombre, nod);
            AñadeElemento("Direccion", empresaRow.Direccion, nod);
            // Arguments are out of order on purpose for the output: it yields "Poblacion, Ciudad
            // <postal-code label>:<Cp>".
            AñadeElemento("Poblacion", 
                        string.Format("{0}, {1} {3}:{2}",
                                empresaRow.Poblacion,
                                empresaRow.Ciudad,
                                empresaRow.Cp,
                                TextResources.CodPostal), nod);
            AñadeElemento("CIF", empresaRow.Cif, nod);
            AñadeElemento("Telefono", empresaRow.Telefono, nod);
        }

        /// <summary>
        /// Adds two `Parametro` elements of the form "&lt;label&gt;: &lt;short date&gt;", one for
        /// the start and one for the end of the range.
        /// </summary>
        private static void CreaParametros(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var nodoNieto = AñadeElemento("Parametros", string.Empty, nodoAbuelo);

            AñadeElemento("Parametro", string.Format("{1}: {0}", fechaInicial.ToString("d"), TextResources.FechaInicial), nodoNieto);
            AñadeElemento("Parametro", string.Format("{1}: {0}", fechaFinal.ToString("d"), TextResources.FechaFinal), nodoNieto);
        }

        /// <summary>
        /// Creates the element in the node's owner document, sets its text, appends it, and returns
        /// it so callers can nest further elements. The node must be an element inside a document;
        /// the `XmlDocument` itself has no owner document.
        /// </summary>
        private static XmlNode AñadeElemento(string text, string value, XmlNode nodo)
        {
            var elem = nodo.OwnerDocument.CreateElement(text);
            elem.InnerText = value;
            nodo.AppendChild(elem);

            return elem;
        }

        /// <summary>
        /// Does nothing when the node has no owner document or no attribute collection. Appending
        /// an attribute whose name is already present replaces the old one.
        /// </summary>
        private static void AñadeAtributo(string text, string value, XmlNode nodo)
        {
            var doc = nodo.OwnerDocument;

            if (doc == null) 
                return;

            var atr = doc.CreateAttribute(text);
            atr.Value = value;

            if (nodo.Attributes != null)
                nodo.Attributes.Append(atr);
        }
        #endregion

        #region Print Commands

        #region PrintReportCommand
        /// <summary>
        /// Created on first read and then reused, like every command in this class; it has no
        /// can-execute check, so the view's enabled state relies on `PrintVisibility`.
        /// </summary>
        public ICommand PrintReportCommand
        {
            get
            {
                _printReportCommand = _printReportCommand ?? new DelegateCommand(PrintReportCommandExecute);

                return _printReportCommand;
            }
        }
        ICommand _printReportCommand;
        bool PrintReportCommandCanExecute
        {
            get { return _document != null; }
        }
        /// <summary>
        /// Expects a loaded document; `PrintVisibility` is true only when `_document` is set.
        /// </summary>
        void PrintReportCommandExecute()
        {
            DoThePrint(_document);
        }
        #endregion

        #region DayViewCommand
        public ICommand DayViewCommand
        {
            get
            {
                _dayViewCommand = _dayViewCommand ?? new DelegateCommand(DayViewCommandExecute);

                return _dayViewCommand;
            }
        }
        ICommand _dayViewCommand;

        /// <summary>
        /// One day, from midnight of the reference date to 23:59:59 of that day.
        /// </summary>
        private void DayViewCommandExecute()
        {
            _typeView = TypeView.Day;
            InfoPrevious = TextResources.DiaAnt;
            InfoNext = TextResources.DiaSig;

            _firstDay = _diaDeReferencia.Date;
            _lastDay = _diaDeReferencia.Date.AddDays(1).AddSeconds(-1);
            
            CargarReporte();
        }
        #endregion

        #region WeekViewCommand
        public ICommand WeekViewCommand
        {
            get
            {
                _weekViewCommand = _weekViewCommand ?? new DelegateCommand(WeekViewCommandExecute);

                return _weekViewCommand;
            }
        }
        ICommand _weekViewCommand;

        /// <summary>
        /// Goes back from the reference date to the culture's first day of the week. Example: first
        /// day Monday (1) and a Thursday reference (4) gives (7 + 3) % 7 = 3 days back. For a
        /// Sunday reference (0), (7 − 1) % 7 = 6 days back to the previous Monday.
        /// </summary>
        private void WeekViewCommandExecute()
        {
            _typeView = TypeView.Week;
            InfoPrevious = TextResources.SemAnt;
            InfoNext = TextResources.SemSig;

            DayOfWeek fdow = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            DayOfWeek refDow = _diaDeReferencia.Date.DayOfWeek;

            _firstDay = _diaDeReferencia.Date.AddDays(-((7 + (refDow - fdow)) % 7));
            _lastDay = _firstDay.AddDays(7).AddSeconds(-1);
            
            CargarReporte();
        }
        #endregion

        #region FortnightViewCommand
        public ICommand FortnightViewCommand
        {
            get
            {
                _fortnightViewCommand = _fortnightViewCommand ?? new DelegateCommand(FortnightViewCommandExecute);

                return _fortnightViewCommand;
            }
        }
        ICommand _fortnightViewCommand;

        /// <summary>
        /// Splits the month at day 16: days 1–15 end at 15 23:59:59, and days 16 to month end stop
        /// one second before the next month's first day. A reference on day 20 of a 30-day month
        /// gives day 16 to day 30 23:59:59.
        /// </summary>
        private void FortnightViewCommandExecute()
        {
            _typeView = TypeView.Fortnight;
            InfoPrevious = TextResources.QuinAnt;
            InfoNext = TextResources.QuinSig;

            if (_diaDeReferencia.Date.Day < 16)
            {
                _firstDay = new DateTime(_diaDeReferencia.Date.Year, _diaDeReferencia.Date.Month, 1);
                _lastDay = new DateTime(_diaDeReferencia.Date.Year, _diaDeReferencia.Date.Month, 16).AddSeconds(-1);
            }
            else
            {
                _firstDay = new DateTime(_diaDeReferencia.Date.Year, _diaDeReferencia.Date.Month, 16);
                _lastDay = new DateTime(_diaDeReferencia.Date.Year, _diaDeReferencia.Date.Month, 1).AddMonths(1).AddSeconds(-1);
            }
            
            CargarReporte();
        }
        #endregion

        #region MonthViewCommand
        public ICommand MonthViewCommand
        {
            get
            {
                _monthViewCommand = _monthViewCommand ?? new DelegateCommand(MonthViewCommandExecute);

                return _monthViewCommand;
            }
        }
        ICommand _monthViewCommand;

        /// <summary>
        /// From the first of the reference month to one second before the first of the following
        /// month, so month length needs no special case.
        /// </summary>
        private void MonthViewCommandExecute()
        {
            _typeView = TypeView.Month;
            InfoPrevious = TextResources.MesAnt;
            InfoNext = TextResources.MesSig;

            _firstDay = new DateTime(_diaDeReferencia.Date.Year, _diaDeReferencia.Date.Month, 1);
            _lastDay = _firstDay.AddMonths(1).AddSeconds(-1);
            
            CargarReporte();
        }
        #endregion

        #region QuarterViewCommand
        public ICommand QuarterViewCommand
        {
            get
            {
                _quarterViewCommand = _quarterViewCommand ?? new DelegateCommand(QuarterViewCommandExecute);

                return _quarterViewCommand;
            }
        }
        ICommand _quarterViewCommand;

        /// <summary>
        /// The range comes from `DateUtilities`, computed from the reference date's year and month;
        /// Next and Previous then move it by three months.
        /// </summary>
        private void QuarterViewCommandExecute()
        {
            _typeView = TypeView.Trimestre;
            InfoPrevious = TextResources.TriAnt;
            InfoNext = TextResources.TriSig;

            var quarter = DateUtilities.GetQuarter(_diaDeReferencia.Date.Month);

            _firstDay = DateUtilities.GetStartOfQuarter(_diaDeReferencia.Date.Year, quarter);
            _lastDay = DateUtilities.GetEndOfQuarter(_diaDeReferencia.Date.Year, quarter);
            
            CargarReporte();
        }
        #endregion

        #region YearViewCommand
        public ICommand YearViewCommand
        {
            get
            {
                _yearViewCommand = _yearViewCommand ?? new DelegateCommand(YearViewCommandExecute);

                return _yearViewCommand;
            }
        }
        ICommand _yearViewCommand;

        /// <summary>
        /// From the first of January of the reference year to 23:59:59 on the thirty-first of
        /// December.
        /// </summary>
        private void YearViewCommandExecute()
        {
            _typeView = TypeView.Year;
            InfoPrevious = TextResources.AñoAnt;
            InfoNext = TextResources.AñoSig;
            
            _firstDay = new DateTime(_diaDeReferencia.Date.Year, 1, 1);
            _lastDay = _firstDay.AddMonths(12).AddSeconds(-1);
            
            CargarReporte();
        }
        #endregion

        #region NextCommand
        /// <summary>
        /// The only period command built with a can-execute check. `CargarReporte` raises its
        /// `CanExecuteChanged` on every load so the button state follows each move; before this
        /// getter is first read the field is null and that raise is skipped.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                _nextCommand = _nextCommand ?? new DelegateCommand(NextCommandExecute, NextCommandCanExecute);

                return _nextCommand;
            }
        }
        ICommand _nextCommand;
        /// <summary>
        /// Disables Next while the shown period contains today's date. `Day` compares the midnight
        /// start with today; `Week` and `Fortnight` test each day from `_firstDay` up to `_lastDay`
        /// (seven days for a week); `Month` and `Year` compare calendar parts; `Trimestre` checks
        /// whether today lies inside the range.
        /// </summary>
        bool NextCommandCanExecute()
        {
            switch (_typeView)
            {
                case TypeView.Day:
                    return _firstDay.Equals(DateTime.Today) == false;
                case TypeView.Week:
                case TypeView.Fortnight:
                    for (int i = 0; _firstDay.AddDays(i) < _lastDay; i++)
                    {
                        var thisDay = _firstDay.AddDays(i);

                        if (thisDay.Equals(DateTime.Today)) return false;
                    }
                    return true;
                case TypeView.Month:
                    return _firstDay.Month.Equals(DateTime.Today.Month) == false || _firstDay.Year.Equals(DateTime.Today.Year) == false;
                case TypeView.Trimestre:
                    return DateTime.Today < _firstDay.Date || DateTime.Today > _lastDay;
                case TypeView.Year:
                    return _firstDay.Year.Equals(DateTime.Today.Year) == false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// `Day` and `Week` shift both ends by a fixed number of days. `Month`, `Trimestre` and
        /// `Year` move the start and recompute the end from it, so a month end is correct whether
        /// the month has 30 or 31 days.
        /// </summary>
        void NextCommandExecute()
        {
            switch (_typeView)
            {
                case TypeView.Day:
                    _firstDay = _firstDay.AddDays(1);
                    _lastDay = _lastDay.AddDays(1);
                    break;
                case TypeView.Week:
                    _firstDay = _firstDay.AddDays(7);
                    _lastDay = _lastDay.AddDays(7);
                    break;
                case TypeView.Fortnight:
                        // Toggles halves: the first half moves to day 16 through the end of the
                        // same month, and the second half moves to day 1 through day 15 of the
                        // next month.
                        if (_firstDay.Day == 1)
                        {
                            _firstDay = new DateTime(_firstDay.Year, _firstDay.Month, 16);
                            _lastDay = new DateTime(_firstDay.Year, _firstDay.Month, 1).AddMonths(1).AddSeconds(-1);
                        }
                        else
                        {
                            _firstDay = new DateTime(_firstDay.AddMonths(1).Year, _firstDay.AddMonths(1).Month, 1);
                            _lastDay = new DateTime(_firstDay.Year, _firstDay.Month, 16).AddSeconds(-1);
                        }
                    break;
                case TypeView.Month:
                    _firstDay = _firstDay.AddMonths(1);
                    _lastDay = _firstDay.AddMonths(1).AddSeconds(-1);
                    break;
                case TypeView.Trimestre:
                    _firstDay = _firstDay.AddMonths(3);
                    _lastDay = _firstDay.AddMonths(3).AddSeconds(-1);
                    break;
                case TypeView.Year:
                    _firstDay = _firstDay.AddMonths(12);
                    _lastDay = _firstDay.AddMonths(12).AddSeconds(-1);
                    break;
            }

            CargarReporte();
        }
        #endregion

        #region PreviousCommand
        public ICommand PreviousCommand
        {
            get
            {
                _previousCommand = _previousCommand ?? new DelegateCommand(PreviousCommandExecute);

                return _previousCommand;
            }
        }
        ICommand _previousCommand;

        /// <summary>
        /// Mirror of Next. From the first half it goes to day 16 through the end of the previous
        /// month; from the second half it goes back to day 1 through day 15 of the same month.
        /// </summary>
        void PreviousCommandExecute()
        {
            switch (_typeView)
            {
                case TypeView.Day:
                    _firstDay = _firstDay.AddDays(-1);
                    _lastDay = _lastDay.AddDays(-1);
                    break;
                case TypeView.Week:
                    _firstDay = _firstDay.AddDays(-7);
                    _lastDay = _lastDay.AddDays(-7);
                    break;
                case TypeView.Fortnight:
                        if (_firstDay.Day == 1)
                        {
                            _firstDay = new DateTime(_firstDay.AddMonths(-1).Year, _firstDay.AddMonths(-1).Month, 16);
                            _lastDay = new DateTime(_firstDay.Year, _firstDay.Month, 1).AddMonths(1).AddSeconds(-1);
                        }
                        else
                        {
                            _firstDay = new DateTime(_firstDay.Year, _firstDay.Month, 1);
                            _lastDay = new DateTime(_firstDay.Year, _firstDay.Month, 16).AddSeconds(-1);
                        }
                    break;
                case TypeView.Month:
                    _firstDay = _firstDay.AddMonths(-1);
                    _lastDay = _firstDay.AddMonths(1).AddSeconds(-1);
                    break;
                case TypeView.Trimestre:
                    _firstDay = _firstDay.AddMonths(-3);
                    _lastDay = _firstDay.AddMonths(3).AddSeconds(-1);
                    break;
                case TypeView.Year:
                    _firstDay = _firstDay.AddMonths(-12);
                    _lastDay = _firstDay.AddMonths(12).AddSeconds(-1);
                    break;
            }

            CargarReporte();
        }
        #endregion

        #endregion

        #endregion
    }
}
