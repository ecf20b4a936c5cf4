/*
 * Maps rows of the PedidoProveedorLinea table to and from PedidoProveedorLineaRow objects through
 * static calls on DatabaseObj.Current, and keeps no state of its own between calls. Read copies
 * one record by column position. Get and GetList both feed Read a SELECT whose columns are listed
 * in that same order. Insert writes every field except the key and then reads the key back, Update
 * rewrites all fields of the row with a given key, and Delete removes that row. Update and Delete
 * treat any affected-row count other than one as a concurrency failure.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using ixsaNex.Pridabex.Biz.Data;
    using ixsaNex.Pridabex.Data.Entities;
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;
    using System.Transactions;

    internal class PedidoProveedorLineaRowDAL
    {
        /// <summary>
        /// Reads by ordinal, so this order must stay in step with the column lists in Get and
        /// GetList. For example, ordinal 2 is productoID, read as a 64-bit value, while the other
        /// ids are read as 32-bit. None of these getters checks for DB null first, so every column
        /// is expected to hold a value.
        /// </summary>
        public static void Read(PedidoProveedorLineaRow obj, IDataRecord dr)
        {
            obj.PedidoProveedorLineaID = dr.GetInt32(0);
            obj.PedidoProveedorID = dr.GetInt32(1);
            obj.ProductoID = dr.GetInt64(2);
            obj.Cantidad = dr.GetInt32(3);
            obj.Coste = dr.GetDecimal(4);
            obj.PorcIva = dr.GetDouble(5);
            obj.PorcRE = dr.GetDouble(6);
            obj.Descuento = dr.GetDouble(7);
            obj.SubTotal = dr.GetDecimal(8);
        }

        /// <summary>
        /// Fills the caller's object in place rather than returning a new one. When no row has the
        /// given key the reader yields nothing, an ArgumentException is thrown, and obj is left
        /// untouched.
        /// </summary>
        public static void Get(PedidoProveedorLineaRowKey objKey, PedidoProveedorLineaRow obj)
        {
            string commandText = "SELECT pedidoProveedorLineaID, pedidoProveedorID, productoID, cantidad, coste, porcIva, porcRE, descuento, subTotal FROM PedidoProveedorLinea WHERE pedidoProveedorLineaID = @pedidoProveedorLineaID";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoproveedorlineaid", DbType.Int32, objKey.PedidoProveedorLineaID);
                using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    if (reader.Read())
                    {
                        Read(obj, reader);
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
            }
        }
        /// <summary>
        /// Appends every line in the table to the caller's collection without clearing it first, so
        /// calling it twice on the same list duplicates the entries. An empty table leaves the
        /// collection as it was. There is no ORDER BY, so the rows come in whatever order the
        /// database returns.
        /// </summary>
        public static void GetList(IList collection)
        {
            string commandText = "SELECT pedidoProveedorLineaID, pedidoProveedorID, productoID, cantidad, coste, porcIva, porcRE, descuento, subTotal FROM PedidoProveedorLinea";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (dataReader.Read())
                    {
                        PedidoProveedorLineaRow obj = new PedidoProveedorLineaRow();
                        Read(obj, dataReader);
                        collection.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// The key column is left out of the INSERT so that the database assigns it. Each COALESCE
        /// turns a null parameter into the literal '0', converted to the column's type.
        /// </summary>
        public static void Insert(PedidoProveedorLineaRow obj)
        {
            DbCommand sqlStringCommand;
            int newID;
            string commandText = "INSERT INTO PedidoProveedorLinea (pedidoproveedorid, productoid, cantidad, coste, porciva, porcre, descuento, subtotal) VALUES (COALESCE(@pedidoproveedorid, '0'), COALESCE(@productoid, '0'), COALESCE(@cantidad, '0'), COALESCE(@coste, '0'), COALESCE(@porciva, '0'), COALESCE(@porcre, '0'), COALESCE(@descuento, '0'), COALESCE(@subtotal, '0'))";
            // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
            using (TransactionScope scope = new TransactionScope())
            {
                using (sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
                {
                    // In these AddParameter calls the two arguments after the nullable flag are precision
                    // and scale. Only the Currency parameters carry a scale of 4, which keeps four decimal
                    // places.
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@pedidoproveedorid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoProveedorID);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 0x13, 0, null, DataRowVersion.Current, obj.ProductoID);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@cantidad", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Cantidad);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.Coste);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@porciva", DbType.Double, 0, ParameterDirection.Input, true, 0x26, 0, null, DataRowVersion.Current, obj.PorcIva);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@porcre", DbType.Double, 0, ParameterDirection.Input, true, 0x26, 0, null, DataRowVersion.Current, obj.PorcRE);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@descuento", DbType.Double, 0, ParameterDirection.Input, true, 0x26, 0, null, DataRowVersion.Current, obj.Descuento);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@subtotal", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.SubTotal);
                    newID = DatabaseObj.Current.ExecuteNonQuery(sqlStringCommand);
                }
                // The new key is taken as the identity the insert generated. It is written back
                // into obj so the caller can later pass it to Update or Delete.
                newID = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                scope.Complete();
            }
            obj.PedidoProveedorLineaID = newID;
        }
        /// <summary>
        /// Overwrites every column of the row whose key is obj.PedidoProveedorLineaID, applying the
        /// same null-to-'0' substitution as Insert.
        /// </summary>
        public static void Update(PedidoProveedorLineaRow obj)
        {
            string commandText = "UPDATE PedidoProveedorLinea SET pedidoproveedorid = COALESCE(@pedidoproveedorid,'0'), productoid = COALESCE(@productoid,'0'), cantidad = COALESCE(@cantidad,'0'), coste = COALESCE(@coste,'0'), porciva = COALESCE(@porciva,'0'), porcre = COALESCE(@porcre,'0'), descuento = COALESCE(@descuento,'0'), subtotal = COALESCE(@subtotal,'0') WHERE pedidoproveedorlineaid = @pedidoproveedorlineaid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter(dbCommand, "@pedidoproveedorlineaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoProveedorLineaID);
                DatabaseObj.Current.AddParameter(dbCommand, "@pedidoproveedorid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoProveedorID);
                DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 0x13, 0, null, DataRowVersion.Current, obj.ProductoID);
                DatabaseObj.Current.AddParameter(dbCommand, "@cantidad", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Cantidad);
                DatabaseObj.Current.AddParameter(dbCommand, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.Coste);
                DatabaseObj.Current.AddParameter(dbCommand, "@porciva", DbType.Double, 0, ParameterDirection.Input, true, 0x26, 0, null, DataRowVersion.Current, obj.PorcIva);
                DatabaseObj.Current.AddParameter(dbCommand, "@porcre", DbType.Double, 0, ParameterDirection.Input, true, 0x26, 0, null, DataRowVersion.Current, obj.PorcRE);
                DatabaseObj.Current.AddParameter(dbCommand, "@descuento", DbType.Double, 0, ParameterDirection.Input, true, 0x26, 0, null, DataRowVersion.Current, obj.Descuento);
                DatabaseObj.Current.AddParameter(dbCommand, "@subtotal", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.SubTotal);
                // Exactly one row must change. Zero affected rows, as when the line was deleted
                // after it was read, raise DBConcurrencyException, which a caller can tell apart
                // from the ArgumentException that Get throws for a missing key.
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }
        /// <summary>
        /// Removes the single line with the given key. As in Update, any count other than one
        /// affected row throws DBConcurrencyException, so deleting a line that is already gone
        /// fails rather than passing silently.
        /// </summary>
        public static void Delete(PedidoProveedorLineaRowKey objKey)
        {
            string commandText = "DELETE FROM PedidoProveedorLinea WHERE pedidoproveedorlineaid = @pedidoproveedorlineaid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoproveedorlineaid", DbType.Int32, objKey.PedidoProveedorLineaID);
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }
    }
}
