/*
 * Backs a dialog that books appointments: the user picks a client, an employee, an ordered list of
 * services, a start and end time and a recurrence, and the command saves one or several agenda
 * entries through Service.Centro. Time is held as _startTime, _durationServices and _endTime, and
 * RecheckTimes moves one end so that end equals start plus duration whenever the other end is set.
 * The duration is the sum of the added services' times computed by CalculateDuration. Recurrence
 * lives in _fecha, _pattern, _numSesiones, _numSpaceSesiones and _fechaFinal; the Recurrent_
 * methods derive the final date or the count and rebuild _selectedSessionDates. Client and service
 * searches run as Rx pipelines fed by PropertyChanged, and the chosen employee's appointments load
 * on a pool thread behind an Interlocked flag.
 */
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;

namespace Pridabex.Windows.ViewModel
{
    internal class CrearCitaViewModel : ViewModelBase
    {
        /// <summary>
        /// Step unit for recurrence. The constructor sets it to Weekly, and after that only the
        /// IsChecked setters change it.
        /// </summary>
        private CrearCitaViewModel.RepeattingPattern _pattern;
        /// <summary>
        /// Starts as null and is set to true only after the agenda entries are saved without an
        /// exception.
        /// </summary>
        private bool? _blnIsDialogClose;
        /// <summary>
        /// These three scheduler values are set once in the constructor and exposed with plain
        /// setters that raise no notification.
        /// </summary>
        private TimeSpan _schedulerDayStartTime;
        private TimeSpan _schedulerDayEndTime;
        private TimeSpan _schedulerTimeSlotLength;
        /// <summary>
        /// Only the value 2 has an effect: assigning it reloads the current employee's
        /// appointments.
        /// </summary>
        private int _state;
        /// <summary>
        /// 0 when no appointment load is running and 1 while one runs. It is a long so that
        /// Interlocked.CompareExchange and Decrement can work on it.
        /// </summary>
        private long _runningRefreshAppointments;
        /// <summary>
        /// Earliest start of the day, built from DiaryHelper.HoraInicio with seconds dropped.
        /// </summary>
        private TimeSpan _minTime;
        /// <summary>
        /// HoraFin plus one Const.DefaultTimeService. Many checks subtract that default again to
        /// get the latest start allowed.
        /// </summary>
        private TimeSpan _maxTime;
        private TimeSpan _startTime;
        private TimeSpan _endTime;
        /// <summary>
        /// Length the end keeps after the start. It is Const.DefaultTimeService while no service is
        /// added, and otherwise TiempoTotalServAdded.
        /// </summary>
        private TimeSpan _durationServices;
        /// <summary>
        /// Running totals of the added services' average time and transition time.
        /// CalculateDuration adds to them, so they must be zeroed before a full recount.
        /// </summary>
        private TimeSpan _tiempoServicios;
        private TimeSpan _tiempoTransicion;
        private string _codigoSearchServicio;
        private string _nombreSearchServicio;
        private string _nombreSearchCliente;
        private string _apellidosSearchCliente;
        private string _telFijoSearchCliente;
        private string _nifSearchCliente;
        private string _codigoSearchCliente;
        private string _nombreCreateCliente;
        private string _apellidosCreateCliente;
        private string _telFijoCreateCliente;
        private string _telMovilCreateCliente;
        private string _nifCreateCliente;
        private string _comentario;
        /// <summary>
        /// Held as decimals for binding. Each use in date arithmetic goes through Convert.ToInt32,
        /// which rounds to the nearest whole number.
        /// </summary>
        private decimal _numSesiones;
        private decimal _numSpaceSesiones;
        /// <summary>
        /// Session start date. Its time of day is not cleared here, and the save adds _startTime
        /// and _endTime to it.
        /// </summary>
        public DateTime _fecha;
        public DateTime _fechaFinal;
        /// <summary>
        /// Used to look up each added service's TiempoMedio and TiempoTransicion when the duration
        /// is summed or reduced.
        /// </summary>
        private readonly CatalogoService _cS = new CatalogoService();
        /// <summary>
        /// Service search results. DoServiceSearch always puts a placeholder with ServicioID 0 at
        /// index 0.
        /// </summary>
        private readonly List<ServicioFotoSearchResult> _servicios;
        /// <summary>
        /// Services chosen for the appointment, in the order they are saved. The add paths refuse a
        /// ServicioID that is already present.
        /// </summary>
        private readonly List<ServicioFotoSearchResult> _serviciosAdded;
        /// <summary>
        /// Client search results, or the two placeholder clients when a search finds nothing.
        /// </summary>
        private readonly List<ClienteSearchResult> _clientes;
        /// <summary>
        /// Written on a pool thread by RefreshCurrentContext and then expanded into _citas.
        /// </summary>
        private List<ixsaNex.Pridabex.Biz.Entity.Agenda> _tempCitas;
        private List<PridabexAppointment> _citas;
        /// <summary>
        /// One date per session. When it holds more than one date, the save uses the overload that
        /// creates one entry per date.
        /// </summary>
        public List<DateTime> _selectedSessionDates;
        /// <summary>
        /// Each view is created lazily by its property, so methods check for null before calling
        /// Refresh on a view that may not exist yet.
        /// </summary>
        private System.Windows.Data.CollectionView _serviciosView;
        private System.Windows.Data.CollectionView _serviciosAddedView;
        private System.Windows.Data.CollectionView _clientesView;
        private List<EmpleadoRow> _empleados;
        private System.Windows.Data.CollectionView _empleadosView;
        private System.Windows.Data.CollectionView _citasView;
        private System.Windows.Data.CollectionView _selectedSessionDatesView;
        /// <summary>
        /// Hold the Rx subscriptions made by InitCustomerSearch and InitServicioSearch.
        /// </summary>
        private IDisposable _observableCustomer;
        private IDisposable _observableService;
        /// <summary>
        /// Placeholder clients read from the ids in Const. They are loaded once by
        /// CheckClientesVarios and reused after that.
        /// </summary>
        private ClienteSearchResult _clienteVariosHombre;
        private ClienteSearchResult _clienteVariosMujer;
        /// <summary>
        /// Commands are created on first read of their properties and cached in these fields.
        /// </summary>
        private ICommand _addClient;
        private ICommand _addService;
        private ICommand _serviceCodekeyEnterCommand;
        private ICommand _deleteService;
        private ICommand _createAppointmentCommand;
        private ICommand _moveServiceUp;
        private ICommand _moveServiceDown;

        public CrearCitaViewModel(ClienteRowKey clientKey, DateTime initialDate)
        {
            // Defaults give one weekly session on initialDate, starting at the day's first hour
            // and lasting one default service time.
            this._fecha = initialDate;
            this._minTime = new TimeSpan(DiaryHelper.HoraInicio.Hours, DiaryHelper.HoraInicio.Minutes, 0);
            TimeSpan maxTime = new TimeSpan(DiaryHelper.HoraFin.Hours, DiaryHelper.HoraFin.Minutes, 0);
            // Example: with HoraFin 20:00 and a default of 15 minutes, _maxTime is 20:15 and the
            // latest start accepted is 20:00.
            this._maxTime = maxTime.Add(Const.DefaultTimeService);
            this._startTime = this._minTime;
            this._durationServices = Const.DefaultTimeService;
            this._endTime = this._startTime.Add(this._durationServices);
            this._empleados = new List<EmpleadoRow>();
            this._clientes = new List<ClienteSearchResult>();
            this._servicios = new List<ServicioFotoSearchResult>();
            this._serviciosAdded = new List<ServicioFotoSearchResult>();
            this._citas = new List<PridabexAppointment>();
            // A single session starts with the list holding just the start date, which matches
            // _numSesiones of one.
            this._selectedSessionDates = new List<DateTime>()
      {
        this._fecha
      };
            this._pattern = CrearCitaViewModel.RepeattingPattern.Weekly;
            this._numSesiones = Decimal.One;
            this._numSpaceSesiones = Decimal.One;
            // With one session the loop in Recurrent_CalculateEndDate never runs, so _fechaFinal
            // equals _fecha.
            this.Recurrent_CalculateEndDate();
            // Must run before the else branch below, or that branch would add null entries for the
            // two placeholder clients.
            this.CheckClientesVarios();
            if (clientKey != null)
            {
                // When a client key is given, that client is the only entry in the list.
                Cliente cliente = Service.Venta.GetCliente(clientKey);
                this._clientes.Add(new ClienteSearchResult()
                {
                    ClienteID = cliente.ClienteID,
                    Nombre = cliente.Nombre,
                    Apellidos = cliente.Apellidos,
                    TelefonoFijo = cliente.TelefonoFijo,
                    TelefonoMovil = cliente.TelefonoMovil
                });
            }
            else
            {
                this._clientes.Add(this._clienteVariosHombre);
                this._clientes.Add(this._clienteVariosMujer);
            }
            // Loads the full service list in the background; the list stays empty for at least 500
            // ms.
            this.SearchServices();
            // Both pipelines capture DispatcherScheduler.Current, so the view model has to be
            // built on the UI thread for their results to be applied there.
            this.InitCustomerSearch();
            this.InitServicioSearch();
            this._schedulerTimeSlotLength = new TimeSpan(0, 30, 0);
            this._schedulerDayStartTime = Parameters.Default.HoraInicio;
            this._schedulerDayEndTime = Parameters.Default.HoraFin;
            // Reading EmpleadosView here creates the view and loads the employees. Appointments
            // load only if that view has a current item.
            this.RefreshCurrentContext();
        }

