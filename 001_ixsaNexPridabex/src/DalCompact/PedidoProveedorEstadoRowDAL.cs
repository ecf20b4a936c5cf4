/*
 * Maps the PedidoProveedorEstado table, which holds supplier order states as an integer ID and an
 * estado text, to PedidoProveedorEstadoRow objects through the shared DatabaseObj.Current. Get and
 * GetList select the two columns in the same order and pass each row to Read. Insert stores only
 * the text and then reads the new ID back into the object. Update and Delete each act on one row
 * by ID and raise DBConcurrencyException when the affected count is not exactly one.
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
    // Control de acceso a datos para la tabla 'PedidoProveedorEstado'
    // </summary>
    // ---------------------------------------------------------------
    internal class PedidoProveedorEstadoRowDAL
    {
        // ---------------------------------------------------------------
        // <summary>
        // Lee el 'record' actual del IDataRecord en el objeto 'PedidoProveedorEstadoRow'.
        // </summary>
        // ---------------------------------------------------------------
        public static void Read(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEstadoRow obj, IDataRecord dr)
        {
            // Values are read by position, so both SELECT statements must keep the order ID first,
            // then estado.
            obj.PedidoProveedorEstadoID = dr.GetInt32(0);
            obj.Estado = dr.GetString(1);
        }

        // ---------------------------------------------------------------
        // <summary>
        // Obtiene el 'record' que coincide con el criterio indicado en el objeto 'PedidoProveedorEstadoRow'.
        // </summary>
        // ---------------------------------------------------------------
        public static void Get(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEstadoRowKey objKey, ixsaNex.Pridabex.Data.Entities.PedidoProveedorEstadoRow obj)
        {
            // The passed object is filled from the matching row. A missing ID throws
            // ArgumentException and leaves obj unchanged.
            string strGetCmd = "SELECT pedidoProveedorEstadoID, estado FROM PedidoProveedorEstado WHERE pedidoProveedorEstadoID = @pedidoProveedorEstadoID";

            using (DbCommand getCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strGetCmd))
            {
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(getCmd, "@pedidoproveedorestadoid", DbType.Int32, objKey.PedidoProveedorEstadoID);

                using (IDataReader dr = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(getCmd))
                {
                    // Only the first returned row is copied into obj.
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
            // Without a WHERE or ORDER BY, every state is loaded in the order the database returns
            // them.
            string strGetListCmd = "SELECT pedidoProveedorEstadoID, estado FROM PedidoProveedorEstado";

            using (DbCommand getListCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strGetListCmd))
            {
                using (IDataReader dr = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteReader(getListCmd))
                {
                    // Each row becomes a new object appended to the given list. The list is not
                    // cleared first, and an empty table adds nothing.
                    while (dr.Read())
                    {
                        ixsaNex.Pridabex.Data.Entities.PedidoProveedorEstadoRow obj = new ixsaNex.Pridabex.Data.Entities.PedidoProveedorEstadoRow();
                        Read(obj, dr);

                        collection.Add(obj);
                    }
                }
            }
        }

        // ---------------------------------------------------------------
        // <summary>
        // Insert records en la fuente de datos con los datos de <see cref="PedidoProveedorEstadoRow"/>. 
        // Asigna la nueva Key al objeto <see cref="PedidoProveedorEstadoRow"/>
        // </summary>
        // ---------------------------------------------------------------
        public static void Insert(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEstadoRow obj)
        {
            DbCommand insertCmd = null;
            // Only the state text is inserted, and the database assigns the ID. A null Estado is
            // replaced by the COALESCE fallback.
            string strInsertCmd = "INSERT INTO PedidoProveedorEstado (estado) VALUES (COALESCE(@estado, ''))";
            using (insertCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strInsertCmd))
            {
                // Size 10 declares the parameter as text of at most ten characters. Precision and
                // scale are 0 because they do not apply to strings.
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(insertCmd, "@estado", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Estado);
                int resultado;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    resultado = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteNonQuery(insertCmd);
                    // The new ID is read as the identity the insert generated.
                    resultado = Convert.ToInt32(ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteScalar(CommandType.Text, @"SELECT @@IDENTITY"));
                    scope.Complete();
                }

                // The assigned ID is written back so the object can be used with Get, Update or
                // Delete.
                obj.PedidoProveedorEstadoID = resultado;
            }
        }

        // ---------------------------------------------------------------
        // <summary>
        // Guarda los cambios en fuente de datos. 
        // Si no se actualiza exactamente un record, lanza DBConcurrencyException.
        // </summary>
        // ---------------------------------------------------------------
        public static void Update(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEstadoRow obj)
        {
            // Only estado is changed, and pedidoproveedorestadoid selects the row. A null Estado
            // is stored as an empty string, as in Insert.
            string strUpdateCmd = "UPDATE PedidoProveedorEstado SET estado = COALESCE(@estado,'') WHERE pedidoproveedorestadoid = @pedidoproveedorestadoid";

            using (DbCommand updateCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strUpdateCmd))
            {
                // obj.PedidoProveedorEstadoID must hold the ID of an existing row, for example one
                // set by Insert or Read.
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@pedidoproveedorestadoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoProveedorEstadoID);
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddParameter(updateCmd, "@estado", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Estado);

                // An ID that matches no row affects 0 rows, which throws DBConcurrencyException
                // instead of silently doing nothing.
                if (ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteNonQuery(updateCmd) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }

        // ---------------------------------------------------------------
        // <summary>
        // Elimina un record de la fuente de datos mediante una <see cref="PedidoProveedorEstadoRowKey"/>
        // </summary>
        // ---------------------------------------------------------------
        public static void Delete(ixsaNex.Pridabex.Data.Entities.PedidoProveedorEstadoRowKey objKey)
        {
            string strDeleteCmd = "DELETE FROM PedidoProveedorEstado WHERE pedidoproveedorestadoid = @pedidoproveedorestadoid";

            using (DbCommand deleteCmd = ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.GetSqlStringCommand(strDeleteCmd))
            {
                ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.AddInParameter(deleteCmd, "@pedidoproveedorestadoid", DbType.Int32, objKey.PedidoProveedorEstadoID);

                // As in Update, any count other than one throws. For example, a second Delete of
                // the same ID finds 0 rows and throws.
                if (ixsaNex.Pridabex.Biz.Data.DatabaseObj.Current.ExecuteNonQuery(deleteCmd) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }

    }
}
