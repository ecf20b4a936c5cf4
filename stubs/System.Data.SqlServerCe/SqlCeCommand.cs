// Stand-in for SQL Server Compact: a command, run on SQLite after SqlDialect has rewritten its text.
// Failures come back as SqlCeException; a duplicate key names the constraint as SQL Server Compact does.
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

        public SqlCeCommand()
        {
            CommandType = CommandType.Text;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
            : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlCeConnection Connection { get; set; }
        public new SqlCeParameterCollection Parameters { get { return parameters; } }
        protected override DbConnection DbConnection { get { return Connection; } set { Connection = (SqlCeConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand command = Build())
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (SqliteException e)
                {
                    throw Error(e);
                }
        }

        public override object ExecuteScalar()
        {
            using (SqlCeDataReader reader = ExecuteReader())
                return reader.Read() ? reader.GetValue(0) : null;
        }

        public new SqlCeDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            SqliteCommand command = Build();
            try
            {
                return new SqlCeDataReader(this, command, command.ExecuteReader(), behavior);
            }
            catch (SqliteException e)
            {
                command.Dispose();
                throw Error(e);
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        SqliteCommand Build()
        {
            if (Connection == null)
                throw new InvalidOperationException("The command has no connection.");
            string[] names;
            SqliteCommand command = Connection.Inner.CreateCommand();
            command.CommandText = SqlDialect.Translate(CommandText, out names);
            foreach (string name in names)
            {
                SqlCeParameter p = parameters[name];
                if (p == null)
                    throw new SqlCeException(string.Format("A parameter is missing. [ Parameter ordinal = 1, Parameter name = {0} ]", name), 25900);
                command.Parameters.Add(new SqliteParameter(name, SqlDialect.ToSqlite(p.Value, p.DbType)));
            }
            return command;
        }

        internal SqlCeException Error(SqliteException e)
        {
            Match m = Regex.Match(e.Message, @"UNIQUE constraint failed: (\w+)\.(.*)");
            if (!m.Success)
                return new SqlCeException(e.Message, (int)e.ErrorCode, e);
            string table = m.Groups[1].Value, columns = Regex.Replace(m.Groups[2].Value, @"\w+\.|\s", string.Empty);
            return new SqlCeException(string.Format("A duplicate value cannot be inserted into a unique index. [ Table name = {0},Constraint name = {1} ]",
                                                    table, Connection.ConstraintName(table, columns)), SqlCeException.DuplicateValue, e);
        }
    }
}
