/*
 * Keeps prepaid service vouchers held by customers: each row links a customer to a voucher, and
 * optionally to a service and a ticket line, with a total number of uses, the uses already made
 * and an optional expiry date. Read maps a row by position and turns NULLs in the service, expiry
 * and ticket line columns into null. Get and GetList feed rows to Read, and Insert and Update bind
 * the same properties back, sending DBNull.Value for nulls. Nothing here changes the used count by
 * itself; it changes only when a caller sets NumUsosRealizados and calls Update.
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
	internal class ClienteServicioBonoRowDAL
	{
		/// <summary>
		/// Ordinals 0 to 7 must follow the column order of both SELECTs. servicioID is read as a
		/// 64-bit value and ticketLineaID as a 32-bit one, so changing a column's type needs the
		/// matching getter here.
		/// </summary>
		public static void Read(ClienteServicioBonoRow obj, IDataRecord dr)
		{
			obj.ClienteServicioBonoID = dr.GetInt32(0);
			obj.ClienteID = dr.GetGuid(1);
			obj.ServicioID = dr.IsDBNull(2) ? (long?)null : dr.GetInt64(2);
			obj.BonoID = dr.GetInt64(3);
			// Both counts are copied as stored, with no check that the used count stays within the
			// total. Remaining uses, such as 10 − 3 = 7, are not stored and must be derived from
			// the two.
			obj.NumUsos = dr.GetInt32(4);
			obj.NumUsosRealizados = dr.GetInt32(5);
			// A voucher without expiry reads as a null FechaCaducidad, not as DateTime.MinValue.
			obj.FechaCaducidad = dr.IsDBNull(6) ? (DateTime?)null : dr.GetDateTime(6);
			obj.TicketLineaID = dr.IsDBNull(7) ? (int?)null : dr.GetInt32(7);
		}

		public static void Get(ClienteServicioBonoRowKey objKey, ClienteServicioBonoRow obj)
		{
			string sqlCommand = "SELECT clienteServicioBonoID, clienteID, servicioID, bonoID, numUsos, numUsosRealizados, fechaCaducidad, ticketLineaID FROM ClienteServicioBono WHERE clienteServicioBonoID = @clienteServicioBonoID";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@clienteserviciobonoid", DbType.Int32, objKey.ClienteServicioBonoID);
				using (IDataReader idr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (idr.Read())
					{
						ClienteServicioBonoRowDAL.Read(obj, idr);
					}
					else
					{
						// No voucher with that key: obj is left untouched and the caller gets an
						// ArgumentException with no message.
						throw new ArgumentException();
					}
				}
			}
		}

        /// <summary>
        /// Rows are appended to the caller's collection, which is not cleared, so reusing a list
        /// keeps its earlier entries.
        /// </summary>
        public static void GetList(IList collection)
        {
            string sqlCommand = "SELECT clienteServicioBonoID, clienteID, servicioID, bonoID, numUsos, numUsosRealizados, fechaCaducidad, ticketLineaID FROM ClienteServicioBono";

            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
            {
                using (IDataReader idr = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (idr.Read())
                    {
                        ClienteServicioBonoRow temp = new ClienteServicioBonoRow();
                        ClienteServicioBonoRowDAL.Read(temp, idr);
                        collection.Add(temp);
                    }
                }
            }
        }

		public static void Insert(ClienteServicioBonoRow obj)
        {
            // COALESCE steps in only when a parameter is NULL. The service, expiry date and ticket
            // line go in as given, so their nulls stay NULL.
            string sqlCommand = "INSERT INTO ClienteServicioBono (clienteid, servicioid, bonoid, numusos, numusosrealizados, fechacaducidad, ticketLineaID) VALUES (COALESCE(@clienteid, ''), @servicioid, COALESCE(@bonoid, '0'), COALESCE(@numusos, '0'), COALESCE(@numusosrealizados, '0'), @fechacaducidad, @ticketlineaid)";

            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
            {

                DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID);
                // A null ServicioID is sent as DBNull.Value so the column is stored as NULL; a value
                // such as 5 is boxed and bound as a 64-bit integer.
                DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? (object)obj.ServicioID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.BonoID);
                DatabaseObj.Current.AddParameter(dbCommand, "@numusos", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.NumUsos);
                DatabaseObj.Current.AddParameter(dbCommand, "@numusosrealizados", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.NumUsosRealizados);
                DatabaseObj.Current.AddParameter(dbCommand, "@fechacaducidad", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaCaducidad.HasValue ? (object)obj.FechaCaducidad : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@ticketlineaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TicketLineaID.HasValue ? (object)obj.TicketLineaID : DBNull.Value);

                int recordsAffected;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
                    recordsAffected = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                    scope.Complete();
                }
                obj.ClienteServicioBonoID = recordsAffected;
            }
		}

		/// <summary>
		/// Writes every column from obj with no COALESCE, so the entity must carry the full current
		/// row. For example, to change NumUsosRealizados from 3 to 4, load the voucher with Get,
		/// set the field and pass the whole object back.
		/// </summary>
		public static void Update(ClienteServicioBonoRow obj)
		{
			string sqlCommand = "UPDATE ClienteServicioBono SET clienteid = @clienteid, servicioid = @servicioid, bonoid = @bonoid, numusos = @numusos, numusosrealizados = @numusosrealizados, fechacaducidad = @fechacaducidad, ticketlineaid = @ticketlineaid WHERE clienteserviciobonoid = @clienteserviciobonoid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@clienteserviciobonoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClienteServicioBonoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID);
				DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? (object)obj.ServicioID : DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.BonoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@numusos", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.NumUsos);
				DatabaseObj.Current.AddParameter(dbCommand, "@numusosrealizados", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.NumUsosRealizados);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechacaducidad", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaCaducidad.HasValue ? (object)obj.FechaCaducidad : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@ticketlineaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TicketLineaID.HasValue ? (object)obj.TicketLineaID : DBNull.Value);

				int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);

				// Zero rows means the voucher's key is gone, and this is raised as a concurrency
				// error instead of being ignored.
				if (recordsAffected != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		public static void Delete(ClienteServicioBonoRowKey objKey)
		{
			string sqlCommand = "DELETE FROM ClienteServicioBono WHERE clienteserviciobonoid = @clienteserviciobonoid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@clienteserviciobonoid", DbType.Int32, objKey.ClienteServicioBonoID);
				int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);

				// Deleting a voucher that is already removed affects no row and throws, so a
				// repeated Delete fails.
				if (recordsAffected != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
