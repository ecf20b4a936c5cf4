/*
 * Runs fixed SQL text against the shared DatabaseObj.Current database and turns the results into
 * entity lists, a flag or a single total. Each method builds a command, binds its parameters,
 * reads the rows inside a using block so the reader is disposed, and returns. No state is kept
 * between calls, so the methods can be called in any order. The voucher queries read
 * ClienteServicioBono and count only purchases that have uses left and an expiry date that is
 * either absent or later than GETDATE(). The sales queries aggregate the product lines of closed,
 * non-cancelled tickets whose fechaHora falls within a date range.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Holds only static query methods that share no fields; every call gets its own command from
    /// DatabaseObj.Current.
    /// </summary>
    sealed partial class SPs
    {
        /// <summary>
        /// Returns one entry per generic bono that still has uses pending, summed over all of a
        /// client's active purchases of that bono. Example: bono 3 bought twice, once with 10 uses
        /// and 4 used, once with 5 and 5 used. The second purchase fails numUsos &gt;
        /// numUsosRealizados, so the row shows 10 - 4 = 6 pending.
        /// </summary>
        public static List<ClienteServicioPendiente> GetBonosGenericosPendientesByCliente(Guid? clienteID)
        {
            List<ClienteServicioPendiente> serviciosPendientes = new List<ClienteServicioPendiente>();
            // MIN ignores NULL expiry dates, so a group that mixes dated and undated purchases
            // reports the earliest real date, and only an all-undated group gives NULL. When
            // @clienteID is null, COALESCE compares clienteID with itself, which keeps every row
            // whose clienteID is not NULL, so all clients are grouped together.
            string sSQL = @"
                    SELECT 
	                    ClienteServicioBono.bonoID,
	                    Bono.nombre,
	                    (SUM(ClienteServicioBono.numUsos) - SUM(ClienteServicioBono.numUsosRealizados)) as numUsosPendientes,
	                    MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad 
                    FROM 
	                    ClienteServicioBono INNER JOIN 
	                    Bono ON ClienteServicioBono.bonoID = Bono.bonoID 
                    WHERE 
	                    ClienteServicioBono.numUsos > ClienteServicioBono.numUsosRealizados 
	                    AND (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE()) 
	                    AND ClienteServicioBono.clienteID = COALESCE(@clienteID, ClienteServicioBono.clienteID) 
	                    AND Bono.generico = 1
                    GROUP BY ClienteServicioBono.bonoID,Bono.nombre";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sSQL);
            // A missing clienteID is bound as DBNull so that the COALESCE in the WHERE clause
            // falls back to the column value.
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID.HasValue ? (object)clienteID.Value : DBNull.Value);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // The bono ID from column 0 is stored in ServicioID. Columns 2 and 3 are read
                    // as nullable to match the SUM and MIN results.
                    ClienteServicioPendiente item = new ClienteServicioPendiente()
                    {
                        ServicioID = reader.GetInt64(0),
                        Nombre = reader.GetString(1),
                        NumUsosPendientes = reader.IsDBNull(2)? (int?)null : reader.GetInt32(2),
                        FechaCaducidad = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3)
                    };

                    serviciosPendientes.Add(item);
                }

                return serviciosPendientes;
            }
        }

        /// <summary>
        /// Returns true when at least one client purchase of the bono, by any client, still has
        /// uses left and has not expired.
        /// </summary>
        public static bool HasBonosOutstandingService(long bonoID)
        {
            // Uses the same active-purchase conditions as GetBonosGenericosPendientesByCliente,
            // but for a single bono and without the generico filter.
            string sSQL = @"
                    SELECT COUNT(*)
                    FROM 
	                    ClienteServicioBono INNER JOIN 
	                    Bono ON ClienteServicioBono.bonoID = Bono.bonoID 
                    WHERE 
	                    Bono.bonoID = @bonoID
                        AND ClienteServicioBono.numUsos > ClienteServicioBono.numUsosRealizados 
	                    AND (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE())";
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sSQL);
            DatabaseObj.Current.AddInParameter(dbCommand, "@bonoID", DbType.Int64, bonoID);

            // COUNT(*) comes back boxed as an object, and the cast unboxes it to int.
            int count = (int)DatabaseObj.Current.ExecuteScalar(dbCommand);

            return count > 0;
        }

        /// <summary>
        /// Lists a client's active bono purchases that can cover a service, ordered by ascending
        /// expiry date. If servicioID is given, a purchase matches when its bono has a BonoLinea
        /// whose servicioID1 equals it. If servicioID is null, the line's servicioID1 (0 when the
        /// bono has no line) must equal the purchase's own servicioID (0 when NULL), so a purchase
        /// with neither a line nor a service also matches.
        /// </summary>
        public static List<ClienteServicioBonoRow> GetServicioPendienteByServicioAndCliente(long? servicioID, Guid? clienteID)
        {
            List<ClienteServicioBonoRow> serviciosBonos = new List<ClienteServicioBonoRow>();

            // CSB.clienteID = @clienteID is never true when the parameter is NULL, so a null
            // clienteID always returns an empty list.
            string sSQL = @"
                        SELECT CSB.BonoID, CSB.clienteServicioBonoID, CSB.clienteID, CSB.servicioID, CSB.numUsos, CSB.numUsosRealizados, CSB.fechaCaducidad 
                        FROM 
                            ClienteServicioBono CSB LEFT OUTER JOIN BonoLinea BL ON CSB.bonoID = BL.bonoID
                        WHERE CSB.numUsos > CSB.numUsosRealizados 
                                AND (CSB.fechaCaducidad IS NULL OR	CSB.fechaCaducidad > GETDATE()) 
                                AND	coalesce(BL.servicioID1, 0) = coalesce(@servicioID, coalesce(CSB.servicioID, 0))
                                AND CSB.clienteID = @clienteID 
                        ORDER BY CSB.fechaCaducidad ASC";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sSQL);
            DatabaseObj.Current.AddInParameter(dbCommand, "@servicioID", DbType.Int64, servicioID.HasValue ? (object)servicioID.Value : (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID.HasValue ? (object)clienteID.Value : (object)DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Values are read in SELECT-list order. servicioID and fechaCaducidad can be
                    // NULL and are read as nullable, while the two use counters are read as plain
                    // ints.
                    serviciosBonos.Add(new ClienteServicioBonoRow()
                    {
                        BonoID = reader.GetInt64(0),
                        ClienteServicioBonoID = reader.GetInt32(1),
                        ClienteID = reader.GetGuid(2),
                        ServicioID = reader.IsDBNull(3) ? (long?)null : reader.GetInt64(3),
                        NumUsos = reader.GetInt32(4),
                        NumUsosRealizados = reader.GetInt32(5),
                        FechaCaducidad = reader.IsDBNull(6) ? (DateTime?)null : reader.GetDateTime(6)
                    });
                }

                return serviciosBonos;
            }
        }

        /// <summary>
        /// Builds a per-product sales summary for the period, one row per product whose absolute
        /// quantity is above zero, ordered by sales and then by quantity, both descending.
        /// </summary>
        public static List<VentaProductoHistory> GetVentasProductos(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<VentaProductoHistory> beneficiosPorLineas = new List<VentaProductoHistory>();

            // The derived table t totals quantity and line amount over every product line of the
            // qualifying tickets. The comma join attaches those totals to each row, and they
            // appear in GROUP BY only because they are selected without an aggregate.
            // porcCantidadVendida is a fraction, not a percentage: 3 units out of 12 gives 0.25.
            // CONVERT to float avoids integer division.
            string sSQL = @"SELECT 
                    Producto.productoID,
                    Producto.nombre,
                    COALESCE(SUM(TicketLinea.cantidad), 0) AS cantidadVendida,
                    CASE 
                        WHEN t.totalCantProductos <> 0 
                        THEN 
                        COALESCE(CONVERT(float, SUM(TicketLinea.cantidad)), 0) / t.totalCantProductos 
                        ELSE 
                        0 
                    END as porcCantidadVendida,
                    CASE
                    	WHEN (SUM(TicketLinea.cantidad * TicketLinea.coste)/CASE WHEN SUM(TicketLinea.cantidad) = 0 THEN 1 ELSE SUM(TicketLinea.cantidad) END) > 0
                    	THEN (SUM(TicketLinea.cantidad * TicketLinea.coste)/CASE WHEN SUM(TicketLinea.cantidad) = 0 THEN 1 ELSE SUM(TicketLinea.cantidad) END)
                    	ELSE 0
                    END coste,
                    CASE
                    	WHEN (SUM(TicketLinea.cantidad * TicketLinea.pvp)/CASE WHEN SUM(TicketLinea.cantidad) = 0 THEN 1 ELSE SUM(TicketLinea.cantidad) END) > 0
                    	THEN (SUM(TicketLinea.cantidad * TicketLinea.pvp)/CASE WHEN SUM(TicketLinea.cantidad) = 0 THEN 1 ELSE SUM(TicketLinea.cantidad) END)
                    	ELSE 0
                    END pvp,
                    COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) AS totalVentas,
                    CASE 
                        WHEN t.totalVentasProductos <> 0 
                        THEN 
                        CAST(COALESCE(SUM(TicketLinea.totalLinea), 0) / t.totalVentasProductos as float) 
                        ELSE 
                        0 
                    END as porcTotalVentas ,
                    --COALESCE(SUM(ABS(TicketLinea.totalLinea))-(SUM(ABS(TicketLinea.cantidad))*SUM(ABS(TicketLinea.coste))), 0) AS beneficio
                    COALESCE(SUM(TicketLinea.totalLinea-(TicketLinea.cantidad * TicketLinea.coste)), 0) AS beneficio
                FROM 
                    Ticket INNER JOIN 
                    TicketLinea ON TicketLinea.ticketID = Ticket.ticketID INNER JOIN 
                    Producto ON Producto.productoID = TicketLinea.productoID,
                    (
                        SELECT 
                            COALESCE(SUM(TicketLinea.cantidad), 0) as totalCantProductos,
                            COALESCE(SUM(TicketLinea.totalLinea), 0) as totalVentasProductos 
                        FROM 
                            Ticket INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
                        WHERE 
                            Ticket.cerrado = 1 AND 
                            Ticket.cancelado = 0 AND 
                            Ticket.fechaHora BETWEEN @fechaInicial  AND @fechaFinal AND 
                            TicketLinea.productoID IS NOT NULL
                    ) as t 
                WHERE 
                    Ticket.cerrado = 1 AND 
                    Ticket.cancelado = 0  AND 
                    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal
                GROUP BY 
                    Producto.productoID,
                    Producto.nombre,
                    t.totalVentasProductos,
                    t.totalCantProductos
                HAVING 
                    COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) > 0
                ORDER BY 
                    totalVentas DESC,
                    cantidadVendida DESC";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sSQL);
            // Both dates are bound as given. BETWEEN includes both ends, so a fechaFinal at
            // midnight leaves out tickets from later that day.
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Coste and Pvp are quantity-weighted averages,
                    // SUM(cantidad*value)/SUM(cantidad), with the divisor replaced by 1 when the
                    // quantities sum to zero and negative averages reported as 0. Example: 2 units
                    // at 5 and 1 at 8 give 18/3 = 6. Beneficio subtracts cantidad*coste from each
                    // line's total before summing. TotalVentas sums absolute line totals, while
                    // PorcTotalVentas divides the signed sum by t's signed total.
                    VentaProductoHistory item = new VentaProductoHistory()
                    {
                        ProductoID = reader.GetInt64(0),
                        Nombre = reader.GetString(1),
                        CantidadVendida = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2),
                        PorcCantidadVendida = reader.IsDBNull(3) ? (double?)null : reader.GetDouble(3),
                        Coste = reader.GetDecimal(4),
                        Pvp = reader.GetDecimal(5),
                        TotalVentas = reader.IsDBNull(6) ? (decimal?)null : reader.GetDecimal(6),
                        PorcTotalVentas = reader.IsDBNull(7) ? (double?)null : reader.GetDouble(7),
                        Beneficio = reader.GetDecimal(8)
                    };

                    beneficiosPorLineas.Add(item);
                }

                return beneficiosPorLineas;
            }
        }


        /// <summary>
        /// Reports sales for one product category, named by familia, with one row per product name.
        /// Only plain product lines count, because lines that carry a ServicioID or a BonoID are
        /// excluded.
        /// </summary>
        public static List<HistorialVentasItem> GetVentasProductosByFamilia(DateTime? fechaInicial, DateTime? fechaFinal, string familia)
        {
            List<HistorialVentasItem> beneficiosPorLineas = new List<HistorialVentasItem>();

            // All joins are INNER, so lines without an employee, and products without a department
            // or category, are dropped even though those tables add no columns. PVP is an
            // unweighted AVG over lines: lines at 10 (qty 5) and 20 (qty 1) give 15. Base is total
            // minus tax per line, with a NULL difference counted as 0. Grouping by name alone
            // merges products that share a name.
            string sSQL = @"SELECT 
                    Producto.nombre,
                    SUM(TicketLinea.cantidad) AS Cantidad,
                    AVG(TicketLinea.pvp) AS PVP,
                    SUM(TicketLinea.totalLinea) AS TotalLinea,
                    SUM(TicketLinea.totalImpuesto) AS TotalImpuesto,
                    SUM(COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0)) AS Base
                FROM 
                    Ticket 
                INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
                INNER JOIN Producto ON Producto.productoID = TicketLinea.productoID 
                INNER JOIN Empleado ON Empleado.empleadoID = TicketLinea.empleadoID 
                INNER JOIN Departamento on producto.departamentoid = departamento.departamentoid
                INNER JOIN Categoria on categoria.categoriaid = producto.categoriaid
                WHERE 
                    Ticket.ticketID = TicketLinea.ticketID  AND	
                    Ticket.Cancelado = 0 AND Ticket.Cerrado = 1 AND
                    TicketLinea.ProductoID = Producto.productoID AND 
                    TicketLinea.ServicioID IS NULL AND 
                    Categoria.nombre = @familia AND
	                TicketLinea.BonoID IS NULL AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal 
                GROUP BY 
	                Producto.Nombre
                ORDER BY
	                Producto.Nombre";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sSQL);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
            // familia is compared with Categoria.nombre, so it must be the category's name, not
            // its ID.
            DatabaseObj.Current.AddInParameter(dbCommand, "@familia", DbType.String, familia);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Cantidad, Pvp, TotalLinea and TotalImpuesto are read without a NULL check.
                    // Base is read as nullable.
                    HistorialVentasItem item = new HistorialVentasItem()
                    {
                        Nombre = reader.GetString(0),
                        Cantidad = reader.GetInt32(1),
                        Pvp = reader.GetDecimal(2),
                        TotalLinea = reader.GetDecimal(3),
                        TotalImpuesto = reader.GetDecimal(4),
                        Base = reader.IsDBNull(5) ? (decimal?)null : reader.GetDecimal(5)
                    };

                    beneficiosPorLineas.Add(item);
                }

                return beneficiosPorLineas;
            }
        }


        /// <summary>
        /// Returns one row per ticket that contains the product in the period, optionally limited
        /// to tickets whose empleadoID matches. A null productoID matches nothing, so the list
        /// comes back empty.
        /// </summary>
        public static List<VentaProductoHistoryDate> GetVentasProductoByProductoID(long? productoID, Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<VentaProductoHistoryDate> beneficiosPorLineas = new List<VentaProductoHistoryDate>();

            // Unlike GetVentasProductos, quantities and totals are taken as absolute values,
            // inside t as well, so negative quantities add to the counts. Grouping by ticketID and
            // fechaHora splits the product's sales per ticket, while t still covers all products
            // in the period. Coste and pvp average only lines with positive quantity; every other
            // line adds 0 to the numerator and 1 to the divisor. Example: 2 at cost 4 and 3 at
            // cost 6 give 26/5 = 5.2.
            string sSQL = @"SELECT 
                            Producto.productoID,
                            Producto.nombre,
                            COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) AS cantidadVendida,
                            CASE 
                                WHEN t.totalCantProductos <> 0 
                                THEN 
                                COALESCE(CONVERT(float, SUM(ABS(TicketLinea.cantidad))), 0) / t.totalCantProductos 
                                ELSE 
                                0 
                            END as porcCantidadVendida,
	                        SUM((CASE WHEN TicketLinea.cantidad > 0 THEN 1 ELSE 0 END) * TicketLinea.coste * TicketLinea.cantidad)/SUM(CASE WHEN TicketLinea.cantidad > 0 THEN TicketLinea.cantidad ELSE 1 END) coste,
	                        SUM((CASE WHEN TicketLinea.cantidad > 0 THEN 1 ELSE 0 END) * TicketLinea.pvp * TicketLinea.cantidad)/SUM(CASE WHEN TicketLinea.cantidad > 0 THEN TicketLinea.cantidad ELSE 1 END) pvp,
                            COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) AS totalVentas,
                            CASE 
		                        WHEN t.totalVentasProductos <> 0 
		                        THEN 
		                        CAST(COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) / t.totalVentasProductos as float) 
		                        ELSE 
		                        0 
                            END as porcTotalVentas ,
                            COALESCE(SUM(ABS(TicketLinea.totalLinea)-(ABS(TicketLinea.cantidad) * ABS(TicketLinea.coste))), 0) AS beneficio,
                            Ticket.fechaHora as fechaHora,
                            Ticket.ticketID as ticketID
                        FROM 
	                        Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.ticketID = Ticket.ticketID INNER JOIN 
	                        Producto ON Producto.productoID = TicketLinea.productoID,
                            (
		                        SELECT 
			                        COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) as totalCantProductos,
			                        COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) as totalVentasProductos 
		                        FROM 
			                        Ticket INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
		                        WHERE 
			                        Ticket.cerrado = 1 AND 
			                        Ticket.cancelado = 0 AND 
			                        Ticket.fechaHora BETWEEN @fechaInicial  AND @fechaFinal AND 
			                        TicketLinea.productoID IS NOT NULL
	                        ) as t 
                        WHERE 
                            Ticket.cerrado = 1 AND 
                            Ticket.cancelado = 0  AND 
                            Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND
                            Producto.productoID = @productoID AND
                            Ticket.empleadoID = COALESCE(@empleadoid, Ticket.empleadoID)
                        GROUP BY 
                            Producto.productoID,
                            Producto.nombre,
                            t.totalVentasProductos,
                            t.totalCantProductos,
                            Ticket.fechaHora,
                            Ticket.ticketID
                        HAVING 
	                        COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) > 0
                        ORDER BY 
	                        totalVentas DESC,
	                        cantidadVendida DESC";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sSQL);
            DatabaseObj.Current.AddInParameter(dbCommand, "@productoID", DbType.Int64, productoID.HasValue ? (object)productoID.Value : DBNull.Value);
            // With a null empleadoID, COALESCE compares Ticket.empleadoID with itself, which keeps
            // every ticket that has an employee.
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial.HasValue ? (object)fechaInicial.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal.HasValue ? (object)fechaFinal.Value : DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Properties are set one at a time, with an IsDBNull check on each nullable
                    // column. Coste, Pvp, Beneficio and TicketID are read directly.
                    VentaProductoHistoryDate item = new VentaProductoHistoryDate();
                    item.ProductoID = reader.GetInt64(0);
                    item.Nombre = reader.GetString(1);

                    if (!reader.IsDBNull(2))
                    {
                        item.CantidadVendida = reader.GetInt32(2);
                    }
                    else
                    {
                        item.CantidadVendida = null;
                    }

                    if (!reader.IsDBNull(3))
                    {
                        item.PorcCantidadVendida = reader.GetDouble(3);
                    }
                    else
                    {
                        item.PorcCantidadVendida = null;
                    }

                    item.Coste = reader.GetDecimal(4);
                    item.Pvp = reader.GetDecimal(5);

                    if (!reader.IsDBNull(6))
                    {
                        item.TotalVentas = reader.GetDecimal(6);
                    }
                    else
                    {
                        item.TotalVentas = null;
                    }

                    if (!reader.IsDBNull(7))
                    {
                        item.PorcTotalVentas = reader.GetDouble(7);
                    }
                    else
                    {
                        item.PorcTotalVentas = null;
                    }

                    item.Beneficio = reader.GetDecimal(8);

                    if (!reader.IsDBNull(9))
                    {
                        item.FechaHora = reader.GetDateTime(9);
                    }
                    else
                    {
                        item.FechaHora = null;
                    }

                    // TicketID in column 10 is read as a 32-bit int, unlike the 64-bit product ID.
                    item.TicketID = reader.GetInt32(10);

                    beneficiosPorLineas.Add(item);
                }

                return beneficiosPorLineas;
            }
        }

        /// <summary>
        /// Returns the total absolute sales of one product over the period, filtered by product and
        /// employee the same way as GetVentasProductoByProductoID, as a single decimal.
        /// </summary>
        public static decimal GetTotalVentasProductoByProductoID(long? productoID, Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // Stays 0 when the query returns no row.
            decimal? totalVentas = (decimal?)0m;

            // Without GROUP BY the SELECT produces one aggregate row. HAVING drops that row when
            // no quantity was sold, so no matching sales means no rows at all rather than a row
            // holding 0. ORDER BY has at most that one row to sort.
            string sSQL = @"SELECT 
                            COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) AS totalVentas
                        FROM 
	                        Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.ticketID = Ticket.ticketID INNER JOIN 
	                        Producto ON Producto.productoID = TicketLinea.productoID
                        WHERE 
                            Ticket.cerrado = 1 AND 
                            Ticket.cancelado = 0  AND 
                            Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND
                            Producto.productoID = @productoID AND
                            Ticket.empleadoID = COALESCE(@empleadoid, Ticket.empleadoID)
                        HAVING 
	                        COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) > 0
                        ORDER BY 
	                        totalVentas DESC";

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sSQL);
            DatabaseObj.Current.AddInParameter(dbCommand, "@productoID", DbType.Int64, productoID.HasValue ? (object)productoID.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial.HasValue ? (object)fechaInicial.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal.HasValue ? (object)fechaFinal.Value : DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                // At most one row arrives, so the loop assigns the total once or not at all.
                while (reader.Read())
                {
                    totalVentas = reader.GetDecimal(0);
                }

                // totalVentas always holds a value here, so .Value returns either the read total
                // or the initial 0.
                return totalVentas.Value;
            }
        }
    }
}
