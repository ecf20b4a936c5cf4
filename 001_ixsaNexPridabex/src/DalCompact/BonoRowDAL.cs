/*
 * Maps the Bono table, prepaid service packages with price, tax, category, photo, points and
 * sessions, to BonoRow objects through DatabaseObj.Current. Get and GetList select the same
 * seventeen columns in one fixed order and pass each record to Read, which copies them by position
 * and turns NULL in the optional columns into null. Insert and Update bind one parameter per
 * column and send DBNull for empty nullable values. Update and Delete require exactly one affected
 * row. The 64-bit key comes from the caller on insert and is never generated here.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class BonoRowDAL
	{
		/// <summary>
		/// Ordinals 0 to 16 must match the column lists in Get and GetList, so adding or reordering
		/// a column means changing all three. Only the columns read with an IsDBNull check may be
		/// NULL; any other column that is NULL makes its Get call throw.
		/// </summary>
		public static void Read(BonoRow obj, IDataRecord dr)
		{
			obj.BonoID = dr.GetInt64(0);
			obj.Nombre = dr.GetString(1);
			obj.Pvp = dr.GetDecimal(2);
			obj.ImpuestoID = dr.GetInt32(3);
			obj.DepartamentoID = dr.GetInt32(4);
			obj.CategoriaID = dr.IsDBNull(5) ? (int?)null : dr.GetInt32(5);
			obj.ClaseID = dr.IsDBNull(6) ? (int?)null : dr.GetInt32(6);
			// The photo is cast straight from the record's value to a byte array; NULL gives a
			// null Foto.
			obj.Foto = !dr.IsDBNull(7) ? (byte[])dr[7] : null;
			obj.BonoPeriodoID = dr.GetInt32(8);
			obj.Descripcion = !dr.IsDBNull(9) ? dr.GetString(9) : null;
			// Puntos is read as a double, matching the DbType.Double used when writing it.
			obj.Puntos = dr.IsDBNull(10) ? (double?)null : dr.GetDouble(10);
			obj.ActivarPuntos = dr.GetBoolean(11);
			obj.Activo = dr.GetBoolean(12);
			obj.Eliminado = dr.GetBoolean(13);
			obj.OrdenVenta = dr.IsDBNull(14) ? (int?)null : dr.GetInt32(14);
			obj.Generico = dr.GetBoolean(15);
			obj.NumSesiones = dr.IsDBNull(16) ? (int?)null : dr.GetInt32(16);
		}

		/// <summary>
		/// Fills the caller's obj in place through Read; obj must not be null.
		/// </summary>
		public static void Get(BonoRowKey objKey, BonoRow obj)
		{
			string sql = "SELECT bonoID, nombre, pvp, impuestoID, departamentoID, " +
			"categoriaID, claseID, foto, bonoPeriodoID, descripcion, " +
			"puntos, activarPuntos, activo, eliminado, ordenVenta, generico, numSesiones FROM Bono WHERE bonoID = @bonoID";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@bonoid", DbType.Int64, objKey.BonoID);

				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// A bonoID with no row raises ArgumentException.
					if (dr.Read())
						Read(obj, dr);
					else
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// There is no WHERE clause, so the list gets every row, including those marked eliminado
		/// or not activo. The list is not cleared first.
		/// </summary>
		public static void GetList(IList collection)
		{
			string sql = "SELECT bonoID, nombre, pvp, impuestoID, departamentoID, " +
			"categoriaID, claseID, foto, bonoPeriodoID, descripcion, " +
			"puntos, activarPuntos, activo, eliminado, ordenVenta, generico, numSesiones FROM Bono";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						// A new BonoRow is created for each record, so the items in the list never
						// share state.
						BonoRow obj = new BonoRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		public static void Insert(BonoRow obj)
		{
			// bonoid is in the column list, so the caller must set BonoID before calling Insert.
			// COALESCE wraps the required columns, while the nullable ones (categoriaid, claseid,
			// foto, descripcion, puntos, ordenventa, numSesiones) take the parameter as it is.
			DbCommand dbCommand =
			DatabaseObj.Current.GetSqlStringCommand
			(
			"INSERT INTO Bono " +
			"(bonoid, nombre, " +
			"pvp, impuestoid, " +
			"departamentoid, " +
			"categoriaid, claseid, " +
			"foto, bonoperiodoid, " +
			"descripcion, puntos, " +
			"activarpuntos, activo, " +
			"eliminado, ordenventa, generico, numSesiones) " +
			"VALUES " +
			"(COALESCE(@bonoid, '0'), COALESCE(@nombre, ''), COALESCE(@pvp, '0'), " +
			"COALESCE(@impuestoid, '0'), COALESCE(@departamentoid, '0'), @categoriaid, @claseid, " +
			"@foto, COALESCE(@bonoperiodoid, '0'), @descripcion, " +
			"@puntos, COALESCE(@activarpuntos, ''), COALESCE(@activo, ''), COALESCE(@eliminado, ''), @ordenventa, COALESCE(@generico, ''), @numSesiones)"
			);

			DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, 0x13, 0x0, null, DataRowVersion.Current, obj.BonoID);
			DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Nombre);
			DatabaseObj.Current.AddParameter(dbCommand, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Pvp);
			DatabaseObj.Current.AddParameter(dbCommand, "@impuestoid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.ImpuestoID);
			DatabaseObj.Current.AddParameter(dbCommand, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.DepartamentoID);
			// An empty nullable ID becomes DBNull.Value, so the column stores NULL rather than 0.
			// The same rule applies to claseid, puntos, ordenventa and numSesiones below.
			DatabaseObj.Current.AddParameter(dbCommand, "@categoriaid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.CategoriaID.HasValue ? (object)obj.CategoriaID : DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@claseid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.ClaseID.HasValue ? (object)obj.ClaseID : DBNull.Value);
			// A null Foto is sent as DBNull, leaving the column NULL.
			DatabaseObj.Current.AddParameter(dbCommand, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Foto == null ? (object)DBNull.Value : obj.Foto);
			DatabaseObj.Current.AddParameter(dbCommand, "@bonoperiodoid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.BonoPeriodoID);
			// A null Descripcion is sent as DBNull, which Read turns back into null.
			DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", DbType.String, 1073741823, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Descripcion == null ? (object)DBNull.Value : obj.Descripcion);
			DatabaseObj.Current.AddParameter(dbCommand, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos.HasValue ? (object)obj.Puntos : DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@activarpuntos", DbType.Boolean, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.ActivarPuntos);
			DatabaseObj.Current.AddParameter(dbCommand, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Activo);
			DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Eliminado);
			DatabaseObj.Current.AddParameter(dbCommand, "@ordenventa", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.OrdenVenta.HasValue ? (object)obj.OrdenVenta : DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@generico", DbType.Boolean, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Generico);
			DatabaseObj.Current.AddParameter(dbCommand, "@numSesiones", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.NumSesiones.HasValue ? (object)obj.NumSesiones : DBNull.Value);

			// Nothing is read back after the insert; obj keeps the BonoID it was given.
			using (dbCommand)
			{
				DatabaseObj.Current.ExecuteNonQuery(dbCommand);
			}
		

		}

		public static void Update(BonoRow obj)
		{
			// Every column except bonoid is rewritten, so obj must hold all current values; a
			// partly filled BonoRow would overwrite stored data with its defaults. bonoid is only
			// used to select the row.
			string sql =
"UPDATE Bono " +
	"SET " +
	"nombre = COALESCE(@nombre,''), " +
	"pvp = COALESCE(@pvp,''), " +
	"impuestoid = COALESCE(@impuestoid,'0'), " +
	"departamentoid = COALESCE(@departamentoid,'0'), " +
	"categoriaid = @categoriaid, " +
	"claseid = @claseid, " +
	"foto = @foto, " +
	"bonoperiodoid = COALESCE(@bonoperiodoid,''), " +
	"descripcion = @descripcion, " +
	"puntos = @puntos, " +
	"activarpuntos = COALESCE(@activarpuntos,'0'), " +
	"activo = COALESCE(@activo,''), " +
	"eliminado = COALESCE(@eliminado,''), " +
	"ordenventa = @ordenventa, " +
	"generico = COALESCE(@generico,''), "+
	"numSesiones = @numSesiones "+
	"WHERE bonoid = @bonoid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				// The parameters follow the same order and types as in Insert; bonoid appears only
				// in the WHERE clause.
				DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, 0x13, 0x0, null, DataRowVersion.Current, obj.BonoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Nombre);
				DatabaseObj.Current.AddParameter(dbCommand, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Pvp);
				DatabaseObj.Current.AddParameter(dbCommand, "@impuestoid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.ImpuestoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.DepartamentoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@categoriaid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.CategoriaID.HasValue ? (object)obj.CategoriaID : DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@claseid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.ClaseID.HasValue ? (object)obj.ClaseID : DBNull.Value);
				// foto has no COALESCE, so a null Foto clears any stored photo; descripcion,
				// puntos and numSesiones behave the same way.
				DatabaseObj.Current.AddParameter(dbCommand, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Foto == null ? (object)DBNull.Value : obj.Foto);
				DatabaseObj.Current.AddParameter(dbCommand, "@bonoperiodoid", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.BonoPeriodoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", DbType.String, 1073741823, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Descripcion == null ? (object)DBNull.Value : obj.Descripcion);
				DatabaseObj.Current.AddParameter(dbCommand, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos.HasValue ? (object)obj.Puntos : DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@activarpuntos", DbType.Boolean, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.ActivarPuntos);
				DatabaseObj.Current.AddParameter(dbCommand, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Activo);
				DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Eliminado);
				DatabaseObj.Current.AddParameter(dbCommand, "@ordenventa", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.OrdenVenta.HasValue ? (object)obj.OrdenVenta : DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@generico", DbType.Boolean, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Generico);
				DatabaseObj.Current.AddParameter(dbCommand, "@numSesiones", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.NumSesiones.HasValue ? (object)obj.NumSesiones : DBNull.Value);

				// A count other than one, for example zero when the bonoID is gone, raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}

		/// <summary>
		/// Removes the row outright rather than setting eliminado; zero matching rows raises
		/// DBConcurrencyException.
		/// </summary>
		public static void Delete(BonoRowKey objKey)
		{
			string sql = "DELETE FROM Bono WHERE bonoid = @bonoid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@bonoid", DbType.Int64, objKey.BonoID);
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
