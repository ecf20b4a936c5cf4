/*
 * Maps the EmpleadoHorario table to EmpleadoHorarioRow objects with static methods that each build
 * a SQL text command on DatabaseObj.Current, bind parameters and run it. Get and GetList pass each
 * reader record to Read, so their SELECT column order must match the ordinals Read uses. Insert
 * writes the row and then reads back its identity to fill in the object's key. Update and
 * Delete throw DBConcurrencyException unless exactly one row is affected.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    internal class EmpleadoHorarioRowDAL
    {
        /// <summary>
        /// Copies one record into obj by ordinal: 0 is the ID, 1 the employee, 2 the day, 3 and 4
        /// the first start and end, and 5 and 6 the second start and end. Only the employee and the
        /// second time span are checked for NULL and set to null; the other columns are read
        /// directly.
        /// </summary>
        public static void Read(EmpleadoHorarioRow obj, IDataRecord dr)
        {
            obj.EmpleadoHorarioID = dr.GetInt32(0);
            if (!dr.IsDBNull(1))
                obj.EmpleadoID = dr.GetGuid(1);
            else
                obj.EmpleadoID = null;
            obj.Dia = dr.GetInt32(2);
            obj.HoraInicio = dr.GetDateTime(3);
            obj.HoraFin = dr.GetDateTime(4);
            if (!dr.IsDBNull(5))
                obj.HoraInicio2 = dr.GetDateTime(5);
            else
                obj.HoraInicio2 = null;
            if (!dr.IsDBNull(6))
                obj.HoraFin2 = dr.GetDateTime(6);
            else
                obj.HoraFin2 = null;
        }

        /// <summary>
        /// Fills the caller's obj from the row whose ID matches the key. Only the first record is
        /// read. An empty result throws ArgumentException and leaves obj unchanged.
        /// </summary>
        public static void Get(EmpleadoHorarioRowKey objKey, EmpleadoHorarioRow obj)
        {
            string sql = "SELECT empleadoHorarioID, empleadoID, dia, horaInicio, horaFin, horaInicio2, horaFin2" +
                " FROM EmpleadoHorario" +
                " WHERE empleadoHorarioID = @empleadoHorarioID";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@empleadohorarioid", DbType.Int32, objKey.EmpleadoHorarioID);
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    if (dr.Read())
                        Read(obj, dr);
                    else
                        throw (new ArgumentException());
                }
            }
        }

        /// <summary>
        /// Appends every row of the table to the given collection without clearing it first,
        /// creating a new EmpleadoHorarioRow per record, so an empty table adds nothing. The query
        /// has no ORDER BY, so the rows come in whatever order the database returns them.
        /// </summary>
        public static void GetList(System.Collections.IList collection)
        {
            string sql = "SELECT empleadoHorarioID, empleadoID, dia, horaInicio, horaFin, horaInicio2, horaFin2" +
                " FROM EmpleadoHorario";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        EmpleadoHorarioRow obj = new EmpleadoHorarioRow();
                        Read(obj, dr);
                        collection.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts obj without its ID column, so the ID comes from the database, and then writes
        /// that value back into obj.EmpleadoHorarioID.
        /// </summary>
        public static void Insert(EmpleadoHorarioRow obj)
        {
            string sql =
                "INSERT INTO EmpleadoHorario (empleadoid, dia, horainicio, horafin, horainicio2, horafin2) VALUES (@empleadoid, COALESCE(@dia, '0'), COALESCE(@horainicio, ''), COALESCE(@horafin, ''), @horainicio2, @horafin2)";
            int lastId;
            // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
            using (TransactionScope scope = new TransactionScope())
            {
                using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
                {
                    // A null EmpleadoID is sent as DBNull.Value because an ADO.NET parameter whose Value
                    // is null is not sent as SQL NULL. The second start and end below use the same
                    // mapping.
                    DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID == null ? DBNull.Value : (object) obj.EmpleadoID);
                    DatabaseObj.Current.AddParameter(cmd, "@dia", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Dia);
                    DatabaseObj.Current.AddParameter(cmd, "@horainicio", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraInicio);
                    DatabaseObj.Current.AddParameter(cmd, "@horafin", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraFin);
                    DatabaseObj.Current.AddParameter(cmd, "@horainicio2", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraInicio2 == null ? DBNull.Value : (object) obj.HoraInicio2);
                    DatabaseObj.Current.AddParameter(cmd, "@horafin2", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraFin2 == null ? DBNull.Value : (object) obj.HoraFin2);
                    var result = DatabaseObj.Current.ExecuteNonQuery(cmd);
                }

                lastId = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                scope.Complete();
            }
            obj.EmpleadoHorarioID = lastId;
        }

        /// <summary>
        /// Overwrites every column of the row matched by obj.EmpleadoHorarioID with obj's values.
        /// The ID is used only to find the row and is never changed.
        /// </summary>
        public static void Update(EmpleadoHorarioRow obj)
        {
            string sql =
                "UPDATE EmpleadoHorario SET empleadoid = @empleadoid, dia = COALESCE(@dia,''), horainicio = COALESCE(@horainicio,'0'), horafin = COALESCE(@horafin,''), horainicio2 = @horainicio2, horafin2 = @horafin2 WHERE empleadohorarioid = @empleadohorarioid";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddParameter(cmd, "@empleadohorarioid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.EmpleadoHorarioID);
                DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID == null ? DBNull.Value : (object) obj.EmpleadoID);
                DatabaseObj.Current.AddParameter(cmd, "@dia", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Dia);
                DatabaseObj.Current.AddParameter(cmd, "@horainicio", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraInicio);
                DatabaseObj.Current.AddParameter(cmd, "@horafin", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraFin);
                DatabaseObj.Current.AddParameter(cmd, "@horainicio2", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraInicio2 == null ? DBNull.Value : (object) obj.HoraInicio2);
                DatabaseObj.Current.AddParameter(cmd, "@horafin2", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraFin2 == null ? DBNull.Value : (object) obj.HoraFin2);
                // Exactly one row must change. Zero rows, because the row was deleted or never
                // existed, or more than one row raises DBConcurrencyException.
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                    throw (new DBConcurrencyException());
            }
        }

        /// <summary>
        /// Removes the row with the key's ID. As in Update, any affected count other than one
        /// throws DBConcurrencyException, so deleting an already-deleted row fails instead of
        /// passing silently.
        /// </summary>
        public static void Delete(EmpleadoHorarioRowKey objKey)
        {
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("DELETE FROM EmpleadoHorario WHERE empleadohorarioid = @empleadohorarioid"))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@empleadohorarioid", DbType.Int32, objKey.EmpleadoHorarioID);
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                    throw (new DBConcurrencyException());
            }
        }

    }
}
