/*
 * Reads sales history from closed, non-cancelled tickets by running embedded SQL through
 * DatabaseObj.Current and copying each result row into a HistorialVentasItem. Every method takes
 * the same path: it builds the command text, binds the date range (and for some methods an
 * employee) as parameters, executes a reader, maps columns by ordinal and returns a new list,
 * which is empty when nothing matches. Service methods keep only lines that have a service and no
 * product or voucher. Voucher methods keep lines that have a voucher and no product or service.
 * Line-level queries return one row per ticket line, while the per-employee queries aggregate by
 * name and department.
 */
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Consultas embebidas de Pridabex.
    /// </summary>
    internal sealed partial class SPs
    {
        /// <summary>
        /// Returns one item per service line with the main employee's abbreviated name and the
        /// department, category and class names, ordered by category, then class, then time. Lines
        /// without a matching main employee drop out because Empleado is an inner join. A missing
        /// department, category or class only yields an empty name, because those are left joins.
        /// </summary>
        public static List<HistorialVentasItem> GetHistorialVentasServiciosPorFamiliaYSubfamilia(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            var lista = new List<HistorialVentasItem>();
            // The employee expression joins the first name, a space, SUBSTRING(apellidos,0,2) and
            // a period. Start 0 with length 2 only reaches the first character, so a surname
            // "Garcia" becomes "G.", and a NULL surname makes the whole expression NULL. ORDER BY
            // uses the aliased, COALESCEd Categoria and Clase, so items without a category sort
            // first under the empty string.
            var cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT Ticket.fechaHora, Servicio.nombre, TicketLinea.cantidad, TicketLinea.pvp, TicketLinea.totalLinea, TicketLinea.porcImpuesto,TicketLinea.totalImpuesto,\r\n                            COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0) AS base,(Empleado.nombre + ' ' + SUBSTRING(Empleado.apellidos,0,2) + '.') AS empleado,\r\n                            COALESCE(Departamento.Nombre, '') AS Departamento, COALESCE(Categoria.Nombre, '') AS Categoria, COALESCE(Clase.Nombre, '') AS Clase\r\n                        FROM\r\n                            Ticket\r\n                            INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID\r\n                            INNER JOIN Servicio ON Servicio.ServicioID = TicketLinea.ServicioID\r\n                            INNER JOIN\tEmpleado ON Empleado.empleadoID = TicketLinea.empleadoID\r\n                            LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Servicio.departamentoID\r\n                            LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Servicio.categoriaID\r\n                            LEFT OUTER JOIN Clase ON Clase.claseID = Servicio.claseID\r\n                        WHERE\r\n                            Ticket.cerrado = 1 AND\r\n                            Ticket.cancelado = 0 AND\r\n                            TicketLinea.ProductoID IS NULL AND\r\n                            TicketLinea.BonoID IS NULL AND\r\n                            Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal\r\n                        ORDER BY Categoria, Clase, Ticket.fechaHora");

            // A null date is sent as DBNull, and BETWEEN against NULL is never true, so leaving
            // either bound null returns an empty list rather than an open range. Both bounds are
            // inclusive, so a final date at midnight excludes later tickets on that day.
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? DBNull.Value : (object)fechaFinal.Value);
            // The using block closes the reader even if mapping a row throws part way through.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Ordinals must follow the SELECT column order above. Base comes from
                    // COALESCE, so it is 0 rather than NULL when a total is missing. Departamento,
                    // Categoria and Clase can be read with GetString directly because the query
                    // has already turned NULL into empty strings.
                    var vi = new HistorialVentasItem()
                    {
                        FechaHora = reader.GetDateTime(0),
                        Nombre = reader.GetString(1),
                        Cantidad = reader.GetInt32(2),
                        Pvp = reader.GetDecimal(3),
                        TotalLinea = reader.GetDecimal(4),
                        PorcImpuesto = reader.GetDouble(5),
                        TotalImpuesto = reader.GetDecimal(6),
                        Base = reader.IsDBNull(7) ? default(decimal?)
                                                  : reader.GetDecimal(7),
                        Empleado = !reader.IsDBNull(8) ? reader.GetString(8) : null,
                        Departamento = reader.GetString(9),
                        Categoria = reader.GetString(10),
                        Clase = reader.GetString(11)
                    };
                    lista.Add(vi);
                }
            }
            return lista;
        }

        /// <summary>
        /// Aggregates service sales per service name and department for one employee or, when
        /// employeeID is null, for all employees. The OR join yields one row per line for the main
        /// employee and another for the second employee. Each row takes porcComisionEmpPrincipal
        /// percent or the rest: a line of 40.00 with 70 gives 28.00 to the main employee and 12.00
        /// to the second. Without the employee filter both rows fall into the same group and are
        /// summed back to 40.00.
        /// </summary>
        public static List<HistorialVentasItem> GetHistorialVentasServiciosPorEmpleado(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            var lista = new List<HistorialVentasItem>();
            // PVP is the plain average of per-row unit prices times the share, not the total
            // divided by quantity. Two rows with unit prices 10 and 20 at full share give 15
            // whatever their quantities, and a zero quantity contributes 0 instead of dividing by
            // zero. GROUP BY on both names keeps services with the same name in different
            // departments apart.
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                    S.nombre,
                    SUM(CASE WHEN @empleadoid IS NULL AND E.empleadoID <> TL.empleadoID THEN 0 ELSE TL.cantidad END) AS Cantidad,
                    CONVERT(MONEY, AVG(CASE WHEN @empleadoid IS NULL AND E.empleadoID <> TL.empleadoID THEN NULL ELSE (CASE WHEN TL.cantidad = 0 THEN 0 ELSE TL.totalLinea/TL.cantidad END) * (CASE WHEN @empleadoid IS NULL THEN 100 WHEN E.empleadoID = TL.empleadoID THEN TL.porcComisionEmpPrincipal ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100 END)) as PVP,
                    CONVERT(MONEY, SUM(TL.totalLinea * (CASE WHEN E.empleadoID = TL.empleadoID THEN TL.porcComisionEmpPrincipal ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)) as TotalLinea,	
                    CONVERT(MONEY, SUM(TL.totalImpuesto * (CASE WHEN E.empleadoID = TL.empleadoID THEN TL.porcComisionEmpPrincipal ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)) AS TotalImpuesto,
                    CONVERT(MONEY, SUM(COALESCE((TL.totalLinea-TL.totalImpuesto) * (CASE WHEN E.empleadoID = TL.empleadoID THEN TL.porcComisionEmpPrincipal ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100, 0))) AS Base,
                    D.Nombre
                FROM 
                    Ticket 
                    INNER JOIN TicketLinea TL ON TL.ticketID = Ticket.ticketID 
                    INNER JOIN Servicio S ON S.ServicioID = TL.ServicioID 
                    INNER JOIN Empleado E ON (E.empleadoID = TL.empleadoID OR E.empleadoID = TL.empleadoSecundarioID)
                    LEFT OUTER JOIN Departamento D ON D.departamentoID = S.departamentoID
                WHERE 
                    Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND	
                    TL.ServicioID = S.ServicioID AND 
                    TL.ProductoID IS NULL AND	
                    TL.BonoID IS NULL AND	
                    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
	                E.EmpleadoID = COALESCE(@empleadoid, E.EmpleadoID) 
                GROUP BY S.nombre, D.Nombre
                ORDER BY S.nombre, D.Nombre ");

            // When this parameter is DBNull, COALESCE(@empleadoid, E.EmpleadoID) compares each
            // employee with itself, so a null employeeID removes the filter instead of matching
            // nothing.
            DatabaseObj.Current.AddInParameter(cmd, "@empleadoid", DbType.Guid, !empleadoID.HasValue ? DBNull.Value : (object)empleadoID.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? DBNull.Value : (object)fechaFinal.Value);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Each money value arrives as MONEY with four decimals and is rounded here to
                    // two with banker's rounding, so 12.3450 becomes 12.34 and 12.3550 becomes
                    // 12.36. A NULL department becomes an empty string.
                    var vi = new HistorialVentasItem()
                    {
                        Nombre = reader.GetString(0),
                        Cantidad = reader.GetInt32(1),
                        Pvp = decimal.Round(reader.GetDecimal(2), 2, MidpointRounding.ToEven),
                        TotalLinea = decimal.Round(reader.GetDecimal(3), 2, MidpointRounding.ToEven),
                        TotalImpuesto = decimal.Round(reader.GetDecimal(4), 2, MidpointRounding.ToEven),
                        Base = reader.IsDBNull(5) ? default(decimal?)
                                                  : decimal.Round(reader.GetDecimal(5), 2, MidpointRounding.ToEven),
                        Departamento = !reader.IsDBNull(6) ? reader.GetString(6) : string.Empty
                    };
                    lista.Add(vi);
                }
            }
            return lista;
        }

        /// <summary>
        /// Uses the same split and employee filter as the per-employee service summary, but also
        /// groups by the ticket's timestamp, so each row is one service in one department at one
        /// moment. Lines of the same service on one ticket share that timestamp and are merged, and
        /// results come back in time order.
        /// </summary>
        public static List<HistorialVentasItem> GetHistorialVentasServiciosPorEmpleadoDesglosado(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            var lista = new List<HistorialVentasItem>();
            // Ticket.fechaHora is both grouped and selected last, so it lands at ordinal 7, after
            // the department name.
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                    S.nombre,
                    SUM(CASE WHEN @empleadoid IS NULL AND E.empleadoID <> TL.empleadoID THEN 0 ELSE TL.cantidad END) AS Cantidad,
                    CONVERT(MONEY, AVG(CASE WHEN @empleadoid IS NULL AND E.empleadoID <> TL.empleadoID THEN NULL ELSE (CASE WHEN TL.cantidad = 0 THEN 0 ELSE TL.totalLinea/TL.cantidad END) * (CASE WHEN @empleadoid IS NULL THEN 100 WHEN E.empleadoID = TL.empleadoID THEN TL.porcComisionEmpPrincipal ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100 END)) as PVP,
                    CONVERT(MONEY, SUM(TL.totalLinea * (CASE WHEN E.empleadoID = TL.empleadoID THEN TL.porcComisionEmpPrincipal ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)) as TotalLinea,	
                    CONVERT(MONEY, SUM(TL.totalImpuesto * (CASE WHEN E.empleadoID = TL.empleadoID THEN TL.porcComisionEmpPrincipal ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)) AS TotalImpuesto,
                    CONVERT(MONEY, SUM(COALESCE((TL.totalLinea-TL.totalImpuesto) * (CASE WHEN E.empleadoID = TL.empleadoID THEN TL.porcComisionEmpPrincipal ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100, 0))) AS Base,
                    D.Nombre,
                    Ticket.fechaHora
                FROM 
                    Ticket 
                    INNER JOIN TicketLinea TL ON TL.ticketID = Ticket.ticketID 
                    INNER JOIN Servicio S ON S.ServicioID = TL.ServicioID 
                    INNER JOIN Empleado E ON (E.empleadoID = TL.empleadoID OR E.empleadoID = TL.empleadoSecundarioID)
                    LEFT OUTER JOIN Departamento D ON D.departamentoID = S.departamentoID
                WHERE 
                    Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND	
                    TL.ServicioID = S.ServicioID AND 
                    TL.ProductoID IS NULL AND	
                    TL.BonoID IS NULL AND	
                    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND 
	                E.EmpleadoID = COALESCE(@empleadoid, E.EmpleadoID) 
                GROUP BY Ticket.fechaHora, S.nombre, D.Nombre
                ORDER BY Ticket.fechaHora, S.nombre, D.Nombre ");

            DatabaseObj.Current.AddInParameter(cmd, "@empleadoid", DbType.Guid, !empleadoID.HasValue ? DBNull.Value : (object)empleadoID.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? DBNull.Value : (object)fechaFinal.Value);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Rounding and department handling repeat the summary method. FechaHora is
                    // read from ordinal 7, the grouped ticket timestamp.
                    var vi = new HistorialVentasItem()
                    {
                        Nombre = reader.GetString(0),
                        Cantidad = reader.GetInt32(1),
                        Pvp = decimal.Round(reader.GetDecimal(2), 2, MidpointRounding.ToEven),
                        TotalLinea = decimal.Round(reader.GetDecimal(3), 2, MidpointRounding.ToEven),
                        TotalImpuesto = decimal.Round(reader.GetDecimal(4), 2, MidpointRounding.ToEven),
                        Base = reader.IsDBNull(5) ? default(decimal?)
                                                  : decimal.Round(reader.GetDecimal(5), 2, MidpointRounding.ToEven),
                        Departamento = !reader.IsDBNull(6) ? reader.GetString(6) : string.Empty,
                        FechaHora = reader.GetDateTime(7)
                    };
                    lista.Add(vi);
                }
            }
            return lista;
        }
        /// <summary>
        /// Lists each voucher line with its main employee and the voucher's department, category
        /// and class, ordered by ticket time and then ticket ID so that lines from tickets sharing
        /// a timestamp stay together. The filter mirrors the service one: the inner join requires a
        /// BonoID, and lines with a service or product are dropped.
        /// </summary>
        public static List<HistorialVentasItem> GetHistorialVentasBonos(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            var lista = new List<HistorialVentasItem>();
            // The employee and base expressions behave as in the service line query: the initial
            // is one letter, a NULL surname makes the whole name NULL, and base falls back to 0.
            var cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT Ticket.fechaHora, Bono.nombre, TicketLinea.cantidad, TicketLinea.pvp, TicketLinea.totalLinea, TicketLinea.porcImpuesto, TicketLinea.totalImpuesto,\r\n                        COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0) AS base, (Empleado.nombre + ' ' + SUBSTRING(Empleado.apellidos,0,2) + '.') AS empleado,\r\n                            COALESCE(Departamento.Nombre, '') AS Departamento, COALESCE(Categoria.Nombre, '') AS Categoria, COALESCE(Clase.Nombre, '') AS Clase \r\n                    FROM \r\n                        Ticket\r\n                        INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID\r\n                        INNER JOIN Bono ON Bono.BonoID = TicketLinea.BonoID\r\n                        INNER JOIN\tEmpleado ON Empleado.empleadoID = TicketLinea.empleadoID\r\n                        LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Bono.departamentoID\r\n                        LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Bono.categoriaID\r\n                        LEFT OUTER JOIN Clase ON Clase.claseID = Bono.claseID\r\n                    WHERE\r\n                        Ticket.cerrado = 1 AND\r\n                        Ticket.cancelado = 0 AND\r\n                        TicketLinea.ProductoID IS NULL AND\r\n                        TicketLinea.ServicioID IS NULL AND\r\n                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal \r\n                    ORDER BY Ticket.fechaHora,TicketLinea.ticketID");

            // As in the other queries, a null bound yields no rows and both ends of the range are
            // inclusive.
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? DBNull.Value : (object)fechaFinal.Value);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Values are copied unrounded, as stored on the line, unlike the per-employee
                    // service summaries.
                    var vi = new HistorialVentasItem()
                    {
                        FechaHora = reader.GetDateTime(0),
                        Nombre = reader.GetString(1),
                        Cantidad = reader.GetInt32(2),
                        Pvp = reader.GetDecimal(3),
                        TotalLinea = reader.GetDecimal(4),
                        PorcImpuesto = reader.GetDouble(5),
                        TotalImpuesto = reader.GetDecimal(6),
                        Base = reader.IsDBNull(7) ? default(decimal?)
                                                  : reader.GetDecimal(7),
                        Empleado = !reader.IsDBNull(8) ? reader.GetString(8) : null,
                        Departamento = reader.GetString(9),
                        Categoria = reader.GetString(10),
                        Clase = reader.GetString(11)
                    };
                    lista.Add(vi);
                }
            }
            return lista;
        }
        /// <summary>
        /// Returns the same columns and rows as GetHistorialVentasBonos. Only the ORDER BY differs:
        /// it sorts by category name, class name and then time, so items with the same category and
        /// class are adjacent.
        /// </summary>
        public static List<HistorialVentasItem> GetHistorialVentasBonosPorFamiliaYSubfamilia(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            var lista = new List<HistorialVentasItem>();
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Ticket.fechaHora, Bono.nombre, TicketLinea.cantidad, TicketLinea.pvp, TicketLinea.totalLinea, TicketLinea.porcImpuesto, TicketLinea.totalImpuesto,
                        COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0) AS base, (Empleado.nombre + ' ' + SUBSTRING(Empleado.apellidos,0,2) + '.') AS empleado,
                            COALESCE(Departamento.Nombre, '') AS Departamento, COALESCE(Categoria.Nombre, '') AS Categoria, COALESCE(Clase.Nombre, '') AS Clase 
                    FROM 
                        Ticket
                        INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID
                        INNER JOIN Bono ON Bono.BonoID = TicketLinea.BonoID
                        INNER JOIN	Empleado ON Empleado.empleadoID = TicketLinea.empleadoID
                        LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Bono.departamentoID
                        LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Bono.categoriaID
                        LEFT OUTER JOIN Clase ON Clase.claseID = Bono.claseID
                    WHERE
                        Ticket.cerrado = 1 AND
                        Ticket.cancelado = 0 AND
                        TicketLinea.ProductoID IS NULL AND
                        TicketLinea.ServicioID IS NULL AND
                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal 
                    ORDER BY Categoria, Clase, Ticket.fechaHora");

            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? DBNull.Value : (object)fechaFinal.Value);
            // Uses the same ordinal map as the other line-level queries, so any change to the
            // SELECT list must be mirrored here.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    var vi = new HistorialVentasItem()
                    {
                        FechaHora = reader.GetDateTime(0),
                        Nombre = reader.GetString(1),
                        Cantidad = reader.GetInt32(2),
                        Pvp = reader.GetDecimal(3),
                        TotalLinea = reader.GetDecimal(4),
                        PorcImpuesto = reader.GetDouble(5),
                        TotalImpuesto = reader.GetDecimal(6),
                        Base = reader.IsDBNull(7) ? default(decimal?)
                                                  : reader.GetDecimal(7),
                        Empleado = !reader.IsDBNull(8) ? reader.GetString(8) : null,
                        Departamento = reader.GetString(9),
                        Categoria = reader.GetString(10),
                        Clase = reader.GetString(11)
                    };
                    lista.Add(vi);
                }
            }
            return lista;
        }
        /// <summary>
        /// Summarises voucher sales per voucher name and department, optionally for one employee.
        /// There is no commission split: only TicketLinea.empleadoID is joined, so a voucher line
        /// counts entirely for its main employee and never for a second one.
        /// </summary>
        public static List<HistorialVentasItem> GetHistorialVentasBonosPorEmpleados(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            var lista = new List<HistorialVentasItem>();
            // Totals are plain SUMs with no MONEY conversion, and PVP is again an unweighted
            // average of unit prices, with zero-quantity lines contributing 0. SUM(cantidad) is
            // read with GetInt32, so the summed quantity must fit in an int.
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                                                                        SELECT 
	                                                                        Bono.nombre,
	                                                                        SUM(TicketLinea.cantidad) AS Cantidad,
	                                                                        AVG(CASE WHEN TicketLinea.cantidad = 0 THEN 0 ELSE TicketLinea.totalLinea/TicketLinea.cantidad END) AS PVP,
	                                                                        SUM(TicketLinea.totalLinea) AS TotalLinea,
	                                                                        SUM(TicketLinea.totalImpuesto) AS TotalImpuesto,
	                                                                        SUM(COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0)) AS Base,
                                                                            Departamento.Nombre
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
	                                                                        Bono.Nombre, Departamento.Nombre
                                                                        ORDER BY
	                                                                        Bono.Nombre, Departamento.Nombre");

            // A null employeeID is sent as DBNull, and the COALESCE in the WHERE clause then keeps
            // every employee.
            DatabaseObj.Current.AddInParameter(cmd, "@empleadoid", DbType.Guid, !empleadoID.HasValue ? DBNull.Value : (object)empleadoID.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? DBNull.Value : (object)fechaFinal.Value);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Values are not rounded, so they keep whatever scale the database sums
                    // produce. A voucher without a department gets an empty Departamento.
                    var vi = new HistorialVentasItem()
                    {
                        Nombre = reader.GetString(0),
                        Cantidad = reader.GetInt32(1),
                        Pvp = reader.GetDecimal(2),
                        TotalLinea = reader.GetDecimal(3),
                        TotalImpuesto = reader.GetDecimal(4),
                        Base = reader.IsDBNull(5) ? default(decimal?)
                                                  : reader.GetDecimal(5),
                        Departamento = !reader.IsDBNull(6) ? reader.GetString(6) : string.Empty
                    };
                    lista.Add(vi);
                }
            }
            return lista;
        }
    }
}
