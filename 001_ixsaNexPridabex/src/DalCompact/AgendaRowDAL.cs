/*
 * Maps rows of the Agenda table to AgendaRow objects and back, through the shared
 * DatabaseObj.Current database. Read copies one reader row into an entity by column position, and
 * Get and GetList both select columns in that same order so that Read can serve both. Insert
 * writes every field except AgendaID and ausencia, then reads the generated AgendaID back into the
 * object. Update and Delete find the row by AgendaID and expect exactly one row to change. Each
 * method opens and disposes its own command and reader, so calls share no state beyond the
 * database itself.
 */
using System;
using System.Collections;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using System.Data.SqlServerCe;
using System.Transactions;

namespace ixsaNex.Pridabex.DalCompact {
	internal class AgendaRowDAL {

        /// <summary>
        /// Columns are read by ordinal, so the reader must return agendaID, fechaInicio, fechaFin,
        /// recursoID, clienteID, servicioID, observaciones, nombreCliente, apellidosCliente, tlf,
        /// ticketID, citaRecursivaID and ausencia in exactly that order, as the SELECTs in Get and
        /// GetList do. Nullable columns become null on the entity, while agendaID, both dates and
        /// ausencia are read without a null check and must hold values.
        /// </summary>
        public static void Read(
			AgendaRow obj, IDataRecord dr) {
			obj.AgendaID = dr.GetInt32(0);
            obj.FechaInicio = dr.GetDateTime(1);
            obj.FechaFin = dr.GetDateTime(2);
            obj.RecursoID = dr.IsDBNull(3) ? (Guid?)null : dr.GetGuid(3);
            obj.ClienteID = dr.IsDBNull(4) ? (Guid?)null : dr.GetGuid(4);
            obj.ServicioID = dr.IsDBNull(5) ? (long?)null : dr.GetInt64(5);
            obj.Observaciones = dr.IsDBNull(6) ? null : dr.GetString(6);
            obj.NombreCliente = dr.IsDBNull(7) ? null : dr.GetString(7);
            obj.ApellidosCliente = dr.IsDBNull(8) ? null : dr.GetString(8);
            obj.Tlf = dr.IsDBNull(9) ? null : dr.GetString(9);
            obj.TicketID = dr.IsDBNull(10) ? ((int?)null) : dr.GetInt32(10); // Leemos el TicketID
            obj.CitaRecursivaID = dr.IsDBNull(11) ? ((int?)null) : dr.GetInt32(11);
            obj.Ausencia = dr.GetBoolean(12); // Leemos la ausencia del profesional
        }

