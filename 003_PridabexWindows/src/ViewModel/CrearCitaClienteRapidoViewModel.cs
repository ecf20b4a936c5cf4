using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using Pridabex.Windows.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls.Scheduler;

namespace Pridabex.Windows.ViewModel
{
	internal class CrearCitaClienteRapidoViewModel : ViewModelBase
	{
		public CrearCitaClienteRapidoViewModel(DateTime startOn)
		{
			_clientes = new List<ClienteFotoSearchResult>();
			_servicios = new List<ServicioSearchResult>();

			// The fields are set directly, so the initial start is not clamped to opening hours
			// and no change notifications are raised.
			_start = startOn;
			_end = startOn.Add(Const.DefaultTimeService);

			InitCustomerSearch();
			InitServicioSearch();
		}

		public CrearCitaClienteRapidoViewModel(DateTime startOn, Guid empleadoID)
			: this(startOn)
		{
			// Reading Empleados here loads the list. The cast relies on every item, placeholder
			// included, being an EmpleadoRow. If no ID matches, the current item is left
			// unchanged.
			foreach(var x in this.Empleados)
			{
				if (((EmpleadoRow)x).EmpleadoID == empleadoID)
				{
					this.Empleados.MoveCurrentTo(x);
					break;
				}
			}
		}

		public CrearCitaClienteRapidoViewModel(IAppointment appoint, DateTime startOn): this(appoint.Start) {}


		#region Propiedades
		public bool? IsDialogClose
		{
			get { return _isDialogClose; }
			private set
			{
				_isDialogClose = value;
				OnPropertyChanged(nameof(IsDialogClose));
			}
		}

		public TimeSpan StartTimePossible
		{
			get { return DiaryHelper.HoraInicio; }
		}

		public TimeSpan EndTimePossible
		{
			get { return DiaryHelper.HoraFin; }
		}

		public int MinStartHour
		{
			get { return DiaryHelper.HoraInicio.Hours; }
		}

		public int MinEndHour
		{
			get
			{
				// Example: closing 20:00, duration 1 h, start 19:30 → 20:30 passes closing, so the
				// lower bound drops to 0. Otherwise the minimum is the hour of opening plus
				// duration.
				if (Start.TimeOfDay.Add(AppointmentTimeDefault) > EndTimePossible)
				{
					return 0;
				}

				return StartTimePossible.Add(AppointmentTimeDefault).Hours;
			}
		}

		public int MaxStartHour
		{
			get { return DiaryHelper.HoraFin.Hours; }
		}

		public int MaxEndHour
		{
			get
			{
				// Only a start past closing limits the end hour; otherwise any hour up to 23 is
				// allowed.
				if (Start.TimeOfDay > EndTimePossible) return EndTimePossible.Add(AppointmentTimeDefault).Hours;
				return 23;
			}
		}

		public int MinStartMinute
		{
			get
			{
				// Opening minutes only apply in the opening hour. With opening 09:30, hour 9
				// allows minutes from 30 and later hours from 0.
				if(this.StartHour != this.MinStartHour) return 0;

				return DiaryHelper.HoraInicio.Minutes;
			}
		}

		public int MaxStartMinute
		{
			get
			{
				if (Start.TimeOfDay >= EndTimePossible) return DiaryHelper.HoraFin.Minutes;

				return 55;
			}
		}

		public int MinEndMinute
		{
			get
			{
				// When the end lies within one duration of opening, its minutes start at opening
				// plus duration. Example: opening 09:00, duration 45 min, end 09:40 → minimum
				// minute 45.
				if (End.TimeOfDay.Add(-AppointmentTimeDefault) <= StartTimePossible && End.TimeOfDay > StartTimePossible)
					return StartTimePossible.Add(AppointmentTimeDefault).Minutes;

				return 0;
			}
		}

		public int MaxEndMinute
		{
			get
			{
				if (Start.TimeOfDay < EndTimePossible) return 55;

				return (EndTimePossible + AppointmentTimeDefault).Minutes;
			}
		}

		public int StartHour
		{
			get { return _start.Hour; }
			set
			{
				//Las horas del starthour que no estan dentro del rango horario de la agenda se ajustan en la propiedad dateStart
				if (value < MinStartHour || value > MaxStartHour) return;

				// Seconds are dropped; the Start setter applies the opening-hours clamp and resets
				// End.
				Start = new DateTime(_start.Year, _start.Month, _start.Day, value, _start.Minute, 0);
			}
		}

