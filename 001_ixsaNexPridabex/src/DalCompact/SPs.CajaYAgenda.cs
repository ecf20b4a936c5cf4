/*
 * Reads the till and appointment tables of the SQL Server Compact database through
 * DatabaseObj.Current and maps each result row to a plain entity list. Every method builds one
 * parameterised SQL string and binds its arguments by name. It then walks the reader once, copying
 * columns by ordinal, so the column order in each SELECT has to match the GetXxx calls that read
 * it. The one two-step method is the employee statistics query, which first computes a till's
 * sales total and then passes it back as a parameter so each employee's share can be worked out in
 * SQL. All methods are static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ixsaNex.Pridabex.Biz.Data;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
    sealed partial class SPs
    {
        /// <summary>
        /// Returns one row per employee who sold on closed, non-cancelled tickets of the given till
        /// between the two dates, inclusive. Each row has the employee's attributed sales, that
        /// amount as a fraction of the till total, and the employee's summed balance movements with
        /// concept 2 in the same dates. Rows come ordered by that fraction, largest first.
        /// </summary>
        public static List<CajaEmpleadoStat> GetCajaEmpleadoStat(Guid? empleadoID, int? cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaEmpleadoStat> lista = new List<CajaEmpleadoStat>();
            decimal totalVentas = 0;

            // An empty Guid means "every employee": once it is null, COALESCE(@empleadoid,
            // TicketLinea.empleadoId) falls back to the column itself and the filter matches every
            // line.
            if (empleadoID.Equals(Guid.Empty))
                empleadoID = null;

            DbCommand query;

            // Primero averiguamos el total de las ventas en el período y para la caja
            string queryStr = @"SELECT 
                        COALESCE(SUM(TicketLinea.totalLinea), 0) 
                    FROM 
                        Ticket 
                        INNER JOIN TicketLinea ON Ticket.ticketID = TicketLinea.ticketID 
                    WHERE 
                        Ticket.cajaID = @cajaID AND 
                        Ticket.cerrado = 1 AND 
                        Ticket.cancelado = 0 AND 
                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
            query = DatabaseObj.Current.GetSqlStringCommand(queryStr);
            DatabaseObj.Current.AddInParameter(query, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(query, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(query, "@fechaFinal", DbType.DateTime, fechaFinal);

            // COALESCE in the query makes the sum 0 rather than NULL when the till has no matching
            // lines.
            totalVentas = (decimal)(DatabaseObj.Current.ExecuteScalar(query) as decimal?);

            // Each line's total is split between its main and secondary employee by
            // porcComisionEmpPrincipal. Example: totalLinea 100 with porcComisionEmpPrincipal 60
            // gives the main employee 60 and the secondary 40. If the till total is 200, a main
            // employee with only that line gets PorcVentas 60 / 200 = 0.3, a fraction and not a
            // percentage. The CASE on @totalVentas <> 0 stops a division by zero and returns 0
            // instead. The commission subquery is filtered only by date and concept, not by till,
            // and grouping by t1.importeComisiones keeps that per-employee sum a single value. The
            // employee filter compares only against the line's main employee column.
            queryStr = @"SELECT 
                        E.empleadoID,
	                    CONVERT(money, SUM(
		                    (CASE WHEN E.empleadoID = TicketLinea.empleadoID THEN COALESCE(TicketLinea.totalLinea, 0) *  porcComisionEmpPrincipal / 100 ELSE 0 END) + 
		                    (CASE WHEN E.empleadoID = TicketLinea.empleadoSecundarioID THEN COALESCE(TicketLinea.totalLinea, 0) *  (100 - porcComisionEmpPrincipal) / 100 ELSE 0 END)
	                    )) AS TotalVenta,

                        CASE WHEN @totalVentas <> 0 THEN 
                            COALESCE(CONVERT(float, 
			                    SUM(
					                    (CASE WHEN E.empleadoID = TicketLinea.empleadoID THEN COALESCE(TicketLinea.totalLinea, 0) *  porcComisionEmpPrincipal / 100 ELSE 0 END) + 
					                    (CASE WHEN E.empleadoID = TicketLinea.empleadoSecundarioID THEN COALESCE(TicketLinea.totalLinea, 0) *  (100 - porcComisionEmpPrincipal) / 100 ELSE 0 END)
				                    )), 0) / @totalVentas
                            ELSE 0 
                            END AS PorcVentas, 
                        COALESCE(t1.importeComisiones, 0) AS TotalComisiones 
                    FROM 
                        Ticket INNER JOIN 
                        TicketLinea ON Ticket.ticketID = TicketLinea.ticketID  LEFT OUTER JOIN 
                        Empleado E ON (E.empleadoID = TicketLinea.empleadoID OR E.empleadoID = TicketLinea.empleadoSecundarioID)  LEFT OUTER JOIN 
                        ( 
                            SELECT 
                                EmpleadoSaldoMovimiento.empleadoID, 
                                SUM(EmpleadoSaldoMovimiento.importe) as importeComisiones 
                            FROM 
                                EmpleadoSaldoMovimiento 
                            WHERE 
                                EmpleadoSaldoMovimiento.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
                                EmpleadoSaldoMovimiento.empleadoSaldoMovimientoConceptoID = 2 
                            GROUP BY 
                                EmpleadoSaldoMovimiento.empleadoID 
                        )t1 ON E.empleadoID = t1.empleadoID 
                    WHERE 
                        Ticket.cajaID = @cajaID AND 
                        Ticket.cerrado = 1 AND 
                        Ticket.cancelado = 0 AND 
                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
                        TicketLinea.empleadoId = COALESCE(@empleadoid, TicketLinea.empleadoId) 
                    GROUP BY 
                        E.empleadoID, 
                        t1.importeComisiones 
                    ORDER BY 
                        PorcVentas DESC ";
            query = DatabaseObj.Current.GetSqlStringCommand(queryStr);
            DatabaseObj.Current.AddInParameter(query, "@empleadoid", DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(query, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(query, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(query, "@fechaFinal", DbType.DateTime, fechaFinal);
            // The total goes in as DbType.Currency because the SQL divides by it after converting
            // the sales sum to float.
            DatabaseObj.Current.AddInParameter(query, "@totalVentas", DbType.Currency, totalVentas);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    CajaEmpleadoStat item = new CajaEmpleadoStat();

                    item.EmpleadoID = reader.GetGuid(0);
                    // TotalVenta comes from CONVERT(money, ...), so it is read as decimal.
                    item.TotalVenta = reader.GetDecimal(1);
                    // Index 2 holds the float ratio, read as a double; index 3 is NULL-guarded as
                    // well, though COALESCE in the query already turns a missing commission sum
                    // into 0.
                    if (!reader.IsDBNull(2))
                        item.PorcVentas = reader.GetDouble(2);
                    else
                        item.PorcVentas = null;

                    if (!reader.IsDBNull(3))
                        item.TotalComisiones = reader.GetDecimal(3);
                    else
                        item.TotalComisiones = null;

                    lista.Add(item);
                }
            }

            return lista;
        }

        /// <summary>
        /// Builds one dated list of what happened at a till: session openings (Tipo 1), session
        /// closings (Tipo 2) and cash movements (Tipo 3). It is filtered by till, date range and
        /// optionally by employee, with an empty Guid treated as every employee, and sorted newest
        /// first.
        /// </summary>
        public static List<CajaEstado> GetCajaEstado(int cajaID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaEstado> lista = new List<CajaEstado>();

            if (empleadoID.Equals(Guid.Empty))
                empleadoID = null;

            // Apertura de caja
            string queryStr = @"SELECT 
                        CajaHistorico.cajaHistoricoID, CajaHistorico.fechaInicio as fecha,CajaHistorico.empleadoInicioID as empleadoID, Empleado.nombre + ' ' + Empleado.apellidos as empleadoApodo, CajaHistorico.fondoCajaInicio as importe, 'Apertura de Caja' as concepto, 1 as tipo, null as factor 
                    FROM 
                        CajaHistorico inner join Empleado on Empleado.empleadoID = CajaHistorico.empleadoInicioID 
                    WHERE 
                        CajaHistorico.cajaID = @cajaID AND CajaHistorico.fechaInicio BETWEEN @fechaInicial AND @fechaFinal AND CajaHistorico.empleadoInicioID = COALESCE(@empleadoid,CajaHistorico.empleadoInicioID) 
                    UNION 
                    SELECT CajaHistorico.cajaHistoricoID, CajaHistorico.fechaCierre as fecha, CajaHistorico.empleadoCierreID as empleadoID, Empleado.nombre + ' ' + Empleado.apellidos as empleadoApodo,CajaHistorico.fondoCajaCierre as importe, 'Cierre de Caja' as concepto, 2 as tipo, null as factor FROM CajaHistorico inner join Empleado on Empleado.empleadoID = CajaHistorico.empleadoCierreID WHERE CajaHistorico.cajaID = @cajaID AND CajaHistorico.fechaCierre BETWEEN @fechaInicial AND @fechaFinal AND CajaHistorico.empleadoCierreID = COALESCE(@empleadoid,CajaHistorico.empleadoCierreID) 
                    UNION  
                    SELECT 0 as cajaHistoricoID, CajaMovimiento.fecha, CajaMovimiento.empleadoID, Empleado.nombre + ' ' + Empleado.apellidos as empleadoApodo,CajaMovimiento.importe, CajaMovimiento.concepto, 3 as tipo, CajaMovimiento.factorConversion as factor FROM CajaMovimiento inner join Empleado on Empleado.empleadoID = CajaMovimiento.empleadoID WHERE CajaMovimiento.cajaID = @cajaID AND CajaMovimiento.empleadoID = COALESCE(@empleadoid,CajaMovimiento.empleadoID) AND CajaMovimiento.fecha BETWEEN @fechaInicial AND @fechaFinal ORDER BY fecha desc";

            DbCommand query = DatabaseObj.Current.GetSqlStringCommand(queryStr);
            DatabaseObj.Current.AddInParameter(query, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(query, "@empleadoid", DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(query, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(query, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    // Concepto is read without a null check: the session branches always supply a
                    // literal, while for movements it is CajaMovimiento.concepto as stored.
                    CajaEstado item = new CajaEstado()
                    {
                        CajaHistoricoID = reader.GetInt32(0),
                        Fecha = reader.IsDBNull(1) ? null : (DateTime?)reader.GetDateTime(1),
                        EmpleadoID = reader.IsDBNull(2) ? null : (Guid?)reader.GetGuid(2),
                        EmpleadoApodo = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                        Importe = reader.IsDBNull(4) ? null : (decimal?)reader.GetDecimal(4),
                        Concepto = reader.GetString(5),
                        Tipo = reader.GetInt32(6),
                        Factor = reader.IsDBNull(7) ? null : (decimal?)reader.GetDecimal(7)
                    };

                    lista.Add(item);
                }
            }
            return lista;
        }

        /// <summary>
        /// Finds the sessions of a till that were open at the instant fecha. A session matches if
        /// it started strictly before fecha and either closed strictly after it or has no closing
        /// date yet. A session that starts or ends exactly at fecha is therefore excluded.
        /// </summary>
        public static List<CajaHistoricoRow> GetCajaHistorico(int cajaID, DateTime fecha)
        {
            List<CajaHistoricoRow> lista = new List<CajaHistoricoRow>();

            string queryStr = @"SELECT cajaHistoricoID, cajaID, empleadoInicioID, fechaInicio, fechaCierre
                      FROM CajaHistorico 
                      WHERE cajaID = @cajaID AND fechaInicio < @fecha AND (fechaCierre > @fecha OR fechaCierre IS NULL)";

            DbCommand query = DatabaseObj.Current.GetSqlStringCommand(queryStr);
            DatabaseObj.Current.AddInParameter(query, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(query, "@fecha", DbType.DateTime, fecha);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    CajaHistoricoRow item = new CajaHistoricoRow();
                    item.CajaHistoricoID = reader.GetInt32(0);
                    item.CajaID = reader.GetInt32(1);
                    item.EmpleadoInicioID = reader.GetGuid(2);
                    item.FechaInicio = reader.GetDateTime(3);
                    // fechaCierre is NULL while a session is still open, so it maps to a nullable
                    // DateTime.
                    item.FechaCierre = reader.IsDBNull(4) ? (DateTime?)null : reader.GetDateTime(4);
                   
                    lista.Add(item);
                }
            }

            return lista;
        }

        /// <summary>
        /// Finds the sessions of a till whose open period overlaps the range from fechaInicio to
        /// fechaCierre. It uses the interval test start &lt; range end and (end &gt; range start or
        /// still open). Example: for the range 10:00 to 12:00, a session from 08:00 to 11:00
        /// matches. A session that closed exactly at 10:00 does not, and one still open since 11:30
        /// does.
        /// </summary>
        public static List<CajaHistoricoRow> GetCajaHistoricoByDate(int cajaID, DateTime fechaInicio, DateTime fechaCierre)
        {
            List<CajaHistoricoRow> lista = new List<CajaHistoricoRow>();

            string queryStr = @"SELECT cajaHistoricoID, cajaID, empleadoInicioID, fechaInicio, fechaCierre, fondoCajaInicio, fondoCajaCierre
                      FROM CajaHistorico 
                      WHERE cajaID = @cajaID AND fechaInicio < @fechaCierre AND (fechaCierre > @fechaInicio OR fechaCierre IS NULL)";

            DbCommand query = DatabaseObj.Current.GetSqlStringCommand(queryStr);
            DatabaseObj.Current.AddInParameter(query, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(query, "@fechaInicio", DbType.DateTime, fechaInicio);
            DatabaseObj.Current.AddInParameter(query, "@fechaCierre", DbType.DateTime, fechaCierre);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    CajaHistoricoRow item = new CajaHistoricoRow();
                    item.CajaHistoricoID = reader.GetInt32(0);
                    item.CajaID = reader.GetInt32(1);
                    item.EmpleadoInicioID = reader.GetGuid(2);
                    item.FechaInicio = reader.GetDateTime(3);
                    item.FechaCierre = reader.IsDBNull(4) ? (DateTime?)null : reader.GetDateTime(4);                    
                    // fondoCajaInicio is read without a null check, while the closing float, like
                    // the closing date, stays null for a session that has not been closed.
                    item.FondoCajaInicio = reader.GetDecimal(5);
                    item.FondoCajaCierre = reader.IsDBNull(6) ? (decimal?)null : reader.GetDecimal(6);                    

                    lista.Add(item);
                }
            }

            return lista;
        }

        public static List<AgendaRow> GetEntradasAgenda(Guid empleadoID, DateTime fechaInicio, DateTime fechaFin)
        {
            List<AgendaRow> lista = new List<AgendaRow>();

            // SELECT * is read by ordinal below, so the reads assume the Agenda table's physical
            // column order: id, start, end, resource, client, service, notes, client name,
            // surname, phone, ticket, recurring id, absence. An empty Guid means every employee.
            DbCommand query = DatabaseObj.Current.GetSqlStringCommand("SELECT * FROM Agenda WHERE (@empleadoid IS NULL OR recursoID = @empleadoid) AND [fechaInicio] between @fechaInicio AND @fechaFin AND ticketID IS NULL AND ausencia = 0 ORDER BY fechaInicio");
            DatabaseObj.Current.AddInParameter(query, "@empleadoid", DbType.Guid, empleadoID.Equals(Guid.Empty) ? DBNull.Value : (object)empleadoID);
            DatabaseObj.Current.AddInParameter(query, "@fechaInicio", DbType.DateTime, fechaInicio);
            DatabaseObj.Current.AddInParameter(query, "@fechaFin", DbType.DateTime, fechaFin);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    AgendaRow item = new AgendaRow();
                    item.AgendaID = reader.GetInt32(0);
                    item.FechaInicio = reader.GetDateTime(1);
                    item.FechaFin = reader.GetDateTime(2);
                    item.RecursoID = reader.IsDBNull(3) ? null : (Guid?)reader.GetGuid(3);
                    item.ClienteID = reader.IsDBNull(4) ? null : (Guid?)reader.GetGuid(4);
                    item.ServicioID = reader.IsDBNull(5) ? (long?)null : reader.GetInt64(5);
                    item.Observaciones = !reader.IsDBNull(6) ? reader.GetString(6) : null;
                    if (!reader.IsDBNull(7))
                        item.NombreCliente = reader.GetString(7);
                    else
                        item.NombreCliente = null;
                    if (!reader.IsDBNull(8))
                        item.ApellidosCliente = reader.GetString(8);
                    else
                        item.ApellidosCliente = null;
                    if (!reader.IsDBNull(9))
                        item.Tlf = reader.GetString(9);
                    else
                        item.Tlf = null;
                    // Given the WHERE clause, TicketID is always null and Ausencia always false in
                    // the returned rows. They are still read so the entity is filled the same way
                    // as elsewhere.
                    item.TicketID = reader.IsDBNull(10) ? null : (int?)reader.GetInt32(10);
                    item.CitaRecursivaID = reader.IsDBNull(11) ? null : (int?)reader.GetInt32(11);
                    item.Ausencia = reader.GetBoolean(12);

                    lista.Add(item);
                }
            }
            return lista;
        }

        /// <summary>
        /// Lists agenda entries for one service whose start falls in the range, inclusive, ordered
        /// by start time, optionally limited to one resource. Unlike GetEntradasAgenda it keeps
        /// entries that already have a ticket and those marked as absences. A null empleadoID makes
        /// the COALESCE filter match every recursoID. Entries whose recursoID is NULL never match,
        /// because NULL = NULL is not true.
        /// </summary>
        public static List<AgendaRow> GetEntradasAgendaByServicioID(long? servicioID, Guid? empleadoID, DateTime fechaInicio, DateTime fechaFin)
        {
            List<AgendaRow> lista = new List<AgendaRow>();

            DbCommand query = DatabaseObj.Current.GetSqlStringCommand(@"  SELECT * 
                                                                        FROM 
                                                                        Agenda 
                                                                        WHERE 
                                                                        servicioID = @servicioID AND
                                                                        recursoID = COALESCE(@empleadoid, recursoID) AND
                                                                        [fechaInicio] between @fechaInicio AND @fechaFin 
                                                                        ORDER BY fechaInicio");
            // A null servicioID is sent as DBNull. Since servicioID = NULL is never true in SQL,
            // that case returns an empty list.
            DatabaseObj.Current.AddInParameter(query, "@servicioID", DbType.Int64, servicioID == null ? (object)DBNull.Value : servicioID.Value);
            DatabaseObj.Current.AddInParameter(query, "@empleadoid", DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(query, "@fechaInicio", DbType.DateTime, fechaInicio);
            DatabaseObj.Current.AddInParameter(query, "@fechaFin", DbType.DateTime, fechaFin);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(query))
            {
                while (reader.Read())
                {
                    // Only the first seven columns are copied here. Client name, surname, phone,
                    // ticket, recurring id and absence keep the defaults of a new AgendaRow.
                    AgendaRow item = new AgendaRow();
                    item.AgendaID = reader.GetInt32(0);
                    item.FechaInicio = reader.GetDateTime(1);
                    item.FechaFin = reader.GetDateTime(2);
                    item.RecursoID = reader.IsDBNull(3) ? null : (Guid?)reader.GetGuid(3);
                    item.ClienteID = reader.IsDBNull(4) ? null : (Guid?)reader.GetGuid(4);
                    item.ServicioID = reader.IsDBNull(5) ? (long?)null : reader.GetInt64(5);
                    item.Observaciones = !reader.IsDBNull(6) ? reader.GetString(6) : null;

                    lista.Add(item);
                }
            }
            return lista;
        }

    }
}
