/*
 * Tests of the point of sale, the cash box, vouchers and product consumption, run through
 * VentaService and CatalogoService, each on its own fresh TestDatabase. The helpers make rows the
 * same way for every test: a product priced 10, a service priced 20, a ticket, its lines with set
 * defaults, and the payment and close. VenderProductoYServicio chains these into one closed sale
 * of 30, and TemplateTests reuses that sale. Most tests open the register with AbrirCaja before
 * they sell, and they read totals, stock and history back through the services.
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
    // The point of sale, the cash box, vouchers and product consumption through the Biz services,
    // with the rows and calls the screens of 003 make (TicketItem, TicketItemLine, Pago,
    // CajaApertura, CajaCierre, ConsumoProducto) on a fresh database.
    public class SalesTests
    {
        /// <summary>
        /// The same id that SchemaTests signs in as the seeded manager; every ticket, line,
        /// movement and cash operation here is made under it.
        /// </summary>
        internal static readonly EmpleadoRowKey Admin = new EmpleadoRowKey { EmpleadoID = new Guid("825011d8-e8c7-4615-b270-dfb450c9782b") };
        /// <summary>
        /// Register 1, which these tests and TemplateTests open, sell through and close.
        /// </summary>
        internal static readonly CajaRowKey Caja = new CajaRowKey { CajaID = 1 };
        /// <summary>
        /// Fixed client of the plain sale; the voucher test makes its own client so that points and
        /// sessions can be read back per client.
        /// </summary>
        static readonly Guid ClienteVarios = new Guid("04addd47-af00-4edb-859e-fea1de2d7d4e");

        // The program runs under the language of the installation (parameter 6, es-ES); the sales
        // sync reads the region of that culture.
        public SalesTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test body;
            // TestDatabase then captures es-ES here and gives it back on Dispose.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES");
        }

        /// <summary>
        /// Adds an active product priced 10 (allowed range 0 to 100) with the given stock and
        /// returns its generated id; a sale of one unit lowers a stock of 5 to 4.
        /// </summary>
        internal static long Producto(int stock)
        {
            var p = new ProductoRow { Nombre = "Champú", Pvp = 10m, PvpMin = 0m, PvpMax = 100m, ImpuestoVentaID = 1, ImpuestoCompraID = 1, DepartamentoID = 1, Stock = stock, Activo = true, MarcaID = new Guid("330a3421-67e5-4ffa-aa91-1dadb5ef1108") };
            ProductoRowKey key;
            // The service fills the key through the out parameter with the id the database
            // assigned.
            new CatalogoService().AddProducto(p, out key);
            return key.ProductoID;
        }

        /// <summary>
        /// Adds an active service priced 20 with the same tax and department ids as the product,
        /// and returns its generated id.
        /// </summary>
        internal static long Servicio()
        {
            var s = new ServicioRow { Nombre = "Corte", Pvp = 20m, PvpMin = 0m, PvpMax = 100m, ImpuestoID = 1, DepartamentoID = 1, Activo = true };
            ServicioRowKey key;
            new CatalogoService().AddServicio(s, out key);
            return key.ServicioID;
        }

        // TicketItem.Save
        static TicketRowKey NuevoTicket(VentaService venta, Guid cliente)
        {
            var t = new TicketRow { CajaID = Caja.CajaID, ClienteID = cliente, EmpleadoID = Admin.EmpleadoID, FechaHora = DateTime.Now, FechaHoraCreacion = DateTime.Now };
            TicketRowKey key;
            venta.AddTicket(t, out key);
            return key;
        }

        // TicketItemLine.Save
        static void Linea(VentaService venta, TicketRowKey ticket, Action<TicketLineaRow> item)
        {
            // Defaults for every line: one unit, the whole commission to the manager, and 21% tax.
            // On the 30 of the standard sale that tax splits into a base of 24.79 and a tax of
            // 5.21, which is what the printed ticket shows.
            var l = new TicketLineaRow { TicketID = ticket.TicketID, Cantidad = 1, PorcComisionEmpPrincipal = 100, PorcImpuesto = 21, EmpleadoID = Admin.EmpleadoID };
            // The caller sets the product, service or voucher and the price before the row is
            // saved.
            item(l);
            TicketLineaRowKey key;
            venta.AddTicketLinea(l, out key);
        }

        // TicketItem.Close with the payments of Pago
        static void Cobrar(VentaService venta, TicketRowKey ticket, params TicketPagoRow[] pagos)
        {
            // The callers build payments without a ticket, so each one is tied to this ticket
            // here.
            foreach (var p in pagos)
                p.TicketID = ticket.TicketID;
            // The payments are stored before the close; an empty array still works, as with the
            // voucher session that totals 0.
            venta.ChangeTicketPayment(ticket, pagos.ToList());
            venta.CloseTicket(ticket, Admin, false);
        }

        /// <summary>
        /// Sells a product line of 10 paid with payment type 2 and a service line of 20 paid with
        /// type 4, then returns the closed ticket. The close shows these as 10 cash and 20 card.
        /// </summary>
        internal static TicketRowKey VenderProductoYServicio(VentaService venta, long producto, long servicio)
        {
            var ticket = NuevoTicket(venta, ClienteVarios);
            Linea(venta, ticket, l => { l.ProductoID = producto; l.Pvp = 10m; });
            Linea(venta, ticket, l => { l.ServicioID = servicio; l.Pvp = 20m; });
            Cobrar(venta, ticket, new TicketPagoRow { PagoTipoID = 2, Importe = 10m, Cambio = 0m }, new TicketPagoRow { PagoTipoID = 4, Importe = 20m, Cambio = 0m });
            return ticket;
        }

        [Fact]
        public void OpenSellInCashAndByCardAndCloseTheCashBox()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                // A register never opened yet reports empty stats.
                Assert.Equal(0, venta.GetCajaInfo(Caja).NumTicket);
                // Opens with a fund of 50; a second open of a register that is already open is
                // refused.
                venta.AbrirCaja(Caja, Admin, 50m);
                Assert.Throws<InvalidOperationException>(() => venta.AbrirCaja(Caja, Admin, 0m));

                var ticket = VenderProductoYServicio(venta, Producto(5), Servicio());

                var cerrado = venta.GetTicket(ticket);
                Assert.True(cerrado.Cerrado);
                Assert.Equal(30m, cerrado.Total);
                // The ticket gets its code when it closes.
                Assert.False(string.IsNullOrEmpty(cerrado.TicketCode));

                // CajaCierre: the counted cash matches, 40 are taken out and 20 stay.
                Assert.Equal(0m, venta.RecuentoCaja(Caja, 60m));
                // Expected cash is the 50 fund plus the 10 cash sale, which is 60. That matches
                // the count, so the difference is 0. With 20 left as the closing fund, the other
                // 40 leave the drawer as the single movement of -40 checked below.
                venta.CerrarCaja(Caja, Admin, 20m, 60m);

                var hist = venta.GetUltimoCajaHistorico(Caja);
                Assert.NotNull(hist.FechaCierre);
                Assert.Equal(10m, hist.TotalEfectivo);
                // The 20 paid by card counts in the sales but not in the cash expected.
                Assert.Equal(20m, hist.TotalTarjeta);
                Assert.Equal(30m, hist.TotalVentas);
                Assert.Equal(20m, hist.FondoCajaCierre);
                Assert.Equal(-40m, venta.GetCajaMovimientos(Caja, DateTime.Today, DateTime.Now).Single().Importe);
                // Once the register is closed, closing it again is refused.
                Assert.Throws<InvalidOperationException>(() => venta.CerrarCaja(Caja, Admin, 0m, 0m));
            }
        }

        [Fact]
        public void SecondCurrencyMovementsCountConvertedInTheCashExpected()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                // A fund of 0, so the expected cash is just the converted movements.
                venta.AbrirCaja(Caja, Admin, 0m);
                // CajaMovimientoViewModel with the second currency chosen: the amount is in that
                // currency and the factor of the day is stored with it.
                foreach (var mov in new[] { Tuple.Create(2, 100m, 2m), Tuple.Create(2, 40m, 4m), Tuple.Create(1, -20m, 2m) })
                {
                    CajaMovimientoRowKey key;
                    // Each tuple is the concept id, the amount in the second currency and the
                    // factor; the expected cash divides the amount by the factor.
                    venta.AddCajaMovimiento(new CajaMovimientoRow { CajaID = Caja.CajaID, CajaMovimientoConceptoID = mov.Item1, Importe = mov.Item2, FactorConversion = mov.Item3, Concepto = "Moneda", EmpleadoID = Admin.EmpleadoID, Fecha = DateTime.Now }, out key);
                }

                // 100 / 2 + 40 / 4 - 20 / 2 = 50 in the till's own currency.
                Assert.Equal(0m, venta.RecuentoCaja(Caja, 50m));
            }
        }

        [Fact]
        public void RefundOfASoldTicketGivesBackMoneyAndStock()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                venta.AbrirCaja(Caja, Admin, 0m);
                var producto = Producto(5);
                var original = VenderProductoYServicio(venta, producto, Servicio());
                // The sale of one unit has taken the stock from 5 to 4.
                Assert.Equal(4.0, new CatalogoService().GetProducto(new ProductoRowKey { ProductoID = producto }).Stock);

                // TicketManager.AddTicketRefund, then Pago with the copied payments.
                var refund = venta.AddTicketRefund(original, Admin, Caja);
                var abierto = venta.GetTicket(refund);
                Assert.Equal(original.TicketID, abierto.TicketOriginalID);
                // The refund opens with the original's payments copied at negated amounts, -10
                // cash and -20 card.
                Assert.Equal(new[] { -20m, -10m }, abierto.Pagos.Select(p => p.Importe).OrderBy(i => i));
                // The copied payments are saved unchanged before the refund is closed.
                venta.ChangeTicketPayment(refund, abierto.Pagos);
                venta.CloseTicket(refund, Admin, false);

                Assert.Equal(-30m, venta.GetTicket(refund).Total);
                Assert.Equal(5.0, new CatalogoService().GetProducto(new ProductoRowKey { ProductoID = producto }).Stock);
                var hist = venta.GetUltimoCajaHistorico(Caja);
                var info = venta.GetCajaInfo(Caja, hist.FechaInicio, DateTime.Now);
                // Sale and refund net out since the register opened: 30 - 30 = 0 in sales and 10 -
                // 10 = 0 in cash.
                Assert.Equal(0m, info.TotalVentas);
                Assert.Equal(0m, info.TotalEfectivo);
            }
        }

        [Fact]
        public void AVoucherSoldGivesSessionsAndOneIsUsed()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                var catalogo = new CatalogoService();
                venta.AbrirCaja(Caja, Admin, 0m);
                var servicio = Servicio();

                var bono = new BonoRow { Nombre = "Bono 5 cortes", Pvp = 80m, ImpuestoID = 1, DepartamentoID = 1, BonoPeriodoID = 4, Activo = true };
                BonoRowKey bonoKey;
                catalogo.AddBono(bono, out bonoKey);
                BonoLineaRowKey lineaKey;
                // One voucher line granting five sessions of the service.
                catalogo.AddServiciosBono(new BonoLineaRow { BonoID = bonoKey.BonoID, ServicioID1 = servicio, Cantidad1 = 5 }, out lineaKey);

                // A client of its own, starting at 0 points.
                var cliente = new ClienteRow { ClienteID = Guid.NewGuid(), Nombre = "Ana", Apellidos = "Ruiz", Activo = true, FechaCreacion = DateTime.Now, Puntos = 0 };
                ClienteRowKey clienteKey;
                venta.AddCliente(cliente, out clienteKey);

                // The points page (ConfigPuntosViewModel): conversion mode, one point per 10 of a
                // hair voucher, so the voucher of 80 earns the client 8 points.
                var comun = new CommonService();
                comun.Update("ParametroSistema", "valor", 1, "parametroSistemaID", (int)Parameters.PuntosModo);
                comun.Update("ParametroSistema", "valor", "10", "parametroSistemaID", (int)Parameters.ConversionPuntosBonoPelu);

                var compra = NuevoTicket(venta, clienteKey.ClienteID);
                Linea(venta, compra, l => { l.BonoID = bonoKey.BonoID; l.Pvp = 80m; });
                Cobrar(venta, compra, new TicketPagoRow { PagoTipoID = 2, Importe = 80m, Cambio = 0m });

                Assert.Equal(5, venta.GetServiciosPendientesByCliente(clienteKey.ClienteID).Single().NumUsosPendientes);
                Assert.Equal(8, venta.GetCliente(clienteKey).Puntos);

                // A session used on the next ticket: TicketItem.AddLinea finds the voucher row of
                // the service and the line takes it at 100% off.
                var sesion = venta.GetClienteServicioBonoByServicioAndCliente(servicio, clienteKey.ClienteID);
                var uso = NuevoTicket(venta, clienteKey.ClienteID);
                // A discount of 100 and the link to the client's voucher row put this line at 0
                // and use one session, so 5 becomes 4.
                Linea(venta, uso, l => { l.ServicioID = servicio; l.Pvp = 20m; l.Descuento = 100; l.ClienteServicioBonoID = sesion.ClienteServicioBonoID; });
                // No payments are given, because the ticket totals 0.
                Cobrar(venta, uso);

                Assert.Equal(0m, venta.GetTicket(uso).Total);
                Assert.Equal(4, venta.GetServiciosPendientesByCliente(clienteKey.ClienteID).Single().NumUsosPendientes);
                // HistoricoTicketViewModel refuses to refund the sale of a voucher with sessions used.
                Assert.True(venta.HasTicketUsedBond(compra));
            }
        }

        [Fact]
        public void AProductConsumptionLowersTheStock()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                var producto = Producto(10);

                // ConsumoProductoController.AddLinea
                var linea = new ConsumoProductoHistory { FechaHora = DateTime.Now, EmpleadoID = Admin.EmpleadoID, ProductoID = producto, Cantidad = 3 };
                ConsumoProductoRowKey key;
                venta.AddConsumoProducto(linea, out key);

                Assert.Equal(3, venta.GetConsumoProducto(key).Cantidad);
                // The stock of 10 less the 3 consumed leaves 7.
                Assert.Equal(7.0, new CatalogoService().GetProducto(new ProductoRowKey { ProductoID = producto }).Stock);
                // A row without date or employee is refused with ArgumentException.
                Assert.Throws<ArgumentException>(() => venta.AddConsumoProducto(new ConsumoProductoHistory { ProductoID = producto, Cantidad = 1 }, out key));
            }
        }
    }
}
