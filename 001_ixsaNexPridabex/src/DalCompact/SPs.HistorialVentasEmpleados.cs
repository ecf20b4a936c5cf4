/*
 * Builds sales-history reports from closed, non-cancelled tickets by running parameterised SQL
 * text through DatabaseObj.Current and turning each row into a HistorialVentasItem. Three methods
 * look at one employee's sales. Each query joins the lines where the employee is the principal
 * seller with the lines where the employee is the secondary seller, and the secondary row gets the
 * remaining commission share of 100 minus the principal's percentage. The combined method runs one
 * such query each for products, services and vouchers, scales each line total by the employee's
 * share, and sorts the merged rows by time. The last method lists every service line in a period,
 * with tax, net amount, a short employee name and catalogue labels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Holds only static methods and no fields, so nothing is shared between calls except what
	/// DatabaseObj.Current supplies. Each method builds its own command, binds its own parameters
	/// and reads the results into a new list that the caller then owns.
	/// </summary>
	internal sealed partial class SPs
	{
		#region SPs (v2.6.0)
		
		// Devuelve todos los servicios, productos y bonos vendidos para un empleado entre unas fechas
        public static List<HistorialVentasItem> GetHistorialVentasPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
		{
			// Collects product rows first, then service rows, then voucher rows. The sort at the
			// end of the method interleaves them by time.
			List<HistorialVentasItem> list = new List<HistorialVentasItem>();

			// Product lines only: a row qualifies when productoID is set and both servicioID and
			// bonoID are null. The first half of the UNION ALL matches the employee on
			// TicketLinea.empleadoID and keeps porcComisionEmpPrincipal. The second half matches
			// on empleadoSecundarioID and returns 100 minus that value. For example, a line with a
			// principal share of 60 appears once with 60 for the principal employee and once with
			// 40 for the secondary one. UNION ALL keeps both rows even when they look alike.
			// BETWEEN includes both end dates.
			DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT fechaHora, nombre, cantidad, nombreDepartamento, porcComision, pvp, totalLinea FROM (SELECT " + 
                                                            "T.fechaHora AS fechaHora," + 
                                                            "P.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp," +
                                                            "TL.totalLinea As totalLinea " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Producto AS P ON P.productoID = TL.productoID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = P.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.ProductoID = P.productoID AND " +
	                                                        "TL.ServicioID IS NULL AND " +
	                                                        "TL.BonoID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid " + 
                                                        "UNION ALL " +
                                                        "SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "P.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "100 - TL.porcComisionEmpPrincipal AS porcComision," + 
                                                            "TL.pvp AS pvp," +
                                                            "TL.totalLinea As totalLinea " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Producto AS P ON P.productoID = TL.productoID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoSecundarioID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = P.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.ProductoID = P.productoID AND " +
	                                                        "TL.ServicioID IS NULL AND " +
	                                                        "TL.BonoID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid) AS r " +
                                                        "ORDER BY " +
	                                                        "r.fechaHora");

			// A null argument is bound as DBNull. In SQL a comparison with NULL is never true, so
			// a null employee or a null date makes the query return no rows rather than all rows.
			DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, (empleadoID.HasValue ? (object)empleadoID.Value : DBNull.Value));
			DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? (object)fechaInicial.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? (object)fechaFinal.Value : DBNull.Value));

			// The using block disposes the reader even if a row fails to map. Rows arrive ordered
			// by fechaHora within products only.
			using (IDataReader productosReader = DatabaseObj.Current.ExecuteReader(dbCommand))
			{
				while (productosReader.Read())
				{
                    // The ordinals follow the outer SELECT list (fechaHora, nombre, cantidad,
                    // nombreDepartamento, porcComision, pvp, totalLinea), so reordering those
                    // columns means updating every Get call. TotalLinea is the employee's part of
                    // the line total. With a line total of 50 and a share of 40, the result is 50
                    // * 40 / 100 = 20. When the share is exactly 100, the stored total is kept
                    // unchanged.
                    HistorialVentasItem historial = new HistorialVentasItem()
                    {
                        FechaHora = productosReader.GetDateTime(0),
                        Nombre = productosReader.GetString(1),
                        Cantidad = productosReader.GetInt32(2),
                        Tipo = "Productos",
                        Linea = productosReader.GetString(3),
                        PorcComision = productosReader.GetDouble(4),
                        Pvp = productosReader.GetDecimal(5),
                        TotalLinea = (productosReader.GetDouble(4) != 100) ? productosReader.GetDecimal(6) * (decimal)productosReader.GetDouble(4) / 100 : productosReader.GetDecimal(6)
                    };

					// Every matched row is added, so the same ticket line can appear twice, once
					// for each of its two employees.
					list.Add(historial);
				}
			}

            // Runs the same two-part query for service lines: servicioID must be set, productoID
            // and bonoID must be null, and the department comes through Servicio.departamentoID. A
            // line with more than one of the three IDs set fails every one of the three filters,
            // so it shows up in none of the groups.
            dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT fechaHora, nombre, cantidad, nombreDepartamento, porcComision, pvp, totalLinea FROM (" +
                                                        "SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "S.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp," +
                                                            "TL.totalLinea As totalLinea " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Servicio AS S ON S.servicioID = TL.servicioID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = S.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.servicioID = S.servicioID AND " +
	                                                        "TL.productoID IS NULL AND " +
	                                                        "TL.bonoID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid " +
                                                        "UNION ALL " +
                                                        "SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "S.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "100 - TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp," +
                                                            "TL.totalLinea As totalLinea " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Servicio AS S ON S.servicioID = TL.servicioID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoSecundarioID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = S.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.servicioID = S.servicioID AND " +
	                                                        "TL.productoID IS NULL AND " +
	                                                        "TL.bonoID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid) AS r " +
                                                        "ORDER BY " +
	                                                        "r.fechaHora");

            // The new command starts with no parameters, so all three must be bound again. A
            // command that lacks one cannot be run.
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, (empleadoID.HasValue ? (object)empleadoID.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? (object)fechaInicial.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? (object)fechaFinal.Value : DBNull.Value));

            using (IDataReader productosReader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (productosReader.Read())
                {
                    // Uses the same column layout and commission scaling as the product rows, but
                    // tags each item with Tipo "Servicios" so the caller can tell the groups apart
                    // after the merge.
                    HistorialVentasItem historial = new HistorialVentasItem()
                    {
                        FechaHora = productosReader.GetDateTime(0),
                        Nombre = productosReader.GetString(1),
                        Cantidad = productosReader.GetInt32(2),
                        Tipo = "Servicios",
                        Linea = productosReader.GetString(3),
                        PorcComision = productosReader.GetDouble(4),
                        Pvp = productosReader.GetDecimal(5),
                        TotalLinea = (productosReader.GetDouble(4) != 100) ? productosReader.GetDecimal(6) * (decimal)productosReader.GetDouble(4) / 100 : productosReader.GetDecimal(6)
                    };

                    list.Add(historial);
                }
            }

            // Voucher lines: bonoID must be set and productoID and servicioID must be null, and
            // the department comes from Bono.departamentoID. The principal and secondary split
            // works the same way as in the two queries above.
            dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT fechaHora, nombre, cantidad, nombreDepartamento, porcComision, pvp, totalLinea FROM (" +
                                                        "SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "B.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp," +
                                                            "TL.totalLinea As totalLinea " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Bono AS B ON B.bonoID = TL.bonoID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = B.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.bonoID = B.bonoID AND " +
	                                                        "TL.productoID IS NULL AND " +
	                                                        "TL.servicioID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid " +
                                                        "UNION ALL " +
                                                        "SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "B.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "100 - TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp," +
                                                            "TL.totalLinea As totalLinea " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Bono AS B ON B.bonoID = TL.bonoID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoSecundarioID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = B.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.bonoID = B.bonoID AND " +
	                                                        "TL.productoID IS NULL AND " +
	                                                        "TL.servicioID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid) AS r " +
                                                        "ORDER BY " +
	                                                        "r.fechaHora");

            // Binds the same three parameter values again for the voucher command, with the same
            // null behaviour.
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, (empleadoID.HasValue ? (object)empleadoID.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? (object)fechaInicial.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? (object)fechaFinal.Value : DBNull.Value));

            using (IDataReader productosReader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (productosReader.Read())
                {
                    // The commission scaling matches the other two groups. For example, a voucher
                    // line totalling 80 with a secondary share of 100 - 75 = 25 gives a TotalLinea
                    // of 20.
                    HistorialVentasItem historial = new HistorialVentasItem()
                    {
                        FechaHora = productosReader.GetDateTime(0),
                        Nombre = productosReader.GetString(1),
                        Cantidad = productosReader.GetInt32(2),
                        Tipo = "Bonos",
                        Linea = productosReader.GetString(3),
                        PorcComision = productosReader.GetDouble(4),
                        Pvp = productosReader.GetDecimal(5),
                        TotalLinea = (productosReader.GetDouble(4) != 100) ? productosReader.GetDecimal(6) * (decimal)productosReader.GetDouble(4) / 100 : productosReader.GetDecimal(6)
                    };

                    list.Add(historial);
                }
            }
			// Each query returns its rows already in time order, but only within its own group.
			// This sort merges products, services and vouchers into one timeline. List.Sort is not
			// a stable sort, so rows with the same fechaHora may not keep the order products,
			// services, vouchers.
			list.Sort(delegate (HistorialVentasItem x, HistorialVentasItem y) { return DateTime.Compare(x.FechaHora, y.FechaHora); });
			// Returns an empty list, never null, when no row matches in any of the three groups.
			return list;
		}

		// Devuelve Servicios vendidos por un empleado en un intervalo de fechas
        public static List<HistorialVentasItem> GetHistorialVentasServiciosPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
		{
			// Holds service rows only, and in the order the SQL returns them.
			List<HistorialVentasItem> list = new List<HistorialVentasItem>();

			// Uses the same two-part principal and secondary service query as the combined method,
			// minus the totalLinea column. The outer SELECT therefore has six columns and the
			// ordinals stop at 5.
			DbCommand servicioReader = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT fechaHora, nombre, cantidad, nombreDepartamento, porcComision, pvp FROM (SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "S.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Servicio AS S ON S.servicioID = TL.servicioID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = S.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.servicioID = S.servicioID AND " +
	                                                        "TL.productoID IS NULL AND " +
	                                                        "TL.bonoID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid " +
                                                        "UNION ALL " +
                                                        "SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "S.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "100 - TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Servicio AS S ON S.servicioID = TL.servicioID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoSecundarioID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = S.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.servicioID = S.servicioID AND " +
	                                                        "TL.productoID IS NULL AND " +
	                                                        "TL.bonoID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid) AS r " +
                                                        "ORDER BY " +
	                                                        "r.fechaHora");

            // Null arguments are bound as DBNull, which matches no rows.
            DatabaseObj.Current.AddInParameter(servicioReader, "@empleadoid", DbType.Guid, (empleadoID.HasValue ? (object)empleadoID.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(servicioReader, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? (object)fechaInicial.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(servicioReader, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? (object)fechaFinal.Value : DBNull.Value));

			// The rows already come back ordered by fechaHora from the outer ORDER BY, so the list
			// needs no sort afterwards.
			using (IDataReader reader = DatabaseObj.Current.ExecuteReader(servicioReader))
			{
				while (reader.Read())
				{
                    // TotalPVP is the gross amount, quantity times unit price, and the commission
                    // share is not applied to it. For example, 3 units at 15 give 45 for both the
                    // principal and the secondary row of the same line. TotalLinea is not assigned
                    // here.
                    HistorialVentasItem historial = new HistorialVentasItem()
                    {
                        FechaHora = reader.GetDateTime(0),
                        Nombre = reader.GetString(1),
                        Cantidad = reader.GetInt32(2),
                        Tipo = "Servicios",
                        Linea = reader.GetString(3),
                        PorcComision = reader.GetDouble(4),
                        Pvp = reader.GetDecimal(5),
                        TotalPVP = reader.GetInt32(2) * reader.GetDecimal(5)
                    };

					// Both employees of a shared line still produce separate rows, each with its
					// own PorcComision.
					list.Add(historial);
				}
			}

			// Returns an empty list when the employee sold no services in the range.
			return list;
		}

		// Devuelve Bonos vendidos por un empleado en un intervalo de fechas
        public static List<HistorialVentasItem> GetHistorialVentasBonosPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
		{
			// Holds voucher rows in the order the SQL returns them.
			List<HistorialVentasItem> list = new List<HistorialVentasItem>();

			// Uses the voucher filter from the combined method (bonoID set, productoID and
			// servicioID null) with the same principal and secondary split. It returns six columns
			// and no totalLinea.
			DbCommand bonoReader = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT fechaHora, nombre, cantidad, nombreDepartamento, porcComision, pvp FROM (SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "B.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Bono AS B ON B.bonoID = TL.bonoID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = B.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.bonoID = B.bonoID AND " +
	                                                        "TL.productoID IS NULL AND " +
	                                                        "TL.servicioID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid " +
                                                        "UNION ALL " +
                                                        "SELECT " +
                                                            "T.fechaHora AS fechaHora," + 
                                                            "B.nombre AS nombre," + 
                                                            "TL.cantidad AS cantidad," + 
                                                            "D.nombre AS nombreDepartamento," +
                                                            "100 - TL.porcComisionEmpPrincipal AS porcComision," +
                                                            "TL.pvp AS pvp " + 
                                                        "FROM " +
	                                                        "Ticket AS T " + 
                                                            "INNER JOIN TicketLinea AS TL ON TL.ticketID = T.ticketID " + 
                                                            "INNER JOIN Bono AS B ON B.bonoID = TL.bonoID " + 
                                                            "INNER JOIN Empleado AS E ON E.empleadoID = TL.empleadoSecundarioID " + 
                                                            "INNER JOIN Departamento D ON D.departamentoID = B.departamentoID " +
                                                        "WHERE " +
                                                            "T.cerrado = 1 AND T.cancelado = 0 AND " +
	                                                        "T.ticketID = TL.ticketID  AND " +
	                                                        "TL.bonoID = B.bonoID AND " +
	                                                        "TL.productoID IS NULL AND " +
	                                                        "TL.servicioID IS NULL AND T.fechaHora BETWEEN @fechaInicial AND @fechaFinal " + 
	                                                        "AND E.empleadoID = @empleadoid) AS r " +
                                                        "ORDER BY " +
	                                                        "r.fechaHora");
            // All three parameters are needed. A null value for any of them gives an empty result.
            DatabaseObj.Current.AddInParameter(bonoReader, "@empleadoid", DbType.Guid, (empleadoID.HasValue ? (object)empleadoID.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(bonoReader, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? (object)fechaInicial.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(bonoReader, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? (object)fechaFinal.Value : DBNull.Value));

			// The reader is disposed when the loop ends or a mapping throws.
			using (IDataReader reader = DatabaseObj.Current.ExecuteReader(bonoReader))
			{
				while (reader.Read())
				{
                    // As with services, TotalPVP is quantity times pvp with no commission applied.
                    // For example, 2 vouchers at 60 give 120.
                    HistorialVentasItem historial = new HistorialVentasItem()
                    {
                        FechaHora = reader.GetDateTime(0),
                        Nombre = reader.GetString(1),
                        Cantidad = reader.GetInt32(2),
                        Tipo = "Bonos",
                        Linea = reader.GetString(3),
                        PorcComision = reader.GetDouble(4),
                        Pvp = reader.GetDecimal(5),
                        TotalPVP = reader.GetInt32(2) * reader.GetDecimal(5)
                    };

					list.Add(historial);
				}
			}

			// Returns an empty list when there are no matching voucher lines.
			return list;
		}

        // Devuelve Servicios vendidos en un intervalo de fechas
        public static List<HistorialVentasItem> GetHistorialVentasServicios(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // Covers every employee, so the list can be long for wide date ranges.
            List<HistorialVentasItem> list = new List<HistorialVentasItem>();

            // There is no employee filter. The INNER JOIN on TicketLinea.empleadoID keeps only
            // lines that have a principal employee, and the secondary employee is ignored.
            // Department, category and class use LEFT OUTER JOIN with COALESCE to an empty string,
            // so a service missing any of them still appears. base is totalLinea minus
            // totalImpuesto, or 0 when either is null. The employee column joins the first name
            // with an initial taken from apellidos plus a period. Rows are ordered by time and
            // then ticketID, which keeps lines of the same ticket together.
            DbCommand servicioReader = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT Ticket.fechaHora, Servicio.nombre, TicketLinea.cantidad, TicketLinea.pvp, TicketLinea.totalLinea, TicketLinea.porcImpuesto,TicketLinea.totalImpuesto,\r\n                            COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0) AS base,(Empleado.nombre + ' ' + SUBSTRING(Empleado.apellidos,0,2) + '.') AS empleado,\r\n                            COALESCE(Departamento.Nombre, '') AS Departamento, COALESCE(Categoria.Nombre, '') AS Categoria, COALESCE(Clase.Nombre, '') AS Clase\r\n                        FROM\r\n                            Ticket\r\n                            INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID\r\n                            INNER JOIN Servicio ON Servicio.ServicioID = TicketLinea.ServicioID\r\n                            INNER JOIN\tEmpleado ON Empleado.empleadoID = TicketLinea.empleadoID\r\n                            LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Servicio.departamentoID\r\n                            LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Servicio.categoriaID\r\n                            LEFT OUTER JOIN Clase ON Clase.claseID = Servicio.claseID\r\n                        WHERE\r\n                            Ticket.cerrado = 1 AND\r\n                            Ticket.cancelado = 0 AND\r\n                            TicketLinea.ProductoID IS NULL AND\r\n                            TicketLinea.BonoID IS NULL AND\r\n                            Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal\r\n                        ORDER BY Ticket.fechaHora,TicketLinea.ticketID");

            // Only the two dates are bound. A null date makes BETWEEN false for every row, so the
            // list comes back empty.
            DatabaseObj.Current.AddInParameter(servicioReader, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue ? (object)fechaInicial.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(servicioReader, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue ? (object)fechaFinal.Value : DBNull.Value));

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(servicioReader))
            {
                while (reader.Read())
                {
                    // Departamento, Categoria and Clase are read with GetString and no null check,
                    // which holds only because the SQL turns their nulls into empty strings. Base
                    // is guarded with IsDBNull, although COALESCE already returns 0 in place of
                    // null. Empleado becomes null if the name expression is null, for example when
                    // apellidos is null, since string concatenation with NULL yields NULL.
                    // PorcImpuesto and TotalImpuesto are read without a null check, so each line
                    // needs both values.
                    HistorialVentasItem historial = new HistorialVentasItem()
                    {
                        FechaHora = reader.GetDateTime(0),
                        Nombre = reader.GetString(1),
                        Cantidad = reader.GetInt32(2),
                        Pvp = reader.GetDecimal(3),
                        TotalLinea = reader.GetDecimal(4),
                        PorcImpuesto = reader.GetDouble(5),
                        TotalImpuesto = reader.GetDecimal(6),
                        Base = !reader.IsDBNull(7) ? reader.GetDecimal(7) : (Decimal?)null,
                        Empleado = !reader.IsDBNull(8) ? reader.GetString(8) : null,
                        Departamento = reader.GetString(9),
                        Categoria = reader.GetString(10),
                        Clase = reader.GetString(11)
                    };

                    // One item is added per service line, and the Tipo and commission fields are
                    // not set here.
                    list.Add(historial);
                }
            }

            // Returns an empty list when no service lines fall in the range.
            return list;
        }		
		#endregion
	}
}
