/*
 * Runs the appointment diary screen. It loads the agenda entries for the month around the selected
 * date, turns each entry into one or more appointments with PridabexAppointmentBuilder, and binds
 * that list to the Telerik scheduler in the Diario view. Scheduler events and routed commands
 * edit, move, delete, print, message or bill the selected appointment through the Service layer.
 * Most of them finish by reloading either the whole month (RefreshCurrentContext) or a single
 * agenda entry (RefreshAppoitment). Visible day hours come from Parameters and are widened to fit
 * the loaded appointments before they are pushed into the Day and Week view definitions.
 */
using Pridabex.Windows.Cache;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Controls.Print;
using Pridabex.Windows.Input;
using Pridabex.Windows.Reports;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Scheduler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using ixsaNex.Pridabex.Biz.Entity;
using ixsaNex.Pridabex.Data.Entities;
using Telerik.Windows;
using Pridabex.Windows.Localization;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Reactive.Linq;


namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Items in _citas that share an AgendaID are pieces of one stored agenda entry, and selecting,
    /// moving, printing and refreshing all treat those pieces as a group. Most handlers reach the
    /// view through the _content field rather than the Content property, so they depend on OnInit
    /// having created it first.
    /// </summary>
    internal class DiarioController : BaseController
    {
        /// <summary>
        /// Local view choice stored in _mode. PrintDiaCommandHandler also casts the scheduler's own
        /// SchedulerViewMode to this enum, and that cast compares underlying integer values.
        /// </summary>
        enum SchedulerMode { Day, Week, Month, DayResource }
        
        
        /// <summary>
        /// Created on the first read of Content and reused after that. InitCommandBinding reads
        /// Content before any other code touches this field, so the later steps in OnInit can use
        /// it directly.
        /// </summary>
        private Diario _content;
        /// <summary>
        /// Flat list bound as the scheduler's AppointmentsSource. One stored agenda entry can yield
        /// several items here, all sharing its AgendaID. Reloads clear and refill this same
        /// instance rather than replacing it.
        /// </summary>
        private List<PridabexAppointment> _citas;
        /// <summary>
        /// Whole-hour start of the visible day. Together with horaFin it is recomputed from
        /// Parameters on every call to EstablecerHoraInicioYHoraFin and then only widened.
        /// </summary>
        private TimeSpan horaInicio;
        private TimeSpan horaFin;
        /// <summary>
        /// Data context of the previous-appointments tab. Its Appointment is set on each selection,
        /// and its ShowPrevAppointment follows the tab's IsSelected.
        /// </summary>
        private PridabexPrevAppointment _prevAppointments;        
        /// <summary>
        /// Together with _lastDate this bounds the month last loaded: the first day at midnight up
        /// to the last millisecond of that month. When the selected slot leaves this range, the
        /// month is reloaded.
        /// </summary>
        private DateTime _firstDate;
        private DateTime _lastDate;
        
        
        /// <summary>
        /// When toggled, this changes how PridabexAppointmentBuilder splits each entry, and every
        /// rebuild passes it on.
        /// </summary>
        private bool _groupApps;
        /// <summary>
        /// Last mode passed to DoChangeView. GroupAppoinmentCanExecuteHandler reads it to choose
        /// between a week range and the selected days. Before any change it holds the enum default,
        /// Day.
        /// </summary>
        private SchedulerMode _mode;
        /// <summary>
        /// The selected appointment whose StartOrEndTimeChanged event is subscribed. It is kept so
        /// the handler can be detached when the selection moves.
        /// </summary>
        private PridabexAppointment _currentSelected;
        
        
        /// <summary>
        /// Default reminder body, used when Parameters.Default.IsTextoEmail is off. Each
        /// xsl:value-of reads a parameter whose name matches a key that
        /// EnviarMailCitaCommandHandler adds to datosCita: estimado, nombreCliente, fecha, hora and
        /// servicio.
        /// </summary>
        string _plantillaEmail = "<xsl:value-of select='$estimado' /> <xsl:value-of select='$nombreCliente' />," +
            "<p/>" +
            "Le recordamos que tiene una cita con nosotros el día <xsl:value-of select='$fecha' /> " +
            "a las <xsl:value-of select='$hora' />." +
            "<p/>" +
            "El Servicio a realizar será <xsl:value-of select='$servicio' />." +
            "<p/>" +
            "Si tiene algún tipo de problema para acudir a la cita o desea cambiar el horario de la misma," +
            " por favor, no dude en ponerse en contacto con nosotros." +
            "<p/>";
        
        /// <summary>
        /// Only creates the collections. The view and the scheduler wiring wait for OnInit.
        /// </summary>
        public DiarioController()
        {   
            _citas = new List<PridabexAppointment>();
            _prevAppointments = new PridabexPrevAppointment();
        }

        public override Control Content
        {
            get
            {
                return _content ?? (_content = new Diario(this));
            }
        }

        public Diario Diario
        {
            get
            {
                // Returns the same object as _content, typed as Diario. Content only ever creates
                // a Diario, so the cast yields that instance.
                return this.Content as Diario;
            }
        }

        protected override void OnInit(Dictionary<string, object> data)
        {
            base.OnInit(data);            

            // Command bindings go first because they read Content, which creates the view that
            // every following step reaches through _content.
            InitCommandBinding();
            InitScheduler();

            // At this point _citas is still empty, so only the parameter hours, rounded to whole
            // hours, reach the view definitions. RefreshCurrentContext at the end of OnInit
            // recomputes them with loaded data.
            EstablecerHoraInicioYHoraFin();            
                       
            _content.detailAppoint.tbiCitas.DataContext = _prevAppointments;
            // A single handler on the services list catches the Click of every button inside it.
            // OnClickEvent tells the buttons apart by their names.
            _content.detailAppoint.lstServicios.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnClickEvent));
            
            // OneWayToSource: selecting or leaving the tab writes true or false into
            // ShowPrevAppointment, and nothing flows back from the source to the tab.
            Binding bind = new Binding("ShowPrevAppointment");
            bind.Mode = BindingMode.OneWayToSource;
            bind.Source = _prevAppointments;
            _content.detailAppoint.tbiCitas.SetBinding(TabItem.IsSelectedProperty, bind);

            // Sets the slot length and the raw parameter hours for Day and Week before the first
            // load.
            SchedulerViewDefinition();

            // Changes to the configured hours are reapplied while the screen is open.
            Parameters.Default.PropertyChanged += ParametersPropertyChanged;

            // Hidden until DoChangeView shows it for Day, Week or DayResource.
            _content.btnGroupServices.Visibility = System.Windows.Visibility.Collapsed;

            RefreshCurrentContext();
        }

        /// <summary>
        /// Reacts only to the two hour properties and applies them raw. The rounding and widening
        /// done by EstablecerHoraInicioYHoraFin are skipped here and return on its next call.
        /// </summary>
        void ParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HoraInicio" || e.PropertyName == "HoraFin") 
            {
               SchedulerViewDefinition(); 
            }
        }

        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);

            // RefreshCurrentContext already ends by calling EstablecerHoraInicioYHoraFin, so the
            // next call recomputes the same hours from the reloaded _citas.
            RefreshCurrentContext();
            EstablecerHoraInicioYHoraFin();
        }

        /// <summary>
        /// Computes the visible day range. The start is the configured start truncated to its hour,
        /// and the end is the configured end rounded up to the next hour when it has minutes. Both
        /// are then widened, never narrowed, to hold the earliest start and the latest end among
        /// _citas on each all-day slot of the current view. Example: HoraInicio 09:30 and HoraFin
        /// 20:15 give 09:00–21:00, and an appointment starting at 08:45 plus another ending at
        /// 21:20 on a shown day widen this to 08:00–22:00.
        /// </summary>
        private void EstablecerHoraInicioYHoraFin()
        {
            this.horaInicio = new TimeSpan(Parameters.Default.HoraInicio.Hours, 0, 0);
            this.horaFin = new TimeSpan(Parameters.Default.HoraFin.Hours, 0, 0);
            if(Parameters.Default.HoraFin.Minutes > 0){
                this.horaFin = new TimeSpan(Parameters.Default.HoraFin.Hours + 1, 0, 0);
            }
            
            // Widening needs a realized view with an all-day slot list and at least one loaded
            // appointment. Without these, the rounded parameter hours are applied unchanged.
            if (_content.scheduler != null && _content.scheduler.View != null && _content.scheduler.View.AllDayTimeSlotsView != null 
                    && _citas != null && _citas.Count > 0)
            {

                foreach (TimeSlot timeslots in _content.scheduler.View.AllDayTimeSlotsView)
                {
                    DateTime currentDay = timeslots.Start;

                    // Necesito saber la primera y la última cita de cada día para ampliar el horario visible
                    DateTime firstAppointment = _citas.Where(c => c.Start.Date == currentDay).OrderBy(c => c.Start).Select(c => c.Start).FirstOrDefault();
                    // Starts are matched on Start.Date and ends on End.Date. An appointment that
                    // crosses midnight therefore counts toward the start of one day and the end of
                    // the next.
                    DateTime lastAppointment = _citas.Where(c => c.End.Date == currentDay).OrderByDescending(c => c.End).Select(c => c.End).FirstOrDefault();


                    // FirstOrDefault returns default(DateTime) for a day with no matching
                    // appointment, which is why that value means "none" here.
                    if(firstAppointment != default(DateTime))
                    {
                        // Truncating to the hour keeps the view on whole hours: a first start at
                        // 08:45 lowers horaInicio to 08:00.
                        TimeSpan tFirst =  new TimeSpan(firstAppointment.Hour, 0, 0);
                        if(tFirst < horaInicio)
                        {
                            horaInicio = tFirst;
                        }
                    }

                    if(lastAppointment != default(DateTime))
                    {
                        TimeSpan tLast = new TimeSpan(lastAppointment.Hour, 0, 0);
                        // An end with minutes rounds up: 21:20 gives 22:00, while exactly 21:00
                        // stays 21:00.
                        if(lastAppointment.Minute > 0)
                        {
                            tLast = new TimeSpan(lastAppointment.Hour + 1, 0, 0);
                        }

                        if(tLast > horaFin)
                        {
                            horaFin = tLast;
                        }
                    }

                }
                
            }

            // The widened values are written into the Day and Week definitions. They stay until
            // the next call, or until ParametersPropertyChanged applies the raw hours.
            SchedulerViewDefinition(horaInicio, horaFin);
        }
        
        public void RefreshCurrentContext()
        {
            RefreshCurrentContext(null);
        }

        /// <summary>
        /// Reloads every agenda entry for the month containing the selected time slot, plus the
        /// leading and trailing dates that CalendarDataGenerator returns. It rebuilds _citas with
        /// the current _groupApps, rebinds the scheduler and, when appoint is given, reselects its
        /// rebuilt counterpart. Example: a selected slot on 17 March sets _firstDate to 1 March
        /// 00:00 and _lastDate to 31 March 23:59:59.999.
        /// </summary>
        public void RefreshCurrentContext(Appointment appoint)
        {
            _firstDate = new DateTime(_content.scheduler.SelectedTimeSlot.Start.Date.Year, _content.scheduler.SelectedTimeSlot.Start.Date.Month, 1);
            _lastDate = _firstDate.AddMonths(1).AddMilliseconds(-1);

            // The first day of the week comes from the current UI culture, so the leading and
            // trailing dates follow regional settings.
            DayOfWeek firstDayOfWeek = System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
            DateTime leadingDays = CalendarDataGenerator.CalculateLeadingDate(_firstDate, firstDayOfWeek);
            DateTime trailingDays = CalendarDataGenerator.CalculateTrailingDate(_firstDate, _lastDate, firstDayOfWeek);

            // GroupAppoinmentCommandHandler builds the same kind of key for the same range, so
            // both reloads ask the service for the same entries.
            EmpleadoRowKey empleadoKey = new EmpleadoRowKey() { EmpleadoID = Guid.Empty };
            List<Agenda> entradas = Service.Centro.GetEntradasAgendaMod(empleadoKey, leadingDays, trailingDays);

            _citas.Clear();
            foreach (var entrada in entradas)
            {
                // One agenda entry may become several appointments, depending on the entry and on
                // the grouping flag.
                List<PridabexAppointment> apps = PridabexAppointmentBuilder.pridabexAppointmentBuilderTransitionServices(entrada,_groupApps);                                
                _citas.AddRange(apps);
            }

            // The same list instance is reassigned below. Clearing Appointments and nulling the
            // source first makes that assignment a real property change, so the scheduler reads
            // _citas again instead of keeping its old items.
            _content.scheduler.Appointments.Clear();
            _content.scheduler.AppointmentsSource = null;

            _content.scheduler.AppointmentsSource = _citas;

            // The old appointment object is not in the rebuilt list, so the match is made by
            // UniqueId. When nothing matches, SelectedAppointment becomes null.
            if (appoint != null)
            {
                Appointment newAppoint = _citas.Where(c => c.UniqueId == appoint.UniqueId).FirstOrDefault();
                _content.scheduler.SelectedAppointment = newAppoint;                
            }
            
            // Hours are recomputed after each reload, because the loaded appointments can widen
            // them.
            EstablecerHoraInicioYHoraFin();
        }

        /// <summary>
        /// Builds one resource per active employee from EmpleadoCache, named "Nombre Apellidos",
        /// plus a "(Ninguno)" resource with an empty ResourceName, and groups the scheduler by
        /// them. scheduler_MouseDoubleClick later maps a resource back to an employee through this
        /// display name with spaces removed.
        /// </summary>
        private void InitResourcesView()
        {
            // Clearing first stops repeated switches into DayResource from stacking up resource
            // types.
            _content.scheduler.ResourceTypes.Clear();
            ResourceType resourceType = new ResourceType("ResourceGroupBy");
            foreach (Telerik.Windows.Controls.Resource resource in Pridabex.Windows.Cache.EmpleadoCache.EmpleadosActivos.Cast<EmpleadoRow>().Select(empleado => new Telerik.Windows.Controls.Resource() { DisplayName = String.Format("{0} {1}", empleado.Nombre, empleado.Apellidos), ResourceName = String.Format("{0} {1}", empleado.Nombre, empleado.Apellidos) }))
            {
                resourceType.Resources.Add(resource);
            }
            resourceType.Resources.Add(new Telerik.Windows.Controls.Resource() { DisplayName = "(Ninguno)",  ResourceName = "" });
            
            _content.scheduler.ResourceTypes.Add(resourceType);
            _content.scheduler.GroupBy = "ResourceGroupBy";
        }
        
        #region Scheduler
        /// <summary>
        /// Wires every scheduler event this controller reacts to. It is called once from OnInit; a
        /// second call would attach each handler twice.
        /// </summary>
        private void InitScheduler()
        {
            _content.scheduler.MouseUp += scheduler_MouseUp;
            _content.scheduler.MouseDoubleClick += scheduler_MouseDoubleClick;
            _content.scheduler.MouseWheel += scheduler_MouseWheel;
            _content.scheduler.KeyUp += scheduler_KeyUp;

            _content.scheduler.AppointmentDeleting += scheduler_AppointmentDeleting;
            _content.scheduler.AppointmentEdited += scheduler_AppointmentEdited;
            _content.scheduler.AppointmentEditing += scheduler_AppointmentEditing;

            _content.scheduler.SelectedViewStartDateChanged += scheduler_SelectedViewStartDateChanged;
            _content.scheduler.SelectedAppointmentChanged += scheduler_SelectedAppointmentChanged;
        }

        /// <summary>
        /// Moves the StartOrEndTimeChanged subscription from the previously selected appointment to
        /// the new one, so at most one appointment at a time persists its own time changes through
        /// UpdateAppointment. A selection that is not a PridabexAppointment leaves no subscription.
        /// </summary>
        private void scheduler_SelectedAppointmentChanged(object sender, Pridabex.Windows.Controls.SelectedAppointmentChangedEventArgs e)
        {
            if(_currentSelected != null)
            {
                _currentSelected.StartOrEndTimeChanged -= _currentSelected_StartOrEndTimeChanged;
                _currentSelected = null;
            }

            // SelectedAppointmentChanged returns at once for null, so clearing the selection
            // leaves the detail panel as it was.
            SelectedAppointmentChanged(e.Selected as PridabexAppointment);
            PridabexAppointment app = e.Selected as PridabexAppointment;
            if(app != null)
            {
                _currentSelected = app;
                _currentSelected.StartOrEndTimeChanged += _currentSelected_StartOrEndTimeChanged;
            }
        }

        /// <summary>
        /// Persists without refreshing the scheduler. The refreshing path runs through
        /// scheduler_AppointmentEdited instead.
        /// </summary>
        void _currentSelected_StartOrEndTimeChanged(object sender, EventArgs e)
        {
            if(_currentSelected != null)
            {
                UpdateAppointment(_currentSelected);
            }
        }

        /// <summary>
        /// Shows the selection in the detail panel. It hands the appointment to the
        /// previous-appointments tab and jumps to the first tab. That tab is shown only for a real
        /// client, meaning ClienteID is set and not IsClienteVarios. Finally it extends the
        /// scheduler selection to every piece of the same agenda entry.
        /// </summary>
        public void SelectedAppointmentChanged(PridabexAppointment app)
        {
            if (app == null)
            {
                return;
            }

            _prevAppointments.Appointment = app;
            _content.detailAppoint.tcControl.SelectedIndex = 0;            
            
            if (app != null)
            {
                if (app.ClienteID != null)
                {
                    if (!app.ClienteID.Value.IsClienteVarios())
                    {
                        _content.detailAppoint.tbiCitas.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        _content.detailAppoint.tbiCitas.Visibility = System.Windows.Visibility.Collapsed;
                    }  
                }
                else
                {
                    _content.detailAppoint.tbiCitas.Visibility = System.Windows.Visibility.Collapsed;
                }
            }


            ////////// Selecciona todas las citas en caso de que sean varios servicios
            var sameSchedAppList = this._citas.Where(a =>  a.AgendaID == app.AgendaID ).ToList();
            // This runs only when the entry has several pieces, since a single piece is already
            // the selection. The Contains check keeps SelectedAppointments free of duplicates.
            if(sameSchedAppList.Count() > 1)
            {
                foreach(var cita in sameSchedAppList)
                {
                    if(!_content.scheduler.SelectedAppointments.Contains(cita))
                    {
                        _content.scheduler.SelectedAppointments.Add(cita);
                    }
                }
            }
           
        }

        private void scheduler_SelectedViewStartDateChanged(object sender, EventArgs e)
        {
            // Reloads only when the selected slot leaves the loaded month [_firstDate, _lastDate].
            // Navigation inside that month reuses _citas as it is.
            if (_content.scheduler.SelectedTimeSlot.Start.Date < _firstDate || _content.scheduler.SelectedTimeSlot.End.Date > _lastDate)
            {
                var appoint = _content.scheduler.SelectedAppointment as Appointment;
                RefreshCurrentContext(appoint);
                _content.scheduler.SelectedAppointment = null;
            }
        }
        
        private void scheduler_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Every wheel event is marked handled, so no later handler along the bubbling route
            // reacts to it.
            e.Handled = true;
        }
        
        private void scheduler_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // In Day and Week the three checks below are independent, and more than one can run
            // for the same click. A double-click on an empty slot opens quick creation for that
            // slot's start and resource employee. One on an appointment opens the same form for
            // that appointment. One inside an AppointmentsControlsContainerItem switches to Day.
            // In Month, a double-click on a day cell switches to Day.
            AppointmentSlotPresenter slot = null;
            switch (_content.scheduler.ViewMode)
            {
                case Telerik.Windows.Controls.SchedulerViewMode.Day:
                case Telerik.Windows.Controls.SchedulerViewMode.Week:

                    //Comprobamos si estamos en una celda del scheduler
                    if (((DependencyObject)e.OriginalSource).GetVisualParent<TimeSlotItem>() != null)
                    {
                        EmpleadoRowKey emKey = new EmpleadoRowKey();
                        if (_content.scheduler.SelectedResource != null)
                        {
                            // Resource display names come from InitResourcesView as "Nombre
                            // Apellidos". Stripping all spaces from both sides lets that match an
                            // employee's Nombre and Apellidos joined together. The last matching
                            // employee wins, and with no match EmpleadoID keeps its default value.
                            string resourceName = _content.scheduler.SelectedResource.DisplayName.Replace(" ", string.Empty);

                            foreach (EmpleadoActivo activo in Service.Centro.GetEmpleadosActivos())
                            {
                                if ((activo.Nombre + activo.Apellidos).Replace(" ", string.Empty).Equals(resourceName))
                                {
                                    emKey.EmpleadoID = activo.EmpleadoID;
                                }
                            }
                        }
                        else
                        {
                            emKey.EmpleadoID = Guid.Empty;
                        }
                        CrearCitaClienteRapido frm = new CrearCitaClienteRapido(_content.scheduler.SelectedTimeSlot.Start, emKey.EmpleadoID);
                        frm.CustomShowDialog();
                        // Reloads the month after the dialog closes, whatever the dialog did.
                        RefreshCurrentContext();
                    }

                    //Si estamos en cita del calendario
                    slot = ((DependencyObject)e.OriginalSource).GetVisualParent<AppointmentSlotPresenter>();
                    if (slot != null)
                    {
                        // Takes the start time from SelectedAppointment, so this path depends on
                        // the double-click having selected the appointment first.
                        CrearCitaClienteRapido frm = new CrearCitaClienteRapido(slot.AppointmentSlot.Occurrence.Appointment, _content.scheduler.SelectedAppointment.Start);
                        frm.CustomShowDialog();
                        RefreshCurrentContext();
                    }

                    if (((DependencyObject)e.OriginalSource).GetVisualParent<AppointmentsControlsContainerItem>() != null)
                    {
                        DoChangeView(SchedulerMode.Day);
                    }
                    break;
                case Telerik.Windows.Controls.SchedulerViewMode.Month:
                    if (((DependencyObject)e.OriginalSource).GetVisualParent<TimeSlotItem>() != null)
                    {
                        DoChangeView(SchedulerMode.Day);
                    }
                    break;
                default:
                    break;
            }
        }

        private void scheduler_KeyUp(object sender, KeyEventArgs e)
        {
            // Shortcuts need Ctrl alone: Ctrl+M gives Month, Ctrl+D gives Day and Ctrl+S gives
            // Week. With Shift or Alt also held, Modifiers does not equal Control and nothing
            // happens. Every key-up is marked handled, shortcut or not.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.M)
                {
                    DoChangeView(SchedulerMode.Month);
                }
                if (e.Key == Key.D)
                {
                    DoChangeView(SchedulerMode.Day);
                }
                if (e.Key == Key.S)
                {
                    DoChangeView(SchedulerMode.Week);
                }
            }
            e.Handled = true;
        }

        private void scheduler_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up outside any appointment item clears the multi-selection that
            // SelectedAppointmentChanged and HoldSelectedAppointment build up.
            AppointmentItem item = ((DependencyObject)e.OriginalSource).GetVisualParent<AppointmentItem>();
            if (item == null)
            {
                _content.scheduler.SelectedAppointments.Clear();
            }
        }

        private void scheduler_AppointmentEditing(object sender, AppointmentEditingEventArgs e)
        {
            // Blocks the scheduler's built-in editing. Edit is cancelled and marked handled, and
            // Resize is cancelled. Any other action proceeds, and its result is persisted in
            // scheduler_AppointmentEdited.
            switch(e.AppointmentEditAction)
            {
                case AppointmentEditAction.Edit:
                    e.Handled = true;
                    e.Cancel = true;
                    break;
                case AppointmentEditAction.Resize:
                    e.Cancel = true;
                    break;
            }
           
        }

        private void scheduler_AppointmentEdited(object sender, AppointmentEditedEventArgs e)
        {
            // Only PridabexAppointment items are persisted. Their new times are saved, and then
            // that entry's pieces are rebuilt.
            PridabexAppointment appoint = e.Appointment as PridabexAppointment;
            if(appoint == null)
            {
                return;
            }

            UpdateAppointment(appoint,true);
            e.Handled = true;
        }

        /// <summary>
        /// Writes new fechaInicio and fechaFin for the whole agenda entry. For a single-piece entry
        /// these are the piece's own times. For a split entry the stored entry is fetched and
        /// shifted by how far this piece moved (Start − PrevStart), but only when the stored start
        /// falls on the same day of the month as the new start; otherwise the piece's own times are
        /// written. Example: an entry stored 10:00–11:30 in three pieces, with the second piece
        /// dragged from 10:40 to 11:10, gives a 30-minute offset and is saved as 10:30–12:00.
        /// </summary>
        private void UpdateAppointment(PridabexAppointment appoint, bool refreshScheduler = false)
        {
            DateTime start = appoint.Start;
            DateTime end = appoint.End;
            
            //Si es varios servicios
            int servicioCount = this._citas.Count(x => x.AgendaID == appoint.AgendaID);
            if(servicioCount > 1)
            {
                var scheduleEntry = Service.Centro.GetAgendaById(new AgendaRowKey { AgendaID = appoint.AgendaID });

                if(scheduleEntry.FechaInicio.Day == appoint.Start.Day)
                {
                    start = scheduleEntry.FechaInicio + (appoint.Start - appoint.PrevStart);
                    end = scheduleEntry.FechaFin + (appoint.Start - appoint.PrevStart);
                }
            }
            
            // Only the start's time of day is checked, against the configured HoraInicio. A start
            // earlier than that saves nothing and shows a warning, but a requested refresh still
            // follows.
            if (start.TimeOfDay >= Parameters.Default.HoraInicio)
            {
                if (appoint != null)
                {
                    Service.Common.Update("Agenda", "fechaInicio", start, "agendaID", appoint.AgendaID);
                    Service.Common.Update("Agenda", "fechaFin", end, "agendaID", appoint.AgendaID);
                }
            }
            else
            {
                MessageBoxPridaBex.Show("la fecha inicial no puede superarse", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }

            if (refreshScheduler)
            {
                // The refresh reloads the entry from storage, so a refused move is shown back at
                // its stored time.
                RefreshAppoitment(appoint);
            }
        }

        private void scheduler_AppointmentDeleting(object sender, AppointmentDeletingEventArgs e)
        {
            // On No the scheduler's delete is cancelled. Otherwise DoDeleteCita removes the entry,
            // acting on the scheduler's SelectedAppointment.
            if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteCita, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question).Equals(MessageBoxResult.No))
            {
                e.Cancel = true;
            }
            else
            {
                DoDeleteCita();
            }
        }
        #endregion

        #region Binding Section
        /// <summary>
        /// Attaches each DiaryCommands command to the view's CommandBindings, so buttons and menus
        /// bound to those commands reach these handlers. Commands that have a CanExecute handler
        /// are enabled only while that handler says so.
        /// </summary>
        private void InitCommandBinding()
        {
            CommandBinding cblResourceView = new CommandBinding(DiaryCommands.ResourceView, ResourceViewCommandHandler);
            this.Content.CommandBindings.Add(cblResourceView);

            CommandBinding cblMonthView = new CommandBinding(DiaryCommands.MonthView, MonthViewCommandHandler);
            this.Content.CommandBindings.Add(cblMonthView);

            CommandBinding cblWeekView = new CommandBinding(DiaryCommands.WeekView, WeekViewCommandHandler);
            this.Content.CommandBindings.Add(cblWeekView);

            CommandBinding cblDayView = new CommandBinding(DiaryCommands.DayView, DayViewCommandHandler);
            this.Content.CommandBindings.Add(cblDayView);

            CommandBinding cblGoToday = new CommandBinding(DiaryCommands.GoToday, TodayCommandHandler);
            this.Content.CommandBindings.Add(cblGoToday);

            CommandBinding cblDeleteCita = new CommandBinding(DiaryCommands.DeleteCita, DeleteCitaCommandHandler, DeleteCitaCanExecuteHandler);
            this.Content.CommandBindings.Add(cblDeleteCita);

            CommandBinding cblAddCita = new CommandBinding(DiaryCommands.AddCita, AddCitaCommandHandler);
            this.Content.CommandBindings.Add(cblAddCita);

            CommandBinding cblEnviarSMSCita = new CommandBinding(DiaryCommands.EnviarSMSCita, EnviarSMSCitaCommandHandler, EnviarSMSCitaCanExecuteHandler);
            this.Content.CommandBindings.Add(cblEnviarSMSCita);

            CommandBinding cblEnviarMailCita = new CommandBinding(DiaryCommands.EnviarMailCita, EnviarMailCitaCommandHandler, EnviarMailCitaCanExecuteHandler);
            this.Content.CommandBindings.Add(cblEnviarMailCita);

            CommandBinding cblAlterServices = new CommandBinding(DiaryCommands.AlterServices, AlterServicesCommandHandler, AlterServicesCanExecuteHandler);
            this.Content.CommandBindings.Add(cblAlterServices);

            CommandBinding cblGroupAppoinment = new CommandBinding(DiaryCommands.GroupAppoinment, GroupAppoinmentCommandHandler, GroupAppoinmentCanExecuteHandler);
            this.Content.CommandBindings.Add(cblGroupAppoinment);

            CommandBinding cblAlterEmployee = new CommandBinding(DiaryCommands.AlterEmployee, AlterEmployeeCommandHandler, AlterEmployeeCanExecuteHandler);
            this.Content.CommandBindings.Add(cblAlterEmployee);

            CommandBinding cblCreateTicket = new CommandBinding(DiaryCommands.CreateTicket, CreateTicketCommandHandler, CreateTicketCanExecuteHandler);
            this.Content.CommandBindings.Add(cblCreateTicket);

            CommandBinding cblGoToClient = new CommandBinding(DiaryCommands.GoToCliente, GoToClientCommandHandler, GoToClientCanExecuteHandler);
            this.Content.CommandBindings.Add(cblGoToClient);

            CommandBinding cblCreateClient = new CommandBinding(DiaryCommands.CreateClient, CreateClientCommandHandler, CreateClientCanExecuteHandler);
            this.Content.CommandBindings.Add(cblCreateClient);

            CommandBinding cblAbstentCustomer = new CommandBinding(DiaryCommands.AbstentCustomer, AbstentCustomerCommandHandler, AbstentCustomerCanExecuteHandler);
            this.Content.CommandBindings.Add(cblAbstentCustomer);

            CommandBinding cblPrintCita = new CommandBinding(DiaryCommands.Print, PrintCommandHandler, PrintCanExecuteHandler);
            this.Content.CommandBindings.Add(cblPrintCita);

            CommandBinding cblPrintDayCita = new CommandBinding(DiaryCommands.PrintDia, PrintDiaCommandHandler, PrintDiaCanExecuteHandler);
            this.Content.CommandBindings.Add(cblPrintDayCita);
        }

        private void TodayCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Selects a one-hour slot starting now, which brings the scheduler to the current
            // date.
            _content.scheduler.SelectedTimeSlot = new TimeSlot(DateTime.Now, DateTime.Now.AddHours(1));
        }

        private void MonthViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            DoChangeView(SchedulerMode.Month);
        }

        private void WeekViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Switching view changes which all-day slots exist, so the hours are recomputed
            // afterwards. The Month handler skips this step because only the Day and Week
            // definitions take hours.
            DoChangeView(SchedulerMode.Week);
            EstablecerHoraInicioYHoraFin();
        }

        private void ResourceViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            DoChangeView(SchedulerMode.DayResource);
            EstablecerHoraInicioYHoraFin();
        }

        private void DayViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            DoChangeView(SchedulerMode.Day);
            EstablecerHoraInicioYHoraFin();
        }

        private void DeleteCitaCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a PridabexAppointment selection is deleted, and only after a Yes answer.
            if (_content.scheduler.SelectedAppointment is PridabexAppointment)
            {
                if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteCita, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question).Equals(MessageBoxResult.Yes))
                {
                    DoDeleteCita();
                }
            }
        }

        private void DeleteCitaCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;
            e.CanExecute = app != null;
        }

        private void AddCitaCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {                       
            // Opens the full creation form for the selected day, then reloads. In Month view the
            // mode is switched to Day and straight back, so the month view is built again from the
            // reloaded appointments.
            CrearCita frm = new CrearCita(null, _content.scheduler.SelectedTimeSlot.Start.Date);
            frm.CustomShowDialog();
            RefreshCurrentContext();
            if(_content.scheduler.ViewMode == SchedulerViewMode.Month)
            {
                _content.scheduler.ViewMode = SchedulerViewMode.Day;
                _content.scheduler.ViewMode = SchedulerViewMode.Month;
            }
        }

        private void EnviarSMSCitaCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only for a non-absence appointment whose client has a mobile number and
            // EnviarSMS set to true, and whose number has 9 characters and starts with 6 or 8.
            // Example: "612345678" passes, while "712345678" and "61234567" do not.
            e.CanExecute = false;
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;
            if (app != null && !app.Ausencia && app.Cliente != null && !string.IsNullOrEmpty(app.Cliente.TelefonoMovil))
            {
                if (app.Cliente.EnviarSMS != null && app.Cliente.EnviarSMS == true)
                {
                    e.CanExecute = (app.Cliente.TelefonoMovil.StartsWith("6") || app.Cliente.TelefonoMovil.StartsWith("8")) && app.Cliente.TelefonoMovil.Length == 9;
                }
            }
        }

        private void EnviarSMSCitaCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Builds the message data. fecha is the short date and hora uses "hh:mm". servicio is
            // the service names joined by ", ", or "Ninguno" when the appointment has no services.
            // EnvioSMS receives the mobile number as stored.
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            if (app != null && app.Cliente != null)
            {
                Dictionary<string, string> datosCita = new Dictionary<string, string>();
                datosCita.Add("fecha", app.Start.ToShortDateString());
                datosCita.Add("hora", app.Start.TimeOfDay.ToString(@"hh\:mm"));

                string servData = string.Empty;
                foreach (AgendaServicio s in app.Servicios)
                {
                    if (!string.IsNullOrEmpty(servData))
                    {
                        servData += ", ";
                    }
                    servData += s.Nombre;
                }

                if(string.IsNullOrEmpty(servData))
                {
                    servData = "Ninguno";
                }
                datosCita.Add("servicio", servData);

                var frm = new EnvioSMS(app.Cliente.TelefonoMovil, datosCita);
                frm.CustomShowDialog();
            }
        }

        private void EnviarMailCitaCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;
            if (app != null && !app.Ausencia)
            {
                string email = string.Empty;
                if (app.Cliente != null && !string.IsNullOrEmpty(app.Cliente.Email))
                {
                    if (app.Cliente.EnviarEmail != null)
                    {
                        if (app.Cliente.EnviarEmail == true)
                        {
                            email = app.Cliente.Email;
                            e.CanExecute = email.Length >= 6 && email.Contains("@") && email.Contains(".");
                        }
                    }
                }
            }
        }

        private void EnviarMailCitaCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Builds the reminder email. The XSL parameters come from datosCita. The body is
            // either the configured text, with its placeholders turned into xsl:value-of elements,
            // or _plantillaEmail. That body replaces "<xsl:text/>" in the RecordatorioCita
            // resource, and the transform result goes to SendEmailView. app.Cliente is read
            // without a null check, so this relies on the CanExecute conditions having held.
            Dictionary<string, string> datosCita = new Dictionary<string, string>();
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            datosCita.Add("nombreCliente", app.Cliente.Nombre);
            datosCita.Add("fecha", app.Start.ToShortDateString());
            // Unlike the SMS handler, hora uses TimeSpan's default format, which includes seconds,
            // for example "10:30:00".
            datosCita.Add("hora", app.Start.TimeOfDay.ToString());

            string servData = string.Empty;
            foreach(AgendaServicio s in app.Servicios)
            {
                if(!string.IsNullOrEmpty(servData))
                {
                    servData += ", ";
                }
                servData += s.Nombre;
            }

            if(string.IsNullOrEmpty(servData))
            {
                servData = "Ninguno";
            }
            datosCita.Add("servicio", servData);

            // Sexo true gives "Estimado " and false gives "Estimada ". The trailing space
            // separates the word from the client name in the template.
            datosCita.Add("estimado", app.Cliente.Sexo ? "Estimado " : "Estimada ");

            #region Plantilla Email
            string nuevaPlantilla;
            if (Parameters.Default.IsTextoEmail)
            {
                nuevaPlantilla = Parameters.Default.TextoEmail;

                // Placeholder mapping: [Estimado] becomes estimado, {cliente:nombre} becomes
                // nombreCliente, {cliente:fecha} becomes fecha with a leading space,
                // {cliente:hora} becomes hora and {cliente:servicio} becomes servicio. Any other
                // text is kept as written.
                if (nuevaPlantilla.Contains("[Estimado]"))
                {
                    nuevaPlantilla = nuevaPlantilla.Replace("[Estimado]", "<xsl:value-of select='$estimado' />");
                }
                if (nuevaPlantilla.Contains("{cliente:nombre}"))
                {
                    nuevaPlantilla = nuevaPlantilla.Replace("{cliente:nombre}", "<xsl:value-of select='$nombreCliente' />");
                }
                if (nuevaPlantilla.Contains("{cliente:fecha}"))
                {
                    nuevaPlantilla = nuevaPlantilla.Replace("{cliente:fecha}", " <xsl:value-of select='$fecha' />");
                }
                if (nuevaPlantilla.Contains("{cliente:hora}"))
                {
                    nuevaPlantilla = nuevaPlantilla.Replace("{cliente:hora}", "<xsl:value-of select='$hora' />");
                }
                if (nuevaPlantilla.Contains("{cliente:servicio}"))
                {
                    nuevaPlantilla = nuevaPlantilla.Replace("{cliente:servicio}", "<xsl:value-of select='$servicio' />");
                }
            }
            else
            {
                nuevaPlantilla = _plantillaEmail;
            }
            #endregion

            #region XLST
            string xslt = Pridabex.Windows.Properties.Resources.RecordatorioCita;
            // String.Replace puts the body in place of every "<xsl:text/>" in the resource, not
            // just the first one.
            xslt = xslt.Replace("<xsl:text/>", nuevaPlantilla);
            #endregion

            string plantilla = Service.Notification.CreateNotificationFromXsl(datosCita, xslt);

            var empresa = Service.Sistema.GetEmpresa();
            // A null company name is replaced with an empty string before it is passed to the
            // email view.
            if(empresa.Nombre == null)
            {
                empresa.Nombre = string.Empty;
            }
            // The address is trimmed and lowercased before it is handed to the sending view.
            SendEmailView frm = new SendEmailView(app.Cliente.Email.Trim().ToLower(), empresa.Nombre, plantilla);
            frm.CustomShowDialog();
        }

        private void AlterServicesCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            // Service changes are refused for absences and for entries that are already billed,
            // that is, with TicketID set.
            e.CanExecute = app != null && !app.Ausencia && app.TicketID == null;
        }

        private void AlterServicesCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // After the services dialog, this reloads only that entry and invalidates the cached
            // list of today's appointments.
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;
            if (app == null) return;

            AgendaServicios frm = new AgendaServicios(app);
            frm.CustomShowDialog();

            RefreshAppoitment(app);

            NotificationHoyCache.InvalidateCitasHoy();
        }

        private void GroupAppoinmentCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled while the relevant range holds at least one appointment with
            // HasTiempoTransicion. In Week mode the range runs from StartOfWeek of the selected
            // start to EndOfWeek of the last millisecond of the selected end day. In every other
            // mode it covers the selected days from midnight to their last millisecond.
            List<PridabexAppointment> listAux = null;
            if(this._mode == SchedulerMode.Week)
            {
                listAux = _citas.Where(s => s.Start >= _content.scheduler.SelectedTimeSlot.Start.Date.StartOfWeek()
                                            && s.End <= _content.scheduler.SelectedTimeSlot.End.Date.AddDays(1).AddMilliseconds(-1).EndOfWeek() && s.HasTiempoTransicion).ToList();
            }
            else
            {
                listAux = _citas.Where(s => s.Start >= _content.scheduler.SelectedTimeSlot.Start.Date
                                            && s.End <= _content.scheduler.SelectedTimeSlot.End.Date.AddDays(1).AddMilliseconds(-1) && s.HasTiempoTransicion).ToList();
            }
            

            e.CanExecute = listAux.Any() && listAux.Count > 0;
        }

        private void GroupAppoinmentCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles _groupApps and rebuilds every appointment of the loaded range with the new
            // value. It then swaps the On/Off button images and reselects all pieces of the
            // previously selected entry. Agenda entries are fetched again because
            // PridabexAppointmentBuilder works from Agenda entries, not from existing
            // appointments. The visible hours are not recomputed here.
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            EmpleadoRowKey emKey = new EmpleadoRowKey();
            emKey.EmpleadoID = Guid.Empty;

            // This loads the same leading-to-trailing range that RefreshCurrentContext loads.
            DayOfWeek firstDayOfWeek = System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
            DateTime leadingDays = CalendarDataGenerator.CalculateLeadingDate(_firstDate, firstDayOfWeek);
            DateTime trailingDays = CalendarDataGenerator.CalculateTrailingDate(_firstDate, _lastDate, firstDayOfWeek);
            List<Agenda> entradas = Service.Centro.GetEntradasAgendaMod(emKey, leadingDays, trailingDays);

            // Flipped before rebuilding so the builder sees the new value. RefreshCurrentContext
            // and RefreshAppoitment keep using it afterwards.
            this._groupApps = !this._groupApps;
            
            _citas.Clear();
            
            foreach (var entrada in entradas)
            {
                List<PridabexAppointment> apps = PridabexAppointmentBuilder.pridabexAppointmentBuilderTransitionServices(entrada, _groupApps);
                _citas.AddRange(apps);
            }
            
            _content.scheduler.Appointments.Clear();
            _content.scheduler.AppointmentsSource = null;

            _content.scheduler.AppointmentsSource = _citas;

            if (_groupApps)
            {
                _content.btnGroupserviceImageOff.Visibility = System.Windows.Visibility.Collapsed;
                _content.btnGroupserviceImageOn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _content.btnGroupserviceImageOff.Visibility = System.Windows.Visibility.Visible;
                _content.btnGroupserviceImageOn.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (app != null)
            {
                // The old selection object is no longer in the source, so HoldSelectedAppointment
                // selects by AgendaID among the new pieces.
                HoldSelectedAppointment(app);
            }
        }

        private void AlterEmployeeCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            // Same rule as for changing services: not an absence and not yet billed.
            e.CanExecute = app != null && !app.Ausencia && app.TicketID == null;
        }

        private void AlterEmployeeCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // A dialog result of false cancels, while a null result continues as long as an
            // employee was selected. The chosen employee ID goes into app.RecursoID, then the
            // entry is rebuilt and today's cache is invalidated.
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;
            if (app == null) return;

            SeleccionEmpleado frm = new SeleccionEmpleado(true);
            bool? res = frm.CustomShowDialog();
            if (res != null && res == false) return;

            if (frm.SeleccionEmpleadoViewModel.SelectedEmpleado == null) return;

            app.RecursoID = frm.SeleccionEmpleadoViewModel.SelectedEmpleado.EmpleadoID;

            RefreshAppoitment(app);

            NotificationHoyCache.InvalidateCitasHoy();
        }

        private void CreateTicketCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled for an unbilled, non-absence appointment while the latest record from
            // GetUltimoCajaHistorico exists and has no FechaCierre. The service is queried every
            // time WPF re-evaluates the command.
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            var cajaHistorico = Service.Venta.GetUltimoCajaHistorico();

            e.CanExecute = app != null && app.TicketID == null && !app.Ausencia && cajaHistorico != null && cajaHistorico.FechaCierre == null;
        }

        private void CreateTicketCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {

            // Turns the appointment into a sale. It resolves the employee and opens the
            // VentaController screen. When a generic-client entry carries a name, a newly created
            // client takes its place. It then warns about the client's balance, creates a ticket
            // with one line per service, and links the ticket to the agenda entry. An exception in
            // these steps is shown in a message box, and steps already completed are not undone
            // here.
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;
            if (app == null || app.ClienteID == null) return;

            AgendaRow scheduleEntry = Service.Centro.GetAgendaRowByID(new AgendaRowKey { AgendaID = app.AgendaID });
            
            EmpleadoRowKey emKey = new EmpleadoRowKey();

            // Employee order: the entry's RecursoID, then the logged-in user from
            // Security.Current, then the EmpleadoVentas parameter parsed as a Guid. If that parse
            // throws, the current key of TicketManager's employee manager is used.
            if(scheduleEntry.RecursoID != null)
            {
                emKey.EmpleadoID = scheduleEntry.RecursoID.Value;
            }
            else if(Security.Current != null)
            {
                emKey.EmpleadoID = Security.Current.EmpleadoID;
            }
            else
            {
                try
                {
                    emKey.EmpleadoID = new Guid(Parameters.Default.EmpleadoVentas);
                }
                catch
                {
                    emKey.EmpleadoID = TicketManager.Current.EmpleadoManager.CurrentKey.EmpleadoID;
                }
            }

            try
            {
                var data = new Dictionary<string, object>();
                // An empty employee ID is left out of the data, so the sales screen then receives
                // no empleadoID key.
                if (emKey.EmpleadoID != Guid.Empty)
                {
                    data.Add("empleadoID", emKey.EmpleadoID);
                }
                PantallaController.Show(typeof(VentaController), data);

                ClienteRowKey row = new ClienteRowKey { ClienteID = scheduleEntry.ClienteID.Value };

                // A generic-client entry that stores a name gets a real client. Apellidos is empty
                // when null, the client counts as a woman unless the ID equals
                // Const.ClienteVariosHombre, balance and points start at zero, and the client is
                // active. AddCliente returns the new key through row, which then replaces the
                // generic client both on the agenda row and in scheduleEntry.
                if (row.ClienteID.IsClienteVarios() && !string.IsNullOrEmpty(scheduleEntry.NombreCliente))
                {
                    ixsaNex.Pridabex.Data.Entities.Cliente nuevoCliente = new ixsaNex.Pridabex.Data.Entities.Cliente();
                    nuevoCliente.Nombre = scheduleEntry.NombreCliente;
                    nuevoCliente.Apellidos = scheduleEntry.ApellidosCliente != null ? scheduleEntry.ApellidosCliente : string.Empty;
                    nuevoCliente.SexoMujer = !row.ClienteID.Equals(Const.ClienteVariosHombre); 
                    nuevoCliente.Saldo = 0;
                    nuevoCliente.Puntos = 0;
                    nuevoCliente.Activo = true;
                    nuevoCliente.FacebookLinked = false;
                    nuevoCliente.TwitterLinked = false;
                    nuevoCliente.FechaCreacion = DateTime.Now;

                    Service.Venta.AddCliente(nuevoCliente, out row);

                    Service.Common.Update("Agenda", "clienteID", row.ClienteID, "agendaID", scheduleEntry.AgendaID);
                    scheduleEntry.ClienteID = row.ClienteID;                    
                }

                ClienteRow client = Service.Venta.GetCliente(row);
                //comprobamos algunas cuestiones sobre el cliente

                if(client.Saldo != null)
                {
                    // A negative balance is reported as a debt using its absolute amount; for
                    // example, Saldo -25 shows 25 in currency format. A positive balance is
                    // reported as credit, and zero or null shows nothing.
                    if(client.Saldo.Value < 0)
                    {
                        MessageBoxPridaBex.Show(string.Format(TextResources.InfoClienteMoroso, client.Nombre, client.Apellidos, (0 - client.Saldo.Value).ToString("c")), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }			
                    if(client.Saldo.Value > 0)
                    {
                        MessageBoxPridaBex.Show(string.Format(TextResources.InfoClienteCuenta, client.Nombre, client.Apellidos, (client.Saldo.Value).ToString("c")), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }



                //creamos la cabecera de un nuevo ticket
                TicketManager.Current.AddTicket(row);

                //Añadimos los servicios de la cita al nuevo ticket
                foreach (AgendaServicio servicio in app.Servicios)
                {
                    // Each service is added with quantity 1 and the resolved employee.
                    TicketManager.Current.CurrentTicket.AddLinea(servicio.ServicioID, 1, null, emKey);
                }

                //Relacionamos la cita con el ticket
                Service.Common.Update("Agenda", "ticketID", TicketManager.Current.CurrentTicket.TicketID, "agendaID", scheduleEntry.AgendaID);

                // Today's appointment cache is invalidated because the entry now carries a ticket.
                NotificationHoyCache.InvalidateCitasHoy();
            }
            catch (Exception ex)
            {
                MessageBoxPridaBex.Show(ex.Message, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void GoToClientCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            // Enabled only for a real client, which is the opposite of
            // CreateClientCanExecuteHandler.
            e.CanExecute = app != null && app.ClienteID != null && app.ClienteID.Value.IsClienteVarios() == false;
        }

        private void GoToClientCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;
            if (app == null || app.ClienteID == null) return;
            
            var data = new Dictionary<string, object>();

            // The client screen opens on the selection's clienteID.
            data.Add("clienteID", app.ClienteID.Value);

            PantallaController.Show(typeof(ClienteController), data);

        }

        private void CreateClientCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            e.CanExecute = app != null && app.ClienteID != null && app.ClienteID.Value.IsClienteVarios();
            
        }

        private static void CreateClientCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void AbstentCustomerCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;

            e.CanExecute = app != null && !app.Ausencia && app.TicketID == null;
        }

        private void AbstentCustomerCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // After confirmation, marks the whole agenda entry as an absence, rebuilds its pieces
            // and invalidates today's cache. Absences then fail most of the CanExecute checks in
            // this controller.
            if (MessageBoxPridaBex.Show(TextResources.ClienteAusencia, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information) == MessageBoxResult.Yes)
            {
                PridabexAppointment app = _content.scheduler.SelectedAppointment as PridabexAppointment;
                if (app != null)
                {
                    Service.Common.Update("Agenda", "ausencia", true, "agendaID", app.AgendaID);
                    RefreshAppoitment(app);

                    NotificationHoyCache.InvalidateCitasHoy();
                }
            }
        }

        private void PrintDiaCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled outside Timeline when at least one scheduler appointment lies fully inside
            // the visible range. The as-cast does not filter anything, so appointments of any type
            // count.
            int count = _content.scheduler.Appointments.Select(app => new { app, Appoint = app as PridabexAppointment }).Where(a => a.app.Start >= _content.scheduler.VisibleRangeStart && a.app.End <= _content.scheduler.VisibleRangeEnd).Select(a => a.Appoint).Count();
            e.CanExecute = _content.scheduler.ViewMode != SchedulerViewMode.Timeline && count > 0;
        }
       
        private void PrintCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _content.scheduler.SelectedAppointment != null;
        }

        private void PrintDiaCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Prints every appointment lying fully inside the visible range, reducing the pieces
            // of one agenda entry to a single line; the first piece in the scheduler's order is
            // kept. For such a line the end time is not the piece's End but its Start plus the sum
            // of every service's TiempoMedio and TiempoTransicion. Example: a start of 10:00 with
            // services of 30 minutes plus 10 minutes transition and 45 minutes prints
            // "10:00-11:25".
            string document = null;
            List<PridabexAppointment> list = new List<PridabexAppointment>();
            var listB = new List<PridabexAppointment>();

            // listB keeps every piece and is read later to count pieces per AgendaID, while list
            // loses the duplicates.
            foreach (IAppointment l in _content.scheduler.Appointments.Where(l => (l.Start >= _content.scheduler.VisibleRangeStart && l.End <= _content.scheduler.VisibleRangeEnd)).ToList())
            {
                list.Add(l as PridabexAppointment);
                listB.Add(l as PridabexAppointment);
            }
            
            

            foreach (PridabexAppointment item in listB)
            {
                // Skip(1) keeps the first match and removes the rest from list. Later passes over
                // the same AgendaID find only one item and remove nothing.
                foreach (PridabexAppointment p in list.Where(t => t.AgendaID == item.AgendaID).ToList().Skip(1).ToList())
                {
                    list.Remove(p);
                }
            }

            // EndHour: with at most one piece for the entry it is End as a short time; otherwise
            // it is the computed end's TimeOfDay cut to its first five characters, "hh:mm".
            List<AppointPrintData> printData = list.Select(app => new { app, Duration = app.Servicios.SourceCollection.Cast<AgendaServicio>().Select(x => new { Time = (TimeSpan)x.TiempoMedio, TTime = x.TiempoTransicion.HasValue ? (TimeSpan)x.TiempoTransicion.Value : new TimeSpan(0, 0, 0) }).Sum(x => x.Time.Ticks + x.TTime.Ticks) }).Select(a => new { a, EndHour = listB.Count(x => x.AgendaID == a.app.AgendaID) <= 1 ? a.app.End.ToShortTimeString() : a.app.Start.AddTicks(a.Duration).TimeOfDay.ToString().Substring(0, 5) }).Select(a => new AppointPrintData{ Cliente = a.a.app.Cliente != null ? a.a.app.Cliente.Nombre + " " + a.a.app.Cliente.Apellidos : string.Empty, Empleado = a.a.app.Empleado != null ? a.a.app.Empleado.Nombre + " " + a.a.app.Empleado.Apellidos : string.Empty, Fecha = a.a.app.Start.ToShortDateString() + " " + a.a.app.Start.ToShortTimeString() + "-" + a.EndHour, Comentario = a.a.app.Comentario, Servicios = a.a.app.Servicios.SourceCollection.Cast<AgendaServicio>().Select(serv => serv).ToList() }).ToList();


            document = Service.Notification.CreateNotificationFromXsl(printData, Plantillas.PrintCitas);

            string titulo = string.Empty;   
            
            // The cast matches the scheduler's SchedulerViewMode against this local enum by
            // underlying value. A value with no case leaves the title empty.
            switch((SchedulerMode)_content.scheduler.ViewMode)
            {
                case SchedulerMode.Day:
                case SchedulerMode.DayResource:
                    titulo = "Listado Citas día " + _content.scheduler.VisibleRangeStart.ToShortDateString();
                    break;
                case SchedulerMode.Week:
                    titulo = "Listado Citas Semana " + _content.scheduler.VisibleRangeStart.ToShortDateString() + " - " + _content.scheduler.VisibleRangeEnd.ToShortDateString() ;
                    break;
                case SchedulerMode.Month:
                    titulo = "Listado Citas Mes " + _content.scheduler.VisibleRangeStart.ToShortDateString() + " - " + _content.scheduler.VisibleRangeEnd.ToShortDateString();
                    break;
               
            }
            
            VistaPreliminarImpresion vista = new VistaPreliminarImpresion(document, titulo);
            vista.CustomShowDialog();
        }

        private void PrintCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Prints the selected appointments as one line per agenda entry, using the same
            // end-hour rule as PrintDiaCommandHandler.
            List<PridabexAppointment> list = new List<PridabexAppointment>();
            var listB = new List<PridabexAppointment>();

            foreach (var l in _content.scheduler.SelectedAppointments.Select(l => l).ToList())
            {
                list.Add(l as PridabexAppointment);
                listB.Add(l as PridabexAppointment);
            }
            
            //Double click on one service => we have to show the others
            if(listB.Count == 1)
            {
                // The other pieces of that entry lying in the visible range are added to both
                // lists, so the whole entry ends up on the print.
                var list2 = _content.scheduler.Appointments.Where(l => (l.Start >= _content.scheduler.VisibleRangeStart && l.End <= _content.scheduler.VisibleRangeEnd)).ToList();
                List<PridabexAppointment> appointAux = new List<PridabexAppointment>();
                list2.ForEach(x => appointAux.Add(x as PridabexAppointment));
                var listAux = appointAux.Where(l => l.AgendaID == listB.FirstOrDefault().AgendaID).ToList();
                if(listAux.Count > 1)
                {
                    foreach (var l in listAux)
                    {
                        if (!listB.Contains(l))
                        {
                            list.Add(l);
                            listB.Add(l);
                        }
                    }
                }
            }

            string document = null;
            
            foreach (PridabexAppointment item in listB)
            {
                // Ordered by Start, so the earliest piece of each entry is the one kept.
                foreach (PridabexAppointment p in list.Where(t => t.AgendaID == item.AgendaID).OrderBy(x => x.Start).ToList().Skip(1).ToList())
                {
                    list.Remove(p);
                }
            }

            List<AppointPrintData> printData = list.Select(app => app).Select(app => new { app, Duration = app.Servicios.SourceCollection.Cast<AgendaServicio>().Select(x => new { Time = (TimeSpan)x.TiempoMedio, TTime = x.TiempoTransicion.HasValue ? (TimeSpan)x.TiempoTransicion.Value : new TimeSpan(0, 0, 0) }).Sum(x => x.Time.Ticks + x.TTime.Ticks) }).Select(a => new { a, EndHour = listB.Count(x => x.AgendaID == a.app.AgendaID) <= 1 ? a.app.End.ToShortTimeString() : a.app.Start.AddTicks(a.Duration).TimeOfDay.ToString().Substring(0, 5) }).Select(a => new AppointPrintData{ Cliente = a.a.app.Cliente != null ? a.a.app.Cliente.Nombre + " " + a.a.app.Cliente.Apellidos : string.Empty, Empleado = a.a.app.Empleado != null ? a.a.app.Empleado.Nombre + " " + a.a.app.Empleado.Apellidos : string.Empty, Fecha = a.a.app.Start.ToShortDateString() + " " + a.a.app.Start.ToShortTimeString() + "-" + a.EndHour, Comentario = a.a.app.Comentario, Servicios = a.a.app.Servicios.SourceCollection.Cast<AgendaServicio>().Select(serv => serv).ToList() }).ToList();
            document = Service.Notification.CreateNotificationFromXsl(printData, Plantillas.PrintCitas);

            VistaPreliminarImpresion vista = new VistaPreliminarImpresion(document, "Listado Citas Seleccionadas");
            vista.CustomShowDialog();
        }

        #region Servicios Customizables
        /// <summary>
        /// Acciones para realizar en la lista de servicios de la cita (subir, bajar, borrar, ...)
        /// </summary>
        public void OnClickEvent(object sender, RoutedEventArgs e)
        {
            // Each branch works on a copy of the services, built as new AgendaServicio rows
            // carrying AgendaID, ServicioID, AgendaServicioID and TiempoTransicion. The copy is
            // saved in one UpdateEntradaAgenda call, followed by a rebuild of the entry. The
            // clicked button's Tag holds the service, and its Name picks the action.
            var app = _content.scheduler.SelectedAppointment as PridabexAppointment;
            if(app == null)
            {
                return;
            }

            Button btn = e.OriginalSource as Button;
            if(btn == null)
            {
                return;
            }

            AgendaServicio serv = btn.Tag as AgendaServicio;
            if(serv == null)
            {
                return;
            }

            AgendaRowKey dda = null;
            List<AgendaServiciosRow> listAux = null;

            #region Up

            if (btn.Name.Equals("btnUP"))
            {
                long idSel = serv.ServicioID;
                dda = new AgendaRowKey { AgendaID = app.AgendaID };
                listAux = new List<AgendaServiciosRow>();
                foreach (AgendaServicio s in app.Servicios)
                {
                    listAux.Add(new AgendaServicio {AgendaID=dda.AgendaID, ServicioID = s.ServicioID, AgendaServicioID = s.AgendaServicioID, TiempoTransicion = s.TiempoTransicion});
                }

                // The service is found by ServicioID, so when the same service appears twice the
                // first one moves. Example: order A, B, C with Up on B gives B, A, C. Up on the
                // first item moves nothing, but the unchanged list is still saved.
                AgendaServiciosRow selectServ = listAux.Where(x => x.ServicioID == idSel).FirstOrDefault();
                int index = listAux.IndexOf(selectServ);
                if (index - 1 >= 0)
                {
                    listAux.RemoveAt(index);
                    listAux.Insert(index - 1, selectServ);
                }

            }
            #endregion

            #region Down

            if (btn.Name.Equals("btnDown"))
            {
                long idSel = serv.ServicioID;
                dda = new AgendaRowKey { AgendaID = app.AgendaID };
                listAux = new List<AgendaServiciosRow>();
                foreach (AgendaServicio s in app.Servicios)
                {
                    listAux.Add(new AgendaServicio { AgendaID = dda.AgendaID, ServicioID = s.ServicioID, AgendaServicioID = s.AgendaServicioID, TiempoTransicion = s.TiempoTransicion});
                }

                AgendaServiciosRow selectServ = listAux.Where(x => x.ServicioID == idSel).FirstOrDefault();
                int index = listAux.IndexOf(selectServ);
                // Down on the last item moves nothing, but the unchanged list is still saved and
                // the entry refreshed.
                if (index + 1 < listAux.Count)
                {
                    listAux.RemoveAt(index);
                    listAux.Insert(index + 1, selectServ);
                }
            }
            #endregion

            #region Delete
            if (btn.Name.Equals("btnDelete"))
            {
                if(MessageBoxPridaBex.Show(String.Format(TextResources.QuestionDeleteServicioAgenda,serv.Nombre) , "Pridabex",
                    System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                {
                    long idSel = serv.ServicioID;
                    dda = new AgendaRowKey { AgendaID = app.AgendaID };
                    listAux = new List<AgendaServiciosRow>();
                    foreach (AgendaServicio s in app.Servicios)
                    {
                        // Every service with that ServicioID is left out, not only the clicked
                        // one. Answering No leaves listAux null, so nothing is saved.
                        if (s.ServicioID != idSel)
                        {
                            listAux.Add(new AgendaServicio { AgendaID = dda.AgendaID, ServicioID = s.ServicioID, AgendaServicioID = s.AgendaServicioID, TiempoTransicion = s.TiempoTransicion });
                        }
                    }
                }

                
            }
            #endregion

            // listAux is set only by one of the handled actions, so a button with any other name
            // saves nothing.
            if(listAux != null)
            {
                Service.Centro.UpdateEntradaAgenda(dda, listAux);
                RefreshAppoitment(app);
            }            
        }
        #endregion
        #endregion

        private void SchedulerViewDefinition()
        {
            // Applies the configured hours without rounding or widening.
            SchedulerViewDefinition(Parameters.Default.HoraInicio,Parameters.Default.HoraFin);
        }

        private void SchedulerViewDefinition(TimeSpan start, TimeSpan end)
        {
            // Sets the slot length from MinTimeSlot and the given hours on both the Day and Week
            // definitions. The Month view and resource grouping are left untouched.
            _content.scheduler.DayViewDefinition.TimeSlotLength = Parameters.Default.MinTimeSlot;
            _content.scheduler.WeekViewDefinition.TimeSlotLength = Parameters.Default.MinTimeSlot;


            _content.scheduler.DayViewDefinition.DayStartTime = start;
            _content.scheduler.WeekViewDefinition.DayStartTime = start;

            _content.scheduler.DayViewDefinition.DayEndTime = end;
            _content.scheduler.WeekViewDefinition.DayEndTime = end;
        }

        private void DoChangeView(SchedulerMode mode)
        {
            // Records the mode and arranges the view for it. Day, Week and DayResource select a
            // zero-length slot at midnight of the selected day, while Month keeps the current
            // slot. GroupBy is cleared in every mode except DayResource, where InitResourcesView
            // rebuilds the employee resources and sets it. The detail panel is shown only in Day,
            // and the color toolbar in Week and DayResource.
            _mode = mode;

            switch (mode)
            {
                case SchedulerMode.Day:
                    _content.btnGroupServices.Visibility = Visibility.Visible;
                    _content.btnGroupServices.Margin = new Thickness(107, 14, 0, 0);
                    _content.detailAppoint.Visibility = Visibility.Visible;
                    _content.toolMainColors.Visibility = Visibility.Collapsed;
                    _content.scheduler.ViewMode = SchedulerViewMode.Day;
                    _content.scheduler.SelectedTimeSlot = new TimeSlot(_content.scheduler.SelectedTimeSlot.Start.Date, _content.scheduler.SelectedTimeSlot.Start.Date);
                    _content.scheduler.GroupBy = null;
                    break;
                case SchedulerMode.Week:
                    _content.detailAppoint.Visibility = Visibility.Collapsed;
                    _content.toolMainColors.Visibility = Visibility.Visible;
                    _content.btnGroupServices.Visibility = Visibility.Visible;
                    _content.btnGroupServices.Margin = new Thickness(720, 18, 0, 0);
                    _content.scheduler.ViewMode = SchedulerViewMode.Week;
                    _content.scheduler.SelectedTimeSlot = new TimeSlot(_content.scheduler.SelectedTimeSlot.Start.Date, _content.scheduler.SelectedTimeSlot.Start.Date);
                    _content.scheduler.GroupBy = null;
                    break;
                case SchedulerMode.Month:
                    _content.btnGroupServices.Visibility = System.Windows.Visibility.Collapsed;
                    _content.detailAppoint.Visibility = Visibility.Collapsed;
                    _content.toolMainColors.Visibility = Visibility.Collapsed;
                    _content.scheduler.ViewMode = SchedulerViewMode.Month;
                    _content.scheduler.GroupBy = null;
                    break;
                case SchedulerMode.DayResource:
                    _content.btnGroupServices.Visibility = Visibility.Visible;
                    _content.btnGroupServices.Margin = new Thickness(720, 18, 0, 0);
                    _content.detailAppoint.Visibility = System.Windows.Visibility.Collapsed;
                    _content.toolMainColors.Visibility = Visibility.Visible;
                    InitResourcesView();
                    _content.scheduler.ViewMode = SchedulerViewMode.Day;
                    _content.scheduler.SelectedTimeSlot = new TimeSlot(_content.scheduler.SelectedTimeSlot.Start.Date, _content.scheduler.SelectedTimeSlot.Start.Date);
                    break;
                default:
                    break;
            }
        }
        #region Operations

        private void DoDeleteCita()
        {
            // Deletes the selected agenda entry. For a recurring entry whose series has more than
            // one row, the user chooses between the whole series and this entry alone, and the
            // month is reloaded. A non-recurring entry is deleted in storage and its pieces are
            // removed from the scheduler and _citas without a reload.
            PridabexAppointment appoint = _content.scheduler.SelectedAppointment as PridabexAppointment;
            if (appoint == null) return;

            if (appoint.CitaRecursivaID != null)
            {
                List<AgendaRow> citasRecursivas = Service.Centro.GetCitasRecursivasByID(appoint.CitaRecursivaID.Value);

                if (citasRecursivas.Count > 1)
                {
                    if (MessageBoxPridaBex.Show(TextResources.QuestionDeleteCitaRecursiva, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question).Equals(MessageBoxResult.Yes))
                    {
                        // Each row of the series is deleted in turn, with a reload after every
                        // deletion.
                        foreach (AgendaRow row in citasRecursivas)
                        {
                            Service.Centro.DeleteEntradaAgenda(new AgendaRowKey { AgendaID = row.AgendaID });
                            RefreshCurrentContext();
                        }
                    }
                    else
                    {
                        Service.Centro.DeleteEntradaAgenda(new AgendaRowKey { AgendaID = appoint.AgendaID });
                        RefreshCurrentContext();
                    }
                }
                else
                {
                    Service.Centro.DeleteEntradaAgenda(new AgendaRowKey { AgendaID = appoint.AgendaID });
                    RefreshCurrentContext();
                }
            }
            else
            {
                Service.Centro.DeleteEntradaAgenda(new AgendaRowKey { AgendaID = appoint.AgendaID });
                var toBeRemoved = _citas.Where(x => x.AgendaID == appoint.AgendaID).ToList();
                foreach (PridabexAppointment itemToRemove in toBeRemoved)
                {
                    _content.scheduler.Appointments.Remove(itemToRemove);
                    _citas.Remove(itemToRemove);
                }
            }

            // The selection and today's cache are reset whichever path ran.
            _content.scheduler.SelectedAppointments.Clear();

            NotificationHoyCache.InvalidateCitasHoy();
        }

        private void RefreshAppoitment(PridabexAppointment dda)
        {
            // Rebuilds one agenda entry. It drops that entry's pieces from _citas, reads the entry
            // again with GetAgendaById, builds it with the current _groupApps, rebinds the
            // scheduler and selects every new piece. Other entries keep their objects.
            if (dda == null) return;

            var toBeRemoved = _citas.Where(s => s.AgendaID == dda.AgendaID).ToList();

            foreach (PridabexAppointment app in toBeRemoved)
            {
                _citas.Remove(app);
            }
            _content.scheduler.SelectedAppointments.Clear();

            //Add
            Agenda fullAppointment = Service.Centro.GetAgendaById(new AgendaRowKey { AgendaID = dda.AgendaID }); //el contenido
            List<PridabexAppointment> newapps = PridabexAppointmentBuilder.pridabexAppointmentBuilderTransitionServices(fullAppointment, _groupApps);            
            
            _citas.AddRange(newapps);

            // Nulling the source first makes assigning the same list count as a change, as in
            // RefreshCurrentContext.
            _content.scheduler.AppointmentsSource = null;
            _content.scheduler.AppointmentsSource = _citas;

            if (dda != null)
            {
                HoldSelectedAppointment(dda);
            }
        }

        private void HoldSelectedAppointment(PridabexAppointment app)
        {
            // Adds every piece of the app's agenda entry to the multi-selection, skipping pieces
            // already in it. Matching by AgendaID lets it pick up the new objects after a rebuild.
            if (app != null)
            {
                var list = _citas.Where(a => a.AgendaID == app.AgendaID);
                foreach (var i in list)
                {
                    if (!_content.scheduler.SelectedAppointments.Contains(i))
                    {
                        _content.scheduler.SelectedAppointments.Add(i);
                    }
                }
            }
        }
        #endregion
    }
}
