/*
 * Runs fixed SQL text through the shared DatabaseObj.Current database and copies each result row
 * into entity objects, with one static method per query. Every read follows the same path: build a
 * command, bind each nullable argument as DBNull when it is empty, open a reader inside using so
 * it is closed after the loop, and map columns by ordinal position, checking IsDBNull only on
 * columns that may be empty. Many queries use COALESCE(@param, column), so a null argument
 * compares the column with itself and keeps every row whose column is not null. Only
 * ModificarPvpBono writes, changing a package price and optionally its rate items in two separate
 * commands. The methods keep no state between calls and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using System.Transactions;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Has no fields or instance members; each static method opens its own command and reader, so
    /// the methods share nothing but DatabaseObj.Current.
    /// </summary>
    sealed partial class SPs
    {
        #region Fichas de clientes
        /// <summary>
        /// Returns one entry per non-automatic technical-sheet concept, filled in with the given
        /// client's stored value where one exists.
        /// </summary>
        public static List<Ficha> GetClienteFichaTecnicoObservacionByCliente(Nullable<Guid> clienteID)
        {
            List<Ficha> fichas = new List<Ficha>();
            // The left outer join starts from FichaTecnicoConcepto, so a concept with no value for
            // this client still comes back, with a null ID, client and value. The client filter
            // sits inside the derived table, so it cannot remove those rows. A null clienteID
            // makes the inner comparison match nothing, which gives every concept with empty
            // values. Two stored rows for one concept yield that concept twice.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(" SELECT t.clienteFichaTecnicoID,t.clienteID,FichaTecnicoConcepto.fichaTecnicoConceptoID,FichaTecnicoConcepto.nombre as concepto,t.valor FROM FichaTecnicoConcepto LEFT OUTER JOIN (SELECT\tClienteFichaTecnico.clienteFichaTecnicoID,ClienteFichaTecnico.clienteID,ClienteFichaTecnico.fichaTecnicoConceptoID,ClienteFichaTecnico.valor FROM ClienteFichaTecnico\tWHERE ClienteFichaTecnico.clienteID = @clienteID)t ON t.fichaTecnicoConceptoID = FichaTecnicoConcepto.fichaTecnicoConceptoID WHERE FichaTecnicoConcepto.automatico = 'False' ORDER BY fichaTecnicoConceptoID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID.HasValue ? (object)clienteID.Value : DBNull.Value);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    // Copy data to object
                    Ficha ficha = new Ficha();
                    // Columns 0, 1 and 4 come from the outer-joined side and are null for concepts
                    // without a stored value, hence the checks. Columns 2 and 3 come from
                    // FichaTecnicoConcepto and are read without checks, so they must hold values.
                    if (!dr.IsDBNull(0))
                        ficha.ClienteFichaTecnicoID = dr.GetInt32(0);
                    else
                        ficha.ClienteFichaTecnicoID = null;
                    if(!dr.IsDBNull(1))
                        ficha.ClienteID = dr.GetGuid(1);
                    else
                        ficha.ClienteID = null;
                    ficha.FichaTecnicoConceptoID = dr.GetInt32(2);
                    ficha.Concepto = dr.GetString(3);
                    if (!dr.IsDBNull(4))
                        ficha.Valor = dr.GetString(4);
                    else
                        ficha.Valor = null;
                    
                    // Add item to collection
                    fichas.Add(ficha);
                }
            }

            return fichas;
        }

        #endregion

        #region Productos

        /// <summary>
        /// Lists classes that have at least one non-deleted product, or one non-deleted package, in
        /// the given department and category, sorted by name.
        /// </summary>
        public static List<ClaseRow> GetSearchClaseInProductoByDepartamentoAndCategoria(Nullable<int> departamentoID, Nullable<int> categoriaID, Nullable<bool> usoInterno)
        {
            List<ClaseRow> clases = new List<ClaseRow>();
            // usoInterno filters only the product branch; packages match on department and
            // category alone. The IN subqueries mean a class is listed once, however many products
            // or packages point to it.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(  @"SELECT Clase.claseID, categoriaID, nombre, foto 
                    FROM Clase
                    WHERE
	                    claseID IN
	                    (SELECT DISTINCT claseID 
	                    FROM Producto 
	                    WHERE departamentoID = COALESCE(@departamentoID, departamentoID) AND 
			                    categoriaID = COALESCE(@categoriaID, categoriaID) AND eliminado = 0 AND usoInterno = COALESCE(@usoInterno, usoInterno)
	                    ) OR claseID IN 
	                    (SELECT DISTINCT claseID 
	                    FROM Bono 
	                    WHERE departamentoID = COALESCE(@departamentoID, departamentoID) AND 
			                    categoriaID = COALESCE(@categoriaID, categoriaID) AND eliminado = 0)
                    ORDER BY nombre");
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, departamentoID.HasValue ? (object)departamentoID.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, categoriaID.HasValue ? (object)categoriaID.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@usoInterno", DbType.Boolean, usoInterno.HasValue ? (object)usoInterno.Value : DBNull.Value);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    // Copy data to object
                    ClaseRow clase = new ClaseRow();
                    // Columns are read by ordinal, so the SELECT must keep the order claseID,
                    // categoriaID, nombre, foto. categoriaID and foto may be null; claseID and
                    // nombre are read without checks.
                    clase.ClaseID = dr.GetInt32(0);
                    if (!dr.IsDBNull(1))
                        clase.CategoriaID = dr.GetInt32(1);
                    else
                        clase.CategoriaID = null;
                    clase.Nombre = dr.GetString(2);
                    if (!dr.IsDBNull(3))
                        clase.Foto = (byte[])dr[3];
                    else
                        clase.Foto = null;

                    // Add item to collection
                    clases.Add(clase);
                }
            }

            return clases;
        }

        /// <summary>
        /// Narrows the class search to products linked to one provider through ProveedorProducto;
        /// packages are not considered here.
        /// </summary>
        public static List<ClaseRow> GetSearchClaseInProductoByDepartamentoAndCategoriaAndProveedor(Nullable<int> departamentoID, Nullable<int> categoriaID, Nullable<bool> usoInterno, Nullable<Guid> proveedorID)
        {
            List<ClaseRow> clases = new List<ClaseRow>();
            // Department, category and provider are compared with = rather than COALESCE, so a
            // null for any of them matches no row and the result is empty. Only usoInterno can be
            // left null to skip its filter. DISTINCT collapses the duplicates that several
            // provider links per product would create. With no ORDER BY, the row order is whatever
            // the engine returns.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                @"SELECT Clase.claseID, categoriaID, nombre, foto 
                    FROM Clase INNER JOIN
                        (SELECT DISTINCT claseID 
                        FROM Producto INNER JOIN 
                            ProveedorProducto ON ProveedorProducto.productoID = Producto.productoID 
                        WHERE Producto.departamentoID = @departamentoID AND	
                            Producto.categoriaID = @categoriaID AND	
                            ProveedorProducto.proveedorID = @proveedorID 
                            AND Producto.eliminado = 0 AND Producto.usoInterno = COALESCE(@usoInterno, Producto.usoInterno)) t on t.claseID = Clase.claseID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, departamentoID.HasValue ? (object)departamentoID.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, categoriaID.HasValue ? (object)categoriaID.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@usoInterno", DbType.Boolean, usoInterno.HasValue ? (object)usoInterno.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID.HasValue ? (object)proveedorID.Value : DBNull.Value);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    // Copy data to object
                    ClaseRow clase = new ClaseRow();
                    // Same ordinal mapping as the search without a provider, so both SELECT lists
                    // must keep the same column order.
                    clase.ClaseID = dr.GetInt32(0);
                    if (!dr.IsDBNull(1))
                        clase.CategoriaID = dr.GetInt32(1);
                    else
                        clase.CategoriaID = null;
                    clase.Nombre = dr.GetString(2);
                    if (!dr.IsDBNull(3))
                        clase.Foto = (byte[])dr[3];
                    else
                        clase.Foto = null;

                    // Add item to collection
                    clases.Add(clase);
                }
            }

            return clases;
        }


        #endregion
        #region ProductosServicios
        /// <summary>
        /// Returns the services linked to a product through ProductosServicio, with each link's
        /// dose consumption.
        /// </summary>
        public static List<ProductoServicios> GetServiciosByProducto(Nullable<Int64> productoID)
        {
            List<ProductoServicios> servicios = new List<ProductoServicios>();
            // The LEFT JOIN keeps a link row even when its service row is missing; name, price and
            // average time are then null. A null productoID compares productoID with itself, which
            // returns every link that has a product.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT ProductosServicio.productosServicioID,ProductosServicio.servicioID,Servicio.nombre,Servicio.pvp,Servicio.tiempoMedio,ProductosServicio.consumoDosis FROM ProductosServicio LEFT JOIN\tServicio ON ProductosServicio.servicioID = Servicio.servicioID WHERE productoID = COALESCE(@productoID, productoID)");

            DatabaseObj.Current.AddInParameter(dbCommand, "@productoID", DbType.Int64, productoID.HasValue ? (object)productoID.Value : DBNull.Value);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    // Copy data to object
                    ProductoServicios servicio = new ProductoServicios();
                    // The link ID and service ID come from ProductosServicio and are read without
                    // null checks; each of the remaining columns is guarded.
                    servicio.ProductosServicioID = dr.GetInt32(0);
                    servicio.ServicioID = dr.GetInt64(1);
                    if (!dr.IsDBNull(2))
                        servicio.Nombre = dr.GetString(2);
                    else
                        servicio.Nombre = null;
                    if (!dr.IsDBNull(3))
                        servicio.Pvp = dr.GetDecimal(3);
                    else
                        servicio.Pvp = null;
                    // The average time column is read with GetDateTime, so the duration is carried
                    // as a DateTime value.
                    if (!dr.IsDBNull(4))
                        servicio.TiempoMedio = dr.GetDateTime(4);
                    else
                        servicio.TiempoMedio = null;
                    if (!dr.IsDBNull(5))
                        servicio.ConsumoDosis = dr.GetDouble(5);
                    else
                        servicio.ConsumoDosis = null;

                    // Add item to collection
                    servicios.Add(servicio);
                }
            }

            return servicios;
        }

        /// <summary>
        /// Mirror of GetServiciosByProducto from the service side: lists the products a service
        /// consumes, with cost, price, stock, number of doses and the dose consumption of each
        /// link.
        /// </summary>
        public static List<ServicioProductos> GetProductosByServicio(Nullable<Int64> servicioID)
        {
            List<ServicioProductos> productos = new List<ServicioProductos>();
            // As in the product-side query, the LEFT JOIN keeps links to missing products with
            // null product columns, and a null servicioID returns every link that has a service.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT ProductosServicio.productosServicioID,ProductosServicio.productoID,Producto.nombre,Producto.coste,Producto.pvp,Producto.stock,Producto.numDosis,ProductosServicio.consumoDosis FROM ProductosServicio LEFT JOIN Producto ON ProductosServicio.productoID = Producto.productoID WHERE servicioID = COALESCE(@servicioID, servicioID)");

            DatabaseObj.Current.AddInParameter(dbCommand, "@servicioID", DbType.Int64, servicioID.HasValue ? (object)servicioID.Value : DBNull.Value);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    // Copy data to object
                    ServicioProductos producto = new ServicioProductos();
                    producto.ProductosServicioID = dr.GetInt32(0);
                    producto.ProductoID = dr.GetInt64(1);
                    if (!dr.IsDBNull(2))
                        producto.Nombre = dr.GetString(2);
                    else
                        producto.Nombre = null;
                    if (!dr.IsDBNull(3))
                        producto.Coste = dr.GetDecimal(3);
                    else
                        producto.Coste = null;
                    if (!dr.IsDBNull(4))
                        producto.Pvp = dr.GetDecimal(4);
                    else
                        producto.Pvp = null;
                    if (!dr.IsDBNull(5))
                        producto.Stock = dr.GetDouble(5);
                    else
                        producto.Stock = null;
                    if (!dr.IsDBNull(6))
                        producto.NumDosis = dr.GetDouble(6);
                    else
                        producto.NumDosis = null;

                    // consumoDosis is read from ProductosServicio, not from Producto, so it is the
                    // value stored on this service-product link.
                    if (!dr.IsDBNull(7))
                        producto.ConsumoDosis = dr.GetDouble(7);
                    else
                        producto.ConsumoDosis = null;

                    // Add item to collection
                    productos.Add(producto);
                }
            }

            return productos;
        }
        #endregion
        #region BonoServicios
        /// <summary>
        /// Returns the lines of a package. Each line names a first service with its quantity and,
        /// optionally, a second service with its own quantity.
        /// </summary>
        public static List<BonoServicios> GetServiciosByBono(Nullable<Int64> bonoID)
        {
            List<BonoServicios> serviciosByBono = new List<BonoServicios>();
            // The first service is joined with INNER JOIN and must not be deleted, so a line whose
            // first service is missing or deleted is dropped. The second service uses a LEFT JOIN,
            // which leaves its name and price null when servicioID2 is empty. A null bonoID
            // returns the lines of every package.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                  @"SELECT 
                           BonoLinea.bonoLineaID,BonoLinea.servicioID1,Servicio1.nombre as nombreServicio1,Servicio1.pvp as pvpServicio1,
                           BonoLinea.cantidad1,BonoLinea.servicioID2,Servicio2.nombre as nombreServicio2,Servicio2.pvp as pvpServicio2,
                           BonoLinea.cantidad2 
                      FROM BonoLinea INNER JOIN Servicio Servicio1 ON BonoLinea.servicioID1 = Servicio1.servicioID LEFT JOIN Servicio Servicio2 
                           ON BonoLinea.servicioID2 = Servicio2.servicioID 
                      WHERE 
                           BonoLinea.bonoID = COALESCE(@bonoID, bonoID) AND Servicio1.eliminado = '0'");

            DatabaseObj.Current.AddInParameter(dbCommand, "@bonoID", DbType.Int64, bonoID.HasValue ? (object)bonoID.Value : DBNull.Value);
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    // Columns 0 to 4 describe the first service and are read unguarded, so they
                    // must hold values. Columns 5 to 8 belong to the optional second service and
                    // map to nullable properties.
                    BonoServicios servicioBono = new BonoServicios()
                    {
                        BonoLineaID = dr.GetInt32(0),
                        ServicioID1 = dr.GetInt64(1),
                        NombreServicio1 = dr.GetString(2),
                        PvpServicio1 = dr.GetDecimal(3),
                        Cantidad1 = dr.GetInt32(4),
                        ServicioID2 = !dr.IsDBNull(5) ? dr.GetInt64(5) : (Nullable<Int64>)null,
                        NombreServicio2 = !dr.IsDBNull(6) ? dr.GetString(6) : null,
                        PvpServicio2 = !dr.IsDBNull(7) ? dr.GetDecimal(7) : (Nullable<decimal>)null,
                        Cantidad2 = !dr.IsDBNull(8) ? dr.GetInt32(8) : (Nullable<int>)null
                    };

                    serviciosByBono.Add(servicioBono);
                }
            }
            return serviciosByBono;
        }
        #endregion
        #region Bonos
        /// <summary>
        /// Searches non-deleted packages by code prefix, name, department, category, class and
        /// price bounds, sorted by name.
        /// </summary>
        public static List<BonoSearchResult> SearchBono(Nullable<Int64> bonoID, string nombre, string departamento, string categoria, string clase, Nullable<Double> precioMin, Nullable<Double> precioMax)
        {
            List<BonoSearchResult> bonos = new List<BonoSearchResult>();
            DbCommand dbCommand;
            // A code of 0 is handled the same as no code, so both choose the query without a code
            // filter. Comparing a null bonoID with 0 is false in C#, so null passes through
            // unchanged.
            if(bonoID == 0)
                bonoID = null;

            if (!bonoID.HasValue)
            {
                // Used when no code is given: COALESCE(@bonoID, Bono.bonoID) compares each ID with
                // itself and keeps every package. Name, department, category and class are LIKE
                // patterns that the caller supplies, and '%' matches anything. A package with no
                // category or class passes only when that pattern is exactly '%'. Department uses
                // an inner join, so every listed package has one.
                dbCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT Bono.bonoID as bonoID, Bono.nombre as nombre,Departamento.nombre as departamento,Categoria.nombre as categoria, Clase.nombre as clase, bonoPeriodoID, Bono.pvp as pvp FROM Bono INNER JOIN Departamento ON Departamento.departamentoID = Bono.departamentoID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Bono.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Bono.claseID WHERE Bono.eliminado = 0 AND Bono.bonoID = COALESCE(@bonoID, Bono.bonoID) AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Bono.nombre LIKE @nombre 
                    AND Bono.pvp >= COALESCE(@precioMin, Bono.pvp) 
                    AND Bono.pvp <= COALESCE(@precioMax, Bono.pvp)
                    ORDER BY Bono.nombre");
            }
            else
            {
                // Used when a code is given: the ID is matched as text by prefix, so a code of 12
                // finds packages 12, 120 and 1234.
                dbCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT Bono.bonoID as bonoID, Bono.nombre as nombre,Departamento.nombre as departamento,Categoria.nombre as categoria, Clase.nombre as clase, bonoPeriodoID, Bono.pvp as pvp FROM Bono INNER JOIN Departamento ON Departamento.departamentoID = Bono.departamentoID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Bono.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Bono.claseID WHERE Bono.eliminado = 0 AND Bono.bonoID LIKE (CAST(@bonoID as nvarchar(50)) + '%') AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Bono.nombre LIKE @nombre 
                    AND Bono.pvp >= COALESCE(@precioMin, Bono.pvp) 
                    AND Bono.pvp <= COALESCE(@precioMax, Bono.pvp)
                    ORDER BY Bono.nombre");
            }
            DatabaseObj.Current.AddInParameter(dbCommand, "@bonoID", DbType.Int64, bonoID.HasValue ? (object)bonoID.Value : DBNull.Value);
            // A null pattern is bound as DBNull, and LIKE against NULL is never true, so a null
            // name, department, category or class returns no packages. Callers pass '%' to leave a
            // field unfiltered.
            DatabaseObj.Current.AddInParameter(dbCommand, "@nombre", DbType.AnsiString, !(nombre == null) ? (object)nombre : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamento", DbType.AnsiString, !(departamento == null) ? (object)departamento : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@categoria", DbType.AnsiString, !(categoria == null) ? (object)categoria : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@clase", DbType.AnsiString, !(clase == null) ? (object)clase : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@precioMin", DbType.Currency, precioMin.HasValue ? (object)precioMin.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@precioMax", DbType.Currency, precioMax.HasValue ? (object)precioMax.Value : DBNull.Value);

            
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    // Codigo and BonoID are both filled from column 0, so the two properties
                    // always hold the same value. bonoPeriodoID and pvp are read without null
                    // checks and must hold values.
                    BonoSearchResult bono = new BonoSearchResult()
                    {
                        Codigo = dr.GetInt64(0),
                        BonoID = dr.GetInt64(0),
                        Nombre = dr.GetString(1),
                        Departamento = dr.GetString(2),
                        Categoria = !dr.IsDBNull(3) ? dr.GetString(3) : null,
                        Clase = !dr.IsDBNull(4) ? dr.GetString(4) : null,
                        BonoPeriodoID = dr.GetInt32(5),
                        Pvp = dr.GetDecimal(6)
                    };

                    bonos.Add(bono);
                }
            }
            return bonos;
        }

        /// <summary>
        /// Changes a package's price by a percentage or by a fixed amount. When recalcularTarifas
        /// is set, it applies the same change to the ItemTarifa rows whose itemID equals the
        /// package ID.
        /// </summary>
        public static void ModificarPvpBono(BonoSearchResult bono, bool recalcularTarifas, decimal value, bool isPercent)
        {
            string query;
            string query2;
            if (isPercent)
            {
                // Percentage form: a value of 10 on a price of 50 gives 50 + 10 × 0.01 × 50 = 55.
                // A negative value lowers the price, and -100 brings it to 0.
                query = @"UPDATE Bono	
	SET pvp = pvp + (@value * 0.01 * pvp)
WHERE BonoID = @bonoID";
                query2 = @"UPDATE ItemTarifa
	SET pvp = pvp + (@value * 0.01 * pvp)
WHERE itemID = @BonoID";
            }
            else
            {
                // Fixed form: a value of 5 on a price of 50 gives 55, and a negative value
                // subtracts.
                query = @"UPDATE Bono	
	SET pvp = pvp + @value
WHERE BonoID = @bonoID";
                query2 = @"UPDATE ItemTarifa
	SET pvp = pvp + @value
WHERE itemID = @BonoID";
            }

            // The package row is updated first, with its own command. The rate items are updated
            // afterwards with a separate command, so if the second call fails, the package price
            // has already changed.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(query);
            DatabaseObj.Current.AddInParameter(dbCommand, "@bonoID", DbType.Int64, bono.BonoID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@value", DbType.Currency, value);
            DatabaseObj.Current.ExecuteNonQuery(dbCommand);

            if (recalcularTarifas)
            {
                DbCommand dbCommand2 = DatabaseObj.Current.GetSqlStringCommand(query2);
                DatabaseObj.Current.AddInParameter(dbCommand2, "@bonoID", DbType.Int64, bono.BonoID);
                DatabaseObj.Current.AddInParameter(dbCommand2, "@value", DbType.Currency, value);
                DatabaseObj.Current.ExecuteNonQuery(dbCommand2);
            }
        }

        /// <summary>
        /// Lists each client together with each package on which they still have uses left and that
        /// has not expired, sorted by package name.
        /// </summary>
        public static List<BonoPendiente> GetBonosPendientes()
        {
            List<BonoPendiente> bonos = new List<BonoPendiente>();
            // A ClienteServicioBono row qualifies when its expiry is empty or later than now and
            // numUsosRealizados is below numUsos. Rows are grouped per client and package, so
            // several qualifying rows give one entry. MIN ignores null expiries, so the entry
            // shows the earliest expiry among the qualifying rows and is null only when none of
            // them has one. For example, rows expiring in March and June plus one without expiry
            // yield March.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                  "SELECT DISTINCT Cliente.clienteID,Cliente.nombre,Cliente.apellidos,Bono.bonoID,Bono.nombre,MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad\tFROM Bono INNER JOIN ClienteServicioBono ON ClienteServicioBono.bonoID = Bono.bonoID INNER JOIN\tCliente ON Cliente.clienteID = ClienteServicioBono.ClienteID WHERE (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE()) AND ClienteServicioBono.numUsosRealizados < ClienteServicioBono.numUsos GROUP BY Cliente.clienteID,Cliente.nombre,Cliente.apellidos,Bono.bonoID,Bono.nombre ORDER BY Bono.nombre");
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    // First name and surname are joined with a space and read without null checks,
                    // so both columns must hold values.
                    BonoPendiente bono = new BonoPendiente()
                    {
                        ClienteID = dr.GetGuid(0),
                        Cliente = dr.GetString(1) + " " + dr.GetString(2),
                        BonoID = dr.GetInt64(3),
                        Nombre = dr.GetString(4),
                        FechaCaducidad = !dr.IsDBNull(5) ? dr.GetDateTime(5) : (Nullable<DateTime>)null
                    };

                    bonos.Add(bono);
                }
            }
            return bonos;
        }
        #endregion
    }
}
