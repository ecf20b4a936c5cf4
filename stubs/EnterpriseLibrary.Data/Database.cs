// Stand-in for Enterprise Library Data: a database reached through commands built from SQL text.
// Commands run inside one TransactionScope share one connection, which commits or rolls back with it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
        static readonly Dictionary<string, DbConnection> shared = new Dictionary<string, DbConnection>();

        protected Database(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        public abstract DbConnection CreateConnection();

        protected abstract DbCommand CreateCommand();

        public DbCommand GetSqlStringCommand(string query)
        {
            DbCommand command = CreateCommand();
            command.CommandText = query;
            command.CommandType = CommandType.Text;
            return command;
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType)
        {
            AddInParameter(command, name, dbType, null);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Default, value);
        }

        public void AddParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction, bool nullable,
                                 byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = direction;
            parameter.IsNullable = nullable;
            parameter.SourceColumn = sourceColumn;
            parameter.SourceVersion = sourceVersion;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        public IDataReader ExecuteReader(DbCommand command)
        {
            bool own;
            command.Connection = OpenConnection(out own);
            try
            {
                return command.ExecuteReader(own ? CommandBehavior.CloseConnection : CommandBehavior.Default);
            }
            catch
            {
                if (own)
                    command.Connection.Close();
                throw;
            }
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            return Run(command, c => c.ExecuteNonQuery());
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(Command(commandType, commandText));
        }

        public object ExecuteScalar(DbCommand command)
        {
            return Run(command, c => c.ExecuteScalar());
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            return ExecuteScalar(Command(commandType, commandText));
        }

        /// <summary>Runs the text of a query and returns the first column of its first row.</summary>
        public object ExecuteScalar(string commandText)
        {
            return ExecuteScalar(CommandType.Text, commandText);
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            var data = new DataSet();
            DataTable table = data.Tables.Add("Table");
            using (IDataReader reader = ExecuteReader(Command(commandType, commandText)))
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
            }
            return data;
        }

        DbCommand Command(CommandType commandType, string commandText)
        {
            DbCommand command = GetSqlStringCommand(commandText);
            command.CommandType = commandType;
            return command;
        }

        T Run<T>(DbCommand command, Func<DbCommand, T> action)
        {
            bool own;
            command.Connection = OpenConnection(out own);
            try
            {
                return action(command);
            }
            finally
            {
                if (own)
                    command.Connection.Close();
            }
        }

        /// <summary>
        /// A connection of its own for each command, or inside a TransactionScope the one connection
        /// of that transaction, closed when the transaction ends.
        /// </summary>
        DbConnection OpenConnection(out bool own)
        {
            Transaction transaction = Transaction.Current;
            own = transaction == null;
            if (own)
            {
                DbConnection connection = CreateConnection();
                connection.Open();
                return connection;
            }

            string key = transaction.TransactionInformation.LocalIdentifier + "|" + ConnectionString;
            lock (shared)
            {
                DbConnection connection;
                if (!shared.TryGetValue(key, out connection))
                {
                    connection = CreateConnection();
                    connection.Open();
                    shared.Add(key, connection);
                    transaction.TransactionCompleted += delegate
                    {
                        lock (shared)
                            shared.Remove(key);
                        connection.Close();
                    };
                }
                return connection;
            }
        }
    }
}
