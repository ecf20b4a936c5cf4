/*
 * Maps rows of the PedidoProveedor table to PedidoProveedorRow objects through
 * DatabaseObj.Current. Get and GetList pass their readers to Read, which depends on the column
 * order of their SELECT lists. Orders are keyed by an Int32 that Insert never sends: after the
 * insert, Insert reads back the identity it generated and stores it in obj. FechaEnvio is the
 * only nullable column and is mapped between null and DBNull in both directions. Update and Delete
 * throw DBConcurrencyException unless exactly one row is affected.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Data.Common;
    using System.Collections;
    using System.Transactions;
    using ixsaNex.Pridabex.Data.Entities;
    using ixsaNex.Pridabex.Biz.Data;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    /// <summary>
    /// This class is the datasource for the PedidoProveedorRow class.
    /// </summary>
    internal class PedidoProveedorRowDAL
    {
        /// <summary>
        /// Fills obj from the current record by ordinal. Ordinal 0 is the order id, 1 the supplier
        /// Guid, 2 the date, 3 to 5 the decimal base, tax and total, 6 the Int32 estado and 7 the
        /// send date. Only ordinal 7 is checked for DBNull.
        /// </summary>
        public static void Read(PedidoProveedorRow obj, IDataRecord dr)
        {
            obj.PedidoProveedorID = dr.GetInt32(0);
            obj.ProveedorID = dr.GetGuid(1);
            obj.Fecha = dr.GetDateTime(2);
            obj.BaseImponible = dr.GetDecimal(3);
            obj.TotalImpuesto = dr.GetDecimal(4);
            obj.Total = dr.GetDecimal(5);
            obj.Estado = dr.GetInt32(6);
            // The cast to DateTime? gives both branches of the conditional one type; C# finds no
            // common type between a bare null and DateTime.
            obj.FechaEnvio = dr.IsDBNull(7) ? (System.Nullable<System.DateTime>)null : dr.GetDateTime(7);
        }

        /// <summary>
        /// Fills the caller's obj with the order whose id is objKey.PedidoProveedorID. It throws
        /// ArgumentException when no row matches, leaving obj unchanged.
        /// </summary>
        public static void Get(PedidoProveedorRowKey objKey, PedidoProveedorRow obj)
        {
            string commandText = @"SELECT pedidoProveedorID, proveedorID, fecha, baseImponible, totalImpuesto, total, estado, FechaEnvio FROM PedidoProveedor WHERE pedidoProveedorID = @pedidoProveedorID";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoproveedorid", DbType.Int32, objKey.PedidoProveedorID);
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    if (dr.Read())
                    {
                        Read(obj, dr);
                        return;
                    }
                    throw new System.ArgumentException();
                }
            }
        }

        /// <summary>
        /// Appends every order of every supplier to collection, in database order and without
        /// clearing the collection first; an empty table adds nothing.
        /// </summary>
        public static void GetList(IList collection)
        {
            string commandText = @"SELECT pedidoProveedorID, proveedorID, fecha, baseImponible, totalImpuesto, total, estado, FechaEnvio FROM PedidoProveedor";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        PedidoProveedorRow obj = new PedidoProveedorRow();
                        Read(obj, dr);
                        collection.Add(obj);
                    }
                }
            }
        }

        public static void Insert(PedidoProveedorRow obj)
        {
            // The id column is left out of the column list, so the database assigns it. Null money
            // and estado values fall back to '0' through COALESCE, while fechaenvio is inserted as
            // given so that it can stay NULL.
            string commandText = "INSERT INTO PedidoProveedor (proveedorid, fecha, baseimponible, totalimpuesto, total, estado, fechaenvio) VALUES (COALESCE(@proveedorid, ''), COALESCE(@fecha, ''), COALESCE(@baseimponible, '0'), COALESCE(@totalimpuesto, '0'), COALESCE(@total, '0'), COALESCE(@estado, '0'), @fechaenvio)";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter(dbCommand, "@proveedorid", DbType.Guid, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.ProveedorID);
                DatabaseObj.Current.AddParameter(dbCommand, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Fecha);
                // Currency with precision 19 and scale 4 sends the amount with four decimal places;
                // the same settings are used for the tax and the total.
                DatabaseObj.Current.AddParameter(dbCommand, "@baseimponible", DbType.Currency, 0, ParameterDirection.Input, true, ((byte)(19)), ((byte)(4)), null, DataRowVersion.Current, obj.BaseImponible);
                DatabaseObj.Current.AddParameter(dbCommand, "@totalimpuesto", DbType.Currency, 0, ParameterDirection.Input, true, ((byte)(19)), ((byte)(4)), null, DataRowVersion.Current, obj.TotalImpuesto);
                DatabaseObj.Current.AddParameter(dbCommand, "@total", DbType.Currency, 0, ParameterDirection.Input, true, ((byte)(19)), ((byte)(4)), null, DataRowVersion.Current, obj.Total);
                DatabaseObj.Current.AddParameter(dbCommand, "@estado", DbType.Int32, 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.Estado);
                // The cast to object lets both branches share a type: a null FechaEnvio becomes
                // DBNull.Value and is stored as NULL, otherwise the boxed date is sent.
                DatabaseObj.Current.AddParameter(dbCommand, "@fechaenvio", DbType.DateTime, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.FechaEnvio == null ? (object)System.DBNull.Value : obj.FechaEnvio);
                int ret;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    ret = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
                    // The identity the insert generated is taken as the id of the row just
                    // inserted and written back into obj, so the caller can then pass obj to Update or
                    // build a key for Delete.
                    ret = System.Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                    scope.Complete();
                }
                obj.PedidoProveedorID = ret;
            }
        }

        /// <summary>
        /// Rewrites every column of the order with id obj.PedidoProveedorID, including proveedorid,
        /// so a caller can move an order to another supplier. Null values take the COALESCE
        /// defaults, and FechaEnvio can be cleared back to NULL.
        /// </summary>
        public static void Update(PedidoProveedorRow obj)
        {
            string commandText = @"UPDATE PedidoProveedor SET proveedorid = COALESCE(@proveedorid,'0'), fecha = COALESCE(@fecha,''), baseimponible = COALESCE(@baseimponible,''), totalimpuesto = COALESCE(@totalimpuesto,'0'), total = COALESCE(@total,'0'), estado = COALESCE(@estado,'0'), fechaenvio = @fechaenvio WHERE pedidoproveedorid = @pedidoproveedorid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter(dbCommand, "@pedidoproveedorid", DbType.Int32, 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.PedidoProveedorID);
                DatabaseObj.Current.AddParameter(dbCommand, "@proveedorid", DbType.Guid, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.ProveedorID);
                DatabaseObj.Current.AddParameter(dbCommand, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Fecha);
                DatabaseObj.Current.AddParameter(dbCommand, "@baseimponible", DbType.Currency, 0, ParameterDirection.Input, true, ((byte)(19)), ((byte)(4)), null, DataRowVersion.Current, obj.BaseImponible);
                DatabaseObj.Current.AddParameter(dbCommand, "@totalimpuesto", DbType.Currency, 0, ParameterDirection.Input, true, ((byte)(19)), ((byte)(4)), null, DataRowVersion.Current, obj.TotalImpuesto);
                DatabaseObj.Current.AddParameter(dbCommand, "@total", DbType.Currency, 0, ParameterDirection.Input, true, ((byte)(19)), ((byte)(4)), null, DataRowVersion.Current, obj.Total);
                DatabaseObj.Current.AddParameter(dbCommand, "@estado", DbType.Int32, 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.Estado);
                DatabaseObj.Current.AddParameter(dbCommand, "@fechaenvio", DbType.DateTime, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.FechaEnvio == null ? (object)System.DBNull.Value : obj.FechaEnvio);
                // Anything other than one affected row, typically 0 for an id that no longer
                // exists, is reported as a DBConcurrencyException.
                if ((DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1))
                {
                    throw new System.Data.DBConcurrencyException();
                }
            }
        }

        /// <summary>
        /// Deletes the order with objKey.PedidoProveedorID. It throws DBConcurrencyException unless
        /// exactly one row was removed.
        /// </summary>
        public static void Delete(PedidoProveedorRowKey objKey)
        {
            string commandText = @"DELETE FROM PedidoProveedor WHERE pedidoproveedorid = @pedidoproveedorid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoproveedorid", DbType.Int32, objKey.PedidoProveedorID);
                if ((DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1))
                {
                    throw new System.Data.DBConcurrencyException();
                }
            }
        }
    }
}
