/*
 * Turns one client's closed tickets and appointments into report rows grouped by time, read from
 * the local database. Each public static method picks a fixed SQL text, binds the client, the date
 * range and any optional catalogue filters as parameters, and runs the query through
 * DatabaseObj.Current. It maps each result row into a new entity and returns the rows as a list in
 * chronological order. Sales rows sum ticket line totals per month or per day. Appointment rows
 * count Agenda entries per month or per day, or report only the latest start time. No state is
 * kept between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Holds no fields; every method is static and self-contained, and each opens and disposes its
    /// own reader.
    /// </summary>
    public sealed class SPHistory
    {
        /// <summary>
        /// Returns one row for each calendar month in which the client has matching ticket lines,
        /// with the summed line totals for that month. Months without sales are absent rather than
        /// zero, and an empty list means nothing matched. The two flags choose which kinds of line
        /// are counted, and the three nullable IDs narrow the lines by the catalogue data of their
        /// product, service or voucher.
        /// </summary>
        public static List<VentaClienteHistory> GetVentasClienteInformeByMonth(Guid clienteID, DateTime fechaInicial,
            DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID,
            bool inclProd, bool inclServBonus)
        {
            List<VentaClienteHistory> retVal = new List<VentaClienteHistory>();
            // strSql starts empty, but every branch below assigns it, so the command never runs
            // with empty text.
            String strSql = String.Empty;
         
            // There are only three cases: both flags give products, services and vouchers;
            // inclProd alone gives products; every other combination, including both flags false,
            // gives services and vouchers.
            if (inclProd && inclServBonus)
            {
                // Ticket-level conditions keep only the client's closed, uncancelled tickets whose
                // fechaHora lies in the range. A line is kept when at least one joined item exists
                // and passes the filters. For category and class, a NULL parameter makes both
                // sides equal the item's own value or 0, so every item passes. With @categoriaID =
                // 5, an item of category 5 passes, while an item with no category compares 0 = 5
                // and is dropped. The department column is compared without COALESCE, so an item
                // whose departamentoID is NULL never passes that test.
                strSql = @"SELECT
                            Ticket.clienteID as clienteID,
	                        DATEPART(year, Ticket.fechaHora) AS Year, DATEPART(month, Ticket.fechaHora) AS Month,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID  LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID LEFT OUTER JOIN
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN 
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (fechaHora between @fechaInicial and @fechaFinal) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        (   (Producto.ProductoID IS NOT NULL AND
			                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)  AND 
			                        COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID, Producto.categoriaID, 0) AND
			                        COALESCE(Producto.claseID, 0) = COALESCE(@claseID, Producto.claseID, 0) ) 
                            OR  (Servicio.ServicioID IS NOT NULL AND
			                        Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID) AND 
                                    COALESCE(Servicio.categoriaID, 0) = COALESCE(@categoriaID, Servicio.categoriaID, 0) AND
                                    COALESCE(Servicio.claseID, 0) = COALESCE(@claseID, Servicio.claseID, 0) ) 
	                        OR  (Bono.BonoID IS NOT NULL AND
			                        Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID) AND 
                                    COALESCE(Bono.categoriaID, 0) = COALESCE(@categoriaID, Bono.categoriaID, 0) AND
                                    COALESCE(Bono.claseID, 0) = COALESCE(@claseID, Bono.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                            DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora)
	                        ORDER BY DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora)";
            }
            else if (inclProd)
            {
                // Only lines joined to a product can pass, because the whole line filter requires
                // Producto.ProductoID IS NOT NULL. Service and voucher lines are excluded here,
                // although TicketLinea still carries them.
                strSql = @"SELECT
                            Ticket.clienteID as clienteID,
	                        DATEPART(year, Ticket.fechaHora) AS Year, DATEPART(month, Ticket.fechaHora) AS Month,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID 
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (fechaHora between @fechaInicial and @fechaFinal) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        (       (Producto.ProductoID IS NOT NULL AND
			                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)  AND 
			                        COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID, Producto.categoriaID, 0) AND
			                        COALESCE(Producto.claseID, 0) = COALESCE(@claseID, Producto.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                            DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora)
	                        ORDER BY DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora)";
            }
            else
            {
                // Products are not joined here, so a line counts only if it references a service
                // or a voucher that passes the same department, category and class tests as in the
                // combined query.
                strSql = @"SELECT
                            Ticket.clienteID as clienteID,
	                        DATEPART(year, Ticket.fechaHora) AS Year, DATEPART(month, Ticket.fechaHora) AS Month,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
                            TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN 
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (fechaHora between @fechaInicial and @fechaFinal) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        ( (Servicio.ServicioID IS NOT NULL AND
			                        Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID) AND 
                                    COALESCE(Servicio.categoriaID, 0) = COALESCE(@categoriaID, Servicio.categoriaID, 0) AND
                                    COALESCE(Servicio.claseID, 0) = COALESCE(@claseID, Servicio.claseID, 0) ) 
	                        OR  (Bono.BonoID IS NOT NULL AND
			                        Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID) AND 
                                    COALESCE(Bono.categoriaID, 0) = COALESCE(@categoriaID, Bono.categoriaID, 0) AND
                                    COALESCE(Bono.claseID, 0) = COALESCE(@claseID, Bono.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                            DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora)
	                        ORDER BY DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora)";
            }

            // All three query variants use the same six parameter names, so the binding below is
            // shared whichever branch was taken.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID);
            // BETWEEN includes both ends and compares full timestamps, so a fechaFinal at midnight
            // leaves out tickets later on that last day.
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, fechaFinal);
            // The nullable filters are bound as they come; the COALESCE expressions in the SQL are
            // what let a NULL parameter mean no restriction.
            DatabaseObj.Current.AddInParameter(cmd, "@departamentoID", DbType.Int32, departamentoID);
            DatabaseObj.Current.AddInParameter(cmd, "@categoriaID", DbType.Int32, categoriaID);
            DatabaseObj.Current.AddInParameter(cmd, "@claseID", DbType.Int32, claseID);

            // The using block disposes the reader even if mapping a row throws.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                // Rows arrive already sorted by the SQL ORDER BY, so appending them keeps the list
                // chronological without sorting in C#.
                while (reader.Read())
                {
                    VentaClienteHistory info = new VentaClienteHistory();
                    // Column order follows the SELECT list: 0 client, 1 year, 2 month, 3 summed
                    // amount.
                    info.ClienteID = reader.GetGuid(0);
                    // The month bucket is stored as the first day of that month at midnight; year
                    // Y and month 7 become the 1st of July of Y.
                    info.FechaHora = new DateTime(reader.GetInt32(1), reader.GetInt32(2), 1);
                    // SUM yields NULL when every summed totalLinea is NULL. That case is reported
                    // as 0 rather than reaching GetDecimal.
                    if (!reader.IsDBNull(3))
                    {
                        info.Importe = reader.GetDecimal(3);
                    }
                    else
                    {
                        info.Importe = 0;
                    }
                    retVal.Add(info);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Uses the same filtering and branching as the monthly report but groups by calendar day,
        /// so each row holds one day's summed line totals. Days without matching lines are absent.
        /// </summary>
        public static List<VentaClienteHistory> GetVentasClienteInformeByDay(Guid clienteID, DateTime fechaInicial,
            DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID,
            bool inclProd, bool inclServBonus)
        {
            List<VentaClienteHistory> retVal = new List<VentaClienteHistory>();
            String strSql = String.Empty;

            if (inclProd && inclServBonus)
            {
                // Identical to the combined monthly query except that the day part is selected,
                // grouped and sorted as a third date key, which shifts the amount to column 4.
                strSql = @"SELECT
                            Ticket.clienteID as clienteID,
	                        DATEPART(year, Ticket.fechaHora) AS Year, DATEPART(month, Ticket.fechaHora) AS Month, DATEPART(day, Ticket.fechaHora) AS Day,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID  LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID LEFT OUTER JOIN
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN 
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (fechaHora between @fechaInicial and @fechaFinal) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        (   (Producto.ProductoID IS NOT NULL AND
			                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)  AND 
			                        COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID, Producto.categoriaID, 0) AND
			                        COALESCE(Producto.claseID, 0) = COALESCE(@claseID, Producto.claseID, 0) ) 
                            OR  (Servicio.ServicioID IS NOT NULL AND
			                        Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID) AND 
                                    COALESCE(Servicio.categoriaID, 0) = COALESCE(@categoriaID, Servicio.categoriaID, 0) AND
                                    COALESCE(Servicio.claseID, 0) = COALESCE(@claseID, Servicio.claseID, 0) ) 
	                        OR  (Bono.BonoID IS NOT NULL AND
			                        Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID) AND 
                                    COALESCE(Bono.categoriaID, 0) = COALESCE(@categoriaID, Bono.categoriaID, 0) AND
                                    COALESCE(Bono.claseID, 0) = COALESCE(@claseID, Bono.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                            DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora), DATEPART(day, Ticket.fechaHora)
	                        ORDER BY DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora),DATEPART(day, Ticket.fechaHora)";
            }
            else if (inclProd)
            {
                strSql = @"SELECT
                            Ticket.clienteID as clienteID,
	                        DATEPART(year, Ticket.fechaHora) AS Year, DATEPART(month, Ticket.fechaHora) AS Month, DATEPART(day, Ticket.fechaHora) AS Day,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID 
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (fechaHora between @fechaInicial and @fechaFinal) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        (       (Producto.ProductoID IS NOT NULL AND
			                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)  AND 
			                        COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID, Producto.categoriaID, 0) AND
			                        COALESCE(Producto.claseID, 0) = COALESCE(@claseID, Producto.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                            DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora), DATEPART(day, Ticket.fechaHora)
	                        ORDER BY DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora),DATEPART(day, Ticket.fechaHora)";
            }
            else
            {
                strSql = @"SELECT
                            Ticket.clienteID as clienteID,
	                        DATEPART(year, Ticket.fechaHora) AS Year, DATEPART(month, Ticket.fechaHora) AS Month, DATEPART(day, Ticket.fechaHora) AS Day,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
                            TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN 
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (fechaHora between @fechaInicial and @fechaFinal) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        ( (Servicio.ServicioID IS NOT NULL AND
			                        Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID) AND 
                                    COALESCE(Servicio.categoriaID, 0) = COALESCE(@categoriaID, Servicio.categoriaID, 0) AND
                                    COALESCE(Servicio.claseID, 0) = COALESCE(@claseID, Servicio.claseID, 0) ) 
	                        OR  (Bono.BonoID IS NOT NULL AND
			                        Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID) AND 
                                    COALESCE(Bono.categoriaID, 0) = COALESCE(@categoriaID, Bono.categoriaID, 0) AND
                                    COALESCE(Bono.claseID, 0) = COALESCE(@claseID, Bono.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                            DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora), DATEPART(day, Ticket.fechaHora)
	                        ORDER BY DATEPART(year, Ticket.fechaHora), DATEPART(month, Ticket.fechaHora),DATEPART(day, Ticket.fechaHora)";
            }

            // The binding matches the monthly report, including the inclusive BETWEEN range and
            // the NULL-means-any filters.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, fechaFinal);
            DatabaseObj.Current.AddInParameter(cmd, "@departamentoID", DbType.Int32, departamentoID);
            DatabaseObj.Current.AddInParameter(cmd, "@categoriaID", DbType.Int32, categoriaID);
            DatabaseObj.Current.AddInParameter(cmd, "@claseID", DbType.Int32, claseID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    VentaClienteHistory info = new VentaClienteHistory();
                    info.ClienteID = reader.GetGuid(0);
                    // Columns 1 to 3 rebuild the calendar date at midnight; the grouping drops the
                    // time of day of the tickets.
                    info.FechaHora = new DateTime(reader.GetInt32(1), reader.GetInt32(2), reader.GetInt32(3));
                    // A NULL sum is reported as 0, as in the monthly report.
                    if (!reader.IsDBNull(4))
                    {
                        info.Importe = reader.GetDecimal(4);
                    }
                    else
                    {
                        info.Importe = 0;
                    }
                    retVal.Add(info);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns a list with at most one row because of TOP(1): the client's latest appointment
        /// start time and how many Agenda entries share exactly that start. An empty list means the
        /// client has no Agenda entries.
        /// </summary>
        public static List<AssistanceClienteHistory> GetAssistanceClienteInformeGeneral(Guid clienteID)
        {
            List<AssistanceClienteHistory> retVal = new List<AssistanceClienteHistory>();

            // Grouping is by the exact fechaInicio value, not by day, so the count is not the
            // client's total. For example, entries starting at 10:00, 10:00 and 9:00 on the latest
            // day give fechaHora 10:00 and a count of 2. No date range applies here.
            String strSql = @"SELECT TOP(1)
	                 Agenda.fechaInicio AS fechaHora,
                    COUNT(*) AS NumAssistances
                FROM 
                    Agenda
                WHERE clienteID = @clienteID 
                GROUP BY Agenda.fechaInicio
                ORDER BY fechaHora DESC";

            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID);

            // The loop runs at most once, since the query returns no more than one row.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    AssistanceClienteHistory info = new AssistanceClienteHistory();
                    // The query does not select clienteID, so the argument is copied into each
                    // row.
                    info.ClienteID = clienteID;
                    // A NULL start time is kept as null on the entity instead of being read with
                    // GetDateTime.
                    if (!reader.IsDBNull(0))
                    {
                        info.FechaHora = reader.GetDateTime(0);
                    }
                    else
                    {
                        info.FechaHora = null;
                    }
                    // COUNT(*) is never NULL, so it is read without a null check.
                    info.AssistanceCount = reader.GetInt32(1);

                    retVal.Add(info);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Counts the client's Agenda entries per calendar month whose fechaInicio lies in the
        /// inclusive range, returning months in chronological order; months without appointments
        /// are absent. Only the client and the date are tested, so every Agenda row of the client
        /// in range counts.
        /// </summary>
        public static List<AssistanceClienteHistory> GetAssistanceClienteInformeByMonth(Guid clienteID, DateTime fechaInicial,
            DateTime fechaFinal)
        {
            List<AssistanceClienteHistory> retVal = new List<AssistanceClienteHistory>();
            // BETWEEN includes both ends and compares full timestamps, so a fechaFinal at midnight
            // leaves out appointments later on that last day.
            String strSql = @"SELECT 
	                DATEPART(year, Agenda.fechaInicio) AS Year, DATEPART(month, Agenda.fechaInicio) AS Month,
                    COUNT(*) AS NumAssistances
                FROM 
                    Agenda
                WHERE clienteID = @clienteID AND fechaInicio BETWEEN @fechaInicial AND @fechaFinal
                GROUP BY DATEPART(year, Agenda.fechaInicio), DATEPART(month, Agenda.fechaInicio)
                ORDER BY DATEPART(year, Agenda.fechaInicio), DATEPART(month, Agenda.fechaInicio)";

            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    AssistanceClienteHistory info = new AssistanceClienteHistory();
                    // The query groups only by date parts and does not return the client, so the
                    // argument is copied in.
                    info.ClienteID = clienteID;
                    // Columns 0 and 1 are year and month; the bucket is stored as the first day of
                    // that month at midnight.
                    info.FechaHora = new DateTime(reader.GetInt32(0), reader.GetInt32(1), 1);
                    info.AssistanceCount = reader.GetInt32(2);
                    retVal.Add(info);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Works like the monthly count but groups by calendar day; each row carries the day at
        /// midnight and the number of entries starting on it.
        /// </summary>
        public static List<AssistanceClienteHistory> GetAssistanceClienteInformeByDay(Guid clienteID, DateTime fechaInicial,
            DateTime fechaFinal)
        {
            List<AssistanceClienteHistory> retVal = new List<AssistanceClienteHistory>();
            // The range test is the same inclusive BETWEEN as in the monthly count, so the time
            // part of fechaFinal decides whether its last day is fully included.
            String strSql = @"SELECT 
	                DATEPART(year, Agenda.fechaInicio) AS Year, DATEPART(month, Agenda.fechaInicio) AS Month, DATEPART(day, Agenda.fechaInicio) AS Day,
                    COUNT(*) AS NumAssistances
                FROM 
                    Agenda
                WHERE clienteID = @clienteID AND fechaInicio BETWEEN @fechaInicial AND @fechaFinal
                GROUP BY DATEPART(year, Agenda.fechaInicio), DATEPART(month, Agenda.fechaInicio), DATEPART(day, Agenda.fechaInicio)
                ORDER BY DATEPART(year, Agenda.fechaInicio), DATEPART(month, Agenda.fechaInicio), DATEPART(day, Agenda.fechaInicio)";

            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    AssistanceClienteHistory info = new AssistanceClienteHistory();
                    info.ClienteID = clienteID;
                    // Columns 0 to 2 are year, month and day, which moves the count to column 3.
                    info.FechaHora = new DateTime(reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2));
                    info.AssistanceCount = reader.GetInt32(3);
                    retVal.Add(info);
                }
            }
            return retVal;
        }

    }
}
