/*
 * Maps rows of the AgendaServicios table, one per service booked inside an appointment, to
 * AgendaServiciosRow objects and back through DatabaseObj.Current. Read copies a row by column
 * position, and Get and GetList select columns in that order. Insert takes the generated
 * AgendaServicioID as the new id, and Update and Delete require exactly one affected row. AgendaID
 * links each service to its Agenda row, but nothing here checks that the appointment exists.
 */
using System;
using System.Collections;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data;

namespace ixsaNex.Pridabex.DalCompact {
	internal class AgendaServiciosRowDAL {

		/// <summary>
		/// Ordinals must match the SELECT lists in Get and GetList: AgendaServicioID, agendaID,
		/// servicioID, empleadoID, cabinaID, HoraInicio, HoraFin. Only the employee and cabin may
		/// be NULL; the other columns are read without a null check.
		/// </summary>
		public static void Read(AgendaServiciosRow obj, IDataRecord dr) {
			obj.AgendaServicioID = dr.GetInt32(0);
			obj.AgendaID = dr.GetInt32(1);
			obj.ServicioID = dr.GetInt64(2);
			obj.EmpleadoID = dr.IsDBNull(3) ? (Guid?)null : dr.GetGuid(3);
			obj.CabinaID = dr.IsDBNull(4) ? (Guid?)null : dr.GetGuid(4);
			obj.HoraInicio = dr.GetDateTime(5);
			obj.HoraFin = dr.GetDateTime(6);
		}

		/// <summary>
		/// Fills obj in place; an unknown AgendaServicioID throws ArgumentException and leaves obj
		/// unchanged.
		/// </summary>
		public static void Get(AgendaServiciosRowKey objKey, AgendaServiciosRow obj) {
			string sqlCommand = "SELECT AgendaServicioID, agendaID, servicioID, empleadoID, cabinaID, HoraInicio, HoraFin FROM AgendaServicios WHERE AgendaServicioID = @AgendaServicioID";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand)) {
				DatabaseObj.Current.AddInParameter(dbCommand, "@agendaservicioid", DbType.Int32, objKey.AgendaServicioID);

				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand)) {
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
		/// Adds every service of every appointment to collection, without clearing it and without
		/// filtering by AgendaID, so a caller that wants one appointment's services must select
		/// them by AgendaID afterwards.
		/// </summary>
		public static void GetList(IList collection) {
			string sqlCommand = "SELECT AgendaServicioID, agendaID, servicioID, empleadoID, cabinaID, HoraInicio, HoraFin FROM AgendaServicios";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand)) {
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand)) {
					while (dr.Read()) {
						AgendaServiciosRow obj = new AgendaServiciosRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// obj.AgendaID must already hold the parent appointment's id, such as the one
		/// AgendaRowDAL.Insert stores on the AgendaRow, because it is written exactly as given.
		/// </summary>
		public static void Insert(AgendaServiciosRow obj) {
			int id;

			string sqlCommand = "INSERT INTO AgendaServicios (agendaid, servicioid, empleadoid, cabinaid, horainicio, horafin) VALUES (COALESCE(@agendaid, '0'), COALESCE(@servicioid, '0'), @empleadoid, @cabinaid, COALESCE(@horainicio, ''), COALESCE(@horafin, ''))";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand)) {
				DatabaseObj.Current.AddParameter(dbCommand, "@agendaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.AgendaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID);
				// A missing employee or cabin is stored as NULL, so a service can have either one,
				// both or neither.
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID.HasValue ? (object)obj.EmpleadoID : DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@cabinaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.CabinaID.HasValue ? (object)obj.CabinaID : DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@horainicio", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraInicio);
				DatabaseObj.Current.AddParameter(dbCommand, "@horafin", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraFin);

				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope()) {
					DatabaseObj.Current.ExecuteNonQuery(dbCommand);

					// Same id rule as for appointments.
					id = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}

				obj.AgendaServicioID = id;
			}
		}

		/// <summary>
		/// Rewrites every column, AgendaID included, of the row found by AgendaServicioID, so a
		/// call with a changed AgendaID moves the service to another appointment.
		/// </summary>
		public static void Update(AgendaServiciosRow obj) {
			string sqlCommand = "UPDATE AgendaServicios SET agendaid = COALESCE(@agendaid,'0'), servicioid = COALESCE(@servicioid,'0'), empleadoid = @empleadoid, cabinaid = @cabinaid, horainicio = COALESCE(@horainicio,''), horafin = COALESCE(@horafin,'') WHERE agendaservicioid = @agendaservicioid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand)) {
				DatabaseObj.Current.AddParameter(dbCommand, "@agendaservicioid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.AgendaServicioID);
				DatabaseObj.Current.AddParameter(dbCommand, "@agendaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.AgendaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID.HasValue ? (object)obj.EmpleadoID : DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@cabinaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.CabinaID.HasValue ? (object)obj.CabinaID : DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@horainicio", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraInicio);
				DatabaseObj.Current.AddParameter(dbCommand, "@horafin", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraFin);
				// Any affected-row count other than one, such as zero for an unknown id, throws
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		/// <summary>
		/// Deletes a single booked service and leaves the parent Agenda row as it is.
		/// </summary>
		public static void Delete(AgendaServiciosRowKey objKey) {
			string sqlCommand = "DELETE FROM AgendaServicios WHERE agendaservicioid = @agendaservicioid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand)) {
				DatabaseObj.Current.AddInParameter(dbCommand, "@agendaservicioid", DbType.Int32, objKey.AgendaServicioID);
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
