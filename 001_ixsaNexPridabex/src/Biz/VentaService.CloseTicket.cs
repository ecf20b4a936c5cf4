/*
 * Closes sales receipts in one transaction, and gives the till simple client, photo, product-use
 * and cash-movement operations. CloseTicket loads the receipt, its client and the closing
 * employee. Inside a 30-minute TransactionScope it processes the lines, then either cancels the
 * receipt or gives it a code and runs payments, commissions, voucher sessions, stock, points and
 * refund steps in a fixed order. It then marks the receipt closed and writes the receipt and every
 * line. Receipt sync runs only after the scope ends. The commission helpers work out a base per
 * line from two parameters and split it between a primary and a secondary employee.
 */
using ixsaNex.Pridabex.Biz.AppServices.SyncSales;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;

namespace ixsaNex.Pridabex.Biz
{
    public partial class VentaService : CommonService, IVenta
    {
        #region calculo de comisiones
        /// <summary>
        /// Returns the amount a line's commission percentages apply to. ComisionarIva decides
        /// whether tax stays in the base, and ComisionarDescInviPagopuntos decides whether the base
        /// starts from TotalLineaOriginal or TotalLinea. Both settings are read on every call.
        /// </summary>
        private decimal CalculoDeComisiones_GetBaseCalculo(TicketLinea linea)
        {
            decimal CalculoBase = 0;
            bool ComisionarIva = Biz.ParameterManager.GetParametro<bool>(Parameters.ComisionarIva, true);
            bool ComisionarDescInvitPagopuntos = Biz.ParameterManager.GetParametro<bool>(Parameters.ComisionarDescInviPagopuntos, true);
            if (ComisionarIva)
            {
                //Ventas con cliente del bono, base es siempre el original
                if (linea.ClienteServicioBonoID.HasValue)
                {
                    // For a line tied to a client voucher session, the base is list price times
                    // quantity and ignores the line totals. For example, Pvp 20 and Cantidad 2
                    // give 40.
                    CalculoBase = linea.Pvp * Convert.ToDecimal(linea.Cantidad);
                }
                else
                {
                    CalculoBase = ComisionarDescInvitPagopuntos ? linea.TotalLineaOriginal : linea.TotalLinea;
                }
            }
            else
            {
                decimal IVA = 0;
                var iva = new ImpuestoRow();
                ImpuestoRowKey impuestoKey = null;
                //Usar la parametrización del producto o servicio para saber los impuestos
                if (linea.ProductoID.HasValue)
                {
                    // Product, service and voucher are checked in that order, so when more than
                    // one ID is set, the last match decides the tax row.
                    impuestoKey = new ImpuestoRowKey() { ImpuestoID = linea.Producto.ImpuestoVentaID };
                }
                if (linea.ServicioID.HasValue)
                {
                    impuestoKey = new ImpuestoRowKey() { ImpuestoID = linea.Servicio.ImpuestoID };
                }
                if (linea.BonoID.HasValue)
                {
                    impuestoKey = new ImpuestoRowKey() { ImpuestoID = linea.Bono.ImpuestoID };
                }
                ImpuestoRowDAL.Get(impuestoKey, iva);

                //Ventas con cliente del bono, base es siempre el original
                if (linea.ClienteServicioBonoID.HasValue)
                {
                    // Takes the tax out of a tax-inclusive amount as P/(100+P). For example, Pvp
                    // 30, Cantidad 1 and PorcIVA 21 give 30×21/121 = 5.206, rounded to 5.21. That
                    // tax is worked out from Pvp and subtracted from list price times quantity.
                    IVA = decimal.Round(linea.Pvp * Convert.ToDecimal(linea.Cantidad) * Convert.ToDecimal((iva.PorcIVA / (100 + iva.PorcIVA))), 2, System.MidpointRounding.ToEven);
                    CalculoBase = linea.Pvp * Convert.ToDecimal(linea.Cantidad) - IVA;
                }
                else
                {
                    // TotalSinIva still includes tax at this point; the base comes from
                    // subtracting IVA below. With the original total, tax is recomputed from it:
                    // 121 at 21% gives 21.00 and a base of 100. Otherwise the stored TotalImpuesto
                    // is used.
                    var TotalSinIva = ComisionarDescInvitPagopuntos ? linea.TotalLineaOriginal : linea.TotalLinea;
                    IVA = ComisionarDescInvitPagopuntos ? decimal.Round(linea.TotalLineaOriginal * Convert.ToDecimal(iva.PorcIVA / (100 + iva.PorcIVA)), 2, System.MidpointRounding.ToEven) : linea.TotalImpuesto;
                    CalculoBase = TotalSinIva - IVA;
                }
            }
            return CalculoBase;
        }

