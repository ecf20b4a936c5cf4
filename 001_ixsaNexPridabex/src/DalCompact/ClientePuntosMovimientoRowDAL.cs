/*
 * Records loyalty point movements per customer: each row has a customer, a timestamp, a point
 * amount held as a double, an optional ticket, and an expiry flag with an optional expiry date.
 * Read maps one result row by position and turns database NULLs in the ticket and expiry date
 * columns into null. Get and GetList feed rows to Read, while Insert and Update do the reverse and
 * turn null into DBNull.Value. Every call uses the shared DatabaseObj.Current and runs as its own
 * statement; Insert reads its new key in one transaction with the insert.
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
	internal class ClientePuntosMovimientoRowDAL
	{
		/// <summary>
		/// Ordinals 0 to 6 must match the column order of both SELECT statements below. Only
		/// ordinals 4 and 6 may be NULL; a NULL anywhere else makes the typed getter throw.
		/// </summary>
		public static void Read(ClientePuntosMovimientoRow obj, IDataRecord dr)
		{
			obj.ClientePuntosMovimientoID = dr.GetInt32(0);
			obj.ClienteID = dr.GetGuid(1);
			obj.FechaHora = dr.GetDateTime(2);
			obj.Puntos = dr.GetDouble(3);
			// A movement with no ticket reads as null, so a NULL ticketID gives TicketID == null,
			// not 0.
			obj.TicketID = (dr.IsDBNull(4) ? (int?)null : dr.GetInt32(4));
			// Nothing here ties the flag to FechaCaducado; both are read and written as stored, so
			// a row may be flagged expired with no date, or carry a date without the flag.
			obj.IsPuntosCaducados = dr.GetBoolean(5);
			obj.FechaCaducado = dr.IsDBNull(6) ? (DateTime?)null : dr.GetDateTime(6);
		}

		public static void Get(ClientePuntosMovimientoRowKey objKey, ClientePuntosMovimientoRow obj)
		{
			string sqlCommand = "SELECT clientePuntosMovimientoID, clienteID, fechaHora, puntos, ticketID, IsPuntosCaducados, FechaCaducado FROM ClientePuntosMovimiento WHERE clientePuntosMovimientoID = @clientePuntosMovimientoID";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@clientepuntosmovimientoid", DbType.Int32, objKey.ClientePuntosMovimientoID);
				using (IDataReader idr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (idr.Read())
					{
						ClientePuntosMovimientoRowDAL.Read(obj, idr);
					}
					else
					{
						// No movement with that key: obj keeps its previous values and an
						// ArgumentException with no message is thrown.
						throw new ArgumentException();
					}
				}
			}
		}

        /// <summary>
        /// Adds to whatever the collection already holds, without clearing or sorting it, so rows
        /// arrive in the order the database returns them.
        /// </summary>
        public static void GetList(IList collection)
        {
            string sqlCommand = "SELECT clientePuntosMovimientoID, clienteID, fechaHora, puntos, ticketID, IsPuntosCaducados, FechaCaducado FROM ClientePuntosMovimiento";

            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
            {
                using (IDataReader idr = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (idr.Read())
                    {
                        ClientePuntosMovimientoRow temp = new ClientePuntosMovimientoRow();
                        ClientePuntosMovimientoRowDAL.Read(temp, idr);
                        collection.Add(temp);
                    }
                }
            }
        }

		public static void Insert(ClientePuntosMovimientoRow obj)
        {
            // COALESCE supplies a default only when a parameter arrives as NULL. The ticket, the
            // flag and the expiry date go in unchanged, so a null there is stored as NULL.
            string sqlCommand = "INSERT INTO ClientePuntosMovimiento (clienteid, fechahora, puntos, ticketID, IsPuntosCaducados, FechaCaducado) VALUES (COALESCE(@clienteid, ''), COALESCE(@fechahora, ''), COALESCE(@puntos, '0'), @ticketid, @ispuntoscaducados, @fechacaducado)";

            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
            {

                DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID);
                DatabaseObj.Current.AddParameter(dbCommand, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaHora);
                DatabaseObj.Current.AddParameter(dbCommand, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos);
                // Passing DBNull.Value explicitly is what stores NULL; with a ticket of 42, the boxed
                // value 42 is bound instead.
                DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.TicketID.HasValue ? (object)obj.TicketID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@ispuntoscaducados", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.IsPuntosCaducados);
                DatabaseObj.Current.AddParameter(dbCommand, "@fechacaducado", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaCaducado.HasValue ? (object)obj.FechaCaducado.Value : DBNull.Value);

                int recordsAffected;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
                    recordsAffected = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                    scope.Complete();
                }
                obj.ClientePuntosMovimientoID = recordsAffected;
            }
		}

		/// <summary>
		/// Rewrites every column from obj, so an entity with only some fields set would overwrite
		/// the stored values of the rest. To change one field, load the row with Get first.
		/// </summary>
		public static void Update(ClientePuntosMovimientoRow obj)
		{
			string sqlCommand = "UPDATE ClientePuntosMovimiento SET clienteid = COALESCE(@clienteid,'0'), fechahora = COALESCE(@fechahora,''), puntos = COALESCE(@puntos,''), ticketID = @ticketid, IsPuntosCaducados = @ispuntoscaducados, FechaCaducado = @fechacaducado WHERE clientepuntosmovimientoid = @clientepuntosmovimientoid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@clientepuntosmovimientoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClientePuntosMovimientoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaHora);
				DatabaseObj.Current.AddParameter(dbCommand, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos);
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.TicketID.HasValue ? (object)obj.TicketID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@ispuntoscaducados", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.IsPuntosCaducados);
                DatabaseObj.Current.AddParameter(dbCommand, "@fechacaducado", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaCaducado.HasValue ? (object)obj.FechaCaducado.Value : DBNull.Value);

				int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);

				// Zero rows updated means the key no longer exists; it surfaces as
				// DBConcurrencyException so the caller can tell the change was lost.
				if (recordsAffected != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		public static void Delete(ClientePuntosMovimientoRowKey objKey)
		{
			string sqlCommand = "DELETE FROM ClientePuntosMovimiento WHERE clientepuntosmovimientoid = @clientepuntosmovimientoid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@clientepuntosmovimientoid", DbType.Int32, objKey.ClientePuntosMovimientoID);
				int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);

				// A repeated Delete of the same key affects zero rows and throws here.
				if (recordsAffected != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
