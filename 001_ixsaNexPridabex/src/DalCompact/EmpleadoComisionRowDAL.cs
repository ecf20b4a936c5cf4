/*
 * Reads and writes employee commission rows in the EmpleadoComision table: an employee, an
 * optional department, an optional minimum amount, and separate product and service percentages.
 * Each static method builds a SQL text command on DatabaseObj.Current. Get and GetList hand every
 * reader record to Read. Insert reads back the identity it generated to set the object's key,
 * and Update and Delete require exactly one affected row or throw DBConcurrencyException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    internal class EmpleadoComisionRowDAL
    {
        /// <summary>
        /// Ordinals follow the SELECT lists in Get and GetList. The employee GUID is read with no
        /// null check, so that column must hold a value. Department, minimum amount and both
        /// percentages become null when the column is NULL; for example, a NULL departamentoID
        /// gives DepartamentoID == null.
        /// </summary>
        public static void Read(EmpleadoComisionRow obj, IDataRecord dr)
        {
            obj.EmpleadoComisionID = dr.GetInt32(0);
            obj.EmpleadoID = dr.GetGuid(1);
            obj.DepartamentoID = dr.IsDBNull(2) ? null : (System.Int32?) dr.GetInt32(2);
            obj.ImporteMinimo = dr.IsDBNull(3) ? null : (System.Decimal?) dr.GetDecimal(3);
            obj.PorcProducto = dr.IsDBNull(4) ? null : (System.Double?) dr.GetDouble(4);
            obj.PorcServicio = dr.IsDBNull(5) ? null : (System.Double?) dr.GetDouble(5);
        }

        /// <summary>
        /// Loads the single row whose ID matches the key into the caller's obj. If no row matches,
        /// it throws ArgumentException and obj keeps its previous values.
        /// </summary>
        public static void Get(EmpleadoComisionRowKey objKey, EmpleadoComisionRow obj)
        {
            string sql = "SELECT empleadoComisionID, empleadoID, departamentoID, importeMinimo, porcProducto, porcServicio" +
                " FROM EmpleadoComision" +
                " WHERE empleadoComisionID = @empleadoComisionID";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@empleadocomisionid", DbType.Int32, objKey.EmpleadoComisionID);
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
        /// Appends one new EmpleadoComisionRow per table row to the caller's collection, keeping
        /// whatever it already held. An empty table leaves it unchanged.
        /// </summary>
        public static void GetList(System.Collections.IList collection)
        {
            string sql = "SELECT empleadoComisionID, empleadoID, departamentoID, importeMinimo, porcProducto, porcServicio" +
                " FROM EmpleadoComision";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        EmpleadoComisionRow obj = new EmpleadoComisionRow();
                        Read(obj, dr);
                        collection.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts without the ID column and then sets obj's key from the generated identity.
        /// EmpleadoID is bound as it is, while the four optional values are mapped to DBNull.Value
        /// when null so the database receives SQL NULL.
        /// </summary>
        public static void Insert(EmpleadoComisionRow obj)
        {
            string sql =
                "INSERT INTO EmpleadoComision (empleadoid, departamentoid, importeminimo, porcproducto, porcservicio) VALUES (COALESCE(@empleadoid, ''), @departamentoid, @importeminimo, @porcproducto, @porcservicio)";
            DbCommand cmd;
            int lastId;
            // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
            using (TransactionScope scope = new TransactionScope())
            {
                using (cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
                {
                    DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID);
                    DatabaseObj.Current.AddParameter(cmd, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.DepartamentoID == null ? DBNull.Value : (object) obj.DepartamentoID);
                    // ImporteMinimo is described as Currency with precision 19 and scale 4, meaning up to
                    // 19 digits with 4 after the decimal point.
                    DatabaseObj.Current.AddParameter(cmd, "@importeminimo", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.ImporteMinimo == null ? DBNull.Value : (object) obj.ImporteMinimo);
                    DatabaseObj.Current.AddParameter(cmd, "@porcproducto", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcProducto == null ? DBNull.Value : (object) obj.PorcProducto);
                    DatabaseObj.Current.AddParameter(cmd, "@porcservicio", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcServicio == null ? DBNull.Value : (object) obj.PorcServicio);
                    var result = DatabaseObj.Current.ExecuteNonQuery(cmd);
                }

                lastId = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                scope.Complete();
            }
            obj.EmpleadoComisionID = lastId;
        }

        /// <summary>
        /// Replaces the employee, department, minimum and both percentages of the row identified by
        /// obj.EmpleadoComisionID. Nullable fields are written as NULL when obj holds null, so an
        /// update can clear a department or percentage.
        /// </summary>
        public static void Update(EmpleadoComisionRow obj)
        {
            string sql =
                "UPDATE EmpleadoComision SET empleadoid = COALESCE(@empleadoid,'0'), departamentoid = @departamentoid, importeminimo = @importeminimo, porcproducto = @porcproducto, porcservicio = @porcservicio WHERE empleadocomisionid = @empleadocomisionid";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddParameter(cmd, "@empleadocomisionid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.EmpleadoComisionID);
                DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID);
                DatabaseObj.Current.AddParameter(cmd, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.DepartamentoID == null ? DBNull.Value : (object) obj.DepartamentoID);
                DatabaseObj.Current.AddParameter(cmd, "@importeminimo", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.ImporteMinimo == null ? DBNull.Value : (object) obj.ImporteMinimo);
                DatabaseObj.Current.AddParameter(cmd, "@porcproducto", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcProducto == null ? DBNull.Value : (object) obj.PorcProducto);
                DatabaseObj.Current.AddParameter(cmd, "@porcservicio", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcServicio == null ? DBNull.Value : (object) obj.PorcServicio);
                // An affected count other than one, such as zero when the row has already been
                // removed, throws DBConcurrencyException.
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                    throw (new DBConcurrencyException());
            }
        }

        /// <summary>
        /// Deletes by ID and throws DBConcurrencyException unless exactly one row was removed.
        /// </summary>
        public static void Delete(EmpleadoComisionRowKey objKey)
        {
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("DELETE FROM EmpleadoComision WHERE empleadocomisionid = @empleadocomisionid"))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@empleadocomisionid", DbType.Int32, objKey.EmpleadoComisionID);
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                    throw (new DBConcurrencyException());
            }
        }

    }
}