		public int StartMinute
		{
			get { return _start.Minute; }
			set
			{
				//Las horas del startMinute se ajustan en la propiedad dateStart
				if (value < 0 || value > 59) return;
				// Minutes before the opening minute are rejected, not clamped.
				if (value < MinStartMinute) return;

				Start = new DateTime(_start.Year, _start.Month, _start.Day, _start.Hour, value, 0);
			}
		}

		public int EndHour
		{
			get { return _end.Hour; }
			set
			{
				//Las horas del endhour que no estan dentro del rango horario de la agenda se ajustan en la propiedad dateEnd
				if (value < MinEndHour || value > MaxEndHour) return;

				End = new DateTime(_end.Year, _end.Month, _end.Day, value, _end.Minute, 0);
			}
		}
		public int EndMinute
		{
			get { return _end.Minute; }
			set
			{
				//Las horas del endMinute se ajustan en la propiedad dateEnd
				if (value < 0 || value > 59) return;

				if (value > MaxEndMinute) return;

				End = new DateTime(_end.Year, _end.Month, _end.Day, _end.Hour, value, 0);
			}
		}
		public DateTime Start
		{
			get { return _start; }
			set
			{
				//busca la hora de inicio de la agenda y si es mayor, entonces esa.
				if (value.TimeOfDay < StartTimePossible)
				{
					// Out-of-range times keep the date carried by value and are clamped to opening
					// or closing time.
					_start = value.Date.Add(StartTimePossible);
				}
				else if (value.TimeOfDay > EndTimePossible)
				{
					_start = value.Date.Add(EndTimePossible);
				}
				else
				{
					_start = value;
				}

				OnPropertyChanged(nameof(Start));
				OnPropertyChanged(nameof(StartHour));
				OnPropertyChanged(nameof(StartMinute));

				OnPropertyChanged(nameof(MinStartHour));

				OnPropertyChanged(nameof(MinStartMinute));
				OnPropertyChanged(nameof(MaxStartMinute));

				OnPropertyChanged(nameof(MaxStartHour));
				OnPropertyChanged(nameof(MaxEndHour));

				// Every start change resets the end to start plus the duration, so a longer end
				// set by hand is lost. The End setter then sees end equal to start plus duration
				// and reassigns _start to the same value.
				End = _start.Add(AppointmentTimeDefault);

			}
		}

		public DateTime End
		{
			get { return _end; }
			set
			{
				//busca la hora de fin
				var end = StartTimePossible.Add(AppointmentTimeDefault);
				// Example: opening 09:00, duration 30 min, value 08:50 → 08:20 is before opening,
				// so the end becomes 09:30 on the current end date.
				if (value.Add(-AppointmentTimeDefault).TimeOfDay < StartTimePossible)
				{
					_end = new DateTime(_end.Year, _end.Month, _end.Day, end.Hours, end.Minutes, end.Seconds);
				}
				else
				{
					_end = value;
				}

				OnPropertyChanged(nameof(End));
				OnPropertyChanged(nameof(EndHour));
				OnPropertyChanged(nameof(EndMinute));

				OnPropertyChanged(nameof(MaxEndHour));
				OnPropertyChanged(nameof(MaxEndMinute));
				OnPropertyChanged(nameof(MinEndMinute));


				// Keeps start at least one duration before end. Example: start 10:00, duration 45
				// min, end set to 10:30 → start is pulled back to 09:45.
				if (_end <= _start.Add(AppointmentTimeDefault))
				{
					_start = _end.Add(-AppointmentTimeDefault);

					OnPropertyChanged(nameof(Start));
					OnPropertyChanged(nameof(StartHour));
					OnPropertyChanged(nameof(StartMinute));
					OnPropertyChanged(nameof(MaxStartHour));
					OnPropertyChanged(nameof(MinEndHour));
					OnPropertyChanged(nameof(MinStartMinute));
					OnPropertyChanged(nameof(MaxStartMinute));

					OnPropertyChanged(nameof(MaxEndHour));
					OnPropertyChanged(nameof(MaxEndMinute));
				}

			}
		}

		public CollectionView Empleados
		{
			get
			{
				// Loaded once, on first access, for the date _start has at that moment; later
				// changes to Start do not reload the list.
				if (_empleadosView is null)
				{
					_empleados = Service.Centro.GetEmpleadoNoVacacionesByDay(_start.Date);
					// The placeholder at index 0 with Guid.Empty stands for no employee;
					// CreateCommandExecute treats it like no selection.
					var r = new EmpleadoRow() { EmpleadoID = Guid.Empty, Apodo = TextResources.Nothing, Nombre = TextResources.Nothing };
					_empleados.Insert(0, r);

					_empleadosView = new CollectionView(_empleados);
				}
				return _empleadosView;
			}
		}

