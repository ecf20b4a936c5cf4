/*
 * Maps rows of the ProveedorProducto table to ProveedorProductoRow objects and back, running
 * parameterized SQL text through DatabaseObj.Current. Get and GetList run the same five-column
 * SELECT and hand each reader row to Read, which depends on that column order. Insert, Update and
 * Delete write from the object's properties. Insert then stores the new key on the object, and
 * Update and Delete treat any affected-row count other than one as a conflict.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Collections;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Transactions;
namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Holds only static methods, so callers need no instance, and every method builds its commands
    /// through DatabaseObj.Current.
    /// </summary>
    internal class ProveedorProductoRowDAL
    {
        /// <summary>
        /// Reads by ordinal, so columns 0 to 4 must arrive as key, supplier, product, cost and
        /// reference, as both SELECTs list them; only cost and reference are checked for NULL.
        /// </summary>
        public static void Read(ProveedorProductoRow obj, IDataRecord dr)
        {
            // Set values to object fields.
            obj.ProveedorProductoID = dr.GetInt32(0);
            obj.ProveedorID = dr.GetGuid(1);
            obj.ProductoID = dr.GetInt64(2);
            // A NULL cost becomes a null decimal? rather than zero, so callers can tell a missing
            // cost from a free one.
            obj.Coste = dr.IsDBNull(3) ? (decimal?)null : dr.GetDecimal(3);
            obj.Referencia = dr.IsDBNull(4) ? null : dr.GetString(4);
        }
        /// <summary>
        /// Fills the caller's object in place; when no row has the key it throws ArgumentException
        /// and leaves obj unchanged.
        /// </summary>
        public static void Get(ProveedorProductoRowKey objKey, ProveedorProductoRow obj)
        {
            // Create the command object.
            string sql = "SELECT proveedorProductoID, proveedorID, productoID, coste, referencia " +
                         "FROM ProveedorProducto " +
                         "WHERE proveedorProductoID = @proveedorProductoID";
            // The nested using blocks dispose the reader first, then the command.
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                // Add parameters to command object. 
                DatabaseObj.Current.AddInParameter(cmd, "@proveedorproductoid", DbType.Int32, objKey.ProveedorProductoID);

                // Execute the query
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    // Read the reader
                    if (dr.Read())
                        Read(obj, dr);
                    else
                        throw new ArgumentException();
                }
            }
        }
        /// <summary>
        /// Appends to the given list without clearing it, so items already there stay; an empty
        /// table adds nothing.
        /// </summary>
        public static void GetList(IList collection)
        {
            // Create the command object.
            string sql = "SELECT proveedorProductoID, proveedorID, productoID, coste, referencia " +
                         "FROM ProveedorProducto";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                // Execute the query
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        // A new object is made for each row so that every list entry is a separate
                        // instance.
                        ProveedorProductoRow obj = new ProveedorProductoRow();
                        Read(obj, dr);
                        collection.Add(obj);
                    }
                }
            }
        }
        /// <summary>
        /// After the INSERT runs, the identity it generated is taken as the
        /// new row's key and written to obj.ProveedorProductoID.
        /// </summary>
        public static void Insert(ProveedorProductoRow obj)
        {
            // Create the command object.
            string sql = @"INSERT INTO ProveedorProducto (proveedorid, productoid, coste, referencia) 
                           VALUES (COALESCE(@proveedorid, ''), COALESCE(@productoid, '0'), @coste, @referencia)";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                // Add parameters to command object.
                DatabaseObj.Current.AddParameter(cmd, "@proveedorid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ProveedorID);
                DatabaseObj.Current.AddParameter(cmd, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID);
                // Cost goes as Currency with precision 19 and scale 4; a cost without a value is sent
                // as DBNull, so the column stores NULL rather than zero.
                DatabaseObj.Current.AddParameter(cmd, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Coste.HasValue ? (object)obj.Coste : DBNull.Value);
                // Reference is sent with size 15, and a null reference becomes DBNull.
                DatabaseObj.Current.AddParameter(cmd, "@referencia", DbType.String, 15, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Referencia != null ? (object)obj.Referencia : DBNull.Value);

                int i;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    // Execute the command
                    i = DatabaseObj.Current.ExecuteNonQuery(cmd);

                    // Retrieve the key value of the record just inserted
                    i = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                    scope.Complete();
                }
                obj.ProveedorProductoID = i;
            }
        }
        /// <summary>
        /// Overwrites every non-key column of the row whose key matches obj.ProveedorProductoID
        /// with the object's current values.
        /// </summary>
        public static void Update(ProveedorProductoRow obj)
        {
            // Create the command object.
            string sql = "UPDATE ProveedorProducto " +
                         "SET proveedorid = COALESCE(@proveedorid,'0'), " +
                         "productoid = COALESCE(@productoid,''), " +
                         "coste = @coste, " +
                         "referencia = @referencia " +
                         "WHERE proveedorproductoid = @proveedorproductoid";
            // Exactly one affected row is expected; zero, as when the row has been deleted
            // meanwhile, raises DBConcurrencyException.
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                // Add parameters to command object.
                DatabaseObj.Current.AddParameter(cmd, "@proveedorproductoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ProveedorProductoID);
                DatabaseObj.Current.AddParameter(cmd, "@proveedorid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ProveedorID);
                DatabaseObj.Current.AddParameter(cmd, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID);
                DatabaseObj.Current.AddParameter(cmd, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Coste.HasValue ? (object)obj.Coste : DBNull.Value);
                DatabaseObj.Current.AddParameter(cmd, "@referencia", DbType.String, 15, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Referencia != null ? (object)obj.Referencia : DBNull.Value);

                // Execute the command
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                    throw new DBConcurrencyException();
            }
        }
        /// <summary>
        /// Removes by key only; a missing row gives zero affected rows and so
        /// DBConcurrencyException, which means deleting the same key twice fails the second time.
        /// </summary>
        public static void Delete(ProveedorProductoRowKey objKey)
        {
            // Create the command object.
            string sql = "DELETE FROM ProveedorProducto " +
                         "WHERE proveedorproductoid = @proveedorproductoid";
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                // Add parameters to command object. 
                DatabaseObj.Current.AddInParameter(cmd, "@proveedorproductoid", DbType.Int32, objKey.ProveedorProductoID);

                // Execute the query
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                    throw new DBConcurrencyException();
            }
        }
    }
}
