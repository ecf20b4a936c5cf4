/*
 * Runs hand-written SQL against the salon database and maps each result row onto entity or report
 * objects by column position. Every method follows the same steps: build a command through
 * DatabaseObj.Current, bind its parameters, read with a forward-only reader inside a using block,
 * and return a new list or a single number. No state is shared between calls, so the methods can
 * run in any order. Reads go by ordinal, so the column order of each SELECT, and of the tables
 * read with SELECT *, must stay in step with the mapping code that follows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
using System.Data.Common;
using System.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Holds only static query methods and no fields, so each method stands on its own and nothing
    /// carries over between calls.
    /// </summary>
    internal sealed partial class SPs
    {
        /// <summary>
        /// Returns a list holding exactly one statistics row for the range. Each inner SELECT is an
        /// aggregate with no GROUP BY, so each one yields exactly one row that fills its own
        /// columns and puts zeros elsewhere. The outer SUM then folds the seven rows into one.
        /// Because every column also gets zeros from the other six branches, a branch whose SUM or
        /// AVG finds no rows gives NULL, the outer SUM ignores it, and the column comes out 0
        /// instead of NULL. Both ends of the range are inclusive through BETWEEN.
        /// </summary>
        public static List<EstadisticasVenta> GetEstadisticasDeVentaByDate(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<EstadisticasVenta> resultados = new List<EstadisticasVenta>();
            StringBuilder sb = new StringBuilder();
            // A NULL activo counts as active and a NULL eliminado as not deleted. A sexo of 1
            // counts as hombre and any other value as mujer, while a NULL sexo counts only in the
            // totals because both CASE tests fail. Sales and ticket branches take only tickets
            // with cerrado = 1 and cancelado = 0, filtered on fechaHoraCreacion. The ticketMedio,
            // ticketMedioHombres and ticketMedioMujeres branches first total each ticket's lines
            // in the Media subquery and then average those totals. For example, tickets with
            // lines of 10 + 20 and 50 give ticket totals of 30 and 50, so ticketMedio = 40.
            sb.Append(@"
                    SELECT
	                    SUM(aux.totalClientesActivos) totalClientesActivos,
                        SUM(aux.nuevosClientesTotal) nuevosClientesTotal,
                        SUM(aux.nuevosClientesHombre) nuevosClientesHombre,
                        SUM(aux.nuevosClientesMujer) nuevosClientesMujer,
                        SUM(aux.totalVentasClientes) totalVentasClientes,
                        SUM(aux.totalVentasHombre) totalVentasHombre,
                        SUM(aux.totalVentasMujeres) totalVentasMujeres,
                        SUM(aux.numTickets) numTickets,
                        SUM(aux.numTicketsHombres) numTicketsHombres,
                        SUM(aux.numTicketsMujeres) numTicketsMujeres,
                        SUM(aux.ticketMedio) ticketMedio,
                        SUM(aux.ticketMedioHombres) ticketMedioHombres,
                        SUM(aux.ticketMedioMujeres) ticketMedioMujeres 
                    FROM
                        (
		                    SELECT
			                    COUNT(*) totalClientesActivos,
			                    0 nuevosClientesTotal,
                                0 nuevosClientesHombre,
                                0 nuevosClientesMujer,
                                0 totalVentasClientes,
                                0 totalVentasHombre,
                                0 totalVentasMujeres,
                                0 numTickets,
                                0 numTicketsHombres,
                                0 numTicketsMujeres,
                                0 ticketMedio,
                                0 ticketMedioHombres,
                                0 ticketMedioMujeres 
		                    FROM	Cliente C
                            WHERE
                                COALESCE(C.activo, 1) = 1 AND
			                    COALESCE(C.eliminado, 0) = 0
                            UNION ALL
                            SELECT
			                    0 totalClientesActivos,
                                COUNT(*) nuevosClientesTotal,
                                SUM(CASE WHEN C.sexo = 1 THEN 1 ELSE 0 END) nuevosClientesHombre,
                                SUM(CASE WHEN C.sexo <> 1 THEN 1 ELSE 0 END) nuevosClientesMujer,
                                0 totalVentasClientes,
                                0 totalVentasHombre,
                                0 totalVentasMujeres,
                                0 numTickets,
                                0 numTicketsHombres,
                                0 numTicketsMujeres,
                                0 ticketMedio,
                                0 ticketMedioHombres,
                                0 ticketMedioMujeres 
                            FROM Cliente C
                            WHERE
                                C.fechaCreacion BETWEEN @fechaInicial AND @fechaFinal AND
                                COALESCE(C.activo, 1) = 1 AND
			                    COALESCE(C.eliminado, 0) = 0
                            UNION ALL
                            SELECT
			                    0 totalClientesActivos,
                                0 nuevosClientesTotal,
                                0 nuevosClientesHombre,
                                0 nuevosClientesMujer,
                                SUM(TL.totalLinea) totalVentasClientes,
                                SUM 
                                    (CASE 
                                        WHEN (C.sexo = 1)
	                                        THEN TL.totalLinea
                                        ELSE 0
                                    END) totalVentasHombre,
                                SUM 
                                    (CASE 
                                        WHEN (C.sexo <> 1)
	                                        THEN TL.totalLinea
                                        ELSE 0
                                    END) totalVentasMujeres,
                                0 numTickets,
                                0 numTicketsHombres,
                                0 numTicketsMujeres,
                                0 ticketMedio,
                                0 ticketMedioHombres,
                                0 ticketMedioMujeres 
                            FROM 
                                Ticket		T	INNER JOIN
                                Cliente		C	ON T.clienteID = C.clienteID INNER JOIN
                                TicketLinea TL	ON T.ticketID = TL.ticketID
                            WHERE
                                T.fechaHoraCreacion BETWEEN @fechaInicial AND @fechaFinal AND
                                T.cerrado = 1 AND
                                T.cancelado = 0
                            UNION ALL
                            SELECT
			                    0 totalClientesActivos,
                                0 nuevosClientesTotal,
                                0 nuevosClientesHombre,
                                0 nuevosClientesMujer,
                                0 totalVentasClientes,
                                0  totalVentasHombre,
                                0 totalVentasMujeres,
                                COUNT(*) numTickets,
                                SUM(CASE WHEN C.sexo = 1 THEN 1 ELSE 0 END) numTicketsHombres,
                                SUM(CASE WHEN C.sexo <> 1 THEN 1 ELSE 0 END)  numTicketsMujeres,
                                0 ticketMedio,
                                0 ticketMedioHombres,
                                0 ticketMedioMujeres 
                            FROM 
                                Ticket		T	INNER JOIN
                                Cliente		C	ON T.clienteID = C.clienteID 
                            WHERE
                                T.fechaHoraCreacion BETWEEN @fechaInicial AND @fechaFinal AND
                                T.cerrado = 1 AND
                                T.cancelado = 0
                            UNION ALL
                            SELECT
			                    0 totalClientesActivos,
                                0 nuevosClientesTotal,
                                0 nuevosClientesHombre,
                                0 nuevosClientesMujer,
                                0 totalVentasClientes,
                                0 totalVentasHombre,
                                0 totalVentasMujeres,
                                0 numTickets,
                                0 numTicketsHombres,
                                0 numTicketsMujeres,
                               AVG(Media.total) ticketMedio,
                                0 ticketMedioHombres,
                                0 ticketMedioMujeres 
                            FROM 
                                Ticket		T	INNER JOIN
                                Cliente		C	ON T.clienteID = C.clienteID INNER JOIN
                                (
								select 
									TL.ticketid,
									SUM(TL.totalLinea) total
								from
									TicketLinea TL INNER JOIN Ticket T_aux ON T_aux.ticketid = TL.ticketid
								GROUP BY
									TL.ticketid

								)Media    ON Media.ticketid = T.ticketid
                                WHERE
								    T.fechaHoraCreacion BETWEEN @fechaInicial AND @fechaFinal AND
                                    T.cerrado = 1 AND
                                    T.cancelado = 0
                            UNION ALL
                            SELECT
			                    0 totalClientesActivos,
                                0 nuevosClientesTotal,
                                0 nuevosClientesHombre,
                                0 nuevosClientesMujer,
                                0 totalVentasClientes,
                                0 totalVentasHombre,
                                0 totalVentasMujeres,
                                0 numTickets,
                                0 numTicketsHombres,
                                0 numTicketsMujeres,
                                0 ticketMedio,
                                AVG(Media.total) ticketMedioHombres,
                                0 ticketMedioMujeres 
                            FROM 
                                Ticket		T	INNER JOIN
                                Cliente		C	ON T.clienteID = C.clienteID INNER JOIN
                                (
								select 
									TL.ticketid,
									SUM(TL.totalLinea) total
								from
									TicketLinea TL INNER JOIN Ticket T_aux ON T_aux.ticketid = TL.ticketid
								GROUP BY
									TL.ticketid

								)Media    ON Media.ticketid = T.ticketid
                                WHERE
								    T.fechaHoraCreacion BETWEEN @fechaInicial AND @fechaFinal AND
                                    T.cerrado = 1 AND
                                    T.cancelado = 0 AND
                                    C.sexo = 1
                            UNION ALL
                            SELECT
			                    0 totalClientesActivos,
                                0 nuevosClientesTotal,
                                0 nuevosClientesHombre,
                                0 nuevosClientesMujer,
                                0 totalVentasClientes,
                                0 totalVentasHombre,
                                0 totalVentasMujeres,
                                0 numTickets,
                                0 numTicketsHombres,
                                0 numTicketsMujeres,
                                0 ticketMedio,
                                0 ticketMedioHombres,
                                AVG(Media.total) ticketMedioMujeres 
                            FROM 
                                Ticket		T	INNER JOIN
                                Cliente		C	ON T.clienteID = C.clienteID INNER JOIN
                                (
								select 
									TL.ticketid,
									SUM(TL.totalLinea) total
								from
									TicketLinea TL INNER JOIN Ticket T_aux ON T_aux.ticketid = TL.ticketid
								GROUP BY
									TL.ticketid

								)Media    ON Media.ticketid = T.ticketid
                            WHERE
                                T.fechaHoraCreacion BETWEEN @fechaInicial AND @fechaFinal AND
                                T.cerrado = 1 AND
                                T.cancelado = 0 AND
                                C.sexo <> 1
                        )aux ");



            // Null dates are sent as DBNull, and a BETWEEN against NULL matches nothing. The
            // date-bound branches then yield zeros, while totalClientesActivos still counts every
            // active client.
            DbCommand dCommand = DatabaseObj.Current.GetSqlStringCommand(sb.ToString());
            DatabaseObj.Current.AddInParameter(dCommand, "@fechaInicial", DbType.DateTime, fechaInicial.HasValue ? fechaInicial.Value : (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(dCommand, "@fechaFinal", DbType.DateTime, fechaFinal.HasValue ? fechaFinal.Value : (object)DBNull.Value);

            // The loop body runs once, since the outer query always returns one row. Ordinals 0 to
            // 12 follow the outer SELECT's column order.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dCommand))
            {
                while (reader.Read())
                {
                    // Count columns are read with GetInt32 and money columns with GetDecimal.
                    // These readers do not convert, so the SQL type of each summed column has to
                    // match the reader used for it.
                    EstadisticasVenta item = new EstadisticasVenta()
                    {
                        TotalClientesActivos = reader.GetInt32(0),
                        NuevosClientesTotal = reader.GetInt32(1),
                        NuevosClientesHombre = reader.GetInt32(2),
                        NuevosClientesMujer = reader.GetInt32(3),
                        TotalVentasClientes = reader.GetDecimal(4),
                        TotalVentasHombre = reader.GetDecimal(5),
                        TotalVentasMujeres = reader.GetDecimal(6),
                        NumTickets = reader.GetInt32(7),
                        NumTicketsHombres = reader.GetInt32(8),
                        NumTicketsMujeres = reader.GetInt32(9),
                        TicketMedio = reader.GetDecimal(10),
                        TicketMedioHombres = reader.GetDecimal(11),
                        TicketMedioMujeres = reader.GetDecimal(12)
                    };
                    resultados.Add(item);
                }
            }
            // Callers receive a list even though it always holds a single row.
            return resultados;
        }

        /// <summary>
        /// Builds one forecast row per appointment whose fechaInicio lies in the inclusive range,
        /// ordered by fechaInicio. Left outer joins keep appointments that have no employee or no
        /// services. In that case the name columns are NULL, COUNT(S.servicioID) is 0 and the sums
        /// are NULL, which the mapping turns into null names and 0 amounts. For example, an
        /// appointment with one service at 20 under impuestoID 1 and one at 15 under impuestoID 3
        /// gives NumServicios 2, PvpTotal 35, PvpTotalWithImp1 20, PvpTotalWithImp3 15, and 0 in
        /// the other tax columns.
        /// </summary>
        public static List<PrevisionVentasInforme> GetPrevisionVentasByAppointments(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<PrevisionVentasInforme> resultados = new List<PrevisionVentasInforme>();

            StringBuilder sb = new StringBuilder();
            // A price whose impuestoID is not 1 to 5 counts only in pvpTotal, so the five split
            // columns can add up to less than the total. ORDER BY fechaInicio puts the rows in
            // chronological order, which the list keeps.
            sb.Append(@"SELECT 
	                    A.agendaID, 
	                    A.fechaInicio, 
	                    E.nombre, 
	                    E.apellidos,
	                    A.clienteID,
	                    Count(S.servicioID) numServicios,
	                    SUM(S.pvp) pvpTotal,
	                    SUM(CASE WHEN impuestoID = 1 THEN S.pvp ELSE 0 END) PvpTotalWithImp1,
	                    SUM(CASE WHEN impuestoID = 2 THEN S.pvp ELSE 0 END) PvpTotalWithImp2,
	                    SUM(CASE WHEN impuestoID = 3 THEN S.pvp ELSE 0 END) PvpTotalWithImp3,
	                    SUM(CASE WHEN impuestoID = 4 THEN S.pvp ELSE 0 END) PvpTotalWithImp4,
	                    SUM(CASE WHEN impuestoID = 5 THEN S.pvp ELSE 0 END) PvpTotalWithImp5
                    FROM 
	                    Agenda A left outer join 
	                    Empleado E ON E.empleadoid=A.recursoID left outer join 
	                    AgendaServicios AgS ON AgS.AgendaID = A.AgendaID left outer join
	                    Servicio S ON S.servicioID = AgS.servicioID 
                    WHERE 
	                    A.fechaInicio BETWEEN @fechaInicial AND @fechaFinal
                    GROUP BY
	                    A.agendaID, 
	                    A.fechaInicio, 
	                    E.nombre, 
	                    E.apellidos,
	                    A.clienteID
                    ORDER BY 
	                    fechaInicio
                    ");

            DbCommand dCommand = DatabaseObj.Current.GetSqlStringCommand(sb.ToString());
            // A null bound goes as DBNull, and BETWEEN against NULL matches no appointment, so
            // either bound missing gives an empty list.
            DatabaseObj.Current.AddInParameter(dCommand, "@fechaInicial", DbType.DateTime, fechaInicial.HasValue ? fechaInicial.Value : (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(dCommand, "@fechaFinal", DbType.DateTime, fechaFinal.HasValue ? fechaFinal.Value : (object)DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dCommand))
            {
                while (reader.Read())
                {
                    // ClienteNombre is not part of the query and always starts as an empty string
                    // here. Employee names fall back to null and amounts to 0 wherever the left
                    // joins found nothing; NumServicios needs no fallback because COUNT never
                    // returns NULL.
                    PrevisionVentasInforme item = new PrevisionVentasInforme()
                    {
                        AgendaID = reader.GetInt32(0),
                        FechaInicio = reader.GetDateTime(1),
                        ClienteID = !reader.IsDBNull(4) ? reader.GetGuid(4) : Guid.Empty,
                        ClienteNombre = string.Empty,
                        EmpleadoNombre = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                        EmpleadoApellidos = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                        NumServicios = reader.GetInt32(5),
                        PvpTotal = !reader.IsDBNull(6) ? reader.GetDecimal(6) : 0,
                        PvpTotalWithImp1 = !reader.IsDBNull(7) ? reader.GetDecimal(7) : 0,
                        PvpTotalWithImp2 = !reader.IsDBNull(8) ? reader.GetDecimal(8) : 0,
                        PvpTotalWithImp3 = !reader.IsDBNull(9) ? reader.GetDecimal(9) : 0,
                        PvpTotalWithImp4 = !reader.IsDBNull(10) ? reader.GetDecimal(10) : 0,
                        PvpTotalWithImp5 = !reader.IsDBNull(11) ? reader.GetDecimal(11) : 0
                    };
                    resultados.Add(item);
                }

            }
            return resultados;
        }

        /// <summary>
        /// Lists clients whose fechaNacimiento has the same day and month as the database server's
        /// current date, ignoring the year. On 15 March, a client born on 15 March 1980 is
        /// returned. A client born on 29 February matches only on days that are themselves 29
        /// February. eliminado must equal 0 exactly, so a NULL eliminado leaves the client out,
        /// unlike the COALESCE used in the statistics query.
        /// </summary>
        public static List<ClienteSearchResult> GetClientesByCumpleaños()
        {
            List<ClienteSearchResult> result = new List<ClienteSearchResult>();
            // codigo is converted to text and NULL becomes an empty string, so column 6 always
            // reads as a string. The other text columns get no such fallback in the SQL.
            string sql = @"SELECT 
                    clienteID,
                    nombre,
                    apellidos,
                    telefonoFijo,
                    telefonoMovil,
                    nif, 
                    COALESCE(CONVERT(nvarchar(30), codigo), '') AS Codigo 
                    FROM cliente
                    WHERE 
                    eliminado = 0 AND
                    datepart(day,fechaNacimiento) = datepart(day,getdate()) 
                    and datepart(month,fechaNacimiento) = datepart(month,getdate())
                    ";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // GetString expects a non-null value, so nombre and apellidos need to be
                    // filled for a row to be read. Missing phone numbers and nif are read as null.
                    ClienteSearchResult row = new ClienteSearchResult();
                    row.ClienteID = reader.GetGuid(0);
                    row.Nombre = reader.GetString(1);
                    row.Apellidos = reader.GetString(2);
                    row.TelefonoFijo = !reader.IsDBNull(3) ? reader.GetString(3) : null;
                    row.TelefonoMovil = !reader.IsDBNull(4) ? reader.GetString(4) : null;
                    row.Nif = !reader.IsDBNull(5) ? reader.GetString(5) : null;
                    row.Codigo = reader.GetString(6);
                    result.Add(row);
                }
            }

            return result;
        }
        /// <summary>
        /// Despite its name, returns the next free citaRecursivaID, which is the largest one in
        /// Agenda plus one. With no Agenda rows, or only NULL values, COALESCE yields 0 and the
        /// result is 1. With a current maximum of 7 it returns 8.
        /// </summary>
        public static int GetLastCitaRecursivaID()
        {
            int result = 0;
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT COALESCE(MAX(citaRecursivaID),0) FROM Agenda");
            // The unboxing cast requires the scalar to come back as an int. Any other numeric type
            // fails here.
            result = (int)DatabaseObj.Current.ExecuteScalar(cmd);
            result++;
            return result;
        }
        /// <summary>
        /// Returns every Agenda row sharing the given citaRecursivaID, in whatever order the
        /// database returns them. SELECT * is read by ordinal, so the mapping assumes Agenda's
        /// columns sit in the order the assignments below read them. Adding or reordering table
        /// columns shifts every read after the change.
        /// </summary>
        public static List<AgendaRow> GetCitasRecursivasByID(int citaRecursivaID)
        {
           List<AgendaRow> result = new List<AgendaRow>();
           string sql = @"SELECT 
                                    *
                                    FROM Agenda
                                    WHERE 
                                    citaRecursivaID = @citaRecursivaID
                                    ";
          DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
          DatabaseObj.Current.AddInParameter(cmd, "@citaRecursivaID", DbType.Int32, citaRecursivaID);
          using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
          {
              while (reader.Read())
              {
                  AgendaRow row = new AgendaRow();
                  // Columns 0, 1, 2 and 12 are read without null checks, so the ID, both dates and
                  // Ausencia must be set on every row. Every other column maps NULL to null.
                  row.AgendaID = reader.GetInt32(0);
                  row.FechaInicio = reader.GetDateTime(1);
                  row.FechaFin = reader.GetDateTime(2);
                  row.RecursoID = (reader.IsDBNull(3)) ? (Guid?)null : reader.GetGuid(3);
                  row.ClienteID = (reader.IsDBNull(4)) ? (Guid?)null : reader.GetGuid(4);
                  row.ServicioID = (reader.IsDBNull(5)) ? (long?)null : reader.GetInt64(5);
                  row.Observaciones = (!reader.IsDBNull(6)) ? reader.GetString(6) : null;
                  if (!reader.IsDBNull(7)) row.NombreCliente = reader.GetString(7); else row.NombreCliente = null;
                  if (!reader.IsDBNull(8)) row.ApellidosCliente = reader.GetString(8); else row.ApellidosCliente = null;
                  if (!reader.IsDBNull(9)) row.Tlf = reader.GetString(9); else row.Tlf = null;
                  row.TicketID = (reader.IsDBNull(10)) ? (int?)null : reader.GetInt32(10);
                  row.CitaRecursivaID = (reader.IsDBNull(11)) ? (int?)null : reader.GetInt32(11);
                  row.Ausencia = reader.GetBoolean(12);
                  result.Add(row);
              }
          }

          return result;
        }
        /// <summary>
        /// Returns one Comentario per non-deleted comment on lines of the client's closed,
        /// non-cancelled tickets. Nombre is the first non-null of the product, service or bono
        /// name, in that order, or else an empty string. The inner joins drop lines with no
        /// matching employee or no comment, and a line with two comments yields two rows. Pvp
        /// receives t.total, the whole ticket's total, so every line of one ticket shows the same
        /// amount.
        /// </summary>
        public static List<Comentario> GetTicketComentariosByClienteID(Guid clienteID)
        {
            List<Comentario> result = new List<Comentario>();
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                                                            SELECT tl.ticketlineaid, t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, t.total as PVP, e.nombre as Empleado, tc.comentario from ticketlinea as tl
                                                            INNER join ticket as t on t.ticketid = tl.ticketid
                                                            LEFT join producto as p on p.productoid = tl.productoid
                                                            LEFT join servicio as s on s.servicioid = tl.servicioid
                                                            LEFT join bono as b on b.bonoid = tl.bonoid
                                                            INNER join empleado as e on e.empleadoid = tl.empleadoid
                                                            INNER join ticketcomentario as tc on tc.ticketlineaid = tl.ticketlineaid
                                                            WHERE t.clienteid = @clienteID
                                                            AND t.cerrado = 1 AND t.cancelado = 0
                                                            AND tc.eliminado = 0");
            // The client ID is a non-nullable Guid here, so the list is empty only when that
            // client has no matching comments.
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    Comentario comentario = new Comentario();
                    // Ordinals follow the SELECT above, which selects no comment ID, so
                    // TicketComentarioID is not set here.
                    comentario.TicketlineaID = reader.GetInt32(0);
                    comentario.Fecha = reader.GetDateTime(1);
                    comentario.Nombre = reader.GetString(2);
                    comentario.Pvp = reader.GetDecimal(3);
                    comentario.Empleado = reader.GetString(4);
                    comentario.TextoComentario = reader.GetString(5);
                    result.Add(comentario);
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the same joins and name rule as the by-client query, but limits the results to one
        /// ticket and drops the cerrado test. Comments on an open ticket that is not cancelled are
        /// therefore returned too. Deleted comments are still excluded.
        /// </summary>
        public static List<Comentario> GetTicketComentariosByTicketID(int ticketID)
        {
            List<Comentario> result = new List<Comentario>();
            // tc.ticketcomentarioID is selected first, which shifts every later ordinal up by one
            // compared with the by-client query.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                                                        SELECT tc.ticketcomentarioID, tl.ticketlineaid, t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, t.total as PVP, e.nombre as Empleado, tc.comentario from ticketlinea as tl
                                                        INNER join ticket as t on t.ticketid = tl.ticketid
                                                        LEFT join producto as p on p.productoid = tl.productoid
                                                        LEFT join servicio as s on s.servicioid = tl.servicioid
                                                        LEFT join bono as b on b.bonoid = tl.bonoid
                                                        INNER join empleado as e on e.empleadoid = tl.empleadoid
                                                        INNER join ticketcomentario as tc on tc.ticketlineaid = tl.ticketlineaid
                                                        WHERE t.cancelado = 0
                                                        AND tc.eliminado = 0
                                                        AND t.ticketID = @ticketID");
            DatabaseObj.Current.AddInParameter(cmd, "@ticketID", DbType.Int32, ticketID);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    Comentario comentario = new Comentario();
                    comentario.TicketComentarioID = reader.GetInt32(0);
                    comentario.TicketlineaID = reader.GetInt32(1);
                    comentario.Fecha = reader.GetDateTime(2);
                    comentario.Nombre = reader.GetString(3);
                    comentario.Pvp = reader.GetDecimal(4);
                    comentario.Empleado = reader.GetString(5);
                    comentario.TextoComentario = reader.GetString(6);
                    result.Add(comentario);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the raw ticketcomentario rows for one line with no eliminado filter, so deleted
        /// comments are included with Eliminado set to true. SELECT * is read by ordinal, so the
        /// table's column order must match the six reads below.
        /// </summary>
        public static List<TicketComentarioRow> GetTicketComentariosByTicketLineaID(int ticketlineaID)
        {
            List<TicketComentarioRow> result = new List<TicketComentarioRow>();
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT * FROM ticketcomentario WHERE ticketlineaID = @ticketlineaID");
            DatabaseObj.Current.AddInParameter(cmd, "@ticketlineaID", DbType.Int32, ticketlineaID);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    TicketComentarioRow comentario = new TicketComentarioRow();
                    comentario.TicketComentarioID = reader.GetInt32(0);
                    comentario.TicketLineaID = reader.GetInt32(1);
                    comentario.Fecha = reader.GetDateTime(2);
                    comentario.EmpleadoID = reader.GetGuid(3);
                    comentario.Comentario = reader.GetString(4);
                    comentario.Eliminado = reader.GetBoolean(5);
                    result.Add(comentario);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns comments on one client's ticket lines whose fecha is on or after fechaInicial.
        /// Unlike the other comment queries, it applies no cerrado, cancelado or eliminado test, so
        /// comments on cancelled tickets and deleted comments are included. The unqualified fecha
        /// is resolved by the database among the joined tables.
        /// </summary>
        public static List<Comentario> GetClienteComentarios(Guid? clienteID, DateTime? fechaInicial)
        {
            List<Comentario> resultado = new List<Comentario>();
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"              
                        SELECT tl.ticketlineaid, t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, 
                        t.total as PVP, e.nombre as Empleado, tc.comentario from ticketlinea as tl
                        INNER join ticket as t on t.ticketid = tl.ticketid
                        LEFT join producto as p on p.productoid = tl.productoid
                        LEFT join servicio as s on s.servicioid = tl.servicioid
                        LEFT join bono as b on b.bonoid = tl.bonoid
                        INNER join empleado as e on e.empleadoid = tl.empleadoid
                        INNER join ticketcomentario as tc on tc.ticketlineaid = tl.ticketlineaid
                        WHERE t.clienteid = @clienteID
                        AND fecha >= @fechaInicial");
            // A null clienteID or fechaInicial is sent as DBNull. A comparison with NULL is never
            // true, so either value missing yields an empty list.
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID.HasValue ? clienteID.Value : (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial.HasValue ? fechaInicial.Value : (object)DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    Comentario comentario = new Comentario();
                    // The column layout matches the by-client query, so the same ordinals apply
                    // and TicketComentarioID is not set.
                    comentario.TicketlineaID = reader.GetInt32(0);
                    comentario.Fecha = reader.GetDateTime(1);
                    comentario.Nombre = reader.GetString(2);
                    comentario.Pvp = reader.GetDecimal(3);
                    comentario.Empleado = reader.GetString(4);
                    comentario.TextoComentario = reader.GetString(5);

                    resultado.Add(comentario);
                }
            }
            return resultado;
        }
    }
}
