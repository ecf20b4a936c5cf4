// Stand-in for SQL Server Compact: command parameters. Names are matched without regard to case or to
// the leading '@', as the callers write them both ways.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeParameter : DbParameter
    {
        public SqlCeParameter()
        {
        }

        public SqlCeParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        /// <summary>
        /// A plain property that starts as DbType.AnsiString, the enum's zero, and setting Value
        /// leaves it unchanged. SQL Server Compact's parameter infers its type from the value.
        /// </summary>
        public override DbType DbType { get; set; }
        /// <summary>
        /// Starts as 0, which is no ParameterDirection member, where SQL Server Compact's parameter
        /// starts as Input.
        /// </summary>
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.Object;
        }

        internal static string Key(string name)
        {
            return (name ?? string.Empty).TrimStart('@');
        }
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

        public new SqlCeParameter this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public new SqlCeParameter this[string name]
        {
            get { int i = IndexOf(name); return i < 0 ? null : items[i]; }
            set { SetParameter(name, value); }
        }

        public SqlCeParameter Add(SqlCeParameter parameter)
        {
            items.Add(parameter);
            return parameter;
        }

        public SqlCeParameter Add(string name, object value)
        {
            return Add(new SqlCeParameter(name, value));
        }

        public SqlCeParameter AddWithValue(string name, object value)
        {
            return Add(new SqlCeParameter(name, value));
        }

        public override int Add(object value)
        {
            items.Add((SqlCeParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
                Add(value);
        }

        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains(value as SqlCeParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override int Count { get { return items.Count; } }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf(value as SqlCeParameter); }

        public override int IndexOf(string parameterName)
        {
            return items.FindIndex(p => string.Equals(SqlCeParameter.Key(p.ParameterName), SqlCeParameter.Key(parameterName), StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) { items.Insert(index, (SqlCeParameter)value); }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override void Remove(object value) { items.Remove(value as SqlCeParameter); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }
        public override object SyncRoot { get { return items; } }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return this[parameterName]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = (SqlCeParameter)value; }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            int i = IndexOf(parameterName);
            if (i < 0)
                Add(value);
            else
                items[i] = (SqlCeParameter)value;
        }
    }
}
