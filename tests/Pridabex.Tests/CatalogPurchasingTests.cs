/*
 * Exercises the catalogue, supplier purchasing, quote and invoice services end to end. Each test
 * runs inside a using block over TestDatabase, so it starts from a fresh database. The static
 * helpers Producto, Servicio and TicketCerrado build rows with fixed prices and fixed tax,
 * department and brand ids, insert them through CatalogoService or VentaService, and return the
 * generated key for later calls to use. Tests that sell call AbrirCaja on the shared Caja with the
 * Admin employee before adding tickets. The invoice tests close each ticket before passing its key
 * to AddFactura.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Xunit;

namespace Pridabex.Tests
{
    // Productos, Servicios, Proveedores, Pedidos, Entregas, Presupuestos and Facturas of 003,
    // through the Biz services with the rows and calls their screens make (ProductoController,
    // ServicioController, PedidoItem, PedidoEntradaItem, PresupuestoItem, TicketManager,
    // FacturaItem), on a fresh database.
    public class CatalogPurchasingTests
    {
        /// <summary>
        /// Employee key passed as the acting user to AbrirCaja, PresupuestoToTicket, CloseTicket
        /// and AddFactura, and stored as EmpleadoID on tickets, ticket lines and quotes.
        /// </summary>
        static readonly EmpleadoRowKey Admin = new EmpleadoRowKey { EmpleadoID = new Guid("825011d8-e8c7-4615-b270-dfb450c9782b") };
        /// <summary>
        /// Till 1 is opened with AbrirCaja before any ticket, and its id is written as CajaID on
        /// every TicketRow these tests build.
        /// </summary>
        static readonly CajaRowKey Caja = new CajaRowKey { CajaID = 1 };
        /// <summary>
        /// Brand id put on every product that Producto inserts.
        /// </summary>
        static readonly Guid Marca = new Guid("330a3421-67e5-4ffa-aa91-1dadb5ef1108");

        /// <summary>
        /// Inserts an active product with Pvp 10, Coste 4 and the given opening stock, and returns
        /// the ProductoID that AddProducto hands back through its out key; the purchasing test
        /// starts at 5 and expects 8 after a 3-unit delivery.
        /// </summary>
        static long Producto(string nombre, double stock)
        {
            var p = new ProductoRow { Nombre = nombre, Pvp = 10m, Coste = 4m, PvpMin = 0m, PvpMax = 0m, ImpuestoVentaID = 1, ImpuestoCompraID = 1, DepartamentoID = 1, Stock = stock, Activo = true, MarcaID = Marca };
            ProductoRowKey key;
            new CatalogoService().AddProducto(p, out key);
            return key.ProductoID;
        }

        /// <summary>
        /// Inserts an active service priced at 20 and returns the ServicioID from AddServicio's out
        /// key; ticket and quote lines refer to the service by that id.
        /// </summary>
        static long Servicio(string nombre)
        {
            var s = new ServicioRow { Nombre = nombre, Pvp = 20m, PvpMin = 0m, PvpMax = 0m, ImpuestoID = 1, DepartamentoID = 1, Activo = true };
            ServicioRowKey key;
            new CatalogoService().AddServicio(s, out key);
            return key.ServicioID;
        }

        // TicketItem.Save, one line of the service, closed with cash.
        static TicketRowKey TicketCerrado(VentaService venta, Guid cliente, long servicio, decimal pvp)
        {
            // The till must already be open through AbrirCaja; the ticket is tied to that till and
            // to the client passed in.
            var t = new TicketRow { CajaID = Caja.CajaID, ClienteID = cliente, EmpleadoID = Admin.EmpleadoID, FechaHora = DateTime.Now, FechaHoraCreacion = DateTime.Now };
            TicketRowKey key;
            venta.AddTicket(t, out key);
            TicketLineaRowKey linea;
            venta.AddTicketLinea(new TicketLineaRow { TicketID = key.TicketID, ServicioID = servicio, Cantidad = 1, Pvp = pvp, PorcImpuesto = 21, PorcComisionEmpPrincipal = 100, EmpleadoID = Admin.EmpleadoID }, out linea);
            // One cash payment (PagoTipoID 2) for exactly pvp with no change, so the payment
            // matches the single line's total before CloseTicket.
            venta.ChangeTicketPayment(key, new List<TicketPagoRow> { new TicketPagoRow { TicketID = key.TicketID, PagoTipoID = 2, Importe = pvp, Cambio = 0m } });
            // The key is returned after closing, so the caller can invoice the ticket and read
            // back its FacturaID.
            venta.CloseTicket(key, Admin, false);
            return key;
        }

        [Fact]
        public void ANewProductAndANewServiceAreFoundByTheirScreensSearch()
        {
            // Each test wraps its calls in a TestDatabase scope, so rows from one test are not
            // seen by another.
            using (new TestDatabase())
            {
                var catalogo = new CatalogoService();
                // Two products and two services whose names start differently, so a leading
                // fragment of a name matches exactly one of each.
                var producto = Producto("TINTE RUBIO", 2);
                Producto("CHAMPU", 2);
                var servicio = Servicio("MECHAS");
                Servicio("CORTE");

                // ProductoController.OnExecSearch and ServicioController.OnExecSearch with the name typed.
                Assert.Equal(producto, catalogo.SearchProducto(0, null, "TIN", null, null, null, null, null, null).Single().ProductoID);
                Assert.Equal(servicio, catalogo.SearchServicio(0, "MEC", null, null, null, null, null).Single().ServicioID);
            }
        }

        [Fact]
        public void AProductAndAServiceSavedAgainKeepTheirSalesOrderEmpty()
        {
            using (new TestDatabase())
            {
                var catalogo = new CatalogoService();
                var productoKey = new ProductoRowKey { ProductoID = Producto("TINTE RUBIO", 2) };
                var servicioKey = new ServicioRowKey { ServicioID = Servicio("MECHAS") };

                // A row read and written back unchanged: ordenVenta stays NULL, as Insert stored it.
                ixsaNex.Pridabex.DalCompact.ProductoRowDAL.Update(catalogo.GetProducto(productoKey));
                ixsaNex.Pridabex.DalCompact.ServicioRowDAL.Update(catalogo.GetServicio(servicioKey));
                Assert.Null(catalogo.GetProducto(productoKey).OrdenVenta);
                Assert.Null(catalogo.GetServicio(servicioKey).OrdenVenta);
            }
        }

        [Fact]
        public void ASupplierOrderSentReceivedAndAcceptedRaisesTheStock()
        {
            using (new TestDatabase())
            {
                var compra = new CompraService();
                var producto = Producto("LACA", 5);
                ProveedorRowKey proveedor;
                compra.AddProveedor(new ProveedorRow { Nombre = "DISTRIBUCIONES" }, out proveedor);
                // Tax 1 is the tax the product uses; its PorcIVA and PorcRE are copied onto both
                // the order lines and the delivery lines.
                var impuesto = new SistemaService().GetImpuesto(new ImpuestoRowKey { ImpuestoID = 1 });

                // PedidoItem.AddLinea, Send and Recepcion.
                var pedido = new PedidoProveedor { ProveedorID = proveedor.ProveedorID, Fecha = DateTime.Now, Estado = 1, Lineas = new List<PedidoProveedorLineaRow>() };
                PedidoProveedorRowKey pedidoKey;
                // The order starts with Estado 1 and no lines; AddPedidoProveedor fills pedidoKey
                // with the new id, which the line and the reads below use.
                compra.AddPedidoProveedor(pedido, out pedidoKey);
                PedidoProveedorLineaRowKey lineaKey;
                // 3 units at cost 4 give SubTotal 12, which the test expects back as the sent
                // order's BaseImponible.
                compra.AddPedidoProveedorLinea(new PedidoProveedorLineaRow { PedidoProveedorID = pedidoKey.PedidoProveedorID, ProductoID = producto, Coste = 4m, PorcIva = impuesto.PorcIVA, PorcRE = impuesto.PorcRE, Cantidad = 3, SubTotal = 12m }, out lineaKey);
                // Send and Recepcion take the in-memory object, while the checks read the stored
                // order by key: Estado goes from 1 to 2 on send and from 2 to 3 on reception.
                compra.SendPedidoProveedor(pedido);
                var enviado = compra.GetPedidoProveedor(pedidoKey);
                Assert.Equal(2, enviado.Estado);
                Assert.Equal(12m, enviado.BaseImponible);
                compra.RecepcionPedidoProveedor(pedido);
                Assert.Equal(3, compra.GetPedidoProveedor(pedidoKey).Estado);

                // The delivery EntradaPedidoController opens with the order's lines (PedidoEntradaItem.AddLinea), then Acept.
                var entrada = new PedidoProveedorEntrada { ProveedorID = proveedor.ProveedorID, Fecha = DateTime.Today, Lineas = new List<PedidoProveedorEntradaLineaRow>() };
                PedidoProveedorEntradaRowKey entradaKey;
                // The delivery object passed in is expected to come back with Estado 1 once it is
                // stored.
                compra.AddPedidoProveedorEntrada(entrada, out entradaKey);
                Assert.Equal(1, entrada.Estado);
                // Delivery lines are copied from the order as read back after sending; here that
                // is the one line of 3 units.
                foreach (var linea in enviado.Lineas)
                {
                    PedidoProveedorEntradaLineaRowKey entradaLineaKey;
                    compra.AddPedidoProveedorEntradaLinea(new PedidoProveedorEntradaLineaRow { PedidoEntradaID = entradaKey.PedidoEntradaID, ProductoID = linea.ProductoID, Coste = 4m, PorcIva = impuesto.PorcIVA, PorcRE = impuesto.PorcRE, Cantidad = linea.Cantidad, SubTotal = 12m }, out entradaLineaKey);
                }
                // Accepting adds each line's quantity to stock, giving 5 + 3 = 8, and moves the
                // delivery to Estado 2.
                compra.AceptPedidoProveedorEntrada(entradaKey);

                Assert.Equal(8.0, new CatalogoService().GetProducto(new ProductoRowKey { ProductoID = producto }).Stock);
                Assert.Equal(2, compra.GetPedidoProveedorEntrada(entradaKey).Estado);
            }
        }

        [Fact]
        public void AnOrderWhoseLinesWereAllRemovedTakesTheNextLineItself()
        {
            using (new TestDatabase())
            {
                var producto = Producto("LACA", 5);
                ProveedorRowKey proveedor;
                new CompraService().AddProveedor(new ProveedorRow { Nombre = "DISTRIBUCIONES" }, out proveedor);

                // PedidoItem: a line added, removed, and another added to the same order.
                var pedido = new Pridabex.Windows.Source.PedidoItem(proveedor);
                // The first AddLinea creates the order through the screen item, so PedidoID is
                // only known after this call.
                pedido.AddLinea(producto, 3);
                var pedidoID = pedido.PedidoID;
                // Removing the only line leaves the order empty; the next AddLinea must reuse the
                // same PedidoID rather than start a new order.
                pedido.RemoveLinea(pedido.Lineas.Single().PedidoProveedorLineaID);
                pedido.AddLinea(producto, 2);

                Assert.Equal(pedidoID, pedido.PedidoID);
                // Read back from the database, the order holds only the second line, with 2 units.
                Assert.Equal(2, new CompraService().GetPedidoProveedor(new PedidoProveedorRowKey { PedidoProveedorID = pedidoID }).Lineas.Single().Cantidad);
            }
        }

        [Fact]
        public void AQuoteBecomesAnOpenTicketWithItsLines()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                // The till is opened first because PresupuestoToTicket takes a till to put the new
                // ticket on.
                venta.AbrirCaja(Caja, Admin, 0m);
                var servicio = Servicio("MECHAS");
                ClienteRowKey cliente;
                venta.AddCliente(new ClienteRow { Nombre = "ANA", Apellidos = "GARCIA", Activo = true, FechaCreacion = DateTime.Now }, out cliente);

                // PresupuestoItem.SavePresupuesto and PresupuestoItemLine.Save.
                PresupuestoRowKey presupuesto;
                venta.AddPresupuesto(new PresupuestoRow { Fecha = DateTime.Now, EmpleadoID = Admin.EmpleadoID, ClienteID = cliente.ClienteID }, out presupuesto);
                // AddPresupuesto is expected to assign a non-empty PresupuestoCode to the stored
                // quote.
                Assert.False(string.IsNullOrEmpty(venta.GetPresupuesto(presupuesto).PresupuestoCode));
                PresupuestoLineaRowKey linea;
                // 2 units at 20 give TotalLinea 40, and TotalImpuesto 6.94 is the 21% tax
                // contained in 40 (40 - 40/1.21 ≈ 6.94).
                venta.AddPresupuestoLinea(new PresupuestoLineaRow { PresupuestoID = presupuesto.PresupuestoID, ServicioID = servicio, Cantidad = 2, Pvp = 20m, PorcImpuesto = 21, TotalLinea = 40m, TotalImpuesto = 6.94m }, out linea);
                // PresupuestoItem.DescuentoGeneral
                new SistemaService().Update("Presupuesto", "DescuentoGeneral", 10d, "PresupuestoID", presupuesto.PresupuestoID);

                // PresupuestoToolCommands.CreateTicket through TicketManager.AddTicketFromPresupuesto.
                var ticketKey = venta.PresupuestoToTicket(presupuesto, Admin, Caja);

                // The ticket is expected to be open and to belong to the quote's client, with the
                // same service and quantity and the 10% general discount set on the quote; the
                // quote then points at the ticket through TicketID.
                var ticket = venta.GetTicket(ticketKey);
                Assert.False(ticket.Cerrado);
                Assert.Equal(cliente.ClienteID, ticket.ClienteID);
                Assert.Equal(new long?[] { servicio }, ticket.Lineas.Select(l => l.ServicioID));
                Assert.Equal(2, ticket.Lineas.Single().Cantidad);
                Assert.Equal(10d, ticket.DescuentoGeneral);
                Assert.Equal(ticketKey.TicketID, venta.GetPresupuesto(presupuesto).TicketID);
            }
        }

        [Fact]
        public void AnInvoiceOfATicketWithALineGivenAwayWhollyFreeIsMade()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                venta.AbrirCaja(Caja, Admin, 0m);
                var servicio = Servicio("CORTE");
                ClienteRowKey cliente;
                venta.AddCliente(new ClienteRow { Nombre = "ANA", Apellidos = "GARCIA", Nif = "12345678Z", Domicilio = "MAYOR 1", Cp = "28001", Poblacion = "MADRID", Provincia = "MADRID", Activo = true, FechaCreacion = DateTime.Now }, out cliente);
                var t = new TicketRow { CajaID = Caja.CajaID, ClienteID = cliente.ClienteID, EmpleadoID = Admin.EmpleadoID, FechaHora = DateTime.Now, FechaHoraCreacion = DateTime.Now };
                TicketRowKey key;
                venta.AddTicket(t, out key);
                TicketLineaRowKey linea;
                // A normal line of one unit at 20.
                venta.AddTicketLinea(new TicketLineaRow { TicketID = key.TicketID, ServicioID = servicio, Cantidad = 1, Pvp = 20m, PorcImpuesto = 21, PorcComisionEmpPrincipal = 100, EmpleadoID = Admin.EmpleadoID }, out linea);
                // The second unit is given away: all of its units are bonified.
                venta.AddTicketLinea(new TicketLineaRow { TicketID = key.TicketID, ServicioID = servicio, Cantidad = 1, Bonificacion = 1, Pvp = 20m, PorcImpuesto = 21, PorcComisionEmpPrincipal = 100, EmpleadoID = Admin.EmpleadoID }, out linea);
                // Cash of 20 covers only the paid line, because the bonified line costs nothing.
                venta.ChangeTicketPayment(key, new List<TicketPagoRow> { new TicketPagoRow { TicketID = key.TicketID, PagoTipoID = 2, Importe = 20m, Cambio = 0m } });
                venta.CloseTicket(key, Admin, false);

                // Invoices the closed ticket; the expected Total of 20 means the fully bonified
                // line adds nothing to the invoice.
                var factura = venta.AddFactura(new List<TicketRowKey> { key }, Admin, DateTime.Now);

                Assert.Equal(20m, venta.GetFactura(factura).Total);
            }
        }

        [Fact]
        public void AnInvoiceOfTwoTicketsAddsTheirTotalsAndTakesEachTicketOnce()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                venta.AbrirCaja(Caja, Admin, 0m);
                var servicio = Servicio("CORTE");
                ClienteRowKey cliente;
                venta.AddCliente(new ClienteRow { Nombre = "ANA", Apellidos = "GARCIA", Nif = "12345678Z", Domicilio = "MAYOR 1", Cp = "28001", Poblacion = "MADRID", Provincia = "MADRID", Activo = true, FechaCreacion = DateTime.Now }, out cliente);
                // Two closed tickets for the same client, at 20 and 15.50.
                var uno = TicketCerrado(venta, cliente.ClienteID, servicio, 20m);
                var dos = TicketCerrado(venta, cliente.ClienteID, servicio, 15.50m);

                // FacturaItem.Guardar with the two tickets checked.
                var factura = venta.AddFactura(new List<TicketRowKey> { uno, dos }, Admin, DateTime.Now);

                // Total is the sum 20 + 15.50 = 35.50, and the first ticket now carries the new
                // FacturaID.
                Assert.Equal(35.50m, venta.GetFactura(factura).Total);
                Assert.Equal(factura.FacturaID, venta.GetTicket(uno).FacturaID);
                // A ticket that is already on an invoice must be refused with
                // InvalidOperationException when it is invoiced again.
                Assert.Throws<InvalidOperationException>(() => venta.AddFactura(new List<TicketRowKey> { dos }, Admin, DateTime.Now));
            }
        }
    }
}