        public bool? IsDialogClose
        {
            get
            {
                return this._blnIsDialogClose;
            }
            set
            {
                this._blnIsDialogClose = value;
                this.OnPropertyChanged("IsDialogClose");
            }
        }

        public DateTime Fecha
        {
            get
            {
                return this._fecha;
            }
            set
            {
                this._fecha = value;
                // The final date is recomputed before the range because the range stops at
                // _fechaFinal. The employees and the day's appointments are then reloaded for the
                // new date.
                this.Recurrent_CalculateEndDate();
                this.Recurrent_CalculateSessionRange();
                this.OnPropertyChanged("Fecha");
                this.RefreshEmpleados();
                this.RefreshCurrentContext();
            }
        }

        public TimeSpan SchedulerDayStartTime
        {
            get
            {
                return this._schedulerDayStartTime;
            }
            set
            {
                this._schedulerDayStartTime = value;
            }
        }

        public TimeSpan SchedulerDayEndTime
        {
            get
            {
                return this._schedulerDayEndTime;
            }
            set
            {
                this._schedulerDayEndTime = value;
            }
        }

        public TimeSpan SchedulerTimeSlotLength
        {
            get
            {
                return this._schedulerTimeSlotLength;
            }
            set
            {
                this._schedulerTimeSlotLength = value;
            }
        }

        public int State
        {
            get
            {
                return this._state;
            }
            set
            {
                this._state = value;
                // Any other value is stored without a reload or a notification.
                if (!this._state.Equals(2))
                    return;
                this.RefreshCurrentContext();
            }
        }

        public TimeSpan TiempoServicios
        {
            get
            {
                return this._tiempoServicios;
            }
            set
            {
                this._tiempoServicios = value;
                this.OnPropertyChanged("TiempoServicios");
                // The total depends on both parts, so each setter also notifies it.
                this.OnPropertyChanged("TiempoTotalServAdded");
            }
        }

        public TimeSpan TiempoTransicion
        {
            get
            {
                return this._tiempoTransicion;
            }
            set
            {
                this._tiempoTransicion = value;
                this.OnPropertyChanged("TiempoTransicion");
                this.OnPropertyChanged("TiempoTotalServAdded");
            }
        }

        public TimeSpan TiempoTotalServAdded
        {
            get
            {
                return this.TiempoServicios + this.TiempoTransicion;
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                return this._startTime;
            }
            set
            {
                this._startTime = value;
                // When start plus duration no longer equals the end, the end is moved to match.
                // The EndTime setter then finds the pair consistent and does not call back, which
                // ends the chain.
                if (this._startTime.Add(this._durationServices) != this._endTime)
                    this.RecheckTimes(false);
                this.OnPropertyChanged("StartTime");
                this.OnPropertyChanged("StartHour");
                this.OnPropertyChanged("StartMinute");
            }
        }

        public TimeSpan EndTime
        {
            get
            {
                return this._endTime;
            }
            set
            {
                this._endTime = value;
                if (this._endTime != this._startTime.Add(this._durationServices))
                    this.RecheckTimes(true);
                this.OnPropertyChanged("EndTime");
                this.OnPropertyChanged("EndHour");
                this.OnPropertyChanged("EndMinute");
            }
        }

        public int StartHour
        {
            get
            {
                return this._startTime.Hours;
            }
            set
            {
                TimeSpan t = new TimeSpan(value, this._startTime.Minutes, 0);
                // The TimeSpan above is built before this check, and the check is what rejects
                // hours outside 0 to 23.
                if (value < 0 || value > 23)
                    throw new ArgumentException();
                // Hours outside the window are ignored silently, with no notification. Example:
                // with start bounds 09:00 to 20:00 and 30 minutes set, hour 21 gives 21:30 and the
                // value is dropped.
                if (t < this._minTime || t > this._maxTime.Add(-Const.DefaultTimeService))
                    return;
                this._startTime = t;
                if (this._startTime.Add(this._durationServices) != this._endTime)
                    this.RecheckTimes(false);
                // Every bound property depends on the start, so all of them are notified so the
                // pickers can re-clamp.
                this.OnPropertyChanged("EndHour");
                this.OnPropertyChanged("EndTime");
                this.OnPropertyChanged("EndMinute");
                this.OnPropertyChanged("StartTime");
                this.OnPropertyChanged("StartHour");
                this.OnPropertyChanged("StartMinute");
                this.OnPropertyChanged("MinEndHour");
                this.OnPropertyChanged("MaxEndMinutes");
                this.OnPropertyChanged("MinEndMinutes");
                this.OnPropertyChanged("MaxStartMinutes");
                this.OnPropertyChanged("MaxEndHour");
                this.OnPropertyChanged("MaxStartHour");
                this.OnPropertyChanged("MinStartMinutes");
            }
        }

        public int StartMinute
        {
            get
            {
                return this._startTime.Minutes;
            }
            set
            {
                if (value < 0 || value > 59)
                    throw new ArgumentException();
                // Only the lower bound within the first hour throws. Example: with _minTime 09:30
                // and a start hour of 9, minute 15 throws, while minute 15 with hour 10 is
                // accepted.
                if (this._minTime.Hours == this._startTime.Hours && this._minTime.Minutes > value)
                    throw new ArgumentException();
                this._startTime = new TimeSpan(this._startTime.Hours, value, 0);
                if (this._startTime.Add(this._durationServices) != this._endTime)
                    this.RecheckTimes(false);
                this.OnPropertyChanged("EndHour");
                this.OnPropertyChanged("EndTime");
                this.OnPropertyChanged("EndMinute");
                this.OnPropertyChanged("MinStartMinutes");
                this.OnPropertyChanged("MaxEndMinutes");
                this.OnPropertyChanged("MinEndHour");
                this.OnPropertyChanged("MinEndMinutes");
                this.OnPropertyChanged("MaxStartMinutes");
                this.OnPropertyChanged("MaxEndHour");
                this.OnPropertyChanged("MaxStartHour");
            }
        }

        public int EndHour
        {
            get
            {
                return this._endTime.Hours;
            }
            set
            {
                TimeSpan t = new TimeSpan(value, this._endTime.Minutes, 0);
                // The new end keeps the Days part of the start, so a start that was wrapped into
                // the next day still compares on the same scale.
                TimeSpan timeSpan = new TimeSpan(this.StartTime.Days, t.Hours, t.Minutes, t.Seconds);
                if (value < 0 || value > 23)
                    throw new ArgumentException();
                // An hour past the latest start's hour is ignored with no notification.
                if (value > this._maxTime.Add(-Const.DefaultTimeService).Hours)
                    return;
                // The end lies before the start. It is replaced by HoraFin plus the duration only
                // when it is both later than that time and not later than _minTime; otherwise it
                // is stored as given.
                if (this.StartTime > timeSpan)
                {
                    if (timeSpan > new TimeSpan(timeSpan.Days, (DiaryHelper.HoraFin + this._durationServices).Hours, (DiaryHelper.HoraFin + this._durationServices).Minutes, (DiaryHelper.HoraFin + this._durationServices).Seconds) && !(timeSpan > this._minTime))
                    {
                        t = DiaryHelper.HoraFin + this._durationServices;
                        this._endTime = t;
                    }
                    else
                        this._endTime = timeSpan;
                }
                else
                    this._endTime = timeSpan;
                // Moves the start so that it sits one duration before the new end. Example:
                // duration 1h, _minTime 09:00, end set to 09:00 gives a start of 08:00, which is
                // clamped to 09:00, and the StartTime setter then pushes the end back to 10:00.
                if (this._startTime.Add(this._durationServices) != this._endTime)
                    this.RecheckTimes(true);
                this.OnPropertyChanged("EndHour");
                this.OnPropertyChanged("EndTime");
                this.OnPropertyChanged("StartHour");
                this.OnPropertyChanged("StartTime");
                this.OnPropertyChanged("EndMinute");
                this.OnPropertyChanged("MinEndHour");
                this.OnPropertyChanged("MaxStartHour");
                this.OnPropertyChanged("MaxEndMinutes");
                this.OnPropertyChanged("MinEndMinutes");
                this.OnPropertyChanged("MaxStartMinutes");
                this.OnPropertyChanged("MaxEndHour");
                this.OnPropertyChanged("MinStartMinutes");
            }
        }

