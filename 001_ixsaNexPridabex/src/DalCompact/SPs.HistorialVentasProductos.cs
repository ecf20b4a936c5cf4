/*
 * Reads point-of-sale data from a SQL Server Compact database through static methods. Each method
 * builds one SQL text command on DatabaseObj.Current, binds its nullable arguments as typed
 * parameters (DBNull when absent) and maps every result row into an entity list. The methods share
 * no state beyond that database object and can be called in any order. The four sales queries use
 * the same filter: closed, non-cancelled tickets, lines with no ServicioID or BonoID, and a ticket
 * time inside an inclusive date range. They differ only in grouping and ordering, and each
 * disposes its reader before returning a fully built list.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using System;
    using System.Data;
    using System.Data.Sql;
    using System.Data.SqlServerCe;
    using System.Text;
    using System.Collections.Generic;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Data;
    using Biz.Data;

    sealed partial class SPs
    {
        /// <summary>
        /// Returns the register id from the first Caja row through the out parameter, which is the
        /// method's only result.
        /// </summary>
        public static void GetCajaID(out Int32 cajaID)
        {
            // An out parameter must be assigned on every path, so it starts at zero before any
            // query runs.
            cajaID = 0;
            // COALESCE turns a NULL cajaID into 0. TOP(1) with no ORDER BY takes whichever row the
            // engine returns first when Caja holds several.
            SqlCeCommand dbCommand = (SqlCeCommand)DatabaseObj.Current.GetSqlStringCommand("SELECT TOP(1) COALESCE(cajaID, 0)  FROM Caja");
            var retorno = DatabaseObj.Current.ExecuteScalar(dbCommand);
            // If Caja is empty, ExecuteScalar returns null, and if the scalar is not boxed as an
            // Int32 the as-cast also gives null. In both cases cajaID is left at 0.
            cajaID = (DatabaseObj.Current.ExecuteScalar(dbCommand) as int?) ?? 0;
        }
        /// <summary>
        /// Lists price rows filtered by item and price list. Either argument may be null to drop
        /// that filter, so with both null every ItemTarifa row comes back.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.ItemTarifaRow> GetItemTarifaByItemAndTarifa(Nullable<Int64> itemID, Nullable<Int32> tarifaID)
        {
            var entities = new List<ixsaNex.Pridabex.Data.Entities.ItemTarifaRow>();
            // When a parameter is NULL, COALESCE(@p, column) compares the column with itself.
            // Example: itemID null and tarifaID 3 gives itemID = itemID AND tarifaID = 3, which
            // returns every item priced in list 3. Rows whose own itemID or tarifaID is NULL never
            // match, since NULL = NULL is not true.
            const string strSql = "SELECT itemTarifaID,itemID,tarifaID,pvp FROM ItemTarifa WHERE itemID=COALESCE(@itemID,itemID) AND tarifaID=COALESCE(@tarifaID, tarifaID)";
            SqlCeCommand dbCommand = (SqlCeCommand)DatabaseObj.Current.GetSqlStringCommand(strSql);
            // A null argument is sent as DBNull, so the COALESCE in the query sees SQL NULL and
            // the filter is skipped.
            DatabaseObj.Current.AddInParameter(dbCommand, "@itemID", System.Data.DbType.Int64, ((itemID.HasValue) ? (object)itemID.Value : System.DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@tarifaID", System.Data.DbType.Int32, ((tarifaID.HasValue) ? (object)tarifaID.Value : System.DBNull.Value));
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    var item = new ixsaNex.Pridabex.Data.Entities.ItemTarifaRow();
                    // Ordinals follow the SELECT column order. The typed getters expect int,
                    // bigint, int and a decimal pvp, and they throw on a NULL or a different
                    // stored type.
                    item.ItemTarifaID = dataReader.GetInt32(0);
                    item.ItemID = dataReader.GetInt64(1);
                    item.TarifaID = dataReader.GetInt32(2);
                    item.Pvp = dataReader.GetDecimal(3);
                    entities.Add(item);
                }
            }
            return entities;
        }
        /// <summary>
        /// Returns one entry per qualifying sale line, ordered by ticket time and then ticket id,
        /// with the product's department, category and class names attached.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.HistorialVentasItem> GetHistorialVentasProductos(Nullable<DateTime> fechaInicial, Nullable<DateTime> fechaFinal)
        {
            var entities = new List<ixsaNex.Pridabex.Data.Entities.HistorialVentasItem>();
            // Inner joins drop lines whose product or employee row is absent. Left joins keep
            // products with no department, category or class, and COALESCE makes those names empty
            // strings. Base is line total minus tax, e.g. 12.10 - 2.10 = 10.00, and 0 if either
            // value is NULL. The employee label joins the first name, a space, a short leading
            // part of the surnames and a period; a NULL part makes the whole label NULL, which is
            // read as null. BETWEEN includes both end points.
            const string strSql = " SELECT Ticket.fechaHora,Producto.nombre,TicketLinea.cantidad,TicketLinea.pvp,TicketLinea.totalLinea,TicketLinea.porcImpuesto,TicketLinea.totalImpuesto,\r\n                            COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0) AS base,(Empleado.nombre + ' ' + SUBSTRING(Empleado.apellidos,0,2) + '.') AS empleado,\r\n                            COALESCE(Departamento.Nombre, '') AS Departamento, COALESCE(Categoria.Nombre, '') AS Categoria, COALESCE(Clase.Nombre, '') AS Clase\r\nFROM \r\n    Ticket \r\n    INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID\r\n    INNER JOIN Producto ON Producto.productoID = TicketLinea.productoID\r\n    INNER JOIN Empleado ON Empleado.empleadoID = TicketLinea.empleadoID\r\n    LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID\r\n    LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID\r\n    LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID\r\nWHERE \r\n    Ticket.Cerrado = 1 AND\t\r\n    Ticket.Cancelado = 0 AND\r\n    TicketLinea.ServicioID IS NULL AND\t\r\n    TicketLinea.BonoID IS NULL AND \r\n    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal \r\nORDER BY Ticket.fechaHora,TicketLinea.ticketID";
            SqlCeCommand dbCommand = (SqlCeCommand)DatabaseObj.Current.GetSqlStringCommand(strSql);
            // A null date is bound as NULL, and a comparison against NULL is never true. A missing
            // bound therefore yields an empty list, not an open range.
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", System.Data.DbType.DateTime, ((fechaInicial.HasValue) ? (object)fechaInicial.Value : System.DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", System.Data.DbType.DateTime, ((fechaFinal.HasValue) ? (object)fechaFinal.Value : System.DBNull.Value));
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // Columns 0 to 11 are read by position, so any edit to the SELECT list must
                    // keep this mapping in step. Column 5 is read as a double and the money
                    // columns as decimals.
                    var item = new ixsaNex.Pridabex.Data.Entities.HistorialVentasItem()
                    {
                        FechaHora = dataReader.GetDateTime(0),
                        Nombre = dataReader.GetString(1),
                        Cantidad = dataReader.GetInt32(2),
                        Pvp = dataReader.GetDecimal(3),
                        TotalLinea = dataReader.GetDecimal(4),
                        PorcImpuesto = dataReader.GetDouble(5),
                        TotalImpuesto = dataReader.GetDecimal(6),
                        Base = dataReader.IsDBNull(7) ? (decimal?)null : (decimal?)dataReader.GetDecimal(7),
                        Empleado = (!dataReader.IsDBNull(8) ? dataReader.GetString(8) : null),
                        Departamento = dataReader.GetString(9),
                        Categoria = dataReader.GetString(10),
                        Clase = dataReader.GetString(11)
                    };
                    entities.Add(item);
                }
            }
            return entities;
        }
        /// <summary>
        /// Uses the same filter, columns and row mapping as GetHistorialVentasProductos. Only the
        /// order differs: lines are sorted by category name, then class name, then ticket time.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.HistorialVentasItem> GetHistorialVentasProductosPorFamiliaYSubfamilia(Nullable<DateTime> fechaInicial, Nullable<DateTime> fechaFinal)
        {
            var entities = new List<ixsaNex.Pridabex.Data.Entities.HistorialVentasItem>();
            // ORDER BY uses the Categoria and Clase aliases, which hold the COALESCE results.
            // Products with no category or class therefore sort first under the empty string.
            const string strSql = " SELECT Ticket.fechaHora,Producto.nombre,TicketLinea.cantidad,TicketLinea.pvp,TicketLinea.totalLinea,TicketLinea.porcImpuesto,TicketLinea.totalImpuesto,\r\n                            COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0) AS base,(Empleado.nombre + ' ' + SUBSTRING(Empleado.apellidos,0,2) + '.') AS empleado,\r\n                            COALESCE(Departamento.Nombre, '') AS Departamento, COALESCE(Categoria.Nombre, '') AS Categoria, COALESCE(Clase.Nombre, '') AS Clase\r\nFROM \r\n    Ticket \r\n    INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID\r\n    INNER JOIN Producto ON Producto.productoID = TicketLinea.productoID\r\n    INNER JOIN Empleado ON Empleado.empleadoID = TicketLinea.empleadoID\r\n    LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID\r\n    LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID\r\n    LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID\r\nWHERE \r\n    Ticket.Cerrado = 1 AND\t\r\n    Ticket.Cancelado = 0 AND\r\n    TicketLinea.ServicioID IS NULL AND\t\r\n    TicketLinea.BonoID IS NULL AND \r\n    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal \r\nORDER BY Categoria, Clase, Ticket.fechaHora";
            SqlCeCommand dbCommand = (SqlCeCommand)DatabaseObj.Current.GetSqlStringCommand(strSql);
            // As in the per-line query, a null bound matches no ticket and the list comes back
            // empty.
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", System.Data.DbType.DateTime, ((fechaInicial.HasValue) ? (object)fechaInicial.Value : System.DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", System.Data.DbType.DateTime, ((fechaFinal.HasValue) ? (object)fechaFinal.Value : System.DBNull.Value));
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // The mapping is identical to the per-line query because the two SELECT lists
                    // are the same.
                    var item = new ixsaNex.Pridabex.Data.Entities.HistorialVentasItem()
                    {
                        FechaHora = dataReader.GetDateTime(0),
                        Nombre = dataReader.GetString(1),
                        Cantidad = dataReader.GetInt32(2),
                        Pvp = dataReader.GetDecimal(3),
                        TotalLinea = dataReader.GetDecimal(4),
                        PorcImpuesto = dataReader.GetDouble(5),
                        TotalImpuesto = dataReader.GetDecimal(6),
                        Base = dataReader.IsDBNull(7) ? (decimal?)null : (decimal?)dataReader.GetDecimal(7),
                        Empleado = (!dataReader.IsDBNull(8) ? dataReader.GetString(8) : null),
                        Departamento = dataReader.GetString(9),
                        Categoria = dataReader.GetString(10),
                        Clase = dataReader.GetString(11)
                    };
                    entities.Add(item);
                }
            }
            return entities;
        }
        /// <summary>
        /// Totals sales per product name and department over the date range. It covers one
        /// employee, or all employees together when empleadoID is null. The result carries no time,
        /// tax rate, employee, category or class values.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.HistorialVentasItem> GetHistorialVentasProductosPorEmpleado(Nullable<Guid> empleadoID, Nullable<DateTime> fechaInicial, Nullable<DateTime> fechaFinal)
        {
            var entities = new List<ixsaNex.Pridabex.Data.Entities.HistorialVentasItem>();
            // Grouping is by product name and department name, so two products with the same name
            // in the same department merge into one row. PVP is the plain average of each line's
            // unit price, not total over quantity. For example, lines of 10.00 for 2 units and
            // 9.00 for 1 unit give AVG(5, 9) = 7.00, whereas 19.00 / 3 would be about 6.33. A
            // zero-quantity line avoids division by zero and adds 0 to that average. The extra
            // equalities in WHERE repeat the join conditions.
            const string strSql = @"
                                                        SELECT 
	                                                        Producto.nombre,
	                                                        SUM(TicketLinea.cantidad) AS Cantidad,
	                                                        AVG(CASE WHEN TicketLinea.cantidad = 0 THEN 0 ELSE TicketLinea.totalLinea/TicketLinea.cantidad END) AS PVP,
	                                                        SUM(TicketLinea.totalLinea) AS TotalLinea,
	                                                        SUM(TicketLinea.totalImpuesto) AS TotalImpuesto,
	                                                        SUM(COALESCE(TicketLinea.totalLinea-TicketLinea.totalImpuesto, 0)) AS Base,
                                                            Departamento.Nombre
                                                        FROM 
	                                                        Ticket 
                                                            INNER JOIN TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
                                                            INNER JOIN Producto ON Producto.productoID = TicketLinea.productoID 
                                                            INNER JOIN Empleado ON Empleado.empleadoID = TicketLinea.empleadoID 
                                                            LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID
                                                        WHERE
                                                            Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND
	                                                        Ticket.ticketID = TicketLinea.ticketID  AND	
	                                                        TicketLinea.ProductoID = Producto.productoID AND 
	                                                        TicketLinea.ServicioID IS NULL AND	
	                                                        TicketLinea.BonoID IS NULL AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal 
	                                                        AND Empleado.EmpleadoID = COALESCE(@empleadoid, Empleado.EmpleadoID)
                                                        GROUP BY 
	                                                        Producto.Nombre, Departamento.Nombre
                                                        ORDER BY
	                                                        Producto.Nombre, Departamento.Nombre";
            SqlCeCommand dbCommand = (SqlCeCommand)DatabaseObj.Current.GetSqlStringCommand(strSql);
            // With a null empleadoID, COALESCE makes the employee test compare the column with
            // itself, so every employee's lines are counted.
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", System.Data.DbType.Guid, ((empleadoID.HasValue) ? (object)empleadoID.Value : System.DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", System.Data.DbType.DateTime, ((fechaInicial.HasValue) ? (object)fechaInicial.Value : System.DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", System.Data.DbType.DateTime, ((fechaFinal.HasValue) ? (object)fechaFinal.Value : System.DBNull.Value));
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // Ordinals here follow this query's seven columns, not the twelve of the
                    // per-line queries. Cantidad is the sum of the grouped quantities.
                    var item = new ixsaNex.Pridabex.Data.Entities.HistorialVentasItem()
                    {
                        Nombre = dataReader.GetString(0),
                        Cantidad = dataReader.GetInt32(1),
                        Pvp = dataReader.GetDecimal(2),
                        TotalLinea = dataReader.GetDecimal(3),
                        TotalImpuesto = dataReader.GetDecimal(4),
                        Base = dataReader.IsDBNull(5) ? (decimal?)null : (decimal?)dataReader.GetDecimal(5),
                        Departamento = (!dataReader.IsDBNull(6) ? dataReader.GetString(6) : string.Empty)
                    };
                    entities.Add(item);
                }
            }
            return entities;
        }
        /// <summary>
        /// Works like GetHistorialVentasProductosPorEmpleado but also groups by ticket time, so
        /// totals are split per distinct timestamp. Lines of one product that share a ticket time
        /// merge, even across tickets with equal timestamps, while sales at other times stay
        /// separate rows in chronological order.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.HistorialVentasItem> GetHistorialVentasProductosPorEmpleadoDesglosado(Nullable<Guid> empleadoID, Nullable<DateTime> fechaInicial, Nullable<DateTime> fechaFinal)
        {
            var entities = new List<ixsaNex.Pridabex.Data.Entities.HistorialVentasItem>();
            // fechaHora has to appear in GROUP BY to be selected without an aggregate. It comes
            // first in both GROUP BY and ORDER BY, so rows come out by time, then product, then
            // department.
            const string strSql = @"
                                                        SELECT 
	                                                        Producto.nombre,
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
                                                            INNER JOIN Producto ON Producto.productoID = TicketLinea.productoID 
                                                            INNER JOIN Empleado ON Empleado.empleadoID = TicketLinea.empleadoID 
                                                            LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID
                                                        WHERE
                                                            Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND
	                                                        Ticket.ticketID = TicketLinea.ticketID  AND	
	                                                        TicketLinea.ProductoID = Producto.productoID AND 
	                                                        TicketLinea.ServicioID IS NULL AND	
	                                                        TicketLinea.BonoID IS NULL AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal 
	                                                        AND Empleado.EmpleadoID = COALESCE(@empleadoid, Empleado.EmpleadoID)
                                                        GROUP BY 
	                                                        Ticket.fechaHora, Producto.Nombre, Departamento.Nombre
                                                        ORDER BY
	                                                        Ticket.fechaHora, Producto.Nombre, Departamento.Nombre";
            SqlCeCommand dbCommand = (SqlCeCommand)DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", System.Data.DbType.Guid, ((empleadoID.HasValue) ? (object)empleadoID.Value : System.DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", System.Data.DbType.DateTime, ((fechaInicial.HasValue) ? (object)fechaInicial.Value : System.DBNull.Value));
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", System.Data.DbType.DateTime, ((fechaFinal.HasValue) ? (object)fechaFinal.Value : System.DBNull.Value));
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // FechaHora is read from column 7, the column this SELECT adds after the
                    // department name.
                    var item = new ixsaNex.Pridabex.Data.Entities.HistorialVentasItem()
                    {
                        Nombre = dataReader.GetString(0),
                        Cantidad = dataReader.GetInt32(1),
                        Pvp = dataReader.GetDecimal(2),
                        TotalLinea = dataReader.GetDecimal(3),
                        TotalImpuesto = dataReader.GetDecimal(4),
                        Base = dataReader.IsDBNull(5) ? (decimal?)null : (decimal?)dataReader.GetDecimal(5),
                        Departamento = (!dataReader.IsDBNull(6) ? dataReader.GetString(6) : string.Empty),
                        FechaHora = dataReader.GetDateTime(7)
                    };
                    entities.Add(item);
                }
            }
            return entities;
        }
    }
}
