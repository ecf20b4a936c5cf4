/*
 * Runs fixed SQL queries against the database reached through Biz.Data.DatabaseObj.Current and
 * turns each result row into a list of typed entities. Every method follows the same order: turn
 * "no filter" inputs into null, build the command text, add the parameters, then read rows by
 * column ordinal inside a using block so the reader is closed before the list is returned. Null
 * parameters are paired with COALESCE in the SQL, so a missing filter compares a column with
 * itself and keeps every row whose column is not null. The methods are static and independent and
 * share only that database object.
 */
#pragma warning disable 1591
namespace ixsaNex.Pridabex.DalCompact
{
    using ixsaNex.Pridabex.Data.Entities;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System.Data.Common;
    using System.Collections.Generic;
    using System;
    using System.Data;

    internal sealed partial class SPs
    {
        /// <summary>
        /// Returns active, non-deleted products, services and vouchers as one list, each priced
        /// from the chosen price list when it has an entry there. The three bool flags pick which
        /// kinds take part. Each nullable ID narrows the search only when it has a value.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.ItemSearchResult> SearchItem(string nombre, Nullable<int> departamentoID, Nullable<int> categoriaID, Nullable<int> claseID, Nullable<int> tarifaID, bool useProduct, bool useService, bool useBonus, Nullable<bool> useProfessional)
        {
            List<ixsaNex.Pridabex.Data.Entities.ItemSearchResult> returnValue = new List<ixsaNex.Pridabex.Data.Entities.ItemSearchResult>();

            // Three SELECTs with the same column layout are joined by UNION ALL, and ItemType
            // tells the kinds apart: 1 is a product, 2 a service, 3 a voucher. A kind whose flag
            // is false has a WHERE that is always false, so it adds no rows. The left join to
            // ItemTarifa keeps items with no price-list entry, and CASE then falls back to the
            // item's own pvp.
            DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT Producto.productoID AS ItemID, 1 AS ItemType, Producto.Nombre AS Nombre, 
                        Producto.DepartamentoID AS DepartamentoID, Producto.CategoriaID AS CategoriaID, 
                        Producto.ClaseID AS ClaseID, 
                        CASE WHEN IT.pvp IS NULL THEN Producto.pvp ELSE IT.pvp END AS pvp, 
                        Producto.Foto AS Foto
                    FROM     Producto
                        LEFT OUTER JOIN ItemTarifa IT ON (IT.itemID = Producto.productoID AND IT.tarifaID = @tarifaID)
                    WHERE  (1 = @useProduct) AND (Producto.Activo = 1) AND (Producto.Eliminado = 0) AND (Producto.UsoInterno = COALESCE(@useProfessional, Producto.UsoInterno)) AND 
                        (Producto.nombre LIKE @nombre) AND 
                        ((Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)) OR (Producto.departamentoID IS NULL AND @departamentoID IS NULL)) AND 
                        ((Producto.categoriaID = COALESCE(@categoriaID, Producto.categoriaID)) OR (Producto.categoriaID IS NULL AND @categoriaID IS NULL)) AND 
                        ((Producto.claseID = COALESCE(@claseID, Producto.claseID)) OR (Producto.claseID IS NULL AND @claseID IS NULL))
                    UNION ALL
                    SELECT Servicio.servicioID AS ItemID, 2 AS ItemType, Servicio.Nombre AS Nombre, 
                        Servicio.DepartamentoID AS DepartamentoID, Servicio.CategoriaID AS CategoriaID, 
                        Servicio.ClaseID AS ClaseID, 
                        CASE WHEN IT.pvp IS NULL THEN Servicio.pvp ELSE IT.pvp END AS pvp, 
                        Servicio.Foto AS Foto
                    FROM     Servicio
                        LEFT OUTER JOIN ItemTarifa IT ON (IT.itemID = Servicio.servicioID AND IT.tarifaID = @tarifaID)
                    WHERE  (1 = @useService) AND (Servicio.Activo = 1) AND (Servicio.Eliminado = 0) AND
                        (Servicio.nombre LIKE @nombre) AND 
                        ((Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID)) OR (Servicio.departamentoID IS NULL AND @departamentoID IS NULL)) AND 
                        ((Servicio.categoriaID = COALESCE(@categoriaID, Servicio.categoriaID)) OR (Servicio.categoriaID IS NULL AND @categoriaID IS NULL)) AND 
                        ((Servicio.claseID = COALESCE(@claseID, Servicio.claseID)) OR (Servicio.claseID IS NULL AND @claseID IS NULL))
                    UNION ALL
                    SELECT Bono.bonoID AS ItemID, 3 AS ItemType, Bono.Nombre AS Nombre, 
                        Bono.DepartamentoID AS DepartamentoID, Bono.CategoriaID AS CategoriaID, 
                        Bono.ClaseID AS ClaseID, 
                        CASE WHEN IT.pvp IS NULL THEN Bono.pvp ELSE IT.pvp END AS pvp, 
                        Bono.Foto AS Foto
                    FROM     Bono
                        LEFT OUTER JOIN ItemTarifa IT ON (IT.itemID = Bono.bonoID AND IT.tarifaID = @tarifaID)
                    WHERE  (1 = @useBonus) AND (Bono.Activo = 1) AND (Bono.Eliminado = 0) AND
                        (Bono.nombre LIKE @nombre) AND 
                        ((Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID)) OR (Bono.departamentoID IS NULL AND @departamentoID IS NULL)) AND 
                        ((Bono.categoriaID = COALESCE(@categoriaID, Bono.categoriaID)) OR (Bono.categoriaID IS NULL AND @categoriaID IS NULL)) AND 
                        ((Bono.claseID = COALESCE(@claseID, Bono.claseID)) OR (Bono.claseID IS NULL AND @claseID IS NULL))
                    ");
            
            // nombre goes into LIKE unchanged, so the caller must supply any wildcards: "%tinte%"
            // matches names containing "tinte", while "tinte" matches only that exact name. A null
            // nombre makes LIKE unknown for every row, so the result is empty.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@nombre", DbType.String, (object)nombre ?? DBNull.Value);
            // With a null ID, COALESCE compares the column with itself, which is false for a null
            // column, so the added "column IS NULL AND parameter IS NULL" branch keeps those rows
            // as well. For example, departamentoID = null returns items in every department and
            // items with none, while departamentoID = 4 returns only department 4.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, (object)departamentoID ?? DBNull.Value);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, (object)categoriaID ?? DBNull.Value);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@claseID", DbType.Int32, (object)claseID ?? DBNull.Value);
            // A null tarifaID makes "IT.tarifaID = NULL" unknown, so the join never matches and
            // every row gets the item's own pvp.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@tarifaID", DbType.Int32, (object)tarifaID ?? DBNull.Value);
            // The three kind flags are compared with the literal 1 in SQL, so true includes that
            // kind and false leaves it out.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@useProduct", DbType.Boolean, useProduct);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@useService", DbType.Boolean, useService);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@useBonus", DbType.Boolean, useBonus);
            // Only the product SELECT checks UsoInterno. null accepts both internal-use and retail
            // products, and services and vouchers ignore this value.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@useProfessional", DbType.Boolean, (object)useProfessional ?? DBNull.Value);
            using (System.Data.IDataReader reader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Ordinals follow the SELECT order shared by all three branches. ItemID is
                    // read as Int64, so the key columns of all three tables must come back as
                    // 64-bit integers. A null category or class becomes 0, so callers see 0 as
                    // "none".
                    ixsaNex.Pridabex.Data.Entities.ItemSearchResult item = new ixsaNex.Pridabex.Data.Entities.ItemSearchResult
                    {
                        ItemID = reader.GetInt64(0),
                        ItemType = reader.GetInt32(1),
                        Nombre = reader.GetString(2),
                        DepartamentoID = reader.IsDBNull(3) ? 0 : reader.GetInt32(3),
                        CategoriaID = reader.IsDBNull(4) ? 0 : reader.GetInt32(4),
                        ClaseID = reader.IsDBNull(5) ? 0 : reader.GetInt32(5),
                        Pvp = reader.GetDecimal(6),
                        Foto = reader.IsDBNull(7) ? null : (byte[])reader[7]
                    };
                    returnValue.Add(item);
                }
            }
            // The SQL has no ORDER BY, so the engine decides the row order and kinds are not
            // promised to come out grouped.
            return returnValue;
        
        }

        /// <summary>
        /// Lists supplier orders that have at least one line whose product fits the department,
        /// category and class patterns, filtered by supplier, date range and state, newest first.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.PedidoProveedorSearchResult> SearchPedidoProveedor(Nullable<Guid> proveedorID, DateTime fechaInicial, DateTime fechaFinal, Nullable<int> estadoID, String departamento, String categoria, String clase)
        {
            // 0 is taken as "any state": it becomes null, and COALESCE then matches every order's
            // own estado.
            if (estadoID == 0) { estadoID = null;}
            // Guid.Empty is taken as "any supplier". Equals on a null Nullable<Guid> returns
            // false, so a null proveedorID stays null and also means any supplier.
            if (proveedorID.Equals(Guid.Empty)) { proveedorID = null; }

            List<ixsaNex.Pridabex.Data.Entities.PedidoProveedorSearchResult> returnValue = new List<ixsaNex.Pridabex.Data.Entities.PedidoProveedorSearchResult>();
            // The inner query yields one row per matching order line, so DISTINCT folds them into
            // one row per order; every selected column comes from the order, its supplier or its
            // state. Because the line, product, supplier, department and state joins are inner
            // joins, an order with no lines is never listed. A product with no category or class
            // is kept only when that pattern is exactly "%". BETWEEN includes both ends: with
            // fechaFinal at midnight, an order later that same day is left out.
            DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT DISTINCT t.[pedidoProveedorID], t.proveedorID,t.fechaHora,nombreProveedor,t.estadoNombre,t.total
	FROM (SELECT PedidoProveedor.[pedidoProveedorID], PedidoProveedor.proveedorID as proveedorID,Proveedor.Nombre as nombreProveedor, PedidoProveedor.fecha as fechaHora , PedidoProveedor.total,PedidoProveedorEstado.estado as estadoNombre 
	FROM PedidoProveedor
	inner join PedidoProveedorLinea on PedidoProveedorLinea.[pedidoProveedorID] = PedidoProveedor.[pedidoProveedorID] 
	inner join Producto on Producto.productoID = PedidoProveedorLinea.productoID 
	inner join Proveedor on Proveedor.proveedorID = PedidoProveedor.proveedorID
	inner join Departamento ON Departamento.departamentoID = Producto.departamentoID 
	inner join PedidoProveedorEstado on PedidoProveedorEstado.pedidoProveedorEstadoID = PedidoProveedor.estado
	left outer join Categoria ON Categoria.categoriaID = Producto.categoriaID 
	left outer join Clase ON Clase.claseID = Producto.claseID 
	WHERE PedidoProveedor.proveedorID = COALESCE(@proveedorID,PedidoProveedor.proveedorID) AND fecha between @fechaInicial and @fechaFinal AND
	PedidoProveedor.estado = COALESCE(@estadoID,PedidoProveedor.estado) AND Departamento.nombre LIKE @departamento AND
	(Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%'))) t ORDER BY t.fechaHora DESC");

                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@estadoID", DbType.Int32, estadoID);

                // departamento, categoria and clase are LIKE patterns matched against names, not
                // IDs; "%" accepts any name, and for category and class it also accepts products
                // that have none.
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@departamento", DbType.String, departamento);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@categoria", DbType.String, categoria);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@clase", DbType.String, clase);

                using (System.Data.IDataReader reader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (reader.Read())
                    {
                        // Total is read from the order header, not summed from the matching lines,
                        // so it stays the full order total even when only some lines fit the
                        // filters.
                        ixsaNex.Pridabex.Data.Entities.PedidoProveedorSearchResult item = new ixsaNex.Pridabex.Data.Entities.PedidoProveedorSearchResult
                        {
                            PedidoProveedorID = reader.GetInt32(0),
                            ProveedorID = reader.GetGuid(1),
                            FechaHora = reader.GetDateTime(2),
                            NombreProveedor = reader.GetString(3),
                            EstadoNombre = reader.GetString(4),
                            Total = reader.GetDecimal(5)
                        };
                        returnValue.Add(item);
                    }
                }
                // Rows come back sorted by fecha descending, so the newest order is first.
                return returnValue;

        }
    
        /// <summary>
        /// Does the same search as SearchPedidoProveedor for goods receipts, with a further LIKE
        /// filter on the invoice number. Each receipt appears once with its supplier name, state
        /// name, invoice number and total, newest first.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaSearchResult> SearchPedidoProveedorEntrada(Nullable<Guid> proveedorID, DateTime fechaInicial, DateTime fechaFinal, Nullable<int> estadoID, String numFactura, String departamento, String categoria, String clase)
        {
            // As for orders, estadoID 0 and an empty supplier Guid both become null, which means
            // no filter on that column.
            if (estadoID == 0) { estadoID = null; }
            if (proveedorID.Equals(Guid.Empty)) { proveedorID = null; }

            List<ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaSearchResult> returnValue = new List<ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaSearchResult>();
            // The join and DISTINCT layout is the same as in the order search, with the line,
            // product, department and state joins all inner. "numFactura LIKE @numFactura" is
            // unknown when a receipt has a null invoice number, so such receipts are left out even
            // when the pattern is "%".
            DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT DISTINCT t.pedidoEntradaID, t.proveedorID,t.fechaHora,proveedorNombre,t.estadoNombre,t.numFactura,t.Total FROM (SELECT PedidoProveedorEntrada.pedidoEntradaID, PedidoProveedorEntrada.proveedorID as proveedorID,PedidoProveedorEntrada.fecha as fechaHora,proveedor.Nombre as proveedorNombre,PedidoProveedorEntrada.numFactura,PedidoProveedorEntrada.Total,
	PedidoProveedorEntradaEstado.estado as estadoNombre
	FROM PedidoProveedorEntrada inner join PedidoProveedorEntradaLinea on PedidoProveedorEntradaLinea.pedidoEntradaID = PedidoProveedorEntrada.pedidoEntradaID 
	inner join Producto on Producto.productoID = PedidoProveedorEntradaLinea.productoID
	inner join Proveedor on Proveedor.proveedorID = PedidoProveedorEntrada.proveedorID
	inner join Departamento ON Departamento.departamentoID = Producto.departamentoID inner join PedidoProveedorEntradaEstado on PedidoProveedorEntradaEstado.pedidoProveedorEntradaEstadoID = PedidoProveedorEntrada.estado
	left outer join Categoria ON Categoria.categoriaID = Producto.categoriaID
	left outer join Clase ON Clase.claseID = Producto.claseID
	WHERE 
	PedidoProveedorEntrada.proveedorID = COALESCE(@proveedorID,PedidoProveedorEntrada.proveedorID) AND
	Departamento.nombre LIKE @departamento AND
	(Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND fecha between @fechaInicial and @fechaFinal AND PedidoProveedorEntrada.estado = COALESCE(@estadoID,PedidoProveedorEntrada.estado) AND numFactura LIKE @numFactura) t ORDER BY t.fechaHora DESC");

                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@estadoID", DbType.Int32, estadoID);
                // numFactura is a LIKE pattern, so "%" accepts any non-null invoice number and
                // "F-%" accepts those beginning with "F-".
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@numFactura", DbType.String, numFactura);

                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@departamento", DbType.String, departamento);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@categoria", DbType.String, categoria);
                Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@clase", DbType.String, clase);

                using (System.Data.IDataReader reader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (reader.Read())
                    {
                        // Ordinals follow the outer SELECT; the invoice number is read with
                        // GetString, so the rows returned carry a non-null numFactura, as the
                        // WHERE already requires.
                        ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaSearchResult item = new ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaSearchResult
                        {
                            PedidoEntradaID = reader.GetInt32(0),
                            ProveedorID = reader.GetGuid(1),
                            FechaHora = reader.GetDateTime(2),
                            ProveedorNombre = reader.GetString(3),
                            EstadoNombre = reader.GetString(4),
                            NumFactura = reader.GetString(5),
                            Total = reader.GetDecimal(6)
                        };
                        returnValue.Add(item);
                    }
                }
                return returnValue;

        }
    
        /// <summary>
        /// Lists products of one classification, choosing one of four SQL texts by whether a
        /// category and a class were given. Active and deleted flags are not filtered; they are
        /// copied into each row.
        /// </summary>
        public static List<ixsaNex.Pridabex.Data.Entities.ProductoRow> GetSearchProductoByClasificacion(Nullable<int> departamentoID, Nullable<int> categoriaID, Nullable<int> claseID)
        {
            // 0 and null mean the same for all three IDs, but not the same thing for each. For the
            // department they mean any department; for the category and class they mean products
            // with no category or no class.
            if (departamentoID == 0) { departamentoID = null; }
            if (categoriaID == 0) { categoriaID = null; }
            if (claseID == 0) { claseID = null; }

            List<ixsaNex.Pridabex.Data.Entities.ProductoRow> returnValue = new List<ixsaNex.Pridabex.Data.Entities.ProductoRow>();
            DbCommand dbCommand;
            // The variant is picked from categoriaID and claseID only. For example, departamentoID
            // 3, categoriaID 0 and claseID 5 take the second text: department 3, no category,
            // class 5.
            if (categoriaID == null)
            { 
                if (claseID == null)
                { 
                    // COALESCE with a null @departamentoID compares the column with itself, so
                    // products without a department never match; the plain GetInt32 on
                    // DepartamentoID below relies on that.
                    dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand("SELECT * FROM Producto WHERE Producto.departamentoID = COALESCE(@departamentoID,Producto.departamentoID) AND Producto.categoriaID IS NULL AND Producto.claseID IS NULL "); 
                }
                else
                { 
                    dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand("SELECT * FROM Producto WHERE Producto.departamentoID = COALESCE(@departamentoID,Producto.departamentoID) AND Producto.categoriaID IS NULL AND (Producto.claseID = COALESCE(@claseID,Producto.claseID) OR (Producto.claseID is NULL AND @claseID = 0))");
                }
            }else
            {
                if (claseID == null)
                { 
                    dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand("SELECT * FROM Producto WHERE Producto.departamentoID = COALESCE(@departamentoID,Producto.departamentoID) AND (Producto.categoriaID = COALESCE(@categoriaID,Producto.categoriaID) OR (Producto.categoriaID is NULL AND @categoriaID = 0)) AND Producto.claseID IS NULL "); 
                }
                else
                { 
                    dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand("SELECT * FROM Producto WHERE Producto.departamentoID = COALESCE(@departamentoID,Producto.departamentoID) AND (Producto.categoriaID = COALESCE(@categoriaID,Producto.categoriaID) OR (Producto.categoriaID is NULL AND @categoriaID = 0)) AND (Producto.claseID = COALESCE(@claseID,Producto.claseID) OR (Producto.claseID is NULL AND @claseID = 0))");
                }
            }

            // All three parameters are added whichever text was chosen, with null sent as
            // DBNull.Value.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, (object)departamentoID ?? DBNull.Value);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, (object)categoriaID ?? DBNull.Value);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@claseID", DbType.Int32, (object)claseID ?? DBNull.Value);

                using (System.Data.IDataReader reader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (reader.Read())
                    {
                        // SELECT * is mapped by position, so ordinals 0 to 26 must follow the
                        // column order of the Producto table; adding or moving a column in that
                        // table shifts every later field. Each nullable column is checked with
                        // IsDBNull before it is read.
                        ixsaNex.Pridabex.Data.Entities.ProductoRow item = new ixsaNex.Pridabex.Data.Entities.ProductoRow
                        {
                            ProductoID = reader.GetInt64(0),
                            MarcaID = reader.GetGuid(1),
                            Nombre = reader.GetString(2),
                            Coste = reader.IsDBNull(3) ? (decimal?)null : reader.GetDecimal(3),
                            Pvp = reader.GetDecimal(4),
                            Stock = reader.IsDBNull(5) ? (double?)null : reader.GetDouble(5),
                            StockMinimo = reader.IsDBNull(6) ? (double?)null : reader.GetDouble(6),
                            StockMaximo = reader.IsDBNull(7) ? (double?)null : reader.GetDouble(7),
                            Foto = reader.IsDBNull(8) ? null : (byte[])reader[8],
                            ImpuestoCompraID = reader.GetInt32(9),
                            ImpuestoVentaID = reader.GetInt32(10),
                            DepartamentoID = reader.GetInt32(11),
                            CategoriaID = reader.IsDBNull(12) ? (int?)null : reader.GetInt32(12),
                            ClaseID = reader.IsDBNull(13) ? (int?)null : reader.GetInt32(13),
                            Activo = reader.GetBoolean(14),
                            ProveedorDefectoID = reader.IsDBNull(15) ? (Guid?)null : reader.GetGuid(15),
                            Observaciones = reader.IsDBNull(16) ? null : reader.GetString(16),
                            NumDosis = reader.IsDBNull(17) ? (double?)null : reader.GetDouble(17),
                            Eliminado = reader.GetBoolean(18),
                            Puntos = reader.IsDBNull(19) ? (double?)null : reader.GetDouble(19),
                            ActivarPuntos = reader.GetBoolean(20),
                            ActivarComision = reader.GetBoolean(21),
                            Comision = reader.IsDBNull(22) ? (double?)null : reader.GetDouble(22),
                            PorcDescuento = reader.IsDBNull(23) ? (double?)null : reader.GetDouble(23),
                            ActivarGenerico = reader.GetBoolean(24),
                            PvpMin = reader.IsDBNull(25) ? (decimal?)null : reader.GetDecimal(25),
                            PvpMax = reader.IsDBNull(26) ? (decimal?)null : reader.GetDecimal(26)
                        };
                        returnValue.Add(item);
                    }
                }
                // The SQL has no ORDER BY, so the list follows whatever order the engine returns.
                return returnValue;
        
        }
    }
    #pragma warning restore 1591
}
