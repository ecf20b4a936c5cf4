/*
 * Draws the header and footer of each printed report page, sends documents to a print queue
 * through an XPS writer, and handles the routed commands that choose and step through a report's
 * date period. The header reads the report title and company record that it caches in the report
 * and empresa fields on page 1, and prints the main range _firstDay/_lastDay. Every period command
 * changes either the main range or the comparison range _firstDayPrev/_lastDayPrev, chosen by
 * whether _popupMode is SecondDate, then calls UpdateDatePicker and CargarReporte in that order.
 * The CanExecute handlers share one list of report types for which the period commands are
 * disabled.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Biz;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System;
using System.Drawing.Printing;
using System.Management;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Xps;

namespace Pridabex.Windows.Controller
{
	internal partial class InformeController : BaseController
	{
		/// <summary>
		/// Draws a framed title band from y 5 to y 100 holding the report title, company details,
		/// current user, date and time, then a block below it with the query's start and end dates.
		/// bounds.Width sets the right edge of the frame.
		/// </summary>
		public void DoHeader(DrawingContext context, Rect bounds, int pageNr)
		{
			// The last header text line sits at y 140, so 140 plus the measured height of one
			// 12-point Tahoma line puts the header's bottom just under that line; the page body
			// starts below it.
			_definition.HeaderHeight = 140.0 + new FormattedText("- Fecha final:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Tahoma"), 12.0, Brushes.Black).Height;
			// Page 0 gets no header, but HeaderHeight is still set above, so its header
			// space stays reserved.
			if (!pageNr.Equals(0))
			{
				SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
				Pen pen = new Pen(brush, 1.0);
				Typeface type = new Typeface("Tahoma");
				// Bold condensed face, used only for the title and the "Parámetros de la
				// consulta:" label; every other text uses the plain Tahoma face above.
				Typeface typeface = new Typeface(new FontFamily("Tahoma"), FontStyles.Normal, FontWeights.ExtraBold, FontStretches.Condensed);
				// report and empresa are loaded only on page 1 and reused for later pages, so page
				// 1 must be drawn first. A report type missing from this switch gets no title.
				if (pageNr == 1)
				{
					// Cleared before the switch so a report type with no case gets an empty title
					// instead of the previous report's title.
					report = string.Empty;
					switch (_reportType)
					{
						case ReportType.BonosPendientes:
							report = TextResources.BonosPendientes;
							break;
						case ReportType.EstadisticasVenta:
							report = TextResources.EstadisticasVenta;
							break;
						case ReportType.HistorialMovimientos:
							report = TextResources.HistorialMovimientos;
							break;
						case ReportType.HistorialVentas:
							report = TextResources.HistorialVentas;
							break;
						case ReportType.HistorialVentasFamiliasYSubfamilias:
							report = TextResources.HistorialVentasFamiliasYSubfamilias;
							break;
						case ReportType.HistorialVentasEmpleados:
							report = TextResources.HistorialVentasEmpleados;
							break;
						case ReportType.HistorialVentasEmpleadosDesglosado:
							report = TextResources.HistorialVentasEmpleadosDesglosado;
							break;
						case ReportType.HistorialVentasFamilias:
							report = TextResources.HistorialVentasFamilias;
							break;
						case ReportType.Impagos:
							report = TextResources.ClientesMorosos;
							break;
						case ReportType.InventarioProductos:
							report = TextResources.REPORT_TITLE_StockProductos;
							break;
						case ReportType.InventarioProductosValorado:
							report = TextResources.REPORT_TITLE_StockProductosValorado;
							break;
						case ReportType.InventarioProductosPorProveedor:
							report = TextResources.REPORT_TITLE_StockProductosProveedor;
							break;
						case ReportType.InventarioProductosMinStock:
							report = TextResources.REPORT_TITLE_StockProductosMin;
							break;
						case ReportType.InventarioProductosMinStockValorado:
							report = TextResources.REPORT_TITLE_StockProductosMinValorado;
							break;
						case ReportType.PrevisionVentas:
							report = TextResources.Previsiones;
							break;
						case ReportType.Produccion:
							report = TextResources.Produccion;
							break;
						case ReportType.ResumenCaja:
							report = TextResources.ResumenCaja;
							break;
						case ReportType.TicketAgrupado:
							report = "HISTORIAL DE VENTAS AGRUPADO POR DÍA";
							break;
						case ReportType.TicketExtenso:
							report = "HISTORIAL DE FACTURAS SIMPLIFICADAS";
							break;
						case ReportType.Ventas:
							report = TextResources.InformeVentas;
							break;
						case ReportType.InformeEmpleados:
							report = TextResources.InformeEmpleados;
							break;
						case ReportType.AperturaCaja:
							report = "HISTORIAL DE APERTURAS DE CAJÓN";
							break;
						case ReportType.InformeAsistencias:
							report = "Historial Reporte Asistencias";
							break;
						case ReportType.InformePrevisiones:
							report = "Informe Comparador Previsiones";
							break;
						case ReportType.InformeVacaciones:
							report = "Historial Reporte Vacaciones";
							break;
						case ReportType.RankingClientesNuevos:
							report = "Informe de clientes nuevos";
							break;
						case ReportType.ProcedenciaClientes:
							report = "Informe de procedencia clientes";
							break;
						case ReportType.ClienteNoPresentado:
							report = "Informe de clientes no presentados";
							break;
					}
					// Read once per print run on page 1; later pages draw from this cached field.
					empresa = Service.Sistema.GetEmpresa();
				}
				// These four lines form a rectangle from x 10 to bounds.Width and from y 5 to y
				// 100 that frames the title and the company block.
				context.DrawLine(pen, new Point(10.0, 5.0), new Point(bounds.Width, 5.0));
				// ToUpper uses the current culture, so the title's casing follows the UI culture.
				context.DrawText(new FormattedText(report.ToUpper(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 16.0, brush), new Point(15.0, 5.0));
				context.DrawLine(pen, new Point(10.0, 100.0), new Point(bounds.Width, 100.0));
				context.DrawLine(pen, new Point(10.0, 5.0), new Point(10.0, 100.0));
				context.DrawLine(pen, new Point(bounds.Width, 5.0), new Point(bounds.Width, 100.0));
				context.DrawText(new FormattedText(empresa.Nombre, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(15.0, 25.0));
				context.DrawText(new FormattedText("DIRECCIÓN:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(15.0, 40.0));
				context.DrawText(new FormattedText(empresa.Direccion, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(105.0, 40.0));
				context.DrawText(new FormattedText("POBLACIÓN:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(15.0, 55.0));
				// Joins the fields as "Poblacion, Ciudad C.P.:Cp" in a single text run.
				context.DrawText(new FormattedText(empresa.Poblacion + ", " + empresa.Ciudad + " C.P.:" + empresa.Cp, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(105.0, 55.0));
				context.DrawText(new FormattedText("C.I.F:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(15.0, 70.0));
				context.DrawText(new FormattedText(empresa.Cif, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(105.0, 70.0));
				context.DrawText(new FormattedText("TELÉFONO:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(15.0, 85.0));
				context.DrawText(new FormattedText(empresa.Telefono, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(105.0, 85.0));
				// Second column: labels at x 400 and values at x 505, on the same rows (y 55, 70,
				// 85) as the left column's population, CIF and phone lines.
				context.DrawText(new FormattedText("USUARIO:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(400.0, 55.0));
				context.DrawText(new FormattedText(Security.Current.Nombre, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(505.0, 55.0));
				context.DrawText(new FormattedText("FECHA:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(400.0, 70.0));
				// DateTime.Now is read while each page is drawn, and date and time come from two
				// separate reads, so each page shows the moment it was rendered.
				context.DrawText(new FormattedText(DateTime.Now.ToShortDateString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(505.0, 70.0));
				context.DrawText(new FormattedText("HORA:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(400.0, 85.0));
				context.DrawText(new FormattedText(DateTime.Now.ToShortTimeString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(505.0, 85.0));
				// Only the main range is printed here; the comparison range in
				// _firstDayPrev/_lastDayPrev never appears in the header.
				context.DrawText(new FormattedText("Parámetros de la consulta:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 12.0, brush), new Point(15.0, 110.0));
				context.DrawText(new FormattedText("- Fecha inicial:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(25.0, 125.0));
				context.DrawText(new FormattedText(_firstDay.ToShortDateString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(115.0, 125.0));
				context.DrawText(new FormattedText("- Fecha final:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(25.0, 140.0));
				context.DrawText(new FormattedText(_lastDay.ToShortDateString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(115.0, 140.0));
			}
		}

		/// <summary>
		/// Drawn on every page, page 0 included, unlike the header. pageNr is zero-based, so page 0
		/// prints "Página Nº 1".
		/// </summary>
		public void DoFooter(DrawingContext context, Rect bounds, int pageNr)
		{
			SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
			Typeface type = new Typeface("Tahoma");
			if (_reportType == ReportType.InformeAsistencias)
			{
				// The signature line uses fixed coordinates (600, 1080) rather than values derived
				// from bounds, so it does not move with the page size.
				context.DrawText(new FormattedText("Firmar:", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(600.0, 1080.0));
				context.DrawText(new FormattedText(".................", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(640.0, 1080.0));
			}
			// Placed 75 units in from the right edge of bounds, at y 30 within the footer area.
			context.DrawText(new FormattedText($"Página Nº {pageNr + 1}", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, type, 12.0, brush), new Point(bounds.Width - 75.0, 30.0));
		}

		/// <summary>
		/// Assigns each installed printer's name in turn to one PrinterSettings instance and tests
		/// IsDefaultPrinter. Returns the first match, or an empty string when no printer is
		/// installed or none is marked default.
		/// </summary>
		private static string GetDefaultPrinter()
		{
			PrinterSettings printerSettings = new PrinterSettings();
			foreach (string printerName in PrinterSettings.InstalledPrinters)
			{
				printerSettings.PrinterName = printerName;
				if (printerSettings.IsDefaultPrinter)
				{
					return printerName;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Lists printers through the WMI Win32_Printer class and invokes its SetDefaultPrinter
		/// method on each entry whose name matches. When nothing matches, the method returns
		/// without any change or error.
		/// </summary>
		private static void SetDefaultPrinter(string printerName)
		{
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Printer"))
			using (ManagementObjectCollection printers = searcher.Get())
			{
				foreach (ManagementObject item in printers)
				{
					// Exact name match: only the WMI printer named printerName gets
					// SetDefaultPrinter called.
					if (string.Equals(item["name"].ToString(), printerName, StringComparison.OrdinalIgnoreCase))
					{
						item.InvokeMethod("SetDefaultPrinter", new object[1]
						{
							printerName
						});
					}
				}
			}
		}

		/// <summary>
		/// Shows the modal print dialog and returns it only when ShowDialog returns true. Cancel or
		/// a closed dialog gives false or null, and the method then returns null, so callers must
		/// check for null before reading the queue or ticket.
		/// </summary>
		public static PrintDialog GetPrintDialog()
		{
			PrintDialog result = null;
			PrintDialog printDialog = new PrintDialog();
			bool? flag = printDialog.ShowDialog();
			bool valueOrDefault = flag.GetValueOrDefault();
			// GetValueOrDefault turns a null result into false, so a null result is treated like
			// cancel.
			if (valueOrDefault && (flag.HasValue))
			{
				result = printDialog;
			}
			return result;
		}

		/// <summary>
		/// Sets the paginator's page size to the queue's media size less 120 on each side
		/// horizontally and 96 on each side vertically. Example: media 816 × 1056 gives 816 − 240 =
		/// 576 wide and 1056 − 192 = 864 high. If the ticket lacks either dimension, the size is
		/// left unchanged. The same paginator instance is returned, changed in place.
		/// </summary>
		public static DocumentPaginator AdjustFlowDocumentToPage(DocumentPaginator document, PrintQueue printQueue)
		{
			PrintTicket userPrintTicket = printQueue.UserPrintTicket;
			if (userPrintTicket.PageMediaSize.Width.HasValue)
			{
				double value = userPrintTicket.PageMediaSize.Width.Value;
				if (userPrintTicket.PageMediaSize.Height.HasValue)
				{
					double mediaHeight = userPrintTicket.PageMediaSize.Height.Value;
					double width = value - 120.0 - 120.0;
					double height = mediaHeight - 96.0 - 96.0;
					document.PageSize = new Size(width, height);
				}
			}
			return document;
		}

		private static void PrintDocumentPaginator(XpsDocumentWriter xpsDocumentWriter, DocumentPaginator document)
		{
			xpsDocumentWriter.Write(document);
		}

		private static XpsDocumentWriter GetPrintXpsDocumentWriter(PrintQueue printQueue)
		{
			return PrintQueue.CreateXpsDocumentWriter(printQueue);
		}

		/// <summary>
		/// Creates an XPS writer for the queue and writes the paginator with its current page size.
		/// AdjustFlowDocumentToPage is the method in this class that sets that size from the queue.
		/// </summary>
		public static void PrintFlowDocument(PrintQueue printQueue, DocumentPaginator document)
		{
			PrintDocumentPaginator(GetPrintXpsDocumentWriter(printQueue), document);
		}

		/// <summary>
		/// Printing is allowed as soon as any report type is selected; only ReportType.Null
		/// disables it.
		/// </summary>
		private void PrintCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_reportType == ReportType.Null)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// Alternates between two back targets through the vuelve flag: when set, it shows the
		/// second control set and clears the flag; otherwise it hides the report controls and sets
		/// the flag. It then closes the date popup and resets report type, data and popup mode.
		/// Setting ReportType.Null disables printing and every period command through their
		/// CanExecute handlers.
		/// </summary>
		private void GoBackCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			CargaLoading(visibility: false);
			if (vuelve)
			{
				ShowRepotControsDos();
				vuelve = false;
			}
			else
			{
				ShowReportControls(show: false);
				vuelve = true;
			}
			Informes.FechasButtonsPopup.IsOpen = false;
			_reportType = ReportType.Null;
			_currentReportData = null;
			_popupMode = PopupMode.None;
		}

		private void GoBackCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Unlike the other period commands, Day anchors on today instead of the range's current
		/// start. In SecondDate mode the comparison range becomes yesterday, from 00:00 to
		/// EndOfDay; otherwise the main range becomes today.
		/// </summary>
		private void DayViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(TypeView.Day);
			if (_popupMode == PopupMode.SecondDate)
			{
				_firstDayPrev = DateTime.Today.Date.AddDays(-1.0);
				_lastDayPrev = _firstDayPrev.EndOfDay();
			}
			else
			{
				_firstDay = DateTime.Today;
				_lastDay = DateTime.Today.EndOfDay();
			}
			// The picker is refreshed before the report is reloaded, the same order every period
			// command uses.
			UpdateDatePicker();
			CargarReporte();
		}

		/// <summary>
		/// Disabled for no report, the four inventory types, BonosPendientes and Impagos. The Week,
		/// Fortnight, Month, Trimestre, Year and Prev handlers repeat this exact list, so a change
		/// here must be made in all of them.
		/// </summary>
		private void DayViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_reportType == ReportType.Null || _reportType == ReportType.InventarioProductos || _reportType == ReportType.InventarioProductosValorado || _reportType == ReportType.InventarioProductosMinStock || _reportType == ReportType.InventarioProductosMinStockValorado || _reportType == ReportType.BonosPendientes || _reportType == ReportType.Impagos)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// Snaps the active range to the whole week that contains its current start date:
		/// StartOfWeek for the start, then EndOfWeek at end of day for the end.
		/// </summary>
		private void WeekViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(TypeView.Week);
			if (_popupMode == PopupMode.SecondDate)
			{
				_firstDayPrev = _firstDayPrev.StartOfWeek();
				_lastDayPrev = _firstDayPrev.EndOfWeek().EndOfDay();
			}
			else
			{
				_firstDay = _firstDay.StartOfWeek();
				_lastDay = _firstDay.EndOfWeek().EndOfDay();
			}
			UpdateDatePicker();
			CargarReporte();
		}

		private void WeekViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_reportType == ReportType.Null || _reportType == ReportType.InventarioProductos || _reportType == ReportType.InventarioProductosValorado || _reportType == ReportType.InventarioProductosMinStock || _reportType == ReportType.InventarioProductosMinStockValorado || _reportType == ReportType.BonosPendientes || _reportType == ReportType.Impagos)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// Snaps the active range to the fortnight containing its current start. PrevCommandHandler
		/// treats fortnights as days 1–15 and 16 to the end of the month.
		/// </summary>
		private void FortnightViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(TypeView.Fortnight);
			if (_popupMode == PopupMode.SecondDate)
			{
				_firstDayPrev = _firstDayPrev.StartOfFortnight();
				_lastDayPrev = _firstDayPrev.EndOfFortnight().EndOfDay();
			}
			else
			{
				_firstDay = _firstDay.StartOfFortnight();
				_lastDay = _firstDay.EndOfFortnight().EndOfDay();
			}
			UpdateDatePicker();
			CargarReporte();
		}

		private void FortnightViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_reportType == ReportType.Null || _reportType == ReportType.InventarioProductos || _reportType == ReportType.InventarioProductosValorado || _reportType == ReportType.InventarioProductosMinStock || _reportType == ReportType.InventarioProductosMinStockValorado || _reportType == ReportType.BonosPendientes || _reportType == ReportType.Impagos)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// Snaps the active range to the calendar month containing its current start date.
		/// </summary>
		private void MonthViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(TypeView.Month);
			if (_popupMode == PopupMode.SecondDate)
			{
				_firstDayPrev = _firstDayPrev.StartOfMonth();
				_lastDayPrev = _firstDayPrev.EndOfMonth().EndOfDay();
			}
			else
			{
				_firstDay = _firstDay.StartOfMonth();
				_lastDay = _firstDay.EndOfMonth().EndOfDay();
			}
			UpdateDatePicker();
			CargarReporte();
		}

		private void MonthViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_reportType == ReportType.Null || _reportType == ReportType.InventarioProductos || _reportType == ReportType.InventarioProductosValorado || _reportType == ReportType.InventarioProductosMinStock || _reportType == ReportType.InventarioProductosMinStockValorado || _reportType == ReportType.BonosPendientes || _reportType == ReportType.Impagos)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// Snaps the active range to the trimestre containing its current start, using
		/// StartOfTrimestre and EndOfTrimestre.
		/// </summary>
		private void TrimestreViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(TypeView.Trimestre);
			if (_popupMode == PopupMode.SecondDate)
			{
				_firstDayPrev = _firstDayPrev.StartOfTrimestre();
				_lastDayPrev = _firstDayPrev.EndOfTrimestre().EndOfDay();
			}
			else
			{
				_firstDay = _firstDay.StartOfTrimestre();
				_lastDay = _firstDay.EndOfTrimestre().EndOfDay();
			}
			UpdateDatePicker();
			CargarReporte();
		}

		private void TrimestreViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_reportType == ReportType.Null || _reportType == ReportType.InventarioProductos || _reportType == ReportType.InventarioProductosValorado || _reportType == ReportType.InventarioProductosMinStock || _reportType == ReportType.InventarioProductosMinStockValorado || _reportType == ReportType.BonosPendientes || _reportType == ReportType.Impagos)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// Snaps the active range to the calendar year containing its current start date.
		/// </summary>
		private void YearViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(TypeView.Year);
			if (_popupMode == PopupMode.SecondDate)
			{
				_firstDayPrev = _firstDayPrev.StartOfYear();
				_lastDayPrev = _firstDayPrev.EndOfYear().EndOfDay();
			}
			else
			{
				_firstDay = _firstDay.StartOfYear();
				_lastDay = _firstDay.EndOfYear().EndOfDay();
			}
			UpdateDatePicker();
			CargarReporte();
		}

		private void YearViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_reportType == ReportType.Null || _reportType == ReportType.InventarioProductos || _reportType == ReportType.InventarioProductosValorado || _reportType == ReportType.InventarioProductosMinStock || _reportType == ReportType.InventarioProductosMinStockValorado || _reportType == ReportType.BonosPendientes || _reportType == ReportType.Impagos)
			{
				e.CanExecute = false;
			}
			else
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// Moves the active range one period back according to _typeView, then reloads. A TypeView
		/// without a case leaves the dates unchanged but still refreshes the picker and reloads the
		/// report.
		/// </summary>
		private void PrevCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			switch (_typeView)
			{
				case TypeView.Day:
					if (_popupMode == PopupMode.SecondDate)
					{
						_firstDayPrev = _firstDayPrev.AddDays(-1.0);
						_lastDayPrev = _firstDayPrev.EndOfDay();
					}
					else
					{
						_firstDay = _firstDay.AddDays(-1.0);
						_lastDay = _firstDay.EndOfDay();
					}
					break;
				case TypeView.Week:
					if (_popupMode == PopupMode.SecondDate)
					{
						// Goes back seven days from the current start, then recomputes the end
						// from EndOfWeek, so the range stays one whole week when the start is
						// already a week start.
						_firstDayPrev = _firstDayPrev.AddDays(-7.0);
						_lastDayPrev = _firstDayPrev.EndOfWeek().EndOfDay();
					}
					else
					{
						_firstDay = _firstDay.AddDays(-7.0);
						_lastDay = _firstDay.EndOfWeek().EndOfDay();
					}
					break;
				case TypeView.Fortnight:
					if (_popupMode == PopupMode.SecondDate)
					{
						// A start on day 1 moves to the previous month's second half (16 to end of
						// month); any other start moves to the first half of its own month (1 to
						// 15). Example: start 1 March gives 16–28/29 February; start 16 March
						// gives 1–15 March.
						if (_firstDayPrev.Day == 1)
						{
							DateTime dateTime = _firstDayPrev.StartOfMonth().AddMonths(-1);
							_firstDayPrev = new DateTime(dateTime.Year, dateTime.Month, 16);
							_lastDayPrev = _firstDayPrev.EndOfMonth().EndOfDay();
						}
						else
						{
							_firstDayPrev = _firstDayPrev.StartOfMonth();
							_lastDayPrev = new DateTime(_firstDayPrev.Year, _firstDayPrev.Month, 15).EndOfDay();
						}
					}
					else if (_firstDay.Day == 1)
					{
						DateTime dateTime2 = _firstDay.StartOfMonth().AddMonths(-1);
						_firstDay = new DateTime(dateTime2.Year, dateTime2.Month, 16);
						_lastDay = _firstDay.EndOfMonth().EndOfDay();
					}
					else
					{
						_firstDay = _firstDay.StartOfMonth();
						_lastDay = new DateTime(_firstDay.Year, _firstDay.Month, 15).EndOfDay();
					}
					break;
				case TypeView.Month:
					if (_popupMode == PopupMode.SecondDate)
					{
						// AddMonths clamps the day to the target month's length, e.g. 31 March
						// becomes the last day of February; the end is then recomputed from the
						// new start's month.
						_firstDayPrev = _firstDayPrev.AddMonths(-1);
						_lastDayPrev = _firstDayPrev.EndOfMonth().EndOfDay();
					}
					else
					{
						_firstDay = _firstDay.AddMonths(-1);
						_lastDay = _firstDay.EndOfMonth().EndOfDay();
					}
					break;
				case TypeView.Trimestre:
					if (_popupMode == PopupMode.SecondDate)
					{
						// Goes back three months from the current start; the end comes from
						// EndOfTrimestre of the new start.
						_firstDayPrev = _firstDayPrev.AddMonths(-3);
						_lastDayPrev = _firstDayPrev.EndOfTrimestre().EndOfDay();
					}
					else
					{
						_firstDay = _firstDay.AddMonths(-3);
						_lastDay = _firstDay.EndOfTrimestre().EndOfDay();
					}
					break;
				case TypeView.Year:
					if (_popupMode == PopupMode.SecondDate)
					{
						// Snaps to the start of the year before subtracting one year, so any start
						// date lands on the start of the previous year.
						_firstDayPrev = _firstDayPrev.StartOfYear().AddYears(-1);
						_lastDayPrev = _firstDayPrev.EndOfYear().EndOfDay();
					}
					else
					{
						_firstDay = _firstDay.StartOfYear().AddYears(-1);
						_lastDay = _firstDay.EndOfYear().EndOfDay();
					}
					break;
			}
			UpdateDatePicker();
			CargarReporte();
		}

		/// <summary>
		/// Decides whether stepping back is allowed. It is disabled for the shared list of report
		/// types. For PrevisionVentas it depends on the period and today's date. Every other report
		/// type always allows it.
		/// </summary>
		private void PrevCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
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
				// Every check in this case reads the main range _firstDay/_lastDay, even when
				// _popupMode is SecondDate.
				case ReportType.PrevisionVentas:
				{
					TypeView typeView = _typeView;
					int num;
					switch (typeView)
					{
						case TypeView.Day:
							// Equals compares the full DateTime, so this disables the command only
							// when the start is exactly today at midnight.
							e.CanExecute = !_firstDay.Equals(DateTime.Today);
							break;
						case TypeView.Fortnight:
						case TypeView.Week:
							e.CanExecute = true;
							num = 0;
							// Walks each day from the start while it is earlier than _lastDay and
							// disables the command if any day equals today. Example: start Monday
							// 00:00 and end Sunday at end of day check Monday through Sunday.
							while (_firstDay.AddDays(num) < _lastDay)
							{
								if (_firstDay.AddDays(num).Equals(DateTime.Today))
								{
									e.CanExecute = false;
									break;
								}
								num++;
							}
							break;
						case TypeView.Month:
							// Disabled only when the start's month and year both match today's.
							if (_firstDay.Month.Equals(DateTime.Today.Month))
							{
								e.CanExecute = !_firstDay.Year.Equals(DateTime.Today.Year);
							}
							else
							{
								e.CanExecute = true;
							}
							break;
						case TypeView.Trimestre:
						{
							// inLastMonths compares month numbers only, so a year check is still
							// needed. The first branch covers the last three months within today's
							// year. The next two catch earlier months of the previous year.
							// Example: today 10 Feb 2024 and start 1 Dec 2023. December equals the
							// month two months back, but the year differs, so the first branch
							// fails. The second branch fails because January is not December. The
							// third branch matches December 2023, so the command is disabled.
							bool inLastMonths = _firstDay.Month.Equals(DateTime.Today.AddMonths(-2).Month) || _firstDay.Month.Equals(DateTime.Today.AddMonths(-1).Month) || _firstDay.Month.Equals(DateTime.Today.Month);
							if (inLastMonths && _firstDay.Year.Equals(DateTime.Today.Year) && _firstDay.Month <= DateTime.Today.Month)
							{
								e.CanExecute = false;
							}
							else if (_firstDay.Month.Equals(DateTime.Today.AddMonths(-1).Month) && _firstDay.Year.Equals(DateTime.Today.AddMonths(-1).Year))
							{
								e.CanExecute = false;
							}
							else
							{
								e.CanExecute = !(_firstDay.Month.Equals(DateTime.Today.AddMonths(-2).Month) && _firstDay.Year.Equals(DateTime.Today.AddMonths(-2).Year));
							}
							break;
						}
						case TypeView.Year:
							// Disabled when the start falls in the current year.
							e.CanExecute = !_firstDay.Year.Equals(DateTime.Today.Year);
							break;
						// Any other period type disables stepping back for this report.
						default:
							e.CanExecute = false;
							break;
					}
					break;
				}
				// All remaining report types can always step back.
				default:
					e.CanExecute = true;
					break;
			}
		}
	}
}