        /// <summary>
        /// Appends commission entries for a service line to data. A service-level rate
        /// (ActivarComision, where a null Comision counts as 0) applies to both employees.
        /// Otherwise the rate comes from the employee's own table: a row for the service's
        /// department wins and stops the loop, and a row with no department is used only if no
        /// department match follows. If no row applies, the rate stays null and no entry is added.
        /// </summary>
        private void CalculoDeComisiones_Servicio(List<EmpleadoComisionData> data, TicketLinea linea, decimal baseCalculo, Empleado empleado1)
        {
            //Calcular la comisión del empleado primario o único
            double? porcComEmpleado1 = null;
            double? porcComEmpleado2 = null;
            if (linea.Servicio.ActivarComision)
            {
                porcComEmpleado2 = linea.Servicio.Comision ?? 0;
                porcComEmpleado1 = porcComEmpleado2;
            }
            else
            {
                foreach (var comEmps in empleado1.Comisiones)
                {
                    if (linea.Servicio.DepartamentoID == comEmps.DepartamentoID)
                    {
                        porcComEmpleado1 = comEmps.PorcServicio;
                        break;
                    }

                    if (comEmps.DepartamentoID == null)
                    {
                        porcComEmpleado1 = comEmps.PorcServicio;
                    }
                }
            }

            // TagServicioCompuestoComision1 is the primary employee's share of the base, in
            // percent. A share of 100 or more, or no secondary employee, sends the whole base to
            // the primary employee.
            if (linea.Servicio.TagServicioCompuestoComision1 < 100)
            {
                //Si el criterio de reparto no es al 100%, ver si hay un empleado secundario
                if (linea.EmpleadoSecundarioID.HasValue)
                {
                    double? porcComEmpleado2_LocaTemp = null;
                    // porcComEmpleado2 has a value only when the service rate is active. Otherwise
                    // the secondary employee's own table is loaded and searched with the same
                    // department-then-default rule.
                    if (porcComEmpleado2.HasValue)
                    {
                        porcComEmpleado2_LocaTemp = porcComEmpleado2;
                    }
                    else
                    {
                        //Si no se informa de la comisión para el empleado secundario, se toma la suya
                        var emp2Key = new EmpleadoRowKey { EmpleadoID = linea.EmpleadoSecundarioID.Value };
                        var empleado2 = new Empleado();
                        EmpleadoRowDAL.Get(emp2Key, empleado2);
                        empleado2.Comisiones = SPs.GetEmpleadoComisionByEmpleado(emp2Key.EmpleadoID);

                        foreach (var comEmps in empleado2.Comisiones)
                        {
                            if (linea.Servicio.DepartamentoID == comEmps.DepartamentoID)
                            {
                                porcComEmpleado2_LocaTemp = comEmps.PorcServicio;
                                break;
                            }

                            if (comEmps.DepartamentoID == null)
                            {
                                porcComEmpleado2_LocaTemp = comEmps.PorcServicio;
                            }
                        }
                    }

                    //Calcular y agregar las comisiones, una para cada empleado

                    var importeE1 = decimal.Round(baseCalculo * Convert.ToDecimal(linea.Servicio.TagServicioCompuestoComision1 / 100), 2, System.MidpointRounding.ToEven);
                    //El importe de la comisión del empleado 2, es todo el criterio de reparto cubierto ya con la del 1
                    var importeE2 = baseCalculo - importeE1;
                    // Split example: base 100 and share 60 give importeE1 60.00 and importeE2 40.
                    // Rates of 10% and 5% then give 6.00 and 2.00. Each entry records the full
                    // base, not the share. An employee with no rate or a zero rate gets no entry
                    // here.
                    if (porcComEmpleado1.HasValue && porcComEmpleado1 > 0)
                    {
                        data.Add(new EmpleadoComisionData { EmpleadoID = empleado1.EmpleadoID, Importe = decimal.Round(importeE1 * Convert.ToDecimal(porcComEmpleado1 / 100), 2, System.MidpointRounding.ToEven), BaseCalculo = baseCalculo });
                    }
                    if (porcComEmpleado2_LocaTemp.HasValue && porcComEmpleado2_LocaTemp > 0)
                    {
                        data.Add(new EmpleadoComisionData { EmpleadoID = linea.EmpleadoSecundarioID.Value, Importe = decimal.Round(importeE2 * Convert.ToDecimal(porcComEmpleado2_LocaTemp / 100), 2, System.MidpointRounding.ToEven), BaseCalculo = baseCalculo });
                    }

                    // Returning here keeps the full-commission path below from adding a second
                    // entry for the primary employee.
                    return;
                }
            }

            //Comision completa para el empleado 1
            if (porcComEmpleado1.HasValue)
            {
                // Full commission: base 100 at 10% gives 10.00. Unlike the split path, a zero rate
                // still adds an entry, with an amount of 0.
                data.Add(new EmpleadoComisionData { EmpleadoID = empleado1.EmpleadoID, Importe = decimal.Round(baseCalculo * Convert.ToDecimal(porcComEmpleado1 / 100d), 2, System.MidpointRounding.ToEven), BaseCalculo = baseCalculo });
            }
        }
        #endregion

