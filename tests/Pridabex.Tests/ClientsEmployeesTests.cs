/*
 * Tests client search, the recommender link, balance top-ups, the client copy made for an
 * employee, work timetable slots, check-in and check-out, and the per-employee sales summary. Each
 * test runs inside its own TestDatabase scope. NuevoCliente builds the client row with every text
 * field empty and returns the key that the other calls take. The last test borrows the till,
 * employee and sale helpers of SalesTests, so it depends on that class's static members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Xunit;

namespace Pridabex.Tests
{
    // The Clientes and Empleados modules of 003, through the 001 services they call, on a fresh
    // database. (The last manager's profile guard is covered in BizServicesTests.)
    public class ClientsEmployeesTests
    {
        // A new client as ClienteController.OnInitInsert fills it, saved as DoInsert saves it.
        static ClienteRowKey NuevoCliente(VentaService venta, string nombre)
        {
            ClienteRowKey key;
            // Text fields are set to string.Empty rather than left null, and balance, points and
            // rating all start at 0.
            venta.AddCliente(new ClienteRow
            {
                Nombre = nombre, Apellidos = string.Empty, Nif = string.Empty, TelefonoFijo = string.Empty,
                TelefonoMovil = string.Empty, Email = string.Empty, Domicilio = string.Empty, Poblacion = string.Empty,
                Provincia = string.Empty, Cp = string.Empty, Saldo = 0, Puntos = 0, Activo = true,
                FechaCreacion = DateTime.Now, Puntuacion = 0, EnviarEmail = true, EnviarSMS = true
            }, out key);
            return key;
        }

        [Fact]
        public void ANewClientIsFoundByTheSearchOfTheClientScreen()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                // Two clients, so the fragment "AN" must pick out exactly one of them.
                var key = NuevoCliente(venta, "ANA");
                NuevoCliente(venta, "BEATRIZ");

                // The parameters of ClienteController.OnExecSearch after ClienteSearchParams.Reset.
                var encontrados = venta.SearchCliente("AN", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, null, 0, 0);

                // Single fails if the search also returned the second client; every other filter
                // receives empty strings or zeros.
                Assert.Equal(key.ClienteID, encontrados.Single().ClienteID);
            }
        }

        [Fact]
        public void AClientIsRecommendedByNeitherHerselfNorHerOwnRecommendee()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                var ana = NuevoCliente(venta, "ANA");
                var beatriz = NuevoCliente(venta, "BEATRIZ");

                // As ClienteController.cmbRecomendadoPor_SelectedItemChanged saves the choice.
                var comun = new CommonService();
                // A client set as her own recommender is refused with InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => comun.Update("cliente", "RecomendadoPor", ana.ClienteID, "clienteid", ana.ClienteID));
                // Allowed: the second client becomes the first client's recommender.
                comun.Update("cliente", "RecomendadoPor", beatriz.ClienteID, "clienteid", ana.ClienteID);
                // Making the first client the second's recommender now would form a loop of two,
                // which is also refused.
                Assert.Throws<InvalidOperationException>(() => comun.Update("cliente", "RecomendadoPor", ana.ClienteID, "clienteid", beatriz.ClienteID));

                // After the refusals only the allowed link is stored, and the second client has no
                // recommender.
                Assert.Equal(beatriz.ClienteID, venta.GetCliente(ana).RecomendadoPor);
                Assert.Null(venta.GetCliente(beatriz).RecomendadoPor);
            }
        }

        [Fact]
        public void ATopUpRaisesTheBalanceAndAPaymentThatDoesNotAddUpChangesNothing()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                var centro = new CentroService();
                var key = NuevoCliente(venta, "ANA");

                // As PagoClienteViewModel pays 50 in cash: the movement is the negated total.
                ClienteSaldoMovimientoRowKey movKey;
                // 50 is owed, 60 handed over and 10 given back as change, so Importe minus Cambio
                // equals Total.
                var pagos = new List<ClienteSaldoMovimientoPagoRow> { new ClienteSaldoMovimientoPagoRow { PagoTipoID = 2, Total = 50, Importe = 60, Cambio = 10 } };
                // The movement's Importe is -50, and the expected balance of 50 shows that a
                // negative movement raises the balance.
                centro.AddClienteSaldoMovimiento(new ClienteSaldoMovimientoRow { ClienteID = key.ClienteID, FechaHora = DateTime.Now, Importe = -50, Concepto = "Pago a Cuenta" }, pagos, out movKey);

                Assert.Equal(50m, venta.GetCliente(key).Saldo);
                Assert.True(centro.ClienteSaldo_HasHistory(key));

                // Here the payments give 10 against a movement of 20, so the call must throw
                // ArgumentException and the balance stays at 50.
                Assert.Throws<ArgumentException>(() => centro.AddClienteSaldoMovimiento(
                    new ClienteSaldoMovimientoRow { ClienteID = key.ClienteID, FechaHora = DateTime.Now, Importe = -20, Concepto = "Pago a Cuenta" },
                    new List<ClienteSaldoMovimientoPagoRow> { new ClienteSaldoMovimientoPagoRow { PagoTipoID = 2, Importe = 10, Cambio = 0 } }, out movKey));
                Assert.Equal(50m, venta.GetCliente(key).Saldo);
            }
        }

        [Fact]
        public void AnEmployeeWhoIsAlsoAClientKeepsHerTownOnTheClient()
        {
            using (new TestDatabase())
            {
                // EmpleadoController.OnInitInsert and DoInsert, with the client box ticked.
                EmpleadoRowKey key;
                // With EsCliente true, AddEmpleado also creates a client; the test reads it back
                // using the employee's id as ClienteID, so both records share one id.
                new CentroService().AddEmpleado(new EmpleadoRow
                {
                    Nombre = "LUISA", Apellidos = "PEREZ", Saldo = 0m, Eliminado = false, Activo = true, EsCliente = true,
                    Municipio = "ALCALA DE HENARES", Provincia = "MADRID"
                }, out key);

                var cliente = new VentaService().GetCliente(new ClienteRowKey { ClienteID = key.EmpleadoID });
                // The employee's Municipio is expected to land in the client's Poblacion, and
                // Provincia is copied as it is.
                Assert.Equal("ALCALA DE HENARES", cliente.Poblacion);
                Assert.Equal("MADRID", cliente.Provincia);
            }
        }

        [Fact]
        public void AMorningSlotIsAddedBeforeAnAfternoonOneAndAnOverlapIsRefused()
        {
            using (new TestDatabase())
            {
                var centro = new CentroService();
                // The test relies on the fresh database holding exactly one employee, since Single
                // throws otherwise.
                var empleado = centro.GetEmpleados().Single().EmpleadoID;
                // Builds a slot on Dia 1, from hour desde to hour hasta of today's date, for that
                // employee.
                Func<int, int, EmpleadoHorarioRow> franja = (desde, hasta) => new EmpleadoHorarioRow { EmpleadoID = empleado, Dia = 1, HoraInicio = DateTime.Today.AddHours(desde), HoraFin = DateTime.Today.AddHours(hasta) };
                EmpleadoHorarioRowKey key;
                centro.AddEmpleadoHorario(franja(15, 19), out key);

                // The 9-15 slot is added after 15-19 and touches it at 15 without being refused,
                // so meeting at an end hour does not count as an overlap.
                centro.AddEmpleadoHorario(franja(9, 15), out key);

                // 10-11 lies inside 9-15 and must be refused with ArgumentException; the employee
                // keeps only the two earlier slots.
                Assert.Throws<ArgumentException>(() => centro.AddEmpleadoHorario(franja(10, 11), out key));
                Assert.Equal(2, centro.GetEmpleado(new EmpleadoRowKey { EmpleadoID = empleado }).Horario.Count);
            }
        }

        [Fact]
        public void AnEmployeeChecksInAndThenOut()
        {
            using (new TestDatabase())
            {
                var centro = new CentroService();
                var empleado = new EmpleadoRowKey { EmpleadoID = centro.GetEmpleados().Single().EmpleadoID };

                // CheckInOutViewModel: true is an entry, false an exit.
                Assert.True(centro.DoCheckInOut(empleado, false));
                Assert.Null(centro.GetLastCheckIn(empleado).FechaSalida);

                // The second call returns false and fills FechaSalida on the latest record, which
                // closes the stay.
                Assert.False(centro.DoCheckInOut(empleado, false));
                Assert.NotNull(centro.GetLastCheckIn(empleado).FechaSalida);
            }
        }

        [Fact]
        public void TheEmployeeHistorySummaryShowsTheSalesOfTheCurrentTill()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                // Opens the shared till and sells one product and one service through the helpers
                // of SalesTests.
                venta.AbrirCaja(SalesTests.Caja, SalesTests.Admin, 0m);
                SalesTests.VenderProductoYServicio(venta, SalesTests.Producto(5), SalesTests.Servicio());

                // EmpleadoController.CalculaCajaEmpleadoStat over its 7 days, on the current till.
                var stat = new VentaHistoryService().GetCajaEmpleadoStat(SalesTests.Admin, SalesTests.Caja, DateTime.Today.AddDays(-7), DateTime.Now).Single();

                // One employee made the whole sale on this till, so her share PorcVentas is 1 and
                // TotalVenta is the full 30.
                Assert.Equal(30m, stat.TotalVenta);
                Assert.Equal(1d, stat.PorcVentas);
            }
        }
    }
}
