/*
 * Maps rows of the Producto table to ProductoRow objects and back, running every statement through
 * the shared DatabaseObj.Current database object. Read is the single column-to-property mapper, so
 * Get and GetList both select the same 29 columns in the same order and hand their open reader to
 * it. Insert and Update bind every property as a typed parameter, sending DBNull for nullable
 * properties that hold no value. Get signals a missing product with ArgumentException, while
 * Update and Delete treat any affected-row count other than one as a DBConcurrencyException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Collections;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Holds no state of its own; every method is static, builds a fresh command, and disposes the
	/// command and any reader through using blocks before returning or throwing.
	/// </summary>
	internal class ProductoRowDAL
	{
		/// <summary>
		/// Copies the reader's current record into obj by column ordinal, so the caller must
		/// already have called Read on the reader, and positions 0 to 28 must match the SELECT
		/// lists in Get and GetList exactly; reordering either side silently shifts values or makes
		/// a typed getter throw.
		/// </summary>
		public static void Read(ProductoRow obj, IDataRecord dr)
		{
			// Ordinals 0, 1 and 2 are read without an IsDBNull check, so a NULL in any of them
			// makes the typed getter throw instead of producing a null property.
			obj.ProductoID = dr.GetInt64(0);
			obj.MarcaID = dr.GetGuid(1);
			obj.Nombre = dr.GetString(2);
			// Nullable columns are tested with IsDBNull first because the typed getters cannot
			// return null; a NULL coste yields Coste == null, kept distinct from a stored cost of
			// 0.
			if (!dr.IsDBNull(3)){
				obj.Coste = dr.GetDecimal(3);
			}
			else {
				obj.Coste = null;
			}
			// Pvp has no null check, so the row must always carry a price here, while PvpMin and
			// PvpMax at ordinals 20 and 21 may be absent.
			obj.Pvp = dr.GetDecimal(4);
			if (!dr.IsDBNull(5)){
				// The stock quantities are read as double, so fractional quantities such as 2.5
				// round-trip unchanged.
				obj.Stock = dr.GetDouble(5);
			}
			else {
				obj.Stock = null;
			}
			if (!dr.IsDBNull(6)){
				obj.StockMinimo = dr.GetDouble(6);
			}
			else {
				obj.StockMinimo = null;
			}
			if (!dr.IsDBNull(7)){
				obj.StockMaximo = dr.GetDouble(7);
			}
			else {
				obj.StockMaximo = null;
			}
			if (!dr.IsDBNull(8)){
				// The photo is taken whole through the indexer and cast to byte[], loading the
				// entire binary value into memory at once.
				obj.Foto = (byte[])dr[8];
			}
			else {
				obj.Foto = null;
			}
			// The purchase tax, sales tax and department ids are read without null checks, unlike
			// the category and class ids that follow.
			obj.ImpuestoCompraID = dr.GetInt32(9);
			obj.ImpuestoVentaID = dr.GetInt32(10);
			obj.DepartamentoID = dr.GetInt32(11);
			if (!dr.IsDBNull(12)){
				obj.CategoriaID = dr.GetInt32(12);
			}
			else {
				obj.CategoriaID = null;
			}
			if (!dr.IsDBNull(13)){
				obj.ClaseID = dr.GetInt32(13);
			}
			else {
				obj.ClaseID = null;
			}
			if (!dr.IsDBNull(14)){
				obj.ProveedorDefectoID = dr.GetGuid(14);
			}
			else {
				obj.ProveedorDefectoID = null;
			}
			if (!dr.IsDBNull(15)){
				obj.Observaciones = dr.GetString(15);
			}
			else {
				obj.Observaciones = null;
			}
			if (!dr.IsDBNull(16)){
				obj.NumDosis = dr.GetDouble(16);
			}
			else {
				obj.NumDosis = null;
			}
			if (!dr.IsDBNull(17)){
				obj.Puntos = dr.GetDouble(17);
			}
			else {
				obj.Puntos = null;
			}
			if (!dr.IsDBNull(18)){
				obj.Comision = dr.GetDouble(18);
			}
			else {
				obj.Comision = null;
			}
			if (!dr.IsDBNull(19)){
				obj.PorcDescuento = dr.GetDouble(19);
			}
			else {
				obj.PorcDescuento = null;
			}
			if (!dr.IsDBNull(20)){
				obj.PvpMin = dr.GetDecimal(20);
			}
			else {
				obj.PvpMin = null;
			}
			if (!dr.IsDBNull(21)){
				obj.PvpMax = dr.GetDecimal(21);
			}
			else {
				obj.PvpMax = null;
			}
			// Ordinals 22 to 26 and 28 are boolean flags read directly; a NULL in any of them
			// would make GetBoolean throw.
			obj.Activo = dr.GetBoolean(22);
			obj.ActivarPuntos = dr.GetBoolean(23);
			obj.ActivarComision = dr.GetBoolean(24);
			obj.ActivarGenerico = dr.GetBoolean(25);
			obj.Eliminado = dr.GetBoolean(26);
			if (!dr.IsDBNull(27)){
				obj.OrdenVenta = dr.GetInt32(27);
			}
			else {
				obj.OrdenVenta = null;
			}
			obj.UsoInterno = dr.GetBoolean(28);
		}

		/// <summary>
		/// Loads one product into the caller-supplied obj rather than returning a new one,
		/// overwriting every mapped property from the matching row.
		/// </summary>
		public static void Get(ProductoRowKey objKey, ProductoRow obj)
		{
			string sql = "SELECT productoID, marcaID, nombre, coste, pvp, stock, stockMinimo, stockMaximo, foto, impuestoCompraID, impuestoVentaID, departamentoID, categoriaID, claseID, proveedorDefectoID, observaciones, numDosis, puntos, comision, porcDescuento, pvpMin, pvpMax, activo, activarPuntos, activarComision, activarGenerico, eliminado, ordenVenta, usoInterno FROM Producto WHERE productoID = @productoID";

			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql)){
				DatabaseObj.Current.AddInParameter(cmd, "@productoid", DbType.Int64, objKey.ProductoID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd)){
					// Only the first returned row is read; when no row matches the key, nothing is
					// copied and ArgumentException is thrown, so obj keeps its previous values.
					if (dr.Read()){
						Read(obj, dr);
					}
					else {
						throw new ArgumentException();
					}
				}
			}
		}

		/// <summary>
		/// Appends every product to the given collection without clearing it first, so calling
		/// twice on the same list duplicates the entries; an empty table leaves the collection
		/// unchanged.
		/// </summary>
		public static void GetList(IList collection)
		{
			// No ORDER BY is given, so callers get rows in whatever order the engine returns them.
			string sql = "SELECT productoID, marcaID, nombre, coste, pvp, stock, stockMinimo, stockMaximo, foto, impuestoCompraID, impuestoVentaID, departamentoID, categoriaID, claseID, proveedorDefectoID, observaciones, numDosis, puntos, comision, porcDescuento, pvpMin, pvpMax, activo, activarPuntos, activarComision, activarGenerico, eliminado, ordenVenta, usoInterno FROM Producto";

			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql)){
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd)){
					while (dr.Read()){
						// A new ProductoRow is created per row because Read overwrites all
						// properties, and reusing one instance would fill the list with repeated
						// references to the last row.
						ProductoRow obj = new ProductoRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// Inserts a new row using the ProductoID already set on obj, so the key comes from the
		/// caller and a duplicate key surfaces as the provider's exception; the affected-row count
		/// is not checked.
		/// </summary>
		public static void Insert(ProductoRow obj)
		{
              // Columns whose properties are bound directly are wrapped in COALESCE so a null
              // parameter falls back to a literal, while the nullable columns take the parameter
              // as given and store NULL.
              string sql = "INSERT INTO Producto (productoid, marcaid, nombre, coste, pvp, stock, stockminimo, stockmaximo, foto, impuestocompraid, impuestoventaid, departamentoid, categoriaid, claseid, proveedordefectoid, observaciones, numdosis, puntos, comision, porcdescuento, pvpmin, pvpmax, activo, activarpuntos, activarcomision, activargenerico, eliminado, ordenventa, usointerno) VALUES (COALESCE(@productoid, '0'), COALESCE(@marcaid, ''), COALESCE(@nombre, ''), @coste, COALESCE(@pvp, '0'), @stock, @stockminimo, @stockmaximo, @foto, COALESCE(@impuestocompraid, '0'), COALESCE(@impuestoventaid, '0'), COALESCE(@departamentoid, '0'), @categoriaid, @claseid, @proveedordefectoid, @observaciones, @numdosis, @puntos, @comision, @porcdescuento, @pvpmin, @pvpmax, COALESCE(@activo, ''), COALESCE(@activarpuntos, ''), COALESCE(@activarcomision, ''), COALESCE(@activargenerico, ''), COALESCE(@eliminado, ''), @ordenventa, COALESCE(@usointerno, ''))";

			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql)){
				// AddParameter's arguments are name, type, size, direction, nullable, precision,
				// scale, source column, row version and value; the key is an Int64 with precision
				// 19.
				DatabaseObj.Current.AddParameter(cmd, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID);
				DatabaseObj.Current.AddParameter(cmd, "@marcaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.MarcaID);
				DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
				// The cast to object gives both operands of ?? a common type, and DBNull.Value
				// sends SQL NULL when Coste has no value; Currency values use precision 19 and
				// scale 4, so a price of 12.3456 keeps all four decimals.
				DatabaseObj.Current.AddParameter(cmd, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Coste ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Pvp);
				DatabaseObj.Current.AddParameter(cmd, "@stock", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Stock ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@stockminimo", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.StockMinimo ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@stockmaximo", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.StockMaximo ?? (object)DBNull.Value);
				// The photo parameter declares a fixed binary size, and a null Foto is sent as
				// DBNull so the column stores NULL rather than an empty array.
				DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Foto ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@impuestocompraid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ImpuestoCompraID);
				DatabaseObj.Current.AddParameter(cmd, "@impuestoventaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ImpuestoVentaID);
				DatabaseObj.Current.AddParameter(cmd, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.DepartamentoID);
				DatabaseObj.Current.AddParameter(cmd, "@categoriaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CategoriaID ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@claseid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClaseID ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@proveedordefectoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ProveedorDefectoID ?? (object)DBNull.Value);
				// Observaciones is bound with a very large declared size so long free-text notes
				// are passed whole.
				DatabaseObj.Current.AddParameter(cmd, "@observaciones", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Observaciones ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@numdosis", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.NumDosis ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@comision", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Comision ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@porcdescuento", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcDescuento ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@pvpmin", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.PvpMin ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@pvpmax", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.PvpMax ?? (object)DBNull.Value);
				// Boolean flags are bound without DBNull substitution, matching Read, which
				// expects them never to be NULL.
				DatabaseObj.Current.AddParameter(cmd, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activo);
				DatabaseObj.Current.AddParameter(cmd, "@activarpuntos", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarPuntos);
				DatabaseObj.Current.AddParameter(cmd, "@activarcomision", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarComision);
				DatabaseObj.Current.AddParameter(cmd, "@activargenerico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarGenerico);
				DatabaseObj.Current.AddParameter(cmd, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Eliminado);
				DatabaseObj.Current.AddParameter(cmd, "@ordenventa", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.OrdenVenta ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@usointerno", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.UsoInterno);
				
				// ExecuteNonQuery runs the insert; its returned row count is discarded here,
				// unlike in Update and Delete.
				DatabaseObj.Current.ExecuteNonQuery(cmd);
			}

		}

		/// <summary>
		/// Rewrites every column of the row identified by ProductoID from obj, so the caller must
		/// first load the full row (for example via Get) or unset properties overwrite stored
		/// values.
		/// </summary>
		public static void Update(ProductoRow obj)
		{
			// The key appears only in the WHERE clause, so ProductoID itself is never changed by
			// an update.
			string sql = "UPDATE Producto SET marcaid = COALESCE(@marcaid,'0'), nombre = COALESCE(@nombre,''), coste = @coste, pvp = COALESCE(@pvp,'0'), stock = @stock, stockminimo = @stockminimo, stockmaximo = @stockmaximo, foto = @foto, impuestocompraid = COALESCE(@impuestocompraid,''), impuestoventaid = COALESCE(@impuestoventaid,'0'), departamentoid = COALESCE(@departamentoid,'0'), categoriaid = @categoriaid, claseid = @claseid, proveedordefectoid = @proveedordefectoid, observaciones = @observaciones, numdosis = @numdosis, puntos = @puntos, comision = @comision, porcdescuento = @porcdescuento, pvpmin = @pvpmin, pvpmax = @pvpmax, activo = COALESCE(@activo,'0'), activarpuntos = COALESCE(@activarpuntos,''), activarcomision = COALESCE(@activarcomision,''), activargenerico = COALESCE(@activargenerico,''), eliminado = COALESCE(@eliminado,''), ordenventa = @ordenventa, usointerno = COALESCE(@usointerno,'0') WHERE productoid = @productoid";

			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql)){
				// Parameters are bound in the same order and with the same types as in Insert, so
				// a new column must be added to both methods and to Read.
				DatabaseObj.Current.AddParameter(cmd, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID);
				DatabaseObj.Current.AddParameter(cmd, "@marcaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.MarcaID);
				DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
				DatabaseObj.Current.AddParameter(cmd, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Coste ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Pvp);
				DatabaseObj.Current.AddParameter(cmd, "@stock", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Stock ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@stockminimo", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.StockMinimo ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@stockmaximo", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.StockMaximo ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Foto ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@impuestocompraid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ImpuestoCompraID);
				DatabaseObj.Current.AddParameter(cmd, "@impuestoventaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ImpuestoVentaID);
				DatabaseObj.Current.AddParameter(cmd, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.DepartamentoID);
				DatabaseObj.Current.AddParameter(cmd, "@categoriaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CategoriaID ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@claseid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClaseID ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@proveedordefectoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ProveedorDefectoID ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@observaciones", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Observaciones ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@numdosis", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.NumDosis ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@comision", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Comision ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@porcdescuento", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcDescuento ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@pvpmin", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.PvpMin ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@pvpmax", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.PvpMax ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activo);
				DatabaseObj.Current.AddParameter(cmd, "@activarpuntos", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarPuntos);
				DatabaseObj.Current.AddParameter(cmd, "@activarcomision", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarComision);
				DatabaseObj.Current.AddParameter(cmd, "@activargenerico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarGenerico);
				DatabaseObj.Current.AddParameter(cmd, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Eliminado);
				DatabaseObj.Current.AddParameter(cmd, "@ordenventa", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.OrdenVenta ?? (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@usointerno", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.UsoInterno);
				
				// Any count other than one is treated as a conflict: if another process deleted
				// product 42 first, zero rows match, the count is 0 and DBConcurrencyException is
				// thrown.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1){
					throw new DBConcurrencyException();
				}
			}

		}

		/// <summary>
		/// Removes the row whose productoid matches the key; the Eliminado flag is not consulted or
		/// set here, so the row is physically deleted.
		/// </summary>
		public static void Delete(ProductoRowKey objKey)
		{
			string sql = "DELETE FROM Producto WHERE productoid = @productoid";

			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql)){
				DatabaseObj.Current.AddInParameter(cmd, "@productoid", DbType.Int64, objKey.ProductoID);
				// A key with no matching row gives a count of 0 and raises DBConcurrencyException,
				// the same signal Update uses for a missing row.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1){
					throw new DBConcurrencyException();
				}
			}

		}

	}
}
