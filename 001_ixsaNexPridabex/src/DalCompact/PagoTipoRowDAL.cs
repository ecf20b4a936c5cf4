/*
 * Loads, lists, adds, changes and deletes PagoTipo rows, each holding only a key and a name,
 * through the shared DatabaseObj.Current object. Get and GetList share Read, so the order of the
 * two columns in their SELECTs must stay in step with its ordinals. Insert stores the new key back
 * on the object, and Update and Delete then use that key to find the row.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{

	/// <summary>
	/// Data access for the 'PagoTipoRow' entity.
	/// </summary>
	internal class PagoTipoRowDAL
	{

		/// <summary>
		/// Reads a data record from the given IDataRecord (or a class derived
		/// from it) into an PagoTipoRow object.
		/// </summary>
		/// <param name="obj">The destination object</param>
		/// <param name="dr">The data record</param>
		public static void Read(PagoTipoRow obj, IDataRecord dr)
		{
			// Ordinal 0 is pagoTipoID and ordinal 1 is nombre, as in both SELECT lists; nombre is
			// read without a null check, so a NULL name would make GetString throw.
			obj.PagoTipoID = dr.GetInt32        (   0    );
			obj.Nombre = dr.GetString        (   1    );
		}
		
		/// <summary>
		/// Reads data from the database for an PagoTipoRow in a 
		/// DataReader and loads it into an PagoTipoRow object.
		/// </summary>
		/// <param name="objKey">The object key</param>
		/// <param name="obj">The destination object</param>
		public static void Get(PagoTipoRowKey objKey, PagoTipoRow obj)
		{
			const string selectQuery = 
			    "SELECT " +
			    "pagoTipoID, " +
			    "nombre " +
			    "FROM " +
			    "PagoTipo " +
			    "WHERE " +
			    "pagoTipoID = @pagoTipoID"
			    ;
            	
			using (DbCommand cmdGet = DatabaseObj.Current.GetSqlStringCommand(selectQuery))
			{
				DatabaseObj.Current.AddInParameter(cmdGet, "@pagotipoid", DbType.Int32 , objKey.PagoTipoID  );
				using(IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdGet))
				{
					if (dataReader.Read())
					{
						Read(obj, dataReader);
					}
					else
					{
						// If no row matches the key, ArgumentException is raised and obj is left
						// untouched.
						throw new ArgumentException();
					}
				}
			}
		}
		
		/// <summary>
		/// Reads data from the database for all PagoTipoRow objects
		/// and appends them to the given collection.
		/// </summary>
		/// <param name="collection">The collection object</param>
		public static void GetList(IList collection)
		{
			const string selectQuery = 
			    "SELECT " +
			    "pagoTipoID, " +
			    "nombre " +
			    "FROM " +
			    "PagoTipo"
			    ;
            	
			using (DbCommand cmdGet = DatabaseObj.Current.GetSqlStringCommand(selectQuery))
			using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdGet))
			{
				while (dataReader.Read())
				{
					PagoTipoRow obj = new PagoTipoRow();
					Read(obj, dataReader);
					// Rows are appended to whatever the collection already holds, and nothing is
					// cleared first.
					collection.Add(obj);
				}
			}
		}
		
		/// <summary>
		/// Inserts a record into the database based on the object
		/// specified.	
		/// </summary>
		/// <param name="obj">The PagoTipoRow object to insert</param>
		public static void Insert(PagoTipoRow obj)
		{			
			// A NULL name is stored as an empty string, which keeps the column non-null for Read.
			const string insertQuery = 
			    "INSERT INTO PagoTipo (" +
	            "nombre" +
			    ") VALUES (" +
	            "COALESCE(@nombre, '')" +
			    ")"
			    ;

			using (DbCommand cmdInsert = DatabaseObj.Current.GetSqlStringCommand(insertQuery))
			{

				// The name parameter is sized to 50 characters.
				DatabaseObj.Current.AddParameter(cmdInsert,"@nombre", DbType.String , 50, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Nombre );

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery(cmdInsert);
					// The new key is the identity the insert generated.
					var identResult = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
					result = identResult;
					scope.Complete();
				}
				// With its key set, the object can go straight to Update, whose WHERE clause matches
				// on PagoTipoID.
				obj.PagoTipoID = result;
			}
		}

		/// <summary>
		/// Updates a record in the database based on the object
		/// specified.
		/// </summary>
		/// <param name="obj">The PagoTipoRow object to update</param>
		public static void Update(PagoTipoRow obj)
		{
 			const string updateQuery = 
			    "UPDATE PagoTipo SET " +
	            "nombre = COALESCE(@nombre,'') " +
			    "WHERE " +
			    "pagotipoid = @pagotipoid"
			    ;
            	
			using (DbCommand cmdUpdate = DatabaseObj.Current.GetSqlStringCommand(updateQuery))
			{
				DatabaseObj.Current.AddParameter(cmdUpdate,"@pagotipoid", DbType.Int32 , 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.PagoTipoID );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@nombre", DbType.String , 50, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Nombre );

				// Exactly one row must change; zero rows means the key was not found and raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmdUpdate) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		/// <summary>
		/// Deletes a record from the database based on the primary
		/// key of the given PagoTipoRow object.
		/// </summary>
		/// <param name="objKey">The object key</param>
		public static void Delete(PagoTipoRowKey objKey)
		{
 			const string deleteQuery = 
			    "DELETE FROM PagoTipo " +
			    "WHERE " +
			    "pagotipoid = @pagotipoid"
			    ;
            	
			using (DbCommand cmdDelete = DatabaseObj.Current.GetSqlStringCommand(deleteQuery))
			{
				DatabaseObj.Current.AddInParameter(cmdDelete, "@pagotipoid", DbType.Int32 , objKey.PagoTipoID  );

				// A key with no row, such as one already deleted, raises DBConcurrencyException
				// rather than passing silently.
				if (DatabaseObj.Current.ExecuteNonQuery(cmdDelete) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
