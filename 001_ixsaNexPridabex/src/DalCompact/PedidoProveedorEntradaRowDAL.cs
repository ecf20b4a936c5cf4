/*
 * Maps rows of PedidoProveedorEntrada to and from PedidoProveedorEntradaRow objects through static
 * calls on DatabaseObj.Current. Read copies a record by column position for both Get and GetList.
 * Insert and Update send every field, and Delete removes a row by key. The discount is the one
 * nullable column: Insert and Update pass a missing value through as NULL instead of a default,
 * and Read turns NULL back into a null discount, so an empty discount survives a round trip.
 * Update and Delete require exactly one affected row.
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

    internal class PedidoProveedorEntradaRowDAL
    {
        /// <summary>
        /// Ordinals follow the SELECT lists in Get and GetList. proveedorID is read as a Guid and
        /// numFactura as a string. A NULL in any column except descuento (ordinal 4) would make its
        /// typed getter throw instead of being read.
        /// </summary>
        public static void Read(PedidoProveedorEntradaRow obj, IDataRecord dr)
        {
            obj.PedidoEntradaID = dr.GetInt32(0);
            obj.ProveedorID = dr.GetGuid(1);
            obj.Fecha = dr.GetDateTime(2);
            obj.NumFactura = dr.GetString(3);
            // descuento is the only column checked for DB null. A NULL there becomes a null
            // Descuento rather than zero, which keeps a missing discount distinct from a stored 0.
            if (!dr.IsDBNull(4))
            {
                obj.Descuento = new double?(dr.GetDouble(4));
            }
            else
            {
                obj.Descuento = null;
            }
            obj.BaseImponible = dr.GetDecimal(5);
            obj.TotalImpuesto = dr.GetDecimal(6);
            obj.Total = dr.GetDecimal(7);
            obj.Estado = dr.GetInt32(8);
        }

        /// <summary>
        /// Fills obj in place. A key with no matching row throws ArgumentException and leaves obj
        /// unchanged.
        /// </summary>
        public static void Get(PedidoProveedorEntradaRowKey objKey, PedidoProveedorEntradaRow obj)
        {
            string commandText = "SELECT pedidoEntradaID, proveedorID, fecha, numFactura, descuento, baseImponible, totalImpuesto, total, estado FROM PedidoProveedorEntrada WHERE pedidoEntradaID = @pedidoEntradaID";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoentradaid", DbType.Int32, objKey.PedidoEntradaID);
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
        /// Adds every delivery to the caller's collection without clearing it, in no guaranteed
        /// order. An empty table adds nothing.
        /// </summary>
        public static void GetList(IList collection)
        {
            string commandText = "SELECT pedidoEntradaID, proveedorID, fecha, numFactura, descuento, baseImponible, totalImpuesto, total, estado FROM PedidoProveedorEntrada";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (dataReader.Read())
                    {
                        PedidoProveedorEntradaRow obj = new PedidoProveedorEntradaRow();
                        Read(obj, dataReader);
                        collection.Add(obj);
                    }
                }
            }
        }

        public static void Insert(PedidoProveedorEntradaRow obj)
        {
            DbCommand sqlStringCommand;
            int newID;
            string commandText = "INSERT INTO PedidoProveedorEntrada (proveedorid, fecha, numfactura, descuento, baseimponible, totalimpuesto, total, estado) VALUES (COALESCE(@proveedorid, ''), COALESCE(@fecha, ''), COALESCE(@numfactura, ''), @descuento, COALESCE(@baseimponible, '0'), COALESCE(@totalimpuesto, '0'), COALESCE(@total, '0'), COALESCE(@estado, '0'))";
            // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
            using (TransactionScope scope = new TransactionScope())
            {
                using (sqlStringCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
                {
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@proveedorid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ProveedorID);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Fecha);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@numfactura", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NumFactura);
                    // A null Descuento is sent as DBNull.Value, which matches the IsDBNull check in Read.
                    // Otherwise the boxed nullable carries the double.
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@descuento", DbType.Double, 0, ParameterDirection.Input, true, 0x26, 0, null, DataRowVersion.Current, obj.Descuento.HasValue ? ((object) obj.Descuento) : DBNull.Value);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@baseimponible", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.BaseImponible);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@totalimpuesto", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.TotalImpuesto);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@total", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.Total);
                    DatabaseObj.Current.AddParameter(sqlStringCommand, "@estado", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Estado);
                    newID = DatabaseObj.Current.ExecuteNonQuery(sqlStringCommand);
                }
                // The key is read back as the identity the insert generated. It is then stored
                // in obj so that it can be passed to Update or Delete later.
                newID = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                scope.Complete();
            }
            obj.PedidoEntradaID = newID;
        }
        /// <summary>
        /// Rewrites every column of the row keyed by obj.PedidoEntradaID, including estado.
        /// descuento is again passed without COALESCE, so clearing the discount on the object also
        /// clears it in the table.
        /// </summary>
        public static void Update(PedidoProveedorEntradaRow obj)
        {
            string commandText = "UPDATE PedidoProveedorEntrada SET proveedorid = COALESCE(@proveedorid,'0'), fecha = COALESCE(@fecha,''), numfactura = COALESCE(@numfactura,''), descuento = @descuento, baseimponible = COALESCE(@baseimponible,'0'), totalimpuesto = COALESCE(@totalimpuesto,'0'), total = COALESCE(@total,'0'), estado = COALESCE(@estado,'0') WHERE pedidoentradaid = @pedidoentradaid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter(dbCommand, "@pedidoentradaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PedidoEntradaID);
                DatabaseObj.Current.AddParameter(dbCommand, "@proveedorid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ProveedorID);
                DatabaseObj.Current.AddParameter(dbCommand, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Fecha);
                DatabaseObj.Current.AddParameter(dbCommand, "@numfactura", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NumFactura);
                DatabaseObj.Current.AddParameter(dbCommand, "@descuento", DbType.Double, 0, ParameterDirection.Input, true, 0x26, 0, null, DataRowVersion.Current, obj.Descuento.HasValue ? ((object) obj.Descuento) : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@baseimponible", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.BaseImponible);
                DatabaseObj.Current.AddParameter(dbCommand, "@totalimpuesto", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.TotalImpuesto);
                DatabaseObj.Current.AddParameter(dbCommand, "@total", DbType.Currency, 0, ParameterDirection.Input, true, 0x13, 4, null, DataRowVersion.Current, obj.Total);
                DatabaseObj.Current.AddParameter(dbCommand, "@estado", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Estado);
                // Any count other than one, such as zero when the delivery was deleted after it
                // was read, throws DBConcurrencyException.
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }
        /// <summary>
        /// Deletes one delivery by key. It throws DBConcurrencyException when no row, or more than
        /// one row, was removed.
        /// </summary>
        public static void Delete(PedidoProveedorEntradaRowKey objKey)
        {
            string commandText = "DELETE FROM PedidoProveedorEntrada WHERE pedidoentradaid = @pedidoentradaid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoentradaid", DbType.Int32, objKey.PedidoEntradaID);
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                {
                    throw new DBConcurrencyException();
                }
            }
        }
    }
}