		public string SearchTextCustomer
		{
			get { return _searchTextCustomer; }
			set
			{
				_searchTextCustomer = value;
				OnPropertyChanged(nameof(SearchTextCustomer));
			}
		}

		public object? SelectedCustomer
		{
			get { return _selectedCustomer; }
			set
			{
				_selectedCustomer = value;
				OnPropertyChanged(nameof(SelectedCustomer));
			}
		}

		public CollectionView? CustomersResult
		{
			get
			{
				if (_clientes.Count == 0) return null;
				return (CollectionView)CollectionViewSource.GetDefaultView(_clientes);
			}
		}

		public string SearchTextService
		{
			get { return _searchTextService; }
			set
			{
				_searchTextService = value;
				OnPropertyChanged(nameof(SearchTextService));
			}
		}

		public object? SelectedService
		{
			get { return _selectedService; }
			set
			{
				_selectedService = value;
				// The end is recomputed before SelectedService is raised, so the new service's
				// duration applies to the current start.
				End = _start.Add(AppointmentTimeDefault);
				OnPropertyChanged(nameof(SelectedService));
			}
		}

		public CollectionView? ServicesResult
		{
			get
			{
				if (_servicios.Count == 0) return null;
				return (CollectionView)CollectionViewSource.GetDefaultView(_servicios);
			}
		}

		#endregion

		/// <summary>
		/// The appointment duration is the selected service's TiempoMedio read as a time of day, so
		/// 01:15 gives 1 h 15 min. No service, no TiempoMedio or a zero time falls back to
		/// Const.DefaultTimeService. Every hour and minute bound depends on this value.
		/// </summary>
		private TimeSpan AppointmentTimeDefault
		{
			get
			{
				if (_selectedService is ServicioSearchResult s)
				{
					if (s.TiempoMedio != null)
					{
						if(s.TiempoMedio.Value.TimeOfDay != TimeSpan.Zero)
						{
							return s.TiempoMedio.Value.TimeOfDay;
						}
						else
						{
							return Const.DefaultTimeService;
						}
					}
				}

				return Const.DefaultTimeService;
			}
		}

		#region Command
		public ICommand CreateCommand
		{
			get
			{
				if (_createCommand is null)
				{
					_createCommand = new DelegateCommand(CreateCommandExecute);
				}

				return _createCommand;
			}
		}

