/*
 * Base for the tables whose key is also an Item (Producto, Servicio, Bono): the code a user types
 * is the row's ID and the Item table holds the same ID. Before the key changes, a code already
 * used by any item raises PrimaryKeyConstraintException, and an item with tariffs raises
 * ConstraintException("Item"), the two cases the catalogue screens handle. After the key has
 * changed, the Item row follows it.
 */
using System;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class ItemDependCustomize : TableCustomize
    {
        protected ItemDependCustomize(string tableName)
            : base(tableName)
        {
        }

        protected void PreProcessKeyParameterValue(string fieldName, ref DbParameter param, string keyName, object key)
        {
            long nuevo = Convert.ToInt64(param.Value);
            if (nuevo == Convert.ToInt64(key)) return;

            if (CountItem("SELECT COUNT(*) FROM Item WHERE itemID = @itemID", nuevo) > 0)
                throw new PrimaryKeyConstraintException();
            if (CountItem("SELECT COUNT(*) FROM ItemTarifa WHERE itemID = @itemID", Convert.ToInt64(key)) > 0)
                throw new ConstraintException("Item");
        }

        public override void PostSuccessful(string fieldName, object value, string keyName, object key)
        {
            string columna = TableName + "id";
            if (fieldName.ToLower() != columna || Convert.ToInt64(value) == Convert.ToInt64(key)) return;

            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(
                string.Format("UPDATE Item SET itemID = @nuevo, [{0}] = @nuevo WHERE itemID = @actual", columna));
            DatabaseObj.Current.AddInParameter(cmd, "@nuevo", DbType.Int64, Convert.ToInt64(value));
            DatabaseObj.Current.AddInParameter(cmd, "@actual", DbType.Int64, Convert.ToInt64(key));
            DatabaseObj.Current.ExecuteNonQuery(cmd);
        }

        private static int CountItem(string sql, long itemID)
        {
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(cmd, "@itemID", DbType.Int64, itemID);
            return Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(cmd));
        }
    }
}
