/*
 * Runs read-only reporting queries against the salon database and turns each result into either a
 * list of report rows or a single decimal total. Every method follows the same pattern: build a
 * SQL string command through DatabaseObj.Current, add its nullable arguments as parameters (DBNull
 * when null), then read rows by column position or take one scalar. Most queries keep only tickets
 * flagged closed and not cancelled, and all of them filter by an inclusive date range using
 * BETWEEN. The methods keep no state of their own, so they can be called in any order.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact

{
    /// <summary>
    /// Holds only static query methods and no fields; each call builds a fresh command, so nothing
    /// carries over from one report to the next.
    /// </summary>
    internal sealed partial class SPs
    {
        /// <summary>
        /// Returns voucher sales for closed, uncancelled tickets, one row per ticket timestamp,
        /// voucher name and department, in that order. A null empleadoID lets every employee
        /// through.
        /// </summary>
        public static List<HistorialVentasItem> GetHistorialVentasBonosPorEmpleadosDesglosado(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<HistorialVentasItem> historial = new List<HistorialVentasItem>();
            // Only pure voucher lines take part: a BonoID must match, and both ServicioID and
            // ProductoID must be null. PVP averages each line's unit price, and a zero-quantity
            // line counts as 0. For example, a line of 2 units totalling 50 and a line of 1 unit
            // totalling 20 give unit prices of 25 and 20, so PVP is 22.5. The department join is
            // outer, so a voucher without a department still appears. Because Ticket.fechaHora is
            // in GROUP BY, sales of the same voucher at different times stay in separate rows.
            DbCommand sqlCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                                                                        SELECT 
	                                                                        Bono.nombre,
	                                                                        SUM(TicketLinea.cantidad) AS Cantidad,
	                                                                        AVG(CASE WHEN TicketLinea.cantidad = 0 THEN 0 ELSE TicketLinea.totalLinea/TicketLinea.cantidad END) AS PVP,
	                                                                        SUM(TicketLinea.totalLinea) AS TotalLinea,
	                                                                        SUM(TicketLinea.totalImpuesto) AS TotalImpuesto,
	                                                                        SUM(COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0)) AS Base,
                                                                            Departamento.Nombre,
                                                                            Ticket.fechaHora
                                                                        FROM 
	                                                                        Ticket 
                                                                        INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
                                                                        INNER JOIN Bono ON Bono.BonoID = TicketLinea.BonoID 
                                                                        INNER JOIN Empleado ON Empleado.empleadoID = TicketLinea.empleadoID 
                                                                        LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Bono.departamentoID
                                                                        WHERE 
	                                                                        Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND
	                                                                        TicketLinea.BonoID = Bono.BonoID AND 
	                                                                        TicketLinea.ServicioID IS NULL AND	
	                                                                        TicketLinea.ProductoID IS NULL AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
	                                                                        Empleado.EmpleadoID = COALESCE(@empleadoid, Empleado.EmpleadoID)
                                                                        GROUP BY 
	                                                                        Ticket.fechaHora, Bono.Nombre, Departamento.Nombre
                                                                        ORDER BY
	                                                                        Ticket.fechaHora, Bono.Nombre, Departamento.Nombre");
            // COALESCE(@empleadoid, Empleado.EmpleadoID) turns a null employee into a filter that
            // matches every row. That is why null is sent as DBNull instead of leaving the
            // parameter out.
            DatabaseObj.Current.AddInParameter(sqlCommand, "@empleadoid", DbType.Guid, (empleadoID == null) ? DBNull.Value : (object)empleadoID.Value);
            // A null date becomes DBNull, and BETWEEN against NULL is never true, so a missing
            // bound on either side yields no rows. Both bounds are inclusive.
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaInicial", DbType.DateTime, (fechaInicial == null) ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaFinal", DbType.DateTime, (fechaFinal == null) ? DBNull.Value : (object)fechaFinal.Value);

            // Columns are read by position, so the SELECT order above and these ordinal indexes
            // must change together.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(sqlCommand))
            {
                while (reader.Read())
                {
                    // Base is read with a DBNull check and becomes a null decimal? when the
                    // database returns NULL for it.
                    HistorialVentasItem historialItem = new HistorialVentasItem
                    {
                        Nombre = reader.GetString(0),
                        Cantidad = reader.GetInt32(1),
                        Pvp = reader.GetDecimal(2),
                        TotalLinea = reader.GetDecimal(3),
                        TotalImpuesto = reader.GetDecimal(4),
                        Base = (reader.IsDBNull(5)) ? new decimal?() : reader.GetDecimal(5),
                        Departamento = reader.IsDBNull(6) ? null : reader.GetString(6),
                        FechaHora = reader.GetDateTime(7)

                    };
                    historial.Add(historialItem);
                }
            }

            return historial;
        }

        /// <summary>
        /// Sums every balance movement (importe) whose fechaHora falls inside the inclusive range,
        /// for one employee or for all employees when empleadoID is null. It does not matter what
        /// produced the movement. COALESCE turns an empty match into 0, so the scalar is a number
        /// rather than NULL when nothing qualifies, including when a date argument is null.
        /// </summary>
        public static decimal? GetComisionesPorEmpleados(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            DbCommand sqlCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                                                                    SELECT COALESCE(SUM(importe),0) FROM EmpleadoSaldoMovimiento
                                                                    WHERE 
	                                                                        fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
	                                                                        EmpleadoID = COALESCE(@empleadoid, EmpleadoID)
                                                                    ");


            DatabaseObj.Current.AddInParameter(sqlCommand, "@empleadoid", DbType.Guid, (empleadoID == null) ? DBNull.Value : (object)empleadoID.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaInicial", DbType.DateTime, (fechaInicial == null) ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaFinal", DbType.DateTime, (fechaFinal == null) ? DBNull.Value : (object)fechaFinal.Value);
            // The scalar is unboxed to decimal and returned through the nullable return type, so a
            // successful call hands back a value, never null.
            return (decimal)DatabaseObj.Current.ExecuteScalar(sqlCommand);
        }

        /// <summary>
        /// Sums the balance movements tied to product lines. A movement is linked to a ticket line
        /// when it belongs to the line's employee and its Concepto text equals 'Ticket Nº '
        /// followed by the ticket's code. A movement whose text is written any other way is not
        /// counted. The date filter applies to the movement's own fechaHora, not to the ticket's.
        /// </summary>
        public static decimal? GetComisionesProductoPorEmpleados(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // Ticket is joined only to supply ticketCode for the Concepto comparison. The employee
            // filter is applied to the movement's EmpleadoID, and a null @empleadoid matches every
            // employee.
            DbCommand sqlCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                                                                        SELECT 
                                                                            Coalesce(SUM(EmpleadoSaldoMovimiento.importe),0) 
                                                                        FROM 
                                                                            EmpleadoSaldoMovimiento 
                                                                        WHERE 
                                                                            EXISTS (SELECT 1 FROM ticketlinea 
                                                                            INNER JOIN TICKET on ticket.ticketid = ticketlinea.ticketid
                                                                            WHERE ticketlinea.empleadoid = EmpleadoSaldoMovimiento.empleadoid AND EmpleadoSaldoMovimiento.Concepto = ('Ticket Nº ' + Ticket.ticketCode) AND
                                                                            ticketlinea.productoID is not null) AND
                                                                            EmpleadoSaldoMovimiento.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
                                                                            EmpleadoSaldoMovimiento.EmpleadoID = COALESCE(@empleadoid, EmpleadoSaldoMovimiento.EmpleadoID)
                                                                    ");


            DatabaseObj.Current.AddInParameter(sqlCommand, "@empleadoid", DbType.Guid, (empleadoID == null) ? DBNull.Value : (object)empleadoID.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaInicial", DbType.DateTime, (fechaInicial == null) ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaFinal", DbType.DateTime, (fechaFinal == null) ? DBNull.Value : (object)fechaFinal.Value);
            // As in GetComisionesPorEmpleados, COALESCE yields 0 when no movement matches, and
            // that 0 is what the decimal cast receives.
            return (decimal)DatabaseObj.Current.ExecuteScalar(sqlCommand);
        }

        /// <summary>
        /// Same shape as the product query, but only lines carrying a servicioID count. The result
        /// is the movement total attached to tickets that include service lines by that employee.
        /// </summary>
        public static decimal? GetComisionesServicioPorEmpleados(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // The only difference from the product and voucher variants is the servicioID test in
            // WHERE. If the Concepto text format ever changes, all three queries must change with
            // it.
            DbCommand sqlCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                                                                        SELECT 
                                                                            Coalesce(SUM(EmpleadoSaldoMovimiento.importe),0) 
                                                                        FROM 
                                                                           EmpleadoSaldoMovimiento 
                                                                        WHERE 
                                                                            EXISTS (SELECT 1 FROM ticketlinea 
                                                                            INNER JOIN TICKET on ticket.ticketid = ticketlinea.ticketid
                                                                            WHERE ticketlinea.empleadoid = EmpleadoSaldoMovimiento.empleadoid AND EmpleadoSaldoMovimiento.Concepto = ('Ticket Nº ' + Ticket.ticketCode) AND
                                                                            ticketlinea.servicioID is not null) AND
                                                                            EmpleadoSaldoMovimiento.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
                                                                            EmpleadoSaldoMovimiento.EmpleadoID = COALESCE(@empleadoid, EmpleadoSaldoMovimiento.EmpleadoID)
                                                                    ");


            DatabaseObj.Current.AddInParameter(sqlCommand, "@empleadoid", DbType.Guid, (empleadoID == null) ? DBNull.Value : (object)empleadoID.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaInicial", DbType.DateTime, (fechaInicial == null) ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaFinal", DbType.DateTime, (fechaFinal == null) ? DBNull.Value : (object)fechaFinal.Value);
            return (decimal)DatabaseObj.Current.ExecuteScalar(sqlCommand);
        }

        /// <summary>
        /// Voucher variant of the same query: only ticket lines with a bonoID take part. The
        /// movement is still matched by employee and by the 'Ticket Nº ' + ticketCode text.
        /// </summary>
        public static decimal? GetComisionesBonoPorEmpleados(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // The dates bind to the movement's fechaHora. A movement recorded on a later day than
            // its ticket is therefore counted in the range that holds the movement's date.
            DbCommand sqlCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                                                                        SELECT 
                                                                            Coalesce(SUM(EmpleadoSaldoMovimiento.importe),0) 
                                                                        FROM 
                                                                            EmpleadoSaldoMovimiento 
                                                                        WHERE 
                                                                            EXISTS (SELECT 1 FROM ticketlinea 
                                                                            INNER JOIN TICKET on ticket.ticketid = ticketlinea.ticketid
                                                                            WHERE ticketlinea.empleadoid = EmpleadoSaldoMovimiento.empleadoid AND EmpleadoSaldoMovimiento.Concepto = ('Ticket Nº ' + Ticket.ticketCode) AND
                                                                            ticketlinea.bonoID is not null) AND
                                                                            EmpleadoSaldoMovimiento.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
                                                                            EmpleadoSaldoMovimiento.EmpleadoID = COALESCE(@empleadoid, EmpleadoSaldoMovimiento.EmpleadoID)
                                                                    ");


            DatabaseObj.Current.AddInParameter(sqlCommand, "@empleadoid", DbType.Guid, (empleadoID == null) ? DBNull.Value : (object)empleadoID.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaInicial", DbType.DateTime, (fechaInicial == null) ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(sqlCommand, "@fechaFinal", DbType.DateTime, (fechaFinal == null) ? DBNull.Value : (object)fechaFinal.Value);
            return (decimal)DatabaseObj.Current.ExecuteScalar(sqlCommand);
        }

        /// <summary>
        /// Lists every closed, uncancelled ticket in the range with its summed tax and line totals,
        /// ordered by ticket time. The outer join together with COALESCE keeps tickets that have no
        /// lines and reports 0 for both sums instead of dropping them.
        /// </summary>
        public static List<TicketHistory> GetTicketsExtensoInformeByDate(DateTime? fechaInicial,DateTime? fechaFinal)
        {
            List<TicketHistory> list = new List<TicketHistory>();
            // Grouping by ticketID together with its code and time gives exactly one row per
            // ticket. For example, a ticket with lines of 12.10 and 24.20, carrying tax of 2.10
            // and 4.20, yields Total 36.30 and ImporteImpuesto 6.30.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                @"SELECT  
                        T.ticketID,
	                    T.ticketCode,
	                    T.fechaHora,
	                    COALESCE(SUM(TL.totalImpuesto),0),
                        COALESCE(SUM(TL.totalLinea),0)
                    FROM 
	                    Ticket T 
                        LEFT OUTER JOIN TicketLinea TL ON TL.ticketID = T.ticketID
                    WHERE
	                    T.cerrado = 1 AND T.cancelado = 0 
                        AND (T.fechaHora between @fechaInicial and @fechaFinal)
                    GROUP BY 
                        T.ticketID,
	                    T.ticketCode,
	                    T.fechaHora
                    ORDER BY
	                    T.fechaHora
                    ");
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial == null ? DBNull.Value : ((object)fechaInicial.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal == null ? DBNull.Value : ((object)fechaFinal.Value));




            // COALESCE makes both sums non-null, which is why they are wrapped into decimal?
            // without a DBNull check.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    TicketHistory item = new TicketHistory
                    {
                        TicketID = reader.GetInt32(0),
                        TicketCode = reader.GetString(1),
                        FechaHora = reader.GetDateTime(2),
                        ImporteImpuesto = new decimal?(reader.GetDecimal(3)),
                        Total = new decimal?(reader.GetDecimal(4))
                    };
                    list.Add(item);
                }
            }
            return list;

        }

        /// <summary>
        /// Ranks clients by total spend on closed, uncancelled tickets in the range, largest first.
        /// The total comes from the Ticket.Total column rather than from summing ticket lines. The
        /// inner join leaves out clients with no qualifying ticket and tickets with no client.
        /// </summary>
        public static List<RankingVentas> GetTicketsAgrupadosByCLientByDateTotalVentas(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<RankingVentas> list = new List<RankingVentas>();
            // numTIckets counts every qualifying ticket of the client, so three tickets on the
            // same day count as three here, unlike in the attendance ranking.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                        @"
                   select 
                        c.clienteID, 
                        c.nombre,
                        c.apellidos,
                        Count(T.ticketID) numTIckets,
                        sum(T.Total) Total

                        from Cliente c 
                            join Ticket T ON c.clienteID = T.clienteID
                        WHERE  T.cerrado = 1 AND T.cancelado = 0 
                        AND (T.fechaHora between @fechaInicial and @fechaFinal)

                        group by c.clienteID, c.nombre, c.apellidos
                        order by Total desc
                        ");
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial == null) ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal == null) ? DBNull.Value : (object)fechaFinal.Value);




            // Column 0 is read as a Guid to match Cliente.clienteID, and the rows keep the
            // descending order set by the SQL.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    RankingVentas item = new RankingVentas
                    {
                        ClientID = reader.GetGuid(0),
                        Nombre = reader.GetString(1),
                        Apellidos = reader.GetString(2),
                        CantidadTickets = reader.GetInt32(3),
                        TotalVentasCliente = reader.GetDecimal(4)
                    };
                    list.Add(item);
                }
            }
            return list;

        }

        /// <summary>
        /// Ranks clients by attendance, highest first, and also reports each client's total ticket
        /// count. Attendance is the number of distinct days with at least one closed, uncancelled
        /// ticket.
        /// </summary>
        public static List<RankingAsistencias> GetTicketsAgrupadosByCLientByDateTotalAsistenciasByDay(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<RankingAsistencias> list = new List<RankingAsistencias>();
            // The inner query reduces each client's tickets to one row per calendar day. It does
            // this by converting fechaHora to a date-only string with style 111 and grouping on
            // that string. The outer query then counts those day rows and sums their ticket
            // counts. For example, a client with two tickets on one day and one ticket on another
            // gets Asistencias 2 and cantTickets 3.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                        @"
                              select  clienteID, nombre, apellidos ,count(Fecha) Asistencias, sum(cant_Tickets) cantTickets
                                     from (
                                            select 
                                                c.clienteID,
                                                c.nombre, c.apellidos,
                                                CONVERT(nvarchar, T.fechaHora, 111) AS Fecha,
                                                count(T.ticketID) Cant_Tickets

                                                 from Cliente c
                                                     inner join Ticket T ON c.clienteID = T.clienteID
                                                 WHERE 
                                                    T.cerrado = 1 AND T.cancelado = 0 
                                                    AND (T.fechaHora between @fechaInicial and @fechaFinal)

                                                group by 
                                                    CONVERT(nvarchar, T.fechaHora, 111),
                                                    c.clienteID,
                                                    c.nombre, c.apellidos
                                          ) resumen
                                    group by clienteID,  nombre, apellidos
                                    order by Asistencias desc
                        ");
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial == null) ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal == null) ? DBNull.Value : (object)fechaFinal.Value);




            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Column 3 is the day count and column 4 the ticket count. For any client the
                    // first is never larger than the second, since each counted day has at least
                    // one ticket.
                    RankingAsistencias item = new RankingAsistencias
                    {
                        ClientID = reader.GetGuid(0),
                        Nombre = reader.GetString(1),
                        Apellidos = reader.GetString(2),
                        CantidadAsistencias = reader.GetInt32(3),
                        CantidadTickets = reader.GetInt32(4)
                    };
                    list.Add(item);
                }
            }
            return list;

        }

        /// <summary>
        /// Produces one row per calendar day, ordered by day, with the number of tickets, the tax,
        /// the line total and the amount received under each payment type. baseImponible is not
        /// read from the database; it is worked out after each row is read.
        /// </summary>
        public static List<TicketByDay> GetTicketsAgrupadosInformeByDate(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<TicketByDay> list = new List<TicketByDay>();
            // Lines and payments are each summed per ticket in their own derived table before the
            // join. Without that, a ticket with 3 lines and 2 payments would add its lines twice
            // and its payments three times. Because both joins are inner, a ticket with no lines
            // or no payments drops out of the day totals and the day count. The payment subquery
            // spreads importe into one column per pagoTipoID value through CASE, and any other
            // type adds 0.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                        @"
                    SELECT 
                        Count(T.ticketID) numTicket,
                        CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103) AS fecha,
                        SUM(TL.TL_Impuesto) AS TL_Impuesto,
                        SUM(TL.TL_Total) AS TL_Total,
	                    SUM(TP.PagoEfectivo) AS TP_PagoEfectivo,
	                    SUM(TP.PagoTarjeta) AS TP_PagoTarjeta,
	                    SUM(TP.PagoCredito) AS TP_PagoCredito,
	                    --SUM(TP.PagoPuntos) + SUM(T.pagoPorPuntos) AS TP_PagoPuntos,
	                    --SUM(TP.PagoInvitacion) + SUM(T.invitacion) AS TP_PagoInvitacion
	                    SUM(TP.PagoPuntos) AS TP_PagoPuntos,
	                    SUM(TP.PagoInvitacion) AS TP_PagoInvitacion,
	                    SUM(TP.PagoTalon) AS TP_PagoTalon
                    FROM 
                        Ticket T INNER JOIN 
	                    (
		                    SELECT
			                    TL.ticketID,
			                    SUM(TL.totalImpuesto) TL_Impuesto,
			                    SUM(TL.totalLinea) TL_Total
		                    FROM TicketLinea TL
		                    GROUP BY TL.ticketID
	                    ) TL ON TL.ticketID = T.ticketID INNER JOIN
	                    (
		                    SELECT
			                    TP.ticketID,
			                    SUM(CASE WHEN pagoTipoID = 1 THEN importe ELSE 0 END) PagoCredito,
			                    SUM(CASE WHEN pagoTipoID = 2 THEN importe ELSE 0 END) PagoEfectivo,
			                    SUM(CASE WHEN pagoTipoID = 3 THEN importe ELSE 0 END) PagoInvitacion,
			                    SUM(CASE WHEN pagoTipoID = 4 THEN importe ELSE 0 END) PagoTarjeta,
			                    SUM(CASE WHEN pagoTipoID = 6 THEN importe ELSE 0 END) PagoPuntos,
			                    SUM(CASE WHEN pagoTipoID = 5 THEN importe ELSE 0 END) PagoTalon
		                    FROM TicketPago TP
		                    GROUP BY TP.ticketID
			
	                    ) TP ON TP.ticketID = T.ticketID 
                    WHERE
                        T.cerrado = 1 AND T.cancelado = 0 
                        AND (T.fechaHora between @fechaInicial and @fechaFinal)
                    GROUP BY 
                        CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103)
                    ORDER BY 
                        CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103)");
            // The range is compared against the full timestamp, while grouping uses the nested
            // CONVERT through style 103 and back to datetime, which keeps only the date. An end
            // bound at midnight therefore leaves out tickets from later that same day.
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial == null) ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal == null) ? DBNull.Value : (object)fechaFinal.Value);




            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Column 9 holds the TP_PagoTalon sum and is stored in pagoOtros. Since every
                    // column is read by index, the position in the SELECT list decides the target
                    // field, not the alias.
                    TicketByDay item = new TicketByDay
                    {
                        numTicket      =  reader.GetInt32(0),
                        day            =  reader.GetDateTime(1),
                        importeImpuesto=  reader.GetDecimal(2),
                        total          =  reader.GetDecimal(3),
                        pagoEfectivo   =  reader.GetDecimal(4),
                        pagoTarjeta    =  reader.GetDecimal(5),
                        pagoCredito    =  reader.GetDecimal(6),
                        pagoPuntos     =  reader.GetDecimal(7),
                        pagoInvitacion =  reader.GetDecimal(8),
                        pagoOtros      =  reader.GetDecimal(9),

                    };
                    // The taxable base is the day's total minus the day's tax. For a day with
                    // total 121.00 and tax 21.00 it comes to 100.00.
                    item.baseImponible = item.total - item.importeImpuesto;
                    list.Add(item);
                }
            }
            return list;

        }

    } // End class

} // End namespace
