/*
 * Loads, lists, inserts, updates and deletes client technical sheet entries in the
 * ClienteFichaTecnico table through DatabaseObj.Current. Each entry has an integer key, a client
 * GUID, an optional concept reference and two text fields. Read maps the five selected columns by
 * position, and Get and GetList use it. Insert stores the new key back on the row object. Update
 * and Delete throw DBConcurrencyException unless exactly one row is affected.
 */
#pragma warning disable 1591

namespace ixsaNex.Pridabex.DalCompact
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Collections;
	using System.Transactions;
	using ixsaNex.Pridabex.Biz;
	using ixsaNex.Pridabex.Biz.Data;
	using ixsaNex.Pridabex.Data.Entities;

	/// <summary>
	/// Implements the methods necessary to perform simple CRUD operations on a ClienteFichaTecnico.
	/// </summary>
	internal class ClienteFichaTecnicoRowDAL
	{

		#region Read methods

		///<summary>
		/// Read an IDataReader into an existing instance of the <see cref="ClienteFichaTecnicoRow"/> class.
		///</summary>
		///<param name="obj">An existing instance of the <see cref="ClienteFichaTecnicoRow"/> class to read the values into.</param>
		///<param name="dr">An IDataReader containing the values to be read into the <see cref="ClienteFichaTecnicoRow"/>.</param>
		public static void Read(ClienteFichaTecnicoRow obj, IDataRecord dr)
		{
			// Ordinals 0 to 4 must match the select lists of Get and GetList.
			obj.ClienteFichaTecnicoID = dr.GetInt32(0);
			obj.ClienteID = dr.GetGuid(1);

			// FichaTecnicoConceptoID is the only column checked for DBNull, and NULL maps to a
			// null property. Concepto and Valor are read with GetString without a check, so a NULL
			// in either of them throws.
			if ( !dr.IsDBNull(2) )
			{
				obj.FichaTecnicoConceptoID = dr.GetInt32(2);
			}
			else
			{
				obj.FichaTecnicoConceptoID = null;
			}

			obj.Concepto = dr.GetString(3);
			obj.Valor = dr.GetString(4);
		}

		#endregion

		#region Select

		/// <summary>
		/// Get an instance of the <see cref="ClienteFichaTecnicoRow"/> class based on its primary key.
		/// </summary>
		/// <param name="objKey">A <see cref="ClienteFichaTecnicoRowKey"/> class representing the primary key of a ClienteFichaTecnico.</param>
		/// <param name="obj">A <see cref="ClienteFichaTecnicoRow"/> instance that will be loaded with data from the database.</param>
		/// <exception cref="System.ArgumentException">Thrown when a ClienteFichaTecnico with the specified primary key does not exist.</exception>
		public static void Get(ClienteFichaTecnicoRowKey objKey, ClienteFichaTecnicoRow obj)
		{
			// The filter uses the primary key, so at most one row comes back. The select list
			// keeps the ordinals that Read expects.
			string SQL = 
				 "SELECT clienteFichaTecnicoID, clienteID, fichaTecnicoConceptoID, concepto, valor "
				 + "FROM ClienteFichaTecnico "
				 + "WHERE "
				 + "clienteFichaTecnicoID = @clienteFichaTecnicoID";

			// create objects required to retrieve data
			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				DatabaseObj.Current.AddInParameter(cmd, "@clientefichatecnicoid", DbType.Int32, objKey.ClienteFichaTecnicoID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// If no row has the key, ArgumentException is thrown and obj is not modified.
					if (dr.Read())
					{
						// load values
						Read(obj, dr);
					}
					else
					{
						throw new ArgumentException();
					}
				}
			}
		}

		#endregion

		#region GetList Methods
		/// <summary>
		/// Gets all rows from the ClienteFichaTecnico table.
		/// </summary>
		/// <param name="collection">A IList class to hold returned {ClienteFichaTecnicoRow} instances.</param>
		public static void GetList(IList collection)
		{
			string SQL =
				 "SELECT clienteFichaTecnicoID, clienteID, fichaTecnicoConceptoID, concepto, valor "
				 + "FROM ClienteFichaTecnico";

			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Rows are appended to the caller's list without clearing it, in no set order.
					// An empty table adds nothing.
					while (dr.Read())
					{
						var tmp = new ClienteFichaTecnicoRow();
						Read(tmp, dr);
						collection.Add(tmp);
					}
				}
			}
		}
		#endregion

		#region Insert methods

		/// <summary>
		/// Updates the database with the new ClienteFichaTecnicoRow object.
		/// </summary>
		/// <param name="obj">An instance of the <see cref="ClienteFichaTecnicoRow"/> class to insert.</param>
		/// <remarks>
		/// This method will set the primary key of the inserted <see cref="ClienteFichaTecnicoRow"/>, so
		/// the new instance should not be discarded if the key is not otherwise known.
		/// </remarks>
		public static void Insert(ClienteFichaTecnicoRow obj)
		{
			// The key column is omitted because the database generates it. Only
			// fichatecnicoconceptoid is inserted without a COALESCE, so a DBNull there is stored
			// as NULL.
			const string SQL =
				@"INSERT INTO ClienteFichaTecnico (clienteid, fichatecnicoconceptoid, concepto, valor) " +
				"VALUES (COALESCE(@clienteid, ''), @fichatecnicoconceptoid, COALESCE(@concepto, ''), COALESCE(@valor, ''))";

			int result;
			// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
			using (TransactionScope scope = new TransactionScope())
			{
				using (var cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
				{
					DatabaseObj.Current.AddParameter(cmd, "@clienteid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.ClienteID);
					// A null FichaTecnicoConceptoID is converted to DBNull.Value because ADO.NET sends SQL
					// NULL only for that value.
					DatabaseObj.Current.AddParameter(cmd, "@fichatecnicoconceptoid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.FichaTecnicoConceptoID == null ? System.DBNull.Value : (Object)obj.FichaTecnicoConceptoID);
					// Concepto is declared with size 100 and Valor with 1073741823. These sizes describe
					// the parameters sent to the provider, not any length check done in this code.
					DatabaseObj.Current.AddParameter(cmd, "@concepto", DbType.String, 100, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.Concepto);
					DatabaseObj.Current.AddParameter(cmd, "@valor", DbType.String, 1073741823, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.Valor);

					result = DatabaseObj.Current.ExecuteNonQuery(cmd);
				}
				// The new key is taken as the identity the insert generated and
				// is written onto obj. That lets the caller pass the object straight to Update, or
				// build a key for Get or Delete.
				result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, @"SELECT @@IDENTITY"));
				scope.Complete();
			}
			obj.ClienteFichaTecnicoID = result;
		}

		#endregion

		#region Update methods
		/// <summary>
		/// Updates the database with the updated ClienteFichaTecnicoRow object.
		/// </summary>
		/// <param name="obj">An instance of the <see cref="ClienteFichaTecnicoRow"/> class to update.</param>
		/// <exception cref="DBConcurrencyException">Thrown when the row doesn't exist or the data has changed since retrieval.</exception>
		public static void Update(ClienteFichaTecnicoRow obj)
		{
			// All non-key columns are overwritten from obj. The WHERE clause matches only the
			// primary key, which itself never changes.
			const string SQL =
				@"UPDATE ClienteFichaTecnico SET " +
				"clienteid = COALESCE(@clienteid,'0'), " +
				"fichatecnicoconceptoid = @fichatecnicoconceptoid, " +
				"concepto = COALESCE(@concepto,''), " +
				"valor = COALESCE(@valor,'') " +
				"WHERE clientefichatecnicoid = @clientefichatecnicoid";

			using (var cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				DatabaseObj.Current.AddParameter(cmd, "@clientefichatecnicoid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.ClienteFichaTecnicoID);
				DatabaseObj.Current.AddParameter(cmd, "@clienteid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.ClienteID);
				DatabaseObj.Current.AddParameter(cmd, "@fichatecnicoconceptoid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.FichaTecnicoConceptoID == null ? System.DBNull.Value : (Object)obj.FichaTecnicoConceptoID);
				DatabaseObj.Current.AddParameter(cmd, "@concepto", DbType.String, 100, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.Concepto);
				DatabaseObj.Current.AddParameter(cmd, "@valor", DbType.String, 1073741823, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.Valor);
				// Any affected-row count other than 1, such as 0 when the key no longer exists,
				// throws DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
		#endregion

		#region Delete methods
		/// <summary>
		/// Deletes a ClienteFichaTecnicoRow from the database.
		/// </summary>
		/// <param name="objKey">A <see cref="ClienteFichaTecnicoRowKey"/> class representing the primary key of a ClienteFichaTecnico.</param>
		/// <exception cref="DBConcurrencyException">Thrown when the row doesn't exist or the data has changed since retrieval.</exception>
		public static void Delete(ClienteFichaTecnicoRowKey objKey)
		{
			const string SQL =
				@"DELETE FROM ClienteFichaTecnico WHERE clientefichatecnicoid = @clientefichatecnicoid";

			using (var cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				DatabaseObj.Current.AddInParameter(cmd, "@clientefichatecnicoid", DbType.Int32, objKey.ClienteFichaTecnicoID);
				// Deleting a missing or already deleted key affects 0 rows and throws
				// DBConcurrencyException instead of passing silently.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
		#endregion

	}
}

#pragma warning restore 1591
