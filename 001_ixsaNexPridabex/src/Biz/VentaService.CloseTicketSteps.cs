/*
 * Settles the effects of closing a sales ticket on its lines, payments, stock, session packs,
 * employee commissions and loyalty points. Each step reads and changes the same Ticket object,
 * mostly its line totals, and writes straight to the database through row DAL classes,
 * stored-procedure calls and Update. The discount step rebuilds line totals from
 * TotalLineaOriginal whenever its discount is non-zero. The points and invitation step then scales
 * the current TotalLinea values further. If the discount step ran after it with a non-zero
 * discount, the payment-based reduction would be lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using System.Data.SqlClient;
using ixsaNex.Pridabex.DalCompact;

namespace ixsaNex.Pridabex.Biz
{
	public partial class VentaService :  CommonService, IVenta
	{
		/// <summary>
		/// With a non-zero discount, the header total is the original sum minus one rounded
		/// discount amount. Each line is discounted and rounded on its own, and whatever those
		/// roundings miss is taken off the last line. Example: three lines of 3.33 at 10% give a
		/// total of 9.99 − 1.00 = 8.99. Each line rounds to 3.00, so the sum is 9.00, and the last
		/// line becomes 2.99.
		/// </summary>
		private void CloseTicket_ApplyDiscount(Ticket ticket, double discount)
		{
			if (discount != 0)
			{
				var originalTotal = ticket.Lineas.Sum(tl => tl.TotalLineaOriginal);
				var discountImport = Math.Round(originalTotal * (decimal)discount / 100, 2, MidpointRounding.ToEven);
				ticket.Total = originalTotal - discountImport;

				decimal temptotal = 0;
				foreach (var l in ticket.Lineas)
				{
					l.TotalLinea = Math.Round(l.TotalLineaOriginal - (l.TotalLineaOriginal*(decimal)discount / 100), 2, MidpointRounding.ToEven);
					// Prices include tax, so the tax share is price × p / (p + 100); 121.00 at 21%
					// gives 21.00.
					l.TotalImpuesto = Math.Round(l.TotalLinea * (decimal)l.PorcImpuesto / ((decimal)l.PorcImpuesto + 100), 2, MidpointRounding.ToEven);
					temptotal += l.TotalLinea;
				}

				var restToApply = temptotal - ticket.Total;
				if (restToApply != 0)
				{
					var l = ticket.Lineas.LastOrDefault();
					if (l != null)
					{
						l.TotalLinea -= restToApply;
						l.TotalImpuesto = Math.Round(l.TotalLinea * (decimal)l.PorcImpuesto / ((decimal)l.PorcImpuesto + 100), 2, MidpointRounding.ToEven);
					}
				}
			}
			// Runs even when the discount is zero, so the header total and tax always equal the
			// sums over the lines.
			ticket.Total = ticket.Lineas.Sum(linea => linea.TotalLinea);
			ticket.ImporteImpuesto = ticket.Lineas.Sum(linea => linea.TotalImpuesto);
		}

		/// <summary>
		/// Marks the ticket cancelled in memory only and calls ResetCitasLinkTicket with its id.
		/// For every line that consumed a pack session, it gives back that line's Cantidad of uses.
		/// It also deletes every comment attached to each line.
		/// </summary>
		private void CloseTicket_Cancel(Ticket ticket)
		{
			ticket.Cancelado = true;
			SPs.ResetCitasLinkTicket(ticket.TicketID);

			// check bonds
			foreach (var linea in ticket.Lineas)
			{
				if (linea.ClienteServicioBonoID != null)
				{
					var r1 = new ClienteServicioBonoRowKey() { ClienteServicioBonoID = linea.ClienteServicioBonoID.Value };
					var r2 = GetClienteServicioBono(r1);
					// The new use count comes from the value read just before, so Cantidad is
					// subtracted from the stored NumUsosRealizados.
					this.Update("ClienteServicioBono", "numUsosRealizados", r2.NumUsosRealizados - linea.Cantidad, "clienteServicioBonoID", r2.ClienteServicioBonoID);
				}

				// Borramos los comentarios line
				foreach (TicketComentarioRowKey rtcRowKey in from comentario in SPs.GetTicketComentariosByTicketLineaID(linea.TicketLineaID) select new TicketComentarioRowKey() { TicketComentarioID = comentario.TicketComentarioID })
				{
					TicketComentarioRowDAL.Delete(rtcRowKey);
				}
			}
		}

		private void CloseTicket_ProcessPayments(Ticket ticket)
		{
			// Payments of type 1 are taken from the customer balance, and the movement records the
			// positive amount paid.
			decimal payBalance = ticket.Pagos.Where(tp => tp.PagoTipoID == (int)EnumPago.SaldoCliente).Sum(tp => tp.Importe);

			// adjust client balance
			if (payBalance != 0)
			{
				var cs = new ClienteSaldoMovimientoRow();
				cs.ClienteID     = ticket.ClienteID;
				cs.FechaHora     = DateTime.Now;
				cs.Importe       = payBalance;
				cs.Concepto      = string.Format("Ticket Nº {0}", ticket.TicketCode);
				cs.TicketID      = ticket.TicketID;

				// Realizamos los ajustes necesarios en el cliente
				Update("Cliente", "saldo", ticket.Cliente.Saldo - payBalance, "clienteID", ticket.Cliente.ClienteID);
				ticket.Cliente.Saldo -= cs.Importe;
				ClienteSaldoMovimientoRowDAL.Insert(cs);
			}

			// Client point adjust
			DescontarPuntosPagados(ticket.Cliente, ticket.Pagos.Where(tp => tp.PagoTipoID == (int)EnumPago.PuntosFidelidad).Sum(tp => tp.Importe), ticket);

			// Must run last, because it removes the type 6 payments that the sums above read.
			CloseTicket_CheckPaymentWithDiscount(ticket);
		}

		/// <summary>
		/// Takes off the client the points that paid decPoints, for a ticket or, with a null
		/// ticket, a balance top-up.
		/// </summary>
		internal void DescontarPuntosPagados(ClienteRow cliente, decimal decPoints, Ticket ticket)
		{
			if (decPoints != 0)
			{
				// Restamos los puntos del movimiento de puntos.
				var currencyvalue = ParameterManager.GetParametro<PuntosModo>(Parameters.PuntosModo, true) == PuntosModo.ConversionDineroPuntos
											? ParameterManager.GetParametro<decimal>(Parameters.ConversionMonedas, true)
											: 1;

				// Points spent are the amount × the conversion rate, or × 1 in other modes, then
				// negated. Floor runs before negation, so 5.25 at rate 10 gives 52.5, which floors
				// to −52 rather than −53.
				double addedpoint;
				if (!ParameterManager.GetParametro<bool>(Parameters.PuntosPermiteDecimales, true))
					addedpoint = -Math.Floor(Convert.ToDouble(decPoints)*(double) currencyvalue);
				else
					addedpoint = -Math.Round(Convert.ToDouble(decPoints)*(double) currencyvalue, 2, MidpointRounding.ToEven);

				InsertPointMovement(cliente, addedpoint, ticket);

			}
		}

		/// <summary>
		/// Payments of type 6 and type 3 are summed and removed from the ticket. They are also
		/// deleted from the database when they already have an id. Their total, capped at the
		/// ticket total, is then spread over the lines as a proportional discount. Example: lines
		/// of 60 and 40 with 25 paid in points give a factor of 0.25, a total of 75, and lines of
		/// 45 and 30.
		/// </summary>
		private void CloseTicket_CheckPaymentWithDiscount(Ticket ticket)
		{
			// On zero or negative totals such as refunds, the method returns before anything is
			// removed, and PagoPorPuntos and Invitacion are left untouched.
			if (ticket.Total <= 0)
				return;

			decimal pps = 0;
			decimal ass = 0;

			// Removal is deferred so Pagos is not changed while it is being enumerated.
			List<TicketPagoRow> forRemove = new List<TicketPagoRow>();
			foreach (var tp in ticket.Pagos)
			{
				if (tp.PagoTipoID == (int)EnumPago.PuntosFidelidad)
				{
					pps += tp.Importe;
					if (tp.TicketPagoID > 0)
						TicketPagoRowDAL.Delete(
							new TicketPagoRowKey()
							{
								TicketPagoID = tp.TicketPagoID
							});

					forRemove.Add(tp);
				}
				else if (tp.PagoTipoID == (int)EnumPago.Invitacion)
				{
					ass += tp.Importe;
					if (tp.TicketPagoID > 0)
						TicketPagoRowDAL.Delete(
							new TicketPagoRowKey()
							{
								TicketPagoID = tp.TicketPagoID
							});

					forRemove.Add(tp);
				}
			}

			// quitamos los pagos que no son a cobrar
			foreach (var row in forRemove)
			{
				ticket.Pagos.Remove(row);
			}

			ticket.PagoPorPuntos = pps;
			ticket.Invitacion = ass;
			if (pps != 0 || ass != 0)
			{
				var todescount = ((pps + ass) > ticket.Total) ? ticket.Total : (pps + ass);
				// The factor is a double, so per-line results may drift by a cent. The last-line
				// remainder step below absorbs that.
				var percentdiscount = Convert.ToDouble(todescount / ticket.Total); // Porcentaje de descuento

				// recalculamos el ticket como si se hubiera aplicado un descuento por el %
				ticket.Total = ticket.Lineas.Sum(tl => tl.TotalLinea) - todescount;
				decimal temptotal = 0;
				foreach (var l in ticket.Lineas)
				{
					l.TotalLinea = Math.Round(l.TotalLinea - (l.TotalLinea * (decimal)percentdiscount), 2, MidpointRounding.ToEven);
					l.TotalImpuesto = Math.Round(l.TotalLinea * (decimal)l.PorcImpuesto / ((decimal)l.PorcImpuesto + 100), 2, MidpointRounding.ToEven);

					temptotal += l.TotalLinea;
				}

				var restToApply = temptotal - ticket.Total;
				if (restToApply != 0)
				{
					var l = ticket.Lineas.LastOrDefault();
					if (l != null)
					{
						l.TotalLinea -= restToApply;
						l.TotalImpuesto = Math.Round(l.TotalLinea * (decimal)l.PorcImpuesto / ((decimal)l.PorcImpuesto + 100), 2, MidpointRounding.ToEven);
					}
				}

				ticket.Total = ticket.Lineas.Sum(linea => linea.TotalLinea);
				ticket.ImporteImpuesto = ticket.Lineas.Sum(linea => linea.TotalImpuesto);
			}
		}

		/// <summary>
		/// Each product line lowers stock by the units sold plus the bonus units. Negative refund
		/// quantities therefore raise stock. Stock is re-read for every line, so two lines for the
		/// same product both count.
		/// </summary>
		private void CloseTicket_Stock(Ticket ticket)
		{
			// Descontamos el stock de inventario.
			foreach (TicketLinea lineaticket in ticket.Lineas)
			{
				if (lineaticket.ProductoID != null)
				{
					ProductoRowKey prk = new ProductoRowKey();
					ProductoRow pr = new ProductoRow();

					prk.ProductoID = (long)lineaticket.ProductoID;
					ProductoRowDAL.Get(prk, pr);

					// Writes the value computed from the stock just read, rather than issuing a
					// relative decrement.
					this.Update("Producto", "stock", pr.Stock - (lineaticket.Cantidad + lineaticket.Bonificacion), "productoID", prk.ProductoID);
				}
			}
		}

		/// <summary>
		/// For refunds only: each comment on the original ticket whose line is matched by a refund
		/// line is checked. It is marked deleted, and a "LÍNEA CANCELADA" comment is added, only
		/// when the refund nets that original line to zero. Example: an original of 2 units
		/// refunded by −2 gives 0, but refunded by −1 the comment stays.
		/// </summary>
		private void CloseTicket_Refund_ApplyComments(Ticket ticket)
		{
			if (ticket.TicketOriginalID == null)
				return;

			// eliminamos las observaciones de cancelacion que haya tenido el ticket.
			foreach (var comm in SPs.GetTicketComentariosByTicketID(ticket.TicketOriginalID.Value))
			{
				var l1 = ticket.Lineas.Where(l => l.TicketLineaOriginalID == comm.TicketlineaID).FirstOrDefault();
				if (l1 != null)
				{
					TicketLineaRow l2 = new TicketLineaRow();
					TicketLineaRowDAL.Get(
						new TicketLineaRowKey()
						{
							TicketLineaID = comm.TicketlineaID
						}, l2);

					if (l1.Cantidad - l1.Bonificacion + (l2.Cantidad - l2.Bonificacion) == 0)
					{
						this.Update("TicketComentario", "eliminado", true, "ticketcomentarioID", comm.TicketComentarioID);

						// Añadimos uno para documentación
						var tc = new TicketComentarioRow();
						tc.Fecha = DateTime.Now;
						tc.Comentario = "LÍNEA CANCELADA";
						// Requires EmpleadoCierreID to be set; .Value throws on null.
						tc.EmpleadoID = ticket.EmpleadoCierreID.Value;
						tc.TicketLineaID = comm.TicketlineaID;

						TicketComentarioRowKey tcrk;
						AddTicketComentario(tc, out tcrk);
					}
				}
			}
		}

		/// <summary>
		/// CalculoDeComisiones adds commission entries per line to a shared list. The entries are
		/// grouped per employee into one balance movement. Its concept lists the commission amounts in
		/// ascending order, and its amount is their sum.
		/// </summary>
		private void CloseTicket_ApplyComissions(Ticket ticket)
		{
            List<EmpleadoComisionData> calculatedata = new List<EmpleadoComisionData>();

            foreach (var l in ticket.Lineas)
            {
                CalculoDeComisiones(calculatedata, l);
            }

            if (calculatedata.Count > 0)
            {
                foreach (var esm in calculatedata.GroupBy(r => r.EmpleadoID).Select(
                    g => new EmpleadoSaldoMovimientoRow()
                    {
                        EmpleadoID = g.Key,
                        Concepto = String.Format("Comisiones Ticket {0}: {1}",
                        ticket.TicketCode,
                        string.Join(" ", g.OrderBy(i => i.Importe).Select(i => i.Importe.ToString()).ToArray())),
                        FechaHora = DateTime.Now,
                        Importe = g.Sum(e => e.Importe),
                        TicketID = ticket.TicketID,
                        EmpleadoSaldoMovimientoConceptoID = (int)EmpleadoSaldoMovimientoConcepto.VentasCorrientes
                    }))
                {
                    var er = new EmpleadoRow();
                    EmpleadoRowDAL.Get(new EmpleadoRowKey(){EmpleadoID = esm.EmpleadoID}, er);

                    // A null employee balance counts as zero before the commission total is
                    // subtracted and rounded.
                    if (er.Saldo == null)
                    {
                        er.Saldo = 0;
                    }

                    er.Saldo = Math.Round(er.Saldo.Value - esm.Importe, 2, MidpointRounding.ToEven);
                    Update("Empleado", "saldo", er.Saldo.Value, "empleadoID", esm.EmpleadoID);
                    EmpleadoSaldoMovimientoRowDAL.Insert(esm);
                }
            }
		}

		/// <summary>
		/// Only lines selling packs with positive quantity create session records. A non-generic
		/// pack creates one record per service, with uses = service quantity × units sold; 3
		/// sessions × 2 packs gives 6. A generic pack creates one record with no service. It is
		/// skipped when NumSesiones is null.
		/// </summary>
		private void CloseTicket_ApplyBonoSession(Ticket ticket)
		{
			// Añadimos los bonos de servicios.
			foreach (var linea in ticket.Lineas.Where(linea => linea.BonoID != null && linea.Cantidad > 0))
			{
				if (!linea.Bono.Generico)
				{
					foreach (var bs in SPs.GetServiciosByBono(linea.BonoID))
					{
						var cs = new ClienteServicioBonoRow();
						cs.ClienteID = ticket.ClienteID;
						cs.ServicioID = bs.ServicioID1;
						cs.BonoID = linea.BonoID.Value;
						cs.NumUsos = bs.Cantidad1 * linea.Cantidad;
						cs.NumUsosRealizados = 0;
						cs.FechaCaducidad = CalculateBondExpiration(linea.Bono.BonoPeriodoID);
						cs.TicketLineaID = linea.TicketLineaID;

						ClienteServicioBonoRowDAL.Insert(cs);
					}
				}
				else
				{
					if (linea.Bono.NumSesiones != null)
					{
						var cs = new ClienteServicioBonoRow();
						cs.ClienteID = ticket.ClienteID;
						cs.ServicioID = null;
						cs.BonoID = linea.BonoID.Value;
						cs.NumUsos = linea.Bono.NumSesiones.Value * linea.Cantidad;
						cs.NumUsosRealizados = 0;
						cs.FechaCaducidad = CalculateBondExpiration(linea.Bono.BonoPeriodoID);
						cs.TicketLineaID = linea.TicketLineaID;

						ClienteServicioBonoRowDAL.Insert(cs);
					}
				}
			}
		}

		/// <summary>
		/// Expiry counts from the last second of today, 23:59:59. Mode 1 adds 7 days, 2 adds 15, 3
		/// adds a month and 5 adds a year. Any other code, 4 included, yields null, meaning no
		/// expiry.
		/// </summary>
		private DateTime? CalculateBondExpiration(int expirationMode)
		{
			var d = (DateTime?)DateTime.Today.AddDays(1).AddSeconds(-1);

			switch (expirationMode)
			{
				case 1: // semanal
					d = d.Value.AddDays(7);
					break;
				case 2: // quincenal
					d = d.Value.AddDays(15);
					break;
				case 3: // mensual
					d = d.Value.AddMonths(1);
					break;
				case 5: // anual
					d = d.Value.AddYears(1);
					break;
				default:
					// indefinido
					d = null;
					break;
			}

			return d;
		}

		/// <summary>
		/// For refunded pack sales linked to their original line, every session record created by
		/// that line that is still unused is marked fully used. Records already partly used are
		/// left as they are.
		/// </summary>
		private void CloseTicket_Refund_CheckBond(Ticket ticket)
		{
			foreach (var linea in ticket.Lineas.Where(linea => linea.BonoID != null && linea.Cantidad < 0))
			{
				// Bajamos los usos
				if (linea.TicketLineaOriginalID != null)
				{
					foreach (var cs in SPs.GetSessionBondInTicketLine((int)linea.TicketLineaOriginalID))
					{
						if (cs.NumUsosRealizados == 0)
						{
							cs.NumUsosRealizados = cs.NumUsos;
							ClienteServicioBonoRowDAL.Update(cs);
						}
					}
				}
			}
		}

		/// <summary>
		/// For refunds of lines that consumed a session, NumUsosRealizados drops by the refunded
		/// quantity; Cantidad −1 lowers it by 1. It is clamped at zero.
		/// </summary>
		private void CloseTicket_Refund_CheckBondSession(Ticket ticket)
		{
			if (ticket.TicketOriginalID == null)
				return;

			foreach (var linea in ticket.Lineas)
			{
				// Devolucion bonos de sesión
				if (linea.ClienteServicioBonoID != null)
				{
					var coso = new ClienteServicioBonoRow();
					ClienteServicioBonoRowDAL.Get(
						new ClienteServicioBonoRowKey() { ClienteServicioBonoID = linea.ClienteServicioBonoID.Value }, coso);

					// Subirmos los usos... pero no permitirmos usos en negativo. Puntualmente pasa...
					coso.NumUsosRealizados = coso.NumUsosRealizados - (-linea.Cantidad);
					if (coso.NumUsosRealizados < 0)
						coso.NumUsosRealizados = 0;

					ClienteServicioBonoRowDAL.Update(coso);
				}
			}
		}

		/// <summary>
		/// Tickets for the generic customer earn no points.
		/// </summary>
		private void CloseTicket_ApplyPoint(Ticket ticket)
		{
			if (Consts.IsClienteVarios(ticket.ClienteID))
				return;

			// Calculamos los puntos a aplicar.
			var points = CalculatePointToApply(ticket);
			if (points.Count == 0)
				return;

			switch (ParameterManager.GetParametro<PuntosModo>(Parameters.PuntosModo, true))
			{
				case PuntosModo.ConversionDineroPuntos:
					// El primer resultado es del cliente actual.
					var data = points.FirstOrDefault().Value;
					InsertPointMovement(ticket.Cliente, data.Point, ticket);
					InsertPointMovement(ticket.Cliente, data.PointExtra, ticket);
					break;
				case PuntosModo.Porcentaje:
					// hay n clientes a los que aplicar puntos
					foreach (var data2 in points.Values)
					{
						InsertPointMovement(data2.ApplyTo, data2.Point, ticket);
					}
					break;
			}
		}

		/// <summary>
		/// Builds point entries keyed by customer id. Conversion mode uses the out-parameter
		/// overload for the buyer only. Percentage mode applies the N1 rates to the buyer, the N2
		/// rates to whoever referred them, and the N3 rates to that person's referrer. Deleted
		/// customers, self-referral and a chain leading back to the buyer are skipped. A zero
		/// result adds no entry, but the referrer levels are still checked.
		/// </summary>
		private ClientPointDataDic CalculatePointToApply(Ticket ticket)
		{
			var ret = new ClientPointDataDic();
			switch (ParameterManager.GetParametro<PuntosModo>(Parameters.PuntosModo, true))
			{
				case PuntosModo.ConversionDineroPuntos:
					double ptstickt;
					double ptsextra;

					CalculatePointToApply(ticket, out ptstickt, out ptsextra);
					if (ptstickt != 0 || ptsextra != 0)
						ret.Add(ticket.ClienteID, new ClientPointData(ticket.Cliente, ptstickt, ptsextra));

					break;
				case PuntosModo.Porcentaje:
					#region Porcentaje

					double upf1 = 0;

					// Tmp and upf1 both receive the level-1 result; upf1 is then reused for each
					// referral level.
					double tmp = upf1 = CalculatePointToApply(ticket,
						ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeProdPeluN1, true),
						ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeProdEsteN1, true),
						ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeServPeluN1, true),
						ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeServEsteN1, true),
						ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeBonoPeluN1, true),
						ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeBonoEsteN1, true));
					if (tmp != 0)
						ret.Add(ticket.ClienteID, new ClientPointData(ticket.Cliente, tmp, 0));

					if (ticket.Cliente.RecomendadoPor != null && ticket.Cliente.RecomendadoPor.Value != ticket.Cliente.ClienteID)
					{
						// An ArgumentException anywhere in the referral block stops further
						// levels. Entries already added are kept and still returned.
						try
						{
							var cln1 = new ClienteRow();
							ClienteRowDAL.Get(
								new ClienteRowKey()
								{
									ClienteID = ticket.Cliente.RecomendadoPor.Value
								}, cln1);
							if (!cln1.Eliminado)
							{
								upf1 = CalculatePointToApply(ticket,
									ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeProdPeluN2, true),
									ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeProdEsteN2, true),
									ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeServPeluN2, true),
									ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeServEsteN2, true),
									ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeBonoPeluN2, true),
									ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeBonoEsteN2, true));
								if (upf1 != 0)
									ret.Add(cln1.ClienteID, new ClientPointData(cln1, upf1, 0));

								if (cln1.RecomendadoPor != null &&
									 cln1.RecomendadoPor.Value != ticket.ClienteID && cln1.RecomendadoPor.Value != cln1.ClienteID)
								{
									var cln2 = new ClienteRow();
									ClienteRowDAL.Get(
										new ClienteRowKey()
										{
											ClienteID = cln1.RecomendadoPor.Value
										}, cln2);
									if (!cln2.Eliminado)
									{
										upf1 = CalculatePointToApply(ticket,
											ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeProdPeluN3, true),
											ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeProdEsteN3, true),
											ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeServPeluN3, true),
											ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeServEsteN3, true),
											ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeBonoPeluN3, true),
											ParameterManager.GetParametro<double>(Parameters.PuntosPorcentajeBonoEsteN3, true));
										if (upf1 != 0)
											ret.Add(cln2.ClienteID, new ClientPointData(cln2, upf1, 0));
									}
								}
							}
						}
						catch (ArgumentException)
						{
							// no par fixero de configuración de puntos
						}
					}

					#endregion

					break;
			}

			return ret;
		}

	}
}