        public void CloseTicket(TicketRowKey ticketKey, EmpleadoRowKey empleadoKey, bool cancelado)
        {
            // The client is loaded into the ticket separately because the point steps and
            // VerifyCustomerPoint read ticket.Cliente.
            var ticket = this.GetTicket(ticketKey);

            ticket.Cliente = new Cliente();
            ClienteRowDAL.Get(new ClienteRowKey { ClienteID = ticket.ClienteID }, ticket.Cliente);

            // Usar empleado de cierre!!
            var empleado = new EmpleadoRow();
            EmpleadoRowDAL.Get(empleadoKey, empleado);
            // The employee closing the receipt is recorded from the key passed in, not from the
            // receipt's own data.
            ticket.EmpleadoCierreID = empleado.EmpleadoID;

            // Required joins an ambient transaction if one exists. Every write below is rolled
            // back unless Complete is reached, and any exception skips Complete.
            using (var t = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 30, 0)))
            {
                // The receipt's time is replaced by the moment it is closed.
                ticket.FechaHora = DateTime.Now;

                // Lines are processed on both the cancel path and the normal path.
                this.CloseTicket_ProcessLines(ticket);

                if (cancelado)
                {
                    this.CloseTicket_Cancel(ticket);
                }
                else
                {
                    string ticketCode;
                    // Refunds, which point to an original receipt, take their code from a separate
                    // sequence from normal sales.
                    if (ticket.TicketOriginalID.HasValue)
                    {
                        // Si es una devolución, código ticket rectificativo
                        SPs.GetNextTicketCodeCancelado(out ticketCode);
                    }
                    else
                    {
                        SPs.GetNextTicketCode(out ticketCode);
                    }

                    ticket.TicketCode = ticketCode;

                    //Registra los métodos de pago y en tarjetas de regalo, actualiza el saldo en origen
                    this.CloseTicket_ProcessPayments(ticket);

                    //Calcula y registra las comisiones de los empleados en el ticket
                    this.CloseTicket_ApplyComissions(ticket);

                    //Si hay bonos, actualizar las sesiones pendientes, los saldos del cliente y los puntos que den
                    this.CloseTicket_ApplyBonoSession(ticket);

                    this.CloseTicket_Stock(ticket);

                    this.CloseTicket_ApplyPoint(ticket);

                    //Verifica si se están devolviendo bonos y borra las sesiones pendientes no iniciadas
                    this.CloseTicket_Refund_CheckBond(ticket);

                    //En devoluciones, confirma si se están devolviendo una sesión pendiente para devolver el dinero al cliente
                    this.CloseTicket_Refund_CheckBondSession(ticket);

                    //Añade comentarios de devolución
                    this.CloseTicket_Refund_ApplyComments(ticket);

                    // Runs last so it sees the points added or removed by the earlier steps.
                    this.VerifyCustomerPoint(ticket.Cliente);
                }

                // The receipt and every line are written only after all steps, so any changes
                // those steps made to the in-memory lines are saved.
                ticket.Cerrado = true;
                TicketRowDAL.Update(ticket);

                ticket.Lineas.ForEach(delegate(TicketLinea linea)
                {
                    TicketLineaRowDAL.Update(linea);
                });

                t.Complete();
            }