		/// <summary>
		/// Validates the input, asks for confirmation on missing data or a clashing booking, then
		/// saves the appointment and marks the dialog closed.
		/// </summary>
		private void CreateCommandExecute()
		{
			// Repeat invocations are ignored once the dialog has been marked closed.
			if (IsDialogClose.HasValue)
			{
				if (IsDialogClose.Value) return;
			}

			var sb = new StringBuilder();

			if (_selectedCustomer is null)
			{
				sb.AppendLine(TextResources.InfoMensaje2);
			}

			if (_selectedService is null)
			{
				sb.AppendLine(TextResources.InfoMensaje3);
			}

			EmpleadoRow? r = null;
			if (!(_empleadosView is null))
			{
				r = _empleadosView.CurrentItem as EmpleadoRow;
			}

			// r is nulled so that the placeholder employee is neither checked for clashes nor
			// saved as RecursoID.
			if (r is null || r.EmpleadoID == Guid.Empty)
			{
				sb.AppendLine(TextResources.InfoMensaje4);
				r = null;
			}

			// Missing data does not block saving; it only asks the user to confirm.
			if (!string.IsNullOrEmpty(sb.ToString()))
			{
				//si hay mensajes de información va a recopilar información, le pregunta al usuario si el guardado
				//rápido de citas
				sb.Insert(0, $"{TextResources.InfoMensaje1}\n");
				sb.AppendLine(TextResources.InfoMensaje5);

				if (MessageBoxPridaBex.Show(sb.ToString(), "Pridabex",
						System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.No)
				{
					return;
				}
			}

			// The clash check runs only with a real employee. Any appointment that NumCitas counts
			// for this employee and range leads to a confirmation prompt.
			if (!(r is null))
			{
				//verificar que el empleado no tiene cita entre esa hora!
				var numCitas = Service.Centro.NumCitas(new EmpleadoRowKey() { EmpleadoID = r.EmpleadoID }, _start, _end);
				if (numCitas > 0)
				{
					if (MessageBoxPridaBex.Show($"{TextResources.QuestionEmpleadoConCita1}\n{TextResources.QuestionEmpleadoConCita2}", "Pridabex",
						System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == MessageBoxResult.No)
					{
						return;
					}
				}
			}

			var AgendaRow = new AgendaRow();
			try
			{
				AgendaRow.FechaInicio = _start;
				AgendaRow.FechaFin = _end;

				#region client
				if (_selectedCustomer is null)
				{
					//cliente vario!
					AgendaRow.ClienteID = (Parameters.Default.Sexo == true ? Const.ClienteVariosHombre : Const.ClienteVariosMujer);
					// Without a selected client, typed text is kept as the generic client's name.
					if (!string.IsNullOrEmpty(SearchTextCustomer))
					{
						AgendaRow.NombreCliente = SearchTextCustomer;
						AgendaRow.ApellidosCliente = string.Empty;
					}
				}
				else
				{
					AgendaRow.ClienteID = ((ClienteFotoSearchResult)_selectedCustomer).ClienteID;
				}
				#endregion

				if (!(r is null))
				{
					AgendaRow.RecursoID = r.EmpleadoID;
				}

				AgendaRowKey AgendaRowKey;
				List<AgendaServiciosRow> agendaServiciosRows = new List<AgendaServiciosRow>();
				#region Service
				if (_selectedService is null)
				{
					if (!string.IsNullOrEmpty(SearchTextService))
					{
						// Typed service text without a selection goes into Observaciones, and
						// agendaServiciosRows stays empty.
						AgendaRow.Observaciones += $" Servicio: {SearchTextService}";
					}
				}
				else
				{
					AgendaRow.ServicioID = ((ServicioSearchResult)_selectedService).ServicioID;

					agendaServiciosRows.Add(new AgendaServiciosRow()
					{
						ServicioID = AgendaRow.ServicioID.Value,
					});
				}

				#endregion

				// The start and end are calculated before the entry is added, using the same row
				// and service list.
				Service.Centro.UpdateEntradaAgenda_CalculaHora_InicioFin(AgendaRow, agendaServiciosRows);
				Service.Centro.AddEntradaAgenda(AgendaRow, agendaServiciosRows, out AgendaRowKey);

				// Today's cached appointments are invalidated so the new entry shows up.
				NotificationHoyCache.InvalidateCitasHoy();


				// This is set only after the entry has been added; an exception leaves the dialog
				// open.
				IsDialogClose = true;

			}
			catch (Exception ex)
			{
				MessageBoxPridaBex.Show(ex.Message, "Pridabex",
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
		#endregion

		#region Encontrar Cliente y servicio

		private void InitCustomerSearch()
		{
			// A search is triggered only by typing while no customer is selected; once a customer
			// is selected, text changes are ignored.
			IObservable<EventPattern<System.ComponentModel.PropertyChangedEventArgs>> propertyChanges = Observable.Where(Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>(
				ev => PropertyChanged += ev, ev => PropertyChanged -= ev),
								ev => ev.EventArgs.PropertyName == "SearchTextCustomer" && SelectedCustomer == null);

			//Throttle waits for an interval where the search text hasn't changed since the last event. 
			//It filters out the fast typing, we don't need to fire off a search to the server until the user has 
			//typed the entire thing.

			//DistinctUntilChanged filters out the search text change event when the user presses the control 
			//button to find the next item in the list because the text doesn't actually change.

			//Once the search text is settled, filter it down to the non empty values -- no need to search if there 
			//is no text.

			IObservable<string> searchInput = Observable.Where(Observable.DistinctUntilChanged(Observable.Do(Observable.Select(
				Observable.ObserveOn(Observable.Throttle(propertyChanges, TimeSpan.FromMilliseconds(300)), DispatcherScheduler.Current),
				 args => SearchTextCustomer),
				s => { _clientes.Clear(); OnPropertyChanged(nameof(CustomersResult)); })), s => s.Length > 0);

			//Create the async call back to the repository search.) 
			Func<string, IObservable<CustomerSearchResult>> search = Observable.ToAsync<string, CustomerSearchResult>(
				searchTerm => DoCustomerSearch(searchTerm));

			//Combine the above observables to search and return the results.

			//If a new search is requested before the previous one is finished, stop waiting for it to finish by
			//using TakeUntil.
			IObservable<CustomerSearchResult> searchResults = Observable.SelectMany(searchInput, (searchTerm) =>
								Observable.TakeUntil(search(searchTerm), searchInput), (searchTerm, result) => result);

			//Subscribe to the results and populate the search results collection used to set the data context
			//for the search results container. Since this subscription happens on a background thread, we 
			//have to tell it to observe the changes on the UI thred.
			_observableCustomer = Observable.ObserveOn(searchResults, DispatcherScheduler.Current).Subscribe((result) =>
			{
				// Each result replaces the list instead of adding to it.
				_clientes.Clear();

				result.Results.ForEach((item) => { _clientes.Add(item); });
				OnPropertyChanged(nameof(CustomersResult));
			});
		}

		public struct CustomerSearchResult
		{
			public string SearchTerm { get; set; }

			public List<ClienteFotoSearchResult> Results { get; set; }
		}

		//This is the long-running async method that the Rx Framework will call when a 
		//new search request is fired.
		private CustomerSearchResult DoCustomerSearch(string term = "")
		{
			// A search returns at most 10 clients.
			return new CustomerSearchResult() { SearchTerm = term, Results = Service.Venta.SearchCliente(term, 10) };
		}

		private void InitServicioSearch()
		{
			// A search is triggered only while no service is selected.
			IObservable<EventPattern<System.ComponentModel.PropertyChangedEventArgs>> propertyChanges = Observable.Where(Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>(
				ev => PropertyChanged += ev, ev => PropertyChanged -= ev),
								ev => ev.EventArgs.PropertyName == "SearchTextService" && SelectedService == null);

			//Throttle waits for an interval where the search text hasn't changed since the last event. 
			//It filters out the fast typing, we don't need to fire off a search to the server until the user has 
			//typed the entire thing.

			//DistinctUntilChanged filters out the search text change event when the user presses the control 
			//button to find the next item in the list because the text doesn't actually change.

			//Once the search text is settled, filter it down to the non empty values -- no need to search if there 
			//is no text.

			IObservable<string> searchInput = Observable.Where(Observable.DistinctUntilChanged(Observable.Do(Observable.Select(
				Observable.ObserveOn(Observable.Throttle(propertyChanges, TimeSpan.FromMilliseconds(300)), DispatcherScheduler.Current),
				 args => SearchTextService),
				s => { _servicios.Clear(); OnPropertyChanged(nameof(ServicesResult)); })), s => s.Length > 0);

			//Create the async call back to the repository search.) 
			Func<string, IObservable<ServiceSearchResult>> search = Observable.ToAsync<string, ServiceSearchResult>(
				searchTerm => DoServiceSearch(searchTerm));

			//Combine the above observables to search and return the results.

			//If a new search is requested before the previous one is finished, stop waiting for it to finish by
			//using TakeUntil.
			IObservable<ServiceSearchResult> searchResults = Observable.SelectMany(searchInput, (searchTerm) =>
								Observable.TakeUntil(search(searchTerm), searchInput), (searchTerm, result) => result);

			//Subscribe to the results and populate the search results collection used to set the data context
			//for the search results container. Since this subscription happens on a background thread, we 
			//have to tell it to observe the changes on the UI thred.
			_observableService = Observable.ObserveOn(searchResults, DispatcherScheduler.Current).Subscribe((result) =>
			{
				_servicios.Clear();

				result.Results.ForEach((item) => { _servicios.Add(item); });
				OnPropertyChanged(nameof(ServicesResult));
			});
		}

		public struct ServiceSearchResult
		{
			public string SearchTerm { get; set; }

			public List<ServicioSearchResult> Results { get; set; }
		}

		//This is the long-running async method that the Rx Framework will call when a 
		//new search request is fired.
		private ServiceSearchResult DoServiceSearch(string term = "")
		{
			return new ServiceSearchResult() { SearchTerm = term, Results = Service.Catalogo.SearchServicio(null, term, string.Empty, string.Empty, string.Empty, null, null) };
		}

		#endregion


		#region Fields

		private bool? _isDialogClose = null;

		private DateTime _start;
		private DateTime _end;

		private List<ClienteFotoSearchResult> _clientes;
		private List<ServicioSearchResult> _servicios;

		private string? _searchTextCustomer;
		private object? _selectedCustomer;

		private string? _searchTextService;
		private object? _selectedService;

		private CollectionView? _empleadosView;
		private List<EmpleadoRow>? _empleados;

		private DelegateCommand? _createCommand;

		private IDisposable? _observableCustomer;
		private IDisposable? _observableService;

		#endregion
	}
}
