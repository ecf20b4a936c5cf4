/*
 * Maps rows of the Clase table, each with a name, an optional photo and an optional link to a
 * Categoria, to ClaseRow objects and back. Get and GetList read through the shared
 * DatabaseObj.Current and pass each reader row to Read, which relies on the column order of their
 * SELECT lists. Insert writes the generated key back into the object. Update and Delete require
 * exactly one affected row and throw DBConcurrencyException otherwise.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
namespace ixsaNex.Pridabex.DalCompact
{
	///<summary>
	///	Class		: ClaseRowDAL.
	///	Description	: This Class implements the Data Access Layer functions to manage the entity Clase.
	///</summary>
  	internal class ClaseRowDAL
	{
		///<summary>Read record from Reader and fills up the entity object</summary>
		public static void Read( ClaseRow obj, IDataRecord dr)
		{
			obj.ClaseID = dr.GetInt32(0);
			if (!dr.IsDBNull(1))
				obj.CategoriaID = dr.GetInt32(1);
			else
				obj.CategoriaID = null;
			// Unlike the other nullable columns, nombre is read without a null check; Insert and
			// Update coalesce a null name, so the rows they write always carry one.
			obj.Nombre = dr.GetString(2);
			if (!dr.IsDBNull(3))
				obj.Foto = (byte[])dr[3];
			else
				obj.Foto = null;
		}

		/// <summary>
		/// A key matching no row raises ArgumentException and leaves obj unchanged.
		/// </summary>
		public static void Get(ClaseRowKey objKey, ClaseRow obj)
		{
			string sPSQL = "SELECT claseID, categoriaID, nombre, foto " + 
				"FROM Clase WHERE " +
				"(claseID = @claseID)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sPSQL))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@claseid", DbType.Int32, objKey.ClaseID);
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (dr.Read())
						Read(obj, dr);
					else
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Results come back sorted by name and are appended to the caller's list without clearing
		/// it.
		/// </summary>
		public static void GetList(IList collection)
		{
			string sPSQL = "SELECT claseID, categoriaID, nombre, foto " +  
				"FROM Clase ORDER BY nombre";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sPSQL))
			{
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						ClaseRow obj = new ClaseRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		public static void Insert(ClaseRow obj)
		{
			int result;string text;
			// The key is left for the database to assign; a null category is stored as NULL and a
			// null name as an empty string.
			text = "INSERT INTO Clase " +
				"(categoriaid, nombre, foto) VALUES " +
				"(@categoriaid, COALESCE(@nombre, ''), @foto)";
			// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
			using (TransactionScope scope = new TransactionScope())
			{
				using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(text))
				{
					DatabaseObj.Current.AddParameter(dbCommand, "@categoriaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CategoriaID.HasValue ? ((object)obj.CategoriaID) : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
					DatabaseObj.Current.AddParameter(dbCommand, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto == null)?System.DBNull.Value:((object)obj.Foto)   );
					result=DatabaseObj.Current.ExecuteNonQuery(dbCommand);
				}
				result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
				scope.Complete();
			}
			obj.ClaseID = result;
		}

		public static void Update(ClaseRow obj)
		{
			string text;
			// A null name is stored as an empty string, as Insert does.
			text="UPDATE Clase SET " +
				"categoriaid = @categoriaid, nombre = COALESCE(@nombre,''), foto = @foto " + 
				"WHERE (claseid = @claseid)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(text))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@claseid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClaseID);
				DatabaseObj.Current.AddParameter(dbCommand, "@categoriaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CategoriaID.HasValue ? ((object)obj.CategoriaID) : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
				DatabaseObj.Current.AddParameter(dbCommand, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto == null)?System.DBNull.Value:((object)obj.Foto)   );
				// Zero affected rows, for instance when the row has been deleted, is reported as
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}

		public static void Delete(ClaseRowKey objKey)
		{
			string strSQL;
			strSQL = "DELETE FROM Clase WHERE " +
				"(claseid = @claseid)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(strSQL))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@claseid", DbType.Int32, objKey.ClaseID);
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
