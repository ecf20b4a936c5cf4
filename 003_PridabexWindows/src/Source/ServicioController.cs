/*
 * Drives the service editing screen: it loads a service row into the detail form, saves edits one
 * control at a time, inserts new rows, and handles code and name conflicts by offering to restore
 * deleted records. A history tab is built on first use and charts either sales totals or
 * appointment counts for the current service over a date range, grouped by day or by month.
 * Commands, pickers, the calendar popup and chart clicks all change the shared bound fields, and
 * RefreshHistorial then loads data on a pool thread. That data is published only if the bounds
 * have not changed in the meantime. _detailContent is created only by the DetailContent getter, so
 * the other members assume that getter has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Controller.SearchParam;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Data;
using Pridabex.Windows.Input;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using Parameters = Pridabex.Windows.Parameters;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;
using PrintDialog = System.Windows.Controls.PrintDialog;

namespace Pridabex.Windows.Source
{
	/// <summary>
	/// Editing controller for a single service row, built on EditBaseController's add, edit and
	/// view states. Its overrides supply search, insert, per-control update and delete.
	/// </summary>
	internal class ServicioController : EditBaseController
	{
		#region Delegates

		public delegate void ServicioDelegate();

		#endregion

		#region Variables

		/// <summary>
		/// Holds the ID under which the row is currently stored. GetParamsUpdate keys base updates
		/// on it, so during a code change it still carries the old ID until OnTableKeyUpdated
		/// copies the new one in.
		/// </summary>
		private readonly ServicioRowKey _keySaved;
		/// <summary>
		/// Code text captured when the code box gets focus; it is put back if the box is left empty
		/// outside Add state.
		/// </summary>
		private string _codigo;
		/// <summary>
		/// Row shown in the form. It is null when nothing is loaded and has ServicioID 0 while a
		/// new row is being added.
		/// </summary>
		private ServicioRow _current;
		/// <summary>
		/// Detail form, created only by the DetailContent getter.
		/// </summary>
		private Servicio _detailContent;
		/// <summary>
		/// _fechaFinal holds the earlier bound of the history range and _fechaInicial the later
		/// one. RangoFechas, the pickers and every builder call rely on this order.
		/// </summary>
		private DateTime _fechaFinal;
		private DateTime _fechaInicial;
		/// <summary>
		/// History tab content, created on the first click on the tab. It stays null until then,
		/// and several members check for that before touching it.
		/// </summary>
		private ServiceHistoryControl _historialServicio;
		/// <summary>
		/// Name captured on focus, used in the warning shown when the base update fails.
		/// </summary>
		private string _nombre;
		/// <summary>
		/// Search filters, created lazily by SearchParams. OnExecSearch and the price command read
		/// this field directly.
		/// </summary>
		private ServicioSearchParams _params;
		/// <summary>
		/// Employee filter for sales and appointment queries; null means all employees.
		/// </summary>
		private Guid? _selectedEmpleado;
		/// <summary>
		/// Last search results. The price and ticket commands are enabled only while this list has
		/// entries.
		/// </summary>
		private List<ServicioSearchResult> _servicios;
		private DataSeries _splineInSeries;
		private DataSeries _splineOutSeries;
		/// <summary>
		/// Last sales series built by OnSearchCurrentChangedAsync. It is passed on again when the
		/// history tab does not exist.
		/// </summary>
		private List<VentasInforme> _tempVentasInforme;
		/// <summary>
		/// Chooses whether RefreshHistorialData loads sales or appointments.
		/// </summary>
		private HistoryTabMode _historialMode;
		/// <summary>
		/// Grouping of the history range: Year and Trimestre chart one point per month, while
		/// Fortnight and Month chart one point per day.
		/// </summary>
		private HistoryTabTypeView _typeView;
		/// <summary>
		/// Days selected in the calendar popup. RefreshCalendarSelection rebuilds it for spans up
		/// to 92 days, and it is cleared when the popup is accepted with nothing selected.
		/// </summary>
		private IList<DateTime> _selectedDates;
		/// <summary>
		/// Service and bounds of the last sales load. SelectorInformeCkecked compares against it to
		/// skip a reload that would fetch the same data.
		/// </summary>
		private ServicioRefreshHistorialData _salesDateRange;
		/// <summary>
		/// Service and bounds of the last appointments load, used the same way for the appointments
		/// view.
		/// </summary>
		private ServicioRefreshHistorialData _DatesDateRange;
		/// <summary>
		/// Set to false after a failed insert; OnActivate then discards the unsaved row.
		/// </summary>
		private bool _resultInsert;
		/// <summary>
		/// Transition time of the loaded row, used to put the selector back when the user declines
		/// a change.
		/// </summary>
		private DateTime? _prevTiemTrans;
		/// <summary>
		/// Last character of the text form of the element that took focus from the transition
		/// selector. DoUpdate compares it with '-' and '+' to decide whether to ask before saving.
		/// </summary>
		private String _controlSelTiempTransGetNewFocus;
		/// <summary>
		/// Whether a photo is actually stored. It is needed because RefreshCurrent fills a missing
		/// photo with a placeholder, so Foto is never null after a reload.
		/// </summary>
		private Boolean _currentHasPhoto;
		/// <summary>
		/// True until the appointments view has loaded once, which forces that first load whatever
		/// the stored ranges hold.
		/// </summary>
		private Boolean _firstTimeCom = true;
		/// <summary>
		/// Whether a transition-time change still needs confirmation. It is re-armed on every
		/// activation and cleared after the first Yes.
		/// </summary>
		private Boolean _showQTiempoTran = true;

		#endregion Variables

		#region Init

		public ServicioController()
		{
			// The saved key object lives as long as the controller; its ID is overwritten in place
			// and the object is never replaced.
			_keySaved = new ServicioRowKey();
		}

		#endregion Init

		#region EventHandlers

		#region Servicio

		#region Clasificacion

		/// <summary>
		/// Opens the classification picker for the current row. On OK the row is reloaded and the
		/// search list refreshed, so both show the new classification.
		/// </summary>
		private void BtCambiarClasificacionClick(object sender, EventArgs e)
		{
			var result = ModalWindowExtensions.CustomShowDialog(new SelectorClasificacion(null, _current, null));
			if (result.HasValue && result.Value)
			{
				RefreshCurrent(_current.ServicioID);
				Search();
			}
		}

		#endregion

		#region CheckBoxGenerico

		/// <summary>
		/// Writes the generic-price flag straight to the table rather than through DoUpdate, which
		/// refuses to save this checkbox.
		/// </summary>
		private void CbActivarGenericoClick(object sender, RoutedEventArgs e)
		{
			if (_detailContent.cbActivarGenerico.IsChecked.HasValue)
			{
				_detailContent.txtPVPMin.IsEnabled = _detailContent.cbActivarGenerico.IsChecked.Value;
				_detailContent.txtPVPMax.IsEnabled = _detailContent.cbActivarGenerico.IsChecked.Value;
				if (_detailContent.cbActivarGenerico.IsChecked.Value)
				{

					Service.Common.Update("Servicio", "ActivarGenerico", true, "ServicioID", _current.ServicioID);
					// When the flag is switched on, a missing minimum or maximum is filled with
					// the sale price and saved, so both bounds exist. For example, with Pvp 30 and
					// no PvpMax, the maximum box shows 30 and 30 is stored.
					if (_current.PvpMax.HasValue)
						_detailContent.txtPVPMax.Value = _current.PvpMax.Value;
					else
					{
						_detailContent.txtPVPMax.Value = _current.Pvp;
						_current.PvpMax = _current.Pvp;
						Service.Common.Update("Servicio", "PvpMax", _current.Pvp, "ServicioID", _current.ServicioID);
					}
					if (_current.PvpMin.HasValue)
						_detailContent.txtPVPMin.Value = _current.PvpMin.Value;
					else
					{
						_detailContent.txtPVPMin.Value = _current.Pvp;
						_current.PvpMin = _current.Pvp;
						Service.Common.Update("Servicio", "PvpMin", _current.Pvp, "ServicioID", _current.ServicioID);
					}
				}
				else
					Service.Common.Update("Servicio", "ActivarGenerico", false, "ServicioID", _current.ServicioID);
			}
		}
		#endregion

		#endregion

		#region Historial

		/// <summary>
		/// Builds the history tab on first use. The initial message is visible only before that,
		/// and hiding it keeps this block from running again. The block wires every history
		/// handler, starts in sales mode with Year grouping over the last twelve months, and
		/// triggers the first load.
		/// </summary>
		private void TbiHistorialPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (_detailContent.iniMessage.Visibility==Visibility.Visible)
			{
				_historialServicio = new ServiceHistoryControl();
				_detailContent.iniMessage.Visibility = Visibility.Hidden;
				_detailContent.tbiHistorial.Content = _historialServicio;
				_historialServicio.btnVentas.Checked += SelectorInformeCkecked;
				_historialServicio.btnCitas.Checked += SelectorInformeCkecked;
				_historialServicio.btnOpenCalendar.Click += BtnOpenCalendarClick;
				_historialServicio.btnPopupAceptar.Click += BtnPopupAceptarClick;
				_historialServicio.btnPopupCancelar.Click += BtnPopupCancelarClick;
				_historialServicio.btnPopupCancelarr.Click += BtnPopupCancelarClick;
				_historialServicio.btnPopupAceptarr.Click += BtnPopupAceptarClick;
				_historialServicio.dtFechaInicio.SelectionChanged += DtFechaInicioSelectionChanged;
				_historialServicio.dtFechaFin.SelectionChanged += DtFechaFinSelectionChanged;
				_historialServicio.btnConfEmpleados.Click += BtnConfEmpleadosClick;
				_historialServicio.btnPopupConfEmpleadosAceptar.Click += BtnPopupConfEmpleadosAceptarClick;
				_historialServicio.btnPopupConfEmpleadosCancelar.Click += BtnPopupConfEmpleadosCancelarClick;
				_historialServicio.btnExport.Click += BtnExportClick;
				_historialServicio.btnPopupExportAceptar.Click += BtnPopupExportAceptarClick;
				_historialServicio.btnPopupExportCancelar.Click += BtnPopupExportCancelarClick;
				_historialServicio.btnPrintHistorial.Click += BtnPrintHistorialClick;
				_historialServicio.radChartArea.ItemClick += RadChartAreaItemClick;
				_historialServicio.radChartArea.ItemToolTipOpening += radChartArea_ItemToolTipOpening;
				_historialServicio.btnVentas.IsChecked = true;
				_historialServicio.btnCitas.IsChecked = false;
				_historialServicio.grdVentas.Visibility = Visibility.Visible;
				_historialServicio.grdCitas.Visibility = Visibility.Hidden;

				// The later bound is today and the earlier bound twelve months back.
				_fechaInicial = DateTime.Today;
				_fechaFinal = DateTime.Today.AddMonths(-12);

				_splineInSeries = new DataSeries();
				_splineOutSeries = new DataSeries();
				_selectedEmpleado = null;
				// SetTypeView must run before RefreshToolTipButtons below, which copies the labels
				// it sets onto the arrow buttons.
				SetTypeView(HistoryTabTypeView.Year);
				_fechaInicial = DateTime.Today;
				_fechaFinal = DateTime.Today.AddMonths(-12);
				_historialServicio.txtSelectedDate.Text = RangoFechas;
				_historialServicio.dtFechaInicio.SelectedDate = _fechaInicial;
				_historialServicio.dtFechaFin.SelectedDate = _fechaFinal;

				// Export formats offered. ExportTheFile switches on these exact strings.
				_historialServicio.cmbFormato.ItemsSource = new[] { "PNG", "BMP", "XLSX", "XPS" };
				_historialMode = HistoryTabMode.Sales;

				RefreshToolTipButtons();
				RefreshHistorial();
			}
		}

		/// <summary>
		/// Takes the picked later bound and rejects it unless it falls after the earlier bound, so
		/// equal dates are rejected too. The picker is then set to the other picker's date, and the
		/// warning is queued on the dispatcher rather than shown inside the selection event.
		/// </summary>
		private void DtFechaInicioSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_historialServicio.dtFechaInicio.SelectedDate != null)
				_fechaInicial = _historialServicio.dtFechaInicio.SelectedDate.Value;
			if (_fechaFinal >= _fechaInicial)
			{
				_historialServicio.dtFechaInicio.SelectedDate = _historialServicio.dtFechaFin.SelectedDate.Value;
				_fechaInicial = _fechaFinal;
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(Action), null);
			}
		}

		/// <summary>
		/// Dispatcher callback that shows the range-order warning; it always returns null.
		/// </summary>
		private object Action(object o)
		{
			MessageBoxPridaBex.Show(TextResources.ErrorFechaFinal, "Pridabex",
									MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return null;
		}

		/// <summary>
		/// Counterpart for the earlier bound. A pick on or after the later bound is replaced by the
		/// later bound, and the same warning is queued.
		/// </summary>
		private void DtFechaFinSelectionChanged(object sender, SelectionChangedEventArgs e)
		{

			if (_historialServicio.dtFechaFin.SelectedDate != null)
				_fechaFinal = _historialServicio.dtFechaFin.SelectedDate.Value;
			// The earlier bound starts at the chosen day's midnight, so the whole day is in range.
			if (_fechaFinal >= _fechaInicial)
			{
				_historialServicio.dtFechaFin.SelectedDate = _historialServicio.dtFechaInicio.SelectedDate.Value;
				_fechaFinal = _fechaInicial;
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(Action), null);
			}
		}

		/// <summary>
		/// Recomputes the calendar selection and the grouping from the bounds. A span up to 92 days
		/// selects every day from the earlier to the later bound, while a longer span leaves the
		/// calendar as it was. For example, a 75-day difference selects 76 days and picks
		/// Trimestre, and a 40-day difference picks Month. _typeView is assigned directly, so the
		/// arrow labels keep their old text until SetTypeView runs.
		/// </summary>
		public void RefreshCalendarSelection()
		{
			if (_selectedDates == null)
			{
				_selectedDates = new List<DateTime>();
			}
			// Later bound minus earlier bound, so Days is not negative while the order holds.
			var time = _fechaInicial - _fechaFinal;
			if (time.Days <= 92)
			{
				_selectedDates.Clear();
				for (var day = _fechaFinal; day.Date <= _fechaInicial.Date; day = day.AddDays(1))
					_selectedDates.Add(day);

				_historialServicio.calendar.SelectedDates.Clear();
				_historialServicio.calendar.SelectedDates.AddRange(_selectedDates);
			}

			_typeView = time.Days > 60 ? HistoryTabTypeView.Trimestre : HistoryTabTypeView.Month;
		}

		/// <summary>
		/// Resets the range to the period around today for the current grouping and updates the
		/// pickers. Unlike the arrow commands, it never reloads the history.
		/// </summary>
		private void BackToStartViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			_fechaFinal = DateTime.Today.GetMonthLimit();
			_fechaInicial = DateTime.Today;
			switch (_typeView)
			{
				case HistoryTabTypeView.Fortnight:
					// Fortnights split each month at the 16th. Before that day the range runs from
					// day 1 to one second before the 16th; from the 16th on, it runs from day 16
					// to one second before the next month's first day. For example, on day 10 the
					// range ends at 15 23:59:59.
					if (DateTime.Today.Day < 16)
					{
						_fechaInicial = (new DateTime(_fechaInicial.Year, _fechaFinal.Month, 16)).AddSeconds(-1);
						_fechaFinal = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 1);
					}
					else
					{
						_fechaInicial = (new DateTime(_fechaInicial.Year, _fechaFinal.Month, 1).AddMonths(1)).AddSeconds(-1);
						_fechaFinal = new DateTime(_fechaInicial.Year, _fechaFinal.Month, 16);
					}
					break;
				case HistoryTabTypeView.Month:
					_fechaFinal = _fechaFinal.GetMonthLimit();
					_fechaInicial = _fechaFinal.GetMonthStart();

					break;

				case HistoryTabTypeView.Trimestre:
					_fechaFinal = _fechaFinal.GetTrimestreLimit();
					_fechaInicial = _fechaFinal.GetTrimestreStart();
					break;
				case HistoryTabTypeView.Year:
					_fechaInicial = _fechaInicial.GetYearStart();
					_fechaFinal = _fechaInicial.GetYearLimit();
					break;
			}

			UpdateDatePicker();
		}

		private void BackToStartViewCommandHandlerCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Switches to fortnight grouping and derives the range from the earlier bound through the
		/// fortnight helpers. The month, quarter and year commands below follow the same pattern
		/// with their own helpers, and they only update the pickers.
		/// </summary>
		private void FortnightViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(HistoryTabTypeView.Fortnight);
			_fechaFinal = _fechaFinal.GetFortnightLimit();
			_fechaInicial = _fechaFinal.GetFornightStart();
			UpdateDatePicker();
		}

		private void FortnightViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void MonthViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(HistoryTabTypeView.Month);
			_fechaFinal = _fechaFinal.GetMonthLimit();
			_fechaInicial = _fechaFinal.GetMonthStart();
			UpdateDatePicker();
		}

		private void MonthViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}


		private void TrimestreViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(HistoryTabTypeView.Trimestre);
			_fechaFinal = _fechaFinal.GetTrimestreLimit();
			_fechaInicial = _fechaFinal.GetTrimestreStart();

			UpdateDatePicker();
		}

		private void TrimestreViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void YearViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SetTypeView(HistoryTabTypeView.Year);
			_fechaFinal = _fechaFinal.GetYearLimit();
			_fechaInicial = _fechaFinal.GetYearStart();
			UpdateDatePicker();
		}

		private void YearViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Moves the range one period back for the current grouping. It reloads only when one of
		/// the four arrow buttons is in the pressed state; otherwise only the pickers change.
		/// </summary>
		private void PrevCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			switch (_typeView)
			{
				case HistoryTabTypeView.Fortnight:
					// In fortnight grouping, an earlier bound on day 1 marks a first half, so the
					// step goes to day 16 of the previous month through that month's last second.
					// Otherwise the step goes to day 1 through 15 23:59:59 of the same month.
					if (_fechaFinal.Day == 1)
					{
						_fechaFinal = new DateTime(_fechaFinal.AddMonths(-1).Year, _fechaFinal.AddMonths(-1).Month, 16);
						_fechaInicial = (new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1).AddMonths(1)).AddSeconds(-1);
					}
					else
					{
						_fechaFinal = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1);
						_fechaInicial = (new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16)).AddSeconds(-1);
					}
					break;

				case HistoryTabTypeView.Month:
					_fechaFinal = _fechaFinal.AddMonths(-1);
					_fechaInicial = _fechaFinal.GetMonthStart().AddSeconds(-1);
					break;

				// A quarter step shifts both bounds by exactly three months, so the width of a
				// custom range is kept. The end moves from the day after it, so a month end stays
				// a month end.
				case HistoryTabTypeView.Trimestre:
					_fechaFinal = _fechaFinal.AddMonths(-3);
					_fechaInicial = _fechaInicial.AddDays(1).AddMonths(-3).AddDays(-1);
					break;
				case HistoryTabTypeView.Year:
					_fechaFinal = _fechaFinal.AddMonths(-12);
					_fechaInicial = _fechaFinal.GetYearStart().AddSeconds(-1);
					break;
			}
			UpdateDatePicker();
			if (_historialServicio.btnNextt.IsPressed || _historialServicio.btnBackk.IsPressed ||
				_historialServicio.btnNex.IsPressed || _historialServicio.btnBack.IsPressed)
			{
				_historialServicio.txtSelectedDate.Text = RangoFechas;
				RefreshCalendarSelection();
				RefreshHistorial();
			}
		}

		private void PrevCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Forward counterpart of PrevCommandHandler, with the same reload condition.
		/// </summary>
		private void NexttCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			switch (_typeView)
			{
				case HistoryTabTypeView.Fortnight:
					// From a first half (day 1) the step goes to day 16 through the month's last
					// second. From a second half it goes to day 1 through 15 23:59:59 of the next
					// month, so 16-to-end of one month becomes 1-to-15 of the following one.
					if (_fechaFinal.Day == 1)
					{
						_fechaFinal = new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16);
						_fechaInicial = (new DateTime(_fechaFinal.Year, _fechaFinal.Month, 1).AddMonths(1)).AddSeconds(-1);
					}
					else
					{
						_fechaFinal = new DateTime(_fechaFinal.AddMonths(1).Year, _fechaFinal.AddMonths(1).Month, 1);
						_fechaInicial = (new DateTime(_fechaFinal.Year, _fechaFinal.Month, 16)).AddSeconds(-1);
					}
					break;

				case HistoryTabTypeView.Month:
					_fechaFinal = _fechaFinal.AddMonths(1);
					_fechaInicial = _fechaFinal.GetMonthStart().AddSeconds(-1);
					break;

				// Forward quarter step, mirroring the backward one: both bounds move three months
				// ahead.
				case HistoryTabTypeView.Trimestre:
					_fechaFinal = _fechaFinal.AddMonths(3);
					_fechaInicial = _fechaInicial.AddDays(1).AddMonths(3).AddDays(-1);
					break;
				case HistoryTabTypeView.Year:
					_fechaFinal = _fechaFinal.AddMonths(12);
					_fechaInicial = _fechaFinal.GetYearStart().AddSeconds(-1);
					break;
			}
			UpdateDatePicker();
			if (_historialServicio.btnNextt.IsPressed || _historialServicio.btnBackk.IsPressed ||
				_historialServicio.btnNex.IsPressed || _historialServicio.btnBack.IsPressed)
			{
				_historialServicio.txtSelectedDate.Text = RangoFechas;
				RefreshCalendarSelection();
				RefreshHistorial();
			}
		}

		private void NexttCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Pushes the bound fields into the two pickers: the later bound into the start picker and
		/// the earlier bound into the end picker.
		/// </summary>
		private void UpdateDatePicker()
		{
			_historialServicio.dtFechaInicio.SelectedDate = _fechaInicial;
			_historialServicio.dtFechaFin.SelectedDate = _fechaFinal;
		}

		/// <summary>
		/// Switches the history between sales and appointments. Each branch toggles the grids and
		/// buttons and sets the mode read by RefreshHistorialData. It reloads only when that mode's
		/// stored range differs from the current bounds or service.
		/// </summary>
		private void SelectorInformeCkecked(object sender, RoutedEventArgs e)
		{
			var boton = sender as ToggleButton;
			var key = new ServicioRowKey();
			key.ServicioID = _current.ServicioID;
			if (boton != null)
				switch (boton.Name)
				{
					case "btnVentas":
						_historialServicio.btnVentas.IsChecked = true;
						_historialServicio.btnCitas.IsChecked = false;
						_historialServicio.grdVentas.Visibility = Visibility.Visible;
						_historialServicio.grdCitas.Visibility = Visibility.Hidden;
						_historialServicio.btnOpenCalendar.Visibility = Visibility.Visible;
						_historialServicio.btnConfEmpleados.Visibility = Visibility.Visible;
						_historialMode = HistoryTabMode.Sales;

						// Switching back to sales reloads when either bound differs from the
						// last sales load or the service has changed.
						if ((_salesDateRange.FechaInicial != _fechaInicial || _salesDateRange.FechaFinal != _fechaFinal) || _current.ServicioID != _salesDateRange.EntityID.ServicioID)
							RefreshHistorial();
						break;
					case "btnCitas":
						_historialServicio.btnVentas.IsChecked = false;
						_historialServicio.btnCitas.IsChecked = true;
						_historialServicio.grdVentas.Visibility = Visibility.Hidden;
						_historialServicio.grdCitas.Visibility = Visibility.Visible;
						_historialServicio.btnOpenCalendar.Visibility = Visibility.Visible;
						_historialServicio.btnConfEmpleados.Visibility = Visibility.Hidden;
						_historialMode = HistoryTabMode.Dates;
						// The first switch to appointments always loads, because _DatesDateRange
						// may still hold the range copied from the first sales load.
						if (_firstTimeCom)
						{
							RefreshHistorial();
						}
						else if ((_DatesDateRange.FechaInicial != _fechaInicial || _DatesDateRange.FechaFinal != _fechaFinal) || _current.ServicioID != _DatesDateRange.EntityID.ServicioID)
							RefreshHistorial();

						_firstTimeCom = false;
						break;
				}
		}

		/// <summary>
		/// Copies the labels and tooltips that SetTypeView placed on btnPrev and btnNext onto both
		/// pairs of arrow buttons.
		/// </summary>
		private void RefreshToolTipButtons()
		{
			_historialServicio.btnBackk.Content = _historialServicio.btnPrev.Text;
			_historialServicio.btnBackk.ToolTip = _historialServicio.btnPrev.ToolTip;
			_historialServicio.btnNextt.Content = _historialServicio.btnNext.Text;
			_historialServicio.btnNextt.ToolTip = _historialServicio.btnNext.ToolTip;
			_historialServicio.btnBack.Content = _historialServicio.btnPrev.Text;
			_historialServicio.btnBack.ToolTip = _historialServicio.btnPrev.ToolTip;
			_historialServicio.btnNex.Content = _historialServicio.btnNext.Text;
			_historialServicio.btnNex.ToolTip = _historialServicio.btnNext.ToolTip;
		}

		/// <summary>
		/// Snapshots the service and bounds, shows the spinner and runs the load on a thread-pool
		/// thread. A failure there only hides the spinner through Dispatch, and the previously
		/// shown data stays in place.
		/// </summary>
		private void RefreshHistorial()
		{
			var refresHistTabData =
				new ServicioRefreshHistorialData { EntityID = new ServicioRowKey { ServicioID = _current.ServicioID }, FechaInicial = _fechaInicial, FechaFinal = _fechaFinal };
			_historialServicio.LoadingSmall.Visibility = Visibility.Visible;
			ThreadPool.QueueUserWorkItem(refresHistView =>
			{
				try
				{
					RefreshHistorialData(refresHistView as ServicioRefreshHistorialData);
				}
				catch (Exception)
				{
					_historialServicio.LoadingSmall.Dispatch(load => load.Visibility = Visibility.Hidden);
				}
			}, refresHistTabData);
		}


		/// <summary>
		/// Runs on the pool thread. It records the requested range as the last load for the mode
		/// and builds the series from the live bound fields. It publishes through Dispatch only if
		/// those fields still equal the snapshot; a stale result is dropped, and the spinner is
		/// left for the newer request to hide.
		/// </summary>
		private void RefreshHistorialData(ServicioRefreshHistorialData refresHistTabData)
		{

			switch (_historialMode)
			{
				case HistoryTabMode.Sales:
					_salesDateRange = new ServicioRefreshHistorialData { EntityID = new ServicioRowKey { ServicioID = refresHistTabData.EntityID.ServicioID }, FechaInicial = refresHistTabData.FechaInicial, FechaFinal = refresHistTabData.FechaFinal };

					// Before any appointments load, the appointments range starts as this same
					// object.
					if (_DatesDateRange == null)
						_DatesDateRange = _salesDateRange;

					// Year and Trimestre chart months and the other groupings chart days; the
					// earlier bound is passed as the builders' start.
					var dataVentaHistory =
							_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre ?
							CreateDataByMonth(refresHistTabData.EntityID.ServicioID, _selectedEmpleado, _fechaFinal, _fechaInicial)
						: CreateDataByDay(refresHistTabData.EntityID.ServicioID, _selectedEmpleado, _fechaFinal, _fechaInicial);
					if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
					{
						_historialServicio.radChart.Dispatch(r => r.ItemsSource = dataVentaHistory);
						// The list gets a reversed copy so the newest period comes first, while
						// the chart keeps chronological order.
						var listData = new List<VentasInforme>(dataVentaHistory);
						listData.Reverse();
						_historialServicio.lstResultadoVentas.Dispatch(r => r.ItemsSource = listData);
					}
					else
						return;

					break;
				case HistoryTabMode.Dates:
					_DatesDateRange = new ServicioRefreshHistorialData {
						EntityID = new ServicioRowKey {
							ServicioID = refresHistTabData.EntityID.ServicioID
						},
						FechaInicial =
							refresHistTabData.FechaInicial,
						FechaFinal =
							refresHistTabData.FechaFinal
					};

					var dataCitaHistory =
						_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre ?
						CreateCitasByMonth(refresHistTabData.EntityID.ServicioID, _selectedEmpleado, _fechaFinal, _fechaInicial)
					: CreateCitasByDay(refresHistTabData.EntityID.ServicioID, _selectedEmpleado, _fechaFinal, _fechaInicial);

					if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
					{
						_historialServicio.radChartCitas.Dispatch(r => r.ItemsSource = dataCitaHistory);
						// Appointments use the same list for the chart and the grid, both in
						// chronological order.
						_historialServicio.lstResultadoCitas.Dispatch(r => r.ItemsSource = dataCitaHistory);
					}
					else
						return;


					break;
			}


			if (refresHistTabData.FechaInicial == _fechaInicial && refresHistTabData.FechaFinal == _fechaFinal)
				_historialServicio.LoadingSmall.Dispatch(load => load.Visibility = Visibility.Hidden);
		}

		/// <summary>
		/// Sets the grouping and the matching previous and next texts on btnPrev and btnNext.
		/// Callers run RefreshToolTipButtons afterwards to copy them to the arrow buttons.
		/// </summary>
		private void SetTypeView(HistoryTabTypeView value)
		{
			_typeView = value;
			switch (_typeView)
			{
				case HistoryTabTypeView.Fortnight:
					_historialServicio.btnPrev.Text = TextResources.QuinAnt;
					_historialServicio.btnPrev.ToolTip = TextResources.QuinAnt;
					_historialServicio.btnNext.Text = TextResources.QuinSig;
					_historialServicio.btnNext.ToolTip = TextResources.QuinSig;
					break;
				case HistoryTabTypeView.Month:
					_historialServicio.btnPrev.Text = TextResources.MesAnt;
					_historialServicio.btnPrev.ToolTip = TextResources.MesAnt;
					_historialServicio.btnNext.Text = TextResources.MesSig;
					_historialServicio.btnNext.ToolTip = TextResources.MesSig;
					break;
				case HistoryTabTypeView.Trimestre:
					_historialServicio.btnPrev.Text = TextResources.TriAnt;
					_historialServicio.btnPrev.ToolTip = TextResources.TriAnt;
					_historialServicio.btnNext.Text = TextResources.TriSig;
					_historialServicio.btnNext.ToolTip = TextResources.TriSig;
					break;
				case HistoryTabTypeView.Year:
					_historialServicio.btnPrev.Text = TextResources.AñoAnt;
					_historialServicio.btnPrev.ToolTip = TextResources.AñoAnt;
					_historialServicio.btnNext.Text = TextResources.AñoSig;
					_historialServicio.btnNext.ToolTip = TextResources.AñoSig;
					break;
			}
		}

		#region Calendar

		/// <summary>
		/// Toggles the calendar popup and closes the other popups, so only one is open at a time.
		/// Each time it opens, selectable dates end a year from today and the calendar is reset to
		/// today.
		/// </summary>
		private void BtnOpenCalendarClick(object sender, RoutedEventArgs e)
		{
			_historialServicio.calendarPopup.IsOpen = !_historialServicio.calendarPopup.IsOpen;

			if (_historialServicio.confEmpleadosPopup.IsOpen)
				_historialServicio.confEmpleadosPopup.IsOpen = false;
			if (_historialServicio.confGeneralPopup.IsOpen)
				_historialServicio.confGeneralPopup.IsOpen = false;
			if (_historialServicio.exportPopup.IsOpen)
				_historialServicio.exportPopup.IsOpen = false;

			_historialServicio.calendar.SelectableDateEnd = DateTime.Today.AddYears(1);
			_historialServicio.calendar.SelectedDate = DateTime.Today;
		}

		/// <summary>
		/// Cancels by reading the bounds back from the range text, which RangoFechas writes as
		/// "earlier - later". This works only while the short date text contains no '-'.
		/// </summary>
		private void BtnPopupCancelarClick(object sender, RoutedEventArgs e)
		{
			var fechas = _historialServicio.txtSelectedDate.Text.Split('-');
			_fechaInicial = Convert.ToDateTime(fechas[1]);
			_fechaFinal = Convert.ToDateTime(fechas[0]);
			UpdateDatePicker();
			_historialServicio.calendarPopup.IsOpen = false;
		}

		/// <summary>
		/// Applies the popup. On the calendar tab, an empty selection gives a default range ending
		/// today: three months for Trimestre, twelve for Year, and 30 days otherwise. A non-empty
		/// selection uses its first and last day as bounds and its size to pick the grouping.
		/// </summary>
		private void BtnPopupAceptarClick(object sender, RoutedEventArgs e)
		{
			if (_historialServicio.tabCalendar.IsSelected)
			{
				_historialServicio.radChart.DefaultView.ChartArea.EnableAnimations = true;
				if (_historialServicio.calendar.SelectedDates.Count == 0)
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
					var selecteds = new List<DateTime>();
					selecteds.AddRange(_historialServicio.calendar.SelectedDates);
					selecteds.Sort();
					_selectedDates = selecteds;
					_fechaFinal = selecteds[0];
					_fechaInicial = selecteds[selecteds.Count - 1];
					// The number of selected days decides, not the span: 40 selected days give
					// Year grouping and 20 give Month.
					if (selecteds.Count > 31)
						_typeView = HistoryTabTypeView.Year;
					else
						_typeView = HistoryTabTypeView.Month;
				}
				_historialServicio.txtSelectedDate.Text = RangoFechas;
				_historialServicio.dtFechaInicio.SelectedDate = _fechaInicial;
				_historialServicio.dtFechaFin.SelectedDate = _fechaFinal;
				RefreshHistorial();
			}
			// The advanced tab takes the bounds already set through the pickers, recomputes the
			// calendar selection and grouping, and closes the popup.
			if (_historialServicio.tabAdvance.IsSelected)
			{
				_historialServicio.txtSelectedDate.Text = RangoFechas;
				RefreshCalendarSelection();
				RefreshToolTipButtons();
				RefreshHistorial();
				_historialServicio.calendarPopup.IsOpen = false;
			}
		}

		#endregion Calendar

		#region ConfEmpleados

		private void BtnConfEmpleadosClick(object sender, RoutedEventArgs e)
		{
			_historialServicio.confEmpleadosPopup.IsOpen = !_historialServicio.confEmpleadosPopup.IsOpen;
			if (_historialServicio.confGeneralPopup.IsOpen)
				_historialServicio.confGeneralPopup.IsOpen = false;
			if (_historialServicio.calendarPopup.IsOpen)
				_historialServicio.calendarPopup.IsOpen = false;

			var list = new List<EmpleadoRow>();
			list.Add(new EmpleadoRow { EmpleadoID = new Guid(), Nombre = "Todos" });

			list.AddRange(TicketManager.Current.EmpleadoManager.View.Cast<EmpleadoRow>());

			_historialServicio.lstEmpleados.ItemsSource = list;

			if (!_selectedEmpleado.HasValue)
				return;
			foreach (var empleadoRow in list)
			{
				if (empleadoRow.EmpleadoID.Equals(_selectedEmpleado.Value))
					_historialServicio.lstEmpleados.SelectedItem = empleadoRow;
			}
		}

		private void BtnPopupConfEmpleadosCancelarClick(object sender, RoutedEventArgs e)
		{
			_historialServicio.confEmpleadosPopup.IsOpen = false;
		}

		private void BtnPopupConfEmpleadosAceptarClick(object sender, RoutedEventArgs e)
		{
			_historialServicio.radChart.DefaultView.ChartArea.EnableAnimations = true;
			_historialServicio.confEmpleadosPopup.IsOpen = false;
			var empleadoSeleccionado = _historialServicio.lstEmpleados.SelectedItem as EmpleadoRow;
			if (empleadoSeleccionado != null && empleadoSeleccionado.Nombre != "Todos")
				_selectedEmpleado = empleadoSeleccionado.EmpleadoID;
			else
				_selectedEmpleado = null;
			RefreshHistorial();
		}

		#endregion ConfEmpleados

		#region Exportar

		private void BtnExportClick(object sender, RoutedEventArgs e)
		{
			_historialServicio.exportPopup.IsOpen = !_historialServicio.exportPopup.IsOpen;
			if (_historialServicio.confEmpleadosPopup.IsOpen)
				_historialServicio.confEmpleadosPopup.IsOpen = false;
			if (_historialServicio.confGeneralPopup.IsOpen)
				_historialServicio.confGeneralPopup.IsOpen = false;
			if (_historialServicio.calendarPopup.IsOpen)
				_historialServicio.calendarPopup.IsOpen = false;
		}

		private void BtnPopupExportCancelarClick(object sender, RoutedEventArgs e)
		{
			_historialServicio.exportPopup.IsOpen = false;
		}

		/// <summary>
		/// Asks for confirmation, then a target file, and exports whichever chart is visible. A
		/// cancelled dialog leaves an empty file name and nothing is written. Any exception,
		/// including one raised when no format is selected, shows the path error.
		/// </summary>
		private void BtnPopupExportAceptarClick(object sender, RoutedEventArgs e)
		{
			_historialServicio.exportPopup.IsOpen = false;

			var p = MessageBoxPridaBex.Show(TextResources.QuestionExportNow, "Pridabex", MessageBoxButtons.YesNo,
									   MessageBoxIcon.Question);
			if (p != System.Windows.MessageBoxResult.Yes) return;

			try
			{
				var isVentas = true;
				if (_historialServicio.grdCitas.Visibility == Visibility.Visible)
					isVentas = false;

				var saveFileDialog = PrepareSaveDialog();

				saveFileDialog.ShowDialog();
				var fileName = saveFileDialog.FileName;

				if (fileName != string.Empty)
				{
					ExportTheFile(fileName, isVentas);

					MessageBoxPridaBex.Show(TextResources.InfoExportar, "Pridabex",
											MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception)
			{
				MessageBoxPridaBex.Show(TextResources.ErrorRutaExportar, "Pridabex",
										MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Picks the writer from the selected format. PNG and BMP save the chart as an image at 96
		/// dpi, XLSX and XPS use the chart's own exporters, and any other value falls back to PNG.
		/// </summary>
		private void ExportTheFile(string fileName, bool isVentas)
		{
			switch (_historialServicio.cmbFormato.SelectedItem.ToString())
			{
				case "PNG":
					if (isVentas)
						_historialServicio.radChart.Save(fileName, 96, 96, new PngBitmapEncoder());
					else
						_historialServicio.radChartCitas.Save(fileName, 96, 96, new PngBitmapEncoder());
					break;
				case "BMP":
					if (isVentas)
						_historialServicio.radChart.Save(fileName, 96, 96, new BmpBitmapEncoder());
					else
						_historialServicio.radChartCitas.Save(fileName, 96, 96, new BmpBitmapEncoder());
					break;
				case "XLSX":
					if (isVentas)
						_historialServicio.radChart.ExportToExcelML(fileName);
					else
						_historialServicio.radChartCitas.ExportToExcelML(fileName);
					break;
				case "XPS":
					if (isVentas)
						_historialServicio.radChart.ExportToXps(fileName);
					else
						_historialServicio.radChartCitas.ExportToXps(fileName);
					break;
				default:
					if (isVentas)
						_historialServicio.radChart.Save(fileName, 96, 96, new PngBitmapEncoder());
					else
						_historialServicio.radChartCitas.Save(fileName, 96, 96, new PngBitmapEncoder());
					break;
			}
		}

		#endregion Exportar

		/// <summary>
		/// Prints the visible history. When the chart section is selected (accordion index 0), the
		/// chart goes straight to PrintVisual without showing the dialog. Otherwise the dialog is
		/// shown and the list is paginated to its printable area.
		/// </summary>
		private void BtnPrintHistorialClick(object sender, RoutedEventArgs e)
		{
			if (_historialServicio.btnVentas.IsChecked != null && _historialServicio.btnVentas.IsChecked.Value)
			{
				if (_historialServicio.historialAccordionVentas.SelectedIndex == 0)
				{
					var printDialog1 = new PrintDialog();
					printDialog1.PrintVisual(_historialServicio.radChart,
											 "Gráfica Historial de Ventas");
					return;
				}


				var printDialog = new PrintDialog();

				bool? p = printDialog.ShowDialog();

				if (p != true) return;
				var paginator = new TabularPaginator(_historialServicio.lstResultadoVentas.Items.Cast<object>().ToList(),
														"Listado Historial de Ventas por Servicio", true, new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight));
				printDialog.PrintDocument(paginator, "Listado Historial de Ventas");
			}
			else if (_historialServicio.btnVentas.IsChecked != null)
			{
				if (_historialServicio.citasAccordion.SelectedIndex == 0)
				{

					var printDialog1 = new PrintDialog();
					printDialog1.PrintVisual(_historialServicio.radChartCitas,
											 "Gráfica Historial de Citas");
					return;
				}

				var printDialog = new PrintDialog();

				bool? p = printDialog.ShowDialog();

				if (p != true) return;
				var paginator = new TabularPaginator(_historialServicio.lstResultadoCitas.Items.Cast<object>().ToList(),
														"Listado Historial de Citas por Producto", true, new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight));
				printDialog.PrintDocument(paginator, "Listado Historial de Citas");
			}
		}

		/// <summary>
		/// Drills into one month from a monthly chart. Day groupings return at once because their
		/// points are already days. Otherwise the range becomes the clicked month and the grouping
		/// switches to Month before the reload.
		/// </summary>
		private void RadChartAreaItemClick(object sender, ChartItemClickEventArgs e)
		{
			if (_typeView == HistoryTabTypeView.Fortnight || _typeView == HistoryTabTypeView.Month)
				return;

			try
			{
				var ventasInforme = e.DataPoint.DataItem as VentasInforme;
				// Without a VentasInforme item, the month comes from the category label in the
				// "month year" form written by the monthly builders. The year part keeps its
				// leading space, which Convert.ToInt32 accepts.
				if (ventasInforme == null)
				{
					var fecha = e.DataPoint.XCategory;
					var mesNumero = 0;
					var inicioFecha = fecha.IndexOf(" ");
					var agno = Convert.ToInt32(fecha.Substring(inicioFecha, fecha.Length - inicioFecha));
					var nombreMes = fecha.Substring(0, inicioFecha);
					// Only the lowercase abbreviations listed are recognised. Any other name
					// leaves the month at 0, the DateTime constructor throws, and the empty catch
					// makes the click do nothing.
					switch (nombreMes)
					{
						case "ene":
							mesNumero = 1;
							break;
						case "feb":
							mesNumero = 2;
							break;
						case "mar":
							mesNumero = 3;
							break;
						case "abr":
							mesNumero = 4;
							break;
						case "may":
							mesNumero = 5;
							break;
						case "jun":
							mesNumero = 6;
							break;
						case "jul":
							mesNumero = 7;
							break;
						case "ago":
							mesNumero = 8;
							break;
						case "sep":
							mesNumero = 9;
							break;
						case "oct":
							mesNumero = 10;
							break;
						case "nov":
							mesNumero = 11;
							break;
						case "dic":
							mesNumero = 12;
							break;
					}
					var itemFecha = new DateTime(agno, mesNumero, 1);
					_fechaInicial = itemFecha.GetMonthStart();
					_fechaFinal = itemFecha.GetMonthLimit();
				}
				else
				{
					_fechaInicial = ventasInforme.Fecha.GetMonthStart();
					_fechaFinal = ventasInforme.Fecha.GetMonthLimit();
				}

				_historialServicio.txtSelectedDate.Text = RangoFechas;
				_typeView = HistoryTabTypeView.Month;
				RefreshHistorial();
			}
			catch { }
		}

		/// <summary>
		/// Shows the point value as currency with no decimals in the current culture, so 1234.56
		/// appears rounded to 1235.
		/// </summary>
		private static void radChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
		{
			tooltip.Content = string.Format("Total {0:C0}", e.DataPoint.YValue);
		}

		/// <summary>
		/// Builds one sales point per calendar month, from the month of the start date through the
		/// month containing the end date. The end is pushed to the last millisecond of its day so
		/// that its month is included. For example, a start on the 15th of month 3 and an end on
		/// the 10th of month 6 give points for months 3, 4, 5 and 6.
		/// </summary>
		private List<VentasInforme> CreateDataByMonth(long? servicioID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
		{
			var result = new List<VentasInforme>();
			DateTime day = fechaInicial.Date, final = fechaFinal.Date;
			final = final.AddDays(1);
			final = final.AddMilliseconds(-1);
			var start = new DateTime(day.Year, day.Month, 1);
			var fin = start.GetMonthStart();
			// Labels are the abbreviated month and the year, the text RadChartAreaItemClick parses
			// back.
			var format = "{0:MMM} {1:yyyy}";
			while (start < final)
			{

				result.Add(new VentasInforme(TotalVentasMonth(servicioID, empleadoID, start, fin), string.Format(format, start, start), start));
				start = start.AddMonths(1);
				fin = start.GetMonthStart();
			}

			return result;
		}

		/// <summary>
		/// Sums the non-null sales totals returned for the service and employee. Rows without a
		/// total are skipped, and no rows give 0.
		/// </summary>
		private static decimal TotalVentasMonth(long? servicioID, Guid? empleadoID, DateTime fechaInicial, DateTime fechafinal)
		{
			return
				Service.VentaHistory.GetVentasServicioByServicioID(servicioID, empleadoID, fechaInicial, fechafinal).Where(vshd => vshd.TotalVentas.HasValue).
					Sum(vshd => vshd.TotalVentas.Value);
		}


		/// <summary>
		/// Builds one sales point per day from the start date to the end date inclusive, each
		/// queried from midnight to the last millisecond of that day. A three-day range gives three
		/// points, labelled with the day number and the full month name.
		/// </summary>
		private static List<VentasInforme> CreateDataByDay(long? servicioID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
		{
			var result = new List<VentasInforme>();
			DateTime day = fechaInicial.Date, final = fechaFinal.Date;
			final = final.AddDays(1);
			final = final.AddMilliseconds(-1);
			var start = day;
			var fin = start.AddDays(1);
			fin = fin.AddMilliseconds(-1);
			var format = "{0:dd} {1:MMMM}";
			while (start < final)
			{
				result.Add(new VentasInforme(TotalVentasDay(servicioID, empleadoID, start, fin), string.Format(format, start, start), start));
				start = start.AddDays(1);
				fin = start.AddDays(1).AddMilliseconds(-1);
			}

			return result;
		}

		private static decimal TotalVentasDay(long? servicioID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
		{
			return
				Service.VentaHistory.GetVentasServicioByServicioID(servicioID, empleadoID, fechaInicial, fechaFinal).Where(vshd => vshd.TotalVentas.HasValue).
					Sum(vshd => vshd.TotalVentas.Value);
		}

		/// <summary>
		/// Appointment counterpart of CreateDataByMonth; it counts entries instead of summing
		/// sales.
		/// </summary>
		private List<VentasInforme> CreateCitasByMonth(long? servicioID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
		{
			var result = new List<VentasInforme>();
			DateTime day = fechaInicial.Date, final = fechaFinal.Date;
			final = final.AddDays(1);
			final = final.AddMilliseconds(-1);
			var start = new DateTime(day.Year, day.Month, 1);
			var fin = start.GetMonthStart();
			var format = "{0:MMM} {1:yyyy}";
			while (start < final)
			{

				result.Add(new VentasInforme(TotalCitasMonth(servicioID, empleadoID, start, fin), string.Format(format, start, start), start));
				start = start.AddMonths(1);
				fin = start.GetMonthStart();
			}

			return result;
		}

		/// <summary>
		/// Counts appointment entries; with no employee filter the key is left empty. Any failure
		/// counts as 0, so one failing month does not stop the series.
		/// </summary>
		private static int TotalCitasMonth(long? servicioID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
		{
			var key = new EmpleadoRowKey();
			if (empleadoID.HasValue)
				key.EmpleadoID = empleadoID.Value;
			try
			{
				return Service.Centro.GetEntradasAgendaByServicioID(servicioID, key, fechaInicial, fechaFinal).Count();
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Per-day appointment counts using the same day windows as CreateDataByDay.
		/// </summary>
		private static List<VentasInforme> CreateCitasByDay(long? servicioID, Guid? empleadoID,
															DateTime fechaInicial, DateTime fechaFinal)
		{
			var result = new List<VentasInforme>();
			DateTime day = fechaInicial.Date, final = fechaFinal.Date;
			final = final.AddDays(1);
			final = final.AddMilliseconds(-1);
			var start = day;
			var fin = start.AddDays(1);
			fin = fin.AddMilliseconds(-1);
			var format = "{0:dd} {1:MMMM}";
			while (start < final)
			{
				result.Add(new VentasInforme(TotalCitasDay(servicioID, empleadoID, start.Day, start, fin), string.Format(format, start, start), start));
				start = start.AddDays(1);
				fin = start.AddDays(1).AddMilliseconds(-1);
			}

			return result;
		}

		/// <summary>
		/// Unlike the monthly count, this has no catch, so a failure aborts the whole load and
		/// RefreshHistorial only hides the spinner.
		/// </summary>
		private static int TotalCitasDay(long? servicioID, Guid? empleadoID, int dia, DateTime fechaInicial, DateTime fechaFinal)
		{
			var key = new EmpleadoRowKey();
			if (empleadoID.HasValue)
				key.EmpleadoID = empleadoID.Value;

			return Service.Centro.GetEntradasAgendaByServicioID(servicioID, key, fechaInicial, fechaFinal).Count();
		}

		#endregion Historial

		#endregion

		#region Properties

		/// <summary>
		/// Range text shown in the history header, earlier bound first; BtnPopupCancelarClick
		/// parses it back.
		/// </summary>
		private string RangoFechas
		{
			get
			{
				return string.Format("{0} - {1}", _fechaFinal.ToShortDateString(), _fechaInicial.ToShortDateString());
			}
		}

		public ServicioRow Current
		{
			get { return _current; }
		}

		/// <summary>
		/// Returns a new key for the loaded row on each call, or null when no row is loaded.
		/// </summary>
		public ServicioRowKey ControllerKey
		{
			get
			{
				return _current == null ? null : new ServicioRowKey { ServicioID = _current.ServicioID };
			}
		}

		#endregion Properties

		#region EditBaseController

		#region EventHandlers

		#region PreventLoosingFocus

		/// <summary>
		/// Outside Add state, an emptied code is put back to the value captured on focus. In Add
		/// state, once a name has been typed, leaving the code box triggers the insert with the ID
		/// reset to zero.
		/// </summary>
		private void TxtCodigoLostFocus(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(_detailContent.txtCodigo.Text) && State != EditBaseControllerState.Add)
			{
				_detailContent.txtCodigo.Text = _codigo;
				ChangeState(EditBaseControllerState.View);
				return;
			}
			if (State != EditBaseControllerState.Add || string.IsNullOrEmpty(_detailContent.txtNombre.Text)) return;
			_current.ServicioID = 0;
			_codigo = null;
			DoInsert();
			ChangeState(EditBaseControllerState.View);
		}

		/// <summary>
		/// Leaving the name box ends Edit state.
		/// </summary>
		private void txtNombreLostFocus(object sender, RoutedEventArgs e)
		{
			if (State == EditBaseControllerState.Edit)
				State = EditBaseControllerState.View;
		}

		/// <summary>
		/// Keeps only the last character of the newly focused element's text form; DoUpdate
		/// compares it with '+' and '-'.
		/// </summary>
		private void TiempoTransLostFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var lastChar = e.NewFocus.ToString().Substring(e.NewFocus.ToString().Length - 1);
			_controlSelTiempTransGetNewFocus = lastChar;
		}

		#endregion

		/// <summary>
		/// After a close that was not cancelled, the photo preview is switched off.
		/// </summary>
		protected override void OnClose(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClose(e);
			if (e.Cancel == false)
			{
				_detailContent.fotoServicio.IsInPreview = false;
			}
		}

		#endregion EventHandlers

		#region Propiedades

		public override bool RefreshCurrentAsync
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Creates the filters on first read; later reads return the same instance.
		/// </summary>
		public override SearchParams SearchParams
		{
			get
			{
				return _params ?? (_params = new ServicioSearchParams());
			}
		}

		/// <summary>
		/// The form counts as holding data when a name is typed or the code is neither empty nor
		/// "0".
		/// </summary>
		protected override bool HasData
		{
			get
			{
				var data = false;
				if (!string.IsNullOrEmpty(_detailContent.txtNombre.Text) || ((_detailContent.txtCodigo.Text != "0") && (_detailContent.txtCodigo.Text != "")))
					data = true;
				return data;
			}
		}

		#endregion

		#region Controles

		/// <summary>
		/// Builds the form once and wires its handlers and command bindings. The mean time ranges
		/// from 5 minutes to 10 hours and the transition time from 0 to 10 hours, both in 5-minute
		/// steps.
		/// </summary>
		protected override Control DetailContent
		{
			get
			{
				if (_detailContent == null)
				{
					_detailContent = new Servicio(this);
					_detailContent.btCambiarClasificacion.Click += BtCambiarClasificacionClick;
					_detailContent.selTiempoMedio.Maximum = new TimeSpan(10, 0, 0);
					_detailContent.selTiempoMedio.Change = new TimeSpan(0, 5, 0);
					_detailContent.selTiempoMedio.Minimum = new TimeSpan(0, 5, 0);
					_detailContent.selTiempoTransicion.Maximum = new TimeSpan(10, 0, 0);
					_detailContent.selTiempoTransicion.Change = new TimeSpan(0, 5, 0);
					_detailContent.selTiempoTransicion.Minimum = new TimeSpan(0, 0, 0);
					_detailContent.txtCodigo.GotFocus += TxtCodigoGotFocus;
					_detailContent.txtCodigo.LostFocus += TxtCodigoLostFocus;
					_detailContent.txtNombre.GotFocus += TxtNombreGotFocus;
					_detailContent.cbActivarGenerico.Click += CbActivarGenericoClick;
					_detailContent.tbiHistorial.PreviewMouseUp += TbiHistorialPreviewMouseUp;
					_detailContent.txtNombre.LostFocus += txtNombreLostFocus;
					_detailContent.selTiempoTransicion.PreviewLostKeyboardFocus += TiempoTransLostFocus;
					InitCommandBinding();
					Classic = true;
				}
				return _detailContent;
			}
		}

		/// <summary>
		/// Binds the photo, price, ticket and history navigation commands on the screen's content.
		/// Every history command reports that it can always execute.
		/// </summary>
		private void InitCommandBinding()
		{
			var eliminarImagenCB = new CommandBinding(Controls.Photo.EliminarImagen, EliminarImagenCommandHandler, EliminarImagenCanExecuteHandler);
			Content.CommandBindings.Add(eliminarImagenCB);
			var editarAcuerdoCB = new CommandBinding(ItemCommands.ModificarPrecio, modificarPrecioCommandHandler, modificarPrecioCanExecuteHandler);
			Content.CommandBindings.Add(editarAcuerdoCB);

			var cbVerTicket = new CommandBinding(ItemCommands.ViewTicket, verTicketCommandHandler, verTicketCanExecuteHandler);
			Content.CommandBindings.Add(cbVerTicket);

			var cbFortnightView = new CommandBinding(ReportCommands.FortnightView, FortnightViewCommandHandler, FortnightViewCanExecuteHandler);
			Content.CommandBindings.Add(cbFortnightView);

			var cbMonthView = new CommandBinding(ReportCommands.MonthView, MonthViewCommandHandler, MonthViewCanExecuteHandler);
			Content.CommandBindings.Add(cbMonthView);


			var cbTrimestreView = new CommandBinding(ReportCommands.TrimestreView, TrimestreViewCommandHandler, TrimestreViewCanExecuteHandler);
			Content.CommandBindings.Add(cbTrimestreView);


			var cbYearView = new CommandBinding(ReportCommands.YearView, YearViewCommandHandler, YearViewCanExecuteHandler);
			Content.CommandBindings.Add(cbYearView);


			var cbBackView = new CommandBinding(ReportCommands.Prev, PrevCommandHandler, PrevCanExecuteHandler);
			Content.CommandBindings.Add(cbBackView);

			var cbNextView = new CommandBinding(ReportCommands.Next, NexttCommandHandler, NexttCanExecuteHandler);
			Content.CommandBindings.Add(cbNextView);

			var cbBackToStartView = new CommandBinding(ReportCommands.BackToStartView, BackToStartViewCommandHandler, BackToStartViewCommandHandlerCanExecuteHandler);
			Content.CommandBindings.Add(cbBackToStartView);

		}

		#endregion Controles

		#region Metodos

		/// <summary>
		/// Base updates target the service table keyed by the saved ID, which during a code change
		/// is still the old one.
		/// </summary>
		protected override void GetParamsUpdate(out string tableName, out string tableKeyName, out object tableKeyValue)
		{
			tableName = "servicio";
			tableKeyName = "servicioid";
			tableKeyValue = _keySaved.ServicioID;
		}

		/// <summary>
		/// Runs the catalogue search with the current filters. It reads _params directly, so
		/// SearchParams must have created it first.
		/// </summary>
		protected override IList OnExecSearch()
		{
			_servicios = Service.Catalogo.SearchServicio(_params.ServicioID, _params.Nombre, _params.Departamento, _params.Categoria, _params.Clase, null, null);
			return _servicios;
		}

		protected override void InitDataControls()
		{
			RegisterDataControl(_detailContent.txtCodigo);
			RegisterDataControl(_detailContent.txtNombre);
			RegisterDataControl(_detailContent.txtPvp);
			RegisterDataControl(_detailContent.cbImpVenta);
			RegisterDataControl(_detailContent.chActivo);
			RegisterDataControl(_detailContent.fotoServicio);
			RegisterDataControl(_detailContent.fotoServicio2);
			RegisterDataControl(_detailContent.selTiempoMedio);
			RegisterDataControl(_detailContent.selTiempoTransicion);
			RegisterDataControl(_detailContent.txtDescripcion);
			RegisterDataControl(_detailContent.txtPuntos);
			RegisterDataControl(_detailContent.chActivarPuntos);
			RegisterDataControl(_detailContent.cbActivarComision);
			RegisterDataControl(_detailContent.txtComision);
			RegisterDataControl(_detailContent.txtDescuento);
			RegisterDataControl(_detailContent.cbActivarGenerico);
			RegisterDataControl(_detailContent.txtPVPMin);
			RegisterDataControl(_detailContent.txtPVPMax);

			RegisterDataControl(_detailContent.cbActivarServicioCompuesto);
			RegisterDataControl(_detailContent.txtServicioPrincipalNombre);
			RegisterDataControl(_detailContent.txtServicioSecundarioNombre);
			RegisterDataControl(_detailContent.txtServicioPrincipalComision);
			RegisterDataControl(_detailContent.txtServicioSecundarioComision);
		}

		/// <summary>
		/// Loads the picked row and sets the photo search text to its name.
		/// </summary>
		protected override void OnSearchCurrentChanged(object current)
		{

			if (current == null) return;
			var servicio = current as ServicioSearchResult;
			RefreshCurrent(servicio.ServicioID);
			ActualizaGoogleSearchText();
		}

		/// <summary>
		/// Carries the sales series from the background step to OnRefreshCurrentAsync.
		/// </summary>
		internal class ServicioDataAsync
		{
			public List<VentasInforme> LstVentasInforme;
		}

		/// <summary>
		/// When the history tab exists, rebuilds the sales series with the same month-or-day
		/// grouping as RefreshHistorialData. Otherwise the last series built is passed on
		/// unchanged.
		/// </summary>
		protected override void OnSearchCurrentChangedAsync(object current, out object dataResult)
		{
			dataResult = null;

			if (current == null)
				return;

			var data = new ServicioDataAsync();
			if (_historialServicio != null)
			{
				if (_typeView == HistoryTabTypeView.Year || _typeView == HistoryTabTypeView.Trimestre)
					_tempVentasInforme = CreateDataByMonth(_current.ServicioID, _selectedEmpleado, _fechaFinal, _fechaInicial);
				else
					_tempVentasInforme = CreateDataByDay(_current.ServicioID, _selectedEmpleado, _fechaFinal, _fechaInicial);
			}

			data.LstVentasInforme = _tempVentasInforme;
			dataResult = data;

		}

		/// <summary>
		/// Reloads the row and prepares the form. It saves the key, keeps the old transition time
		/// for DoUpdate, replaces a missing photo with a placeholder while _currentHasPhoto records
		/// that none is stored, and enables the controls. The generic-price, points and commission
		/// boxes then follow their flags. Any failure falls back to a new search.
		/// </summary>
		private void RefreshCurrent(long servicioID)
		{
			var key = new ServicioRowKey { ServicioID = servicioID };
			try
			{
				_current = Service.Catalogo.GetServicio(key);

				if (_current != null)
				{
					_keySaved.ServicioID = _current.ServicioID;

					Service.Catalogo.GetProductosByServicio(_keySaved);

					if (_historialServicio != null)
						_historialServicio.LoadingSmall.Visibility = Visibility.Visible;

					if (_current.TiempoTransicion != null)
					{
						_prevTiemTrans = _current.TiempoTransicion.Value;
					}

					_resultInsert = true;

					_detailContent.tbIndexChanged = true;
					if (_current.Foto != null)
					{
						_currentHasPhoto = true;
						_detailContent.fotoServicio.IsVisibleEliminarImagen = Visibility.Visible;
						_detailContent.fotoServicio2.IsVisibleEliminarImagen = Visibility.Visible;
					}
					else
					{
						_currentHasPhoto = false;
						_detailContent.fotoServicio.IsVisibleEliminarImagen = Visibility.Hidden;
						_detailContent.fotoServicio2.IsVisibleEliminarImagen = Visibility.Hidden;

						// The placeholder bitmap is serialized as BMP bytes into Foto.
						var sinFoto = Properties.Resources.ProductoSinFoto;
						var ms = new MemoryStream();
						sinFoto.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

						_current.Foto = ms.ToArray();
					}



					_detailContent.DataContext = _current;
					_detailContent.grpClasificacion.IsEnabled = true;
					_detailContent.btCambiarClasificacion.IsEnabled = true;
					_detailContent.cbActivarComision.IsEnabled = true;
					_detailContent.cbActivarGenerico.IsEnabled = true;
					_detailContent.chActivarPuntos.IsEnabled = true;
					_detailContent.fotoServicio.IsEnabled = true;
					_detailContent.txtPvp.IsEnabled = true;
					_detailContent.cbImpVenta.IsEnabled = true;
					_detailContent.txtPVPMin.IsEnabled = true;
					_detailContent.txtPVPMax.IsEnabled = true;
					_detailContent.txtDescuento.IsEnabled = true;
					_detailContent.selTiempoMedio.IsEnabled = true;
					_detailContent.selTiempoTransicion.IsEnabled = true;
					_detailContent.txtComision.IsEnabled = true;
					_detailContent.txtPuntos.IsEnabled = true;
					_detailContent.chActivo.IsEnabled = true;
					_detailContent.txtServicioPrincipalNombre.IsEnabled = true;
					_detailContent.txtServicioSecundarioNombre.IsEnabled = true;
					_detailContent.txtServicioPrincipalComision.IsEnabled = true;

					EnableOnInsert();

					_detailContent.selectHoursWeek.Tarifa = 0;
					_detailContent.LoadTarifas(_current);

					// These lines run after the blanket enabling above, so each dependent box ends
					// up enabled only when its flag is on.
					_detailContent.txtPVPMin.IsEnabled = _current.ActivarGenerico;
					_detailContent.txtPVPMax.IsEnabled = _current.ActivarGenerico;
					_detailContent.txtPuntos.IsEnabled = _current.ActivarPuntos;
					_detailContent.txtComision.IsEnabled = _current.ActivarComision;
					_detailContent.lblTarifasDesactivadas.Visibility = Parameters.Default.TarifasActivas ? Visibility.Hidden : Visibility.Visible;
					_detailContent.ActivarDesactivarServiciosCompuesto();
					((FormBase)Content).grdMain.IsEnabled = true;

				}

				if (_historialServicio != null)
				{
					_detailContent.tbiHistorial.IsEnabled = true;
					_historialServicio.panHistorial.Visibility = Visibility.Visible;
				}
			}
			catch
			{
				Search();
			}
		}

		/// <summary>
		/// Applies the background result on the UI side. The sales chart and list get the new
		/// series in chronological order, and an open appointments view is reloaded.
		/// </summary>
		protected override void OnRefreshCurrentAsync(object data)
		{
			var serviceData = data as ServicioDataAsync;

			if (serviceData != null)
			{
				if (_historialServicio != null)
				{
					_historialServicio.radChart.ItemsSource = serviceData.LstVentasInforme;
					_historialServicio.lstResultadoVentas.ItemsSource = serviceData.LstVentasInforme;
				}
				_detailContent.tbIndexChanged = true;
				_detailContent.ActivarDesactivarServiciosCompuesto();
			}

			if (_historialServicio != null)
			{
				_historialServicio.panHistorial.Visibility = Visibility.Visible;
				if (_historialServicio.grdCitas.Visibility == Visibility.Visible)
					RefreshHistorial();

				_historialServicio.LoadingSmall.Visibility = Visibility.Hidden;
			}

		}

		/// <summary>
		/// Inserts the row being added. While the generic-price box is checked, it marks invalid
		/// bounds and returns false in every case, so no insert happens. Key and name conflicts are
		/// handled below. On success the new key is stored and the controls disabled for adding are
		/// enabled again.
		/// </summary>
		protected override bool DoInsert()
		{
			ServicioRowKey key = null;
			_resultInsert = false;

			_current.Nombre = _current.Nombre.Trim();
			if (_detailContent.cbActivarGenerico.IsChecked != null)
				if (_detailContent.cbActivarGenerico.IsChecked.Value)
				{

					// The minimum must lie between 0 and the sale price, and the maximum must not
					// be below it. For example, with Pvp 20, a minimum of 25 or a maximum of 15 is
					// marked invalid.
					if (_detailContent.txtPVPMin.Value < 0 || _detailContent.txtPVPMin.Value > _detailContent.txtPvp.Value)
					{
						_resultInsert = false;
						BindingExpression be = _detailContent.txtPVPMin.GetBindingExpression(TextBoxDecimal.ValueProperty);
						Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, TextResources.ErrorPrecioMinimo, null));
					}
					if (_detailContent.txtPVPMax.Value < _detailContent.txtPvp.Value)
					{
						_resultInsert = false;
						BindingExpression be = _detailContent.txtPVPMax.GetBindingExpression(TextBoxDecimal.ValueProperty);
						Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, TextResources.ErrorPrecioMaximo, null));
					}

					return false;
				}

			try
			{
				Service.Catalogo.AddServicio(_current, out key);
				_resultInsert = true;
			}
			catch (PrimaryKeyConstraintException rce)
			{
				// The code is taken, so the code looks up which product, service or bono holds it.
				// A deleted service can be restored and opened, which counts as success. A live
				// record only produces a warning and a fresh search.
				ProductoRow productoRow;
				ServicioRow servicioRow;
				BonoRow bonoRow;

				TranslateErrorMessageOnUpdate(rce);
				_resultInsert = false;
				BindingExpression be;
				Service.Catalogo.GetProductoOrServicioOrBono(Convert.ToInt64(_detailContent.txtCodigo.Text), out productoRow, out servicioRow, out bonoRow);
				if (servicioRow != null)
				{
					if (servicioRow.Eliminado)
					{
						if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddServicioCodigoErrorServicio, servicioRow.Nombre), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
						{
							Service.Common.Update("Servicio", "eliminado", 0, "servicioID", servicioRow.ServicioID);
							Search();
							RefreshCurrent(servicioRow.ServicioID);
							return true;
						}
					}
					else
					{
						MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddServicioCodigoErrorServicioActual, servicioRow.ServicioID), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						Search();
					}
				}
				else if (productoRow != null)
				{
					MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddProductoCodigoErrorProductoActual, productoRow.ProductoID), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Search();
				}
				else if (bonoRow != null)
				{
					MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddBonoCodigoErrorBonoActual, bonoRow.BonoID), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Search();
				}

				be = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
				Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, TextResources.ErrorAddCodigoProducto, rce));
				_detailContent.txtCodigo.Focus();
			}
			catch (DuplicateMainNameConstraintException dmnce)
			{
				// The name is taken. A deleted service with that name can be restored and opened
				// instead; otherwise a warning is shown and the name box is cleared and marked
				// invalid.
				TranslateErrorMessageOnUpdate(dmnce);
				_resultInsert = false;
				BindingExpression be;
				var servicioByName = Service.Catalogo.GetServicioByName(_detailContent.txtNombre.Text);
				if (servicioByName != null && servicioByName.Eliminado)
				{
					if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionAddServicioNombreErrorServicio, servicioByName.Nombre), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
					{
						Service.Common.Update("Servicio", "eliminado", 0, "servicioID", servicioByName.ServicioID);
						Search();
						RefreshCurrent(servicioByName.ServicioID);
						return true;
					}
				}
				else
				{
					MessageBoxPridaBex.Show(string.Format("Ya existe un Servicio llamado {0} registrado.", servicioByName.Nombre), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Search();
				}
				be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
				Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, "Ya existe un servicio con ese Nombre", dmnce));
				_detailContent.txtNombre.Clear();
			}

			if (_resultInsert)
			{
				// On success, the search filters are reset and the new key is copied into both the
				// row and the saved key.
				_params.Reset(true);
				_current.ServicioID = key.ServicioID;
				_keySaved.ServicioID = key.ServicioID;
				_detailContent.grpClasificacion.IsEnabled = true;
				_detailContent.cbActivarComision.IsEnabled = true;
				_detailContent.cbActivarGenerico.IsEnabled = true;
				_detailContent.chActivarPuntos.IsEnabled = true;
				_detailContent.fotoServicio.IsEnabled = true;
				_detailContent.txtPvp.IsEnabled = true;
				_detailContent.cbImpVenta.IsEnabled = true;
				_detailContent.txtPVPMin.IsEnabled = true;
				_detailContent.txtPVPMax.IsEnabled = true;
				_detailContent.txtDescuento.IsEnabled = true;
				_detailContent.selTiempoMedio.IsEnabled = true;
				_detailContent.selTiempoTransicion.IsEnabled = true;
				_detailContent.txtComision.IsEnabled = true;
				_detailContent.txtPuntos.IsEnabled = true;
				_detailContent.chActivo.IsEnabled = true;
				_detailContent.tbiTarifas.IsEnabled = true;
				_detailContent.tbiDescripcion.IsEnabled = true;
				_detailContent.tbiHistorial.IsEnabled = true;
				_detailContent.btCambiarClasificacion.IsEnabled = true;
				_detailContent.txtServicioPrincipalNombre.IsEnabled = true;
				_detailContent.txtServicioSecundarioNombre.IsEnabled = true;
				_detailContent.txtServicioPrincipalComision.IsEnabled = true;

				EnableOnInsert();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts a new row with defaults: the configured department, tax ID 1, active, no points,
		/// commission or generic pricing, a mean time of 5 minutes and a transition time of 0.
		/// Times are stored as a DateTime whose time of day carries the duration. Dependent
		/// controls stay disabled until DoInsert succeeds.
		/// </summary>
		protected override void OnInitInsert()
		{
			_current = new ServicioRow { DepartamentoID = Parameters.Default.Departamento, ImpuestoID = 1, Activo = true };
			_keySaved.ServicioID = _current.ServicioID;
			_current.ActivarPuntos = false;
			_current.Puntos = 0;
			_current.ActivarComision = false;
			_current.Comision = 0;
			_current.ActivarGenerico = false;
			_current.PvpMin = 0;
			_current.PvpMax = 0;
			var date = new DateTime(2000, 1, 1);
			var timeSpanTM = new TimeSpan(0, 5, 0);
			_current.TiempoMedio = date.Add(timeSpanTM);
			var timeSpanTT = new TimeSpan(0, 0, 0);
			_current.TiempoTransicion = date.Add(timeSpanTT);

			_detailContent.DataContext = _current;
			_detailContent.txtCodigo.Text = string.Empty;
			_detailContent.RefreshProductosInServicio(_current.ServicioID);
			_detailContent.grpClasificacion.IsEnabled = false;
			_detailContent.cbActivarComision.IsEnabled = false;
			_detailContent.cbActivarGenerico.IsEnabled = false;
			_detailContent.chActivarPuntos.IsEnabled = false;
			_detailContent.cbImpVenta.IsEnabled = false;
			_detailContent.txtPVPMin.IsEnabled = false;
			_detailContent.txtPVPMax.IsEnabled = false;
			_detailContent.txtDescuento.IsEnabled = false;
			_detailContent.selTiempoMedio.IsEnabled = false;
			_detailContent.selTiempoTransicion.IsEnabled = false;
			_detailContent.txtComision.IsEnabled = false;
			_detailContent.txtPuntos.IsEnabled = false;
			_detailContent.chActivo.IsEnabled = false;
			_detailContent.tbiHistorial.IsEnabled = false;
			_detailContent.btCambiarClasificacion.IsEnabled = false;
			_detailContent.txtServicioPrincipalNombre.IsEnabled = false;
			_detailContent.txtServicioSecundarioNombre.IsEnabled = false;
			_detailContent.txtServicioPrincipalComision.IsEnabled = false;
			_detailContent.LoadTarifas(_current);
			_detailContent.tbiGeneral.Focus();
			// With the virtual keyboard setting on, the code box is not focused.
			if (!Parameters.Default.TecladoVirtual)
				_detailContent.txtCodigo.Focus();
			DisableOnInsert();
		}

		/// <summary>
		/// Refuses to delete a service used in a bono. Otherwise it asks, deletes, and clears the
		/// current row before the base delete step.
		/// </summary>
		protected override void OnInitDelete()
		{
			if (Service.Venta.serviceExistsIntoBono(new ServicioRowKey() { ServicioID = _current.ServicioID }))
			{
				MessageBoxPridaBex.Show(TextResources.DeleteService, "Pridabex",
					   MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionDeleteServicio, _current.Nombre), "Pridabex", MessageBoxButtons.YesNo,
					   MessageBoxIcon.Question) != System.Windows.MessageBoxResult.Yes) return;
			Service.Catalogo.DeleteServicio(new ServicioRowKey { ServicioID = _current.ServicioID });
			_current = null;
			base.OnInitDelete();
		}

		#region Inhablitar

		/// <summary>
		/// Toggles the description and tariff tabs and the main toolbar together.
		/// </summary>
		private void DisableOnInsert()
		{
			EnableOnInsert(false);
		}
		private void EnableOnInsert()
		{
			EnableOnInsert(true);
		}

		private void EnableOnInsert(bool enable)
		{
			_detailContent.tbiDescripcion.IsEnabled = enable;
			_detailContent.tbiTarifas.IsEnabled = enable;
			(Content as FormBase).toolMain.IsEnabled = enable;
		}

		#endregion Inhablitar

		/// <summary>
		/// Finds the loaded row in the search results by ID. The view must be a
		/// List&lt;ServicioSearchResult&gt;, and no match gives null.
		/// </summary>
		protected override object OnLocalizarRegistro(IList view)
		{
			if (_current == null)
				return null;
			return (from item in view as List<ServicioSearchResult> where item.ServicioID == _current.ServicioID select item).FirstOrDefault();
		}

		/// <summary>
		/// Called once the key change is stored, so the saved key catches up with the row.
		/// </summary>
		protected override void OnTableKeyUpdated()
		{
			_keySaved.ServicioID = _current.ServicioID;
		}

		/// <summary>
		/// A name is required on top of the base checks. The field is marked and a warning shown
		/// only in Add state.
		/// </summary>
		protected override bool ValidateCurrent(bool notificar)
		{
			if (string.IsNullOrEmpty(_current.Nombre) || !base.ValidateCurrent(notificar))
			{

				if (State == EditBaseControllerState.Add && string.IsNullOrEmpty(_current.Nombre))
				{
					var be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);

					Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, "Debe rellenar el nombre al menos.", new Exception()));
					MessageBoxPridaBex.Show("¡Atención!\nEl campo nombre está vacío.", "Pridabex",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Saves a single edited control, and returning false means nothing is written. Most
		/// branches only validate before the base update at the end, while the code, name, photo
		/// and transition time take their own paths.
		/// </summary>
		protected override bool DoUpdate(Control control)
		{
			if (control == _detailContent.txtNombre)
			{
				_detailContent.txtNombre.Text = _detailContent.txtNombre.Text.Trim();
				if (_detailContent.txtNombre.Text.Length < 1)
				{
					MessageBoxPridaBex.Show("El nombre no puede estar vacío", "Pridabex",
						   MessageBoxButtons.OK,
						   MessageBoxIcon.Warning);
					// An emptied name is put back to the stored one.
					var key = new ServicioRowKey { ServicioID = _current.ServicioID };
					var item = Service.Catalogo.GetServicio(key);
					_detailContent.txtNombre.Text = item.Nombre;
					return false;
				}
			}
			// The generic-price checkbox is never saved here; CbActivarGenericoClick writes it
			// directly.
			if (control == _detailContent.cbActivarGenerico)
			{
				return false;
			}
			if (control == _detailContent.txtPVPMin)
			{
				if (_detailContent.txtPVPMin.Value < 0 || _detailContent.txtPVPMin.Value > _detailContent.txtPvp.Value)
				{
					BindingExpression be = _detailContent.txtPVPMin.GetBindingExpression(TextBoxDecimal.ValueProperty);
					Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, TextResources.ErrorPrecioMinimo, null));
					return false;
				}
			}
			if (control == _detailContent.txtPVPMax)
			{
				if (_detailContent.txtPVPMax.Value < _detailContent.txtPvp.Value)
				{
					BindingExpression be = _detailContent.txtPVPMax.GetBindingExpression(TextBoxDecimal.ValueProperty);
					Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, TextResources.ErrorPrecioMaximo, null));
					return false;
				}
			}
			// The photo is written from the row's Foto under the property named by the image
			// binding.
			if (control == _detailContent.fotoServicio || control == _detailContent.fotoServicio2)
			{
				var propiedad = string.Empty;
				object valor = null;
				propiedad = BindingOperations.GetBinding(control, Photo.ImageProperty).Path.Path;
				valor = _current.Foto;
				return DoInternalUpdate(propiedad, valor);
			}

			// A code change writes the row's ServicioID under the property bound to the code box,
			// keyed by the saved ID.
			if (control == _detailContent.txtCodigo)
			{
				if (string.IsNullOrWhiteSpace(_detailContent.txtCodigo.Text))
				{
					MessageBoxPridaBex.Show(TextResources.ITEM_CODIGO_EMPTY, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				var propiedad = string.Empty;
				object valor = null;
				propiedad = BindingOperations.GetBinding(control, TextBox.TextProperty).Path.Path;
				valor = _current.ServicioID;
				try
				{
					return DoInternalUpdate(propiedad, valor);
				}
				catch (PrimaryKeyConstraintException)
				{
					// The code is already used. A deleted product or service holding it can be
					// restored after confirmation, and so can a deleted bono. False is returned in
					// every path, mostly with the code box marked invalid and focused.
					ProductoRow productoRow;
					ServicioRow servicioRow;
					BonoRow bonoRow;
					Service.Catalogo.GetProductoOrServicioOrBono(_current.ServicioID, out productoRow, out servicioRow, out bonoRow);
					if (productoRow != null)
					{
						if (productoRow.Eliminado)
						{
							if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionEditProductoCodigoErrorServicio, productoRow.Nombre), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
							{
								Service.Common.Update("Producto", "eliminado", 0, "productoID", productoRow.ProductoID);
								Search();
								RefreshCurrent(_keySaved.ServicioID);
								return false;
							}
							MessageBoxPridaBex.Show(string.Format("Se Generará un código automáticamente."), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						BindingExpression be = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
						Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
						_detailContent.txtCodigo.Focus();
						return false;
					}
					else if (servicioRow != null)
					{
						if (servicioRow.Eliminado)
						{
							if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionEditServicioCodigoErrorServicio, servicioRow.Nombre), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
							{
								Service.Common.Update("Servicio", "eliminado", 0, "servicioID", servicioRow.ServicioID);
							}
						}
						BindingExpression be = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
						Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
						_detailContent.txtCodigo.Focus();
						return false;
					}

					else if (bonoRow != null && bonoRow.Eliminado)
					{
						if (bonoRow.Eliminado)
						{
							if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionEditBonoCodigoErrorServicio, bonoRow.Nombre), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
							{
								Service.Common.Update("Bono", "eliminado", 0, "bonoID", bonoRow.BonoID);
							}
						}
						BindingExpression be = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
						Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
						_detailContent.txtCodigo.Focus();
						return false;
					}
					BindingExpression beCodigo = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
					Validation.MarkInvalid(beCodigo, new ValidationError(new ExceptionValidationRule(), beCodigo, null, null));
					_detailContent.txtCodigo.Focus();
					return false;
				}
				catch (ConstraintException cte)
				{
					// A constraint named "Item" means tariffs hold the code. Any other constraint
					// puts the old ID back in the item table and on the row before the warning.
					if (cte.Message == "Item")
					{
						MessageBoxPridaBex.Show("No se ha podido cambiar el código porque tiene una tarifa asociada. Acceda a la sección de tarifa y elimine todas.", "Pridabex",
						   MessageBoxButtons.OK,
							   MessageBoxIcon.Warning);
					}
					else
					{
						Service.Common.Update("Item", "itemID", _keySaved.ServicioID, "itemID", valor);
						_current.ServicioID = _keySaved.ServicioID;
						MessageBoxPridaBex.Show("No se ha podido cambiar el código porque este servicio está asociado a un Bono o a un Presupuesto.", "Pridabex",
						   MessageBoxButtons.OK,
							   MessageBoxIcon.Warning);
					}
					BindingExpression be = _detailContent.txtCodigo.GetBindingExpression(TextBox.TextProperty);
					Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
					return false;
				}
			}
			// The trimmed name is saved. A duplicate that belongs to a deleted service can be
			// restored and opened instead.
			if (control == _detailContent.txtNombre)
			{
				_detailContent.txtNombre.Text = _detailContent.txtNombre.Text.Trim();
				var propiedad = string.Empty;
				object valor = null;
				propiedad = BindingOperations.GetBinding(control, TextBox.TextProperty).Path.Path;
				valor = _current.Nombre;
				try
				{
					return DoInternalUpdate(propiedad, valor);
				}
				catch (DuplicateMainNameConstraintException)
				{
					var servicioByName = Service.Catalogo.GetServicioByName(_detailContent.txtNombre.Text);
					if (servicioByName != null && servicioByName.Eliminado)
					{
						if (MessageBoxPridaBex.Show(string.Format(TextResources.QuestionEditServicioNombreErrorServicio, servicioByName.Nombre), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
						{
							Service.Common.Update("Servicio", "eliminado", 0, "servicioID", servicioByName.ServicioID);
							Search();
							RefreshCurrent(servicioByName.ServicioID);
						}
						return false;
					}
					BindingExpression be = _detailContent.txtNombre.GetBindingExpression(TextBox.TextProperty);
					Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, null, null));
					return false;
				}
			}

			else if (control == _detailContent.selTiempoTransicion)
			{
				// Unless focus moved to an element ending in '-' or '+', the first change per
				// activation asks for confirmation. No restores the previous transition time and
				// skips the save, while Yes stops further questions. While the question is still
				// pending, as when focus went to '-' or '+', nothing is saved.
				if (!_controlSelTiempTransGetNewFocus.Equals("-") && !_controlSelTiempTransGetNewFocus.Equals("+"))
				{
					if (_showQTiempoTran)
					{
						if (MessageBoxPridaBex.Show(string.Format("Al modificar el tiempo de exposición se veran afectadas las citas ya creadas.\n\n¿Esta seguro que desea guardar ese valor?"), "Pridabex", MessageBoxButtons.YesNo,
										 MessageBoxIcon.Question) == System.Windows.MessageBoxResult.No)
						{
							if (_prevTiemTrans != null)
							{
								var setTime = _prevTiemTrans;
								if (_controlSelTiempTransGetNewFocus.Equals("-"))
								{
									setTime = setTime.Value.AddMinutes(5);
								}
								else if (_controlSelTiempTransGetNewFocus.Equals("+"))
								{
									setTime = setTime.Value.AddMinutes(-5);
								}
								_detailContent.selTiempoTransicion.Value = setTime.Value.TimeOfDay;
							}
							return false;
						}
						_showQTiempoTran = false;
					}
				}
				if (_showQTiempoTran)
					return false;
			}

			// Every path reaching here returns true, even when the base update fails and the
			// warning naming the captured name is shown.
			if (!base.DoUpdate(control))
			{
				MessageBoxPridaBex.Show(string.Format(TextResources.ServicioEliminadoEnterprise, _nombre), "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return true;
		}
		
		/// <summary>
		/// Applies the tariff setting and starts with the insert flag set, so the first activation
		/// keeps the current row.
		/// </summary>
		protected override void OnInit(Dictionary<string, object> data)
		{
			base.OnInit(data);
			CheckTarifasEnabled();
			_resultInsert = true;
		}

		/// <summary>
		/// After a failed insert, the unsaved row is dropped. A saved row is reloaded; otherwise
		/// the form is cleared and disabled. The transition question is re-armed, and the
		/// controller returns to View state.
		/// </summary>
		protected override void OnActivate(Dictionary<string, object> data)
		{
			if (!_resultInsert)
			{
				_current = null;
				EnableOnInsert();
			}

			if (_current != null && _current.ServicioID != 0)
			{
				RefreshCurrent(_current.ServicioID);
			}
			else
			{
				_detailContent.DataContext = null;
				((FormBase)Content).grdMain.IsEnabled = false;
			}

			_showQTiempoTran = true;
			CheckTarifasEnabled();

			base.OnActivate(data);
			ChangeState(EditBaseControllerState.View);
		}

		/// <summary>
		/// Enables all four tariff rows only when tariffs are switched on, and shows the disabled
		/// notice otherwise.
		/// </summary>
		private void CheckTarifasEnabled()
		{
			_detailContent.lblTarifasDesactivadas.Visibility = Parameters.Default.TarifasActivas ? Visibility.Hidden : Visibility.Visible;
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
		#endregion Metodos

		#region Utilidades

		private void ActualizaGoogleSearchText()
		{
			_detailContent.fotoServicio.Search = _current.Nombre;
		}

		private void TxtCodigoGotFocus(object sender, RoutedEventArgs e)
		{
			_codigo = _detailContent.txtCodigo.Text;
		}

		private void TxtNombreGotFocus(object sender, RoutedEventArgs e)
		{
			_nombre = _detailContent.txtNombre.Text;
		}

		/// <summary>
		/// The dialog's extension and filter come from the selected format; XLSX gives the
		/// extension xlsx and the filter "XLSX File|*.xlsx".
		/// </summary>
		private SaveFileDialog PrepareSaveDialog()
		{
			return new SaveFileDialog
			{
				DefaultExt = _historialServicio.cmbFormato.SelectedItem.ToString().ToLower(),
				Filter = GetDefaulExt()
			};
		}

		private string GetDefaulExt()
		{
			return string.Format("{1} File|*.{0}", _historialServicio.cmbFormato.SelectedItem.ToString().ToLower(),
								 _historialServicio.cmbFormato.SelectedItem);
		}

		#endregion Utilidades

		#region Comandos
		/// <summary>
		/// Deleting needs a saved row, with an ID other than 0, on top of the base rule.
		/// </summary>
		public override bool IsDeleteAllowed
		{
			get
			{
				return base.IsDeleteAllowed && (_current != null && _current.ServicioID != 0);
			}
		}

		/// <summary>
		/// Clears the stored photo by the saved key and reloads, which brings back the placeholder.
		/// </summary>
		private void EliminarImagenCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteImage, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
			{
				Service.Common.Update("Servicio", "foto", null, "ServicioID", _keySaved.ServicioID);
				RefreshCurrent(Current.ServicioID);
			}
		}

		/// <summary>
		/// Checks _currentHasPhoto because Foto also holds the placeholder after a reload.
		/// </summary>
		private void EliminarImagenCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Current != null && Current.Foto != null && _currentHasPhoto;
		}

		/// <summary>
		/// Opens the bulk price editor with the current search filters; on OK the search and the
		/// row are refreshed.
		/// </summary>
		private void modificarPrecioCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			var result = ModalWindowExtensions.CustomShowDialog(new ModificarItem(ModificarItem.ItemType.Servicios, _params.ServicioID, _params.Nombre, _params.Departamento, _params.Categoria, _params.Clase));
			if (result.HasValue && result.Value)
			{
				Search();
				RefreshCurrent(_current.ServicioID);
			}
		}

		/// <summary>
		/// Enabled only when the last search returned services.
		/// </summary>
		private void modificarPrecioCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_servicios != null)
				e.CanExecute = _servicios.Count > 0;
			else
				e.CanExecute = false;
		}

		/// <summary>
		/// The command parameter is converted to the ticket ID.
		/// </summary>
		private static void verTicketCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			ModalWindowExtensions.CustomShowDialog(new TicketCliente(new TicketRowKey() { TicketID = Convert.ToInt32(e.Parameter) }));
		}

		private void verTicketCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_servicios != null)
				e.CanExecute = _servicios.Count > 0;
			else
				e.CanExecute = false;
		}

		#endregion

		/// <summary>
		/// Snapshot of the service key and bounds for one history load. It is also kept as the last
		/// loaded range for each mode.
		/// </summary>
		private class ServicioRefreshHistorialData : RefreshHistoralDataEntity<ServicioRowKey>
		{

		}

		#endregion EditBaseController

	}
}
