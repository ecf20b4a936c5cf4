/*
 * Stores and loads movements of a customer's balance, each with a customer GUID, a timestamp, an
 * amount, a Concepto string and an optional ticket reference. Get and GetList run SELECTs whose
 * column order matches the ordinals Read uses, and fill ClienteSaldoMovimientoRow objects from
 * them. Insert adds the row and sets the object's key to the identity it generated.
 * Update and Delete demand exactly one affected row. Only the ticket reference is
 * treated as nullable, both when reading and when writing.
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
	internal class ClienteSaldoMovimientoRowDAL
	{
		/// <summary>
		/// Only ordinal 5 is checked for NULL. A row whose ticketID is NULL gives obj.TicketID ==
		/// null, and a row holding 15 gives 15. Concepto is read with GetString without a check, so
		/// a NULL there throws.
		/// </summary>
		public static void Read( ClienteSaldoMovimientoRow obj, IDataRecord dr )
		{
			obj.ClienteSaldoMovimientoID = dr.GetInt32( 0 );
			obj.ClienteID = dr.GetGuid( 1 );
			obj.FechaHora = dr.GetDateTime( 2 );
			obj.Importe = dr.GetDecimal( 3 );
			obj.Concepto = dr.GetString( 4 );
			obj.TicketID = !dr.IsDBNull( 5 )? (int?)dr.GetInt32( 5 ): null;
		}

		/// <summary>
		/// Fills obj in place, and throws ArgumentException when no row has the key.
		/// </summary>
		public static void Get( ClienteSaldoMovimientoRowKey objKey, ClienteSaldoMovimientoRow obj )
		{
			const string sqlSelect = "SELECT clienteSaldoMovimientoID, clienteID, fechaHora, importe, concepto, ticketID FROM ClienteSaldoMovimiento WHERE clienteSaldoMovimientoID = @clienteSaldoMovimientoID";

			using( DbCommand cmdSelect = DatabaseObj.Current.GetSqlStringCommand( sqlSelect ) )
			{
				DatabaseObj.Current.AddInParameter( cmdSelect, "@clientesaldomovimientoid", DbType.Int32, objKey.ClienteSaldoMovimientoID );
				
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
		/// Appends one object per row to collection without clearing it, so an empty table adds
		/// nothing.
		/// </summary>
		public static void GetList( IList collection )
		{
			const string sqlGetList = "SELECT clienteSaldoMovimientoID, clienteID, fechaHora, importe, concepto, ticketID FROM ClienteSaldoMovimiento";

			using( DbCommand cmdGetList = DatabaseObj.Current.GetSqlStringCommand( sqlGetList ) )
			using( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmdGetList ) )
				while( dr.Read() )
				{
					ClienteSaldoMovimientoRow obj = new ClienteSaldoMovimientoRow();
					Read( obj, dr );
					collection.Add( obj ); 
				}
		}

		public static void Insert( ClienteSaldoMovimientoRow obj )
		{
			// ticketID is the one column passed without COALESCE. A null TicketID is sent as
			// DBNull, stored as NULL, and mapped back to null by Read.
			const string sqlInsert = "INSERT INTO ClienteSaldoMovimiento (clienteid, fechahora, importe, concepto, ticketID) VALUES (COALESCE(@clienteid, ''), COALESCE(@fechahora, ''), COALESCE(@importe, '0'), COALESCE(@concepto, ''), @ticketid)";

			using( DbCommand cmdInsert = DatabaseObj.Current.GetSqlStringCommand( sqlInsert ) )
			{
				DatabaseObj.Current.AddParameter( cmdInsert, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.ClienteID );
				DatabaseObj.Current.AddParameter( cmdInsert, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.FechaHora );
				// Importe is sent as Currency with precision 19 and scale 4, like the amounts in
				// TicketPagoRowDAL.
				DatabaseObj.Current.AddParameter( cmdInsert, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current, obj.Importe );
				DatabaseObj.Current.AddParameter( cmdInsert, "@concepto", DbType.String, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current, obj.Concepto );
				DatabaseObj.Current.AddParameter( cmdInsert, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, 38, 0, "", DataRowVersion.Current,(obj.TicketID==null)?DBNull.Value:(object)obj.TicketID );
				int ret;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					// The row count from the insert is discarded, and ret is reused for the key.
					ret = DatabaseObj.Current.ExecuteNonQuery( cmdInsert);
					// The new key is the identity the insert generated, and it is
					// assigned back into obj.
					ret = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));			obj.ClienteSaldoMovimientoID = ret;
					scope.Complete();
				}
			}
		}

		/// <summary>
		/// Writes all five data columns for the row keyed by obj.ClienteSaldoMovimientoID. A null
		/// TicketID clears the ticket link on the stored row.
		/// </summary>
		public static void Update( ClienteSaldoMovimientoRow obj )
		{
			const string sqlUpdate = "UPDATE ClienteSaldoMovimiento SET clienteid = COALESCE(@clienteid,'0'), fechahora = COALESCE(@fechahora,''), importe = COALESCE(@importe,''), concepto = COALESCE(@concepto, ''), ticketid = @ticketid WHERE clientesaldomovimientoid = @clientesaldomovimientoid";

			using( DbCommand cmdUpdate = DatabaseObj.Current.GetSqlStringCommand( sqlUpdate ) )
			{
				DatabaseObj.Current.AddParameter( cmdUpdate, "@clientesaldomovimientoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.ClienteSaldoMovimientoID );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.ClienteID );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.FechaHora );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current, obj.Importe );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@concepto", DbType.String, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current, obj.Concepto );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, 38, 0, "", DataRowVersion.Current,(obj.TicketID==null)?DBNull.Value:(object)obj.TicketID );
				// Both zero affected rows (a missing key) and more than one end in
				// DBConcurrencyException.
				if( DatabaseObj.Current.ExecuteNonQuery( cmdUpdate ) != 1 )
					throw new System.Data.DBConcurrencyException();
			}
		}

		/// <summary>
		/// Removes a single movement by key.
		/// </summary>
		public static void Delete( ClienteSaldoMovimientoRowKey objKey )
		{
			const string sqlDelete = "DELETE FROM ClienteSaldoMovimiento WHERE clientesaldomovimientoid = @clientesaldomovimientoid";
			using( DbCommand cmdDelete = DatabaseObj.Current.GetSqlStringCommand( sqlDelete ) )
			{
				DatabaseObj.Current.AddInParameter( cmdDelete, "@clientesaldomovimientoid", DbType.Int32, objKey.ClienteSaldoMovimientoID );
				// A key with no matching row raises DBConcurrencyException instead of completing
				// without error.
				if( DatabaseObj.Current.ExecuteNonQuery( cmdDelete ) != 1 )
					throw new System.Data.DBConcurrencyException();
			}
		}
	}
}
