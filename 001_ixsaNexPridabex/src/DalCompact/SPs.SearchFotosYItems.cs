/*
 * Runs catalogue searches against the local database and turns each result row into a
 * search-result object. Three photo searches return products at standard price, products priced
 * from a chosen price list, and vouchers. All three use the ProductoOrBonoFotoSearchResult shape,
 * with a flag that is 1 for products and 0 for vouchers. A fourth search merges products, services
 * and vouchers into ItemSearchResult rows tagged with a type code. Every method follows the same
 * order: pick or build the SQL text, attach one typed parameter per placeholder through
 * DatabaseObj.Current, execute a reader, and copy columns by position into a new list; text
 * filters are SQL LIKE patterns whose wildcards the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// This class contains all the methods that make reference to a DataBase store proceadures.
    /// </summary>
    /// <remarks>
    /// DbCommand objects are created manually and the parameters are directly stablished. These are the SPs images
    /// in the Compact version of the Pridabex Software.
    /// These SPs are supposed to return a list of the search in the Pridabex App.
    /// </remarks>
    internal sealed partial class SPs
    {
        /// <summary>
        /// Returns active, non-deleted products filtered by an ID prefix and by LIKE patterns on
        /// brand, name, department, category and class, always at the standard price. Each text
        /// filter must be a pattern such as "%" or "Sham%". A null filter becomes DBNull, and in
        /// SQL a LIKE against NULL is never true, so any null text filter yields no rows.
        /// </summary>
        public static List<ProductoOrBonoFotoSearchResult> SearchProductoFoto(long? productoID,
                                                                                    string marca,
                                                                                    string nombre,
                                                                                    string departamento,
                                                                                    string categoria,
                                                                                    string clase
                                                                                    )
        {
            var resultList = new List<ProductoOrBonoFotoSearchResult>();
            DbCommand Command;
            // An ID of 0 is treated exactly like a missing ID, so both mean "any product".
            if (productoID == 0)
                productoID = null;
            // Two query texts are needed because a missing ID must match every product while a
            // given ID is matched as a text prefix; only the condition on productoID differs
            // between them.
            if (productoID == null)
            {
                // In this branch @productoID is always NULL, so COALESCE yields the row's own
                // productoID and the comparison holds for every product. Category and class are
                // LEFT joined, so a product with no category or class survives only when that
                // filter is exactly '%'; for example categoria "Col%" drops uncategorised products
                // while "%" keeps them.
                Command = DatabaseObj.Current.GetSqlStringCommand("SELECT Producto.productoID as prodOrBonoID,Producto.nombre as nombre,Departamento.nombre as departamento,Marca.nombre as marca, Categoria.nombre as categoria,Clase.nombre as clase,Producto.pvp as pvp,Producto.foto,1 as prodOrBono FROM Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID INNER JOIN Marca ON Marca.marcaID = Producto.marcaID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID WHERE Producto.productoID = COALESCE(@productoID,Producto.productoID) AND Departamento.nombre LIKE @departamento AND Marca.nombre LIKE @marca AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND\t@clase = '%')) AND Producto.nombre LIKE @nombre AND Producto.activo = 'True' AND Producto.eliminado = 0");
            }
            else
            {
                // The ID is cast to text and followed by '%', so it matches every product whose ID
                // begins with those digits: productoID 12 finds 12, 120 and 1234, but not 312.
                Command = DatabaseObj.Current.GetSqlStringCommand("SELECT Producto.productoID as prodOrBonoID,Producto.nombre as nombre,Departamento.nombre as departamento,Marca.nombre as marca, Categoria.nombre as categoria,Clase.nombre as clase,Producto.pvp as pvp,Producto.foto,1 as prodOrBono FROM Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID INNER JOIN Marca ON Marca.marcaID = Producto.marcaID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID WHERE Producto.productoID LIKE (CAST(@productoID as nvarchar(50)) + '%') AND Departamento.nombre LIKE @departamento AND Marca.nombre LIKE @marca AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Producto.nombre LIKE @nombre AND Producto.activo = 'True' AND Producto.eliminado = 0");
            }            

            // Both query texts reference @productoID, so the parameter is always added; it is
            // DBNull when no ID was given so that COALESCE falls back to each row's own ID.
            DatabaseObj.Current.AddInParameter(Command, "@productoID", DbType.Int64, productoID == null ? (object)DBNull.Value : (object)productoID.Value);            
            DatabaseObj.Current.AddInParameter(Command, "@marca", DbType.String, marca ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@nombre", DbType.String, nombre ?? (object)DBNull.Value);            
            DatabaseObj.Current.AddInParameter(Command, "@departamento", DbType.String, departamento ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@categoria", DbType.String, categoria ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@clase", DbType.String, clase ?? (object)DBNull.Value);

            // The using block disposes the reader even if a column read throws, so it is closed
            // before the list is returned.
            using (var reader = DatabaseObj.Current.ExecuteReader(Command))
            {
                while (reader.Read())
                {
                    var item = new ProductoOrBonoFotoSearchResult();

                    // Columns are read by position, so these ordinals must follow the SELECT list:
                    // 0 ID, 1 name, 2 department, 3 brand, 4 category, 5 class, 6 price, 7 photo,
                    // 8 kind flag. Reordering the query without updating these reads mixes up the
                    // fields.
                    item.ProdOrBonoID = reader.GetInt64(0);
                    item.Nombre = reader.GetString(1);
                    // Department and brand come from inner joins, so every returned row has a
                    // matching record for them and their names are read without a null check.
                    item.Departamento = reader.GetString(2);
                    item.Marca = reader.GetString(3);
                    // Category and class come from outer joins and are NULL for products without
                    // one, hence the checks here.
                    if (!reader.IsDBNull(4))
                        item.Categoria = reader.GetString(4);
                    else
                        item.Categoria = null;
                    if (!reader.IsDBNull(5))
                        item.Clase = reader.GetString(5);
                    else
                        item.Clase = null;
                    item.Pvp = reader.GetDecimal(6);
                    // The photo column is read as a whole byte array; a missing photo stays null
                    // rather than becoming an empty array.
                    if (!reader.IsDBNull(7))
                        item.Foto = (byte[])reader[7];
                    else
                        item.Foto = null;
                    // The literal 1 in the query marks the row as a product; SearchBonoFoto emits
                    // 0 for vouchers, so callers can tell the two apart in a mixed list.
                    item.ProdOrBono = reader.GetInt32(8);

                    resultList.Add(item);
                }
            }

            // An empty list, never null, is returned when nothing matches.
            return resultList;

        }

        /// <summary>
        /// Same search as SearchProductoFoto, but each price comes from the price list chosen by
        /// tarifa when that list has an entry for the product. A null tarifa makes the join
        /// condition IT.tarifaID = NULL unknown, so no entry joins and every product keeps its
        /// standard pvp.
        /// </summary>
        public static List<ProductoOrBonoFotoSearchResult> SearchProductoFotoTarifa(long? productoID,
                                                                                    string marca,
                                                                                    string nombre,
                                                                                    string departamento,
                                                                                    string categoria,
                                                                                    string clase,
                                                                                    long? tarifa)
        {
            var resultList = new List<ProductoOrBonoFotoSearchResult>();
            DbCommand Command;
            // As in the standard-price search, 0 means no ID filter.
            if (productoID == 0)
                productoID = null;
            if (productoID == null)
            {
                // The LEFT join on ItemTarifa keeps products that have no entry in the chosen
                // list, and the CASE picks the list price only when one exists: a product with pvp
                // 20 and a list entry of 15 returns 15, one without an entry returns 20. Two
                // entries for the same product and list would make the join return that product
                // twice.
                Command = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Producto.productoID as prodOrBonoID,Producto.nombre as nombre,
                                                                        Departamento.nombre as departamento,Marca.nombre as marca, Categoria.nombre as categoria,Clase.nombre as clase,
                                                                        CASE WHEN IT.pvp IS NULL THEN Producto.pvp ELSE IT.pvp END AS pvp, 
                                                                        Producto.foto,1 as prodOrBono 
                                                                        FROM Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID 
                                                                        INNER JOIN 
                                                                        Marca ON Marca.marcaID = Producto.marcaID 
                                                                        LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID 
                                                                        LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID 
                                                                        LEFT OUTER JOIN ItemTarifa IT ON (IT.itemID = Producto.productoID AND IT.tarifaID = @tarifa) 
                                                                        WHERE Producto.productoID = COALESCE(@productoID,Producto.productoID)
                                                                        AND Departamento.nombre LIKE @departamento AND Marca.nombre LIKE @marca AND (Categoria.nombre LIKE @categoria 
                                                                        OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND	@clase = '%')) 
                                                                        AND Producto.nombre LIKE @nombre AND Producto.activo = 'True' AND Producto.eliminado = 0");

            }
            else
            {
                // Prefix-matching form of the same query for a given ID, with the same price-list
                // join and CASE.
                Command = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Producto.productoID as prodOrBonoID,Producto.nombre as nombre,
                                                                        Departamento.nombre as departamento,Marca.nombre as marca, Categoria.nombre as categoria,Clase.nombre as clase,CASE WHEN IT.pvp IS NULL THEN Producto.pvp ELSE IT.pvp END AS pvp, 
                                                                        Producto.foto,1 as prodOrBono 
                                                                        FROM 
                                                                        Producto INNER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID 
                                                                        INNER JOIN Marca ON Marca.marcaID = Producto.marcaID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID 
                                                                        LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID 
                                                                        LEFT OUTER JOIN ItemTarifa IT ON (IT.itemID = Producto.productoID AND IT.tarifaID = @tarifa)                                                                         
                                                                        WHERE Producto.productoID LIKE (CAST(@productoID as nvarchar(50)) + '%') 
                                                                        AND Departamento.nombre LIKE @departamento AND Marca.nombre LIKE @marca AND (Categoria.nombre LIKE @categoria 
                                                                        OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) 
                                                                        AND Producto.nombre LIKE @nombre AND Producto.activo = 'True' AND Producto.eliminado = 0");

            }            

            // Every placeholder in the chosen query needs a parameter, including @productoID in
            // the match-all text where it stays NULL.
            DatabaseObj.Current.AddInParameter(Command, "@productoID", DbType.Int64, productoID == null ? (object)DBNull.Value : (object)productoID.Value);            
            DatabaseObj.Current.AddInParameter(Command, "@marca", DbType.String, marca ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@nombre", DbType.String, nombre ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@departamento", DbType.String, departamento ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@categoria", DbType.String, categoria ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@clase", DbType.String, clase ?? (object)DBNull.Value);
            // The price-list ID sits in the join condition, not the WHERE clause, so it only
            // chooses which price is shown and never removes a product from the results.
            DatabaseObj.Current.AddInParameter(Command, "@tarifa", DbType.Int64, tarifa == null ? (object)DBNull.Value : (object)tarifa.Value);

            using (var reader = DatabaseObj.Current.ExecuteReader(Command))
            {
                while (reader.Read())
                {
                    var item = new ProductoOrBonoFotoSearchResult();

                    // Same positional mapping as SearchProductoFoto; column 6 now holds the price
                    // chosen by the CASE expression.
                    item.ProdOrBonoID = reader.GetInt64(0);
                    item.Nombre = reader.GetString(1);
                    item.Departamento = reader.GetString(2);
                    item.Marca = reader.GetString(3);
                    if (!reader.IsDBNull(4))
                        item.Categoria = reader.GetString(4);
                    else
                        item.Categoria = null;
                    if (!reader.IsDBNull(5))
                        item.Clase = reader.GetString(5);
                    else
                        item.Clase = null;
                    item.Pvp = reader.GetDecimal(6);
                    if (!reader.IsDBNull(7))
                        item.Foto = (byte[])reader[7];
                    else
                        item.Foto = null;
                    item.ProdOrBono = reader.GetInt32(8);

                    resultList.Add(item);
                }
            }

            return resultList;

        }

        /// <summary>
        /// Returns active, non-deleted vouchers filtered by ID prefix and by LIKE patterns on name,
        /// department, category and class, in the same result shape as the product searches.
        /// Vouchers have no brand, so there is no brand filter and the query puts an empty string
        /// in the brand column.
        /// </summary>
        public static List<ProductoOrBonoFotoSearchResult> SearchBonoFoto(
                                                                                long? bonoID,
                                                                                string nombre,
                                                                                string departamento,
                                                                                string categoria,
                                                                                string clase
                                                                            )
        {
            var resultList = new List<ProductoOrBonoFotoSearchResult>();
            DbCommand Command;
            if (bonoID == 0)
                bonoID = null;
            // The conditional operator picks between the match-all and the prefix-match query
            // text, as the if/else does in the product searches; bonoID 5 matches vouchers 5, 50
            // and 512.
            Command = DatabaseObj.Current.GetSqlStringCommand(bonoID == null ? "SELECT Bono.bonoID as prodOrBonoID,Bono.nombre as nombre,Departamento.nombre as departamento, '' as marca, Categoria.nombre as categoria,Clase.nombre as clase,Bono.pvp as pvp,Bono.foto, 0 as prodOrBono FROM Bono INNER JOIN Departamento ON Departamento.departamentoID = Bono.departamentoID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Bono.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Bono.claseID WHERE Bono.bonoID = COALESCE(@bonoID, Bono.bonoID) AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Bono.nombre LIKE @nombre AND Bono.activo = 'True' AND Bono.eliminado = 0"
                                                           : "SELECT Bono.bonoID as prodOrBonoID,Bono.nombre as nombre,Departamento.nombre as departamento,'' as marca, Categoria.nombre as categoria,Clase.nombre as clase,Bono.pvp as pvp, Bono.foto,0 as prodOrBono FROM Bono INNER JOIN Departamento ON Departamento.departamentoID = Bono.departamentoID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Bono.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Bono.claseID WHERE Bono.bonoID LIKE (CAST(@bonoID as nvarchar(50)) + '%') AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Bono.nombre LIKE @nombre AND Bono.activo = 'True' AND Bono.eliminado = 0");


            // The ID goes in as DBNull when absent, so COALESCE in the match-all text compares
            // each voucher's ID with itself.
            DatabaseObj.Current.AddInParameter(Command, "@bonoID", DbType.String, bonoID == null ? (object)DBNull.Value : (object)bonoID.Value);            
            DatabaseObj.Current.AddInParameter(Command, "@nombre", DbType.String, nombre ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@departamento", DbType.String, departamento ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@categoria", DbType.String, categoria ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@clase", DbType.String, clase ?? (object)DBNull.Value);

            using (var reader = DatabaseObj.Current.ExecuteReader(Command))
            {
                while (reader.Read())
                {
                    // Same column order as the product searches; brand is the literal empty
                    // string, so GetString(3) never meets a NULL, and the kind flag read at
                    // position 8 is 0.
                    var item = new ProductoOrBonoFotoSearchResult()
                    {
                        ProdOrBonoID = reader.GetInt64(0),
                        Nombre = reader.GetString(1),
                        Departamento = reader.GetString(2),
                        Marca = reader.GetString(3),
                        Categoria = (!reader.IsDBNull(4)) ? reader.GetString(4) : null,
                        Clase = (!reader.IsDBNull(5)) ? reader.GetString(5) : null,
                        Pvp = reader.GetDecimal(6),
                        Foto = (!reader.IsDBNull(7)) ? (byte[])reader[7] : null,
                        ProdOrBono = reader.GetInt32(8)
                    };

                    resultList.Add(item);
                }
            }

            return resultList;

        }
        /// <summary>
        /// Looks up a voucher ID by its name. The comparison uses = rather than LIKE, so wildcard
        /// characters in the name are taken literally, and the activo and eliminado columns play no
        /// part in the match.
        /// </summary>
        public static long SearchBonoByName(string name)
        {
            var Command = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT Bono.bonoID FROM Bono WHERE Bono.nombre = @nombre");

            // A null name becomes DBNull, and = NULL is never true, so the method then returns 0.
            DatabaseObj.Current.AddInParameter(Command, "@nombre", DbType.String, name ?? (object)DBNull.Value);

            using (var reader = DatabaseObj.Current.ExecuteReader(Command))
            {
                // Only the first row is read: if several vouchers share the name, whichever the
                // database returns first wins, since the query has no ORDER BY.
                while (reader.Read())
                {
                    return reader.GetInt64(0);
                }
            }

            // 0 means no voucher has that name, the same value the photo searches treat as "no
            // ID".
            return 0;
        }

        /// <summary>
        /// Searches products, services and vouchers in one query and returns them in one list
        /// tagged ItemType 1, 2 and 3. Each kind is switched on by its own flag. Products are
        /// limited to those linked to the given supplier, and only products are filtered by the
        /// professional-use flag. Department, category and class are matched by exact ID, a null ID
        /// meaning any, and the price comes from the price list when it has an entry, as in
        /// SearchProductoFotoTarifa.
        /// </summary>
        public static List<ItemSearchResult> SearchItem(
            /*search params*/ string nombre, int? departamentoID, int? categoriaID, int? claseID, Guid proveedorID,
            /*config params*/ int? tarifaID, bool useProduct, bool useService, bool useBonus, bool? useProfessional)
        {
            var resultList = new List<ItemSearchResult>();
            // Each branch starts with 1 = @useX, so a false flag empties that branch without
            // changing the query text. UNION ALL keeps every row without removing duplicates, and
            // all three branches must keep the same column count, order and types because the
            // reader maps them by position.
            var Command = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT Producto.productoID AS ItemID, 1 AS ItemType, Producto.Nombre AS Nombre, 
                        Producto.DepartamentoID AS DepartamentoID, Producto.CategoriaID AS CategoriaID, 
                        Producto.ClaseID AS ClaseID, 
                        CASE WHEN IT.pvp IS NULL THEN Producto.pvp ELSE IT.pvp END AS pvp, 
                        Producto.Foto AS Foto
                    FROM     Producto
                        INNER JOIN ProveedorProducto ON ((ProveedorProducto.productoID = Producto.ProductoID) AND (ProveedorProducto.ProveedorID = @proveedorID))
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

            // The name filter is one LIKE pattern applied to all three kinds, so "%" is needed to
            // match every name and a null matches none.
            DatabaseObj.Current.AddInParameter(Command, "@nombre", DbType.String, nombre ?? (object)DBNull.Value);
            DatabaseObj.Current.AddInParameter(Command, "@departamentoID", DbType.Int32, departamentoID == null ? (object)DBNull.Value : (object)departamentoID.Value);
            // The pattern (col = COALESCE(@id, col)) OR (col IS NULL AND @id IS NULL) makes a null
            // ID match every row, including rows where the column is NULL, which the COALESCE part
            // alone would drop because NULL = NULL is not true. For example, categoriaID null
            // returns items with category 4 and items with none, while categoriaID 4 returns only
            // the former.
            DatabaseObj.Current.AddInParameter(Command, "@categoriaID", DbType.Int32, categoriaID == null ? (object)DBNull.Value : (object)categoriaID.Value);
            DatabaseObj.Current.AddInParameter(Command, "@claseID", DbType.Int32, claseID == null ? (object)DBNull.Value : (object)claseID.Value);

            // proveedorID is required and goes in unchanged; it is used only in the inner join to
            // ProveedorProducto, so it limits products to that supplier's links and leaves
            // services and vouchers untouched.
            DatabaseObj.Current.AddInParameter(Command, "@proveedorID", DbType.Guid, proveedorID);

            // tarifaID is used only in the three ItemTarifa joins, so a null or unknown list
            // leaves every row at its standard pvp.
            DatabaseObj.Current.AddInParameter(Command, "@tarifaID", DbType.Int32, tarifaID == null ? (object)DBNull.Value : (object)tarifaID.Value);
            DatabaseObj.Current.AddInParameter(Command, "@useProduct", DbType.Boolean, useProduct);
            DatabaseObj.Current.AddInParameter(Command, "@useService", DbType.Boolean, useService);
            DatabaseObj.Current.AddInParameter(Command, "@useBonus", DbType.Boolean, useBonus);
            // A null useProfessional makes COALESCE compare UsoInterno with itself, so products
            // pass whatever their UsoInterno value; true or false keeps only products with that
            // value.
            DatabaseObj.Current.AddInParameter(Command, "@useProfessional", DbType.Boolean, useProfessional == null ? (object)DBNull.Value : (object)useProfessional.Value);

            using (var reader = DatabaseObj.Current.ExecuteReader(Command))
            {
                while (reader.Read())
                {
                    // Columns are read by position following the shared SELECT list, and ItemType
                    // is the literal 1, 2 or 3 of the branch the row came from. A NULL category or
                    // class is reported as 0, while a missing photo stays null.
                    var item = new ItemSearchResult()
                    {
                        ItemID = reader.GetInt64(0),
                        ItemType = reader.GetInt32(1),
                        Nombre = reader.GetString(2),
                        DepartamentoID = reader.GetInt32(3),
                        CategoriaID = (!reader.IsDBNull(4)) ? reader.GetInt32(4) : 0,
                        ClaseID = (!reader.IsDBNull(5)) ? reader.GetInt32(5) : 0,
                        Pvp = reader.GetDecimal(6),
                        Foto = (!reader.IsDBNull(7)) ? (byte[])reader[7] : null
                    };

                    resultList.Add(item);
                }
            }

            // An empty list is returned when nothing matches, including when all three kind flags
            // are false.
            return resultList;

        }

    }
}