        public int EndMinute
        {
            get
            {
                return this._endTime.Minutes;
            }
            set
            {
                if (value < 0 || value > 59)
                    throw new ArgumentException();
                // Any end other than start + duration moves the start and raises the bound
                // notifications; an equal value is just stored at the line after the block.
                if (this.StartTime.Add(this._durationServices) != new TimeSpan(this._endTime.Hours, value, this._endTime.Seconds))
                {
                    this._endTime = new TimeSpan(this._endTime.Hours, value, 0);
                    this.RecheckTimes(true);
                    this.OnPropertyChanged("EndHour");
                    this.OnPropertyChanged("EndTime");
                    this.OnPropertyChanged("EndMinute");
                    this.OnPropertyChanged("MinEndHour");
                    this.OnPropertyChanged("MaxEndMinutes");
                    this.OnPropertyChanged("MinEndMinutes");
                    this.OnPropertyChanged("MaxStartMinutes");
                    this.OnPropertyChanged("MaxStartHour");
                    this.OnPropertyChanged("MinStartMinutes");
                    this.OnPropertyChanged("MaxEndHour");
                }
                // Runs in both cases. After the block it writes the typed minute into the end
                // again, keeping whatever end hour RecheckTimes left, and raises no notification.
                this._endTime = new TimeSpan(this._endTime.Hours, value, 0);
            }
        }

        public int MinStartHour
        {
            get
            {
                return this._minTime.Hours;
            }
        }

        public int MinStartMinutes
        {
            get
            {
                // Lower minute bound for the start picker. When the start is at or before _minTime
                // and the minutes of start plus duration do not exceed the latest start's minutes,
                // the bound is _minTime's minutes; otherwise it is 0.
                if (this.StartTime <= this._minTime)
                {
                    TimeSpan timeSpan = this.StartTime;
                    timeSpan = timeSpan.Add(this._durationServices);
                    int minutes = timeSpan.Minutes;
                    timeSpan = this._maxTime.Add(-Const.DefaultTimeService);
                    int minutes1 = timeSpan.Minutes;
                    if (minutes <= minutes1)
                        return this._minTime.Minutes;
                }
                return 0;
            }
        }

        public int MinEndHour
        {
            get
            {
                // Returns 0 when the current start plus duration runs past _maxTime. Otherwise it
                // returns the hour of the earliest possible end, _minTime plus the duration.
                if (this._startTime.Add(this._durationServices) > this._maxTime)
                    return 0;
                return this._minTime.Add(this._durationServices).Hours;
            }
        }

        public decimal MinEndMinutes
        {
            get
            {
                int num;
                // With services added, only a start exactly at _minTime keeps the end minutes
                // bounded. Without services, any start later than _minTime gives 0.
                if (this._serviciosAdded.Count > 0)
                {
                    if (this._minTime == this._startTime)
                        num = this._minTime.Add(this._durationServices).Minutes;
                    else
                        num = 0;
                }
                else if (this.StartTime.Add(this._durationServices) > this._minTime.Add(this._durationServices))
                    num = 0;
                else
                    num = this._minTime.Add(this._durationServices).Minutes;
                return num;
            }
        }

        public int MaxEndHour
        {
            get
            {
                int num;
                // At or after the latest start, the bound is that start plus the duration.
                // Example: latest start 20:00 with a 1h30 duration gives 21. Before it, any hour
                // up to 23 is allowed.
                if (this.StartTime >= this._maxTime.Add(-Const.DefaultTimeService))
                {
                    TimeSpan timeSpan = this._maxTime.Add(-Const.DefaultTimeService);
                    timeSpan = timeSpan.Add(this._durationServices);
                    num = timeSpan.Hours;
                }
                else
                    num = 23;
                return num;
            }
        }

        public int MaxStartHour
        {
            get
            {
                // Hour of _maxTime, which is one default service time past HoraFin, not the latest
                // start used by the StartHour setter.
                return this._maxTime.Hours;
            }
        }

        public int MaxStartMinutes
        {
            get
            {
                // Returns 55 while the start is before the latest start. Once the start reaches
                // it, the bound is the latest start's minutes.
                if (this.StartTime < this._maxTime.Add(-Const.DefaultTimeService))
                    return 55;
                return this._maxTime.Add(-Const.DefaultTimeService).Minutes;
            }
        }

        public int MaxEndMinutes
        {
            get
            {
                int num;
                // Below the latest start the bound is 55. At or after it, the bound is the minutes
                // of start plus the duration.
                if (this.StartTime < this._maxTime.Add(-Const.DefaultTimeService))
                {
                    num = 55;
                }
                else
                {
                    TimeSpan timeSpan = this.StartTime;
                    timeSpan = timeSpan.Add(this._durationServices);
                    num = timeSpan.Minutes;
                }
                return num;
            }
        }

        public System.Windows.Data.CollectionView SelectedSessionDatesView
        {
            get
            {
                // Default view over the same list instance that Recurrent_CalculateSessionRange
                // clears and refills, so that method only needs to call Refresh.
                return this._selectedSessionDatesView ?? (this._selectedSessionDatesView = (CollectionView)CollectionViewSource.GetDefaultView(this._selectedSessionDates));
            }
        }

        public bool IsCheckedDia
        {
            get
            {
                return this._pattern == CrearCitaViewModel.RepeattingPattern.Daily;
            }
            set
            {
                // The assigned value is not read: any set selects Daily, and the notifications
                // below turn the other two radio getters false.
                this._pattern = CrearCitaViewModel.RepeattingPattern.Daily;
                // The end date must be recomputed before the range, because the range stops at
                // _fechaFinal.
                this.Recurrent_CalculateEndDate();
                this.Recurrent_CalculateSessionRange();
                this.OnPropertyChanged("IsCheckedDia");
                this.OnPropertyChanged("IsCheckedSemana");
                this.OnPropertyChanged("IsCheckedMes");
                this.OnPropertyChanged("InfoPatronSesion");
            }
        }

        public bool IsCheckedSemana
        {
            get
            {
                return this._pattern == CrearCitaViewModel.RepeattingPattern.Weekly;
            }
            set
            {
                // Same rule as IsCheckedDia: any assignment selects Weekly.
                this._pattern = CrearCitaViewModel.RepeattingPattern.Weekly;
                this.Recurrent_CalculateEndDate();
                this.Recurrent_CalculateSessionRange();
                this.OnPropertyChanged("IsCheckedDia");
                this.OnPropertyChanged("IsCheckedSemana");
                this.OnPropertyChanged("IsCheckedMes");
                this.OnPropertyChanged("InfoPatronSesion");
            }
        }

        public bool IsCheckedMes
        {
            get
            {
                return this._pattern == CrearCitaViewModel.RepeattingPattern.Monthly;
            }
            set
            {
                // Same rule as IsCheckedDia: any assignment selects Monthly.
                this._pattern = CrearCitaViewModel.RepeattingPattern.Monthly;
                this.Recurrent_CalculateEndDate();
                this.Recurrent_CalculateSessionRange();
                this.OnPropertyChanged("IsCheckedDia");
                this.OnPropertyChanged("IsCheckedSemana");
                this.OnPropertyChanged("IsCheckedMes");
                this.OnPropertyChanged("InfoPatronSesion");
            }
        }

        public decimal NumSpaceSesiones
        {
            get
            {
                return this._numSpaceSesiones;
            }
            set
            {
                // Spacing between sessions in pattern units. Example: weekly, spacing 2 and 3
                // sessions gives sessions on days 0, 14 and 28, and the final date is day 28.
                this._numSpaceSesiones = value;
                this.Recurrent_CalculateEndDate();
                this.Recurrent_CalculateSessionRange();
                this.OnPropertyChanged("NumSpaceSesiones");
                this.OnPropertyChanged("InfoPatronSesion");
            }
        }

