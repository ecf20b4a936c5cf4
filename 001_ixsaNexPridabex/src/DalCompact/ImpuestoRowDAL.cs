/*
 * Reads and writes Impuesto rows through the shared DatabaseObj.Current object; each row is a
 * named tax with a VAT percentage (porcIVA) and a surcharge percentage (porcRE). Get and GetList
 * map each reader row by position with Read. Insert, Update and Delete send parameterized SQL and
 * check how many rows they touched. Insert stores the generated ImpuestoID back on the object so
 * that later Update or Delete calls can find the row.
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
	/// Data access for the 'ImpuestoRow' entity.
	/// </summary>
	internal class ImpuestoRowDAL
	{

		/// <summary>
		/// Reads a data record from the given IDataRecord (or a class derived
		/// from it) into an ImpuestoRow object.
		/// </summary>
		/// <param name="obj">The destination object</param>
		/// <param name="dr">The data record</param>
		public static void Read(ImpuestoRow obj, IDataRecord dr)
		{
			// Ordinals 0 to 3 mirror the SELECT lists in Get and GetList; none of these columns is
			// null-checked, so a NULL in any of them makes the typed getter throw.
			obj.ImpuestoID = dr.GetInt32        (   0    );
			obj.Nombre = dr.GetString        (   1    );
			// The percentages are read as double, matching the DbType.Double parameters that
			// Insert and Update send for porciva and porcre.
			obj.PorcIVA = dr.GetDouble       (   2    );
			obj.PorcRE = dr.GetDouble       (   3    );
		}
		
		/// <summary>
		/// Reads data from the database for an ImpuestoRow in a 
		/// DataReader and loads it into an ImpuestoRow object.
		/// </summary>
		/// <param name="objKey">The object key</param>
		/// <param name="obj">The destination object</param>
		public static void Get(ImpuestoRowKey objKey, ImpuestoRow obj)
		{
			const string selectQuery = 
			    "SELECT " +
			    "impuestoID, " +
			    "nombre, " +
			    "porcIVA, " +
			    "porcRE " +
			    "FROM " +
			    "Impuesto " +
			    "WHERE " +
			    "impuestoID = @impuestoID"
			    ;
            	
			using (DbCommand cmdGet = DatabaseObj.Current.GetSqlStringCommand(selectQuery))
			{
				DatabaseObj.Current.AddInParameter(cmdGet, "@impuestoid", DbType.Int32 , objKey.ImpuestoID  );
				using(IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdGet))
				{
					if (dataReader.Read())
					{
						Read(obj, dataReader);
					}
					else
					{
						// If no tax has the given key, ArgumentException is raised and obj is left
						// as it was.
						throw new ArgumentException();
					}
				}
			}
		}
		
		/// <summary>
		/// Reads data from the database for all ImpuestoRow objects
		/// and appends them to the given collection.
		/// </summary>
		/// <param name="collection">The collection object</param>
		public static void GetList(IList collection)
		{
			const string selectQuery = 
			    "SELECT " +
			    "impuestoID, " +
			    "nombre, " +
			    "porcIVA, " +
			    "porcRE " +
			    "FROM " +
			    "Impuesto"
			    ;
            	
			using (DbCommand cmdGet = DatabaseObj.Current.GetSqlStringCommand(selectQuery))
			using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdGet))
			{
				// Each row yields a new ImpuestoRow that is appended to the caller's collection,
				// so an empty table adds nothing.
				while (dataReader.Read())
				{
					ImpuestoRow obj = new ImpuestoRow();
					Read(obj, dataReader);
					collection.Add(obj);
				}
			}
		}
		
		/// <summary>
		/// Inserts a record into the database based on the object
		/// specified.	
		/// </summary>
		/// <param name="obj">The ImpuestoRow object to insert</param>
		public static void Insert(ImpuestoRow obj)
		{			
			// A NULL name becomes an empty string, so Read can take nombre without a null check.
			const string insertQuery = 
			    "INSERT INTO Impuesto (" +
	            "nombre, " +
	            "porciva, " +
	            "porcre" +
			    ") VALUES (" +
	            "COALESCE(@nombre, ''), " +
	            "COALESCE(@porciva, '0'), " +
	            "COALESCE(@porcre, '0')" +
			    ")"
			    ;

			using (DbCommand cmdInsert = DatabaseObj.Current.GetSqlStringCommand(insertQuery))
			{

				DatabaseObj.Current.AddParameter(cmdInsert,"@nombre", DbType.String , 50, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Nombre );
				// Both percentage parameters carry precision 38 and scale 0, here and in Update.
				DatabaseObj.Current.AddParameter(cmdInsert,"@porciva", DbType.Double , 0, ParameterDirection.Input, true, ((byte)(38)), ((byte)(0)), null, DataRowVersion.Current, obj.PorcIVA );
				DatabaseObj.Current.AddParameter(cmdInsert,"@porcre", DbType.Double , 0, ParameterDirection.Input, true, ((byte)(38)), ((byte)(0)), null, DataRowVersion.Current, obj.PorcRE );

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery(cmdInsert);
					var identResult = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
					result = identResult;
					scope.Complete();
				}
				// Writing the key back lets this object be used with Update, whose WHERE clause
				// matches on ImpuestoID.
				obj.ImpuestoID = result;
			}
		}

		/// <summary>
		/// Updates a record in the database based on the object
		/// specified.
		/// </summary>
		/// <param name="obj">The ImpuestoRow object to update</param>
		public static void Update(ImpuestoRow obj)
		{
 			const string updateQuery = 
			    "UPDATE Impuesto SET " +
	            "nombre = COALESCE(@nombre,''), " +
	            "porciva = COALESCE(@porciva,''), " +
	            "porcre = COALESCE(@porcre,'0') " +
			    "WHERE " +
			    "impuestoid = @impuestoid"
			    ;
            	
			using (DbCommand cmdUpdate = DatabaseObj.Current.GetSqlStringCommand(updateQuery))
			{
				// ImpuestoID only selects the row; the other three columns are all overwritten
				// from the object.
				DatabaseObj.Current.AddParameter(cmdUpdate,"@impuestoid", DbType.Int32 , 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.ImpuestoID );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@nombre", DbType.String , 50, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Nombre );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@porciva", DbType.Double , 0, ParameterDirection.Input, true, ((byte)(38)), ((byte)(0)), null, DataRowVersion.Current, obj.PorcIVA );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@porcre", DbType.Double , 0, ParameterDirection.Input, true, ((byte)(38)), ((byte)(0)), null, DataRowVersion.Current, obj.PorcRE );

				// Any count other than one affected row, such as zero when the tax was deleted in
				// the meantime, raises DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmdUpdate) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		/// <summary>
		/// Deletes a record from the database based on the primary
		/// key of the given ImpuestoRow object.
		/// </summary>
		/// <param name="objKey">The object key</param>
		public static void Delete(ImpuestoRowKey objKey)
		{
 			const string deleteQuery = 
			    "DELETE FROM Impuesto " +
			    "WHERE " +
			    "impuestoid = @impuestoid"
			    ;
            	
			using (DbCommand cmdDelete = DatabaseObj.Current.GetSqlStringCommand(deleteQuery))
			{
				DatabaseObj.Current.AddInParameter(cmdDelete, "@impuestoid", DbType.Int32 , objKey.ImpuestoID  );

				// Deleting a key that matches no row raises DBConcurrencyException, so deleting
				// the same tax twice fails on the second call.
				if (DatabaseObj.Current.ExecuteNonQuery(cmdDelete) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
