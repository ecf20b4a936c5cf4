/*
 * Reads, lists, inserts, updates and deletes Departamento rows through the shared
 * DatabaseObj.Current object, disposing each command and reader before returning. Get and GetList
 * map columns through Read, and Update and Delete treat any affected-row count other than one as a
 * concurrency failure.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Transactions;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	// ADO.NET helper class for table Departamento
	internal class DepartamentoRowDAL
	{

		/// <summary>
		/// Maps columns by position, so the SELECT must list departamentoID, nombre and foto in
		/// that order. A NULL photo becomes a null array.
		/// </summary>
		public static void Read( DepartamentoRow obj, IDataRecord dr )
		{
			obj.DepartamentoID = dr.GetInt32(0);
			obj.Nombre = dr.GetString(1);
            if (!dr.IsDBNull(2))
            {
                obj.Foto = (byte[])dr[2];
            }
            else
            {
                obj.Foto = null;
            }
		}

		/// <summary>
		/// Fills the caller's object in place and throws ArgumentException when no row has the key.
		/// </summary>
		public static void Get( DepartamentoRowKey objKey, DepartamentoRow obj )
		{
			string sql = @"SELECT departamentoID, nombre, foto
                            FROM Departamento
                            WHERE departamentoID = @departamentoID";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sql ) )
			{
				DatabaseObj.Current.AddInParameter( cmd, "@departamentoid", DbType.Int32, objKey.DepartamentoID );

				using ( IDataReader reader = DatabaseObj.Current.ExecuteReader( cmd ) )
				{
					if ( reader.Read() == true )
					{
						Read( obj, reader );
					}
					else
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Appends without clearing, so reusing a filled list duplicates every department.
		/// </summary>
		public static void GetList( IList collection )
		{
			string sql = @"SELECT departamentoID, nombre, foto
                            FROM Departamento";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sql ) )
			{
				using ( IDataReader reader = DatabaseObj.Current.ExecuteReader( cmd ) )
				{
					while ( reader.Read() == true )
					{
						DepartamentoRow obj = new DepartamentoRow();
						Read( obj, reader );
						collection.Add( obj );
					}
				}
			}
		}

		public static void Insert( DepartamentoRow obj )
		{
			string sql = @"INSERT INTO Departamento (nombre, foto)
                            VALUES (COALESCE(@nombre, ''), @foto)";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sql ) )
			{
				// COALESCE stores a null Nombre as an empty string, and a null Foto is sent as
				// DBNull.
				DatabaseObj.Current.AddParameter( cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre );
                DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Foto != null ? (object)obj.Foto : DBNull.Value);
				int result;
				int id;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery( cmd );

					// Mas tarde si procede trataremos el auto-generado
					id = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar( System.Data.CommandType.Text, "SELECT @@IDENTITY" ));
					scope.Complete();
				}
				obj.DepartamentoID = id;
			}
		}

		public static void Update( DepartamentoRow obj )
		{
			// Here a null Nombre is stored as an empty string, as in Insert, and a null Foto
			// overwrites the stored photo with NULL, so obj must still hold the photo to keep it.
			string sql = @"UPDATE Departamento SET nombre = COALESCE(@nombre,''), foto = @foto WHERE departamentoid = @departamentoid";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sql ) )
			{
				DatabaseObj.Current.AddParameter( cmd, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.DepartamentoID );
				DatabaseObj.Current.AddParameter( cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre );
                DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Foto != null ? (object)obj.Foto : DBNull.Value);
				int result = DatabaseObj.Current.ExecuteNonQuery( cmd );
				// Zero rows, as when the department was deleted meanwhile, raises
				// DBConcurrencyException.
				if ( result != 1 )
				{
					throw new DBConcurrencyException();
				}
			}
		}

		public static void Delete( DepartamentoRowKey objKey )
		{
			string sql = @"DELETE FROM Departamento WHERE departamentoid = @departamentoid";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sql ) )
			{
				DatabaseObj.Current.AddInParameter( cmd, "@departamentoid", DbType.Int32, objKey.DepartamentoID );
				int result = DatabaseObj.Current.ExecuteNonQuery( cmd );
				// A key with no row affects zero rows and also raises DBConcurrencyException.
				if ( result != 1 )
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