        public string InfoPatronSesion
        {
            get
            {
                // Unit word shown next to the spacing: singular when the spacing is exactly one,
                // plural otherwise.
                switch (this._pattern)
                {
                    case CrearCitaViewModel.RepeattingPattern.Daily:
                        if (this._numSpaceSesiones != Decimal.One)
                            return "días";
                        return "día";
                    case CrearCitaViewModel.RepeattingPattern.Weekly:
                        if (this._numSpaceSesiones != Decimal.One)
                            return "semanas";
                        return "semana";
                    case CrearCitaViewModel.RepeattingPattern.Monthly:
                        if (this._numSpaceSesiones != Decimal.One)
                            return "meses";
                        return "mes";
                    default:
                        return string.Empty;
                }
            }
        }

        public decimal NumSesiones
        {
            get
            {
                return this._numSesiones;
            }
            set
            {
                // Count drives the final date here, while the FechaFinal setter goes the other way
                // and derives the count from the date.
                this._numSesiones = value;
                this.Recurrent_CalculateEndDate();
                this.Recurrent_CalculateSessionRange();
                this.OnPropertyChanged("NumSesiones");
            }
        }

        public DateTime FechaFinal
        {
            get
            {
                return this._fechaFinal;
            }
            set
            {
                // The count is derived from the chosen date and then the list is rebuilt. Example:
                // daily, spacing 3 and a final date 7 days later gives days 0, 3 and 6, so 3
                // sessions.
                this._fechaFinal = value;
                this.Recurrent_CalculateNumSession();
                this.Recurrent_CalculateSessionRange();
                this.OnPropertyChanged("FechaFinal");
            }
        }

        public System.Windows.Data.CollectionView ClientesView
        {
            get
            {
                return this._clientesView ?? (this._clientesView = (CollectionView)CollectionViewSource.GetDefaultView(this._clientes));
            }
        }

        public string NombreSearchCliente
        {
            get
            {
                return this._nombreSearchCliente;
            }
            set
            {
                this._nombreSearchCliente = value;
                // InitCustomerSearch filters PropertyChanged by these exact property-name strings,
                // so each search setter must keep raising its own name for the search to run.
                this.OnPropertyChanged("NombreSearchCliente");
            }
        }

        public string ApellidosSearchCliente
        {
            get
            {
                return this._apellidosSearchCliente;
            }
            set
            {
                this._apellidosSearchCliente = value;
                this.OnPropertyChanged("ApellidosSearchCliente");
            }
        }

        public string TelFijoSearchCliente
        {
            get
            {
                return this._telFijoSearchCliente;
            }
            set
            {
                this._telFijoSearchCliente = value;
                this.OnPropertyChanged("TelFijoSearchCliente");
            }
        }

        public string NifSearchCliente
        {
            get
            {
                return this._nifSearchCliente;
            }
            set
            {
                this._nifSearchCliente = value;
                this.OnPropertyChanged("NifSearchCliente");
            }
        }

        public string CodigoSearchCliente
        {
            get
            {
                return this._codigoSearchCliente;
            }
            set
            {
                this._codigoSearchCliente = value;
                this.OnPropertyChanged("CodigoSearchCliente");
            }
        }

        public string NombreCreateCliente
        {
            get
            {
                return this._nombreCreateCliente;
            }
            set
            {
                // The create fields are read only by AddClientCommandExecute, which trims them and
                // clears them through these setters after saving.
                this._nombreCreateCliente = value;
                this.OnPropertyChanged("NombreCreateCliente");
            }
        }

        public string ApellidosCreateCliente
        {
            get
            {
                return this._apellidosCreateCliente;
            }
            set
            {
                this._apellidosCreateCliente = value;
                this.OnPropertyChanged("ApellidosCreateCliente");
            }
        }

        public string TelFijoCreateCliente
        {
            get
            {
                return this._telFijoCreateCliente;
            }
            set
            {
                this._telFijoCreateCliente = value;
                this.OnPropertyChanged("TelFijoCreateCliente");
            }
        }

        public string TelMovilCreateCliente
        {
            get
            {
                return this._telMovilCreateCliente;
            }
            set
            {
                this._telMovilCreateCliente = value;
                this.OnPropertyChanged("TelMovilCreateCliente");
            }
        }

        public string NifCreateCliente
        {
            get
            {
                return this._nifCreateCliente;
            }
            set
            {
                this._nifCreateCliente = value;
                this.OnPropertyChanged("NifCreateCliente");
            }
        }

        public string CodigoSearchServicio
        {
            get
            {
                return this._codigoSearchServicio;
            }
            set
            {
                // Not watched by any pipeline; the code is read only when
                // ServiceCodeKeyEnterCommandExecute runs.
                this._codigoSearchServicio = value;
                this.OnPropertyChanged("CodigoSearchServicio");
            }
        }

        public string NombreSearchServicio
        {
            get
            {
                return this._nombreSearchServicio;
            }
            set
            {
                // The only property InitServicioSearch listens to.
                this._nombreSearchServicio = value;
                this.OnPropertyChanged("NombreSearchServicio");
            }
        }

        public string Comentario
        {
            get
            {
                return this._comentario;
            }
            set
            {
                // Saved as the entry's Observaciones.
                this._comentario = value;
                this.OnPropertyChanged("Comentario");
            }
        }

        public System.Windows.Data.CollectionView ServiciosView
        {
            get
            {
                // AddServiceCommandExecute reads CurrentItem from this view and does nothing while
                // the view has not been created.
                return this._serviciosView ?? (this._serviciosView = (CollectionView)CollectionViewSource.GetDefaultView(this._servicios));
            }
        }

        public System.Windows.Data.CollectionView ServiciosAddedView
        {
            get
            {
                return this._serviciosAddedView ?? (this._serviciosAddedView = (CollectionView)CollectionViewSource.GetDefaultView(this._serviciosAdded));
            }
        }

        /// <summary>
        /// Built as its own CollectionView, not the default view, with CurrentChanged reloading the
        /// appointments. The list is filled after the field is assigned so that RefreshEmpleados
        /// can refresh this view. RefreshEmpleados also runs when Fecha changes, so the list
        /// reflects the current date.
        /// </summary>
        public System.Windows.Data.CollectionView EmpleadosView
        {
            get
            {
                if (this._empleadosView == null)
                {
                    this._empleadosView = new System.Windows.Data.CollectionView(this._empleados);
                    this._empleadosView.CurrentChanged += (s, e) => this.RefreshCurrentContext();
                    this.RefreshEmpleados();
                }
                return this._empleadosView;
            }
        }

        public System.Windows.Data.CollectionView CitasView
        {
            get
            {
                // Filled from a pool thread by RefreshCurrentContext.
                return this._citasView ?? (this._citasView = (CollectionView)CollectionViewSource.GetDefaultView(this._citas));
            }
        }

        private void Recurrent_CalculateEndDate()
        {
            DateTime fecha = this._fecha;
            // Takes _numSesiones minus one steps from _fecha. Example: weekly, spacing 1 and 3
            // sessions gives Fecha plus 14 days; a count of 0 or 1 leaves the final date at Fecha.
            for (int i = 1; i < this._numSesiones; i++)
            {
                switch (this._pattern)
                {
                    case CrearCitaViewModel.RepeattingPattern.Daily:
                        fecha = fecha.AddDays(Convert.ToInt32(this._numSpaceSesiones));
                        break;
                    case CrearCitaViewModel.RepeattingPattern.Weekly:
                        fecha = fecha.AddDays(7 * Convert.ToInt32(this._numSpaceSesiones));
                        break;
                    case CrearCitaViewModel.RepeattingPattern.Monthly:
                        // AddMonths clamps to the month's last day, and later steps continue from
                        // the clamped date. Example: starting on the 31st, a 30-day month gives
                        // the 30th, and each later month also uses the 30th.
                        fecha = fecha.AddMonths(Convert.ToInt32(this._numSpaceSesiones));
                        break;
                }
            }
            this._fechaFinal = fecha;
            this.OnPropertyChanged("FechaFinal");
        }

