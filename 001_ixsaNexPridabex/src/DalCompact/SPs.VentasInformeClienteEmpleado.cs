/*
 * Builds SQL report queries over closed, non-cancelled tickets and turns each result row into a
 * new history entity in a list. Every method follows the same path. It picks a SQL text according
 * to the product or service flag, creates a command from the shared DatabaseObj.Current, adds
 * typed input parameters, then reads rows through a data reader into fresh entities. Optional
 * filters go in as parameters and are switched off inside the SQL with COALESCE, so a NULL filter
 * matches every row without needing a separate query. The methods share no state besides that
 * database object, can be called in any order, and each returns a new list that is empty when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{		
	sealed internal partial class SPs
	{	
        /// <summary>
        /// Returns one row per ticket of the client within the date range. Importe is the sum of
        /// only those ticket lines that pass the item-type filter and the department, category and
        /// class filters, because WHERE runs before GROUP BY. prod null keeps products, services
        /// and vouchers, true keeps products only, and false keeps services and vouchers. For
        /// example, a ticket with a 20 product line and a 30 service line reports 20 when prod is
        /// true, 30 when false and 50 when null. A ticket with no passing line produces no row at
        /// all.
        /// </summary>
        public static List<VentaClienteHistory> GetVentasClienteInforme(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool? prod)
        {
            List<VentaClienteHistory> _Ventas = new List<VentaClienteHistory>();
            string Ventassql = string.Empty;

            // With no flag, all three item tables are left-joined, and a line survives when any
            // one of the three OR branches holds for the item it references.
            if (!prod.HasValue)
            {
                // Category and class are matched as COALESCE(column, 0) = COALESCE(@param, column,
                // 0). With the parameter NULL, both sides reduce to the row's own value (or 0 when
                // that is NULL), so the line passes. With @categoriaID = 5, an item in category 5
                // passes, while one with a NULL category compares 0 = 5 and is dropped. Department
                // is compared without COALESCE on the column side, so an item whose departamentoID
                // is NULL never passes, even with no department filter. BETWEEN includes both date
                // bounds.
                Ventassql = @"SELECT
                            Ticket.clienteID as clienteID,
                            Ticket.fechaHora as fechaHora,
                            SUM(TicketLinea.totalLinea) as importe, 
                            Ticket.ticketID 
                            FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID  LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID LEFT OUTER JOIN
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN 
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE 
                            (clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND 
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
                            Ticket.fechaHora,
                            Ticket.ticketID";
            }
            else if (prod.Value)
            {
                // Products only. Only Producto is joined and the line must reference an existing
                // product, so service and voucher lines drop out of both the filter and the SUM.
                Ventassql = @"SELECT
                            Ticket.clienteID as clienteID,
                            Ticket.fechaHora as fechaHora,
                            SUM(TicketLinea.totalLinea) as importe, 
                            Ticket.ticketID 
                            FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID 
                            WHERE 
                            (clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND 
                            (fechaHora between @fechaInicial and @fechaFinal) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        (       (Producto.ProductoID IS NOT NULL AND
			                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)  AND 
			                        COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID, Producto.categoriaID, 0) AND
			                        COALESCE(Producto.claseID, 0) = COALESCE(@claseID, Producto.claseID, 0) ) )
                            GROUP BY
	                        Ticket.clienteID,
                            Ticket.fechaHora,
                            Ticket.ticketID";
            }
            else
            {
                // Services and vouchers only. Producto is not joined, so product lines fail both
                // OR branches and add nothing to importe.
                Ventassql = @"SELECT
                            Ticket.clienteID as clienteID,
                            Ticket.fechaHora as fechaHora,
                            SUM(TicketLinea.totalLinea) as importe, 
                            Ticket.ticketID 
                            FROM 
                            Ticket INNER JOIN 
                            TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN 
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE 
                            (clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND 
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
                            Ticket.fechaHora,
                            Ticket.ticketID";
            }

            // One command and one parameter set serve all three SQL texts, and each text uses
            // every parameter added below.
            DbCommand myComm = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(Ventassql);

            // clienteID is a non-nullable Guid, so @clienteID always carries a value and only that
            // client's tickets match. Because the equality also drops rows with a NULL clienteID,
            // GetGuid(0) below never meets a NULL.
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@clienteID", DbType.Guid, clienteID);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@fechaInicial", DbType.DateTime, fechaInicial);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@fechaFinal", DbType.DateTime, fechaFinal);
            // Nullable filters are added as they arrive, and a null one makes its COALESCE fall
            // back to the row's own value, which turns that filter off. A 0 here is not converted.
            // For category or class it matches items whose ID is 0 or NULL, and for department it
            // matches only department 0.
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@departamentoID", DbType.Int32, departamentoID);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@categoriaID", DbType.Int32, categoriaID);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@claseID", DbType.Int32, claseID);

            // The using block disposes the reader even when mapping a row throws.
            using (IDataReader reader = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(myComm))
            {
                while (reader.Read())
                {
                    VentaClienteHistory ventaClienteHistory = new VentaClienteHistory();
                    // Columns are read by position, so the SELECT order clienteID, fechaHora,
                    // importe must stay in step with these indexes.
                    ventaClienteHistory.ClienteID = reader.GetGuid(0);
                    // Nullable columns are tested with IsDBNull first because GetDateTime and
                    // GetDecimal throw on a database NULL.
                    if (!reader.IsDBNull(1))
                        ventaClienteHistory.FechaHora = reader.GetDateTime(1);
                    else
                        ventaClienteHistory.FechaHora = null;
                    // SUM returns NULL when every summed totalLinea is NULL, and that case becomes
                    // a null Importe rather than 0.
                    if (!reader.IsDBNull(2))
                        ventaClienteHistory.Importe = reader.GetDecimal(2);
                    else
                        ventaClienteHistory.Importe = null;
                    
                    _Ventas.Add(ventaClienteHistory);
                }
            }

            // An empty list comes back when no ticket matches; the method never returns null.
            return _Ventas;
        }  

        /// <summary>
        /// Returns one row per closed, non-cancelled ticket of the client, with line totals split
        /// by item type. Each line adds its totalLinea to the product, service or voucher column
        /// according to which foreign key it carries, and always adds it to importeTotal. A ticket
        /// with lines of 20 (product), 30 (service) and 50 (voucher) reads 20, 30, 50 and 100. No
        /// item filters apply. The date range is tested against fechaHoraCreacion, while the row
        /// reports fechaHora.
        /// </summary>
        public static List<VentaTicketHistory> GetTicketsClienteInforme(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<VentaTicketHistory> _Ventas = new List<VentaTicketHistory>();
            // Because of ELSE 0, a type with no lines on the ticket sums to 0 rather than NULL. A
            // line carrying more than one of the three IDs counts in each matching column, and a
            // line with none counts only in importeTotal. The three parts therefore add up to the
            // total only when every line has exactly one ID.
            string Ventassql = Ventassql = @"SELECT
	                Ticket.clienteID as clienteID,
	                Ticket.fechaHora as fechaHora,
	                SUM(CASE WHEN TicketLinea.productoID IS NOT NULL THEN TicketLinea.totalLinea ELSE 0 END) as importeProducto,
	                SUM(CASE WHEN TicketLinea.servicioID IS NOT NULL THEN TicketLinea.totalLinea ELSE 0 END) as importeServicio,
	                SUM(CASE WHEN TicketLinea.bonoID IS NOT NULL THEN TicketLinea.totalLinea ELSE 0 END) as importeBono,
	                SUM(TicketLinea.totalLinea) as importeTotal, 
	                Ticket.ticketID 
                FROM 
	                Ticket INNER JOIN 
	                TicketLinea ON TicketLinea.ticketID = Ticket.ticketID  
                WHERE 
	                (clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND 
	                (Ticket.fechaHoraCreacion between @fechaInicial and @fechaFinal) AND 
	                (Ticket.cerrado = 1) AND 
	                (Ticket.cancelado = 0)
                GROUP BY
	                Ticket.clienteID,
	                Ticket.fechaHora,
	                Ticket.ticketID
                ";

            // Only the client and the two dates are bound, since the query has no other
            // placeholders.
            DbCommand myComm = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(Ventassql);

            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@clienteID", DbType.Guid, clienteID);
            // Both bounds are inclusive under BETWEEN, so a fechaFinal at midnight leaves out
            // tickets created later that same day.
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@fechaInicial", DbType.DateTime, fechaInicial);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(myComm))
            {
                while (reader.Read())
                {
                    VentaTicketHistory ventaTicketHistory = new VentaTicketHistory();
                    // Indexes 0 to 6 follow the SELECT list, so any reordering of the SQL must be
                    // matched here.
                    ventaTicketHistory.ClienteID = reader.GetGuid(0);
                    if (!reader.IsDBNull(1))
                        ventaTicketHistory.FechaHora = reader.GetDateTime(1);
                    else
                        ventaTicketHistory.FechaHora = null;
                    // The IsDBNull checks on the three split columns only fire when every value
                    // fed to that SUM is NULL. Otherwise the ELSE 0 branch keeps them numeric.
                    if (!reader.IsDBNull(2))
                        ventaTicketHistory.ImporteProducto = reader.GetDecimal(2);
                    else
                        ventaTicketHistory.ImporteProducto = null;
                    if (!reader.IsDBNull(3))
                        ventaTicketHistory.ImporteServicio = reader.GetDecimal(3);
                    else
                        ventaTicketHistory.ImporteServicio = null;
                    if (!reader.IsDBNull(4))
                        ventaTicketHistory.ImporteBono = reader.GetDecimal(4);
                    else
                        ventaTicketHistory.ImporteBono = null;
                    if (!reader.IsDBNull(5))
                        ventaTicketHistory.ImporteTotal = reader.GetDecimal(5);
                    else
                        ventaTicketHistory.ImporteTotal = null;
                    // ticketID is read with GetInt32, so the column must be a 32-bit integer. The
                    // inner join's equality guarantees it is not NULL.
                    ventaTicketHistory.TicketID = reader.GetInt32(6);

                    // Rows are added in reader order, which the query leaves unspecified because
                    // it has no ORDER BY.
                    _Ventas.Add(ventaTicketHistory);
                }
            }

            return _Ventas;
        }

        /// <summary>
        /// Returns the client's most recent closed, non-cancelled ticket, with the same product,
        /// service, voucher and total split as GetTicketsClienteInforme. The list holds at most one
        /// entry and is empty when the client has no such ticket. No date range applies. When two
        /// tickets share the latest fechaHora, the query does not fix which of them is returned.
        /// </summary>
        public static List<VentaTicketHistory> GetLastTicketClienteInforme(Guid clienteID)
        {
            List<VentaTicketHistory> _Ventas = new List<VentaTicketHistory>();
            // ORDER BY sorts the grouped per-ticket rows before TOP(1) keeps the first. The result
            // is therefore a whole-ticket summary and not a single line.
            string Ventassql = Ventassql = @"SELECT TOP(1)
	                Ticket.clienteID as clienteID,
	                Ticket.fechaHora as fechaHora,
	                SUM(CASE WHEN TicketLinea.productoID IS NOT NULL THEN TicketLinea.totalLinea ELSE 0 END) as importeProducto,
	                SUM(CASE WHEN TicketLinea.servicioID IS NOT NULL THEN TicketLinea.totalLinea ELSE 0 END) as importeServicio,
	                SUM(CASE WHEN TicketLinea.bonoID IS NOT NULL THEN TicketLinea.totalLinea ELSE 0 END) as importeBono,
	                SUM(TicketLinea.totalLinea) as importeTotal, 
	                Ticket.ticketID 
                FROM 
	                Ticket INNER JOIN 
	                TicketLinea ON TicketLinea.ticketID = Ticket.ticketID  
                WHERE 
	                (clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND 
	                (Ticket.cerrado = 1) AND 
	                (Ticket.cancelado = 0)
                GROUP BY
	                Ticket.clienteID,
	                Ticket.fechaHora,
	                Ticket.ticketID
                ORDER BY fechaHora DESC  
                ";

            DbCommand myComm = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(Ventassql);

            // Only @clienteID is bound, since this query has no date placeholders.
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@clienteID", DbType.Guid, clienteID);
            using (IDataReader reader = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(myComm))
            {
                // The loop runs at most once because of TOP(1). When nothing matches, the body
                // never runs and the list stays empty.
                while (reader.Read())
                {
                    VentaTicketHistory ventaTicketHistory = new VentaTicketHistory();
                    // Mapping mirrors GetTicketsClienteInforme index by index, so both SELECT
                    // lists must keep the same column order.
                    ventaTicketHistory.ClienteID = reader.GetGuid(0);
                    if (!reader.IsDBNull(1))
                        ventaTicketHistory.FechaHora = reader.GetDateTime(1);
                    else
                        ventaTicketHistory.FechaHora = null;
                    if (!reader.IsDBNull(2))
                        ventaTicketHistory.ImporteProducto = reader.GetDecimal(2);
                    else
                        ventaTicketHistory.ImporteProducto = null;
                    if (!reader.IsDBNull(3))
                        ventaTicketHistory.ImporteServicio = reader.GetDecimal(3);
                    else
                        ventaTicketHistory.ImporteServicio = null;
                    if (!reader.IsDBNull(4))
                        ventaTicketHistory.ImporteBono = reader.GetDecimal(4);
                    else
                        ventaTicketHistory.ImporteBono = null;
                    if (!reader.IsDBNull(5))
                        ventaTicketHistory.ImporteTotal = reader.GetDecimal(5);
                    else
                        ventaTicketHistory.ImporteTotal = null;
                    ventaTicketHistory.TicketID = reader.GetInt32(6);

                    _Ventas.Add(ventaTicketHistory);
                }
            }

            return _Ventas;
        }

        /// <summary>
        /// Lists each item an employee sold in the date range, with its summed quantity and summed
        /// line total. prodOrServ false reports products and vouchers, and true reports services.
        /// Rows are grouped by item name, so distinct items that share a name are added into one
        /// row. Items are joined with INNER JOIN, so only lines that reference an existing item of
        /// the chosen type count.
        /// </summary>
        public static List<VentaEmpleadoHistory> GetVentasEmpleado(Guid empleadoID, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool prodOrServ)
        {
            List<VentaEmpleadoHistory> _Ventas = new List<VentaEmpleadoHistory>();

            // In this method a 0 filter means no filter. For example, departamentoID 0 becomes
            // null here, and the COALESCE in the SQL then matches every department.
            if (departamentoID == 0)
                departamentoID = null;
            if (categoriaID == 0)
                categoriaID = null;
            if (claseID == 0)
                claseID = null;
            
            string Ventassql;
            // With false, product rows and voucher rows come from two grouped SELECTs stacked with
            // UNION, which also drops rows identical in all four columns. Each SELECT applies the
            // category, class and department filters to its own table.
            if (!prodOrServ)
            {
                // Here all three filters use COALESCE on the column side too. An item with a NULL
                // department, category or class counts as 0, so it passes whenever that filter is
                // null.
                Ventassql =
                    @"(SELECT 
                                                                        TicketLinea.empleadoID as empleadoID,
                                                                        Producto.nombre as nombre,
                                                                        SUM(TicketLinea.cantidad) as cantidad,
                                                                        SUM(TicketLinea.TotalLinea) as totalVentas
                                                                        FROM
                                                                        TicketLinea 
                                                                        INNER JOIN Ticket ON TicketLinea.ticketID = Ticket.ticketID
                                                                        INNER JOIN Producto ON Producto.productoID = TicketLinea.productoID
                                                                        WHERE
                                                                        TicketLinea.empleadoID = @empleadoid AND
                                                                        Ticket.cerrado = 1 AND
                                                                        Ticket.cancelado = 0 AND
                                                                        (Ticket.fechaHora BETWEEN @FechaInicial AND @FechaFinal) AND
                                                                        (COALESCE(Producto.categoriaID,0) = COALESCE(@categoriaID, Producto.categoriaID, 0)) AND
                                                                        (COALESCE(Producto.claseID,0) = COALESCE(@claseID, Producto.claseID, 0)) AND
                                                                        (COALESCE(Producto.departamentoID, 0) = COALESCE(@departamentoID, Producto.departamentoID, 0))
                                                                        GROUP BY 
                                                                        TicketLinea.empleadoID, 
                                                                        Producto.nombre)
                                                                        UNION
                                                                        (SELECT 
                                                                        TicketLinea.empleadoID as empleadoID,
                                                                        Bono.nombre as nombre,
                                                                        SUM(TicketLinea.cantidad) as cantidad,
                                                                        SUM(TicketLinea.TotalLinea) as totalVentas
                                                                        FROM
                                                                        TicketLinea 
                                                                        INNER JOIN Ticket ON TicketLinea.ticketID = Ticket.ticketID
                                                                        INNER JOIN Bono ON Bono.bonoID = TicketLinea.bonoID
                                                                        WHERE
                                                                        TicketLinea.empleadoID = @empleadoid AND
                                                                        Ticket.cerrado = 1 AND
                                                                        Ticket.cancelado = 0 AND
                                                                        (Ticket.fechaHora BETWEEN @FechaInicial AND @FechaFinal) AND
                                                                        (COALESCE(Bono.categoriaID, 0) = COALESCE(@categoriaID, Bono.categoriaID, 0)) AND
                                                                        (COALESCE(Bono.claseID, 0) = COALESCE(@claseID, Bono.claseID, 0)) AND
                                                                        (COALESCE(Bono.departamentoID, 0) = COALESCE(@departamentoID, Bono.departamentoID, 0))
                                                                        GROUP BY 
                                                                        TicketLinea.empleadoID, 
                                                                        Bono.nombre)";
            }
            else
            {
                // Services only. Category and class use COALESCE on both sides, but department is
                // compared directly. A service whose departamentoID is NULL is therefore never
                // listed, even with no department filter.
                Ventassql = @"SELECT 
                                                                        TicketLinea.empleadoID as empleadoID,
                                                                        Servicio.nombre as nombre,
                                                                        SUM(TicketLinea.cantidad) as cantidad,
                                                                        SUM(TicketLinea.TotalLinea) as totalVentas
                                                                        FROM
                                                                        TicketLinea 
                                                                        INNER JOIN Ticket ON TicketLinea.ticketID = Ticket.ticketID
                                                                        INNER JOIN Servicio ON Servicio.servicioID = TicketLinea.servicioID
                                                                        WHERE
                                                                        TicketLinea.empleadoID = @empleadoid AND
                                                                        Ticket.cerrado = 1 AND
                                                                        Ticket.cancelado = 0 AND
                                                                        (Ticket.fechaHora BETWEEN @FechaInicial AND @FechaFinal) AND
                                                                        (COALESCE(Servicio.categoriaID,0) = COALESCE(@categoriaID, Servicio.categoriaID,0)) AND
                                                                        (COALESCE(Servicio.claseID,0) = COALESCE(@claseID, Servicio.claseID,0)) AND
                                                                        Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID)
                                                                        GROUP BY 
                                                                        TicketLinea.empleadoID, 
                                                                        Servicio.nombre";
            }

            DbCommand myComm = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(Ventassql);

            // empleadoID is a plain Guid compared without COALESCE, so only that employee's lines
            // are counted.
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@empleadoid", DbType.Guid, empleadoID);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@fechaInicial", DbType.DateTime, fechaInicial);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@fechaFinal", DbType.DateTime, fechaFinal);
            // After the zero-to-null step above, a null filter reaches the SQL as NULL, and the
            // matching COALESCE lets every item through.
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@departamentoID", DbType.Int32, departamentoID);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@categoriaID", DbType.Int32, categoriaID);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@claseID", DbType.Int32, claseID);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@prodOrServ", DbType.Boolean, prodOrServ);
            
            using (IDataReader reader = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(myComm))
            {
                while (reader.Read())
                {
                    VentaEmpleadoHistory ventaEmpleadoHistory = new VentaEmpleadoHistory();
                    // Both branches return empleadoID, nombre, cantidad and totalVentas in that
                    // order, and these indexes depend on it. nombre is read without an IsDBNull
                    // check, so every listed item must have a name.
                    ventaEmpleadoHistory.EmpleadoID = reader.GetGuid(0);
                    ventaEmpleadoHistory.Nombre = reader.GetString(1);
                    // GetInt32 requires the SUM of TicketLinea.cantidad to come back as a 32-bit
                    // integer. A NULL sum maps to a null Cantidad.
                    if (!reader.IsDBNull(2))
                        ventaEmpleadoHistory.Cantidad = reader.GetInt32(2);
                    else
                        ventaEmpleadoHistory.Cantidad = null;
                    if (!reader.IsDBNull(3))
                        ventaEmpleadoHistory.TotalVentas = reader.GetDecimal(3);
                    else
                        ventaEmpleadoHistory.TotalVentas = null;
                    _Ventas.Add(ventaEmpleadoHistory);
                }
            }

            return _Ventas;
        }

        /// <summary>
        /// Totals quantity and sales per employee for a date range, for one employee or for all.
        /// prod true keeps product lines and false keeps service and voucher lines, and each gives
        /// one row per employee. With prod null no item filter applies. The grouping then also
        /// includes client, fechaHora and ticket, so an employee gets one row per ticket, and
        /// summing those rows gives the employee's total. No department, category or class filters
        /// exist here.
        /// </summary>
        public static List<VentaEmpleadoHistory> GetVentasEmpleadoInforme(Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod)
        {
            List<VentaEmpleadoHistory> _Ventas = new List<VentaEmpleadoHistory>();
            // Guid.Empty is turned into null, and a null empleadoID stays null. In both cases
            // COALESCE(@empleadoid, TicketLinea.empleadoID) matches every employee. Lines with a
            // NULL empleadoID fail the equality, so GetGuid(0) never meets a NULL.
            if (empleadoID.Equals(Guid.Empty))
                empleadoID = null;

            string Ventassql = string.Empty;

            if (!prod.HasValue)
            {
                // The three item tables are left-joined but not used in WHERE, so every line of a
                // matching ticket counts, whether it references a product, a service, a voucher or
                // none of them.
                Ventassql = @"SELECT 
                        TicketLinea.empleadoID as empleadoID,
                        SUM(TicketLinea.cantidad) as cantidad,
                        SUM(TicketLinea.TotalLinea) as totalVentas
                        FROM
                        TicketLinea 
                        INNER JOIN Ticket ON TicketLinea.ticketID = Ticket.ticketID LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID LEFT OUTER JOIN
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN 
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                        WHERE
                        TicketLinea.empleadoID = COALESCE(@empleadoid, TicketLinea.empleadoID) AND
                        Ticket.cerrado = 1 AND
                        Ticket.cancelado = 0 AND
                        (Ticket.fechaHora BETWEEN @FechaInicial AND @FechaFinal)
                        GROUP BY 
                        TicketLinea.empleadoID,
                        Ticket.clienteID,
                        Ticket.fechaHora,
                        Ticket.ticketID";
            }
            else if (prod.Value)
            {
                // Products only. The LEFT JOIN plus ProductoID IS NOT NULL keeps just the lines
                // whose product exists, which works like an inner join.
                Ventassql = @"SELECT 
                            TicketLinea.empleadoID as empleadoID,
                            SUM(TicketLinea.cantidad) as cantidad,
                            SUM(TicketLinea.TotalLinea) as totalVentas
                            FROM
                            TicketLinea 
                            INNER JOIN Ticket ON TicketLinea.ticketID = Ticket.ticketID LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID 
                            WHERE
                            TicketLinea.empleadoID = COALESCE(@empleadoid, TicketLinea.empleadoID) AND
                            Ticket.cerrado = 1 AND
                            (Ticket.fechaHora BETWEEN @FechaInicial AND @FechaFinal) AND
                            (Ticket.cancelado = 0) AND
                            Producto.ProductoID IS NOT NULL
                            GROUP BY 
                            TicketLinea.empleadoID";
            }
            else
            {
                // Services and vouchers only. A line passes if either joined row exists, so
                // product lines and lines with no item drop out. For example, a ticket with a 30
                // service line, a 50 voucher line and a 20 product line adds 80 to that employee's
                // totalVentas.
                Ventassql = @"SELECT 
                            TicketLinea.empleadoID as empleadoID,
                            SUM(TicketLinea.cantidad) as cantidad,
                            SUM(TicketLinea.TotalLinea) as totalVentas
                            FROM
                            TicketLinea 
                            INNER JOIN Ticket ON TicketLinea.ticketID = Ticket.ticketID LEFT OUTER JOIN 
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE
                            TicketLinea.empleadoID = COALESCE(@empleadoid, TicketLinea.empleadoID) AND
                            Ticket.cerrado = 1 AND
                            Ticket.cancelado = 0 AND
                            (Ticket.fechaHora BETWEEN @FechaInicial AND @FechaFinal) AND
                            (Servicio.ServicioID IS NOT NULL OR Bono.BonoID IS NOT NULL)
                            GROUP BY 
                            TicketLinea.empleadoID";
            }
            DbCommand myComm = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(Ventassql);

            // Only the employee and the dates are bound, since none of the three queries has item
            // filter placeholders.
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@empleadoid", DbType.Guid, empleadoID);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@fechaInicial", DbType.DateTime, fechaInicial);
            ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(myComm, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader reader = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(myComm))
            {
                while (reader.Read())
                {
                    VentaEmpleadoHistory ventaEmpleadoHistory = new VentaEmpleadoHistory();
                    ventaEmpleadoHistory.EmpleadoID = reader.GetGuid(0);
                    // None of these queries selects a name, so Nombre is set to an empty string
                    // and indexes 1 and 2 hold cantidad and totalVentas.
                    ventaEmpleadoHistory.Nombre = string.Empty;
                    if (!reader.IsDBNull(1))
                        ventaEmpleadoHistory.Cantidad = reader.GetInt32(1);
                    else
                        ventaEmpleadoHistory.Cantidad = null;
                    if (!reader.IsDBNull(2))
                        ventaEmpleadoHistory.TotalVentas = reader.GetDecimal(2);
                    else
                        ventaEmpleadoHistory.TotalVentas = null;
                    _Ventas.Add(ventaEmpleadoHistory);
                }
            }

            // An empty list comes back when no line matches.
            return _Ventas;
        }
	}
}
