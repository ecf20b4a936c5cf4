/*
 * Presents one Agenda record, or one slice of its services, as a Telerik scheduler appointment. At
 * construction it sets UniqueId, Start/End, a Body listing the service names and a Subject giving
 * the time range and client name. Client and employee rows are fetched lazily and kept in fields
 * until Refresh clears them. The RecursoID and Comentario setters write to the Agenda table
 * through Service.Common.Update, then change the in-memory Agenda and raise notifications.
 * StartTime and EndTime change only the time of day, rebuild the subject and raise
 * StartOrEndTimeChanged, and the OnPropertyChanged override forwards Start/End changes to them.
 */
using ixsaNex;
using ixsaNex.Pridabex.Biz.Entity;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Source.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Scheduler;

namespace Pridabex.Windows.Source
{
    public class PridabexAppointment : Appointment
    {
        /// <summary>
        /// The Agenda this appointment wraps. When the builder splits an agenda, every piece holds
        /// the same instance, and HasTiempoTransicion, Servicios and TotalServicios read all of its
        /// services rather than _servs.
        /// </summary>
        private Agenda _data;
        private ClienteRow _cliente;
        private EmpleadoRow _empleado;
        /// <summary>
        /// Services shown by this appointment, which may be only a slice of _data.Servicios.
        /// </summary>
        private List<AgendaServicio> _servs;
        private CollectionView _servsView;
        /// <summary>
        /// Start as recorded by the most recent BuildSubject call, exposed through PrevStart.
        /// </summary>
        private DateTime _preBuildSubjectStart;

        /// <summary>
        /// Raised after the StartTime or EndTime setter has changed the time and rebuilt the
        /// subject.
        /// </summary>
        public event EventHandler StartOrEndTimeChanged;

        /// <summary>
        /// Covers the whole agenda, using its own FechaInicio/FechaFin and all of its services.
        /// </summary>
        public PridabexAppointment(Agenda data)
        {
            _data = data;
            _servs = data?.Servicios ?? new List<AgendaServicio>();
            // AgendaID joined to the first service's AgendaServicioID, or to 0 with no services.
            // For example, agenda 12 whose first service is 40 gives "12_40". Pieces of a split
            // agenda begin with different services, so their ids differ.
            this.UniqueId = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", data.AgendaID, _servs.Count > 0 ? _servs[0].AgendaServicioID : _servs.Count);
            this.Start = data.FechaInicio;
            this.End = data.FechaFin;
            this.IsAllDayEvent = false;
            this.Category = new Category("Cita", new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightPink));
            // UpdateAppointmentResourceCollection reads Empleado, which may fill _empleado from
            // EmpleadoCache. BuildSubject runs last and records the Start set above.
            UpdateAppointmentResourceCollection();
            BuildBody();
            BuildSubject();
        }

