/*
 * Builds sales through the till services on a TestDatabase and checks the history, client and
 * forecast services against known totals. Ventas sells three tickets of 10, 20 and 20, so tests
 * can expect a total of 50, with products 10 and services 40. Vende writes and closes one ticket,
 * and Espera runs a background forecast job and waits for its Completed event. Desde and Hasta
 * span today, the day the tickets are sold.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Xunit;

namespace Pridabex.Tests
{
    // The reports (Informes) and forecasts (Previsiones) on a fresh database, through the Biz
    // services the report and forecast screens call, with tickets sold the way the till sells them.
    public class ReportsTests
    {
        /// <summary>
        /// The period runs from midnight today to 23:59:59 today, so every ticket sold during a
        /// test falls inside it.
        /// </summary>
        static readonly DateTime Desde = DateTime.Today;
        static readonly DateTime Hasta = DateTime.Today.AddDays(1).AddSeconds(-1);

        public ReportsTests()
        {
            // xUnit builds a new instance for each test, so every test runs with the Spanish
            // culture on its thread.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES");
        }

        /// <summary>
        /// Holds the IDs of the rows Ventas creates, for use in the assertions.
        /// </summary>
        class Datos
        {
            public Guid Ana, Luis, ClienteA, ClienteB;
            public long Champu, Corte;
        }

        // Two employees, two clients, a hair product of 10 and a hair cut of 20; Ana sells the
        // product to A (card) and a cut to B (cash), Luis sells a cut to B (cash).
        static Datos Ventas()
        {
            // Employee and client IDs are chosen here; product and service IDs come back from the
            // Add calls.
            var d = new Datos { Ana = Guid.NewGuid(), Luis = Guid.NewGuid(), ClienteA = Guid.NewGuid(), ClienteB = Guid.NewGuid() };
            var centro = new CentroService();
            EmpleadoRowKey ek;
            centro.AddEmpleado(new EmpleadoRow { EmpleadoID = d.Ana, Nombre = "Ana", Apellidos = "Gil", PerfilSeguridadID = 2, Activo = true }, out ek);
            centro.AddEmpleado(new EmpleadoRow { EmpleadoID = d.Luis, Nombre = "Luis", Apellidos = "Paz", PerfilSeguridadID = 2, Activo = true }, out ek);
            var venta = new VentaService();
            ClienteRowKey ck;
            venta.AddCliente(new ClienteRow { ClienteID = d.ClienteA, Nombre = "Clara", Apellidos = "A", Activo = true, FechaCreacion = DateTime.Now }, out ck);
            venta.AddCliente(new ClienteRow { ClienteID = d.ClienteB, Nombre = "Berta", Apellidos = "B", Activo = true, FechaCreacion = DateTime.Now }, out ck);
            var catalogo = new CatalogoService();
            ProductoRowKey pk;
            catalogo.AddProducto(new ProductoRow { Nombre = "Champú", Pvp = 10, ImpuestoCompraID = 1, ImpuestoVentaID = 1, DepartamentoID = 1, Activo = true }, out pk);
            ServicioRowKey sk;
            catalogo.AddServicio(new ServicioRow { Nombre = "Corte", Pvp = 20, ImpuestoID = 1, DepartamentoID = 1, Activo = true }, out sk);
            // The Add calls return generated IDs in their out keys, and these are the IDs the
            // sales below use.
            d.Champu = pk.ProductoID;
            d.Corte = sk.ServicioID;

            // The resulting totals are: d.Ana 10 in products and 20 in services, d.Luis 20 in
            // services; client B 40, client A 10; 50 in all.
            Vende(d.Ana, d.ClienteA, d.Champu, null, 10, (int)EnumPago.TarjetaDebito);
            Vende(d.Ana, d.ClienteB, null, d.Corte, 20, (int)EnumPago.Efectivo);
            Vende(d.Luis, d.ClienteB, null, d.Corte, 20, (int)EnumPago.Efectivo);
            return d;
        }

        /// <summary>
        /// Sells one ticket the way the till does. It creates the ticket, adds the line at 21% tax
        /// with full commission to the employee, optionally adds a second line, pays the whole
        /// amount in one payment, then closes the ticket.
        /// </summary>
        static void Vende(Guid empleado, Guid cliente, long? producto, long? servicio, decimal pvp, int pagoTipo, TicketLineaRow otra = null)
        {
            var venta = new VentaService();
            TicketRowKey tk;
            venta.AddTicket(new TicketRow { CajaID = 1, ClienteID = cliente, EmpleadoID = empleado, FechaHoraCreacion = DateTime.Now }, out tk);
            TicketLineaRowKey lk;
            venta.AddTicketLinea(new TicketLineaRow { TicketID = tk.TicketID, EmpleadoID = empleado, Cantidad = 1, Pvp = pvp, PorcImpuesto = 21, ProductoID = producto, ServicioID = servicio, PorcComisionEmpPrincipal = 100 }, out lk);
            if (otra != null)
            {
                // The second line is attached to the new ticket here, and its price is added so
                // the single payment covers both lines.
                otra.TicketID = tk.TicketID;
                venta.AddTicketLinea(otra, out lk);
                pvp += otra.Pvp;
            }
            venta.ChangeTicketPayment(tk, new List<TicketPagoRow> { new TicketPagoRow { PagoTipoID = pagoTipo, Importe = pvp } });
            // Closing comes last, after the payment has been set.
            venta.CloseTicket(tk, new EmpleadoRowKey { EmpleadoID = empleado }, false);
        }

        /// <summary>
        /// The handler is subscribed before run starts the job, so a completion that happens at
        /// once is not missed. The test fails if the job takes more than two minutes.
        /// </summary>
        static void Espera(Action<EventHandler> completed, Action run)
        {
            var hecho = new ManualResetEvent(false);
            completed((s, e) => hecho.Set());
            run();
            Assert.True(hecho.WaitOne(TimeSpan.FromMinutes(2)));
        }

        [Fact]
        public void SalesByEmployeeCountEachEmployeesLinesInThePeriod()
        {
            using (new TestDatabase())
            {
                var d = Ventas();
                var informes = new HistorialVentaProductosService();

                // d.Ana's product sale is 10 and her cut is 20; d.Luis has only a cut.
                Assert.Equal(10m, informes.GetVentasProductosPorEmpleado(d.Ana, Desde, Hasta).Sum(v => v.TotalLinea));
                Assert.Equal(20m, informes.GetVentasServiciosPorEmpleado(d.Ana, Desde, Hasta).Sum(v => v.TotalLinea));
                Assert.Equal(20m, informes.GetVentasServiciosPorEmpleado(d.Luis, Desde, Hasta).Sum(v => v.TotalLinea));
                Assert.Empty(informes.GetVentasProductosPorEmpleado(d.Luis, Desde, Hasta));
                // The week before today holds no sales, so the period filter leaves out today's
                // tickets.
                Assert.Empty(informes.GetVentasServiciosPorEmpleado(d.Ana, Desde.AddDays(-7), Desde.AddSeconds(-1)));
            }
        }

        [Fact]
        public void SalesByProductGiveTheUnitsSoldOfEachProduct()
        {
            using (new TestDatabase())
            {
                var d = Ventas();
                var ventas = new VentaHistoryService().GetVentasProductos(Desde, Hasta);

                // Only one product was sold, once. The two cuts are services and do not appear.
                Assert.Equal(d.Champu, ventas.Single().ProductoID);
                Assert.Equal(1, ventas.Single().CantidadVendida);
            }
        }

        [Fact]
        public void SalesByClientRankTheClientsByTheirTotal()
        {
            using (new TestDatabase())
            {
                var d = Ventas();
                var ranking = new VentaHistoryService().GetTicketsAgrupadosByCLientByDateTotalVentas(Desde, Hasta);

                // Client B bought two cuts of 20, 40 in all, and ranks ahead of client A, who
                // bought one product of 10.
                Assert.Equal(new[] { d.ClienteB, d.ClienteA }, ranking.Select(r => r.ClientID));
                Assert.Equal(new[] { 40m, 10m }, ranking.Select(r => r.TotalVentasCliente));
            }
        }

        // InformeController.CajaYProduccion (clients by origin): only those created in the period.
        [Fact]
        public void ClientsByOriginListThoseCreatedInThePeriod()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                // A fresh database already holds at least one client origin, and the first one is
                // used.
                int origen = venta.GetClienteProcedencias().First().ClienteProcedenciaID;
                ClienteRowKey ck;
                venta.AddCliente(new ClienteRow { ClienteID = Guid.NewGuid(), Nombre = "Nueva", Activo = true, FechaCreacion = DateTime.Now, ClienteProcedenciaID = origen }, out ck);
                // This client was created two months ago, outside the period.
                venta.AddCliente(new ClienteRow { ClienteID = Guid.NewGuid(), Nombre = "Antigua", Activo = true, FechaCreacion = DateTime.Now.AddMonths(-2), ClienteProcedenciaID = origen }, out ck);

                // Desde is passed as both ends, yet the client created earlier today is listed, so
                // the end date is taken as the whole day.
                Assert.Equal("Nueva", venta.GetClientesProcedencias(origen, Desde, Desde).Single().Nombre);
            }
        }

        // InformeController.RankingsYTickets (sales forecast from the diary): an appointment kept without a client.
        [Fact]
        public void TheForecastFromAppointmentsListsOneWithoutAClient()
        {
            using (new TestDatabase())
            {
                var d = Ventas();
                AgendaRowKey ak;
                // The appointment has no ClienteID and one service, the cut of 20.
                new CentroService().AddEntradaAgenda(new AgendaRow { FechaInicio = Desde.AddHours(10), FechaFin = Desde.AddHours(11), RecursoID = d.Ana, Observaciones = "" },
                    new List<AgendaServiciosRow> { new AgendaServiciosRow { ServicioID = d.Corte } }, out ak);

                // Only the appointment is listed, not the tickets sold by Ventas.
                var cita = Assert.Single(new VentaHistoryService().GetPrevisionVentasByAppointments(Desde, Hasta));
                // A missing client is reported as Guid.Empty.
                Assert.Equal(Guid.Empty, cita.ClienteID);
                Assert.Equal(20m, cita.PvpTotal);
            }
        }

        [Fact]
        public void AForecastCopiedFromAPeriodReportsItsSales()
        {
            using (new TestDatabase())
            {
                Ventas();
                // A forecast name can be created only once; a second create with the same name
                // returns false.
                Assert.True(ForecastFileManager.CreatePrevision("Verano"));
                Assert.False(ForecastFileManager.CreatePrevision("Verano"));

                var copia = new ForecastDataCopy("Verano", Desde, Hasta);
                // TransferData runs in the background, and Espera waits for Completed.
                Espera(h => copia.Completed += h, copia.TransferData);
                Assert.False(copia.IsCanceled);

                // After the copy, the forecast is in state "Preparada" and has one entry in its
                // line list.
                Assert.Equal("Preparada", ForecastFileManager.GetPrevision("Verano").Estado);
                Assert.Single(ForecastFileManager.GetPrevisionesLineaList("Verano"));
                CajaInfo caja = ForecastReport.GetCajaInfo("Verano", null, Desde, Hasta);
                // The copy holds the three tickets from Ventas: 10 + 20 + 20 = 50, with products
                // 10 and services 40.
                Assert.Equal(3, caja.NumTicket);
                Assert.Equal(50m, caja.TotalVentas);
                Assert.Equal(10m, caja.TotalProductos);
                Assert.Equal(40m, caja.TotalServicios);
                Assert.Equal(3, ForecastReport.GetTicketsExtensoInformeByDate("Verano", Desde, Hasta).Count);
            }
        }

        [Fact]
        public void AChangeToAForecastMovesOnlyTheChosenSalesAndCanBeReverted()
        {
            using (new TestDatabase())
            {
                // With the extra ticket below, the period totals become 80: products 10 + 10 = 20
                // and services 40 + 20 = 60.
                var d = Ventas();
                // A product and a cut on one ticket paid by card.
                Vende(d.Ana, d.ClienteA, d.Champu, null, 10, (int)EnumPago.TarjetaDebito,
                    new TicketLineaRow { EmpleadoID = d.Ana, Cantidad = 1, Pvp = 20, PorcImpuesto = 21, ServicioID = d.Corte, PorcComisionEmpPrincipal = 100 });
                ForecastFileManager.CreatePrevision("Otoño");
                var copia = new ForecastDataCopy("Otoño", Desde, Hasta);
                Espera(h => copia.Completed += h, copia.TransferData);

                // Hair sales up 10%, leaving out the ticket paid by card (the product).
                var subida = new ForecastDataChange("Otoño", Desde, Hasta, ForecastDataChange.Mode.Percent, 10, true, false,
                    ForecastDataChange.LineaType.Peluqueria, ForecastDataChange.RamaType.Todos, 10, 20, 10, 0);
                // 10% of the two cash-paid cuts (20 + 20) is 4. The cut on the card ticket is left
                // out; including it would give 10% of 60 = 6. Services go to 60 + 4 = 64, products
                // stay at 20, and the total is 84.
                Espera(h => subida.Completed += h, subida.ApplyChangesToPrevision);
                Assert.Equal(4m, subida.TotalAmount);
                Assert.Equal(4m, subida.AmountChanged);
                CajaInfo caja = ForecastReport.GetCajaInfo("Otoño", null, Desde, Hasta);
                Assert.Equal(64m, caja.TotalServicios);
                Assert.Equal(20m, caja.TotalProductos);
                Assert.Equal(84m, caja.TotalVentas);

                // 8 off hair services (12.5%): lines take 10 points, the rest comes off the
                // services only, the product on the mixed ticket keeps its price.
                var servicios = new ForecastDataChange("Otoño", Desde, Hasta, ForecastDataChange.Mode.Amount, -8, false, false,
                    ForecastDataChange.LineaType.Peluqueria, ForecastDataChange.RamaType.Servicios, 10, 20, 10, 0);
                // Taking 8 off 64 in services is 12.5%. Services fall to 56, and products,
                // including the one on the mixed ticket, stay at 20.
                Espera(h => servicios.Completed += h, servicios.ApplyChangesToPrevision);
                Assert.Equal(-8m, servicios.TotalAmount);
                Assert.Equal(-8m, servicios.AmountChanged);
                caja = ForecastReport.GetCajaInfo("Otoño", null, Desde, Hasta);
                Assert.Equal(56m, caja.TotalServicios);
                Assert.Equal(20m, caja.TotalProductos);

                // A fall of 30% on everything: lines take 10 points of discount, the ticket
                // discount the rest.
                var bajada = new ForecastDataChange("Otoño", Desde, Hasta, ForecastDataChange.Mode.Percent, -30, false, false,
                    ForecastDataChange.LineaType.Todos, ForecastDataChange.RamaType.Todos, 10, 20, 10, 0);
                Espera(h => bajada.Completed += h, bajada.ApplyChangesToPrevision);
                // AmountChanged is negative and not beyond TotalAmount, so the applied change
                // reaches at most the target.
                Assert.True(bajada.AmountChanged < 0 && bajada.AmountChanged >= bajada.TotalAmount);

                // Reverting brings the forecast back to the copied 80 from before all three
                // changes. A second revert finds nothing to undo and returns false.
                Assert.True(ForecastDataChange.RevertChanges("Otoño"));
                Assert.Equal(80m, ForecastReport.GetCajaInfo("Otoño", null, Desde, Hasta).TotalVentas);
                Assert.False(ForecastDataChange.RevertChanges("Otoño"));
            }
        }
    }
}
