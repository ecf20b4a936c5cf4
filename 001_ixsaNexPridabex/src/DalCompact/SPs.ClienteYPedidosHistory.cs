/*
 * Reads report rows for the salon from SQL Server Compact through Biz.Data.DatabaseObj.Current and
 * turns each row into a history entity. Every method follows the same sequence: it normalises the
 * filter arguments, picks or builds the SQL text, binds named parameters, then reads a data reader
 * and copies columns by ordinal into a new list. The client reports work on closed, non-cancelled
 * tickets and filter by numeric department, category and class IDs, where zero means no filter.
 * The supplier and consumption reports filter by name patterns with LIKE, so callers pass '%' to
 * accept everything. No state is kept between calls, and each call returns a fresh list that is
 * empty when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Holds only static query methods, and each one opens and disposes its own reader, so calls
	/// are independent and may run in any order.
	/// </summary>
	internal sealed partial class SPs
	{
		/// <summary>
		/// Lists every service line for one client on closed, non-cancelled tickets, one row per
		/// ticket line, with the ticket date cut to the day and the service name. One of four SQL
		/// texts is chosen according to which of category and class is given, and the department
		/// filter appears in all four.
		/// </summary>
		public static List<ServicioRealizadoClienteHistory> GetServiciosRealizadosCliente(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID)
		{
			var lista = new List<ServicioRealizadoClienteHistory>();

			#region ComprobacionesParamentrosYQuery
			// Assigned in exactly one branch of the if/else below, and then shared by the
			// parameter bindings.
			DbCommand cmd;

			//Parametros no los ponemos o estan a nulo si es cero
			departamentoID = departamentoID == 0 ? null : departamentoID;
			// Zero is the caller's way of saying "any". For example, departamentoID 0 becomes
			// null, and COALESCE(@departamentoID, Servicio.departamentoID) then compares the
			// column with itself, which keeps every service whose department is not NULL.
			categoriaID = categoriaID == 0 ? null : categoriaID;
			claseID = claseID == 0 ? null : claseID;

			// With no category, the class decides between the first two texts. With a category, it
			// decides between the last two.
			if (categoriaID == null)
			{
				if (claseID == null)
				{
					// With no category and no class, services are filtered only by department.
					// CONVERT to nvarchar with style 103 (dd/mm/yyyy) and back to datetime drops
					// the time of day, so a ticket at 14:35 on a date comes back as midnight of
					// that date.
					cmd = Biz.Data.DatabaseObj.Current.GetSqlStringCommand("SELECT t.clienteID,CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103) as fechaHora,t.servicio FROM (SELECT Ticket.clienteID as clienteID,Ticket.fechaHora as fechaHora,s.nombre as servicio FROM Ticket inner join TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID INNER join (SELECT servicioID, nombre FROM Servicio WHERE Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) )s on s.servicioID = TicketLinea.ServicioID WHERE clienteID = COALESCE(@clienteID,Ticket.clienteID) AND fechaHora between @fechaInicial and @fechaFinal AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 ) t");
				}
				else
				{
					// With a class but no category, the inner query keeps only services whose
					// categoriaID IS NULL and whose class equals @claseID. A service that has both
					// a category and the requested class is therefore left out.
					cmd = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT t.clienteID,CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103) as fechaHora,t.servicio FROM (SELECT Ticket.clienteID as clienteID,Ticket.fechaHora as fechaHora,s.nombre as servicio FROM Ticket inner join TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID INNER join (SELECT servicioID,nombre FROM Servicio WHERE Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) AND Servicio.categoriaID IS NULL AND (Servicio.claseID = COALESCE(@claseID,Servicio.claseID) OR (Servicio.claseID is NULL AND @claseID = 0)) )s on s.servicioID = TicketLinea.ServicioID WHERE clienteID = COALESCE(@clienteID,Ticket.clienteID) AND fechaHora between @fechaInicial and @fechaFinal AND Ticket.cerrado = 1 AND Ticket.cancelado = 0) t"); //Si la clase es nula, hay que meter la clase en este caso que es nula para que salgan datos
				}
			}
			else
			{
				if (claseID == null)
				{
					// With a category but no class, services must match @categoriaID. No class
					// condition is added, so services of any class, or of none, are kept.
					cmd = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT
																			t.clienteID,
																			CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103) as fechaHora,
																			t.servicio 
																			FROM 
																			(SELECT 
																			Ticket.clienteID as clienteID,
																			Ticket.fechaHora as fechaHora,
																			s.nombre as servicio 
																			FROM 
																			Ticket 
																			inner join TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID 
																			INNER join (
																			SELECT 
																			servicioID,
																			nombre 
																			FROM 
																			Servicio 
																			WHERE 
																			Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) AND 
																			 (Servicio.categoriaID = COALESCE(@categoriaID,Servicio.categoriaID) OR 
																			(Servicio.categoriaID is NULL AND @categoriaID = 0)) 
																			)s on s.servicioID = TicketLinea.ServicioID 
																			WHERE 
																			clienteID = COALESCE(@clienteID,Ticket.clienteID) AND 
																			fechaHora between @fechaInicial and @fechaFinal AND 
																			Ticket.cerrado = 1 AND 
																			Ticket.cancelado = 0 
																			) t"); //Si la clase es nula, hay que meter la clase en este caso que es nula para que salgan datos
				}
				else
				{
					// With both category and class given, a service must match both IDs at once,
					// as well as the department filter.
					cmd = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
																			t.clienteID,
																			CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103) as fechaHora,
																			t.servicio 
																			FROM 
																			(SELECT 
																			Ticket.clienteID as clienteID,
																			Ticket.fechaHora as fechaHora,
																			s.nombre as servicio 
																			FROM 
																			Ticket 
																			inner join TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID 
																			INNER join (
																			SELECT 
																			servicioID,
																			nombre 
																			FROM 
																			Servicio 
																			WHERE
																			Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) AND 
																			(Servicio.categoriaID = COALESCE(@categoriaID,Servicio.categoriaID) OR 
																			(Servicio.categoriaID is NULL AND
																			@categoriaID = 0)) AND 
																			(Servicio.claseID = COALESCE(@claseID,Servicio.claseID) OR 
																			(Servicio.claseID is NULL 
																			AND @claseID = 0))
																			)s on s.servicioID = TicketLinea.ServicioID
																			WHERE
																			clienteID = COALESCE(@clienteID,Ticket.clienteID) AND 
																			fechaHora between @fechaInicial and @fechaFinal AND
																			Ticket.cerrado = 1 AND
																			Ticket.cancelado = 0
																			) t"); //Si la clase es nula, hay que meter la clase en este caso que es nula para que salgan datos
				}
			}

			// Parameters are bound after the SQL text is chosen, so the same set of bindings
			// serves all four branches.
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@clienteID", System.Data.DbType.Guid, clienteID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@departamentoID", System.Data.DbType.Int32, departamentoID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@categoriaID", System.Data.DbType.Int32, categoriaID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@claseID", System.Data.DbType.Int32, claseID);
			#endregion

			// The using block disposes the reader even if a mapping step throws.
			using (var dr = Biz.Data.DatabaseObj.Current.ExecuteReader(cmd))
			{
				while (dr.Read())
				{
					var h = new ServicioRealizadoClienteHistory();
					// Ordinals follow the SELECT list: 0 is clienteID, 1 is the day-truncated
					// fechaHora, and 2 is the service name. Reordering the SELECT columns breaks
					// these reads.
					h.ClienteID = dr.GetGuid(0);
					// The date is read only when it is not DBNull; otherwise FechaHora is left
					// null.
					if (!dr.IsDBNull(1))
						h.FechaHora = dr.GetDateTime(1);
					else
						h.FechaHora = null;
					h.Servicio = dr.GetString(2);
					lista.Add(h);
				}
			}

			// The list is empty, never null, when no rows match.
			return lista;
		}

		/// <summary>
		/// Totals how many units of each product, or of each service, a client bought on closed,
		/// non-cancelled tickets, one row per client and item name. When prodOrServ is false,
		/// product lines are read through TicketLinea.ProductoID; when it is true, service lines
		/// are read through TicketLinea.ServicioID.
		/// </summary>
		public static List<CantidadVentasProductosServiciosClienteHistory> GetCantVentasProdServCliente(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool prodOrServ)
		{
			var lista = new List<CantidadVentasProductosServiciosClienteHistory>();

			#region ComprobacionesParamentrosYQuery
			DbCommand cmd;

			//Parametros no los ponemos o estan a nulo si es cero
			departamentoID = departamentoID == 0 ? null : departamentoID;
			// Zeroed category and class become null, which the SQL below reads as "any".
			categoriaID = categoriaID == 0 ? null : categoriaID;
			claseID = claseID == 0 ? null : claseID;

			// Chooses between the product version and the service version of the same query.
			if (prodOrServ.Equals(false))
			{
				// Nulls are mapped to 0 on both sides of the category and class tests. With
				// @categoriaID null, a product with no category gives 0 = 0 and is kept. With
				// @categoriaID 3, that product gives 0 = 3 and is dropped, while a product in
				// category 3 gives 3 = 3. Grouping is by name, so two products sharing a name are
				// summed into a single row.
				cmd = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                                                                            Ticket.clienteID,
                                                                            p.nombre,
                                                                            SUM(TicketLinea.cantidad) as cantidad
                                                                        FROM 
                                                                            Ticket 
                                                                            inner join TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID 
                                                                            INNER join 
                                                                            (   SELECT 
	                                                                            productoID,
	                                                                            nombre 
                                                                            FROM 
	                                                                            Producto 
                                                                            WHERE
	                                                                            Producto.departamentoID = COALESCE(@departamentoID,Producto.departamentoID) AND 
	                                                                            COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID,Producto.categoriaID, 0) AND
	                                                                            COALESCE(Producto.claseID, 0) = COALESCE(@claseID,Producto.claseID, 0) 
                                                                            )p on p.productoID = TicketLinea.ProductoID
                                                                            WHERE
	                                                                            clienteID = COALESCE(@clienteID, Ticket.clienteID) AND 
	                                                                            fechaHora between @fechaInicial and @fechaFinal AND
	                                                                            Ticket.cerrado = 1 AND
	                                                                            Ticket.cancelado = 0
                                                                            GROUP BY
	                                                                            Ticket.clienteID,
	                                                                            p.nombre");
			}
			else
			{
				// Has the same shape as the product query, over Servicio and
				// TicketLinea.ServicioID, with the same null-to-zero matching for category and
				// class.
				cmd = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                                                                            Ticket.clienteID,
                                                                            s.nombre,
                                                                            SUM(TicketLinea.cantidad) as cantidad
                                                                        FROM 
                                                                            Ticket 
                                                                            inner join TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID 
                                                                            INNER join 
                                                                            (
	                                                                            SELECT 
		                                                                            servicioID,
		                                                                            nombre 
	                                                                            FROM 
		                                                                            Servicio 
	                                                                            WHERE
		                                                                            Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID) AND 
		                                                                            COALESCE(Servicio.categoriaID, 0) = COALESCE(@categoriaID, Servicio.categoriaID, 0) AND
		                                                                            COALESCE(Servicio.claseID, 0) = COALESCE(@claseID, Servicio.claseID, 0) 
                                                                            )s on s.servicioID = TicketLinea.ServicioID
                                                                            WHERE
	                                                                            clienteID = COALESCE(@clienteID,Ticket.clienteID) AND 
	                                                                            fechaHora between @fechaInicial and @fechaFinal AND
	                                                                            Ticket.cerrado = 1 AND
	                                                                            Ticket.cancelado = 0
                                                                            GROUP BY
	                                                                            Ticket.clienteID,
	                                                                            s.nombre");
			}

			// The same parameters are bound whichever of the two texts was picked.
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@clienteID", System.Data.DbType.Guid, clienteID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@departamentoID", System.Data.DbType.Int32, departamentoID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@categoriaID", System.Data.DbType.Int32, categoriaID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@claseID", System.Data.DbType.Int32, claseID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@prodOrServ", System.Data.DbType.Boolean, prodOrServ);
			#endregion

			using (var dr = Biz.Data.DatabaseObj.Current.ExecuteReader(cmd))
			{
				while (dr.Read())
				{
					var h = new CantidadVentasProductosServiciosClienteHistory();
					// Column 0 is the client, 1 the product or service name, and 2 the SUM of
					// quantities. The sum is NULL only when every summed cantidad is NULL, and
					// Cantidad is then left null.
					h.ClienteID = dr.GetGuid(0);
					h.NombreProdServ = dr.GetString(1);
					if (!dr.IsDBNull(2))
						h.Cantidad = dr.GetInt32(2);
					else
						h.Cantidad = null;
					lista.Add(h);
				}
			}

			return lista;
		}

		/// <summary>
		/// Sums the subtotals of supplier receipt lines per supplier and per day, ordered by day.
		/// Only products matching the department, category and class name patterns are counted.
		/// </summary>
		public static List<PedidoEntradaHistory> GetPedidosEntradaHistory(Guid proveedorID, DateTime fechaInicial, DateTime fechaFinal, string departamento, string categoria, string clase)
		{
			var lista = new List<PedidoEntradaHistory>();

			// Department uses an inner join, so products without a department row never appear,
			// and its name must match @departamento, so '%' is needed for all departments.
			// Category and class use outer joins: a product with no category passes only when
			// @categoria is exactly '%', because a NULL name never satisfies LIKE. The style-103
			// day truncation is repeated in GROUP BY and ORDER BY, so rows from the same date are
			// added together whatever their time.
			var cmd = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT t.proveedorID, CONVERT(datetime, CONVERT(char, t.fechaHora, 103), 103) as fechaHora, proveedorNombre,SUM(t.totalLinea) as importe FROM (SELECT PedidoProveedorEntrada.proveedorID as proveedorID, PedidoProveedorEntrada.fecha as fechaHora , proveedor.Nombre as proveedorNombre, PedidoProveedorEntradaLinea.subTotal as totalLinea FROM PedidoProveedorEntrada inner join PedidoProveedorEntradaLinea on PedidoProveedorEntradaLinea.pedidoEntradaID = PedidoProveedorEntrada.pedidoEntradaID inner join Producto on Producto.productoID = PedidoProveedorEntradaLinea.productoID inner join Proveedor on Proveedor.proveedorID = PedidoProveedorEntrada.proveedorID	inner join Departamento ON Departamento.departamentoID = Producto.departamentoID left outer join Categoria ON Categoria.categoriaID = Producto.categoriaID	left outer join Clase ON Clase.claseID = Producto.claseID WHERE PedidoProveedorEntrada.proveedorID = COALESCE(@proveedorID,PedidoProveedorEntrada.proveedorID) AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND fecha between @fechaInicial and @fechaFinal) t GROUP BY CONVERT(datetime, CONVERT(char, t.fechaHora, 103), 103),t.proveedorID,t.proveedorNombre ORDER BY CONVERT(datetime, CONVERT(char, t.fechaHora, 103), 103)");
			// proveedorID is a non-nullable Guid, so a value is always bound and COALESCE never
			// falls back to the column. Results are always for that single supplier.
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@proveedorID", System.Data.DbType.Guid, proveedorID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial);
			// BETWEEN includes both ends. Because fecha keeps its time, a row later on the final
			// day than the time of day in fechaFinal is excluded.
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@departamento", System.Data.DbType.String, departamento);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@categoria", System.Data.DbType.String, categoria);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@clase", System.Data.DbType.String, clase);

			// Rows arrive already ordered by day, and the list keeps that order.
			using (var dr = Biz.Data.DatabaseObj.Current.ExecuteReader(cmd))
			{
				while (dr.Read())
				{
					var h = new PedidoEntradaHistory();
					// Column 0 is the supplier, 1 the day, 2 the supplier name, and 3 the summed
					// subtotal. Importe stays null when the SUM is NULL.
					h.ProveedorID = dr.GetGuid(0);
					if (!dr.IsDBNull(1))
						h.FechaHora = dr.GetDateTime(1);
					else
						h.FechaHora = null;
					h.ProveedorNombre = dr.GetString(2);
					if (!dr.IsDBNull(3))
						h.Importe = dr.GetDecimal(3);
					else
						h.Importe = null;
					lista.Add(h);
				}
			}

			return lista;
		}

		/// <summary>
		/// Works like the receipt report, but over supplier orders (PedidoProveedor). It sums line
		/// subtotals per supplier and day and also filters by order state.
		/// </summary>
		public static List<PedidoHistory> GetPedidosHistory(Guid proveedorID, DateTime fechaInicial, DateTime fechaFinal, int estadoID, string departamento, string categoria, string clase)
		{
			var lista = new List<PedidoHistory>();

			// estado = COALESCE(@estadoID, estado) always uses @estadoID, because the argument is
			// a non-nullable int. The extra estado <> 4 means that asking for state 4 returns no
			// rows. Category and class follow the same NULL-name rule as the receipt query:
			// products without them pass only with the '%' pattern.
			var cmd = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT t.proveedorID,CONVERT(datetime, CONVERT(char, t.fechaHora, 103), 103) as fechaHora,nombreProveedor,SUM(t.totalLinea) as importe FROM (SELECT PedidoProveedor.proveedorID as proveedorID,Proveedor.Nombre as nombreProveedor, PedidoProveedor.fecha as fechaHora ,PedidoProveedorLinea.subTotal as totalLinea FROM PedidoProveedor inner join PedidoProveedorLinea on PedidoProveedorLinea.[pedidoProveedorID] = PedidoProveedor.[pedidoProveedorID] inner join Producto on Producto.productoID = PedidoProveedorLinea.productoID inner join Proveedor on Proveedor.proveedorID = PedidoProveedor.proveedorID inner join Departamento ON Departamento.departamentoID = Producto.departamentoID	left outer join Categoria ON Categoria.categoriaID = Producto.categoriaID	left outer join Clase ON Clase.claseID = Producto.claseID WHERE PedidoProveedor.proveedorID = COALESCE(@proveedorID,PedidoProveedor.proveedorID) AND fecha between @fechaInicial and @fechaFinal AND estado = COALESCE(@estadoID,PedidoProveedor.estado) AND estado <> 4 AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%'))) t GROUP BY CONVERT(datetime, CONVERT(char, t.fechaHora, 103), 103),t.proveedorID,nombreProveedor ORDER BY CONVERT(datetime, CONVERT(char, t.fechaHora, 103), 103)");
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@proveedorID", System.Data.DbType.Guid, proveedorID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@estadoID", System.Data.DbType.Int32, estadoID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@departamento", System.Data.DbType.String, departamento);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@categoria", System.Data.DbType.String, categoria);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@clase", System.Data.DbType.String, clase);

			// The reader yields rows in ORDER BY day order, and the loop appends them unchanged.
			using (var dr = Biz.Data.DatabaseObj.Current.ExecuteReader(cmd))
			{
				while (dr.Read())
				{
					var h = new PedidoHistory();
					// Here the supplier name is column 2, after the day, so it is read with
					// GetString(2) into NombreProveedor. Column 3 holds the summed subtotal.
					h.ProveedorID = dr.GetGuid(0);
					if (!dr.IsDBNull(1))
						h.FechaHora = dr.GetDateTime(1);
					else
						h.FechaHora = null;
					h.NombreProveedor = dr.GetString(2);
					if (!dr.IsDBNull(3))
						h.Importe = dr.GetDecimal(3);
					else
						h.Importe = null;
					lista.Add(h);
				}
			}

			return lista;
		}

		/// <summary>
		/// Lists each product consumption record by staff within the dates, newest first, with the
		/// employee's nickname and the product name. It can be filtered by employee and by
		/// department, category and class name patterns.
		/// </summary>
		public static List<ConsumoProductoHistory> GetConsumoProductoHistory(DateTime fechaInicial, DateTime fechaFinal, Guid? empleadoID, string departamento, string categoria, string clase)
		{
			var lista = new List<ConsumoProductoHistory>();

			// An empty Guid is turned into null, so COALESCE(@empleadoid,
			// ConsumoProducto.empleadoID) matches every employee. A null argument stays null and
			// has the same effect, and any other value restricts the list to that employee.
			if (empleadoID.Equals(Guid.Empty))
				empleadoID = null;

			// There is no grouping, so each ConsumoProducto row yields one entry. apodoEmpleado
			// falls back to the employee's nombre when apodo is NULL, so it is null only when both
			// are. The same LIKE and '%' rules as the supplier reports apply to department,
			// category and class, and BETWEEN keeps both ends of the range.
			var cmd =
				Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT ConsumoProducto.consumoProductoID,
                                                                    ConsumoProducto.empleadoID,
                                                                    ConsumoProducto.fechaHora,
                                                                    COALESCE(Empleado.apodo, Empleado.nombre) as apodoEmpleado, 
                                                                    cantidad,
                                                                    Producto.Nombre as productoNombre, 
                                                                    Producto.productoID	
                                                                    FROM 
                                                                    ConsumoProducto inner join Empleado on Empleado.empleadoID = ConsumoProducto.empleadoID	
                                                                    inner join Producto on Producto.productoID = ConsumoProducto.productoID	
                                                                    inner join Departamento on Producto.departamentoID = Departamento.departamentoID 
                                                                    left outer join Categoria on Categoria.categoriaID = Producto.categoriaID 
                                                                    left outer join Clase on Clase.claseID = Producto.claseID 
                                                                    WHERE 
                                                                    ConsumoProducto.empleadoID = COALESCE(@empleadoid,ConsumoProducto.empleadoID) 
                                                                    AND	
                                                                    Departamento.nombre LIKE @departamento 
                                                                    AND	
                                                                    (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) 
                                                                    AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) 
                                                                    AND	ConsumoProducto.fechaHora BETWEEN @fechaInicial and @fechaFinal ORDER BY ConsumoProducto.fechaHora DESC");
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@empleadoid", System.Data.DbType.Guid, empleadoID);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@departamento", System.Data.DbType.String, departamento);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@categoria", System.Data.DbType.String, categoria);
			Biz.Data.DatabaseObj.Current.AddInParameter(cmd, "@clase", System.Data.DbType.String, clase);

			using (var dr = Biz.Data.DatabaseObj.Current.ExecuteReader(cmd))
			{
				while (dr.Read())
				{
					// Ordinals follow the SELECT list. ProductoID is read as a 64-bit integer,
					// while consumoProductoID and cantidad are read as 32-bit, so the column types
					// must stay in step with these getters. Only ApodoEmpleado is checked for
					// DBNull; every other column is read directly.
					var h = new ConsumoProductoHistory
					{
						ConsumoProductoID = dr.GetInt32(0),
						EmpleadoID = dr.GetGuid(1),
						FechaHora = dr.GetDateTime(2),
						ApodoEmpleado = !dr.IsDBNull(3) ? dr.GetString(3) : null,
						Cantidad = dr.GetInt32(4),
						ProductoNombre = dr.GetString(5),
						ProductoID = dr.GetInt64(6)
					};
					lista.Add(h);
				}
			}

			// The list keeps the reader's newest-first order from ORDER BY fechaHora DESC.
			return lista;
		}
	}
}
