/*
 * Maps rows of the PedidoProveedorEntradaLinea table to and from PedidoProveedorEntradaLineaRow
 * objects. Every method is static and goes through the shared DatabaseObj.Current database object.
 * Get and GetList run SELECTs that list the same nine columns in the same order, and they pass
 * each row to Read, which copies the columns by position. Insert and Update send the eight non-key
 * columns as typed parameters, and Insert then reads back the key the database assigned. Update
 * and Delete expect to affect exactly one row, chosen by pedidoEntradaLineaID, and raise
 * DBConcurrencyException otherwise.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;
    using System.Transactions;

    #pragma warning disable 1591

    // ---------------------------------------------------------------
    // <summary>
    // Control de acceso a datos para la tabla 'PedidoProveedorEntradaLinea'
    // </summary>
    // ---------------------------------------------------------------
    internal class PedidoProveedorEntradaLineaRowDAL
    {
        // ---------------------------------------------------------------
        // <summary>
        // Lee el 'record' actual del IDataRecord en el objeto 'PedidoProveedorEntradaLineaRow'.
        // </summary>
        // ---------------------------------------------------------------
        public static void Read(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaLineaRow obj, IDataRecord dr)
        {
            // Columns are taken by ordinal: 0 is the line ID, 1 the order entry ID, 2 the product
            // ID, and so on up to 8, the subtotal. This order must match the column list of both
            // SELECT statements below, because reordering either one shifts every value into the
            // wrong property.
            obj.PedidoEntradaLineaID = dr.GetInt32(0);
            obj.PedidoEntradaID = dr.GetInt32(1);
            obj.ProductoID = dr.GetInt64(2);
            // Quantity and the three percentage fields are read as double, while cost and subtotal
            // are read as decimal. The stored columns therefore need matching types for these
            // typed getters to succeed.
            obj.Cantidad = dr.GetDouble(3);
            obj.Coste = dr.GetDecimal(4);
            obj.PorcIva = dr.GetDouble(5);
            obj.PorcRE = dr.GetDouble(6);
            obj.Descuento = dr.GetDouble(7);
            obj.SubTotal = dr.GetDecimal(8);
        }

        // ---------------------------------------------------------------
        // <summary>
        // Obtiene el 'record' que coincide con el criterio indicado en el objeto 'PedidoProveedorEntradaLineaRow'.
        // </summary>
        // ---------------------------------------------------------------
        public static void Get(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaLineaRowKey objKey, ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaLineaRow obj)
        {
            // The method fills the object the caller passes in rather than returning a new one. If
            // no row matches the key, it throws ArgumentException and obj keeps whatever values it
            // held before.
            string strGetCmd = "SELECT pedidoEntradaLineaID, pedidoEntradaID, productoID, cantidad, coste, porcIva, porcRE, descuento, subTotal FROM PedidoProveedorEntradaLinea WHERE pedidoEntradaLineaID = @pedidoEntradaLineaID";

            using (DbCommand getCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strGetCmd))
            {
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(getCmd, "@pedidoentradalineaid", DbType.Int32, objKey.PedidoEntradaLineaID);

                using (IDataReader dr = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(getCmd))
                {
                    // Only the first row the reader returns is copied into obj. When the key
                    // matches nothing, control goes to the else branch.
                    if (dr.Read())
                    {
                        Read(obj, dr);
                    }
                        else
                    {
                        throw new ArgumentException();
                    }
                }
            }
        }

        // ---------------------------------------------------------------
        // <summary>
        // Lee los 'records' de la fuente de datos en la colección IList.
        // </summary>
        // ---------------------------------------------------------------
        public static void GetList(IList collection)
        {
            // There is no WHERE or ORDER BY clause. Every line of every order is loaded, in
            // whatever order the database returns them.
            string strGetListCmd = "SELECT pedidoEntradaLineaID, pedidoEntradaID, productoID, cantidad, coste, porcIva, porcRE, descuento, subTotal FROM PedidoProveedorEntradaLinea";

            using (DbCommand getListCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strGetListCmd))
            {
                using (IDataReader dr = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(getListCmd))
                {
                    // Rows are appended to the given list, which is not cleared first, so an empty
                    // table leaves it unchanged. A new object is created for each row, so list
                    // entries never share state.
                    while (dr.Read())
                    {
                        ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaLineaRow obj = new ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaLineaRow();
                        Read(obj, dr);

                        collection.Add(obj);
                    }
                }
            }
        }

        // ---------------------------------------------------------------
        // <summary>
        // Insert records en la fuente de datos con los datos de <see cref="PedidoProveedorEntradaLineaRow"/>. 
        // Asigna la nueva Key al objeto <see cref="PedidoProveedorEntradaLineaRow"/>
        // </summary>
        // ---------------------------------------------------------------
        public static void Insert(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaLineaRow obj)
        {
            DbCommand insertCmd = null;
            // The key column is left out so the database assigns it. Each COALESCE replaces a null
            // parameter with the literal '0' before storing it.
            string strInsertCmd = "INSERT INTO PedidoProveedorEntradaLinea (pedidoentradaid, productoid, cantidad, coste, porciva, porcre, descuento, subtotal) VALUES (COALESCE(@pedidoentradaid, '0'), COALESCE(@productoid, '0'), COALESCE(@cantidad, '0'), COALESCE(@coste, '0'), COALESCE(@porciva, '0'), COALESCE(@porcre, '0'), COALESCE(@descuento, '0'), COALESCE(@subtotal, '0'))";
            using (insertCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strInsertCmd))
            {

                // The arguments after the type are size, direction, nullable, precision, scale, source
                // column, row version and value. The integer IDs use precision 10 and 19, the doubles
                // 38, and the two Currency values precision 19 with 4 decimal places.
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@pedidoentradaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoEntradaID);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@cantidad", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Cantidad);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Coste);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@porciva", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcIva);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@porcre", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcRE);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@descuento", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Descuento);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@subtotal", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.SubTotal);
                int resultado;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    resultado = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteNonQuery(insertCmd);
                    // The new key is the identity the insert generated.
                    resultado = Convert.ToInt32(ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteScalar(CommandType.Text, @"SELECT @@IDENTITY"));
                    scope.Complete();
                }

                // The key is written back into obj so later Update, Delete or Get calls can address
                // the stored row.
                obj.PedidoEntradaLineaID = resultado;
            }
        }

        // ---------------------------------------------------------------
        // <summary>
        // Guarda los cambios en fuente de datos. 
        // Si no se actualiza exactamente un record, lanza DBConcurrencyException.
        // </summary>
        // ---------------------------------------------------------------
        public static void Update(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaLineaRow obj)
        {
            // Every non-key column is overwritten from obj, and a null parameter is stored as '0'.
            // The row is chosen only by pedidoentradalineaid, so obj.PedidoEntradaLineaID must
            // already hold a stored key, such as the one Insert assigned.
            string strUpdateCmd = "UPDATE PedidoProveedorEntradaLinea SET pedidoentradaid = COALESCE(@pedidoentradaid,'0'), productoid = COALESCE(@productoid,'0'), cantidad = COALESCE(@cantidad,'0'), coste = COALESCE(@coste,'0'), porciva = COALESCE(@porciva,'0'), porcre = COALESCE(@porcre,'0'), descuento = COALESCE(@descuento,'0'), subtotal = COALESCE(@subtotal,'0') WHERE pedidoentradalineaid = @pedidoentradalineaid";

            using (DbCommand updateCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strUpdateCmd))
            {
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@pedidoentradalineaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoEntradaLineaID);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@pedidoentradaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoEntradaID);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@cantidad", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Cantidad);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Coste);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@porciva", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcIva);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@porcre", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcRE);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@descuento", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Descuento);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@subtotal", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.SubTotal);

                // A count other than one raises DBConcurrencyException. For example, 0 rows are
                // affected when the line was deleted after it was read. No retry is attempted.
                if (ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteNonQuery(updateCmd) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }

        // ---------------------------------------------------------------
        // <summary>
        // Elimina un record de la fuente de datos mediante una <see cref="PedidoProveedorEntradaLineaRowKey"/>
        // </summary>
        // ---------------------------------------------------------------
        public static void Delete(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEntradaLineaRowKey objKey)
        {
            // Delete keeps the same one-row rule as Update.
            string strDeleteCmd = "DELETE FROM PedidoProveedorEntradaLinea WHERE pedidoentradalineaid = @pedidoentradalineaid";

            using (DbCommand deleteCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strDeleteCmd))
            {
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(deleteCmd, "@pedidoentradalineaid", DbType.Int32, objKey.PedidoEntradaLineaID);

                // Deleting an ID that no longer exists affects 0 rows, so the check fails and
                // DBConcurrencyException is thrown.
                if (ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteNonQuery(deleteCmd) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }

    }
}
