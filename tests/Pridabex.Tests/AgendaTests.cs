/*
 * Books, reads back, moves and deletes diary entries through CentroService, and also covers
 * employee holidays and the quick service search. Each test runs on its own fresh TestDatabase
 * inside a using block. Servicio seeds catalogue services, Cita turns them into a booking for the
 * fixed client and resource, and Entradas reads back whole days. Every date is an offset from Dia,
 * so the hours in the assertions are hours after that midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Xunit;

namespace Pridabex.Tests
{
    // The diary through CentroService, with the rows and calls the screens of 003 make
    // (CrearCitaViewModel, DiarioController) on a fresh database.
    public class AgendaTests
    {
        /// <summary>
        /// Resource and client the bookings are made for; the holiday test also uses Admin as the
        /// employee id.
        /// </summary>
        static readonly Guid Admin = new Guid("825011d8-e8c7-4615-b270-dfb450c9782b");
        static readonly Guid ClienteVarios = new Guid("04addd47-af00-4edb-859e-fea1de2d7d4e");
        static readonly DateTime Dia = DateTime.Today.AddDays(7);

        /// <summary>
        /// Adds an active service and returns its new id. The duration is carried as the time of
        /// day of a fixed date, so 45 minutes becomes 00:45 of that date.
        /// </summary>
        static long Servicio(string nombre, int minutos)
        {
            var s = new ServicioRow { Nombre = nombre, Pvp = 20m, PvpMin = 0m, PvpMax = 100m, ImpuestoID = 1, DepartamentoID = 1, Activo = true, TiempoMedio = new DateTime(2000, 1, 1).AddMinutes(minutos) };
            ServicioRowKey key;
            new CatalogoService().AddServicio(s, out key);
            return key.ServicioID;
        }

        // CrearCitaViewModel.CreateAppointmentCommandExecute
        static AgendaRow Cita(CentroService centro, DateTime inicio, List<DateTime> sesiones, params long[] servicios)
        {
            // Service lines carry only their service id. UpdateEntradaAgenda_CalculaHora_InicioFin
            // is called on the row and its lines before either save, and the first test checks the
            // line times that come back.
            var row = new AgendaRow { FechaInicio = inicio, FechaFin = inicio.AddMinutes(75), ClienteID = ClienteVarios, RecursoID = Admin, Observaciones = "" };
            var lineas = servicios.Select(s => new AgendaServiciosRow { ServicioID = s }).ToList();
            centro.UpdateEntradaAgenda_CalculaHora_InicioFin(row, lineas);
            // With a session list, the series overload is used and gives one key per session; the
            // series test then reads the row's CitaRecursivaID.
            if (sesiones != null)
            {
                List<AgendaRowKey> keys;
                centro.AddEntradaAgenda(row, lineas, sesiones, out keys);
            }
            else
            {
                AgendaRowKey key;
                centro.AddEntradaAgenda(row, lineas, out key);
            }
            return row;
        }

        static List<ixsaNex.Pridabex.Biz.Entity.Agenda> Entradas(CentroService centro, DateTime desde, DateTime hasta)
        {
            // Ends the range at the last millisecond of hasta's day: with hasta at Dia midnight,
            // the range runs from Dia 00:00 to 23:59:59.999, so passing the same day twice reads
            // one whole day. The employee key is Guid.Empty, and the Admin bookings are found
            // through it.
            return centro.GetEntradasAgendaMod(new EmpleadoRowKey { EmpleadoID = Guid.Empty }, desde, hasta.AddDays(1).AddMilliseconds(-1));
        }

        [Fact]
        public void AnAppointmentWithTwoServicesIsReadBackInTheDay()
        {
            using (new TestDatabase())
            {
                var centro = new CentroService();
                Cita(centro, Dia.AddHours(10), null, Servicio("Corte", 30), Servicio("Tinte", 45));

                var cita = Assert.Single(Entradas(centro, Dia, Dia));
                Assert.Equal(Dia.AddHours(10), cita.FechaInicio);
                Assert.Equal(Admin, cita.RecursoID);
                Assert.Equal(new[] { "Corte", "Tinte" }, cita.Servicios.Select(s => s.Nombre));
                // Tinte follows Corte, so it starts 30 minutes after 10:00 and keeps its own 45
                // minutes.
                Assert.Equal(Dia.AddHours(10).AddMinutes(30), cita.Servicios[1].HoraInicio);
                Assert.Equal(TimeSpan.FromMinutes(45), cita.Servicios[1].TiempoMedio);
                Assert.Empty(Entradas(centro, Dia.AddDays(1), Dia.AddDays(1)));
            }
        }

        // DiarioController.DoDeleteCita, answering Yes for the whole series
        [Fact]
        public void ARecurringAppointmentAndTheDeletionOfItsSeries()
        {
            using (new TestDatabase())
            {
                var centro = new CentroService();
                long servicio = Servicio("Corte", 30);
                // A lone 9:00 booking on the first session's day, which must survive the series
                // deletion.
                Cita(centro, Dia.AddHours(9), null, servicio);
                var sesiones = new List<DateTime> { Dia, Dia.AddDays(7), Dia.AddDays(14) };
                var row = Cita(centro, Dia.AddHours(10), sesiones, servicio);

                var serie = centro.GetCitasRecursivasByID(row.CitaRecursivaID.Value);
                Assert.Equal(sesiones, serie.Select(c => c.FechaInicio.Date).OrderBy(d => d));
                Assert.All(serie, c => Assert.Equal(10, c.FechaInicio.Hour));

                // Each session is deleted by its own AgendaID; afterwards only the 9:00 booking is
                // left in the two-week range.
                foreach (var cita in serie)
                    centro.DeleteEntradaAgenda(new AgendaRowKey { AgendaID = cita.AgendaID });

                Assert.Empty(centro.GetCitasRecursivasByID(row.CitaRecursivaID.Value));
                Assert.Empty(centro.GetServiciosByAgendaID(new AgendaRowKey { AgendaID = serie[0].AgendaID }));
                var resto = Assert.Single(Entradas(centro, Dia, Dia.AddDays(14)));
                Assert.Equal(9, resto.FechaInicio.Hour);
            }
        }

        // DiarioController.UpdateAppointment after a drag in the scheduler
        [Fact]
        public void MovingAnAppointmentUpdatesItsTimes()
        {
            using (new TestDatabase())
            {
                var centro = new CentroService();
                var row = Cita(centro, Dia.AddHours(10), null, Servicio("Corte", 30));
                DateTime inicio = Dia.AddDays(1).AddHours(12), fin = inicio.AddMinutes(30);

                // CommonService.Update writes one named column of the row whose key column matches
                // the value. Start and end are written in two separate calls, and each must return
                // true.
                Assert.True(new CommonService().Update("Agenda", "fechaInicio", inicio, "agendaID", row.AgendaID));
                Assert.True(new CommonService().Update("Agenda", "fechaFin", fin, "agendaID", row.AgendaID));

                var cita = centro.GetAgendaById(new AgendaRowKey { AgendaID = row.AgendaID });
                Assert.Equal(inicio, cita.FechaInicio);
                Assert.Equal(fin, cita.FechaFin);
                Assert.Empty(Entradas(centro, Dia, Dia));
            }
        }

        // EmpleadoController.btnAddVacacionesClick, then CrearCitaViewModel.RefreshEmpleados
        [Fact]
        public void AnEmployeeOnHolidayIsNotOfferedForThatDay()
        {
            using (new TestDatabase())
            {
                var centro = new CentroService();
                centro.AddEmpleadoVacacion(new EmpleadoVacacionRow { EmpleadoID = Admin, Fecha = Dia });
                // The same day again is refused (the message of btnAddVacacionesClick).
                Assert.Throws<System.Data.SqlServerCe.SqlCeException>(() => centro.AddEmpleadoVacacion(new EmpleadoVacacionRow { EmpleadoID = Admin, Fecha = Dia }));

                // Asked at 16:00, the holiday day still excludes Admin, so holidays match by date
                // rather than by exact time.
                Assert.DoesNotContain(centro.GetEmpleadoNoVacacionesByDay(Dia.AddHours(16)), e => e.EmpleadoID == Admin);
                Assert.Contains(centro.GetEmpleadoNoVacacionesByDay(Dia.AddDays(1)), e => e.EmpleadoID == Admin);
            }
        }

        // CrearCitaClienteRapidoViewModel.DoServiceSearch: the search box shows each result by its text.
        [Fact]
        public void TheQuickAppointmentServiceSearchShowsTheServiceName()
        {
            using (new TestDatabase())
            {
                Servicio("Mechas", 60);
                var hallado = Assert.Single(new CatalogoService().SearchServicio(null, "Mech", string.Empty, string.Empty, string.Empty, null, null));
                // The search box shows each result by ToString, which must give the bare service
                // name.
                Assert.Equal("Mechas", hallado.ToString());
            }
        }
    }
}
