/*
 * Runs read-only SQL reports over closed, uncancelled tickets in a date range and turns each
 * result row into a history item for the caller. Each method follows the same path: build a fixed
 * SQL string, create a command on the shared DatabaseObj.Current connection, bind the date
 * parameters (plus a category name or a service and employee filter), then read the rows by column
 * position into a list. The category queries return name, quantity, average price, total, tax and
 * net base. The other queries return quantities and totals together with each item's share of all
 * services or vouchers sold in the range. Methods share no state of their own and need no
 * particular call order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Holds only static query methods, so nothing is ever instantiated from it. Every method
    /// depends on DatabaseObj.Current being configured before the first call.
    /// </summary>
    internal sealed partial class SPs
    {
        #region VentasServicios

        /// <summary>
        /// Builds one row per service sold in the range, ordered by takings and then quantity. A
        /// range with no matching tickets returns an empty list, not null.
        /// </summary>
        public static List<VentaServicioHistory> GetVentasServicios(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<VentaServicioHistory> lstVentas = new List<VentaServicioHistory>();

            // The derived table t computes the quantity and takings of all service lines in the
            // range once. It is joined with a comma, which is a cross join, so every grouped row
            // sees the same totals. Its columns appear in GROUP BY so they can be used outside an
            // aggregate. CONVERT to float avoids integer division: 3 of 12 units gives 0.25. The
            // pvp column is a quantity-weighted mean over positive-quantity lines. For lines of 2
            // at 10 and 1 at 16, that is (20+16)/3 = 12. Lines with quantity 0 or less add nothing
            // to the numerator and 1 to the denominator, so the divisor is never zero. Rows whose
            // summed quantity is 0 or less are dropped by HAVING.
            string query = @"SELECT 
                    Servicio.servicioID,
                    Servicio.nombre,
                    COALESCE(SUM(TicketLinea.cantidad), 0) AS cantidadVendida,
                    CASE 
                        WHEN t.totalCantServicios <> 0 
                        THEN 
                        COALESCE(CONVERT(float, SUM(TicketLinea.cantidad)), 0) / t.totalCantServicios 
                        ELSE 
                        0 
                    END as porcCantidadVendida,
                    SUM((CASE WHEN TicketLinea.cantidad > 0 THEN 1 ELSE 0 END) * TicketLinea.pvp * TicketLinea.cantidad)/SUM(CASE WHEN TicketLinea.cantidad > 0 THEN TicketLinea.cantidad ELSE 1 END) pvp,
                    COALESCE(SUM(TicketLinea.totalLinea), 0) AS totalVentas,
                    CASE
                        WHEN t.totalVentasServicios <> 0 THEN CAST(COALESCE(SUM(TicketLinea.totalLinea), 0) / t.totalVentasServicios as float) 
                        ELSE 0 
                    END as porcTotalVentas
                FROM 
                    Ticket INNER JOIN 
                    TicketLinea ON TicketLinea.ticketID = Ticket.ticketID INNER JOIN 
                    Servicio ON Servicio.servicioID = TicketLinea.servicioID,
                    (
                        SELECT 
                            COALESCE(SUM(TicketLinea.cantidad), 0) as totalCantServicios,
                            COALESCE(SUM(TicketLinea.totalLinea), 0) as totalVentasServicios 
                        FROM 
                            Ticket INNER JOIN 
                            TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
                        WHERE 
                            Ticket.cerrado = 1 AND 
                            Ticket.cancelado = 0 AND 
                            Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
                            TicketLinea.servicioID IS NOT NULL
                    ) as t 
                WHERE 
                    Ticket.cerrado = 1 AND 
                    Ticket.cancelado = 0 AND 
                    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal
                GROUP BY 
                    Servicio.servicioID,
                    Servicio.nombre,
                    Servicio.pvp,
                    t.totalCantServicios,
                    t.totalVentasServicios
                HAVING 
                    COALESCE(SUM(TicketLinea.cantidad), 0) > 0
                ORDER BY 
                    totalVentas DESC,
                    cantidadVendida DESC";

            // The inner join to Servicio already discards lines without a service, so the outer
            // WHERE does not repeat the servicioID IS NOT NULL test used in t.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(query);
            // A missing date is sent as DBNull. BETWEEN against NULL is never true in SQL, so a
            // null bound yields no rows rather than an open-ended range.
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? fechaInicial.Value : (object)DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? fechaFinal.Value : (object)DBNull.Value));

            // The using block disposes the reader even if a mapping call throws partway through
            // the rows.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    VentaServicioHistory ventaServicio = new VentaServicioHistory();
                    ventaServicio.ServicioID = reader.GetInt64(0);
                    ventaServicio.Nombre = reader.GetString(1);
                    // Ordinals follow the SELECT list: 0 id, 1 name, 2 quantity, 3 quantity share,
                    // 4 pvp, 5 takings, 6 takings share.
                    if (!reader.IsDBNull(2))
                        ventaServicio.CantidadVendida = reader.GetInt32(2);
                    else
                        ventaServicio.CantidadVendida = null;
                    if (!reader.IsDBNull(3))
                        ventaServicio.PorcCantidadVendida = reader.GetDouble(3);
                    else
                        ventaServicio.PorcCantidadVendida = null;

                    ventaServicio.Pvp = reader.GetDecimal(4);

                    if (!reader.IsDBNull(5))
                        ventaServicio.TotalVentas = reader.GetDecimal(5);
                    else
                        ventaServicio.TotalVentas = null;
                    if (!reader.IsDBNull(6))
                        ventaServicio.PorcTotalVentas = reader.GetDouble(6);
                    else
                        ventaServicio.PorcTotalVentas = null;

                    lstVentas.Add(ventaServicio);
                }
            }

            return lstVentas;
        }

        // Saca información de los servicios vendidos en base a su categoria
        public static List<HistorialVentasItem> GetVentasServiciosByFamilia(DateTime? fechaInicial, DateTime? fechaFinal, string familia)
        {
            // Lists the services of one category by name for the range, excluding voucher and
            // product lines, for a per-category sales breakdown.
            List<HistorialVentasItem> result = new List<HistorialVentasItem>();

            // Inner joins to Empleado, Departamento and Categoria drop any line whose employee,
            // service department or category row is missing. PVP here is a plain AVG of line
            // prices, not weighted by quantity. Lines of 3 at 10 and 1 at 16 give 13. Base is
            // total minus tax per line, with 0 used when either value is NULL. Grouping is by
            // service name only, so services with the same name are merged into one row.
            string query = @"SELECT 
                    Servicio.nombre,
                    SUM(TicketLinea.cantidad) AS Cantidad,
                    AVG(TicketLinea.pvp) AS PVP,
                    SUM(TicketLinea.totalLinea) AS TotalLinea,
                    SUM(TicketLinea.totalImpuesto) AS TotalImpuesto,
                    SUM(COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0)) AS Base
                FROM 
                    Ticket 
                INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
                INNER JOIN Servicio ON Servicio.servicioID = TicketLinea.servicioID  
                INNER JOIN Empleado ON Empleado.empleadoID = TicketLinea.empleadoID 
                INNER JOIN Departamento on servicio.departamentoid = departamento.departamentoid
                INNER JOIN Categoria on categoria.categoriaid = servicio.categoriaid
                WHERE 
                    Ticket.ticketID = TicketLinea.ticketID  AND	
                    Ticket.Cancelado = 0 AND Ticket.Cerrado = 1 AND
                    TicketLinea.servicioID = Servicio.servicioID AND 
                    TicketLinea.productoid IS NULL AND 
                    Categoria.nombre = @familia AND
	                TicketLinea.BonoID IS NULL AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal 
                GROUP BY 
	                Servicio.Nombre
                ORDER BY
	                Servicio.Nombre";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(query);

            // The nullable dates are passed through unchanged, unlike the ternary-to-DBNull form
            // used by the other methods. The category must match Categoria.nombre exactly.
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
            DatabaseObj.Current.AddInParameter(dbCommand, "@familia", DbType.String, familia);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Ordinals follow the SELECT list. Base is the only column checked for DBNull
                    // before reading.
                    HistorialVentasItem historial = new HistorialVentasItem()
                    {
                        Nombre = reader.GetString(0),
                        Cantidad = reader.GetInt32(1),
                        Pvp = reader.GetDecimal(2),
                        TotalLinea = reader.GetDecimal(3),
                        TotalImpuesto = reader.GetDecimal(4),
                        Base = reader.IsDBNull(5) ? (decimal?)null : reader.GetDecimal(5)
                    };

                    result.Add(historial);
                }
                // Returning inside the using still disposes the reader before the list reaches the
                // caller.
                return result;
            }
        }

        /// <summary>
        /// Returns one row per ticket in the range that contains the given service, optionally
        /// limited to one employee. This gives the service's sales history with each ticket's date
        /// and id.
        /// </summary>
        public static List<VentaServicioHistoryDate> GetVentasServicioByServicioID(long? servicioID, Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<VentaServicioHistoryDate> lstVentas = new List<VentaServicioHistoryDate>();

            // ABS turns refund lines, with negative quantity or total, into positive amounts in
            // the quantity, takings and share columns. The pvp column is not wrapped in ABS and
            // still ignores non-positive lines. Grouping by fechaHora and ticketID splits results
            // per ticket. The derived table t is filtered by neither service nor employee, so
            // shares are fractions of all services sold in the range. A ticket with 2 units out of
            // 40 gets 0.05. When @empleadoid is NULL, COALESCE compares Ticket.empleadoID with
            // itself. That matches every ticket whose employee is not NULL.
            string query = @"SELECT 
	                        Servicio.servicioID,
	                        Servicio.nombre,
	                        COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) AS cantidadVendida,
	                        CASE 
                                WHEN t.totalCantServicios <> 0 
                                THEN 
                                COALESCE(CONVERT(float, SUM(ABS(TicketLinea.cantidad))), 0) / t.totalCantServicios 
                                ELSE 
                                0 
                            END as porcCantidadVendida,
	                        SUM((CASE WHEN TicketLinea.cantidad > 0 THEN 1 ELSE 0 END) * TicketLinea.pvp * TicketLinea.cantidad)/SUM(CASE WHEN TicketLinea.cantidad > 0 THEN TicketLinea.cantidad ELSE 1 END) pvp,
	                        COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) AS totalVentas,
	                        CASE
		                        WHEN t.totalVentasServicios <> 0 THEN CAST(COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) / t.totalVentasServicios as float) 
		                        ELSE 0 
	                        END as porcTotalVentas,
                            Ticket.fechaHora as fechaHora,
                            Ticket.ticketID as ticketID
                        FROM 
	                        Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.ticketID = Ticket.ticketID INNER JOIN 
	                        Servicio ON Servicio.servicioID = TicketLinea.servicioID,
	                        (
		                        SELECT 
			                        COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) as totalCantServicios,
			                        COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) as totalVentasServicios 
		                        FROM 
			                        Ticket INNER JOIN 
			                        TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
		                        WHERE 
			                        Ticket.cerrado = 1 AND 
			                        Ticket.cancelado = 0 AND 
			                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
			                        TicketLinea.servicioID IS NOT NULL
	                        ) as t 
                        WHERE 
	                        Ticket.cerrado = 1 AND 
	                        Ticket.cancelado = 0 AND 
	                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND
                            Servicio.servicioID = @servicioID AND
                            Ticket.empleadoID = COALESCE(@empleadoid, Ticket.empleadoID)
                        GROUP BY 
	                        Servicio.servicioID,
	                        Servicio.nombre,
	                        Servicio.pvp,
	                        t.totalCantServicios,
	                        t.totalVentasServicios,
                            Ticket.fechaHora,
                            Ticket.ticketID
                        HAVING 
	                        COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) > 0
                        ORDER BY 
	                        totalVentas DESC,
	                        cantidadVendida DESC";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(query);
            // A missing service id becomes DBNull. Servicio.servicioID = NULL is never true, so no
            // rows come back.
            DatabaseObj.Current.AddInParameter(dbCommand, "@servicioID", DbType.Int64, (servicioID.HasValue ? servicioID.Value : (object)DBNull.Value));
            // The employee filter is applied to the ticket's employee, not to the employee on the
            // individual line.
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? fechaInicial.Value : (object)DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? fechaFinal.Value : (object)DBNull.Value));

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    VentaServicioHistoryDate ventaServicio = new VentaServicioHistoryDate();
                    ventaServicio.ServicioID = reader.GetInt64(0);
                    ventaServicio.Nombre = reader.GetString(1);
                    if (!reader.IsDBNull(2))
                        ventaServicio.CantidadVendida = reader.GetInt32(2);
                    else
                        ventaServicio.CantidadVendida = null;
                    if (!reader.IsDBNull(3))
                        ventaServicio.PorcCantidadVendida = reader.GetDouble(3);
                    else
                        ventaServicio.PorcCantidadVendida = null;

                    ventaServicio.Pvp = reader.GetDecimal(4);

                    if (!reader.IsDBNull(5))
                        ventaServicio.TotalVentas = reader.GetDecimal(5);
                    else
                        ventaServicio.TotalVentas = null;
                    if (!reader.IsDBNull(6))
                        ventaServicio.PorcTotalVentas = reader.GetDouble(6);
                    else
                        ventaServicio.PorcTotalVentas = null;

                    // Ordinals 7 and 8 are the ticket's fechaHora and ticketID, added after the
                    // seven columns shared with GetVentasServicios.
                    if (!reader.IsDBNull(7))
                        ventaServicio.FechaHora = reader.GetDateTime(7);
                    else
                        ventaServicio.FechaHora = null;

                    // The ticket id is read as Int32, whereas the service id at ordinal 0 is read
                    // as Int64.
                    ventaServicio.TicketID = reader.GetInt32(8);

                    lstVentas.Add(ventaServicio);
                }
            }

            return lstVentas;
        }

        #endregion

        #region VentasBonos

        /// <summary>
        /// Builds one row per voucher sold in the range, using the same calculations as
        /// GetVentasServicios applied to lines that carry a bonoID.
        /// </summary>
        public static List<VentaBonoHistory> GetVentasBonos(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<VentaBonoHistory> lstVentas = new List<VentaBonoHistory>();

            // The derived table t totals all voucher lines in the range, so each share is relative
            // to voucher sales only. Service lines are not included. The inner join to Bono keeps
            // only lines with a voucher. There is no HAVING clause, so vouchers whose summed
            // quantity is 0 or negative are still returned. The pvp column weights by quantity and
            // keeps its divisor at 1 or more per line, as in the service query.
            string query = @"SELECT 
	                        Bono.bonoID,
	                        Bono.nombre,
	                        COALESCE(SUM(TicketLinea.cantidad), 0) AS cantidadVendida,
	                        CASE 
                                WHEN t.totalCantBonos <> 0 
                                THEN 
                                COALESCE(CONVERT(float, SUM(TicketLinea.cantidad)), 0) / t.totalCantBonos 
                                ELSE 
                                0 
                            END as porcCantidadVendida,
	                        SUM((CASE WHEN TicketLinea.cantidad > 0 THEN 1 ELSE 0 END) * TicketLinea.pvp * TicketLinea.cantidad)/SUM(CASE WHEN TicketLinea.cantidad > 0 THEN TicketLinea.cantidad ELSE 1 END) pvp,
	                        COALESCE(SUM(TicketLinea.totalLinea), 0) AS totalVentas,
	                        CASE 
		                        WHEN t.totalVentasBonos <> 0 THEN CAST(COALESCE(SUM(TicketLinea.totalLinea), 0) / t.totalVentasBonos as float) 
		                        ELSE 0 
	                        END as porcTotalVentas 
                        FROM 
	                        Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.ticketID = Ticket.ticketID INNER JOIN 
	                        Bono ON Bono.bonoID = TicketLinea.bonoID,
	                        (
		                        SELECT 
			                        COALESCE(SUM(TicketLinea.cantidad), 0) as totalCantBonos,
			                        COALESCE(SUM(TicketLinea.totalLinea), 0) as totalVentasBonos 
		                        FROM 
			                        Ticket INNER JOIN 
			                        TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
		                        WHERE 
			                        Ticket.cerrado = 1 AND 
			                        Ticket.cancelado = 0 AND 
			                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND	
			                        TicketLinea.bonoID IS NOT NULL
	                        ) as t 
                        WHERE 
	                        Ticket.cerrado = 1 AND 
	                        Ticket.cancelado = 0 AND
	                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal 
                        GROUP BY 
	                        Bono.bonoID,
	                        Bono.nombre,
	                        Bono.pvp,
	                        t.totalCantBonos,
	                        t.totalVentasBonos 
                        ORDER BY 
	                        totalVentas DESC,
	                        cantidadVendida DESC";

            // Null dates become DBNull, which leaves BETWEEN unsatisfied and returns an empty
            // list.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(query);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? fechaInicial.Value : (object)DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? fechaFinal.Value : (object)DBNull.Value));

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Ordinals match the service mapping, with the voucher id and name in the
                    // first two columns.
                    VentaBonoHistory ventaBono = new VentaBonoHistory();
                    ventaBono.BonoID = reader.GetInt64(0);
                    ventaBono.Nombre = reader.GetString(1);
                    if (!reader.IsDBNull(2))
                        ventaBono.CantidadVendida = reader.GetInt32(2);
                    else
                        ventaBono.CantidadVendida = null;
                    if (!reader.IsDBNull(3))
                        ventaBono.PorcCantidadVendida = reader.GetDouble(3);
                    else
                        ventaBono.PorcCantidadVendida = null;

                    ventaBono.Pvp = reader.GetDecimal(4);

                    if (!reader.IsDBNull(5))
                        ventaBono.TotalVentas = reader.GetDecimal(5);
                    else
                        ventaBono.TotalVentas = null;
                    if (!reader.IsDBNull(6))
                        ventaBono.PorcTotalVentas = reader.GetDouble(6);
                    else
                        ventaBono.PorcTotalVentas = null;

                    lstVentas.Add(ventaBono);
                }
            }

            return lstVentas;
        }

        // Saca información de los bonos vendidos en base a su categoria
        public static List<HistorialVentasItem> GetVentasBonosByFamilia(DateTime? fechaInicial, DateTime? fechaFinal, string familia)
        {
            // Lists the vouchers of one category by name for the range, excluding service and
            // product lines. The result has the same shape as GetVentasServiciosByFamilia.
            List<HistorialVentasItem> result = new List<HistorialVentasItem>();

            // The joins and filters mirror the service category query with the roles of bonoID and
            // ServicioID swapped. Missing employee, department or category rows drop the line. PVP
            // is an unweighted AVG of line prices. Base uses 0 wherever total or tax is NULL.
            // Vouchers sharing a name collapse into one row.
            string query = @"SELECT 
                    Bono.nombre,
                    SUM(TicketLinea.cantidad) AS Cantidad,
                    AVG(TicketLinea.pvp) AS PVP,
                    SUM(TicketLinea.totalLinea) AS TotalLinea,
                    SUM(TicketLinea.totalImpuesto) AS TotalImpuesto,
                    SUM(COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0)) AS Base
                FROM 
                    Ticket 
                INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
                INNER JOIN Bono ON Bono.bonoID = TicketLinea.bonoID  
                INNER JOIN Empleado ON Empleado.empleadoID = TicketLinea.empleadoID 
                INNER JOIN Departamento on bono.departamentoid = departamento.departamentoid
                INNER JOIN Categoria on categoria.categoriaid = Bono.categoriaid
                WHERE 
                    Ticket.ticketID = TicketLinea.ticketID  AND	
	                Ticket.Cancelado = 0 AND Ticket.Cerrado = 1 AND
                    TicketLinea.bonoID = Bono.bonoID AND 
                    TicketLinea.productoid IS NULL AND 
                    Categoria.nombre = @familia AND
	                TicketLinea.ServicioID IS NULL AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal 
                GROUP BY 
	                bono.Nombre
                ORDER BY
	                bono.Nombre";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(query);

            // The dates are bound as received, and the category name must equal Categoria.nombre
            // exactly.
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
            DatabaseObj.Current.AddInParameter(dbCommand, "@familia", DbType.String, familia);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Base is again the only column that tolerates DBNull.
                    HistorialVentasItem historial = new HistorialVentasItem()
                    {
                        Nombre = reader.GetString(0),
                        Cantidad = reader.GetInt32(1),
                        Pvp = reader.GetDecimal(2),
                        TotalLinea = reader.GetDecimal(3),
                        TotalImpuesto = reader.GetDecimal(4),
                        Base = reader.IsDBNull(5) ? (decimal?)null : reader.GetDecimal(5)
                    };

                    result.Add(historial);
                }
                // The reader is disposed as the method returns out of the using block.
                return result;
            }
        }

        #endregion
    }
}
