/*
 * Maps rows of the Actualizacion table to ActualizacionRow objects and back; each row pairs a
 * client version, an optional client file and dates with a server version. Every method goes
 * through the shared DatabaseObj.Current object. Get and GetList run a SELECT and pass each row to
 * Read, which depends on the column order of those SELECTs. Insert, Update and Delete send
 * parameterized statements. Insert writes the new key back into the object, so an object must be
 * inserted before Update can address its row by ActualizacionID.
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
	/// Data access for the 'ActualizacionRow' entity.
	/// </summary>
	internal class ActualizacionRowDAL
	{

		/// <summary>
		/// Reads a data record from the given IDataRecord (or a class derived
		/// from it) into an ActualizacionRow object.
		/// </summary>
		/// <param name="obj">The destination object</param>
		/// <param name="dr">The data record</param>
		public static void Read(ActualizacionRow obj, IDataRecord dr)
		{
			// Ordinals 0 to 5 follow the column order of the SELECT lists in Get and GetList, so
			// adding or reordering a column there means changing every index here.
			obj.ActualizacionID = dr.GetInt32        (   0    );
			// versionCliente and versionServidor are read without a null check, so a NULL in
			// either makes GetString throw; Insert and Update keep both non-null through COALESCE.
			obj.VersionCliente = dr.GetString        (   1    );
			// The file column is nullable: a database NULL becomes a null array, not an empty one,
			// and a present value is taken by casting the raw field to byte[].
			if (!dr.IsDBNull(   2    )) obj.ArchivoCliente = (byte[]) dr[   2    ];
			else obj.ArchivoCliente = null;
			// Both dates may be NULL in the table and map to null when absent, so FechaCliente and
			// FechaServidor must accept null.
			if (!dr.IsDBNull(   3    )) obj.FechaCliente = dr.GetDateTime     (   3    );
			else obj.FechaCliente = null;
			obj.VersionServidor = dr.GetString        (   4    );
			if (!dr.IsDBNull(   5    )) obj.FechaServidor = dr.GetDateTime     (   5    );
			else obj.FechaServidor = null;
		}
		
		/// <summary>
		/// Reads data from the database for an ActualizacionRow in a 
		/// DataReader and loads it into an ActualizacionRow object.
		/// </summary>
		/// <param name="objKey">The object key</param>
		/// <param name="obj">The destination object</param>
		public static void Get(ActualizacionRowKey objKey, ActualizacionRow obj)
		{
			const string selectQuery = 
			    "SELECT " +
			    "actualizacionID, " +
			    "versionCliente, " +
			    "archivoCliente, " +
			    "fechaCliente, " +
			    "versionServidor, " +
			    "fechaServidor " +
			    "FROM " +
			    "Actualizacion " +
			    "WHERE " +
			    "actualizacionID = @actualizacionID"
			    ;
            	
			using (DbCommand cmdGet = DatabaseObj.Current.GetSqlStringCommand(selectQuery))
			{
				DatabaseObj.Current.AddInParameter(cmdGet, "@actualizacionid", DbType.Int32 , objKey.ActualizacionID  );
				using(IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdGet))
				{
					if (dataReader.Read())
					{
						Read(obj, dataReader);
					}
					else
					{
						// A key that matches no row is reported as ArgumentException, and obj is
						// left unchanged.
						throw new ArgumentException();
					}
				}
			}
		}
		
		/// <summary>
		/// Reads data from the database for all ActualizacionRow objects
		/// and appends them to the given collection.
		/// </summary>
		/// <param name="collection">The collection object</param>
		public static void GetList(IList collection)
		{
			const string selectQuery = 
			    "SELECT " +
			    "actualizacionID, " +
			    "versionCliente, " +
			    "archivoCliente, " +
			    "fechaCliente, " +
			    "versionServidor, " +
			    "fechaServidor " +
			    "FROM " +
			    "Actualizacion"
			    ;
            	
			using (DbCommand cmdGet = DatabaseObj.Current.GetSqlStringCommand(selectQuery))
			using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdGet))
			{
				// Each row gets its own new object, and the collection is only appended to, never
				// cleared, so an empty table leaves it as it was.
				while (dataReader.Read())
				{
					ActualizacionRow obj = new ActualizacionRow();
					Read(obj, dataReader);
					collection.Add(obj);
				}
			}
		}
		
		/// <summary>
		/// Inserts a record into the database based on the object
		/// specified.	
		/// </summary>
		/// <param name="obj">The ActualizacionRow object to insert</param>
		public static void Insert(ActualizacionRow obj)
		{			
			// COALESCE turns a NULL version into an empty string, so the version columns never
			// hold NULL, which Read relies on; the file and both dates are inserted as given, NULL
			// included.
			const string insertQuery = 
			    "INSERT INTO Actualizacion (" +
	            "versioncliente, " +
	            "archivocliente, " +
	            "fechacliente, " +
	            "versionservidor, " +
	            "fechaservidor" +
			    ") VALUES (" +
	            "COALESCE(@versioncliente, ''), " +
	            "@archivocliente, " +
	            "@fechacliente, " +
	            "COALESCE(@versionservidor, ''), " +
	            "@fechaservidor" +
			    ")"
			    ;

			using (DbCommand cmdInsert = DatabaseObj.Current.GetSqlStringCommand(insertQuery))
			{

				DatabaseObj.Current.AddParameter(cmdInsert,"@versioncliente", DbType.String , 25, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.VersionCliente );
				// The file parameter is sized 1024 * 180 = 184320 bytes, and a null array is sent as
				// DBNull.Value so the column stores NULL.
				DatabaseObj.Current.AddParameter(cmdInsert,"@archivocliente", DbType.Binary , 1024 * 180, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, (object)obj.ArchivoCliente ?? DBNull.Value );
				// A null date is replaced by DBNull.Value; the object cast gives both sides of ?? a
				// common type.
				DatabaseObj.Current.AddParameter(cmdInsert,"@fechacliente", DbType.DateTime , 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.FechaCliente ?? (object)DBNull.Value  );
				DatabaseObj.Current.AddParameter(cmdInsert,"@versionservidor", DbType.String , 25, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.VersionServidor );
				DatabaseObj.Current.AddParameter(cmdInsert,"@fechaservidor", DbType.DateTime , 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.FechaServidor ?? (object)DBNull.Value  );

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery(cmdInsert);
					// The key of the new row is read back as the identity this insert generated.
					var identResult = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
					result = identResult;
					scope.Complete();
				}
				// Writing the key back lets the same object be passed to Update afterwards, because
				// Update matches on ActualizacionID.
				obj.ActualizacionID = result;
			}
		}

		/// <summary>
		/// Updates a record in the database based on the object
		/// specified.
		/// </summary>
		/// <param name="obj">The ActualizacionRow object to update</param>
		public static void Update(ActualizacionRow obj)
		{
 			const string updateQuery = 
			    "UPDATE Actualizacion SET " +
	            "versioncliente = COALESCE(@versioncliente,''), " +
	            "archivocliente = @archivocliente, " +
	            "fechacliente = @fechacliente, " +
	            "versionservidor = COALESCE(@versionservidor,''), " +
	            "fechaservidor = @fechaservidor " +
			    "WHERE " +
			    "actualizacionid = @actualizacionid"
			    ;
            	
			using (DbCommand cmdUpdate = DatabaseObj.Current.GetSqlStringCommand(updateQuery))
			{
				// The key parameter only selects the row in the WHERE clause and is never written
				// to a column.
				DatabaseObj.Current.AddParameter(cmdUpdate,"@actualizacionid", DbType.Int32 , 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.ActualizacionID );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@versioncliente", DbType.String , 25, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.VersionCliente );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@archivocliente", DbType.Binary , 1024 * 180, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, (object)obj.ArchivoCliente ?? DBNull.Value );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@fechacliente", DbType.DateTime , 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.FechaCliente ?? (object)DBNull.Value  );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@versionservidor", DbType.String , 25, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.VersionServidor );
				DatabaseObj.Current.AddParameter(cmdUpdate,"@fechaservidor", DbType.DateTime , 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.FechaServidor ?? (object)DBNull.Value  );

				// Zero affected rows means no row has this key any more, for example after a
				// Delete; this is reported as DBConcurrencyException rather than passing silently.
				if (DatabaseObj.Current.ExecuteNonQuery(cmdUpdate) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		/// <summary>
		/// Deletes a record from the database based on the primary
		/// key of the given ActualizacionRow object.
		/// </summary>
		/// <param name="objKey">The object key</param>
		public static void Delete(ActualizacionRowKey objKey)
		{
 			const string deleteQuery = 
			    "DELETE FROM Actualizacion " +
			    "WHERE " +
			    "actualizacionid = @actualizacionid"
			    ;
            	
			using (DbCommand cmdDelete = DatabaseObj.Current.GetSqlStringCommand(deleteQuery))
			{
				DatabaseObj.Current.AddInParameter(cmdDelete, "@actualizacionid", DbType.Int32 , objKey.ActualizacionID  );

				// As in Update, anything other than exactly one deleted row raises
				// DBConcurrencyException, including a key that no longer exists.
				if (DatabaseObj.Current.ExecuteNonQuery(cmdDelete) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