		/// <summary>
		/// Fills the caller's obj in place rather than returning a new one; when no row has the
		/// key, ArgumentException is thrown and obj is left untouched.
		/// </summary>
		public static void Get(AgendaRowKey objKey, AgendaRow obj) {
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT agendaID, fechaInicio, fechaFin, recursoID, clienteID, servicioID, observaciones, nombreCliente, apellidosCliente, tlf, ticketID, citaRecursivaID, ausencia FROM Agenda WHERE agendaID = @agendaID")) {
                DatabaseObj.Current.AddInParameter(dbCommand, "@agendaid", DbType.Int32, objKey.AgendaID);

				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand)) {
					// Only the first row is read, which is enough because the filter is on the
					// agendaID key.
					if (dr.Read()) {
						Read(obj, dr);
					}
					else {
						throw new ArgumentException();
					}
				}
			}
		}

		/// <summary>
		/// Appends every Agenda row to collection without clearing it first, so items already in
		/// the list stay; the order is whatever the database returns, since the query has no ORDER
		/// BY.
		/// </summary>
		public static void GetList(IList collection) {
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT agendaID, fechaInicio, fechaFin, recursoID, clienteID, servicioID, observaciones, nombreCliente, apellidosCliente, tlf, ticketID, citaRecursivaID, ausencia FROM Agenda")) {
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand)) {
					while (dr.Read()) {
						AgendaRow obj = new AgendaRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// agendaID is left out of the column list, so the table assigns it; ausencia is not
		/// written either, so a new row gets whatever the table supplies for that column,
		/// regardless of obj.Ausencia.
		/// </summary>
		public static void Insert(AgendaRow obj) {
			int id;

            string sqlCommand = "INSERT INTO Agenda (fechainicio, fechafin, recursoid, clienteid, servicioid, observaciones, nombrecliente, apellidoscliente, tlf, ticketid, citaRecursivaID) VALUES (COALESCE(@fechainicio, ''), COALESCE(@fechafin, ''), @recursoid, @clienteid, @servicioid, @observaciones, @nombrecliente, @apellidoscliente, @tlf, @ticketid, @citaRecursivaID)";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand)) {
                DatabaseObj.Current.AddParameter(dbCommand, "@fechainicio", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaInicio);
                DatabaseObj.Current.AddParameter(dbCommand, "@fechafin", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaFin);
                // Optional values all follow one pattern: a nullable with HasValue or a non-null
                // string sends its value, otherwise DBNull.Value is sent, so the column is stored
                // as NULL.
                DatabaseObj.Current.AddParameter(dbCommand, "@recursoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.RecursoID.HasValue ? (object)obj.RecursoID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID.HasValue ? (object)obj.ClienteID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? (object)obj.ServicioID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@observaciones", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Observaciones != null ? (object)obj.Observaciones : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@nombrecliente", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NombreCliente != null ? (object)obj.NombreCliente : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@apellidoscliente", DbType.String, 150, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ApellidosCliente != null ? (object)obj.ApellidosCliente : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@tlf", DbType.String, 13, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Tlf != null ? (object)obj.Tlf : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TicketID.HasValue ? (object)obj.TicketID : DBNull.Value);//Guardamos el TicketID
                DatabaseObj.Current.AddParameter(dbCommand, "@citaRecursivaID", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CitaRecursivaID.HasValue ? (object)obj.CitaRecursivaID : DBNull.Value);

				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope()) {
					DatabaseObj.Current.ExecuteNonQuery(dbCommand);

					// The new id is read back as the identity this insert generated. This runs as a
					// separate statement, so it must come after ExecuteNonQuery.
					id = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}

				obj.AgendaID = id;
			}
		}

		/// <summary>
		/// Overwrites every column except agendaID and ausencia in the row whose agendaid matches
		/// obj.AgendaID, so the stored ausencia keeps its value whatever obj.Ausencia holds.
		/// </summary>
		public static void Update(AgendaRow obj) {
            string sqlCommand = "UPDATE Agenda SET fechainicio = COALESCE(@fechainicio,'0'), fechafin = COALESCE(@fechafin,''), recursoid = @recursoid, clienteid = @clienteid, servicioid = @servicioid, observaciones = @observaciones, nombrecliente = @nombrecliente, apellidoscliente = @apellidoscliente, tlf = @tlf, ticketid = @ticketid, citaRecursivaID = @citaRecursivaID WHERE agendaid = @agendaid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand)) {
                DatabaseObj.Current.AddParameter(dbCommand, "@agendaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.AgendaID);
                DatabaseObj.Current.AddParameter(dbCommand, "@fechainicio", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaInicio);
                DatabaseObj.Current.AddParameter(dbCommand, "@fechafin", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaFin);
                DatabaseObj.Current.AddParameter(dbCommand, "@recursoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.RecursoID.HasValue ? (object)obj.RecursoID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID.HasValue ? (object)obj.ClienteID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? (object)obj.ServicioID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@observaciones", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Observaciones != null ? (object)obj.Observaciones : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@nombrecliente", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NombreCliente != null ? (object)obj.NombreCliente : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@apellidoscliente", DbType.String, 150, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ApellidosCliente != null ? (object)obj.ApellidosCliente : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@tlf", DbType.String, 13, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Tlf != null ? (object)obj.Tlf : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TicketID.HasValue ? (object)obj.TicketID : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@citaRecursivaID", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CitaRecursivaID.HasValue ? (object)obj.CitaRecursivaID : DBNull.Value);
                // Any affected-row count other than one throws; zero happens when no row has
                // obj.AgendaID.
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1) {
                    throw new DBConcurrencyException();
                }
            }
        }

		/// <summary>
		/// Removes the row by key and throws DBConcurrencyException unless exactly one row was
		/// deleted, for example when the id was already gone. This statement deletes only from
		/// Agenda; AgendaServicios rows holding the same AgendaID are not removed here.
		/// </summary>
		public static void Delete(AgendaRowKey objKey) {
            string sqlCommand = "DELETE FROM Agenda WHERE agendaid = @agendaid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand)) {
                DatabaseObj.Current.AddInParameter(dbCommand, "@agendaid", DbType.Int32, objKey.AgendaID);
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
