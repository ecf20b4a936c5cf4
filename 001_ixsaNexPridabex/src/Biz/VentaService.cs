/*
 * Records salon sales as tickets in the local database. A ticket row is inserted open and empty,
 * and lines, comments and payments are then added or removed as separate rows keyed by the
 * ticket's ID. Lines tied to a customer's bono raise or lower that bono's used count as they are
 * added or deleted. A refund copies a closed ticket into a new open ticket, with quantities and
 * payments negated. Changing the payments of a closed ticket compares the new payment list with
 * the stored one inside a transaction, posts balance and points movements for the customer and,
 * when the points or invitation share changes, recomputes lines, discounts and commissions before
 * saving; the change is then sent to the sales sync service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Biz.AppServices.SyncSales;

namespace ixsaNex.Pridabex.Biz
{
    public partial class VentaService : CommonService, IVenta
    {
        /// <summary>
        /// Inserts a new open ticket whose tax, total, general discount, invitation and points
        /// payment all start at zero, whatever the caller set. The caller's ID and code are
        /// discarded, and the returned key takes the ID the row holds after the insert.
        /// </summary>
        public void AddTicket(TicketRow ticket, out TicketRowKey ticketKey)
        {
            // A zero CajaID is rejected before anything is written.
            if (ticket.CajaID == 0)
            {
                throw new ArgumentException("La caja indicada no es válida");
            }
            ticketKey = new TicketRowKey();
            ticket.TicketID = (0);
            ticket.TicketCode = string.Empty;
            // Only an unset date is replaced with the current time, so a caller may supply its own
            // sale time.
            if (ticket.FechaHora == DateTime.MinValue)
            {
                ticket.FechaHora = DateTime.Now;
            }
            ticket.Cerrado = false;
            ticket.ImporteImpuesto = ticket.Total = 0;
            ticket.DescuentoGeneral = 0;
            ticket.Invitacion = 0;
            ticket.PagoPorPuntos = 0;

            TicketRowDAL.Insert(ticket);
            ticketKey.TicketID = ticket.TicketID;
        }

        /// <summary>
        /// Creates an open ticket that reverses a closed one. It keeps the same customer and
        /// general discount. Every line is copied with quantity and bonus negated, while price,
        /// discount, tax rate, cost and commission rate are kept. Every payment is copied with its
        /// amount negated. For example, an original line of Cantidad 2 and a payment of 30 become
        /// Cantidad -2 and -30. Totals stay at zero here, and the new ticket's key is returned.
        /// </summary>
        public TicketRowKey AddTicketRefund(TicketRowKey originalTicketKey, EmpleadoRowKey emplKey, CajaRowKey cajaKey)
        {
            if (cajaKey == null || cajaKey.CajaID == 0)
            {
                throw new ArgumentException("La caja indicada no es válida");
            }
            if (emplKey == null)
            {
                throw new ArgumentNullException("Empleado no indicado");
            }

            TicketRowKey result = null;
            // The original is read before the transaction opens; if it is not closed an
            // ApplicationException is thrown and nothing is inserted.
            var originalTicket = GetTicket(originalTicketKey);

            if (!originalTicket.Cerrado)
            {
                throw new System.ApplicationException("El Ticket original no está cerrado");
            }
            // New ticket for the refund
            using (var ts = new TransactionScope(TransactionScopeOption.Required))
            {
                // Every insert from here to Complete shares one ambient transaction, so a failure
                // on any line or payment leaves no partial refund.
                var ticket = new TicketRow();
                ticket.ClienteID = originalTicket.ClienteID;
                ticket.TicketID = 0;
                ticket.CajaID = cajaKey.CajaID;
                ticket.EmpleadoID = emplKey.EmpleadoID;
                ticket.TicketOriginalID = originalTicketKey.TicketID;
                ticket.FechaHoraCreacion = ticket.FechaHora = DateTime.Now;
                ticket.ImporteImpuesto = ticket.Total = 0;
                ticket.PagoPorPuntos = ticket.Invitacion = 0;
                ticket.DescuentoGeneral = originalTicket.DescuentoGeneral;

                ticket.Cancelado = false;
                ticket.Cerrado = false;
                TicketRowDAL.Insert(ticket);
                result = new TicketRowKey { TicketID = ticket.TicketID };
                // Each new line points back to its source through TicketLineaOriginalID. The bono
                // link is copied, but because this inserts through the DAL directly rather than
                // through AddTicketLinea, the bono's used count is not changed here.
                foreach (var linea in originalTicket.Lineas)
                {
                    var tl = new TicketLineaRow
                    {
                        TicketID = ticket.TicketID,
                        TicketLineaOriginalID = linea.TicketLineaID,
                        ProductoID = linea.ProductoID,
                        ServicioID = linea.ServicioID,
                        BonoID = linea.BonoID,
                        Cantidad = -1 * linea.Cantidad,
                        Bonificacion = -1 * linea.Bonificacion,
                        Descuento = linea.Descuento,
                        Pvp = linea.Pvp,
                        EmpleadoID = linea.EmpleadoID,
                        EmpleadoSecundarioID = linea.EmpleadoSecundarioID,
                        TotalLineaOriginal = 0,
                        TotalLinea = 0,
                        TotalImpuesto = 0,
                        PorcComisionEmpPrincipal = linea.PorcComisionEmpPrincipal,
                        PorcImpuesto = linea.PorcImpuesto,
                        Coste = linea.Coste,
                        ClienteServicioBonoID = linea.ClienteServicioBonoID
                    };
                    TicketLineaRowDAL.Insert(tl);
                }
                // Payments
                foreach (var linea in originalTicket.Pagos)
                {
                    var tp = new TicketPagoRow
                    {
                        TicketID = ticket.TicketID,
                        PagoTipoID = linea.PagoTipoID,
                        Importe = -linea.Importe,
                        Cambio = 0
                    };

                    TicketPagoRowDAL.Insert(tp);
                }

                // Points and invitation amounts are kept in ticket fields rather than in Pagos, so
                // they are reversed as explicit payment rows of the Puntos and Invitacion types.
                if (originalTicket.PagoPorPuntos != 0)
                {
                    var tp = new TicketPagoRow
                    {
                        TicketID = ticket.TicketID,
                        PagoTipoID = (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Puntos,
                        Importe = -originalTicket.PagoPorPuntos,
                        Cambio = 0
                    };

                    TicketPagoRowDAL.Insert(tp);
                }

                if (originalTicket.Invitacion != 0)
                {
                    var tp = new TicketPagoRow
                    {
                        TicketID = ticket.TicketID,
                        PagoTipoID = (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Invitacion,
                        Importe = -originalTicket.Invitacion,
                        Cambio = 0
                    };

                    TicketPagoRowDAL.Insert(tp);
                }

                ts.Complete();
            }
            return result;
        }

        /// <summary>
        /// Deletes only the ticket row itself; this method issues no deletes for the ticket's
        /// lines, comments or payments.
        /// </summary>
        public void DeleteTicket(TicketRowKey ticketKey)
        {
            TicketRowDAL.Delete(ticketKey);
        }

        public void DeleteTicketComentario(TicketComentarioRowKey ticketComentarioKey)
        {
            TicketComentarioRowDAL.Delete(ticketComentarioKey);
        }

        /// <summary>
        /// Inserts the line and, when it uses a customer's bono, adds its Cantidad to the bono's
        /// used count, so a negative quantity lowers it. The insert and the bono update open no
        /// transaction of their own.
        /// </summary>
        public void AddTicketLinea(TicketLineaRow ticketLinea, out TicketLineaRowKey ticketLineaKey)
        {
            ticketLineaKey = new TicketLineaRowKey();
            TicketLineaRowDAL.Insert(ticketLinea);
            if (ticketLinea.ClienteServicioBonoID != null)
            {
                var row = new ClienteServicioBonoRow();
                ClienteServicioBonoRowDAL.Get(new ClienteServicioBonoRowKey { ClienteServicioBonoID = ticketLinea.ClienteServicioBonoID.Value }, row);
                row.NumUsosRealizados = row.NumUsosRealizados + ticketLinea.Cantidad;
                ClienteServicioBonoRowDAL.Update(row);
            }
            ticketLineaKey.TicketLineaID = ticketLinea.TicketLineaID;
        }

        public void AddTicketComentario(TicketComentarioRow ticketComentario, out TicketComentarioRowKey ticketComentarioKey)
        {
            ticketComentarioKey = new TicketComentarioRowKey();
            TicketComentarioRowDAL.Insert(ticketComentario);
            ticketComentarioKey.TicketComentarioID = ticketComentario.TicketComentarioID;
        }

        /// <summary>
        /// Loads a ticket with its lines and payments. Each line gets at most one related row
        /// loaded, checked in the order product, service, bono, so a line carrying several IDs only
        /// gets the first. TicketCompensado is set from SPs.HasTicketRectified.
        /// </summary>
        public Ticket GetTicket(TicketRowKey ticketKey)
        {
            var ticket = new Ticket();
            TicketRowDAL.Get(ticketKey, ticket);
            ticket.Lineas = SPs.GetTicketLineaByTicket(ticketKey.TicketID);
            foreach (TicketLinea tl in ticket.Lineas)
            {
                if (tl.ProductoID != null)
                {
                    var productoKey = new ProductoRowKey();
                    productoKey.ProductoID = tl.ProductoID.Value;
                    tl.Producto = new ProductoRow();
                    ProductoRowDAL.Get(productoKey, tl.Producto);
                }
                else if (tl.ServicioID != null)
                {
                    var servicioKey = new ServicioRowKey();
                    servicioKey.ServicioID = tl.ServicioID.Value;
                    tl.Servicio = new ServicioRow();
                    ServicioRowDAL.Get(servicioKey, tl.Servicio);
                }
                else if (tl.BonoID != null)
                {
                    var bonoKey = new BonoRowKey();
                    bonoKey.BonoID = tl.BonoID.Value;
                    tl.Bono = new BonoRow();
                    BonoRowDAL.Get(bonoKey, tl.Bono);
                }
            }
            ticket.Pagos = SPs.GetTicketPagoByTicket(ticketKey.TicketID);
            ticket.TicketCompensado = SPs.HasTicketRectified(ticketKey.TicketID);
            return ticket;
        }

        public void AddTicketPago(TicketPagoRow ticketPago, out TicketPagoRowKey ticketPagoKey)
        {
            ticketPagoKey = new TicketPagoRowKey();
            TicketPagoRowDAL.Insert(ticketPago);
            ticketPagoKey.TicketPagoID = ticketPago.TicketPagoID;
        }

        /// <summary>
        /// Removes a line after first deleting its comments and taking its quantity back off the
        /// customer's bono, the reverse of AddTicketLinea: a line of Cantidad 1 lowers
        /// NumUsosRealizados by 1.
        /// </summary>
        public void DeleteTicketLinea(TicketLineaRowKey ticketLineaKey)
        {
            var ticketLinea = new TicketLineaRow();
            // The line is read first because its ID and bono link are needed before the row is
            // gone.
            TicketLineaRowDAL.Get(ticketLineaKey, ticketLinea);
            // Borramos los comentarios asociados
            foreach (TicketComentarioRowKey ticketComentarioKey in SPs.GetTicketComentariosByTicketLineaID(ticketLinea.TicketLineaID).Select(comentario => new TicketComentarioRowKey { TicketComentarioID = comentario.TicketComentarioID }))
            {
                TicketComentarioRowDAL.Delete(ticketComentarioKey);
            }

            if (ticketLinea.ClienteServicioBonoID != null)
            {
                var cli_serv_bono = new ClienteServicioBonoRow();
                ClienteServicioBonoRowDAL.Get(new ClienteServicioBonoRowKey { ClienteServicioBonoID = ticketLinea.ClienteServicioBonoID.Value }, cli_serv_bono);
                cli_serv_bono.NumUsosRealizados = cli_serv_bono.NumUsosRealizados - ticketLinea.Cantidad;
                ClienteServicioBonoRowDAL.Update(cli_serv_bono);
            }

            TicketLineaRowDAL.Delete(ticketLineaKey);
        }

        public void DeleteTicketPago(TicketPagoRowKey ticketPagoKey)
        {
            TicketPagoRowDAL.Delete(ticketPagoKey);
        }

        /// <summary>
        /// Empties a customer's points by recording a movement of minus the current balance with no
        /// ticket; a null balance records nothing. Example: 120 points produce a movement of -120.
        /// </summary>
        public void ResetClientePuntos(ClienteRowKey clienteKey)
        {
            var clienteRow = new ClienteRow();
            ClienteRowDAL.Get(clienteKey, clienteRow);

            if (clienteRow.Puntos != null)
                InsertPointMovement(clienteRow, -clienteRow.Puntos.Value, null);
        }

        /// <summary>
        /// Replaces a ticket's payments with pagos. For an open ticket the stored payments are
        /// deleted and the new ones inserted. For a closed ticket the new list must sum to Total
        /// plus PagoPorPuntos plus Invitacion, e.g. 50 + 5 + 0 = 55, or an ArgumentException is
        /// thrown before any write; the lists are then compared by payment type and only the
        /// differences are applied.
        /// </summary>
        public void ChangeTicketPayment(TicketRowKey ticketKey, List<TicketPagoRow> pagos)
        {
            List<EmpleadoComisionData> comOriginal;
            var ticketRecibido = GetTicket(ticketKey);
            if (ticketRecibido.Cerrado)
            {
                //Se supone que ticket tiene lineas y pagos
                if (ticketRecibido.Cliente == null)
                {
                    // The customer is loaded when absent because the balance and points updates
                    // below read and write it.
                    ticketRecibido.Cliente = new Cliente();
                    ClienteRowDAL.Get(new ClienteRowKey { ClienteID = ticketRecibido.ClienteID }, ticketRecibido.Cliente);
                }
                var pagosTotal = pagos.Sum(ticketPagoRow => ticketPagoRow.Importe);
                if (ticketRecibido.Total + ticketRecibido.PagoPorPuntos + ticketRecibido.Invitacion != pagosTotal)
                {
                    throw new ArgumentException("pagos");
                }
                // The thirty-minute timeout covers the recomputation, the customer movements and
                // all payment writes, which commit together or not at all.
                using (var ts2 = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 30, 0)))
                {
                    var pagosToDel = new List<TicketPagoRow>();
                    var pagosToSave = new List<TicketPagoUpdateData>();
                    // A copy, so clearing ticketRecibido.Pagos further down does not lose the
                    // stored payments needed for the comparison.
                    var pagosIni = new List<TicketPagoRow>(ticketRecibido.Pagos);

                    // Points and invitation join the stored list as entries typed 6 and 3 with
                    // TicketPagoID 0. Because of that zero ID they are never deleted as rows
                    // below, and types 3 and 6 are also never updated or inserted as rows.
                    if (ticketRecibido.PagoPorPuntos != 0)
                    {
                        pagosIni.Add(new TicketPagoRow { PagoTipoID = (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Puntos, Importe = ticketRecibido.PagoPorPuntos });
                    }
                    if (ticketRecibido.Invitacion != 0)
                    {
                        pagosIni.Add(new TicketPagoRow { PagoTipoID = (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Invitacion, Importe = ticketRecibido.Invitacion });
                    }

                    // The ticket is recomputed only when the combined points and invitation amount
                    // differs between old and new payments. Points and commissions are captured
                    // from the current state first, lines are reprocessed, the new payments are
                    // applied with the discount check, and the earlier values go to
                    // ChangeTicketPayment_CheckPointToApply and
                    // ChangeTicketPayment_VerifyComissions before the ticket and its lines are
                    // saved.
                    if(pagosIni.Where(tp => tp.PagoTipoID == (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Puntos || tp.PagoTipoID == (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Invitacion).Sum(tp => tp.Importe) != pagos.Where(tp => tp.PagoTipoID == (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Puntos || tp.PagoTipoID == (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Invitacion).Sum(tp => tp.Importe))
                    {
                        var pointPrevCalculated = CalculatePointToApply(ticketRecibido);
                        comOriginal = new List<EmpleadoComisionData>();
                        ticketRecibido.Lineas.ForEach(tl => CalculoDeComisiones(comOriginal, tl));

                        CloseTicket_ProcessLines(ticketRecibido);
                        ticketRecibido.Pagos.Clear();
                        ticketRecibido.Pagos.AddRange(pagos);
                        CloseTicket_CheckPaymentWithDiscount(ticketRecibido);
                        ChangeTicketPayment_CheckPointToApply(ticketRecibido, pointPrevCalculated);
                        
                        ChangeTicketPayment_VerifyComissions(ticketRecibido, comOriginal);

                        TicketRowDAL.Update(ticketRecibido);
                        ticketRecibido.Lineas.ForEach(linea => TicketLineaRowDAL.Update(linea));
                    }
                    
                    // Each new payment is matched to the first remaining stored payment of the
                    // same type, which is then removed so it cannot match twice. A match with a
                    // different amount becomes an update, and a new payment with no match is
                    // queued in pagosToDel, whose rows are inserted below. Stored payments left in
                    // pagosIni are the dropped ones. Example: stored type A for 30 and type 1 for
                    // 25, new type A for 30 and type B for 25: A is unchanged, type 1 is dropped
                    // and type B is added.
                    foreach (TicketPagoRow pago in pagos)
                    {
                        TicketPagoRow pagoOriginal = pagosIni.Where(p => p.PagoTipoID == pago.PagoTipoID).FirstOrDefault();
                        if (pagoOriginal != null)
                        {
                            pagosIni.Remove(pagoOriginal);
                            if (pagoOriginal.Importe != pago.Importe)
                            {
                                pagosToSave.Add(new TicketPagoUpdateData { New = pago, Old = pagoOriginal });
                            }
                        }
                        else
                        {
                            pagosToDel.Add(pago);
                        }
                    }
                    // One point per unit of money, unless the points mode is money-to-points
                    // conversion, in which case the configured rate is used.
                    decimal conversionMoney = 1;
                    if (ParameterManager.GetParametro<PuntosModo>(Parameters.PuntosModo, true) == PuntosModo.ConversionDineroPuntos)
                        conversionMoney = ParameterManager.GetParametro<decimal>(Parameters.ConversionMonedas, true);

                    // Dropped payments. A balance payment of 20 records a movement of -20 and
                    // raises the balance by 20. A points payment of 8 at rate 1 inserts a movement
                    // of 8 points. Stored rows are then deleted.
                    foreach (TicketPagoRow pago in pagosIni)
                    {
                        switch (pago.PagoTipoID)
                        {
                            case 1:  // <summary>Saldo de cliente(Entra)</summary>
                                ClienteSaldoMovimientoRowDAL.Insert(new ClienteSaldoMovimientoRow
                                {
                                    ClienteID = ticketRecibido.ClienteID,
                                    Concepto = string.Format("Ticket Nº {0}", ticketRecibido.TicketCode),
                                    FechaHora = DateTime.Now,
                                    Importe = -pago.Importe,
                                    TicketID = ticketRecibido.TicketID
                                });
                                ticketRecibido.Cliente.Saldo = ticketRecibido.Cliente.Saldo + pago.Importe;
                                Update("Cliente", "saldo", ticketRecibido.Cliente.Saldo, "clienteID", ticketRecibido.Cliente.ClienteID);
                                break;
                            case 6:  // <summary>Puntos asociados a cliente(Entra)</summary>
                                    // When decimals are allowed, points are rounded to two places
                                    // with banker's rounding; otherwise they are floored, which
                                    // goes toward minus infinity, so -2.5 becomes -3.
                                    double points = Convert.ToDouble(pago.Importe * conversionMoney);
                                    if (ParameterManager.GetParametro<bool>(Parameters.PuntosPermiteDecimales, true))
                                    {
                                        points = Math.Round(points, 2, MidpointRounding.ToEven);
                                    }
                                    else
                                    {
                                        points = Math.Floor(points);
                                    }
                                    InsertPointMovement(ticketRecibido.Cliente, points, ticketRecibido);
                                break;
                        }
                        if (pago.TicketPagoID != 0)
                            DeleteTicketPago(new TicketPagoRowKey { TicketPagoID = pago.TicketPagoID });
                    }
                    // Changed payments apply only the difference Old minus New. A balance payment
                    // cut from 20 to 15 records a movement of -5 and raises the balance by 5; a
                    // points payment cut from 10 to 4 at rate 1 gives 6 points.
                    foreach (TicketPagoUpdateData data in pagosToSave)
                    {
                        switch (data.New.PagoTipoID)
                        {
                            case 1:  // <summary>Saldo de cliente(Entra)</summary>
                                ClienteSaldoMovimientoRowDAL.Insert(new ClienteSaldoMovimientoRow
                                {
                                    ClienteID = ticketRecibido.ClienteID,
                                    Concepto = string.Format("Ticket Nº {0}", ticketRecibido.TicketCode),
                                    FechaHora = DateTime.Now,
                                    Importe = -(data.Old.Importe - data.New.Importe),
                                    TicketID = ticketRecibido.TicketID
                                });
                                ticketRecibido.Cliente.Saldo = ticketRecibido.Cliente.Saldo + (data.Old.Importe - data.New.Importe);
                                Update("Cliente", "saldo", ticketRecibido.Cliente.Saldo, "clienteID", ticketRecibido.Cliente.ClienteID);
                                break;
                            case 6:  // <summary>Puntos asociados a cliente(Entra)</summary>
                                    double points = Convert.ToDouble((data.Old.Importe - data.New.Importe) * conversionMoney);
                                    if (ParameterManager.GetParametro<bool>(Parameters.PuntosPermiteDecimales, true))
                                    {
                                        points = Math.Round(points, 2, MidpointRounding.ToEven);
                                    }
                                    else
                                    {
                                        points = Math.Floor(points);
                                    }
                                    InsertPointMovement(ticketRecibido.Cliente, points, ticketRecibido);
                                break;
                        }
                        // Only types other than 3 and 6 are written back, and they keep the stored
                        // row's ID and ticket so the update hits the existing row.
                        if (data.Old.PagoTipoID != (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Invitacion && data.Old.PagoTipoID != (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Puntos)
                        {
                            data.New.TicketID = data.Old.TicketID;
                            data.New.TicketPagoID = data.Old.TicketPagoID;
                            TicketPagoRowDAL.Update(data.New);
                        }

                    }
                    // Payments with no stored match. A balance payment of 10 records a movement of
                    // 10 and lowers the balance by 10; a points payment records minus the ticket's
                    // PagoPorPuntos times the rate. Rows of types other than 3 and 6 are then
                    // inserted.
                    foreach (TicketPagoRow pago in pagosToDel)
                    {
                        switch (pago.PagoTipoID)
                        {
                            case 1:  // <summary>Saldo de cliente(Entra)</summary>
                                ClienteSaldoMovimientoRowDAL.Insert(new ClienteSaldoMovimientoRow
                                {
                                    ClienteID = ticketRecibido.ClienteID,
                                    Concepto = string.Format("Ticket Nº {0}", ticketRecibido.TicketCode),
                                    FechaHora = DateTime.Now,
                                    Importe = pago.Importe,
                                    TicketID = ticketRecibido.TicketID
                                });
                                ticketRecibido.Cliente.Saldo = ticketRecibido.Cliente.Saldo - pago.Importe;
                                Update("Cliente", "saldo", ticketRecibido.Cliente.Saldo, "clienteID", ticketRecibido.Cliente.ClienteID);
                                break;
                            case 6:  // <summary>Puntos asociados a cliente(Entra)</summary>
                                    double points = -1 * Convert.ToDouble(ticketRecibido.PagoPorPuntos * conversionMoney);
                                    if (ParameterManager.GetParametro<bool>(Parameters.PuntosPermiteDecimales, true))
                                    {
                                        points = Math.Round(points, 2, MidpointRounding.ToEven);
                                    }
                                    else
                                    {
                                        points = Math.Floor(points);
                                    }
                                    InsertPointMovement(ticketRecibido.Cliente, points, ticketRecibido);
                                break;
                        }

                        if (pago.PagoTipoID != (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Invitacion && pago.PagoTipoID != (int)ixsaNex.Pridabex.Data.Entities.PagoTipo.Puntos)
                        {
                            TicketPagoRowDAL.Insert(pago);
                        }

                    }

                    // VerifyCustomerPoint runs after every points movement for this change, still
                    // inside the same transaction.
                    VerifyCustomerPoint(ticketRecibido.Cliente);

                    ts2.Complete();
                }
                // The sync call comes only after the transaction has committed, so if it throws,
                // the payment change stays saved.
                SyncSalesService.Instance.ReceiptChangePayments(ticketRecibido.TicketID, ticketRecibido.FechaHora);
            }
            else
            {
                // For an open ticket there is no balance or points effect: stored payments are
                // replaced wholesale, each new one taking this ticket's ID.
                using (var ts = new TransactionScope(TransactionScopeOption.Required))
                {
                    foreach (TicketPagoRowKey entry in SPs.GetTicketPagoByTicket(ticketKey.TicketID).Select(tpr => new TicketPagoRowKey { TicketPagoID = tpr.TicketPagoID }))
                    {
                        DeleteTicketPago(entry);
                    }
                    foreach (TicketPagoRow pago in pagos)
                    {
                        pago.TicketID = ticketRecibido.TicketID;
                        AddTicketPago(pago, out _);
                    }
                    ts.Complete();
                }
            }
        }

        /// <summary>
        /// Adds at most one commission entry for the line's main employee, whose rates are loaded
        /// even when no entry results. Product lines need Producto already loaded, as GetTicket
        /// does. Service lines go to CalculoDeComisiones_Servicio, and other lines add nothing.
        /// </summary>
        private void CalculoDeComisiones(List<EmpleadoComisionData> data, TicketLinea linea)
        {
            var emplKey = new EmpleadoRowKey { EmpleadoID = linea.EmpleadoID };
            var empleado = new Empleado();
            EmpleadoRowDAL.Get(emplKey, empleado);
            empleado.Comisiones = SPs.GetEmpleadoComisionByEmpleado(emplKey.EmpleadoID);
            var importeTicket = CalculoDeComisiones_GetBaseCalculo(linea);
            double? perc = null;
            if (linea.ProductoID != null)
            {

                // A product with ActivarComision uses its own rate. Otherwise the employee's rates
                // are scanned: a positive rate for the product's department wins at once, and a
                // row with no department acts as a fallback, where the last such row seen before a
                // match applies, even if its PorcProducto is null.
                if (linea.Producto.ActivarComision)
                {
                    perc = linea.Producto.Comision;
                }
                else
                {
                    foreach (EmpleadoComisionRow tmp in empleado.Comisiones)
                    {
                        if (linea.Producto.DepartamentoID == tmp.DepartamentoID && (tmp.PorcProducto ?? 0) > 0)
                        {
                            perc = tmp.PorcProducto;
                            break;
                        }
                        if (tmp.DepartamentoID == null)
                        {
                            perc = tmp.PorcProducto;
                        }
                    }
                }

                if (perc != null)
                {
                    // The amount is rounded to two places with banker's rounding, and the base is
                    // kept with it. Example: a base of 33.30 at 7 percent gives 2.331, stored as
                    // 2.33.
                    data.Add(new EmpleadoComisionData
                    {
                        EmpleadoID = empleado.EmpleadoID,
                        Importe = Decimal.Round(importeTicket * Convert.ToDecimal(perc.Value / 100), 2, MidpointRounding.ToEven),
                        BaseCalculo = importeTicket
                    });
                }
            }
            else if (linea.ServicioID != null)
            {
                CalculoDeComisiones_Servicio(data, linea, importeTicket, empleado);
            }
        }
    }
}
