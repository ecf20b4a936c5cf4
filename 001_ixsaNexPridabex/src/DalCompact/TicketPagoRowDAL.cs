/*
 * Maps rows of the TicketPago table to TicketPagoRow objects and back, with one static method each
 * for fetch by key, fetch all, insert, update and delete. Get and GetList both pass every reader
 * row to Read, which picks fields by position, so their SELECT column lists must keep the order
 * Read expects. Insert writes the row and then reads the identity it generated back into the
 * object, while Update insists on exactly one affected row. Every call goes through
 * DatabaseObj.Current.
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
	/// <summary>
	/// All members are static and keep no state between calls, so they can be called in any order.
	/// </summary>
	internal class TicketPagoRowDAL
	{
		/// <summary>
		/// Copies the reader's current row into obj by ordinal, 0 to 7, in the order of the SELECT
		/// lists in Get and GetList. Ordinals 4 to 7 are checked for NULL and become null on the
		/// object. Ordinals 0 to 3 are read directly, so a NULL in any of them makes the typed
		/// getter throw.
		/// </summary>
		public static void Read( TicketPagoRow obj, IDataRecord dr )
		{
			obj.TicketPagoID = dr.GetInt32( 0 );
			obj.TicketID = dr.GetInt32( 1 );
			obj.PagoTipoID = dr.GetInt32( 2 );
			obj.Importe = dr.GetDecimal( 3 );
			obj.Cambio = dr.IsDBNull( 4 )? null: (decimal?)dr.GetDecimal( 4 );
			obj.Dato1 = dr.IsDBNull( 5 )? null: dr.GetString( 5 );
			obj.Dato2 = dr.IsDBNull( 6 )? null: dr.GetString( 6 );
			obj.FactorConversion = dr.IsDBNull( 7 )? null: (decimal?)dr.GetDecimal( 7 );
		}

		/// <summary>
		/// Fills the caller's obj in place rather than returning a new object. If no row has the
		/// key, it throws ArgumentException.
		/// </summary>
		public static void Get( TicketPagoRowKey objKey, TicketPagoRow obj )
		{
			const string sqlSelect = "SELECT ticketPagoID, ticketID, pagoTipoID, importe, cambio, dato1, dato2, factorconversion FROM TicketPago WHERE ticketPagoID = @ticketPagoID";

			using( DbCommand cmdSelect = DatabaseObj.Current.GetSqlStringCommand( sqlSelect ) )
			{
				DatabaseObj.Current.AddInParameter( cmdSelect, "@ticketpagoid", DbType.Int32, objKey.TicketPagoID );
				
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
		/// Adds one new TicketPagoRow per table row to collection without clearing it first, so
		/// existing entries stay and an empty table adds nothing. The query has no ORDER BY, so the
		/// row order is whatever the engine returns.
		/// </summary>
		public static void GetList( IList collection )
		{
			const string sqlGetList = "SELECT ticketPagoID, ticketID, pagoTipoID, importe, cambio, dato1, dato2, factorconversion FROM TicketPago";

			using( DbCommand cmdGetList = DatabaseObj.Current.GetSqlStringCommand( sqlGetList ) )
			using( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmdGetList ) )
				while( dr.Read() )
				{
					TicketPagoRow obj = new TicketPagoRow();
					Read( obj, dr );
					collection.Add( obj ); 
				}
		}

		public static void Insert( TicketPagoRow obj )
		{
			// The key column is not listed, so the database assigns it. COALESCE only takes effect
			// when a parameter arrives as NULL. The three value-typed fields are always sent as
			// values, while the four optional ones are sent as DBNull when null, so their columns
			// store NULL.
			const string sqlInsert = "INSERT INTO TicketPago (ticketid, pagotipoid, importe, cambio, dato1, dato2, factorconversion) VALUES (COALESCE(@ticketid, '0'), COALESCE(@pagotipoid, '0'), COALESCE(@importe, '0'), @cambio, @dato1, @dato2, @factorconversion)";

			using( DbCommand cmdInsert = DatabaseObj.Current.GetSqlStringCommand( sqlInsert ) )
			{
				DatabaseObj.Current.AddParameter( cmdInsert, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.TicketID );
				DatabaseObj.Current.AddParameter( cmdInsert, "@pagotipoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.PagoTipoID );
				// Amounts and the conversion factor are sent as Currency with precision 19 and scale
				// 4.
				DatabaseObj.Current.AddParameter( cmdInsert, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current, obj.Importe );
				DatabaseObj.Current.AddParameter( cmdInsert, "@cambio", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current,(obj.Cambio==null)?DBNull.Value:(object)obj.Cambio );
				DatabaseObj.Current.AddParameter( cmdInsert, "@dato1", DbType.String, 100, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current,(obj.Dato1==null)?DBNull.Value:(object)obj.Dato1 );
				DatabaseObj.Current.AddParameter( cmdInsert, "@dato2", DbType.String, 100, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current,(obj.Dato2==null)?DBNull.Value:(object)obj.Dato2 );
				DatabaseObj.Current.AddParameter( cmdInsert, "@factorconversion", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current,(obj.FactorConversion==null)?DBNull.Value:(object)obj.FactorConversion );
				int ret;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using( TransactionScope scope = new TransactionScope() )
				{
					// The affected-row count is not checked, and ret is reused below for the new key.
					ret = DatabaseObj.Current.ExecuteNonQuery( cmdInsert);
					// The new key is the identity this insert generated, and it is written back into obj.
					ret = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));			obj.TicketPagoID = ret;
					scope.Complete();
				}
			}
		}

		/// <summary>
		/// Overwrites every data column of the row keyed by obj.TicketPagoID. Optional fields that
		/// are null on obj clear their columns.
		/// </summary>
		public static void Update( TicketPagoRow obj )
		{
			const string sqlUpdate = "UPDATE TicketPago SET ticketid = COALESCE(@ticketid,'0'), pagotipoid = COALESCE(@pagotipoid,'0'), importe = COALESCE(@importe,'0'), cambio = @cambio, dato1 = @dato1, dato2 = @dato2, factorconversion = @factorconversion WHERE ticketpagoid = @ticketpagoid";

			using( DbCommand cmdUpdate = DatabaseObj.Current.GetSqlStringCommand( sqlUpdate ) )
			{
				DatabaseObj.Current.AddParameter( cmdUpdate, "@ticketpagoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.TicketPagoID );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.TicketID );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@pagotipoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.PagoTipoID );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current, obj.Importe );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@cambio", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current,(obj.Cambio==null)?DBNull.Value:(object)obj.Cambio );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@dato1", DbType.String, 100, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current,(obj.Dato1==null)?DBNull.Value:(object)obj.Dato1 );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@dato2", DbType.String, 100, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current,(obj.Dato2==null)?DBNull.Value:(object)obj.Dato2 );
				DatabaseObj.Current.AddParameter( cmdUpdate, "@factorconversion", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, "", DataRowVersion.Current,(obj.FactorConversion==null)?DBNull.Value:(object)obj.FactorConversion );
				// Any count other than one, including zero for a key that no longer exists, is
				// reported as DBConcurrencyException.
				if( DatabaseObj.Current.ExecuteNonQuery( cmdUpdate ) != 1 )
					throw new System.Data.DBConcurrencyException();
			}
		}

		/// <summary>
		/// The affected count is ignored, so deleting a key that matches no row completes without
		/// error. The other two DAL classes throw in that case.
		/// </summary>
		public static void Delete( TicketPagoRowKey objKey )
		{
			const string sqlDelete = "DELETE FROM TicketPago WHERE ticketpagoid = @ticketpagoid";
			using( DbCommand cmdDelete = DatabaseObj.Current.GetSqlStringCommand( sqlDelete ) )
			{
				DatabaseObj.Current.AddInParameter( cmdDelete, "@ticketpagoid", DbType.Int32, objKey.TicketPagoID );
				DatabaseObj.Current.ExecuteNonQuery( cmdDelete );
			}
		}
	}
}
