/*
 * Works out the loyalty points a ticket earns and, when a ticket's payments change, posts only the
 * difference per client as point movements. A negative point balance is turned into a money
 * balance charge, and in percentage mode the direct referrer is checked the same way. Employee
 * commission balances are corrected against freshly computed commissions, ticket lines are copied
 * into invoice lines, and cash drawer openings are logged. Every change to a client's points goes
 * through InsertPointMovement, which updates both the in-memory row and the database so that later
 * steps see the new balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Data;

namespace ixsaNex.Pridabex.Biz
{
	public partial class VentaService : CommonService, IVenta
	{
		#region Métodos Privados
		private class TicketPagoUpdateData {
			public TicketPagoRow Old;
			public TicketPagoRow New;
		}


		/// <summary>
		/// One commission entry for one employee; CalculoDeComisiones may add several entries for
		/// the same employee, so they are summed per EmpleadoID before comparing.
		/// </summary>
		private class EmpleadoComisionData {
			public System.Guid EmpleadoID;
			public decimal Importe;
			public decimal BaseCalculo;
		}

		/// <summary>
		/// Points one ticket grants to one client, with base and extra points kept apart so
		/// reconciliation posts a separate movement for each; the values cannot change after
		/// construction.
		/// </summary>
		private class ClientPointData
		{
			private ClienteRow _cliente;
			private double _point;
			private double _pointExtra;

			public ClientPointData(ClienteRow cliente, double point, double pointExtra)
			{
				this._cliente = cliente;
				this._point = point;
				this._pointExtra = pointExtra;
			}

			public ClienteRow ApplyTo { get { return _cliente; } }
			public double Point { get { return _point; } }
			public double PointExtra { get { return _pointExtra; } }
		}

		/// <summary>
		/// Keyed by ClienteID, the key the old and new point data are matched on during
		/// reconciliation.
		/// </summary>
		private class ClientPointDataDic : System.Collections.Generic.Dictionary<Guid, ClientPointData>
		{
		}


		/// <summary>
		/// Calcula los puntos finales que va a recibir el cliente en función de las 
		/// unidades vendidas y los parámetros de conversión de puntos.
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="point"></param>
		/// <param name="pointExtra"></param>
		private void CalculatePointToApply(Ticket ticket, out double point, out double pointExtra)
		{
			// Both outputs start at zero, so a ticket with no item lines, or one that fails the
			// payment test below, gives zero extra points.
			point = 0;
			pointExtra = 0;

			// Each factor is the money amount per point for its category; a factor of 0 yields no
			// points for that category instead of dividing by zero. Example: a line total of 25
			// with factor 10 gives 2.5 points.
			int transformeFactorPelu = ParameterManager.GetParametro<int>(Parameters.ConversionPuntosProdPelu, true);
			int transformeFactorPeluServ = ParameterManager.GetParametro<int>(Parameters.ConversionPuntosServPelu, true);
			int transformeFactorBonoPelu = ParameterManager.GetParametro<int>(Parameters.ConversionPuntosBonoPelu, true);
			int transformeFactorEsteticas = ParameterManager.GetParametro<int>(Parameters.ConversionPuntosProdEstet, true);
			int transformeFactorServEst = ParameterManager.GetParametro<int>(Parameters.ConversionPuntosServEstet, true);
			int transformeFactorBonoEst = ParameterManager.GetParametro<int>(Parameters.ConversionPuntosBonoEstet, true);


			// Realizamos el calculo en función del total de cada línea.
			foreach (TicketLinea tl in ticket.Lineas.Where(t => t.ServicioID.HasValue || t.ProductoID.HasValue || t.BonoID.HasValue))
			{
				// Service is tested before product and product before bono, so a line carrying
				// several IDs is counted once, under the first. Department 1 uses the hair factors
				// and any other department uses the beauty factors.
				if (tl.ServicioID.HasValue)
				{
					if (tl.Servicio.DepartamentoID == 1)    // Peluquería
						point += (double)((transformeFactorPeluServ != 0) ? (tl.TotalLinea / transformeFactorPeluServ) : Decimal.Zero);
					else                                    // Estética
						point += (double)((transformeFactorServEst != 0) ? (tl.TotalLinea / transformeFactorServEst) : Decimal.Zero);
				}
				else if (tl.ProductoID.HasValue)
				{
					if (tl.Producto.DepartamentoID == 1)    // Peluquería
						point += (double)((transformeFactorPelu != 0) ? (tl.TotalLinea / transformeFactorPelu) : Decimal.Zero);
					else                                    // Estética
						point += (double)((transformeFactorEsteticas != 0) ? (tl.TotalLinea / transformeFactorEsteticas) : Decimal.Zero);
				}
				else
				{
					if (tl.Bono.DepartamentoID == 1)    // Peluquería
						point += (double)((transformeFactorBonoPelu != 0) ? (tl.TotalLinea / transformeFactorBonoPelu) : Decimal.Zero);
					else                                    // Estética
						point += (double)((transformeFactorBonoEst != 0) ? (tl.TotalLinea / transformeFactorBonoEst) : Decimal.Zero);
				}
			}

			// Without decimals the sum is truncated, so 3.76 becomes 3; with decimals it is
			// rounded to two places using banker's rounding, so 0.125 becomes 0.12.
			if( ! ParameterManager.GetParametro<bool>(Parameters.PuntosPermiteDecimales, true))
				point = Math.Truncate(point);
			else
				point = Math.Round(point, 2, MidpointRounding.ToEven);

			// The first sum covers cash and card payments plus points payment and invitation, and
			// the second covers all payments plus the same two amounts. Extra points are granted
			// only when the first is at most half the second in absolute value. Example: a total
			// of 100 with 30 in cash and 70 of another type gives 30 <= 50, so extra points apply;
			// 100 all in cash gives 100 <= 50, so none apply.
			Decimal pointPagoCalculo = ticket.Pagos.Where(pago => pago.PagoTipoID == (int)PagosTipos.Efectivo || pago.PagoTipoID == (int)PagosTipos.Tarjeta).Sum(t => t.Importe) + ticket.PagoPorPuntos + ticket.Invitacion;
			Decimal pointPago = ticket.Pagos.Sum(t => t.Importe) + ticket.PagoPorPuntos + ticket.Invitacion;
			if (Math.Abs(pointPagoCalculo) <= Math.Abs(pointPago / 2))
			{
				// Extra points are fixed per unit: the item's Puntos times the paid units
				// (Cantidad minus Bonificacion). Example: 5 points, 3 units and 1 free unit give
				// 10. A product line whose ActivarPuntos is false still reaches the service and
				// bono tests.
				foreach ( var tl in ticket.Lineas )
				{
					if (tl.ProductoID.HasValue && tl.Producto.ActivarPuntos)
						pointExtra += (tl.Producto.Puntos.HasValue ? tl.Producto.Puntos.Value : 0) * (tl.Cantidad - tl.Bonificacion);
					else if (tl.ServicioID.HasValue && tl.Servicio.ActivarPuntos)
						pointExtra += (tl.Servicio.Puntos.HasValue ? tl.Servicio.Puntos.Value : 0) * (tl.Cantidad - tl.Bonificacion);
					else if (tl.BonoID.HasValue && tl.Bono.ActivarPuntos)
						pointExtra += (tl.Bono.Puntos.HasValue ? tl.Bono.Puntos.Value : 0) * (tl.Cantidad - tl.Bonificacion);
				}
				if (!ParameterManager.GetParametro<bool>(Parameters.PuntosPermiteDecimales, true))
					pointExtra = Math.Truncate(pointExtra);
				else
					pointExtra = Math.Round(pointExtra, 2, MidpointRounding.ToEven);
			}
		}

		/// <summary>
		/// Calcula los puntos a dar al cliente en los casos de los menús.
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="porcProdPelu"></param>
		/// <param name="porcProdEste"></param>
		/// <param name="porcServPelu"></param>
		/// <param name="porcServEste"></param>
		/// <param name="porcBonoPelu"></param>
		/// <param name="porcBonoEste"></param>
		/// <returns></returns>
		private double CalculatePointToApply(Ticket ticket, double porcProdPelu, double porcProdEste,
			double porcServPelu, double porcServEste, double porcBonoPelu, double porcBonoEste)
		{
			// This menu variant takes a percentage of each line total rather than dividing by a
			// factor. When every percentage is zero it returns 0 without reading the decimals
			// parameter. Example: a 40 line at 5 percent gives 2 points.
			double total = 0;
			if (porcProdPelu != 0 || porcProdEste != 0 || porcServPelu != 0 || porcServEste != 0 || porcBonoPelu != 0 || porcBonoEste != 0)
			{
				foreach (TicketLinea tl in ticket.Lineas.Where(t => t.ServicioID.HasValue || t.ProductoID.HasValue || t.BonoID.HasValue))
				{
					double porc = 0;
					if (tl.ServicioID.HasValue)
					{
						if (tl.Servicio.DepartamentoID == 1)    // Peluquería
							porc = porcServPelu;
						else                                    // Estética
							porc = porcServEste;
					}
					else if (tl.ProductoID.HasValue)
					{
						if (tl.Producto.DepartamentoID == 1)    // Peluquería
							porc = porcProdPelu;
						else                                    // Estética
							porc = porcProdEste;
					}
					else
					{
						if (tl.Bono.DepartamentoID == 1)    // Peluquería
							porc = porcBonoPelu;
						else                                    // Estética
							porc = porcBonoEste;
					}
					total += (double)tl.TotalLinea * porc / 100;
				}
				if (!ParameterManager.GetParametro<bool>(Parameters.PuntosPermiteDecimales, true))
					total = Math.Truncate(total);
				else
					total = Math.Round(total, 2, MidpointRounding.ToEven);
			}
			return total;
		}

		/// <summary>
		/// Zero is skipped so no empty movement is stored. Requires client.Puntos to have a value.
		/// The balance is rounded to two places even when point decimals are disabled, and a null
		/// ticket produces a movement with no TicketID.
		/// </summary>
		private void InsertPointMovement(ClienteRow client, Double point, Ticket ticket)
		{
			if (point != 0)
			{
				client.Puntos = Math.Round(client.Puntos.Value + point, 2, MidpointRounding.ToEven);
				this.Update("Cliente", "puntos", client.Puntos, "clienteID", client.ClienteID);

				var movPuntos = new ClientePuntosMovimientoRow
				{
					ClienteID = client.ClienteID,
					FechaHora = DateTime.Now,
					Puntos = point,
					TicketID = ticket == null ? null : (int?)ticket.TicketID,
					IsPuntosCaducados = false,
				};
				ClientePuntosMovimientoRowDAL.Insert(movPuntos);
			}
		}

		/// <summary>
		/// Comprueba que todos los puntos son correctos. Es decir, compara el array de datos entrante con los 
		/// datos del nuevo array resultado de comparar con lo que puedan tener los tickets. Si al comparar información
		/// nos salen clientes modificados insertamos un nuevo movimiento de puntos.
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="oldData"></param>
		private void ChangeTicketPayment_CheckPointToApply(Ticket ticket, ClientPointDataDic oldData)
		{
			// The new data is computed from the ticket as it is now, and oldData must have been
			// computed the same way before the payment change. For a client in both sets only the
			// differences are posted. Example: old base 3 and new base 5 post +2.
			var newData = CalculatePointToApply(ticket);
			foreach (var odV in oldData.Values)
			{
				ClientPointData aplicarA;
				if (newData.TryGetValue(odV.ApplyTo.ClienteID, out aplicarA))
				{
					var resultado = aplicarA.Point - odV.Point;
					if (resultado != 0)
						InsertPointMovement(odV.ApplyTo, resultado, ticket);
					resultado = aplicarA.PointExtra - odV.PointExtra;
					if (resultado != 0)
						InsertPointMovement(odV.ApplyTo, resultado, ticket);
				}
				else
				{
					// A client no longer in the new data gets the full reversal of both amounts.
					if (odV.Point != 0)
						InsertPointMovement(odV.ApplyTo, -odV.Point, ticket);
					if (odV.PointExtra != 0)
						InsertPointMovement(odV.ApplyTo, -odV.PointExtra, ticket);
				}
			}
			// This pass handles only clients that appear just in the new data. Clients present in
			// both were settled in the first loop, so nothing is posted twice.
			foreach (var aplicarA in newData.Values)
			{
				ClientPointData odV;
				if (!oldData.TryGetValue(aplicarA.ApplyTo.ClienteID, out odV))
				{
					if (aplicarA.Point != 0)
						InsertPointMovement(aplicarA.ApplyTo, aplicarA.Point, ticket);
					if (aplicarA.PointExtra != 0)
						InsertPointMovement(aplicarA.ApplyTo, aplicarA.PointExtra, ticket);
				}
			}
		}

		/// <summary>
		/// Comprueba si se han de aplicar puntos al cliente.
		/// Es decir, si los puntos son > a 0 se transforman en Importe aplicando la unidad de cambio de parámetros.
		/// Además miramos si la empresa es por Puntos generales o puntos por Cliente.
		/// </summary>
		/// <param name="client"></param>
		private void VerifyCustomerPoint(Cliente client)
		{
			// No queremos movimiento de puntos a aplicar con el cliente VARIOS.
			if (Consts.IsClienteVarios(client.ClienteID))
				return;

			// Starts at level 0, so only the client and their direct referrer are checked.
			CheckCustomerPoint(client, 0);
		}

		/// <summary>
		/// Comprueba los parámetros y los puntos del cliente y del padrino para realizar  la compensación
		/// y al mismo tiempo hace una comprobación recursiva en función del parámetro de "nivel".
		/// </summary>
		/// <param name="client"></param>
		/// <param name="nivel"></param>
		private void CheckCustomerPoint(ClienteRow client, int nivel)
		{
			// Paramos la recursividad cuando llega a 2.
			if (nivel >= 2)
				return;
			
			// A null Puntos compares as false here, so it is treated like a non-negative balance.
			if (client.Puntos < 0)
			{
				// Sólo si debemos puntos.
				Decimal convMoney = 1;
				// In any other mode one point counts as one money unit.
				if (ParameterManager.GetParametro<PuntosModo>(Parameters.PuntosModo, true) == PuntosModo.ConversionDineroPuntos)
				{
					convMoney = ParameterManager.GetParametro<decimal>(Parameters.ConversionMonedas, true);
				}
				// Si conversionMoney es > 0 damos un importe para poder usarlo y en caso contrario no lo tenemos en cuenta.
				if (convMoney > 0)
				{
					// The amount keeps the sign of the points, so the money balance goes down.
					// Example: -25 points with a conversion of 10 gives -2.5 in saldo. The +25
					// point movement below then brings Puntos back to 0. The database is updated
					// from the in-memory Saldo before the row itself is synced.
					var movSaldo = new ClienteSaldoMovimientoRow {
						ClienteID = client.ClienteID,
						FechaHora = DateTime.Now,
						Importe = Math.Round(Convert.ToDecimal(client.Puntos.Value) / convMoney, 2, MidpointRounding.ToEven),
						Concepto = "Compensación Puntos"
					};
					// Actualizamos el saldo.
					this.Update("Cliente", "saldo", client.Saldo + movSaldo.Importe, "clienteID", client.ClienteID);
					// Actualizamos el cliente.
					client.Saldo = client.Saldo + movSaldo.Importe;
					// Insertamos el movimiento.
					ClienteSaldoMovimientoRowDAL.Insert(movSaldo);
					
					// Compensamos los puntos
					InsertPointMovement(client, -client.Puntos.Value, null);
				}
			}

			// Si es por porcentaje y tiene padrino nos llevamos el punto
			if (ParameterManager.GetParametro<PuntosModo>(Parameters.PuntosModo, true) == PuntosModo.Porcentaje)
			{
				// Only in percentage mode is the referrer loaded from the database and checked at
				// the next level. Because level 2 stops the recursion, a referrer's own referrer
				// is never reached.
				if (client.RecomendadoPor.HasValue)
				{
					if (!Consts.IsClienteVarios(client.RecomendadoPor.Value))
					{
						ClienteRow recomendador = new ClienteRow();
						ClienteRowDAL.Get(new ClienteRowKey { ClienteID = client.RecomendadoPor.Value }, recomendador);

						// Hacemos una compensación recursiva
						CheckCustomerPoint(recomendador, nivel + 1);
					}
				}
			}
		}


		private void ChangeTicketPayment_VerifyComissions(Ticket ticket, List<EmpleadoComisionData> comOriginal)
		{
			// Commissions are recomputed from the ticket's current lines. Only employees in the
			// original list are compared, so an employee who appears only in the new list gets no
			// movement.
			var comFinal = new List<EmpleadoComisionData>();
			ticket.Lineas.ForEach(tl => CalculoDeComisiones(comFinal, tl));
			foreach (var emplData in comOriginal.GroupBy(cd => cd.EmpleadoID))
			{
				var oldImporte = emplData.Sum(cd => cd.Importe);
				var newImporte = comFinal.Where(cd => cd.EmpleadoID == emplData.Key).Sum(cd => cd.Importe);
				if (newImporte != oldImporte)
				{
					// The movement is dated with the ticket's time rather than the current time,
					// so the correction falls in the ticket's period.
					var mov = new EmpleadoSaldoMovimientoRow {
						EmpleadoID = emplData.Key,
						FechaHora = ticket.FechaHora,
						Importe = newImporte - oldImporte,
						EmpleadoSaldoMovimientoConceptoID = (int)EmpleadoSaldoMovimientoConcepto.VentasCorrientes,
						TicketID = ticket.TicketID,
						Concepto = String.Format("Ticket Nº {0}",ticket.TicketCode)
					};
					var emple = new EmpleadoRow();
					EmpleadoRowDAL.Get(new EmpleadoRowKey { EmpleadoID = emplData.Key }, emple);
					// The stored balance moves opposite to the movement amount, as in the
					// commission movements of a closed ticket. Example: old commission 10 and new
					// 12 give a movement of +2, and the saldo column is set to the current saldo
					// minus 2.
					this.Update("Empleado", "saldo", emple.Saldo - mov.Importe, "empleadoID", emplData.Key);
					EmpleadoSaldoMovimientoRowDAL.Insert(mov);
				}
			}
		}
		#endregion
		#region IVenta
		/// <summary>
		/// Adds one invoice line per ticket line, in ticket order, and reads each item's name from
		/// its catalog row. A line with no product, service or bono ID keeps an empty name.
		/// </summary>
		private void AddFactura_ProcessLines(Factura factura, List<Ticket> tickets)
		{
			foreach (var tkt in tickets)
			{
				foreach (var tktl in tkt.Lineas)
				{
					var name = string.Empty;
					if (tktl.ProductoID.HasValue)
					{
						ProductoRow p = new ProductoRow();
						ProductoRowDAL.Get(new ProductoRowKey { ProductoID = tktl.ProductoID.Value }, p);
						name = p.Nombre;
					}
					else if (tktl.ServicioID.HasValue)
					{
						ServicioRow s = new ServicioRow();
						ServicioRowDAL.Get(new ServicioRowKey { ServicioID = tktl.ServicioID.Value }, s);
						name = s.Nombre;
					}
					else if (tktl.BonoID.HasValue)
					{
						BonoRow b = new BonoRow();
						BonoRowDAL.Get(new BonoRowKey { BonoID = tktl.BonoID.Value }, b);
						name = b.Nombre;
					}
					
					var line = new FacturaLinea
					{
						// Recuperamos el real del ticket
						TicketLineaID = tktl.TicketLineaID,
						// FacturaID se actualiza al insertar la cabecera en BBDD.
						FacturaID = 0,
						ProductoID = tktl.ProductoID,
						ServicioID = tktl.ServicioID,
						BonoID = tktl.BonoID,
						TicketCode = tkt.TicketCode,
						ItemName = name,
						Cantidad = tktl.Cantidad,
						Bonificacion = tktl.Bonificacion,
						// El descuento de factura reemplaza al de Ticket
						Descuento = 0,
						TotalLinea = tktl.TotalLinea,
						TotalImpuesto = tktl.TotalImpuesto,
						PorcImpuesto = tktl.PorcImpuesto
					};
					factura.Lineas.Add(line);
				}
			}
			// These run after all tickets are added and touch every line in factura.Lineas. The
			// unit price is the base divided by the paid units, rounded to four places. Example: a
			// total of 12.10 with tax 2.10, 3 units and 1 free gives 10 / 2 = 5.0000. A line whose
			// Cantidad equals its Bonificacion gets a unit price of 0.
			factura.Lineas.ForEach(fl => fl.TotalBase = fl.TotalLinea - fl.TotalImpuesto);
			factura.Lineas.ForEach(fl => fl.PU = (decimal)(fl.Cantidad - fl.Bonificacion) == 0 ? 0 : Decimal.Round((fl.TotalLinea - fl.TotalImpuesto) / (decimal)(fl.Cantidad - fl.Bonificacion), 4, MidpointRounding.ToEven));
		}

		#endregion

		#region Caja sin cerrar
		/// <summary>
		/// Inserts the row as given, one record per drawer opening.
		/// </summary>
		public void AnotaAperturaCajon(AperturaCajonHistoricoRow row)
		{
			AperturaCajonHistoricoRowDAL.Insert(row);
		}

		public List<CajaHistoricoApertura> GetCajaHistoricoApertura(DateTime from, DateTime? to)
		{
			// With no end date the single-argument stored procedure call is used; otherwise both
			// bounds are passed.
			if (to.HasValue)
			{
				return SPs.GetUltimoHistoricoAperturaCaja(from, to);
			}
			else
			{
				return SPs.GetUltimoHistoricoAperturaCaja(from);
			}
		}
		#endregion

	}
}
