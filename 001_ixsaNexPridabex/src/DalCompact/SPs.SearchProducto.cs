/*
 * Reads and updates the product catalogue in a SQL Server Compact database through the shared
 * DatabaseObj.Current database object. Each method builds a parameterised SQL string, binds every
 * parameter (a null argument becomes DBNull), runs it, and maps reader columns by position into
 * result objects. The searches turn a product code of 0 into "no code filter", and they treat a
 * null criterion as "match anything". Pattern arguments are used with LIKE exactly as given, so
 * callers supply the wildcards. The price method updates the Producto table and can then update
 * ItemTarifa rows in a second, separate command.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using ixsaNex.Pridabex.Biz.Data;
    using ixsaNex.Pridabex.Data.Entities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Sql;
    using System.Data.SqlServerCe;
    using System.Runtime.CompilerServices;
    using System.Transactions;

    internal sealed partial class SPs
    {
        /// <summary>
        /// Returns products that are not deleted, sorted by name, with department, brand, category
        /// and class names as text patterns and an optional supplier and price range. One of four
        /// query texts is chosen: with or without a supplier join, and with either an exact code or
        /// a code-prefix match. A null string pattern makes LIKE yield NULL, so that search returns
        /// an empty list.
        /// </summary>
        public static List<ProductoSearchResult> SearchProducto(long? productoID, string marca, string nombre, string departamento, string categoria, string clase, Guid? proveedorID, double? precioMin, double? precioMax)
        {
            List<ProductoSearchResult> list = new List<ProductoSearchResult>();
            // A code of 0 counts as no code at all, so 0 and null both search every product.
            if (productoID.GetValueOrDefault() == 0L && productoID.HasValue)
            {
                productoID = null;
            }
            DbCommand sqlStringCommand = null;
            // Without a supplier, the ProveedorProducto join is left out, so a product linked to
            // several suppliers is not multiplied, and products with no supplier link still
            // appear.
            if (!proveedorID.HasValue)
            {
                // When productoID is null here, COALESCE(@productoID, productoID) compares each
                // row's code with itself, so every code passes.
                if (!productoID.HasValue)
                {
                    // Products without a category or class only pass when the pattern is exactly
                    // '%'. Any narrower pattern drops them, because LIKE on a NULL name is never
                    // true.
                    sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT DISTINCT Producto.productoID as productoID,Producto.nombre as nombre,Departamento.nombre as departamento,Marca.nombre as marca,Categoria.nombre as categoria,Clase.nombre as clase,Producto.pvp as pvp,Producto.coste as coste,Producto.stock as stock FROM Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID INNER JOIN Marca ON Marca.marcaID = Producto.marcaID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID WHERE Producto.productoID = COALESCE(@productoID,Producto.productoID) AND Departamento.nombre LIKE @departamento AND Marca.nombre LIKE @marca AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Producto.nombre LIKE @nombre AND Producto.eliminado = 0 
                    AND Producto.pvp >= COALESCE(@precioMin,Producto.pvp) 
                    AND Producto.pvp <= COALESCE(@precioMax,Producto.pvp)
                    ORDER BY Producto.Nombre");
                }
                else
                {
                    // The code is matched as a prefix of its text form. For example, 12 becomes
                    // '12%' and matches 12, 120 and 1234, so a partial code typed by the user
                    // finds candidates.
                    sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT DISTINCT Producto.productoID as productoID,Producto.nombre as nombre,Departamento.nombre as departamento,Marca.nombre as marca,Categoria.nombre as categoria,Clase.nombre as clase,Producto.pvp as pvp,Producto.coste as coste,Producto.stock as stock FROM Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID INNER JOIN Marca ON Marca.marcaID = Producto.marcaID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID WHERE Producto.productoID LIKE (CAST(@productoID as nvarchar(50)) + '%') AND Departamento.nombre LIKE @departamento AND Marca.nombre LIKE @marca AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Producto.nombre LIKE @nombre AND Producto.eliminado = 0 
                    AND Producto.pvp >= COALESCE(@precioMin,Producto.pvp) 
                    AND Producto.pvp <= COALESCE(@precioMax,Producto.pvp)
                    ORDER BY Producto.Nombre");
                }
            }
            else if (!productoID.HasValue)
            {
                // The WHERE test on ProveedorProducto.proveedorID means the outer join only keeps
                // products that have a link row for the requested supplier. DISTINCT removes
                // duplicates that other link rows would produce.
                sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT DISTINCT Producto.productoID as productoID,Producto.nombre as nombre,Departamento.nombre as departamento,Marca.nombre as marca, Categoria.nombre as categoria,Clase.nombre as clase,Producto.pvp as pvp,Producto.coste as coste,Producto.stock as stock FROM Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID INNER JOIN Marca ON Marca.marcaID = Producto.marcaID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID" + "\t" + @"LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID LEFT OUTER JOIN ProveedorProducto ON ProveedorProducto.productoID = Producto.productoID WHERE Producto.productoID = COALESCE(@productoID,Producto.productoID) AND Departamento.nombre LIKE @departamento AND Marca.nombre LIKE @marca AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND" + "\t" + @"Producto.nombre LIKE @nombre AND ProveedorProducto.proveedorID = COALESCE(@proveedorID, ProveedorProducto.proveedorID) AND Producto.eliminado = 0 
                    AND Producto.pvp >= COALESCE(@precioMin,Producto.pvp) 
                    AND Producto.pvp <= COALESCE(@precioMax,Producto.pvp)
                    ORDER BY Producto.Nombre");
            }
            else
            {
                // Same prefix match on the code as the query without a supplier, also limited to
                // products linked to the given supplier.
                sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT DISTINCT Producto.productoID as productoID,Producto.nombre as nombre,Departamento.nombre as departamento,Marca.nombre as marca,Categoria.nombre as categoria,Clase.nombre as clase,Producto.pvp as pvp,Producto.coste as coste,Producto.stock as stock FROM Producto" + "\t" + @"INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID INNER JOIN Marca ON Marca.marcaID = Producto.marcaID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID LEFT OUTER JOIN ProveedorProducto ON ProveedorProducto.productoID = Producto.productoID WHERE Producto.productoID LIKE (CAST(@productoID as nvarchar(50)) + '%') AND Departamento.nombre LIKE @departamento AND Marca.nombre LIKE @marca AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Producto.nombre LIKE @nombre AND ProveedorProducto.proveedorID = COALESCE(@proveedorID, ProveedorProducto.proveedorID) AND Producto.eliminado = 0 
                    AND Producto.pvp >= COALESCE(@precioMin,Producto.pvp) 
                    AND Producto.pvp <= COALESCE(@precioMax,Producto.pvp)
                    ORDER BY Producto.Nombre");
            }
            // Every query text names all nine parameters, so all of them are always bound, with
            // DBNull standing for "no filter" on the nullable ones.
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@productoID", DbType.Int64, !productoID.HasValue ? DBNull.Value : ((object)productoID.Value));
            // Null text is bound as DBNull, not as '%'. Callers that want "any brand" must pass
            // '%'.
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@marca", DbType.String, (marca == null) ? DBNull.Value : ((object)marca));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@nombre", DbType.String, (nombre == null) ? DBNull.Value : ((object)nombre));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@departamento", DbType.String, (departamento == null) ? DBNull.Value : ((object)departamento));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@categoria", DbType.String, (categoria == null) ? DBNull.Value : ((object)categoria));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@clase", DbType.String, (clase == null) ? DBNull.Value : ((object)clase));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@proveedorID", DbType.Guid, !proveedorID.HasValue ? DBNull.Value : ((object)proveedorID.Value));
            // A null bound makes COALESCE return the compared expression itself, so that side of
            // the range always holds.
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@precioMin", DbType.Currency, !precioMin.HasValue ? DBNull.Value : ((object)precioMin.Value));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@precioMax", DbType.Currency, !precioMax.HasValue ? DBNull.Value : ((object)precioMax.Value));
            // The reader is disposed at the end of the block, which releases the command's
            // connection resources even if mapping throws.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(sqlStringCommand))
            {
                while (reader.Read())
                {
                    ProductoSearchResult result1 = new ProductoSearchResult();
                    // Ordinals follow the SELECT column order, so reordering the columns breaks
                    // this mapping. Codigo and ProductoID carry the same value.
                    result1.Codigo = reader.GetInt64(0);
                    result1.ProductoID = result1.Codigo;
                    result1.Nombre = reader.GetString(1);
                    // Department and brand come from inner joins, so they are never NULL here.
                    result1.Departamento = reader.GetString(2);
                    result1.Marca = reader.GetString(3);
                    // Category and class come from outer joins and may be NULL, and are then
                    // mapped to null.
                    result1.Categoria = !reader.IsDBNull(4) ? reader.GetString(4) : null;
                    result1.Clase = !reader.IsDBNull(5) ? reader.GetString(5) : null;
                    result1.Pvp = reader.GetDecimal(6);
                    // Cost and stock columns can be NULL in Producto, so they map to nullable
                    // values.
                    result1.Coste = !reader.IsDBNull(7) ? new decimal?(reader.GetDecimal(7)) : ((decimal?)null);
                    result1.Stock = !reader.IsDBNull(8) ? new double?(reader.GetDouble(8)) : ((double?)null);
                    ProductoSearchResult item = result1;
                    list.Add(item);
                }
            }
            // Returns an empty list, never null, when nothing matches.
            return list;
        }

        /// <summary>
        /// Finds products that are not deleted by exact department, category and class IDs instead
        /// of name patterns. A null ID means any value, including none. There is no DISTINCT and no
        /// ORDER BY, so the row order is whatever the engine returns.
        /// </summary>
        public static List<ProductoSearchResult> SearchProducto(long? productoID, string marca, string nombre, int? departamentoID, int? categoriaID, int? claseID)
        {
            List<ProductoSearchResult> list = new List<ProductoSearchResult>();
            // As in the other overload, a code of 0 means no code filter.
            if (productoID.GetValueOrDefault() == 0L && productoID.HasValue)
            {
                productoID = null;
            }
            // Department is an outer join here, unlike the name-based search, so products without
            // a department can appear. The CASE turns a missing cost into 0. For each ID filter,
            // the OR branch matters when the argument is null: COALESCE then gives the row's own
            // value, and NULL = NULL is not true, so rows whose ID is NULL would otherwise be
            // dropped.
            DbCommand sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Producto.productoID as productoID,Producto.nombre as nombre,Departamento.nombre as departamento,Marca.nombre as marca,Categoria.nombre as categoria,Clase.nombre as clase,Producto.pvp as pvp, CASE WHEN Producto.coste IS NULL THEN 0 ELSE Producto.coste END coste,Producto.stock as stock 
                      FROM Producto 
                          INNER JOIN Marca ON Marca.marcaID = Producto.marcaID 
                          LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID
                          LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID 
                          LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID 
                      WHERE Producto.productoID = COALESCE(@productoID, Producto.productoID) 
                          AND (Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID) OR ((Producto.departamentoID IS NULL) AND (@departamentoID IS NULL)))
                          AND Marca.nombre LIKE @marca 
                          AND (Producto.categoriaID = COALESCE(@categoriaID, Producto.categoriaID) OR ((Producto.categoriaID IS NULL) AND (@categoriaID IS NULL)))
                          AND (Producto.claseID = COALESCE(@claseID, Producto.claseID) OR ((Producto.claseID IS NULL) AND (@claseID IS NULL)))
                          AND Producto.nombre LIKE @nombre AND Producto.eliminado = 0");
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@productoID", DbType.Int64, !productoID.HasValue ? DBNull.Value : ((object)productoID.Value));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@marca", DbType.String, (marca == null) ? DBNull.Value : ((object)marca));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@nombre", DbType.String, (nombre == null) ? DBNull.Value : ((object)nombre));
            // The boxed nullable is passed. When it has a value, boxing yields the plain int, so
            // the provider sees an Int32.
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@departamentoID", DbType.Int32, !departamentoID.HasValue ? DBNull.Value : ((object)departamentoID));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@categoriaID", DbType.Int32, !categoriaID.HasValue ? DBNull.Value : ((object)categoriaID));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@claseID", DbType.Int32, !claseID.HasValue ? DBNull.Value : ((object)claseID));
            // Same positional mapping as the other overload. The column list must stay in this
            // order.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(sqlStringCommand))
            {
                while (reader.Read())
                {
                    ProductoSearchResult result1 = new ProductoSearchResult();
                    result1.Codigo = reader.GetInt64(0);
                    result1.ProductoID = result1.Codigo;
                    result1.Nombre = reader.GetString(1);
                    // Department may be NULL because of the outer join.
                    result1.Departamento = !reader.IsDBNull(2) ? reader.GetString(2) : null;
                    result1.Marca = reader.GetString(3);
                    result1.Categoria = !reader.IsDBNull(4) ? reader.GetString(4) : null;
                    result1.Clase = !reader.IsDBNull(5) ? reader.GetString(5) : null;
                    result1.Pvp = reader.GetDecimal(6);
                    // The CASE in the query already replaces NULL cost with 0, so this IsDBNull
                    // branch never yields null in practice.
                    result1.Coste = !reader.IsDBNull(7) ? new decimal?(reader.GetDecimal(7)) : ((decimal?)null);
                    result1.Stock = !reader.IsDBNull(8) ? new double?(reader.GetDouble(8)) : ((double?)null);
                    ProductoSearchResult item = result1;
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the code of a product whose name is exactly the given text, or 0 when none
        /// matches. The match is an equality test, so no wildcards apply. A null name never matches
        /// and gives 0.
        /// </summary>
        public static long SearchProductoByName(string name)
        {
            DbCommand sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT Producto.productoID FROM Producto WHERE Producto.nombre = @nombre");
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@nombre", DbType.String, (name == null) ? DBNull.Value : ((object)name));
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(sqlStringCommand))
            {
                // Only the first row is read. With no ORDER BY, which code comes back when several
                // products share a name is not fixed.
                while (reader.Read())
                {
                    return reader.GetInt64(0);
                }
            }
            // 0 doubles as "not found", which matches the searches' use of 0 as "no code".
            return 0L;
        }

        /// <summary>
        /// Returns the ID of a supplier whose name equals the given text exactly, taking the first
        /// row if several match.
        /// </summary>
        public static Guid SearchProveedorByName(string name)
        {
            DbCommand sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT Proveedor.proveedorID FROM Proveedor WHERE Proveedor.nombre = @nombre");
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@nombre", DbType.String, (name == null) ? DBNull.Value : ((object)name));
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(sqlStringCommand))
            {
                while (reader.Read())
                {
                    return reader.GetGuid(0);
                }
            }
            // Guid.Empty signals that no supplier was found, so callers must test for it, not for
            // null.
            return new Guid();
        }

        /// <summary>
        /// Raises or lowers the retail price of one product, by a fixed amount or by a percentage
        /// of its current price. When recalcularTarifas is true, it applies the same change to
        /// every ItemTarifa row whose itemID is the product's code. The two updates are separate
        /// commands, so if the second fails the Producto change has already been applied.
        /// </summary>
        public static void ModificarPvpProducto(ProductoSearchResult producto, bool recalcularTarifas, decimal value, bool isPercent)
        {
            new List<ProductoSearchResult>();
            string commandText = "";
            string str2 = "";
            // Percent mode scales each row's own current price. For example, pvp 20 with value 10
            // becomes 20 + 10 * 0.01 * 20 = 22. A negative value lowers the price.
            if (isPercent)
            {
                commandText = "UPDATE Producto\t\r\n\t                    SET pvp = pvp + (@value * 0.01 * pvp)\r\n                        WHERE ProductoID = @ProductoID";
                // Each price-list row is scaled from its own pvp, so list prices that differed
                // from the product price stay proportionally different.
                str2 = "UPDATE ItemTarifa\r\n\t                    SET pvp = pvp + (@value * 0.01 * pvp)\r\n                        WHERE itemID = @ProductoID";
            }
            else
            {
                // Amount mode adds the value directly. For example, pvp 20 with value 5 becomes
                // 25, and with value -5 it becomes 15.
                commandText = "UPDATE Producto\t\r\n\t                    SET pvp = pvp + @value\r\n                        WHERE ProductoID = @ProductoID";
                str2 = "UPDATE ItemTarifa\r\n\t                    SET pvp = pvp + @value\r\n                        WHERE itemID = @ProductoID";
            }
            // The Producto update runs first and always, whatever recalcularTarifas is.
            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(commandText);
            DatabaseObj.Current.AddInParameter(command, "@productoID", DbType.String, producto.ProductoID);
            DatabaseObj.Current.AddInParameter(command, "@value", DbType.Decimal, value);
            // ExecuteNonQuery commits this update on its own. Nothing ties it to the ItemTarifa
            // update below.
            DatabaseObj.Current.ExecuteNonQuery(command);
            // Price lists are only touched on request, so by default they keep their earlier
            // prices after the product price changes.
            if (recalcularTarifas)
            {
                // A fresh command is built because the earlier one has already run. It uses the
                // same two parameters.
                DbCommand command2 = DatabaseObj.Current.GetSqlStringCommand(str2);
                DatabaseObj.Current.AddInParameter(command2, "@productoID", DbType.String, producto.ProductoID);
                DatabaseObj.Current.AddInParameter(command2, "@value", DbType.Decimal, value);
                DatabaseObj.Current.ExecuteNonQuery(command2);
            }
        }

        /// <summary>
        /// Returns active, non-deleted products with their photo, filtered by code, department,
        /// category and class patterns and an optional supplier, for a photo-based product picker.
        /// Every row is marked with prodOrBono 1. The query has no brand or name filter and no
        /// ORDER BY.
        /// </summary>
        public static List<ProductoOrBonoFotoSearchResult> SearchProductoFotoByProveedor(long? productoID, string departamento, string categoria, string clase, Guid? proveedorID)
        {
            List<ProductoOrBonoFotoSearchResult> list = new List<ProductoOrBonoFotoSearchResult>();
            // A code of 0 again means "no code filter".
            if (productoID.GetValueOrDefault() == 0L && productoID.HasValue)
            {
                productoID = null;
            }
            DbCommand sqlStringCommand = null;
            // Both query texts join ProveedorProducto unconditionally. Even without a supplier,
            // COALESCE compares the link's supplier with itself, which is never true for products
            // with no link, so only linked products are returned.
            if (!productoID.HasValue)
            {
                // There is no DISTINCT, so when no supplier is given, a product linked to several
                // suppliers appears once per link.
                sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                                                                        Producto.productoID,
                                                                        Producto.nombre as nombre,                                                      
                                                                        Departamento.nombre as departamento,
                                                                        Marca.nombre as marca, 
                                                                        Categoria.nombre as categoria,
                                                                        Clase.nombre as clase,                                        
                                                                        Producto.pvp AS pvp, 
                                                                        Producto.foto,1 as prodOrBono 
                                                                        FROM Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID 
                                                                        INNER JOIN 
                                                                        Marca ON Marca.marcaID = Producto.marcaID 
                                                                        LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID 
                                                                        LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID 
                                                                        LEFT OUTER JOIN ProveedorProducto ON ProveedorProducto.productoID = Producto.productoID 
                                                                        WHERE Producto.productoID = COALESCE(@productoID,Producto.productoID)
                                                                        AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria 
                                                                        OR (Categoria.nombre IS NULL AND @categoria = '%')) AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND" + "\t" + @"@clase = '%')) 
                                                                        AND Producto.activo = 'True' AND Producto.eliminado = 0
                                                                        AND ProveedorProducto.proveedorID = COALESCE(@proveedorID, ProveedorProducto.proveedorID) ");
            }
            else
            {
                // The code is matched as a prefix of its text form, so 7 matches 7, 70 and 789.
                sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                                                                        Producto.productoID,
                                                                        Producto.nombre as nombre,                                           
                                                                        Departamento.nombre as departamento,
                                                                        Marca.nombre as marca, 
                                                                        Categoria.nombre as categoria,
                                                                        Clase.nombre as clase,
                                                                        Producto.pvp AS pvp, 
                                                                        Producto.foto,
                                                                        1 as prodOrBono 
                                                                        FROM 
                                                                        Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID 
                                                                        INNER JOIN Marca ON Marca.marcaID = Producto.marcaID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID 
                                                                        LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID 
                                                                        LEFT OUTER JOIN ProveedorProducto ON ProveedorProducto.productoID = Producto.productoID                                                                     
                                                                        WHERE Producto.productoID LIKE (CAST(@productoID as nvarchar(50)) + '%') 
                                                                        AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria 
                                                                        OR (Categoria.nombre IS NULL AND @categoria = '%')) AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) 
                                                                        AND Producto.activo = 'True' AND Producto.eliminado = 0
                                                                        AND ProveedorProducto.proveedorID = COALESCE(@proveedorID, ProveedorProducto.proveedorID) ");
            }
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@productoID", DbType.Int64, !productoID.HasValue ? DBNull.Value : ((object)productoID.Value));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@departamento", DbType.String, (departamento == null) ? DBNull.Value : ((object)departamento));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@categoria", DbType.String, (categoria == null) ? DBNull.Value : ((object)categoria));
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@clase", DbType.String, (clase == null) ? DBNull.Value : ((object)clase));
            // A null supplier disables only the supplier comparison, not the join's effect
            // described above.
            DatabaseObj.Current.AddInParameter(sqlStringCommand, "@proveedorID", DbType.Guid, !proveedorID.HasValue ? DBNull.Value : ((object)proveedorID.Value));
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(sqlStringCommand))
            {
                while (reader.Read())
                {
                    // Columns are read by position, so the SELECT order must match the ordinals
                    // used here.
                    ProductoOrBonoFotoSearchResult result2 = new ProductoOrBonoFotoSearchResult();
                    result2.ProdOrBonoID = reader.GetInt64(0);
                    result2.Nombre = reader.GetString(1);
                    result2.Departamento = reader.GetString(2);
                    result2.Marca = reader.GetString(3);
                    if (!reader.IsDBNull(4))
                    {
                        result2.Categoria = reader.GetString(4);
                    }
                    else
                    {
                        result2.Categoria = null;
                    }
                    if (!reader.IsDBNull(5))
                    {
                        result2.Clase = reader.GetString(5);
                    }
                    else
                    {
                        result2.Clase = null;
                    }
                    result2.Pvp = reader.GetDecimal(6);
                    if (!reader.IsDBNull(7))
                    {
                        // The photo column is cast straight to a byte array. A NULL photo becomes
                        // null rather than an empty array.
                        result2.Foto = (byte[])reader[7];
                    }
                    else
                    {
                        result2.Foto = null;
                    }
                    // Always 1 here because the query selects a constant. The field lets products
                    // share a result type with other item kinds.
                    result2.ProdOrBono = reader.GetInt32(8);
                    ProductoOrBonoFotoSearchResult item = result2;
                    list.Add(item);
                }
            }
            // Returns an empty list, never null, when nothing matches.
            return list;
        }
    }
}