        /// <summary>
        /// Counts the dates from Fecha up to and including FechaFinal. Example: weekly, spacing 1,
        /// final 14 days after Fecha gives 3; final 10 days after gives 2. A final before Fecha
        /// gives 0, which leaves the session list empty.
        /// </summary>
        private void Recurrent_CalculateNumSession()
        {
            DateTime fecha = this._fecha;
            int numSesiones = 0;
            // The date only advances with a spacing of at least one, which this loop needs to
            // finish once FechaFinal lies on or after Fecha.
            for (; fecha <= this._fechaFinal; numSesiones++)
            {
                switch (this._pattern)
                {
                    case CrearCitaViewModel.RepeattingPattern.Daily:
                        fecha = fecha.AddDays(Convert.ToInt32(this._numSpaceSesiones));
                        break;
                    case CrearCitaViewModel.RepeattingPattern.Weekly:
                        fecha = fecha.AddDays(7 * Convert.ToInt32(this._numSpaceSesiones));
                        break;
                    case CrearCitaViewModel.RepeattingPattern.Monthly:
                        fecha = fecha.AddMonths(Convert.ToInt32(this._numSpaceSesiones));
                        break;
                }
            }
            // Written to the field, not through NumSesiones, so the final date the user picked is
            // not recalculated.
            this._numSesiones = numSesiones;
            this.OnPropertyChanged("NumSesiones");
        }

        private void Recurrent_CalculateSessionRange()
        {
            // The same list instance is refilled rather than replaced, because the views are bound
            // to it.
            this._selectedSessionDates.Clear();
            DateTime fecha = this._fecha;
            // Stops at whichever limit comes first: the count or the final date. Example: daily,
            // spacing 2, a count of 5 and a final date 4 days later gives days 0, 2 and 4 only.
            for (int i = 0; fecha <= this._fechaFinal && i < this._numSesiones; i++)
            {
                this._selectedSessionDates.Add(fecha);
                switch (this._pattern)
                {
                    case CrearCitaViewModel.RepeattingPattern.Daily:
                        fecha = fecha.AddDays(Convert.ToInt32(this._numSpaceSesiones));
                        break;
                    case CrearCitaViewModel.RepeattingPattern.Weekly:
                        fecha = fecha.AddDays(7 * Convert.ToInt32(this._numSpaceSesiones));
                        break;
                    case CrearCitaViewModel.RepeattingPattern.Monthly:
                        fecha = fecha.AddMonths(Convert.ToInt32(this._numSpaceSesiones));
                        break;
                }
            }
            if (this._selectedSessionDatesView != null)
                this._selectedSessionDatesView.Refresh();
        }

        private void RecheckTimes(bool changeStart)
        {
            // Ends the chain between the StartTime and EndTime setters: once they agree, neither
            // moves the other.
            if (this._startTime + this._durationServices == this._endTime)
                return;
            if (changeStart)
            {
                // Example: an end of 00:30 with a 1h duration gives -00:30, which wraps to 23:30
                // with one day added to the TimeSpan.
                TimeSpan start = this._endTime.Add(-this._durationServices);
                if (start < TimeSpan.Zero)
                {
                    // A wrapped start is later than the end, so CreateAppointmentCommandExecute
                    // later rejects it with ErrorHora.
                    this.StartTime = new TimeSpan(1, 0, 0, 0).Add(start);
                    return;
                }
                // The start is clamped to _minTime. The StartTime setter then pushes the end out
                // to _minTime plus the duration.
                if (start < this._minTime)
                {
                    this.StartTime = this._minTime;
                    return;
                }
                this.StartTime = start;
            }
            else
                this.EndTime = this._startTime.Add(this._durationServices);
        }

        private void RefreshEmpleados()
        {
            // Only employees who are not on holiday on that date are listed.
            List<EmpleadoRow> empleados = Service.Centro.GetEmpleadoNoVacacionesByDay(this._fecha.Date);
            // The chosen employee keeps its row when still free that day, so the view keeps the
            // selection.
            EmpleadoRow actual = this._empleadosView == null ? null : this._empleadosView.CurrentItem as EmpleadoRow;
            int index = actual == null ? -1 : empleados.FindIndex(e => e.EmpleadoID == actual.EmpleadoID);
            if (index >= 0)
                empleados[index] = actual;
            this._empleados.Clear();
            this._empleados.AddRange(empleados);
            // Prepends an "all" row with Guid.Empty. CreateAppointmentCommandExecute treats that
            // id as no employee chosen.
            this._empleados.Insert(0, new EmpleadoRow()
            {
                EmpleadoID = Guid.Empty,
                Apodo = Pridabex.Windows.Localization.TextResources.All,
                Nombre = Pridabex.Windows.Localization.TextResources.All
            });
            if (this._empleadosView != null)
                this._empleadosView.Refresh();
        }

