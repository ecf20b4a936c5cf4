/*
 * Stores and retrieves the payment lines of a customer balance movement, each with a payment type,
 * an amount and a change value. Read copies one result row into an entity by column position. Get
 * and GetList both run a SELECT and pass each row to Read, so their column order must stay in step
 * with Read. Insert, Update and Delete bind entity properties as parameters. Every method goes
 * through the shared DatabaseObj.Current and runs its statement on its own, with no transaction
 * around them, except that Insert reads its new key in one with the insert.
 */
using System;
using System.Collections;
using System.Data.SqlTypes;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class ClienteSaldoMovimientoPagoRowDAL
	{
		/// <summary>
		/// Fills an existing entity in place from ordinals 0 to 3 (key, payment type, amount,
		/// change). None of them is checked for NULL, so a NULL in any column makes the typed
		/// getter throw.
		/// </summary>
		public static void Read(ClienteSaldoMovimientoPagoRow obj, IDataRecord dr)
		{
			obj.ClienteSaldoMovimientoPagoID = dr.GetInt32(0);
			obj.PagoTipoID = dr.GetInt32(1);
			obj.Importe = dr.GetDecimal(2);
			obj.Cambio = dr.GetDecimal(3);
		}

		/// <summary>
		/// Loads one row into the caller's instance; the key comes from objKey, not from obj.
		/// </summary>
		public static void Get(ClienteSaldoMovimientoPagoRowKey objKey, ClienteSaldoMovimientoPagoRow obj)
		{
			string sqlCommand = "SELECT clienteSaldoMovimientoPago, pagoTipoID, importe, cambio FROM clienteSaldoMovimientoPago WHERE clienteSaldoMovimientoPago = @clienteSaldoMovimientoPago";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@clienteSaldoMovimientoPago", DbType.Int32, objKey.ClienteSaldoMovimientoPagoID);
				using (IDataReader idr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (idr.Read())
					{
						ClienteSaldoMovimientoPagoRowDAL.Read(obj, idr);
					}
					else
					{
						// No row matched the key, so obj keeps its previous values and the caller
						// gets an ArgumentException with no message.
						throw new ArgumentException();
					}
				}
			}
		}

        /// <summary>
        /// Appends every row to the given collection without clearing it, so calling twice with the
        /// same list doubles its contents; an empty table leaves it unchanged.
        /// </summary>
        public static void GetList(IList collection)
        {
            string sqlCommand = "SELECT clienteSaldoMovimientoPago, pagoTipoID, importe, cambio FROM ClienteSaldoMovimientoPago";

            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
            {
                using (IDataReader idr = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (idr.Read())
                    {
                        ClienteSaldoMovimientoPagoRow temp = new ClienteSaldoMovimientoPagoRow();
                        ClienteSaldoMovimientoPagoRowDAL.Read(temp, idr);
                        collection.Add(temp);
                    }
                }
            }
        }

		/// <summary>
		/// Adds a row, then writes the key back to obj so the same instance can be passed to Update
		/// or Delete afterwards.
		/// </summary>
		public static void Insert(ClienteSaldoMovimientoPagoRow obj)
        {
            string sqlCommand = "INSERT INTO ClienteSaldoMovimientoPago (clienteSaldoMovimientoID, pagoTipoID, importe, cambio) VALUES (@clienteSaldoMovimientoID, COALESCE(@pagoTipoID, ''), COALESCE(@importe, '0'), COALESCE(@cambio, '0'))";

            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
            {

                DatabaseObj.Current.AddParameter(dbCommand, "@clienteSaldoMovimientoID", DbType.Int32, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteSaldoMovimientoID);
                DatabaseObj.Current.AddParameter(dbCommand, "@pagoTipoID", DbType.Int32, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.PagoTipoID);
                DatabaseObj.Current.AddParameter(dbCommand, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Importe);
                DatabaseObj.Current.AddParameter(dbCommand, "@cambio", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Cambio);

                int recordsAffected;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
                    recordsAffected = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                    scope.Complete();
                }
                obj.ClienteSaldoMovimientoPagoID = recordsAffected;
            }
		}

		/// <summary>
		/// Overwrites all three data columns with the entity's current values, so obj should hold
		/// the full row (for example from Get), not just the changed fields.
		/// </summary>
		public static void Update(ClienteSaldoMovimientoPagoRow obj)
		{
			string sqlCommand = "UPDATE ClienteSaldoMovimientoPago SET pagoTipoID = COALESCE(@pagoTipoID,'0'), importe = COALESCE(@importe,''), cambio = COALESCE(@cambio,'') WHERE clientesaldomovimientopago = @clientesaldomovimientopagoid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@clientesaldomovimientopagoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClienteSaldoMovimientoPagoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@pagoTipoID", DbType.Int32, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.PagoTipoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Importe);
				DatabaseObj.Current.AddParameter(dbCommand, "@cambio", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Cambio);
				int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);

				// Zero rows means the key no longer exists, and this is reported as a concurrency
				// conflict instead of being ignored.
				if (recordsAffected != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		public static void Delete(ClienteSaldoMovimientoPagoRowKey objKey)
		{
			string sqlCommand = "DELETE FROM ClienteSaldoMovimientoPago WHERE clientesaldomovimientopago = @clientesaldomovimientopagoid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@clientesaldomovimientopagoid", DbType.Int32, objKey.ClienteSaldoMovimientoPagoID);
				int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);

				// Deleting a key that is already gone affects zero rows and throws, so a second
				// Delete of the same key fails.
				if (recordsAffected != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
