// Stand-in for SQL Server Compact: reads SQLite rows back as the CLR types SQL Server Compact gives
// their columns (int, decimal for money, DateTime, Guid, bool), also for computed columns.
using System.Collections;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        readonly SqlCeCommand owner;
        readonly SqliteCommand command;
        readonly SqliteDataReader inner;
        readonly CommandBehavior behavior;
        readonly string[] types;

        internal SqlCeDataReader(SqlCeCommand owner, SqliteCommand command, SqliteDataReader inner, CommandBehavior behavior)
        {
            this.owner = owner;
            this.command = command;
            this.inner = inner;
            this.behavior = behavior;
            types = new string[inner.FieldCount];
        }

        /// <summary>The declared type of a column, or for a computed one the type SQL Server Compact would give it.</summary>
        string TypeName(int i)
        {
            if (types[i] == null)
            {
                types[i] = inner.GetDataTypeName(i);
                if (types[i].Length == 0)
                    types[i] = SqlDialect.ResultType(command.CommandText, i, owner.Connection.ColumnType) ?? string.Empty;
            }
            return types[i];
        }

        public override object GetValue(int i)
        {
            object value = inner.GetValue(i);
            return value is DBNull ? value : SqlDialect.Coerce(value, TypeName(i));
        }

        public override bool Read()
        {
            try
            {
                return inner.Read();
            }
            catch (SqliteException e)
            {
                throw owner.Error(e);
            }
        }

        public override void Close()
        {
            if (inner.IsClosed)
                return;
            inner.Close();
            command.Dispose();
            if ((behavior & CommandBehavior.CloseConnection) != 0)
                owner.Connection.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override bool NextResult() { return inner.NextResult(); }
        public override string GetName(int ordinal) { return inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return TypeName(ordinal); }
        public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
        public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override Type GetFieldType(int ordinal)
        {
            return SqlDialect.ClrType(TypeName(ordinal)) ?? inner.GetFieldType(ordinal);
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        /// <summary>
        /// Each typed getter converts whatever the column holds to its own type through Coerce:
        /// GetInt32 on a bigint column gives an int as long as the value fits. SQL Server Compact
        /// throws InvalidCastException for a column of another type.
        /// </summary>
        public override bool GetBoolean(int ordinal) { return (bool)SqlDialect.Coerce(GetValue(ordinal), "bit"); }
        public override byte GetByte(int ordinal) { return (byte)SqlDialect.Coerce(GetValue(ordinal), "tinyint"); }
        public override char GetChar(int ordinal) { return GetString(ordinal)[0]; }
        public override DateTime GetDateTime(int ordinal) { return (DateTime)SqlDialect.Coerce(GetValue(ordinal), "datetime"); }
        public override decimal GetDecimal(int ordinal) { return (decimal)SqlDialect.Coerce(GetValue(ordinal), "money"); }
        public override double GetDouble(int ordinal) { return (double)SqlDialect.Coerce(GetValue(ordinal), "float"); }
        public override float GetFloat(int ordinal) { return (float)SqlDialect.Coerce(GetValue(ordinal), "real"); }
        public override Guid GetGuid(int ordinal) { return (Guid)SqlDialect.Coerce(GetValue(ordinal), "uniqueidentifier"); }
        public override short GetInt16(int ordinal) { return (short)SqlDialect.Coerce(GetValue(ordinal), "smallint"); }
        public override int GetInt32(int ordinal) { return (int)SqlDialect.Coerce(GetValue(ordinal), "int"); }
        public override long GetInt64(int ordinal) { return (long)SqlDialect.Coerce(GetValue(ordinal), "bigint"); }
        public override string GetString(int ordinal) { return (string)SqlDialect.Coerce(GetValue(ordinal), "nvarchar"); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
    }
}
