/*
 * Serves the point-of-sale screens by reading and repairing cash-drawer, ticket and customer data.
 * Most methods pass their arguments straight to stored-procedure wrappers on SPs or to per-table
 * DAL classes. The drawer and ticket methods instead build SQL text and run it through
 * DatabaseObj.Current. Those SQL queries compare dates with the server clock (GETDATE()), while
 * RecuentoCaja and the null-date defaults use the local clock (DateTime.Now). The future-date
 * methods work as a group: GetCajaHistoricoFuturo and GetFechasTicketFuturo find records dated
 * after the server's current time, GetFechaCierreUltimoCajaHistoricoCorrecto finds the latest
 * closing before it, and the UpdateFechas methods write corrected dates back one row at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ixsaNex.Pridabex.Biz.Data;
using System.Data;
using System.Windows.Controls;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;
using System.Linq;
using ixsaNex.Pridabex.DalCompact;

namespace ixsaNex.Pridabex.Biz
{
    public partial class VentaService : CommonService, IVenta
    {
        /// <summary>
        /// Returns the drawer status rows for one drawer between two dates, optionally for one
        /// employee. A null caja throws ArgumentException, and a null employee becomes a default
        /// EmpleadoRowKey, so its EmpleadoID is sent unfiltered as it stands.
        /// </summary>
        public List<CajaEstado> GetCajaEstado(CajaRowKey caja, EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (caja == null)
            {
                throw new ArgumentException("caja");
            }

            if(empleadoID == null)
            {
                empleadoID = new EmpleadoRowKey();
            }

            // When fechaFinal is null, this lifted comparison is false, so the range check only
            // applies to an explicit end date. For example, start 10:00 and end 09:00 throws,
            // while start 10:00 and a null end passes.
            if(fechaFinal < fechaInicial)
            {
                throw new ArgumentException("La fecha inicial es posterior a la final");
            }

            // The default end date is filled in only after the range check, so a start date in the
            // future with a null end does not throw here.
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }

            return SPs.GetCajaEstado(caja.CajaID, empleadoID.EmpleadoID, fechaInicial, fechaFinal.Value);
        }

        /// <summary>
        /// Returns a key for the first history row that SPs.GetCajaHistorico yields for the drawer
        /// and date, or null if there is none. Which row comes first depends on the procedure's
        /// ordering.
        /// </summary>
        public CajaHistoricoRowKey GetCajaHistoricoByFecha(CajaRowKey caja, DateTime fecha)
        {
            CajaHistoricoRowKey result = null;
            List<CajaHistoricoRow> cajaHistoricos = SPs.GetCajaHistorico(caja.CajaID, fecha);
            if(cajaHistoricos.Count > 0)
            {
                result = new CajaHistoricoRowKey()
                {
                    CajaHistoricoID = cajaHistoricos[0].CajaHistoricoID
                };
                return result;
            }
            return result;
        }

        /// <summary>
        /// Returns a key for the first history row inside the opening and closing range, or null
        /// when the range matches nothing. The list version below returns every matching row.
        /// </summary>
        public CajaHistoricoRowKey GetCajaHistoricoByFecha(CajaRowKey caja, DateTime fechaInicio, DateTime fechCierre)
        {
            CajaHistoricoRowKey result = null;
            List<CajaHistoricoRow> cajaHistoricos = SPs.GetCajaHistoricoByDate(caja.CajaID, fechaInicio, fechCierre);
            if (cajaHistoricos.Count > 0)
            {
                result = new CajaHistoricoRowKey()
                {
                    CajaHistoricoID = cajaHistoricos[0].CajaHistoricoID
                };
                return result;
            }
            return result;
        }

        public List<CajaHistoricoRow> GetCajaHistoricoListByFecha(CajaRowKey caja, DateTime fechaInicio, DateTime fechCierre)
        {
            return SPs.GetCajaHistoricoByDate(caja.CajaID, fechaInicio, fechCierre);
        }

        /// <summary>
        /// Returns a new row that CajaHistoricoRowDAL.Get fills in from the key. The row is created
        /// before the lookup, so the caller always receives an object and never null.
        /// </summary>
        public CajaHistoricoRow GetCajaHistorico(CajaHistoricoRowKey cajaHistoricoKey)
        {
            CajaHistoricoRow result = new CajaHistoricoRow();
            CajaHistoricoRowDAL.Get(cajaHistoricoKey, result);
            return result;
        }

        /// <summary>
        /// Appends a trailing % to each text filter before calling the stored procedure. A null or
        /// empty filter therefore becomes just "%". codigo is the only numeric filter.
        /// </summary>
        public List<ClienteFotoSearchResult> SearchClienteFoto(string nombre, string apellidos, string telefono, string nif, string codigo, bool? activos, int page, int itemCount)
        {
            nombre = string.Format("{0}%", nombre);
            apellidos = string.Format("{0}%", apellidos);
            telefono = string.Format("{0}%", telefono);
            nif = string.Format("{0}%", nif);

            List<ClienteFotoSearchResult> result;

            // An empty codigo is sent as null. Any other value goes through Convert.ToDecimal with
            // the current culture, so non-numeric text throws FormatException here before any
            // query runs.
            if (string.IsNullOrEmpty(codigo))
            {
                result = SPs.SearchClienteFoto(nombre, apellidos, nif, telefono, null, activos, page, itemCount);
            }
            else
            {
                result = SPs.SearchClienteFoto(nombre, apellidos, nif, telefono, Convert.ToDecimal(codigo), activos, page, itemCount);
            }

            return result;
        }

        /// <summary>
        /// Loads every drawer history row whose opening or closing time lies after the server
        /// clock, ordered by opening time. The repair screen works through these rows.
        /// </summary>
        public List<CajaHistoricoRow> GetCajaHistoricoFuturo()
        {
            List<CajaHistoricoRow> cajaHistoricoRows = new List<CajaHistoricoRow>();
            string sqlCommand = "SELECT cajaHistoricoID, cajaID, empleadoInicioID, fechaInicio, fondoCajaInicio, fechaCierre, empleadoCierreID, totalVentas, totalTarjeta, totalEfectivo, totalSaldos, totalCaja, fondoCajaCierre, totalInvitaciones, totalPuntos FROM CajaHistorico WHERE fechaInicio > GETDATE() OR fechaCierre > GETDATE() ORDER BY fechaInicio";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    // The ordinals follow the SELECT column order. Columns 0 to 4 are read without
                    // a null check, so a NULL in any of them makes the Get call throw. Columns 5
                    // to 14 map NULL to an empty nullable value.
                    CajaHistoricoRow cajaHistoricoRow = new CajaHistoricoRow
                    {
                        CajaHistoricoID = dr.GetInt32(0),
                        CajaID = dr.GetInt32(1),
                        EmpleadoInicioID = dr.GetGuid(2),
                        FechaInicio = dr.GetDateTime(3),
                        FondoCajaInicio = dr.GetDecimal(4),
                        FechaCierre = (dr.IsDBNull(5)) ? new DateTime?() : dr.GetDateTime(5),
                        EmpleadoCierreID = (dr.IsDBNull(6)) ? new Guid?() : dr.GetGuid(6),
                        TotalVentas = (dr.IsDBNull(7)) ? new Decimal?() : dr.GetDecimal(7),
                        TotalTarjeta = (dr.IsDBNull(8)) ? new Decimal?() : dr.GetDecimal(8),
                        TotalEfectivo = (dr.IsDBNull(9)) ? new Decimal?() : dr.GetDecimal(9),
                        TotalSaldos = (dr.IsDBNull(10)) ? new Decimal?() : dr.GetDecimal(10),
                        TotalCaja = (dr.IsDBNull(11)) ? new Decimal?() : dr.GetDecimal(11),
                        FondoCajaCierre = (dr.IsDBNull(12)) ? new Decimal?() : dr.GetDecimal(12),
                        TotalInvitaciones = (dr.IsDBNull(13)) ? new Decimal?() : dr.GetDecimal(13),
                        TotalPuntos = (dr.IsDBNull(14)) ? new Decimal?() : dr.GetDecimal(14)
                    };
                    cajaHistoricoRows.Add(cajaHistoricoRow);
                }
            }
            return cajaHistoricoRows;
        }

        /// <summary>
        /// Reports how many closed, non-cancelled tickets are dated after the server clock, plus
        /// the earliest and latest of those dates. The out values start as null and 0, so they keep
        /// those values if nothing is read.
        /// </summary>
        public bool GetFechasTicketFuturo(out DateTime? firstDate, out DateTime? lastDate, out int ticketsCount)
        {
            firstDate = null;
            lastDate = null;
            ticketsCount = 0;

            string sqlCommand = @"
                    SELECT 
	                    Count(ticketID) AS ticketsCount,
	                    Min(T.fechaHora) AS firstDate,
	                    Max(T.fechaHora) AS lastDate
                    FROM Ticket T
                    WHERE
	                    T.fechaHora > GETDATE() AND
	                    T.cancelado = 0 AND
	                    T.cerrado = 1";

            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
            {
                // An aggregate without GROUP BY always returns exactly one row. With no matching
                // tickets the count is 0 and MIN and MAX are NULL, so both dates stay null and the
                // method returns false.
                if (dr.Read())
                {
                    ticketsCount = dr.GetInt32(0);
                    firstDate = dr.IsDBNull(1) ? new DateTime?() : dr.GetDateTime(1);
                    lastDate = dr.IsDBNull(2) ? new DateTime?() : dr.GetDateTime(2);
                }
            }
            return ticketsCount > 0;
        }

        /// <summary>
        /// Returns the most recent closing time that is earlier than the server clock. This is the
        /// last correctly dated closing, used as a reference for repairs. If no row exists,
        /// ExecuteScalar gives back nothing usable as a date, and the as-cast turns that into null.
        /// </summary>
        public DateTime? GetFechaCierreUltimoCajaHistoricoCorrecto()
        {
            return DatabaseObj.Current.ExecuteScalar("SELECT TOP(1) fechaCierre FROM CajaHistorico WHERE fechaCierre < GETDATE() ORDER BY fechaCierre DESC") as DateTime?;
        }

        /// <summary>
        /// Reads every cash movement across all drawers whose date falls in the range. BETWEEN
        /// includes both ends, so a movement stamped exactly at fechaFinal is returned. All seven
        /// columns are read as non-null.
        /// </summary>
        public List<CajaMovimientoRow> GetCajaMovimientos(DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaMovimientoRow> cajaMovimientos = new List<CajaMovimientoRow>();
            string sqlCommand = string.Format("SELECT cajaMovimientoID, cajaID, cajaMovimientoConceptoID, concepto, importe, fecha, empleadoID FROM CajaMovimiento WHERE fecha BETWEEN @fechaInicial AND @fechaFinal");
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    CajaMovimientoRow cajaMovimiento = new CajaMovimientoRow
                    {
                        CajaMovimientoID = dr.GetInt32(0),
                        CajaID = dr.GetInt32(1),
                        CajaMovimientoConceptoID = dr.GetInt32(2),
                        Concepto = dr.GetString(3),
                        Importe = dr.GetDecimal(4),
                        Fecha = dr.GetDateTime(5),
                        EmpleadoID = dr.GetGuid(6)
                    };
                    cajaMovimientos.Add(cajaMovimiento);
                }
            }
            return cajaMovimientos;
        }

        /// <summary>
        /// Same query as the overload above, restricted to one drawer through the cajaID parameter.
        /// </summary>
        public List<CajaMovimientoRow> GetCajaMovimientos(CajaRowKey key, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaMovimientoRow> cajaMovimientos = new List<CajaMovimientoRow>();
            string sqlCommand = string.Format("SELECT cajaMovimientoID, cajaID, cajaMovimientoConceptoID, concepto, importe, fecha, empleadoID FROM CajaMovimiento WHERE fecha BETWEEN @fechaInicial AND @fechaFinal AND cajaID = @cajaID");
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, fechaFinal);
            DatabaseObj.Current.AddInParameter(cmd, "@cajaid", DbType.Int32, key.CajaID);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    CajaMovimientoRow cajaMovimiento = new CajaMovimientoRow
                    {
                        CajaMovimientoID = dr.GetInt32(0),
                        CajaID = dr.GetInt32(1),
                        CajaMovimientoConceptoID = dr.GetInt32(2),
                        Concepto = dr.GetString(3),
                        Importe = dr.GetDecimal(4),
                        Fecha = dr.GetDateTime(5),
                        EmpleadoID = dr.GetGuid(6)
                    };
                    cajaMovimientos.Add(cajaMovimiento);
                }
            }
            return cajaMovimientos;
        }

        /// <summary>
        /// Writes the opening and closing dates back to one history row. A null closing date is
        /// written as NULL, so saving an open drawer's row keeps that session open.
        /// </summary>
        public void UpdateFechasCajaHistorico(CajaHistoricoRow cajaHistoricoRow)
        {
            object fechaCierre = (object)cajaHistoricoRow.FechaCierre ?? DBNull.Value;

            string sqlCommand = "UPDATE CajaHistorico SET fechaInicio=@fechaInicio, fechaCierre=@fechaCierre WHERE cajaHistoricoID=@cajaHistoricoID ";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicio", DbType.DateTime, cajaHistoricoRow.FechaInicio);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaCierre", DbType.DateTime, fechaCierre);
            DatabaseObj.Current.AddInParameter(cmd, "@cajaHistoricoID", DbType.Int32, cajaHistoricoRow.CajaHistoricoID);
            DatabaseObj.Current.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Overwrites both the ticket's sale time and its creation time. Callers must set both
        /// values on ticketRow, because each one is written as supplied.
        /// </summary>
        public void UpdateFechasTicket(TicketRow ticketRow)
        {
            string sqlCommand = "UPDATE Ticket SET fechaHora=@fechahora, fechaHoraCreacion=@fechahoraCreacion WHERE ticketID=@ticketID";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            DatabaseObj.Current.AddInParameter(cmd, "@fechahora", DbType.DateTime, ticketRow.FechaHora);
            DatabaseObj.Current.AddInParameter(cmd, "@fechahoraCreacion", DbType.DateTime, ticketRow.FechaHoraCreacion);
            DatabaseObj.Current.AddInParameter(cmd, "@ticketID", DbType.Int32, ticketRow.TicketID);
            DatabaseObj.Current.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Changes only the date of one cash movement. Its amount and drawer stay as they are.
        /// </summary>
        public void UpdateFechaCajaMovimiento(CajaMovimientoRow cajaMovimientoRow)
        {
            string sqlCommand = "UPDATE CajaMovimiento SET fecha=@fecha WHERE cajaMovimientoID=@cajaMovimientoID";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            DatabaseObj.Current.AddInParameter(cmd, "@fecha", DbType.DateTime, cajaMovimientoRow.Fecha);
            DatabaseObj.Current.AddInParameter(cmd, "@cajaMovimientoID", DbType.Int32, cajaMovimientoRow.CajaMovimientoID);
            DatabaseObj.Current.ExecuteNonQuery(cmd);
        }


        /// <summary>
        /// Delegates to the eight-argument search with the same prefix handling.
        /// getDistinctClientes is not forwarded.
        /// </summary>
        public List<ClienteFotoSearchResult> SearchClienteFoto(string nombre, string apellidos, string telefono, string nif, string codigo, bool? activos, int page, int itemCount, bool getDistinctClientes)
        {
            return SearchClienteFoto(nombre, apellidos, telefono, nif, codigo, activos, page, itemCount);
        }

        public void DeleteClienteFoto(ClienteFotoRowKey clienteFotoKey)
        {
            ClienteFotoRowDAL.Delete(clienteFotoKey);
        }

        /// <summary>
        /// Returns the first technical-record entry for the customer, or null when the procedure
        /// returns no rows.
        /// </summary>
        public Ficha GetClienteFichaTecnicoObservacionByCliente(ClienteRowKey cliente)
        {
            var result = SPs.GetClienteFichaTecnicoObservacionByCliente(cliente.ClienteID);
            if (result.Count > 0)
            {
                return result[0];
            }
            else
            {
                return null;
            }
        }

        public IList<ClienteProcedenciaRow> GetClienteProcedencias()
        {
            List<ClienteProcedenciaRow> result = new List<ClienteProcedenciaRow>();
            ClienteProcedenciaRowDAL.GetList(result);
            return result;
        }

        /// <summary>
        /// Returns how far the counted cash differs from what the open drawer session should hold.
        /// A null key becomes a default CajaRowKey. The drawer must have a latest history row with
        /// no closing date or the 1900-01-01 placeholder, or InvalidOperationException is thrown.
        /// </summary>
        public decimal RecuentoCaja(CajaRowKey cajaKey, decimal fondoActual)
        {
            if (cajaKey == null)
            {
                cajaKey = new CajaRowKey();
            }
            List<CajaHistoricoRow> cajaHistoricos = SPs.GetUltimoHistoricoCaja(cajaKey.CajaID);

            if (cajaHistoricos.Count == 0 || (cajaHistoricos[0].FechaCierre != null && cajaHistoricos[0].FechaCierre.Value.Date != new DateTime(1900, 1, 1)))
            {
                throw new InvalidOperationException("La Caja no está abierta");
            }

            CajaHistoricoRow cajaHistorico = cajaHistoricos[0];
            CajaInfo cajaInfo = GetCajaInfo(cajaKey, cajaHistorico.FechaInicio, DateTime.Now);
            // Expected cash is the opening float plus GetCajaInfo's TotalCaja from the session
            // start until now. For example, counting 500 against a float of 200 and a TotalCaja of
            // 250 returns 50 over. Counting 400 returns -50, which is a shortfall.
            return fondoActual - (cajaHistorico.FondoCajaInicio + cajaInfo.TotalCaja);
        }

        /// <summary>
        /// Picks the first pending voucher row that has no ServicioID, meaning it is generic, or
        /// whose ServicioID equals the requested one. It returns null if none match. When
        /// servicioID is null, the equality test never succeeds, so only generic rows can be
        /// chosen.
        /// </summary>
        public ClienteServicioBonoRow GetClienteServicioBonoByServicioAndCliente(long? servicioID, Guid clienteID)
        {
            return SPs.GetServicioPendienteByServicioAndCliente(servicioID, clienteID).FirstOrDefault(
                clienteServicioBonoRow => 
                    !clienteServicioBonoRow.ServicioID.HasValue || clienteServicioBonoRow.ServicioID == servicioID);
        }

        /// <summary>
        /// Returns a new row that ClienteServicioBonoRowDAL.Get fills in from the key.
        /// </summary>
        public ClienteServicioBonoRow GetClienteServicioBono(ClienteServicioBonoRowKey key)
        {
            ClienteServicioBonoRow result = new ClienteServicioBonoRow();
            ClienteServicioBonoRowDAL.Get(key, result);
            return result;
        }

        public List<ClienteServicioPendiente>  GetServiciosPendientesByCliente(Guid clienteID)
        {
            return SPs.GetServiciosPendientesByCliente(clienteID);
        }

        public List<ClienteServicioPendiente> GetAllServiciosPendientesByCliente(Guid clienteID)
        {
            return SPs.GetAllServiciosPendientesByCliente(clienteID);
        }

        /// <summary>
        /// True when the procedure counts at least one prepaid-session use recorded against this
        /// ticket.
        /// </summary>
        public bool HasTicketUsedBond(TicketRowKey  ticketid)
        {
            return SPs.GetUsedSessionBondInTicket(ticketid.TicketID) > 0;
        }

        public List<ClienteServicioPendiente> GetServiciosPendientesByBono(Guid clienteID, long bonoID)
        {

            return SPs.GetServiciosPendientesByBono(clienteID, bonoID);
        }

        public List<ClienteServicioPendiente> GetBonosPendientesByCliente(Guid clienteID)
        {

            return SPs.GetBonosPendientesByCliente(clienteID);
        }

        /// <summary>
        /// An empty Guid (default value) is sent as null rather than as a zero identifier. This
        /// lets the procedure receive no customer filter instead of a customer ID.
        /// </summary>
        public List<ClienteServicioPendiente> GetBonosGenericosPendientesByCliente(Guid clienteID)
        {
            Guid? clienteIDaux = null;

            if (!clienteID.Equals(default(Guid)))
            {
                clienteIDaux = clienteID;
            }
            return SPs.GetBonosGenericosPendientesByCliente(clienteIDaux);
        }

        /// <summary>
        /// Delete a Cliente resseting the recomendado links, in case this client has recommended other
        /// </summary>
        public void DeleteCliente(ClienteRowKey clienteKey)
        {
            // Tries a physical delete first. If it throws for any reason, for example because
            // other rows still refer to the customer, the row is kept and its eliminado flag is
            // set to 1.
            try
            {
                ClienteRowDAL.Delete(clienteKey);
            }
            catch
            {
                this.Update("Cliente", "eliminado", (int)Utilities.TipoEliminado.DeleteBD, "clienteID", clienteKey.ClienteID);
            }

            // Runs after either path, so any customers recommended by this one lose that link
            // whether the row was deleted or only flagged.
            SPs.ResetClienteRecomendadoPor(clienteKey.ClienteID);
        }

        public List<ClienteRow> GetClientesMorosos()
        {
            return SPs.GetClientesMorosos();
        }

        public List<ClienteRow> GetClientesProcedencias(int idpro, DateTime fechaInicial, DateTime fechaFinal)
        {
            return SPs.GetClientesProcedencias(idpro, fechaInicial, fechaFinal);
        }

        public List<AgendaRow> GetClientesNoPresentado(DateTime fechaInicial, DateTime fechaFinal)
        {
            return SPs.GetNoPresentado(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Sums the totals of non-cancelled tickets created during the 24 hours before the server
        /// clock. Subtracting 1 from GETDATE() goes back one day, so this is a rolling window, not
        /// the calendar day. For example, at 10:00 it covers 10:00 yesterday to now.
        /// </summary>
        public decimal GetVentasDia()
        {
            decimal result;
            result = 0;
            string sql = "SELECT SUM(total) FROM TICKET WHERE FECHAHORACREACION < GETDATE() AND FECHAHORACREACION > (GETDATE() -1) AND Cancelado = 0";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    // SUM over no rows gives a single NULL, so the result stays 0 when there were
                    // no sales.
                    if (!dr.IsDBNull(0))
                    {
                        result = dr.GetDecimal(0);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The three price-change methods pass the item, the tariff-recalculation flag and the
        /// amount straight to their procedures. isPercent tells the procedure whether value is a
        /// percentage or a fixed amount.
        /// </summary>
        public void ModificarPvpServicio(ServicioSearchResult servicio, bool recalcularTarifas, decimal value, bool isPercent)
        {
            SPs.ModificarPvpServicio(servicio, recalcularTarifas, value, isPercent);
        }

        public void ModificarPvpProducto(ProductoSearchResult producto, bool recalcularTarifas, decimal value, bool isPercent)
        {
            SPs.ModificarPvpProducto(producto, recalcularTarifas, value, isPercent);
        }

        public void ModificarPvpBono(BonoSearchResult bono, bool recalcularTarifas, decimal value, bool isPercent)
        {
            SPs.ModificarPvpBono(bono, recalcularTarifas, value, isPercent);
        }

        /// <summary>
        /// True when the service still has unused sessions in some voucher. Vouchers tied to this
        /// service are checked first, and generic vouchers are queried only when that first check
        /// finds none.
        /// </summary>
        public bool serviceExistsIntoBono(ServicioRowKey servicioKey)
        {
            bool result = SPs.checkNumUsosIsBiggerThanNumUsosRealizados(servicioKey);

            if (!result)
            {
                result = SPs.checkNumUsosIsBiggerThanNumUsosRealizadosWhenBonoIsGeneric(servicioKey);
            }

            return result;
        }

        /// <summary>
        /// Builds an invoice in three steps. The header is loaded through FacturaRowDAL, then the
        /// keys of its tickets and its lines come from two further procedure calls on the same key.
        /// </summary>
        public Factura GetFactura(FacturaRowKey facturaKey)
        {
            Factura result = new Factura();
            FacturaRowDAL.Get(facturaKey, result);
            result.TicketsKey = SPs.GetTicketKeysFromFactura(facturaKey);
            result.Lineas = SPs.GetFacturaLineaByFactura(facturaKey);
            return result;
        }

        /// <summary>
        /// Returns the full ticket rows behind an invoice, not just the keys that GetFactura
        /// attaches.
        /// </summary>
        public List<TicketRow> GetTicketsFromFactura(FacturaRowKey facturaKey)
        {
            return SPs.GetTicketsFromFactura(facturaKey);
        }
    }
}
