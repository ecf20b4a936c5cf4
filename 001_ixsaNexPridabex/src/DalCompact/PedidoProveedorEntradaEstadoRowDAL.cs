/*
 * Maps the two-column PedidoProveedorEntradaEstado table, an integer id and a text estado, to and
 * from PedidoProveedorEntradaEstadoRow objects. It follows the same pattern as the two row classes
 * above: Read works by ordinal, Get and GetList share one column list, Insert reads back its key,
 * and Update and Delete require exactly one affected row.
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

    internal class PedidoProveedorEntradaEstadoRowDAL
    {
        /// <summary>
        /// Ordinal 0 is the id and ordinal 1 the text. GetString expects estado to be non-null.
        /// </summary>
        public static void Read(PedidoProveedorEntradaEstadoRow obj, IDataRecord dr)
        {
            obj.PedidoProveedorEntradaEstadoID = dr.GetInt32(0);
            obj.Estado = dr.GetString(1);
        }

        /// <summary>
        /// Throws ArgumentException when no row has the key. Otherwise it fills obj in place.
        /// </summary>
        public static void Get(PedidoProveedorEntradaEstadoRowKey objKey, PedidoProveedorEntradaEstadoRow obj)
        {
            string commandText = "SELECT pedidoProveedorEntradaEstadoID, estado FROM PedidoProveedorEntradaEstado WHERE pedidoProveedorEntradaEstadoID = @pedidoProveedorEntradaEstadoID";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoproveedorentradaestadoid", DbType.Int32, objKey.PedidoProveedorEntradaEstadoID);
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
        /// Appends all rows to the caller's collection without clearing it. There is no ORDER BY,
        /// so a caller that needs the list in a set order has to sort it.
        /// </summary>
        public static void GetList(IList collection)
        {
            string commandText = "SELECT pedidoProveedorEntradaEstadoID, estado FROM PedidoProveedorEntradaEstado";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (dataReader.Read())
                    {
                        PedidoProveedorEntradaEstadoRow obj = new PedidoProveedorEntradaEstadoRow();
                        Read(obj, dataReader);
                        collection.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Only estado is inserted, and a null Estado is stored as an empty string through
        /// COALESCE. The parameter is declared with a size of 10.
        /// </summary>
        public static void Insert(PedidoProveedorEntradaEstadoRow obj)
        {
            DbCommand sqlStringCommand;
            int newID;
            string commandText = "INSERT INTO PedidoProveedorEntradaEstado (estado) VALUES (COALESCE(@estado, ''))";
            // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
            using (TransactionScope scope = new TransactionScope())
            {
                using (sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
                {
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@estado", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Estado);
                    newID = DatabaseObj.Current.ExecuteNonQuery(sqlStringCommand);
                }
                // Reads the generated identity back as the new row's key and stores it in obj.
                newID = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                scope.Complete();
            }
            obj.PedidoProveedorEntradaEstadoID = newID;
        }
        /// <summary>
        /// A null Estado is stored as an empty string, as in Insert.
        /// </summary>
        public static void Update(PedidoProveedorEntradaEstadoRow obj)
        {
            string commandText = "UPDATE PedidoProveedorEntradaEstado SET estado = COALESCE(@estado,'') WHERE pedidoproveedorentradaestadoid = @pedidoproveedorentradaestadoid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter(dbCommand, "@pedidoproveedorentradaestadoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoProveedorEntradaEstadoID);
                DatabaseObj.Current.AddParameter(dbCommand, "@estado", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Estado);
                // Zero affected rows, as for an id that no longer exists, throw
                // DBConcurrencyException.
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }
        /// <summary>
        /// Removes one status by id. Any count other than one deleted row throws
        /// DBConcurrencyException.
        /// </summary>
        public static void Delete(PedidoProveedorEntradaEstadoRowKey objKey)
        {
            string commandText = "DELETE FROM PedidoProveedorEntradaEstado WHERE pedidoproveedorentradaestadoid = @pedidoproveedorentradaestadoid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoproveedorentradaestadoid", DbType.Int32, objKey.PedidoProveedorEntradaEstadoID);
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }
    }
}
