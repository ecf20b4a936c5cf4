/*
 * Stores employees' vacation days in the EmpleadoVacacion table, one row per employee GUID and
 * date. It offers single-row Get, Insert, Update and Delete through SQL text commands on
 * DatabaseObj.Current, but no list method. Insert reads its generated identity back into the
 * object, and Update and Delete require exactly one affected row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    internal class EmpleadoVacacionRowDAL
    {
        /// <summary>
        /// Reads ordinals 0 to 2 in the order of Get's SELECT list. None of the columns is checked
        /// for NULL, so each must hold a value.
        /// </summary>
        public static void Read(EmpleadoVacacionRow obj, IDataRecord dr)
        {
            obj.EmpleadoVacacionID = dr.GetInt32(0);
            obj.EmpleadoID = dr.GetGuid(1);
            obj.Fecha = dr.GetDateTime(2);
        }

        /// <summary>
        /// Fills obj from the row with the key's ID, or throws ArgumentException when no row
        /// matches.
        /// </summary>
        public static void Get(EmpleadoVacacionRowKey objKey, EmpleadoVacacionRow obj)
        {
            string sql = "SELECT empleadoVacacionID, empleadoID, fecha" +
                " FROM EmpleadoVacacion" +
                " WHERE empleadoVacacionID = @empleadoVacacionID";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@empleadovacacionid", DbType.Int32, objKey.EmpleadoVacacionID);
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
        /// Both EmpleadoID and Fecha are non-nullable on the entity, so they are bound directly
        /// without a DBNull mapping.
        /// </summary>
        public static void Insert(EmpleadoVacacionRow obj)
        {
            string sql =
                "INSERT INTO EmpleadoVacacion (empleadoid, fecha) VALUES (COALESCE(@empleadoid, ''), COALESCE(@fecha, ''))";
            int lastId;
            // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
            using (TransactionScope scope = new TransactionScope())
            {
                using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
                {
                    DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID);
                    DatabaseObj.Current.AddParameter(cmd, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Fecha);
                    var result = DatabaseObj.Current.ExecuteNonQuery(cmd);
                }

                lastId = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                scope.Complete();
            }
            obj.EmpleadoVacacionID = lastId;
        }

        /// <summary>
        /// Rewrites the employee and date of the row matched by obj.EmpleadoVacacionID.
        /// </summary>
        public static void Update(EmpleadoVacacionRow obj)
        {
            string sql =
                "UPDATE EmpleadoVacacion SET empleadoid = COALESCE(@empleadoid,'0'), fecha = COALESCE(@fecha,'') WHERE empleadovacacionid = @empleadovacacionid";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddParameter(cmd, "@empleadovacacionid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.EmpleadoVacacionID);
                DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID);
                DatabaseObj.Current.AddParameter(cmd, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Fecha);
                // Zero or several affected rows both raise DBConcurrencyException.
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                    throw (new DBConcurrencyException());
            }
        }

        /// <summary>
        /// Removing a row that no longer exists affects zero rows and therefore throws
        /// DBConcurrencyException.
        /// </summary>
        public static void Delete(EmpleadoVacacionRowKey objKey)
        {
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("DELETE FROM EmpleadoVacacion WHERE empleadovacacionid = @empleadovacacionid"))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@empleadovacacionid", DbType.Int32, objKey.EmpleadoVacacionID);
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                    throw (new DBConcurrencyException());
            }
        }

    }
}
