/*
 * Turns one Agenda into one or more PridabexAppointment objects. A single appointment is returned
 * when there is at most one service, when no service has a transition time, when the summed
 * durations end before FechaFin, or when groupApps is set; in that last case FechaFin is rewritten
 * to cover the durations. Otherwise the services are walked in order and cut after each one that
 * carries a transition time. Each piece gets its own service list and time range, and the
 * transition stays as a gap before the next piece.
 */
using ixsaNex.Pridabex.Biz.Entity;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Scheduler;
using Category = Telerik.Windows.Controls.Category;

namespace Pridabex.Windows.Source
{
    public static class PridabexAppointmentBuilder
    {
        //Se encarga de partir las citas en las citas en los intervalos, se hace antes en la carga de las citas.
        public static List<PridabexAppointment> pridabexAppointmentBuilderTransitionServices(Agenda data, bool groupApps)
        {
            var lstApps = new List<PridabexAppointment>();
            PridabexAppointment app = null;
            DateTime? starts = null;
            DateTime? end = null;
            List<AgendaServicio> lstAgendaServicios = new List<AgendaServicio>();
            DateTime? _tempstart = null;
            TimeSpan time = new TimeSpan(0, 0, 0);
            var first = true;

            //Si la agendaserviciosrow, solo tiene 1, no hay intervalos, cita normal
            if (data.Servicios.Count <= 1)
            {
                lstApps.Add(app = new PridabexAppointment(data));
                return lstApps;
            }


            if (data.Servicios.Where(s => s.TiempoTransicion != null).ToList().Count == 0)
            {
                lstApps.Add(app = new PridabexAppointment(data));
                return lstApps;
            }


            //[SUMA TIEMPOS]
            var longTime = data.Servicios.Select(x => new { TiempoMedio = x.TiempoMedio, TiempoTransicion = x.TiempoTransicion != null ? (TimeSpan)x.TiempoTransicion : new TimeSpan(0, 0, 0) }).Sum(x => x.TiempoMedio.Ticks + x.TiempoTransicion.Ticks);

            var dt = new DateTime(1906, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan spanTime;

            // Adding the ticks to a midnight date and taking TimeOfDay reduces the total modulo 24
            // hours, so 25h becomes 1h.
            spanTime = dt.AddTicks(longTime).TimeOfDay;


            // Start 10:00 with 30 + 15 + 30 minutes gives 11:15. With FechaFin at 12:00 the agenda
            // stays a single appointment.
            var endTime = data.FechaInicio.TimeOfDay + spanTime;

            if (endTime < data.FechaFin.TimeOfDay)
            {
                //Cita normal
                lstApps.Add(app = new PridabexAppointment(data));

                return lstApps;
            }

            if (groupApps)
            {
                foreach (var servicio in data.Servicios)
                {
                    time += servicio.TiempoMedio;
                    if (servicio.TiempoTransicion != null)
                    {
                        time += (TimeSpan)servicio.TiempoTransicion;
                    }
                }

                // Changes the caller's Agenda. For example, 10:00 plus 30 + 10 transition + 20
                // gives a FechaFin of 11:00.
                data.FechaFin = data.FechaInicio + time;
                lstApps.Add(app = new PridabexAppointment(data));
                time = new TimeSpan(0, 0, 0);

                return lstApps;
            }

            //Instanciar citas
            foreach (var servicio in data.Servicios)
            {
                time += servicio.TiempoMedio;

                if (servicio.TiempoTransicion != null)
                {
                    lstAgendaServicios.Add(servicio);

                    if (data.Servicios.Last().AgendaServicioID.Equals(servicio.AgendaServicioID) && first)
                    {
                        starts = (DateTime)_tempstart;
                        first = false;
                    }

                    // The last service's transition is counted inside its own piece instead of
                    // being left as a gap.
                    if (data.Servicios.Last().AgendaServicioID.Equals(servicio.AgendaServicioID))
                    {
                        time += (TimeSpan)servicio.TiempoTransicion;
                    }


                    if (first)
                    {
                        // The first piece starts at FechaInicio and later pieces start at
                        // _tempstart.
                        starts = _tempstart != null ? (DateTime)_tempstart : data.FechaInicio;
                    }

                    end = starts.Value + time;
                    // The next piece starts once this service's transition time has passed.
                    _tempstart = end.Value + (TimeSpan)servicio.TiempoTransicion;

                    first = true;
                }
                else
                {
                    lstAgendaServicios.Add(servicio);

                    if (first)
                    {
                        starts = _tempstart != null ? (DateTime)_tempstart : data.FechaInicio;
                        first = false;
                    }

                    if (data.Servicios.Last().AgendaServicioID.Equals(servicio.AgendaServicioID))
                    {
                        // Once an earlier piece exists the end is computed from starts. Otherwise
                        // the service's own HoraFin is used.
                        end = _tempstart != null ? starts.Value + time : servicio.HoraFin;
                        first = true;
                    }
                }

                // A piece is emitted after every service with a transition time and after the last
                // service, and then the accumulators are reset.
                if (first)
                {
                    app = new PridabexAppointment(data, lstAgendaServicios, (DateTime)starts, (DateTime)end);
                    lstApps.Add(app);
                    time = new TimeSpan(0, 0, 0);
                    lstAgendaServicios = new List<AgendaServicio>();
                }
            }

            return lstApps;
        }
    }

    public static class PridabexModificarServiciosCitas
    {
        public static void AddServices(ServicioFotoSearchResult servicio)
        {
        }
    }
}