            // Sync runs after the scope is disposed, outside the transaction. It is not reached if
            // closing throws.
            AppServices.SyncSales.SyncSalesService.Instance.SyncReceipts();
        }

        #region Utilización de productos en el salón

        /// <summary>
        /// Records a product used in the salon and lowers its stock. An empty EmpleadoID is
        /// rejected before anything is written.
        /// </summary>
        public void AddConsumoProducto(ConsumoProductoHistory consumoProducto, out ConsumoProductoRowKey consumoProductoRowKey)
        {
            if (consumoProducto.EmpleadoID == Guid.Empty)
            {
                throw new ArgumentException();
            }

            ProductoRowKey productoKey = new ProductoRowKey();
            ProductoRow row = new ProductoRow();
            productoKey.ProductoID = consumoProducto.ProductoID;
            // The new stock is the value just read minus the amount used. For example, stock 10
            // and Cantidad 3 write 7.
            ProductoRowDAL.Get(productoKey, row);

            //Descontar del stock
            Update("Producto", "stock", row.Stock - consumoProducto.Cantidad, "productoID", productoKey.ProductoID);

            ConsumoProductoRow consumoProductoRow = new ConsumoProductoRow
                                                        {
                                                            ProductoID = consumoProducto.ProductoID,
                                                            EmpleadoID = consumoProducto.EmpleadoID,
                                                            ConsumoProductoID = consumoProducto.ConsumoProductoID,
                                                            Cantidad = consumoProducto.Cantidad,
                                                            FechaHora = consumoProducto.FechaHora
                                                        };

            ConsumoProductoRowDAL.Insert(consumoProductoRow);
            // The key is taken from the row after Insert returns.
            consumoProductoRowKey = new ConsumoProductoRowKey { ConsumoProductoID = consumoProductoRow.ConsumoProductoID };
        }
        #endregion

        #region Clientes
        /// <summary>
        /// Inserts a client. The duplicate-code check runs only when Codigo is non-empty, so any
        /// number of clients can have no code.
        /// </summary>
        public void AddCliente(ClienteRow cliente, out ClienteRowKey clienteKey)
        {
            clienteKey = new ClienteRowKey();

            if (!string.IsNullOrEmpty(cliente.Codigo))
            {
                if (SPs.SearchClienteByCode(cliente.Codigo).Count > 0)
                {
                    throw new DuplicateCodeException();
                }
            }

            // An ID supplied by the caller is kept. Only an empty Guid is replaced with a new one,
            // and the returned key carries whichever ID is inserted.
            if (cliente.ClienteID == Guid.Empty)
            {
                cliente.ClienteID = Guid.NewGuid();
            }
            clienteKey.ClienteID = cliente.ClienteID;

            ClienteRowDAL.Insert(cliente);
        }

        public Cliente GetCliente(ClienteRowKey clienteKey)
        {
            var cliente = new Cliente();

            ClienteRowDAL.Get(clienteKey, cliente);

            // Foto holds the most recent photo, or null when the client has none.
            var ultimaFoto = SPs.GetLastClienteFoto(clienteKey.ClienteID);
            cliente.Foto = ultimaFoto != null ? ultimaFoto.Foto : null;

            return cliente;
        }

        public List<ClienteSearchResult> SearchCliente(string nombre, string apellidos, string telefonoFijo, string telefonoMovil, string nif, string codigo, string puntuacion, int procedencia, bool? activos, int page, int itemCount)
        {
            // A '%' is appended to each filter for a prefix match: "Gar" becomes "Gar%", and a
            // null filter becomes "%", which matches anything.
            nombre += '%';
            apellidos += '%';
            telefonoFijo += '%';
            telefonoMovil += '%';
            nif += '%';
            codigo += '%';
            puntuacion += '%';

            // The stored procedure takes nif before the phone numbers, so its argument order
            // differs from this method's.
            return SPs.SearchCliente(nombre, apellidos, nif, telefonoFijo, telefonoMovil, codigo, puntuacion, procedencia, activos, page, itemCount);
        }

        /// <summary>
        /// An all-digit term is first looked up as an exact client code. Each hit is then reloaded
        /// to fill the result, leaving Foto unset. If there are no code hits, or the term is
        /// non-numeric or empty, the term search runs with a trailing '%'. maxItems limits only
        /// that term search.
        /// </summary>
        public List<ClienteFotoSearchResult> SearchCliente(string term, int maxItems)
        {
            var resultado = new List<ClienteFotoSearchResult>();

            if (!String.IsNullOrEmpty(term))
            {
                //Comprobar si el texto buscado es númerico y si hay coincidencia exacta en codigos de cliente
                if (term.ToArray().All(c => Char.IsDigit(c)))
                {
                    List<ClienteSearchResult> clientes = SPs.SearchClienteByCode(term);
                    if (clientes.Count > 0)
                    {
                        foreach (var c in clientes)
                        {
                            var clienteFicha = new ClienteRow();
                            ClienteRowDAL.Get(new ClienteRowKey { ClienteID = c.ClienteID }, clienteFicha);

                            resultado.Add(new ClienteFotoSearchResult
                            {
                                ClienteID = clienteFicha.ClienteID,
                                Nombre = clienteFicha.Nombre,
                                Apellidos = clienteFicha.Apellidos,
                                TelefonoFijo = clienteFicha.TelefonoFijo,
                                TelefonoMovil = clienteFicha.TelefonoMovil,
                                Nif = clienteFicha.Nif,
                                Sexo = clienteFicha.Sexo
                            });
                        }
                    }
                }
            }
            //Si no hay resultados por código, buscar con todos los terminos
            if (resultado.Count == 0)
            {
                term = term + '%';
                resultado.AddRange(SPs.SearchClienteByTerm(term, maxItems));
            }

            return resultado;
        }

        public List<ClienteSearchResult> SearchClienteByCode(string codigo)
        {
            return SPs.SearchClienteByCode(codigo);
        }

        public List<ClienteFotoRow> GetClienteFotos(ClienteRowKey clienteKey)
        {
            return SPs.GetClienteFotos(clienteKey.ClienteID);
        }

        public ConsumoProductoRow GetConsumoProducto(ConsumoProductoRowKey consumoKey)
        {
            var consumo = new ConsumoProductoRow();
            Pridabex.DalCompact.ConsumoProductoRowDAL.Get(consumoKey, consumo);
            return consumo;
        }

        public void AddClienteFoto(ClienteFotoRow clienteFoto, out ClienteFotoRowKey clienteFotoKey)
        {
            clienteFotoKey = new ClienteFotoRowKey();
            ClienteFotoRowDAL.Insert(clienteFoto);
            clienteFotoKey.ClienteFotoID = clienteFoto.ClienteFotoID;
        }
        #endregion

        #region Cajas
        public CajaRow GetCaja(CajaRowKey cajaKey)
        {
            var caja = new CajaRow();
            // A null key is replaced by an empty key before the lookup.
            if (cajaKey == null)
            {
                cajaKey = new CajaRowKey();
            }

            CajaRowDAL.Get(cajaKey, caja);

            return caja;
        }

        public List<CajaRow> GetCajas()
        {
            var temp = new List<CajaRow>();
            CajaRowDAL.GetList(temp);
            // Only tills with Eliminado equal to 0 are returned.
            return temp.Where(item => item.Eliminado == 0).ToList();
        }

        /// <summary>
        /// An empty hddID returns the first till in list order. Otherwise the till whose SsID
        /// matches, ignoring case through ToLower, is returned, or null if none matches.
        /// </summary>
        public CajaRowKey GetCajaActual(string hddID)
        {
            var temp = new List<CajaRow>();
            CajaRowDAL.GetList(temp);
            foreach (var caja in temp)
            {
                if (string.IsNullOrEmpty(hddID))
                {
                    return new CajaRowKey { CajaID = caja.CajaID };
                }
                else
                {
                    if (!string.IsNullOrEmpty(caja.SsID) && caja.SsID.ToLower() == hddID.ToLower())
                    {
                        return new CajaRowKey { CajaID = caja.CajaID };
                    }
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// A null key passes null to the stored procedure. Each open receipt is then fully loaded
        /// through GetTicket, one load per receipt.
        /// </summary>
        public List<Ticket> GetOpenTickets(CajaRowKey cajaKey)
        {
            return (from tOpen in
                        (cajaKey == null ? SPs.GetOpenTickets(null) : SPs.GetOpenTickets(cajaKey.CajaID))
                    let tKey = new TicketRowKey { TicketID = tOpen.TicketID }
                    select this.GetTicket(tKey)).ToList();
        }

        /// <summary>
        /// The key is read from the row after Insert returns.
        /// </summary>
        public void AddCajaMovimiento(CajaMovimientoRow cajaMov, out CajaMovimientoRowKey cajaMovKey)
        {
            cajaMovKey = new CajaMovimientoRowKey();
            CajaMovimientoRowDAL.Insert(cajaMov);
            cajaMovKey.CajaMovimientoID = cajaMov.CajaMovimientoID;
        }
    }
}
