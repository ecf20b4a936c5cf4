/*
 * Runs service catalogue queries against the database, each built as a SQL string command on
 * DatabaseObj.Current, given named parameters and executed directly. The three search methods
 * share one pattern. An ID of 0 is turned into null, and a null ID selects every row while any
 * other ID becomes a prefix match on its digits. The text filters are LIKE patterns applied to the
 * service, department, category and class names. Reader rows are copied column by column into
 * ServicioSearchResult or ServicioFotoSearchResult objects, while SearchServicioByName returns one
 * ID or 0 and ModificarPvpServicio writes a new price to the service and, on request, to every
 * rate row of that service.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using System.Xml.XPath;
using System.Xml.Serialization;

using Microsoft.Practices.EnterpriseLibrary.Data.SqlCe;
using Microsoft.Practices.EnterpriseLibrary.Data;


using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// It's a class for execute store procedure on sqlce.
    /// </summary>
    internal sealed partial class SPs
    {
        #region "Servicios"
        /// <summary>
        /// Returns non-deleted services matching all filters, sorted by name. The text arguments
        /// are LIKE patterns used as given, so callers supply their own wildcards. A null text
        /// argument becomes DBNull, and LIKE NULL matches nothing, so a null name or department
        /// yields an empty list. Category and class accept a service that has none only when the
        /// argument is exactly '%'. A null price bound turns off that side of the range.
        /// </summary>
        public static List<ServicioSearchResult> SearchServicio(long? servicioID, string nombre, string departamento, string categoria, string clase, double? precioMin, double? precioMax)
        {
            List<ServicioSearchResult> result = new List<ServicioSearchResult>();

            DbCommand cmd;
           
            // Zero counts as no ID, so a caller can pass an unset numeric field; both photo
            // searches apply the same rule.
            if (servicioID == 0) servicioID = null;
            // Null ID: COALESCE falls back to each row's own servicioID, so the ID test passes for
            // every row.
            if (servicioID == null) {
            cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                SELECT Servicio.servicioID as servicioID,Servicio.nombre as nombre,Departamento.nombre as departamento,Categoria.nombre as categoria,
                Clase.nombre as clase,tiempoMedio,Servicio.pvp  as pvp 
                FROM Servicio INNER JOIN Departamento ON Departamento.departamentoID = Servicio.departamentoID 
                LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Servicio.categoriaID 
                LEFT OUTER JOIN Clase ON Clase.claseID = Servicio.claseID 
                WHERE 
                Servicio.servicioID = COALESCE(@servicioID,Servicio.servicioID) 
                AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) 
                AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) 
                AND Servicio.nombre LIKE @nombre 
                AND Servicio.eliminado = 0
                AND Servicio.pvp >= COALESCE(@precioMin,Servicio.pvp) 
                AND Servicio.pvp <= COALESCE(@precioMax,Servicio.pvp)
                ORDER BY Servicio.nombre");
            }else{
            // With an ID, the number is cast to text and matched as a prefix, so 12 finds services
            // 12, 120 and 1234, not only 12.
            cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                SELECT Servicio.servicioID as servicioID,Servicio.nombre as nombre,Departamento.nombre as departamento,Categoria.nombre as categoria,
                Clase.nombre as clase,tiempoMedio,Servicio.pvp as pvp FROM Servicio 
                INNER JOIN Departamento ON Departamento.departamentoID = Servicio.departamentoID 
                LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Servicio.categoriaID 
                LEFT OUTER JOIN Clase ON Clase.claseID = Servicio.claseID 
                WHERE 
                Servicio.servicioID LIKE (CAST(@servicioID as nvarchar(50)) + '%') 
                AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) 
                AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) 
                AND Servicio.nombre LIKE @nombre 
                AND Servicio.eliminado = 0
                AND Servicio.pvp >= COALESCE(@precioMin,Servicio.pvp) 
                AND Servicio.pvp <= COALESCE(@precioMax,Servicio.pvp)
                ORDER BY Servicio.nombre");
            }

            // The null branch still binds @servicioID as DBNull, because its query uses the
            // parameter inside COALESCE.
            DatabaseObj.Current.AddInParameter(cmd, "@servicioID", DbType.Int64, servicioID == null ? (object)DBNull.Value : (object)servicioID.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@nombre", DbType.String, nombre == null ? (object)DBNull.Value : (object)nombre);
            DatabaseObj.Current.AddInParameter(cmd, "@departamento", DbType.String, departamento == null ? (object)DBNull.Value : (object)departamento);
            DatabaseObj.Current.AddInParameter(cmd, "@categoria", DbType.String, categoria == null ? (object)DBNull.Value : (object)categoria);
            DatabaseObj.Current.AddInParameter(cmd, "@clase", DbType.String, clase == null ? (object)DBNull.Value : (object)clase);
           
            // Bounds are bound as currency; a null bound reaches COALESCE as NULL, which then
            // compares the row's value with itself, so that side always passes.
            DatabaseObj.Current.AddInParameter(cmd, "@precioMin", DbType.Currency, precioMin == null ? (object)DBNull.Value : (object)precioMin.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@precioMax", DbType.Currency, precioMax== null ? (object)DBNull.Value : (object)precioMax.Value);
            
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    ServicioSearchResult itemData = new ServicioSearchResult();

                    // The single ID column fills both Codigo and ServicioID, so the two are always
                    // equal in results from this method.
                    itemData.Codigo = reader.GetInt64(0);
                    itemData.ServicioID = itemData.Codigo; 
                    itemData.Nombre = reader.GetString(1);
                    itemData.Departamento = reader.GetString(2);
                    // Category and class come from outer joins and can be DBNull, which maps to
                    // null; department comes from an inner join and is read directly.
                    itemData.Categoria = !reader.IsDBNull(3) ? reader.GetString(3) : null;
                    itemData.Clase = !reader.IsDBNull(4) ? reader.GetString(4) : null;
                    // tiempoMedio is read as a date-time value and left null when the column is
                    // empty.
                    itemData.TiempoMedio = !reader.IsDBNull(5) ? (DateTime?)reader.GetDateTime(5) : (DateTime?)null;
                    itemData.Pvp = reader.GetDecimal(6);

                    result.Add(itemData);
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up a service by exact name and returns the ID of the first row read, or 0 when no
        /// row matches. The query has no eliminado or activo filter, so deleted and inactive
        /// services are found too. When several services share a name, the row returned depends on
        /// the order the database yields. A null name is bound as DBNull, and = NULL matches
        /// nothing, so the result is then 0, the same value the searches treat as no ID.
        /// </summary>
        public static long SearchServicioByName(string name)
        {

            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT Servicio.servicioID FROM Servicio WHERE Servicio.nombre = @nombre");

            DatabaseObj.Current.AddInParameter(cmd, "@nombre", DbType.String, name == null ? (object)DBNull.Value : (object)name);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Returns on the first row; the using block still disposes the reader on this
                    // early exit.
                    return reader.GetInt64(0);
                }
            }
            return 0;

        }

        /// <summary>
        /// Raises the price of one service, keyed only by servicio.ServicioID, by a fixed amount or
        /// by a percentage of its current price; a negative value lowers it. With recalcularTarifas
        /// set, the same change is applied to every ItemTarifa row whose itemID is that service, in
        /// every rate. Each of those rows is computed from its own stored pvp rather than copied
        /// from the service.
        /// </summary>
        public static void ModificarPvpServicio(ServicioSearchResult servicio, bool recalcularTarifas, decimal value, bool isPercent)
        {
            string valueServicio;
            string valueItemTarifa;
            // Percent mode computes pvp + value*0.01*pvp, so value 10 turns a price of 20 into 20
            // + 10*0.01*20 = 22, and a rate price of 30 into 33.
            if (isPercent){
                valueServicio = @"UPDATE Servicio	
	                                set pvp = pvp + (@value * 0.01 * pvp)
                                    where servicioID = @servicioID";

                valueItemTarifa = @"UPDATE ItemTarifa
	                                    set pvp = pvp + (@value * 0.01 * pvp)
                                    where itemID = @servicioID";
            }else{
                // Amount mode adds value as it is, so value 5 turns 20 into 25 and a rate price of
                // 30 into 35.
                valueServicio = @"UPDATE Servicio	
	                                set pvp = pvp + @value
                                    where servicioID = @servicioID";

                valueItemTarifa = @"UPDATE ItemTarifa
	                                    set pvp = pvp + @value
                                    where itemID = @servicioID";
            }

            //Update servicio
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(valueServicio);
            // Only the ID is read from the passed object; its Pvp field is not used, so the update
            // starts from the price stored in the table.
            DatabaseObj.Current.AddInParameter(cmd, "@servicioID", DbType.Int64, servicio.ServicioID);
            DatabaseObj.Current.AddInParameter(cmd, "@value", DbType.Decimal, value);
            DatabaseObj.Current.ExecuteNonQuery(cmd);
            
            // The rate rows are updated in a second command after the service; both texts were
            // chosen by the same isPercent branch, so the two tables always get the same kind of
            // change.
            if (recalcularTarifas){
                // cmd is replaced with a fresh command, so the parameters of the first update are
                // not carried over.
                cmd = DatabaseObj.Current.GetSqlStringCommand(valueItemTarifa);
                DatabaseObj.Current.AddInParameter(cmd, "@servicioID", DbType.Int64, servicio.ServicioID);
                DatabaseObj.Current.AddInParameter(cmd, "@value", DbType.Decimal, value);
                DatabaseObj.Current.ExecuteNonQuery(cmd);
            }
        }


        /// <summary>
        /// Same search as SearchServicio but without price bounds, limited to services whose activo
        /// column equals 'True', and also returning the foto column. The ID, wildcard and null
        /// rules are the same: 0 or null means any ID, any other ID is a digit prefix, and a null
        /// text filter matches nothing.
        /// </summary>
        public static List<ServicioFotoSearchResult> SearchServicioFoto(long? servicioID, string nombre, string departamento, string categoria, string clase)
        {
            List<ServicioFotoSearchResult> result = new List<ServicioFotoSearchResult>();

            DbCommand cmd;

            if (servicioID == 0) servicioID = null;
            if (servicioID == null){
                // Apart from the photo column, the activo test and the missing price filter, this
                // matches the null-ID query of SearchServicio.
                cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Servicio.servicioID as servicioID,Servicio.nombre as nombre,Departamento.nombre as departamento,Categoria.nombre as categoria,Clase.nombre as clase,tiempoMedio,Servicio.pvp as pvp, Servicio.foto FROM Servicio INNER JOIN Departamento ON Departamento.departamentoID = Servicio.departamentoID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Servicio.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Servicio.claseID WHERE Servicio.servicioID = COALESCE(@servicioID,Servicio.servicioID) AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Servicio.nombre LIKE @nombre AND Servicio.activo = 'True' AND Servicio.eliminado = 0 ORDER BY Servicio.Nombre");
            }else{
                // Prefix branch, as in SearchServicio: 5 matches 5, 50 and 512.
                cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Servicio.servicioID as servicioID,Servicio.nombre as nombre,Departamento.nombre as departamento,Categoria.nombre as categoria,Clase.nombre as clase,tiempoMedio,Servicio.pvp as pvp,Servicio.foto FROM Servicio INNER JOIN Departamento ON Departamento.departamentoID = Servicio.departamentoID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Servicio.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Servicio.claseID WHERE Servicio.servicioID LIKE (CAST(@servicioID as nvarchar(50)) + '%') AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%'))AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) AND Servicio.nombre LIKE @nombre AND Servicio.activo = 'True' AND Servicio.eliminado = 0 ORDER BY Servicio.Nombre");
            }

            DatabaseObj.Current.AddInParameter(cmd, "@servicioID", DbType.Int64,servicioID == null ? (object)DBNull.Value : (object)servicioID.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@nombre", DbType.String, nombre == null ? (object)DBNull.Value : (object)nombre);
            DatabaseObj.Current.AddInParameter(cmd, "@departamento", DbType.String, departamento == null ? (object)DBNull.Value : (object)departamento);
            DatabaseObj.Current.AddInParameter(cmd, "@categoria", DbType.String, categoria == null ? (object)DBNull.Value : (object)categoria);
            DatabaseObj.Current.AddInParameter(cmd, "@clase", DbType.String, clase == null ? (object)DBNull.Value : (object)clase);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // The columns that are never null are set in the initializer, and the
                    // outer-join and optional columns are set below with the same mapping as
                    // SearchServicio; Codigo is not set here.
                    ServicioFotoSearchResult itemData = new ServicioFotoSearchResult { ServicioID = reader.GetInt64(0), Nombre = reader.GetString(1), Departamento = reader.GetString(2) };
                    itemData.Categoria = !reader.IsDBNull(3) ? reader.GetString(3) : null;
                    itemData.Clase = !reader.IsDBNull(4) ? reader.GetString(4) : null;
                    itemData.TiempoMedio = !reader.IsDBNull(5) ? (DateTime?)reader.GetDateTime(5) : (DateTime?)null;
                    itemData.Pvp = reader.GetDecimal(6);
                    // The photo is returned as the byte array read from the column, or null when
                    // the service has none.
                    itemData.Foto = !reader.IsDBNull(7) ? (byte[])reader[7] : null;
                    result.Add(itemData);
                }
            }
            return result;
        }

        /// <summary>
        /// Like SearchServicioFoto, but each price comes from the chosen rate when that rate has a
        /// row for the service, and from the service's base pvp otherwise. The queries have no
        /// ORDER BY, so unlike the other searches the list order is whatever the database returns.
        /// </summary>
        public static List<ServicioFotoSearchResult> SearchServicioFotoTarifa(long? servicioID, string nombre, string departamento, string categoria, string clase, long? tarifa)
        {
            List<ServicioFotoSearchResult> result = new List<ServicioFotoSearchResult>();

            DbCommand cmd;

            if (servicioID == 0) servicioID = null;
            if (servicioID == null){
                // The rate test sits in the outer join's ON clause rather than in WHERE, so
                // services without a row in that rate are kept rather than dropped. The CASE then
                // picks IT.pvp when the joined row exists and has a price: for a base price of 20
                // and a rate price of 18 the result shows 18; with no rate row it shows 20.
                cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Servicio.servicioID as servicioID,Servicio.nombre as nombre,
                                                                        Departamento.nombre as departamento,Categoria.nombre as categoria,Clase.nombre as clase,
                                                                        tiempoMedio,
                                                                        CASE WHEN IT.pvp IS NULL THEN Servicio.pvp ELSE IT.pvp END AS pvp , Servicio.foto 
                                                                        FROM 
                                                                        Servicio INNER JOIN Departamento ON Departamento.departamentoID = Servicio.departamentoID 
                                                                        LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Servicio.categoriaID 
                                                                        LEFT OUTER JOIN ItemTarifa IT ON (IT.itemID = Servicio.servicioID AND IT.tarifaID = @tarifa)
                                                                        LEFT OUTER JOIN Clase ON Clase.claseID = Servicio.claseID 
                                                                        WHERE 
                                                                        Servicio.servicioID = COALESCE(@servicioID,Servicio.servicioID) AND Departamento.nombre LIKE @departamento 
                                                                        AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) 
                                                                        AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) 
                                                                        AND Servicio.nombre LIKE @nombre AND Servicio.activo = 'True' AND Servicio.eliminado = 0");
            
            }else{
                // Prefix branch with the same rate join and price choice as the null-ID query.
                cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Servicio.servicioID as servicioID,Servicio.nombre as nombre,
                                                                        Departamento.nombre as departamento,Categoria.nombre as categoria,Clase.nombre as clase,tiempoMedio, CASE WHEN IT.pvp IS NULL THEN Servicio.pvp ELSE IT.pvp END AS pvp , Servicio.foto
                                                                        FROM 
                                                                        Servicio 
                                                                        INNER JOIN Departamento ON Departamento.departamentoID = Servicio.departamentoID 
                                                                        LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Servicio.categoriaID 
                                                                        LEFT OUTER JOIN ItemTarifa IT ON (IT.itemID = Servicio.servicioID AND IT.tarifaID = @tarifa)
                                                                        LEFT OUTER JOIN Clase ON Clase.claseID = Servicio.claseID WHERE Servicio.servicioID LIKE (CAST(@servicioID as nvarchar(50)) + '%') 
                                                                        AND Departamento.nombre LIKE @departamento AND (Categoria.nombre LIKE @categoria OR (Categoria.nombre IS NULL AND @categoria = '%')) 
                                                                        AND (Clase.nombre LIKE @clase OR (Clase.nombre IS NULL AND @clase = '%')) 
                                                                        AND Servicio.nombre LIKE @nombre AND Servicio.activo = 'True' AND Servicio.eliminado = 0");
                
            }

            DatabaseObj.Current.AddInParameter(cmd, "@servicioID", DbType.Int64,servicioID == null ? (object)DBNull.Value : (object)servicioID.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@nombre", DbType.String, nombre == null ? (object)DBNull.Value : (object)nombre);
            DatabaseObj.Current.AddInParameter(cmd, "@departamento", DbType.String, departamento == null ? (object)DBNull.Value : (object)departamento);
            DatabaseObj.Current.AddInParameter(cmd, "@categoria", DbType.String, categoria == null ? (object)DBNull.Value : (object)categoria);
            DatabaseObj.Current.AddInParameter(cmd, "@clase", DbType.String, clase == null ? (object)DBNull.Value : (object)clase);
            // A null tarifa is bound as DBNull; IT.tarifaID = NULL matches no row, so every
            // service then shows its base price.
            DatabaseObj.Current.AddInParameter(cmd, "@tarifa", DbType.Int64, tarifa == null ? (object)DBNull.Value: (object)tarifa);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    ServicioFotoSearchResult itemData = new ServicioFotoSearchResult();

                    itemData.ServicioID = reader.GetInt64(0);
                    itemData.Nombre = reader.GetString(1);
                    itemData.Departamento = reader.GetString(2);
                    // Same DBNull handling as the other searches, written as if/else statements.
                    if (!reader.IsDBNull(3)) itemData.Categoria = reader.GetString(3); else itemData.Categoria = null;
                    if (!reader.IsDBNull(4)) itemData.Clase = reader.GetString(4); else itemData.Clase = null;
                    if (!reader.IsDBNull(5)) itemData.TiempoMedio = reader.GetDateTime(5);else itemData.TiempoMedio = null;
                    // Column 6 holds the price chosen by the CASE, which is not always
                    // Servicio.pvp.
                    itemData.Pvp = reader.GetDecimal(6);
                    if (!reader.IsDBNull(7)) itemData.Foto = (byte[])reader[7];else itemData.Foto = null;
                    
                    result.Add(itemData);
                }
            }
            return result;
        }

        #endregion
    }
}