        private void RefreshCurrentContext()
        {
            // Goes through the property, not the field, so the first call creates the view and
            // loads employees.
            EmpleadoRow empleado = this.EmpleadosView.CurrentItem as EmpleadoRow;
            if (empleado == null)
                return;
            // Only one load runs at a time. A call made while another load is running is dropped,
            // not queued.
            if (Interlocked.CompareExchange(ref this._runningRefreshAppointments, 1L, 0L) != 0L)
                return;
            // The employee read on the calling thread is passed as state, so the worker does not
            // touch the view from the pool thread.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    // Raised before queueing and lowered in finally, so an exception from the
                    // service still releases the guard.
                    EmpleadoRow row = o as EmpleadoRow;
                    EmpleadoRowKey rowKey = new EmpleadoRowKey()
                    {
                        EmpleadoID = row.EmpleadoID
                    };
                    // Reads that employee's entries from the start of _fecha to the end of that
                    // day.
                    this._tempCitas = Service.Centro.GetEntradasAgendaMod(rowKey, this._fecha, DateHelper.EndOfDay(this._fecha));
                    this._citas.Clear();
                    foreach (ixsaNex.Pridabex.Biz.Entity.Agenda agenda in this._tempCitas)
                    {
                        // Each agenda entry can expand into several appointments, together with
                        // its transition services.
                        List<PridabexAppointment> appointments = PridabexAppointmentBuilder.pridabexAppointmentBuilderTransitionServices(agenda, false);
                        this._citas.AddRange(appointments);
                    }
                    if (this._citasView != null)
                        this._citasView.Dispatch(() => this._citasView.Refresh());
                    this.OnPropertyChanged("CitasView");
                }
                finally
                {
                    Interlocked.Decrement(ref this._runningRefreshAppointments);
                }
            }, empleado);
        }

        /// <summary>
        /// Raised after a new client has been saved and put in the list.
        /// </summary>
        public event EventHandler Collapse;

        public ICommand AddClientCommand
        {
            get
            {
                return this._addClient ?? (this._addClient = new DelegateCommand(new Action(this.AddClientCommandExecute)));
            }
        }

        private void AddClientCommandExecute()
        {
            // A name of fewer than 3 characters after trimming is rejected with a message, and
            // nothing is saved.
            if (string.IsNullOrEmpty(this._nombreCreateCliente) || this._nombreCreateCliente.Trim().Length < 3)
            {
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorAddCliente, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                Cliente cliente = new Cliente()
                {
                    Nombre = !string.IsNullOrEmpty(this._nombreCreateCliente) ? this._nombreCreateCliente.Trim() : string.Empty,
                    Apellidos = !string.IsNullOrEmpty(this._apellidosCreateCliente) ? this._apellidosCreateCliente.Trim() : string.Empty,
                    TelefonoFijo = !string.IsNullOrEmpty(this._telFijoCreateCliente) ? this._telFijoCreateCliente.Trim() : string.Empty,
                    TelefonoMovil = !string.IsNullOrEmpty(this._telMovilCreateCliente) ? this._telMovilCreateCliente.Trim() : string.Empty,
                    Nif = !string.IsNullOrEmpty(this._nifCreateCliente) ? this._nifCreateCliente.Trim() : string.Empty
                };
                // A new client starts with zero balance and points, active, with the default sex
                // from Parameters.
                cliente.Saldo = new decimal?(0M);
                cliente.Puntos = new double?(0.0);
                cliente.Activo = true;
                cliente.Sexo = Parameters.Default.Sexo;
                cliente.FechaCreacion = DateTime.Now;
                ClienteRowKey outRowKey;
                // The service returns the new key through the out parameter, and its id is copied
                // back to build the list entry.
                Service.Venta.AddCliente(cliente, out outRowKey);
                cliente.ClienteID = outRowKey.ClienteID;
                // Cleared through the properties so the bound create fields empty out.
                this.NombreCreateCliente = string.Empty;
                this.ApellidosCreateCliente = string.Empty;
                this.TelFijoCreateCliente = string.Empty;
                this.TelMovilCreateCliente = string.Empty;
                this.NifCreateCliente = string.Empty;
                // The list is replaced by the new client alone. No current item is set here.
                this._clientes.Clear();
                this._clientes.Add(new ClienteSearchResult()
                {
                    ClienteID = cliente.ClienteID,
                    Nombre = cliente.Nombre,
                    Apellidos = cliente.Apellidos,
                    TelefonoFijo = cliente.TelefonoFijo,
                    TelefonoMovil = cliente.TelefonoMovil,
                    Nif = cliente.Nif
                });

                if (this._clientesView != null)
                    this._clientesView.Refresh();
                if (this.Collapse == null)
                    return;
                this.Collapse(this, EventArgs.Empty);
            }
        }

        public ICommand AddServiceCommand
        {
            get
            {
                return this._addService ?? (this._addService = new DelegateCommand(new Action(this.AddServiceCommandExecute)));
            }
        }

        private void AddServiceCommandExecute()
        {
            if (this._serviciosView == null)
                return;
            ServicioFotoSearchResult result = (ServicioFotoSearchResult)this._serviciosView.CurrentItem;
            // Ignores no selection and the "Nothing" placeholder, which has ServicioID 0.
            if (result == null || result.ServicioID == 0L)
                return;
            // A service already in the list is not added again.
            foreach (ServicioFotoSearchResult serviciosAdded in this._serviciosAdded)
            {
                if (serviciosAdded.ServicioID == result.ServicioID)
                    return;
            }
            this._serviciosAdded.Add(result);
            // The sums are zeroed because CalculateDuration adds over the whole list. Without this
            // reset, earlier services would be counted twice.
            this.TiempoServicios = new TimeSpan(0, 0, 0);
            this.TiempoTransicion = new TimeSpan(0, 0, 0);
            this.CalculateDuration();
            if (this._serviciosAddedView != null)
                this._serviciosAddedView.Dispatch(() => this._serviciosAddedView.Refresh());
            // Clears the selection so the same pick needs a new choice.
            this._serviciosView.MoveCurrentTo(null);
        }

        public ICommand DeleteServiceCommand
        {
            get
            {
                return this._deleteService ?? (this._deleteService = new DelegateCommand(new Action<object>(this.DeleteServiceCommandExecute)));
            }
        }

        private void DeleteServiceCommandExecute(object param)
        {
            // Only a boxed long is accepted. Other types, including int, do nothing.
            if (param == null || !(param is long))
                return;
            long result = 0;
            try
            {
                result = Convert.ToInt64(param);
            }
            catch (InvalidCastException)
            {
            }
            ServicioFotoSearchResult fotoSearchResult = this._serviciosAdded.FirstOrDefault<ServicioFotoSearchResult>(i => i.ServicioID == result);
            // An unknown id or a "No" answer leaves the list as it is.
            if (fotoSearchResult == null || MessageBoxPridaBex.Show(string.Format(Pridabex.Windows.Localization.TextResources.QuestionDeleteServicio, fotoSearchResult.Nombre), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != MessageBoxResult.Yes)
                return;
            this._serviciosAdded.Remove(fotoSearchResult);
            if (this._serviciosAddedView != null)
                this._serviciosAddedView.Dispatch(() => this._serviciosAddedView.Refresh());
            ServicioRow servicio = this._cS.GetServicio(new ServicioRowKey()
            {
                ServicioID = fotoSearchResult.ServicioID
            });
            // Subtracts the same values CalculateDuration added, including the 5 minutes used when
            // TiempoMedio is missing, so the sums stay in step with the list.
            this.TiempoServicios = this.TiempoServicios - (servicio.TiempoMedio.HasValue ? servicio.TiempoMedio.Value.TimeOfDay : new TimeSpan(0, 5, 0));
            this.TiempoTransicion = this.TiempoTransicion - (!servicio.TiempoTransicion.HasValue ? new TimeSpan(0, 0, 0) : servicio.TiempoTransicion.Value.TimeOfDay);
            // With no services left, the duration goes back to the default instead of the zero
            // remainder.
            this._durationServices = this._serviciosAdded.Count == 0 ? Const.DefaultTimeService : this.TiempoTotalServAdded;
            // Setting EndTime keeps the start and moves the end to the new length.
            this.EndTime = this._startTime.Add(this._durationServices);
        }

        public ICommand MoveServiceUpCommand
        {
            get
            {
                return this._moveServiceUp ?? (this._moveServiceUp = new DelegateCommand(new Action<object>(this.MoveServiceUpCommandExecute)));
            }
        }

        private void MoveServiceUpCommandExecute(object param)
        {
            if (param == null || !(param is long))
                return;
            long result = 0;
            try
            {
                result = Convert.ToInt64(param);
            }
            catch (InvalidCastException)
            {
            }
            ServicioFotoSearchResult fotoSearchResult = this._serviciosAdded.FirstOrDefault<ServicioFotoSearchResult>(i => i.ServicioID == result);
            int index = this._serviciosAdded.IndexOf(fotoSearchResult);
            // Index 0 cannot move up. An id not in the list gives IndexOf -1, which also returns
            // here.
            if (index - 1 < 0)
                return;
            this._serviciosAdded.RemoveAt(index);
            this._serviciosAdded.Insert(index - 1, fotoSearchResult);
            if (this._serviciosAddedView == null)
                return;
            this._serviciosAddedView.Dispatch(() => this._serviciosAddedView.Refresh());
        }

        public ICommand MoveServiceDownCommand
        {
            get
            {
                return this._moveServiceDown ?? (this._moveServiceDown = new DelegateCommand(new Action<object>(this.MoveServiceDownCommandExecute)));
            }
        }

        private void MoveServiceDownCommandExecute(object param)
        {
            if (param == null || !(param is long))
                return;
            long result = 0;
            try
            {
                result = Convert.ToInt64(param);
            }
            catch (InvalidCastException)
            {
            }
            ServicioFotoSearchResult fotoSearchResult = this._serviciosAdded.FirstOrDefault<ServicioFotoSearchResult>(i => i.ServicioID == result);
            int index = this._serviciosAdded.IndexOf(fotoSearchResult);
            // The last item cannot move down. The order matters because the services are saved in
            // list order.
            if (index + 1 >= this._serviciosAdded.Count)
                return;
            this._serviciosAdded.RemoveAt(index);
            this._serviciosAdded.Insert(index + 1, fotoSearchResult);
            if (this._serviciosAddedView == null)
                return;
            this._serviciosAddedView.Dispatch(() => this._serviciosAddedView.Refresh());
        }

        public ICommand ServiceCodeKeyEnterCommand
        {
            get
            {
                return this._serviceCodekeyEnterCommand ?? (this._serviceCodekeyEnterCommand = new DelegateCommand(new Action(this.ServiceCodeKeyEnterCommandExecute)));
            }
        }

        private void ServiceCodeKeyEnterCommandExecute()
        {
            long value = 0;
            // A code that does not parse as a long shows ErrorCodServicio.
            if (long.TryParse(this.CodigoSearchServicio, out value))
            {
                List<ServicioFotoSearchResult> fotoSearchResultList = Service.Catalogo.SearchServicioFoto(new long?(value), string.Empty, string.Empty, string.Empty, string.Empty);
                if (fotoSearchResultList != null && fotoSearchResultList.Count > 0)
                {
                    foreach (ServicioFotoSearchResult serviciosAdded in this._serviciosAdded)
                    {
                        // An already added service ends the command quietly and leaves the code in
                        // the field.
                        if (serviciosAdded.ServicioID == value)
                            return;
                    }
                    this._serviciosAdded.Add(fotoSearchResultList.FirstOrDefault<ServicioFotoSearchResult>(s => s.ServicioID == value));
                    this.TiempoServicios = new TimeSpan(0, 0, 0);
                    this.TiempoTransicion = new TimeSpan(0, 0, 0);
                    // Like AddServiceCommandExecute, the sums are zeroed and then recounted over
                    // the whole list.
                    this.CalculateDuration();
                    if (this._serviciosAddedView != null)
                        this._serviciosAddedView.Dispatch(() => this._serviciosAddedView.Refresh());
                    this.CodigoSearchServicio = string.Empty;
                }
                else
                    MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorNoServicioCodigo, "Pridabex");
            }
            else
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorCodServicio, "Pridabex");
        }

        public ICommand CreateAppointmentCommand
        {
            get
            {
                return this._createAppointmentCommand ?? (this._createAppointmentCommand = new DelegateCommand(new Action(this.CreateAppointmentCommandExecute)));
            }
        }

        private void CreateAppointmentCommandExecute()
        {
            DateTime dateTime = this._fecha;
            // Dates before today are refused.
            if (dateTime < DateTime.Today)
            {
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorFecha, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (this._clientesView.CurrentItem == null)
            {
                MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorSelectCliente, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                DateTime start = dateTime.Add(this._startTime);
                DateTime end = dateTime.Add(this._endTime);
                // A start wrapped past midnight by RecheckTimes lies after the end, so it fails
                // this check and shows ErrorHora.
                if (end > start)
                {
                    bool sinServicios = false;
                    bool sinEmpleado = false;
                    ClienteSearchResult currentItem = this._clientesView.CurrentItem as ClienteSearchResult;
                    EmpleadoRow empleadoElegido = this.EmpleadosView.CurrentItem as EmpleadoRow;
                    // The Guid.Empty "all" row counts as no employee.
                    sinEmpleado = empleadoElegido == null || empleadoElegido.EmpleadoID == Guid.Empty;
                    sinServicios = this._serviciosAdded.Count == 0;
                    // Missing services or a missing employee only warn. The user can still go on
                    // with Yes.
                    if (sinEmpleado | sinServicios)
                    {
                        string text = string.Format("{0}\n", Pridabex.Windows.Localization.TextResources.InfoMensaje1);
                        if (sinServicios)
                            text = string.Format("{0}{1}\n", text, Pridabex.Windows.Localization.TextResources.InfoMensaje3);
                        if (sinEmpleado)
                            text = string.Format("{0}{1}\n", text, Pridabex.Windows.Localization.TextResources.InfoMensaje4);
                        string messageBoxText = string.Format("{0}\n{1}", text, Pridabex.Windows.Localization.TextResources.InfoMensaje5);
                        if (MessageBoxPridaBex.Show(messageBoxText, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(MessageBoxResult.No))
                            return;
                    }
                    if (!sinEmpleado)
                    {
                        EmpleadoRowKey rowKey = new EmpleadoRowKey();
                        rowKey.EmpleadoID = empleadoElegido.EmpleadoID;
                        // If the employee already has entries overlapping the range, a No answer
                        // stops the save.
                        if (Service.Centro.NumCitas(rowKey, start, end) > 0 && MessageBoxPridaBex.Show(string.Format("{0}\n{1}", Pridabex.Windows.Localization.TextResources.QuestionEmpleadoConCita1, Pridabex.Windows.Localization.TextResources.QuestionEmpleadoConCita2), "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation).Equals(MessageBoxResult.No))
                            return;
                    }
                    AgendaRow agendaRow = new AgendaRow();
                    agendaRow.FechaInicio = start;
                    agendaRow.FechaFin = end;
                    agendaRow.ClienteID = new Guid?(currentItem.ClienteID);
                    agendaRow.Observaciones = this._comentario;
                    if (!sinEmpleado)
                    {
                        // RecursoID is left unset when no real employee is chosen.
                        agendaRow.RecursoID = new Guid?(empleadoElegido.EmpleadoID);
                    }
                    List<AgendaServiciosRow> services = new List<AgendaServiciosRow>();
                    // Services go to the save in the order they appear in the added list.
                    this._serviciosAdded.ForEach(i =>
                    {
                        services.Add(new AgendaServiciosRow()
                        {
                            ServicioID = i.ServicioID
                        });
                    });
                    // Called before the try, so an exception here is not turned into a message
                    // box.
                    Service.Centro.UpdateEntradaAgenda_CalculaHora_InicioFin(agendaRow, services);
                    try
                    {
                        // More than one session date selects the overload that takes the whole
                        // date list.
                        if (this._selectedSessionDates.Count > 1)
                        {
                            List<AgendaRowKey> outRowKey = null;
                            Service.Centro.AddEntradaAgenda(agendaRow, services, this._selectedSessionDates, out outRowKey);
                        }
                        else
                        {
                            AgendaRowKey outRowKey;
                            Service.Centro.AddEntradaAgenda(agendaRow, services, out outRowKey);
                        }
                        // Runs only after a successful save.
                        NotificationHoyCache.InvalidateCitasHoy();
                    }
                    catch (Exception ex)
                    {
                        // On failure the message is shown and the dialog stays open.
                        MessageBoxPridaBex.Show(ex.Message, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // Signals the view to close the dialog.
                    this.IsDialogClose = new bool?(true);
                }
                else
                {
                    MessageBoxPridaBex.Show(Pridabex.Windows.Localization.TextResources.ErrorHora, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        private void CalculateDuration()
        {
            // Adds each service's TiempoMedio (5 minutes when it is missing) and TiempoTransicion
            // (zero when it is missing). Example: 30+5 and 45+0 give 1:15 of services, 0:05 of
            // transition and a duration of 1:20.
            foreach (ServicioFotoSearchResult serviciosAdded in this._serviciosAdded)
            {
                ServicioRow servicio = this._cS.GetServicio(new ServicioRowKey()
                {
                    ServicioID = serviciosAdded.ServicioID
                });
                // Only the time of day of these DateTime values is used as the length.
                this.TiempoServicios = this.TiempoServicios + (servicio.TiempoMedio.HasValue ? servicio.TiempoMedio.Value.TimeOfDay : new TimeSpan(0, 5, 0));
                this.TiempoTransicion = this.TiempoTransicion + (servicio.TiempoTransicion.HasValue ? servicio.TiempoTransicion.Value.TimeOfDay : new TimeSpan(0, 0, 0));
            }
            this._durationServices = this.TiempoTotalServAdded;
            this.OnPropertyChanged("MinEndHour");
            this.OnPropertyChanged("MaxStartHour");
            this.OnPropertyChanged("MinEndMinutes");
            this.OnPropertyChanged("MaxStartMinutes");
            this.OnPropertyChanged("MaxEndMinutes");
            this.OnPropertyChanged("MaxEndHour");
            // The end is moved to start plus the new duration. The setter then finds them equal
            // and does not move the start.
            this.EndTime = this._startTime.Add(this._durationServices);
        }

        private void InitCustomerSearch()
        {
            // Only the five client search properties pass this filter.
            IObservable<System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs>> propertyChanges = System.Reactive.Linq.Observable.Where<System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs>>(System.Reactive.Linq.Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>(ev => this.PropertyChanged += ev, ev => this.PropertyChanged -= ev), ev =>
                ev.EventArgs.PropertyName == "NombreSearchCliente" || ev.EventArgs.PropertyName == "ApellidosSearchCliente" || ev.EventArgs.PropertyName == "TelFijoSearchCliente" || ev.EventArgs.PropertyName == "NifSearchCliente" || ev.EventArgs.PropertyName == "CodigoSearchCliente");
            // Waits for 300 ms without changes, then reads all five fields at once.
            // DistinctUntilChanged compares the structs field by field, so criteria that are
            // unchanged do not search again.
            IObservable<CrearCitaViewModel.CustomerSearchCriteria> input = System.Reactive.Linq.Observable.DistinctUntilChanged<CrearCitaViewModel.CustomerSearchCriteria>(System.Reactive.Linq.Observable.Select<System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs>, CrearCitaViewModel.CustomerSearchCriteria>(System.Reactive.Linq.Observable.Throttle<System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs>>(propertyChanges, TimeSpan.FromMilliseconds(300.0)), args => new CrearCitaViewModel.CustomerSearchCriteria()
            {
                Nombre = this.NombreSearchCliente,
                Apellidos = this.ApellidosSearchCliente,
                Tlf = this.TelFijoSearchCliente,
                Codigo = this.CodigoSearchCliente,
                Nif = this.NifSearchCliente
            }));
            // ToAsync runs DoCustomerSearch off the calling thread and returns its result as an
            // observable.
            Func<CrearCitaViewModel.CustomerSearchCriteria, IObservable<CrearCitaViewModel.CustomerSearchResult>> search = System.Reactive.Linq.Observable.ToAsync<CrearCitaViewModel.CustomerSearchCriteria, CrearCitaViewModel.CustomerSearchResult>(new Func<CrearCitaViewModel.CustomerSearchCriteria, CrearCitaViewModel.CustomerSearchResult>(this.DoCustomerSearch));
            // TakeUntil(input) drops a search that is still running once new criteria arrive, so
            // an older result cannot overwrite a newer one.
            IObservable<CrearCitaViewModel.CustomerSearchResult> searchResults = System.Reactive.Linq.Observable.SelectMany<CrearCitaViewModel.CustomerSearchCriteria, CrearCitaViewModel.CustomerSearchResult, CrearCitaViewModel.CustomerSearchResult>(input, criteria => System.Reactive.Linq.Observable.TakeUntil<CrearCitaViewModel.CustomerSearchResult, CrearCitaViewModel.CustomerSearchCriteria>(search(criteria), input), (criteria, result) => result);
            // Results are applied on the dispatcher captured here, which keeps the list and view
            // changes on the UI thread.
            this._observableCustomer = System.ObservableExtensions.Subscribe<CrearCitaViewModel.CustomerSearchResult>(System.Reactive.Linq.DispatcherObservable.ObserveOn<CrearCitaViewModel.CustomerSearchResult>(searchResults, DispatcherScheduler.Current), result =>
            {
                this._clientes.Clear();
                result.Results.ForEach(item => this._clientes.Add(item));
                if (this._clientesView == null)
                    return;
                this._clientesView.Refresh();
            });
        }

        private CrearCitaViewModel.CustomerSearchResult DoCustomerSearch(CrearCitaViewModel.CustomerSearchCriteria param)
        {
            CrearCitaViewModel.CustomerSearchResult customerSearchResult = new CrearCitaViewModel.CustomerSearchResult()
            {
                Criteria = param
            };
            // No query is sent when all five criteria are empty.
            if (!string.IsNullOrEmpty(param.Nombre) || !string.IsNullOrEmpty(param.Apellidos) || (!string.IsNullOrEmpty(param.Tlf) || !string.IsNullOrEmpty(param.Nif)) || !string.IsNullOrEmpty(param.Codigo))
                customerSearchResult.Results = Service.Venta.SearchCliente(param.Nombre, param.Apellidos, param.Tlf, string.Empty, param.Nif, param.Codigo, string.Empty, 0, new bool?(true), 0, 100);
            else
                customerSearchResult.Results = new List<ClienteSearchResult>();
            // An empty result is replaced by the two placeholder clients, so the list is never
            // left empty.
            if (customerSearchResult.Results.Count == 0)
            {
                this.CheckClientesVarios();
                customerSearchResult.Results.Add(this._clienteVariosHombre);
                customerSearchResult.Results.Add(this._clienteVariosMujer);
            }
            return customerSearchResult;
        }

        private void CheckClientesVarios()
        {
            // Each placeholder is read from the service only while its field is still null.
            if (this._clienteVariosHombre == null)
                this._clienteVariosHombre = this.ConvertCliente(Const.ClienteVariosHombre);
            if (this._clienteVariosMujer != null)
                return;
            this._clienteVariosMujer = this.ConvertCliente(Const.ClienteVariosMujer);
        }

        private ClienteSearchResult ConvertCliente(Guid clienteID)
        {
            ClienteRowKey clienteRowKey = new ClienteRowKey();
            clienteRowKey.ClienteID = clienteID;
            Cliente cliente = Service.Venta.GetCliente(clienteRowKey);
            return new ClienteSearchResult()
            {
                ClienteID = cliente.ClienteID,
                Nombre = cliente.Nombre,
                Apellidos = cliente.Apellidos,
                Nif = cliente.Nif,
                TelefonoFijo = cliente.TelefonoFijo,
                TelefonoMovil = cliente.TelefonoMovil
            };
        }

        /// <summary>
        /// The full service list loads on a pool thread after a 500 ms wait. The list is fetched
        /// off the UI thread and filled on the dispatcher of the calling thread.
        /// </summary>
        private void SearchServices()
        {
            // Captured before queueing, because Dispatcher.CurrentDispatcher on the pool thread
            // would return a different dispatcher.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(500);
                List<ServicioFotoSearchResult> results = this.DoServiceSearch(string.Empty).Results;
                // Invoke blocks the pool thread until the list has been refilled on the UI thread.
                dispatcher.Invoke(() =>
                {
                    this._servicios.Clear();
                    results.ForEach(item => this._servicios.Add(item));
                    if (this._serviciosView == null)
                        return;
                    this._serviciosView.Refresh();
                });
            });
        }

        private void InitServicioSearch()
        {
            // Same throttle, distinct, cancel and dispatcher pattern as InitCustomerSearch, keyed
            // only on the service name.
            IObservable<System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs>> propertyChanges = System.Reactive.Linq.Observable.Where<System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs>>(System.Reactive.Linq.Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>(ev => this.PropertyChanged += ev, ev => this.PropertyChanged -= ev), ev => ev.EventArgs.PropertyName == "NombreSearchServicio");
            IObservable<string> input = System.Reactive.Linq.Observable.DistinctUntilChanged<string>(System.Reactive.Linq.Observable.Select<System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs>, string>(System.Reactive.Linq.Observable.Throttle<System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs>>(propertyChanges, TimeSpan.FromMilliseconds(300.0)), args => this.NombreSearchServicio));
            Func<string, IObservable<CrearCitaViewModel.ServiceSearchResult>> search = System.Reactive.Linq.Observable.ToAsync<string, CrearCitaViewModel.ServiceSearchResult>(new Func<string, CrearCitaViewModel.ServiceSearchResult>(this.DoServiceSearch));
            IObservable<CrearCitaViewModel.ServiceSearchResult> searchResults = System.Reactive.Linq.Observable.SelectMany<string, CrearCitaViewModel.ServiceSearchResult, CrearCitaViewModel.ServiceSearchResult>(input, searchTerm => System.Reactive.Linq.Observable.TakeUntil<CrearCitaViewModel.ServiceSearchResult, string>(search(searchTerm), input), (searchTerm, result) => result);
            this._observableService = System.ObservableExtensions.Subscribe<CrearCitaViewModel.ServiceSearchResult>(System.Reactive.Linq.DispatcherObservable.ObserveOn<CrearCitaViewModel.ServiceSearchResult>(searchResults, DispatcherScheduler.Current), result =>
            {
                this._servicios.Clear();
                result.Results.ForEach(item => this._servicios.Add(item));
                if (this._serviciosView == null)
                    return;
                // Clears the current item so a selection from the previous result cannot be added.
                this._serviciosView.MoveCurrentTo(null);
                this._serviciosView.Refresh();
            });
        }

        /// <summary>
        /// SearchServices calls this with an empty term to fill the initial list.
        /// </summary>
        private CrearCitaViewModel.ServiceSearchResult DoServiceSearch(string term = "")
        {
            CrearCitaViewModel.ServiceSearchResult serviceSearchResult = new CrearCitaViewModel.ServiceSearchResult()
            {
                SearchTerm = term,
                Results = Service.Catalogo.SearchServicioFoto(new long?(), term, string.Empty, string.Empty, string.Empty)
            };
            // Index 0 always holds the "Nothing" entry with ServicioID 0, which the add command
            // ignores.
            serviceSearchResult.Results.Insert(0, new ServicioFotoSearchResult()
            {
                Nombre = Pridabex.Windows.Localization.TextResources.Nothing,
                ServicioID = 0L
            });
            return serviceSearchResult;
        }

        /// <summary>
        /// The order sets the switch cases in the Recurrent_ methods; Weekly is the starting
        /// pattern.
        /// </summary>
        private enum RepeattingPattern
        {
            Daily,
            Weekly,
            Monthly,
        }

        /// <summary>
        /// A struct, so DistinctUntilChanged in InitCustomerSearch compares its five strings by
        /// value.
        /// </summary>
        public struct CustomerSearchCriteria
        {
            public string Nombre { get; set; }

            public string Apellidos { get; set; }

            public string Tlf { get; set; }

            public string Nif { get; set; }

            public string Codigo { get; set; }
        }

        /// <summary>
        /// Pairs the criteria with the clients found; the subscriber reads only Results.
        /// </summary>
        public struct CustomerSearchResult
        {
            public CrearCitaViewModel.CustomerSearchCriteria Criteria { get; set; }

            public List<ClienteSearchResult> Results { get; set; }
        }

        /// <summary>
        /// Pairs the search term with the services found, the first of which is the placeholder.
        /// </summary>
        public struct ServiceSearchResult
        {
            public string SearchTerm { get; set; }

            public List<ServicioFotoSearchResult> Results { get; set; }
        }
    }
}
