/*
 * Maps rows of the ClienteProcedencia table to ClienteProcedenciaRow objects through the shared
 * DatabaseObj.Current database. Read copies one record's two columns by position, and Get and
 * GetList select those columns in that order before handing each record to it. Insert writes a
 * row, then reads the table's largest ID back into the object. Update and Delete require exactly
 * one affected row and otherwise raise DBConcurrencyException.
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
	internal class ClienteProcedenciaRowDAL
	{
		/// <summary>
		/// Reads by ordinal, so every caller must select clienteProcedenciaID and then nombre in
		/// that order; a NULL nombre would throw from GetString.
		/// </summary>
		public static void Read(ClienteProcedenciaRow obj, IDataRecord dr)
		{
			obj.ClienteProcedenciaID = dr.GetInt32(0);
			obj.Nombre = dr.GetString(1);
		}

		/// <summary>
		/// Fills the caller's obj in place, so obj must already exist.
		/// </summary>
		public static void Get(ClienteProcedenciaRowKey objKey, ClienteProcedenciaRow obj)
		{
			string sql = "SELECT clienteProcedenciaID, nombre FROM ClienteProcedencia WHERE clienteProcedenciaID = @clienteProcedenciaID";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@clienteProcedenciaID", DbType.Int32, objKey.ClienteProcedenciaID);

				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// An ID with no matching row raises ArgumentException instead of leaving obj
					// unchanged.
					if (dr.Read())
						Read(obj, dr);
					else
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Appends to the given list without clearing it first; an empty table leaves the list as
		/// it was.
		/// </summary>
		public static void GetList(IList collection)
		{
			string sql = "SELECT clienteProcedenciaID, nombre FROM ClienteProcedencia";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						ClienteProcedenciaRow obj = new ClienteProcedenciaRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		public static void Insert(ClienteProcedenciaRow obj)
		{
			DbCommand dbCommand;

			string sql =
				 "INSERT INTO ClienteProcedencia (clienteProcedenciaID, nombre) " +
									"VALUES (@clienteProcedenciaID, COALESCE(@nombre, ''))";
				dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql);
			
			DatabaseObj.Current.AddParameter(dbCommand, "@clienteProcedenciaID", DbType.Int32, 0, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.ClienteProcedenciaID);
			// A null Nombre reaches the SQL as NULL, and COALESCE turns it into an empty string,
			// so this insert never stores NULL in nombre.
			DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 1073741823, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Nombre);
			int res;
			try
			{
				res = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
			}
			finally
			{
				dbCommand.Dispose();
			}
				
				// The new ID is taken as the largest ID in the table after the insert. It
				// overwrites the row count from the line above and is then written back to obj.
				res = (int)DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT MAX(clienteProcedenciaID) FROM ClienteProcedencia");
			
			obj.ClienteProcedenciaID = res;

		}

		public static void Update(ClienteProcedenciaRow obj)
		{
			// The ID is both assigned and matched in the WHERE clause, so it keeps its value and
			// only nombre actually changes.
			string sql =
				"UPDATE ClienteProcedencia SET " +
					"clienteProcedenciaID = @clienteProcedenciaID, " +
					"nombre = COALESCE(@nombre,'') " +
					"WHERE clienteProcedenciaID = @clienteProcedenciaID";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@clienteProcedenciaID", DbType.Int32, 0, ParameterDirection.Input, true, 0xa, 0x0, null, DataRowVersion.Current, obj.ClienteProcedenciaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 1073741823, ParameterDirection.Input, true, 0x0, 0x0, null, DataRowVersion.Current, obj.Nombre);

				// Any count but one, such as zero when the ID no longer exists, raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}

		public static void Delete(ClienteProcedenciaRow objKey)
		{
			string sql = "DELETE FROM ClienteProcedencia WHERE clienteProcedenciaID = @clienteProcedenciaID";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@clienteProcedenciaID", DbType.Int32, objKey.ClienteProcedenciaID);
				// Zero rows, for example when the row was already deleted, raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
