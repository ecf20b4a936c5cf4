/*
 * Maps rows of the EmpleadoSaldoMovimiento table to and from EmpleadoSaldoMovimientoRow objects
 * through the shared DatabaseObj.Current database. Get and GetList both run a SELECT with the same
 * eight-column order and pass each record to Read, so the column list and Read's ordinals must
 * change together. Insert lets the database assign the key and then copies it back onto the
 * object. Update and Delete treat any affected-row count other than one as a concurrency conflict.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class EmpleadoSaldoMovimientoRowDAL
	{
		#region Methods

		/// <summary>
		/// Fills obj from the current record by position, from ordinal 0 for the ID to ordinal 7
		/// for the ticket. Basecalculo and TicketID become null when their column is DBNull. The
		/// other columns are read without a null check, so a NULL in any of them makes the typed
		/// getter throw.
		/// </summary>
		public static void Read(EmpleadoSaldoMovimientoRow obj, IDataRecord dr)
		{	
			obj.EmpleadoSaldoMovimientoID = dr.GetInt32(0);
			obj.EmpleadoID = dr.GetGuid(1);
			obj.FechaHora = dr.GetDateTime(2);
			obj.Importe = dr.GetDecimal(3);
			obj.Basecalculo = dr.IsDBNull(4) ? (decimal?)null : dr.GetDecimal(4);
			obj.EmpleadoSaldoMovimientoConceptoID = dr.GetInt32(5);
			obj.Concepto = dr.GetString(6);
			obj.TicketID = dr.IsDBNull(7) ? (int?)null : dr.GetInt32(7);
		}

		/// <summary>
		/// Loads the single movement with the given ID into the caller's obj. When no row matches,
		/// obj is left untouched and an ArgumentException is thrown, so callers must handle a
		/// missing ID as an exception rather than an empty result.
		/// </summary>
		public static void Get(EmpleadoSaldoMovimientoRowKey objKey, EmpleadoSaldoMovimientoRow obj)
		{
			const string sql = 
				@"SELECT empleadoSaldoMovimientoID, empleadoID, fechaHora, importe, basecalculo, empleadoSaldoMovimientoConceptoID, concepto, ticketID FROM EmpleadoSaldoMovimiento WHERE empleadoSaldoMovimientoID = @empleadoSaldoMovimientoID";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@empleadosaldomovimientoid", DbType.Int32, objKey.EmpleadoSaldoMovimientoID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (dr.Read()) 
					{
						Read(obj, dr);
					}
					else
					{
						throw new ArgumentException();
					}
				}
			}
		}

		/// <summary>
		/// Appends every movement to collection without clearing it first, so calling it twice on
		/// the same list doubles its content. There is no ORDER BY, so the order is whatever the
		/// database returns.
		/// </summary>
		public static void GetList(IList collection)
		{
			const string sql = 
				@"SELECT empleadoSaldoMovimientoID, empleadoID, fechaHora, importe, basecalculo, empleadoSaldoMovimientoConceptoID, concepto, ticketID FROM EmpleadoSaldoMovimiento";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						EmpleadoSaldoMovimientoRow obj = new EmpleadoSaldoMovimientoRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// Adds obj as a new row and writes the generated ID back to obj.EmpleadoSaldoMovimientoID.
		/// Any ID already set on obj is ignored, because the INSERT does not list that column.
		/// </summary>
		public static void Insert(EmpleadoSaldoMovimientoRow obj)
		{
			const string sql = 
				@"INSERT INTO EmpleadoSaldoMovimiento (empleadoid, fechahora, importe, basecalculo, empleadosaldomovimientoconceptoid, concepto, ticketID) VALUES (COALESCE(@empleadoid, ''), COALESCE(@fechahora, ''), COALESCE(@importe, '0'), @basecalculo, COALESCE(@empleadosaldomovimientoconceptoid, '0'), COALESCE(@concepto, ''), @ticketID)";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{

				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.FechaHora);
				DatabaseObj.Current.AddParameter(dbCommand, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, System.Data.DataRowVersion.Current, obj.Importe);
				// A Basecalculo without a value is sent as DBNull, so the column stores NULL, which
				// Read turns back into null.
				DatabaseObj.Current.AddParameter(dbCommand, "@basecalculo", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, System.Data.DataRowVersion.Current, obj.Basecalculo.HasValue ? (object)obj.Basecalculo : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadosaldomovimientoconceptoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, System.Data.DataRowVersion.Current, obj.EmpleadoSaldoMovimientoConceptoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@concepto", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.Concepto);
				// TicketID follows the same rule: no value means NULL in the table and null again
				// after Read.
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketID", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, System.Data.DataRowVersion.Current, obj.TicketID.HasValue ? (object)obj.TicketID.Value : System.DBNull.Value);

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
					result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}
				obj.EmpleadoSaldoMovimientoID = result;
			}
        }

		/// <summary>
		/// Rewrites every column of the row identified by obj.EmpleadoSaldoMovimientoID with obj's
		/// current values. The ID itself appears only in the WHERE clause and is never changed.
		/// </summary>
		public static void Update(EmpleadoSaldoMovimientoRow obj)
		{
			const string sql = 
				@"UPDATE EmpleadoSaldoMovimiento SET empleadoid = COALESCE(@empleadoid,'0'), fechahora = COALESCE(@fechahora,''), importe = COALESCE(@importe,''), basecalculo = @basecalculo, empleadosaldomovimientoconceptoid = COALESCE(@empleadosaldomovimientoconceptoid,'0'), concepto = COALESCE(@concepto,''), ticketID = @ticketID WHERE empleadosaldomovimientoid = @empleadosaldomovimientoid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadosaldomovimientoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, System.Data.DataRowVersion.Current, obj.EmpleadoSaldoMovimientoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.FechaHora);
				DatabaseObj.Current.AddParameter(dbCommand, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, System.Data.DataRowVersion.Current, obj.Importe);
				DatabaseObj.Current.AddParameter(dbCommand, "@basecalculo", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, System.Data.DataRowVersion.Current, obj.Basecalculo.HasValue ? (object)obj.Basecalculo : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadosaldomovimientoconceptoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, System.Data.DataRowVersion.Current, obj.EmpleadoSaldoMovimientoConceptoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@concepto", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.Concepto);
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketID", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, System.Data.DataRowVersion.Current, obj.TicketID.HasValue ? (object)obj.TicketID.Value : System.DBNull.Value);

				// Exactly one row must change. If the ID no longer exists, for example because row
				// 42 was already deleted, ExecuteNonQuery returns 0 and a DBConcurrencyException
				// is raised.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		/// <summary>
		/// Removes the movement with the given key.
		/// </summary>
		public static void Delete(EmpleadoSaldoMovimientoRowKey objKey)
		{
			const string sql = 
				@"DELETE FROM EmpleadoSaldoMovimiento WHERE empleadosaldomovimientoid = @empleadosaldomovimientoid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@empleadosaldomovimientoid", DbType.Int32, objKey.EmpleadoSaldoMovimientoID);

				// Deleting an ID that is already gone affects 0 rows and throws
				// DBConcurrencyException, so a repeated Delete on the same key fails the second
				// time.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion
	}
}