        /// <summary>
        /// Builds one piece of a split agenda with an explicit service list and time range. A null
        /// list becomes empty.
        /// </summary>
        public PridabexAppointment(Agenda data, List<AgendaServicio> servs, DateTime start, DateTime end)
        {
            _data = data;
            _servs = servs ?? new List<AgendaServicio>();
            this.UniqueId = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", data.AgendaID, _servs.Count > 0 ? _servs[0].AgendaServicioID : _servs.Count);
            this.Start = start;
            this.End = end;
            this.IsAllDayEvent = false;
            this.Category = new Category("Cita", new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightPink));
            UpdateAppointmentResourceCollection();
            BuildBody();
            BuildSubject();
        }

        public int AgendaID
        {
            get { return _data.AgendaID; }
        }

        public int AgendaServiciosID
        {
            // Returns 0 when the appointment has no services.
            get { return _servs.Count > 0 ? _servs[0].AgendaServicioID : 0; }
        }

        public Guid? ClienteID
        {
            get { return _data.ClienteID; }
        }

        /// <summary>
        /// Servicios de esta cita
        /// </summary>
        public List<AgendaServicio> Servs
        {
            get { return _servs; }
        }

        /// <summary>
        /// Cliente de esta cita
        /// </summary>
        public ClienteRow Cliente
        {
            // Fetched once when ClienteID is set, and null otherwise. For the "varios" client the
            // fetched row is patched from the agenda row: name and surname only when non-empty,
            // landline or "--", a mobile of "000000000" shown as "--", and Sexo true only when the
            // agenda's client is ClienteVariosHombre.
            get
            {
                if (_data.ClienteID != null && _cliente == null)
                {
                    _cliente = Service.Venta.GetCliente(new ClienteRowKey { ClienteID = (Guid)_data.ClienteID });

                    //Si es cliente varios... se extraen los datos de la cita.
                    if (Const.IsClienteVarios((Guid)_cliente.ClienteID))
                    {
                        var dataR = Service.Centro.GetAgendaRowByID(new AgendaRowKey { AgendaID = _data.AgendaID });
                        if (!string.IsNullOrEmpty(dataR.NombreCliente))
                            _cliente.Nombre = dataR.NombreCliente;
                        if (!string.IsNullOrEmpty(dataR.ApellidosCliente))
                            _cliente.Apellidos = dataR.ApellidosCliente;
                        _cliente.TelefonoFijo = string.IsNullOrEmpty(dataR.Tlf) ? "--" : dataR.Tlf;
                        if (_cliente.TelefonoMovil.Equals("000000000", StringComparison.CurrentCultureIgnoreCase))
                            _cliente.TelefonoMovil = "--";

                        _cliente.Sexo = (dataR.ClienteID != null && (Guid)dataR.ClienteID == Const.ClienteVariosHombre);
                    }
                }

                return _cliente;
            }
        }

        /// <summary>
        /// Checks every service of the agenda, not only _servs, and stops at the first one with a
        /// transition time.
        /// </summary>
        public bool HasTiempoTransicion
        {
            get
            {
                foreach (var servicio in _data.Servicios)
                {
                    if (servicio.TiempoTransicion != null)
                        return true;
                }

                return false;
            }
        }

        public Guid? RecursoID
        {
            get { return _data.RecursoID; }
            // Persists the change to the Agenda row right away and swaps the cached employee: a
            // cache lookup for a value, cleared for null. It then updates _data, notifies
            // listeners and renames the ResourceGroupBy resource.
            set
            {
                if (value != null)
                {
                    _empleado = EmpleadoCache.Get(new EmpleadoRowKey { EmpleadoID = (Guid)value });
                    Service.Common.Update("Agenda", "recursoID", value, "agendaID", _data.AgendaID);
                }
                else
                {
                    Service.Common.Update("Agenda", "recursoID", null, "agendaID", _data.AgendaID);
                    _empleado = null;
                }

                _data.RecursoID = value;

                OnPropertyChanged("RecursoID");
                OnPropertyChanged("Empleado");

                UpdateAppointmentResourceCollection();
            }
        }

        public string EmpleadoNombre
        {
            get
            {
                // Reading Empleado first ensures _empleado is loaded before it is formatted.
                if (Empleado == null) return "(NO ASIGNADO)";
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}", _empleado.Nombre, _empleado.Apellidos);
            }
        }

        /// <summary>
        /// Profesional de esta cita
        /// </summary>
        public EmpleadoRow Empleado
        {
            get
            {
                // Loaded lazily. If the cache lookup throws, recursoID is cleared both in the
                // database and in _data, so later reads return null without trying again.
                if (_empleado == null)
                {
                    if (_data.RecursoID != null)
                    {
                        try
                        {
                            _empleado = EmpleadoCache.Get(new EmpleadoRowKey { EmpleadoID = (Guid)_data.RecursoID });
                        }
                        catch (Exception)
                        {
                            Service.Common.Update("Agenda", "recursoID", null, "agendaID", _data.AgendaID);
                            _data.RecursoID = null;
                        }

                    }
                }

                return _empleado;
            }
        }

        public string Comentario
        {
            get { return _data.Comentario; }

            set
            {
                _data.Comentario = value;
                // The comment is stored in the "observaciones" column.
                Service.Common.Update("Agenda", "observaciones", value, "agendaID", _data.AgendaID);

                OnPropertyChanged("Comentario");
            }
        }

        public int? TicketID
        {
            get { return _data.TicketID; }
        }

        public int? CitaRecursivaID
        {
            get { return _data.CitaRecursivaID; }
        }

        public bool Ausencia
        {
            get { return _data.Ausencia; }
        }

        /// <summary>
        /// Servicios (DataView) de esta cita
        /// </summary>
        public CollectionView Servicios
        {
            get
            {
                // Built once over _data.Servicios. WPF returns one default view per collection, so
                // all pieces of a split agenda share this view.
                return _servsView ?? (_servsView = (CollectionView)CollectionViewSource.GetDefaultView(_data.Servicios));
            }
        }

        public decimal TotalServicios
        {
            get
            {
                decimal total = default(decimal);

                // Sums Pvp over every service of the agenda, for example 15.50 + 20 = 35.50. With
                // no services the result is 0.
                _data.Servicios.ForEach(s => { total += s.Pvp; });

                return total;
            }
        }

        public bool ShowPrevAppointments
        {
            get
            {
                // False with no client or with the walk-in client, the same cases where
                // PridabexPrevAppointment skips loading.
                if (_data.ClienteID != null && !Const.IsClienteVarios((Guid)_data.ClienteID))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Actualizar las vistas de servicios, para que refresquen su contenido
        /// </summary>
        public void RefreshServsView()
        {
            // Servicios must have been read first, because _servsView is only created there.
            _servsView.Dispatch(() => { _servsView.Refresh(); });
        }

        #region Varios appointments
        public TimeSpan StartTime
        {
            get
            {
                return Start.TimeOfDay;
            }
            set
            {
                // Keeps the date and replaces the time of day. A value later than EndTime is
                // clamped to it, so with an end of 10:00, setting 11:00 gives a start of 10:00.
                if (value > this.EndTime)
                    this.Start = this.Start.Date.Add(EndTime);
                else
                    this.Start = this.Start.Date.Add(value);

                BuildSubject();

                OnStartOrEndTimeChanged();
            }
        }

        public TimeSpan EndTime
        {
            get
            {
                return End.TimeOfDay;
            }
            set
            {
                // A value earlier than StartTime is clamped to StartTime.
                if (value < this.StartTime)
                    this.End = this.End.Date.Add(StartTime);
                else
                    this.End = this.End.Date.Add(value);

                BuildSubject();

                OnStartOrEndTimeChanged();
            }
        }

        public DateTime PrevStart
        {
            get
            {
                // If Start is changed directly rather than through the constructors, StartTime or
                // EndTime, this still holds the earlier start.
                return _preBuildSubjectStart;
            }
        }
        #endregion Varios appointments 

        protected void OnStartOrEndTimeChanged()
        {
            StartOrEndTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Refresh()
        {
            // Clearing the caches makes the next read of Cliente or Empleado fetch again. Start
            // and End are not among the notified properties.
            _cliente = null;
            _empleado = null;

            OnPropertyChanged("AgendaID");
            OnPropertyChanged("ClienteID");
            OnPropertyChanged("Cliente");

            OnPropertyChanged("RecursoID");
            OnPropertyChanged("ResourceGroupBy");

            OnPropertyChanged("Empleado");
            OnPropertyChanged("Comentario");
            OnPropertyChanged("TicketID");
            OnPropertyChanged("CitaRecursivaID");
            OnPropertyChanged("Ausencia");
            OnPropertyChanged("TotalServicios");
        }

        /// <summary>
        /// Actualiza las referencias de ResourceGroupBy;
        /// </summary>
        private void UpdateAppointmentResourceCollection()
        {
            // Empty name when the appointment has no employee.
            string employeeFullName = Empleado != null
                ? string.Format(CultureInfo.CurrentCulture, "{0} {1}", _empleado.Nombre, _empleado.Apellidos)
                : string.Empty;

            // Only one "ResourceGroupBy" resource is kept: it is added the first time and renamed
            // afterwards.
            var resource = Resources.GetResourceByType("ResourceGroupBy");

            if (resource == null)
            {
                Resources.Add(new Resource(employeeFullName, "ResourceGroupBy"));
                return;
            }

            resource.ResourceName = employeeFullName;
        }

        private void BuildSubject()
        {
            _preBuildSubjectStart = Start;
            // Uses _data.ClienteNombre/ClienteApellidos, so the "varios" overrides made in the
            // Cliente getter do not appear in the subject.
            this.Subject = string.Format(CultureInfo.CurrentCulture, "De {0} a {1} -> {2} {3}", this.Start.ToShortTimeString(), this.End.ToShortTimeString(), _data.ClienteNombre, _data.ClienteApellidos);
        }

        private void BuildBody()
        {
            // Service names of _servs joined with ", ", for example "Corte, Tinte". The result is
            // empty when there are no services.
            string servs = string.Empty;
            foreach (var serv in _servs)
            {
                if (!string.IsNullOrEmpty(servs))
                    servs += ", ";
                servs += serv.Nombre;
            }
            this.Body = servs;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            try
            {
                // A NullReferenceException from the base notification is ignored so the forwarding
                // below still runs.
                base.OnPropertyChanged(propertyName);
            }
            catch (NullReferenceException) { }
            // Start/End changes are re-raised as StartTime/EndTime. The nested call falls through
            // the switch with no further action.
            switch (propertyName)
            {
                case "Start":
                    OnPropertyChanged("StartTime");
                    break;

                case "End":
                    OnPropertyChanged("EndTime");
                    break;
            }
        }
    }
}
