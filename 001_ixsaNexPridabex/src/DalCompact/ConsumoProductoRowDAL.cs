/*
 * Reads and writes ConsumoProducto rows, each holding an employee GUID, a timestamp, a 64-bit
 * product ID and a quantity. Read turns a reader row into a ConsumoProductoRow by column position,
 * and Get and GetList feed it from SELECTs with the matching column order. Insert adds the row and
 * takes the identity it generated as the new key. Update and Delete both require exactly one
 * affected row and throw DBConcurrencyException otherwise.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Transactions;

using Microsoft.Practices.EnterpriseLibrary.Data;

using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class ConsumoProductoRowDAL
	{
		/// <summary>
		/// None of the five columns is checked for NULL, so a NULL anywhere makes the typed getter
		/// throw. Ordinal 3 is read with GetInt64, matching the Int64 parameters used when writing.
		/// </summary>
		public static void Read( ConsumoProductoRow obj, IDataRecord dr )
		{
			obj.ConsumoProductoID = dr.GetInt32( 0 );
			obj.EmpleadoID = dr.GetGuid( 1 );
			obj.FechaHora = dr.GetDateTime( 2 );
			obj.ProductoID = dr.GetInt64( 3 );
			obj.Cantidad = dr.GetInt32( 4 );
		}

		/// <summary>
		/// Fills obj in place, and throws ArgumentException when no row has the key.
		/// </summary>
		public static void Get( ConsumoProductoRowKey objKey, ConsumoProductoRow obj )
		{
			const string sqlSelect = "SELECT consumoProductoID, empleadoID, fechaHora, productoID, cantidad FROM ConsumoProducto WHERE consumoProductoID = @consumoProductoID";

			using( DbCommand cmdSelect = DatabaseObj.Current.GetSqlStringCommand( sqlSelect ) )
			{
				DatabaseObj.Current.AddInParameter( cmdSelect, "@consumoproductoid", DbType.Int32, objKey.ConsumoProductoID );
				
				using( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmdSelect ) )
				{
					if( dr.Read() )
						Read( obj, dr );
					else
						throw( new ArgumentException() );
				}
			}
		}

		/// <summary>
		/// Appends to the caller's list without clearing it, in whatever order the engine returns
		/// the rows.
		/// </summary>
		public static void GetList( IList collection )
		{
			const string sqlGetList = "SELECT consumoProductoID, empleadoID, fechaHora, productoID, cantidad FROM ConsumoProducto";

			using( DbCommand cmdGetList = DatabaseObj.Current.GetSqlStringCommand( sqlGetList ) )
			using( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmdGetList ) )
				while( dr.Read() )
				{
					ConsumoProductoRow obj = new ConsumoProductoRow();
					Read( obj, dr );
					collection.Add( obj ); 
				}
		}

		public static void Insert( ConsumoProductoRow obj )
		{
			// All four fields are value types on the object, so each parameter always carries a
			// value and the COALESCE fallbacks do not apply. The key column is left for the
			// database to assign.
			const string sqlInsert = "INSERT INTO ConsumoProducto (empleadoid, fechahora, productoid, cantidad) VALUES (COALESCE(@empleadoid, ''), COALESCE(@fechahora, ''), COALESCE(@productoid, '0'), COALESCE(@cantidad, '0'))";

			using( DbCommand cmdInsert = DatabaseObj.Current.GetSqlStringCommand( sqlInsert ) )
			{
				// The GUID and DateTime parameters carry no size or precision. The Int64 parameter
				// uses precision 19, the digit count of Int64.MaxValue (9223372036854775807).
				DatabaseObj.Current.AddParameter( cmdInsert, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.EmpleadoID );
				DatabaseObj.Current.AddParameter( cmdInsert, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.FechaHora );
				DatabaseObj.Current.AddParameter( cmdInsert, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, "", DataRowVersion.Current, obj.ProductoID );
				DatabaseObj.Current.AddParameter( cmdInsert, "@cantidad", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.Cantidad );
				int ret;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					ret = DatabaseObj.Current.ExecuteNonQuery( cmdInsert);
					// After the insert, the identity it generated becomes the object's key.
					ret = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));			obj.ConsumoProductoID = ret;
					scope.Complete();
				}
			}
		}

		/// <summary>
		/// Rewrites all four data columns of the row keyed by obj.ConsumoProductoID.
		/// </summary>
		public static void Update( ConsumoProductoRow obj )
		{
			const string sqlUpdate = "UPDATE ConsumoProducto SET empleadoid = COALESCE(@empleadoid,'0'), fechahora = COALESCE(@fechahora,''), productoid = COALESCE(@productoid,''), cantidad = COALESCE(@cantidad,'0') WHERE consumoproductoid = @consumoproductoid";

			using( DbCommand cmdUpdate = DatabaseObj.Current.GetSqlStringCommand( sqlUpdate ) )
			{
				DatabaseObj.Current.AddParameter( cmdUpdate, "@consumoproductoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.ConsumoProductoID );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.EmpleadoID );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.FechaHora );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, "", DataRowVersion.Current, obj.ProductoID );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@cantidad", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.Cantidad );
				// Zero affected rows, which means a missing key, ends in DBConcurrencyException,
				// as does any count other than one.
				if( DatabaseObj.Current.ExecuteNonQuery( cmdUpdate ) != 1 )
					throw new System.Data.DBConcurrencyException();
			}
		}

		public static void Delete( ConsumoProductoRowKey objKey )
		{
			const string sqlDelete = "DELETE FROM ConsumoProducto WHERE consumoproductoid = @consumoproductoid";
			using( DbCommand cmdDelete = DatabaseObj.Current.GetSqlStringCommand( sqlDelete ) )
			{
				DatabaseObj.Current.AddInParameter( cmdDelete, "@consumoproductoid", DbType.Int32, objKey.ConsumoProductoID );
				// A key that matches no row raises DBConcurrencyException, where
				// TicketPagoRowDAL.Delete completes without error.
				if( DatabaseObj.Current.ExecuteNonQuery( cmdDelete ) != 1 )
					throw new System.Data.DBConcurrencyException();
			}
		}
	}
}
