/*
 * Base for per-table hooks around field updates. It holds a table name and four virtual methods
 * that do nothing unless a subclass overrides them.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;


namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class TableCustomize
    {
        private string _tableName;

        public string TableName
        {
            // Always lowercase, whatever case the constructor received. For example, "Producto"
            // becomes "producto".
            get { return _tableName.ToLower(); }
        }

        /// <summary>
        /// The constructor is protected, so only subclasses create instances.
        /// </summary>
        protected TableCustomize(string tableName)
        {
            _tableName = tableName;
        }

        public virtual void PreProcessParameterValue(string fieldName, ref DbParameter param, string keyName, object key)
        {
        }

        public virtual void PostSuccessful(string fieldName, object value, string keyName, object key)
        {
        }

        /// <summary>
        /// The default leaves the CancelEventArgs untouched.
        /// </summary>
        public virtual void OnConstraintException(DataException exp, CancelEventArgs e)
        {
        }

        public virtual void OnDBConcurrencyException(DBConcurrencyException exp, CancelEventArgs e)
        {
        }
    }
}
