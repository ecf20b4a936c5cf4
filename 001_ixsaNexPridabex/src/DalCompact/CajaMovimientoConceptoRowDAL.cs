/*
 * Stores and retrieves CajaMovimientoConcepto rows through the shared DatabaseObj.Current object;
 * each row is a named cash-register movement concept with a boolean ingreso flag. Reads go through
 * Get or GetList, which run a three-column SELECT and pass each row by position to Read. Insert
 * adds a row and copies the resulting key back onto the object. Update and Delete then address the
 * row by that key and treat anything other than one affected row as a concurrency failure.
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
	/// Data access for the 'CajaMovimientoConceptoRow' entity.
	/// </summary>
	internal class CajaMovimientoConceptoRowDAL
	{

		/// <summary>
		/// Reads a data record from the given IDataRecord (or a class derived
		/// from it) into an CajaMovimientoConceptoRow object.
		/// </summary>
		/// <param name="obj">The destination object</param>
		/// <param name="dr">The data record</param>
		public static void Read(CajaMovimientoConceptoRow obj, IDataRecord dr)
		{
			// Ordinals 0, 1 and 2 follow the SELECT order cajaMovimientoConceptoID, nombre,
			// ingreso used in Get and GetList.
			obj.CajaMovimientoConceptoID = dr.GetInt32        (   0    );
			obj.Nombre = dr.GetString        (   1    );
			// ingreso is read with GetBoolean and no null check, so a NULL in that column makes
			// the read throw.
			obj.Ingreso = dr.GetBoolean       (   2    );
		}
		
		/// <summary>
		/// Reads data from the database for an CajaMovimientoConceptoRow in a 
		/// DataReader and loads it into an CajaMovimientoConceptoRow object.
		/// </summary>
		/// <param name="objKey">The object key</param>
		/// <param name="obj">The destination object</param>
		public static void Get(CajaMovimientoConceptoRowKey objKey, CajaMovimientoConceptoRow obj)
		{
			const string selectQuery = 
			    "SELECT " +
			    "cajaMovimientoConceptoID, " +
			    "nombre, " +
			    "ingreso " +
			    "FROM " +
			    "CajaMovimientoConcepto " +
			    "WHERE " +
			    "cajaMovimientoConceptoID = @cajaMovimientoConceptoID"
			    ;
            	
			using (DbCommand cmdGet = DatabaseObj.Current.GetSqlStringCommand(selectQuery))
			{
				DatabaseObj.Current.AddInParameter(cmdGet, "@cajamovimientoconceptoid", DbType.Int32 , objKey.CajaMovimientoConceptoID  );
				using(IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdGet))
				{
					if (dataReader.Read())
					{
						Read(obj, dataReader);
					}
					else
					{
						// A missing concept is reported as ArgumentException, and obj is left
						// unchanged.
						throw new ArgumentException();
					}
				}
			}
		}
		
		/// <summary>
		/// Reads data from the database for all CajaMovimientoConceptoRow objects
		/// and appends them to the given collection.
		/// </summary>
		/// <param name="collection">The collection object</param>
		public static void GetList(IList collection)
		{
			const string selectQuery = 
			    "SELECT " +
			    "cajaMovimientoConceptoID, " +
			    "nombre, " +
			    "ingreso " +
			    "FROM " +
			    "CajaMovimientoConcepto"
			    ;
            	
			using (DbCommand cmdGet = DatabaseObj.Current.GetSqlStringCommand(selectQuery))
			using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdGet))
			{
				// Each record becomes a new object appended to the collection; existing items are
				// kept, and an empty table adds none.
				while (dataReader.Read())
				{
					CajaMovimientoConceptoRow obj = new CajaMovimientoConceptoRow();
					Read(obj, dataReader);
					collection.Add(obj);
				}
			}
		}
		
		/// <summary>
		/// Inserts a record into the database based on the object
		/// specified.	
		/// </summary>
		/// <param name="obj">The CajaMovimientoConceptoRow object to insert</param>
		public static void Insert(CajaMovimientoConceptoRow obj)
		{			
			// A NULL name is replaced by an empty string before it is stored, so Read never meets
			// a NULL nombre from this path.
			const string insertQuery = 
			    "INSERT INTO CajaMovimientoConcepto (" +
	            "nombre, " +
	            "ingreso" +
			    ") VALUES (" +
	            "COALESCE(@nombre, ''), " +
	            "COALESCE(@ingreso, '')" +
			    ")"
			    ;

			using (DbCommand cmdInsert = DatabaseObj.Current.GetSqlStringCommand(insertQuery))
			{

				// Names here may be up to 100 characters, twice the 50 allowed for PagoTipo and
				// Impuesto names.
				DatabaseObj.Current.AddParameter(cmdInsert,"@nombre", DbType.String , 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Nombre );
				DatabaseObj.Current.AddParameter(cmdInsert,"@ingreso", DbType.Boolean , 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Ingreso );

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery(cmdInsert);
					// The key of the inserted row is taken as the identity this insert generated.
					var identResult = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
					result = identResult;
					scope.Complete();
				}
				// The object now carries its database key, which Update and Delete need in order to
				// find the row.
				obj.CajaMovimientoConceptoID = result;
			}
		}

		/// <summary>
		/// Updates a record in the database based on the object
		/// specified.
		/// </summary>
		/// <param name="obj">The CajaMovimientoConceptoRow object to update</param>
		public static void Update(CajaMovimientoConceptoRow obj)
		{
 			const string updateQuery = 
			    "UPDATE CajaMovimientoConcepto SET " +
	            "nombre = COALESCE(@nombre,''), " +
	            "ingreso = COALESCE(@ingreso,'') " +
			    "WHERE " +
			    "cajamovimientoconceptoid = @cajamovimientoconceptoid"
			    ;
            	
			using (DbCommand cmdUpdate = DatabaseObj.Current.GetSqlStringCommand(updateQuery))
			{
				// The key is used only in the WHERE clause, while nombre and ingreso are both
				// rewritten from the object.
				DatabaseObj.Current.AddParameter(cmdUpdate,"@cajamovimientoconceptoid", DbType.Int32 , 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.CajaMovimientoConceptoID );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@nombre", DbType.String , 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Nombre );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@ingreso", DbType.Boolean , 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Ingreso );

				// Zero affected rows, as when the concept has already been deleted, raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmdUpdate) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		/// <summary>
		/// Deletes a record from the database based on the primary
		/// key of the given CajaMovimientoConceptoRow object.
		/// </summary>
		/// <param name="objKey">The object key</param>
		public static void Delete(CajaMovimientoConceptoRowKey objKey)
		{
 			const string deleteQuery = 
			    "DELETE FROM CajaMovimientoConcepto " +
			    "WHERE " +
			    "cajamovimientoconceptoid = @cajamovimientoconceptoid"
			    ;
            	
			using (DbCommand cmdDelete = DatabaseObj.Current.GetSqlStringCommand(deleteQuery))
			{
				DatabaseObj.Current.AddInParameter(cmdDelete, "@cajamovimientoconceptoid", DbType.Int32 , objKey.CajaMovimientoConceptoID  );

				// Deleting a key that no longer exists raises DBConcurrencyException, so a
				// repeated Delete on the same concept fails.
				if (DatabaseObj.Current.ExecuteNonQuery(cmdDelete) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
