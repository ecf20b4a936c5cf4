// Stand-in for SQL Server Compact: a connection to a database file, opened on SQLite. Opened inside
// a TransactionScope it joins the ambient transaction and commits or rolls back with it.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Transactions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        static readonly Dictionary<string, KeyValuePair<long, Dictionary<string, string>>> schemas =
            new Dictionary<string, KeyValuePair<long, Dictionary<string, string>>>();

        SqliteConnection inner;
        bool enlisted, closeWhenDone;

        static SqlCeConnection()
        {
            SqlFunctions.Register();
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }

        public override string Database { get { return string.Empty; } }

        public override string DataSource { get { return FilePath(ConnectionString); } }

        /// <summary>
        /// Gives the SQLite library's version behind the "SQLite " prefix, where SQL Server Compact
        /// gives the version of its own engine, so code that reads a Compact version number from
        /// this text will not find one.
        /// </summary>
        public override string ServerVersion { get { return "SQLite " + Inner.ServerVersion; } }

        public override ConnectionState State { get { return inner == null ? ConnectionState.Closed : ConnectionState.Open; } }

        internal SqliteConnection Inner
        {
            get
            {
                if (inner == null)
                    throw new InvalidOperationException("The connection is not open.");
                return inner;
            }
        }

        public override void Open()
        {
            if (inner != null)
                throw new InvalidOperationException("The connection is already open.");

            // Only "Data Source" is read from the connection string. Other keys that SQL Server
            // Compact honours, such as Password, are ignored here.
            string path = DataSource;
            if (!File.Exists(path))
                throw new SqlCeException(string.Format("The database file cannot be found. Check the path to the database. [ Data Source = {0} ]", path), 25046);

            // Write-ahead journal: as in SQL Server Compact, a reader left open does not lock out a writer.
            inner = new SqliteConnection("Data Source=" + path + ";Enlist=N;Journal Mode=WAL");
            inner.Open();

            Transaction ambient = Transaction.Current;
            if (ambient != null)
            {
                Run("BEGIN");
                ambient.EnlistVolatile(new TransactionLink(this), EnlistmentOptions.None);
                enlisted = true;
            }
        }

        /// <summary>While the connection belongs to an open transaction, closing waits for its end.</summary>
        public override void Close()
        {
            if (enlisted)
            {
                closeWhenDone = true;
                return;
            }
            if (inner != null)
            {
                // What was written goes on into the file itself, which backups copy, also while other connections stay open.
                Run("PRAGMA wal_checkpoint");
                inner.Dispose();
                inner = null;
            }
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        /// <summary>
        /// Always throws, where SQL Server Compact's BeginTransaction starts a local
        /// SqlCeTransaction. In this stub, work is grouped only through an ambient
        /// TransactionScope, which Open joins.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException("Use a TransactionScope.");
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        /// <summary>The file named by "Data Source", with the Windows separators of the callers turned into this system's.</summary>
        internal static string FilePath(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
            object value;
            builder.TryGetValue("Data Source", out value);
            string path = Convert.ToString(value);
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        internal object Scalar(string sql, params object[] args)
        {
            using (var cmd = Inner.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.Add(new SqliteParameter("@p" + i, args[i]));
                return cmd.ExecuteScalar();
            }
        }

        void Run(string sql)
        {
            Scalar(sql);
        }

        void Finish(string sql)
        {
            try
            {
                Run(sql);
            }
            finally
            {
                enlisted = false;
                if (closeWhenDone)
                    Close();
            }
        }

        /// <summary>Declared type of a column, found by table and name, or by name alone in any table.</summary>
        internal string ColumnType(string table, string column)
        {
            Dictionary<string, string> map;
            long version = Convert.ToInt64(Scalar("PRAGMA schema_version"));
            lock (schemas)
            {
                KeyValuePair<long, Dictionary<string, string>> known;
                if (schemas.TryGetValue(DataSource, out known) && known.Key == version)
                    map = known.Value;
                else
                {
                    map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    using (var cmd = Inner.CreateCommand())
                    {
                        cmd.CommandText = "SELECT m.name, p.name, p.type FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table'";
                        using (var reader = cmd.ExecuteReader())
                            while (reader.Read())
                            {
                                map[reader.GetString(0) + "." + reader.GetString(1)] = reader.GetString(2);
                                if (!map.ContainsKey(reader.GetString(1)))
                                    map[reader.GetString(1)] = reader.GetString(2);
                            }
                    }
                    schemas[DataSource] = new KeyValuePair<long, Dictionary<string, string>>(version, map);
                }
            }
            string type;
            if (table != null && map.TryGetValue(table + "." + column, out type))
                return type;
            return map.TryGetValue(column, out type) ? type : null;
        }

        /// <summary>Name of the primary key, unique constraint or unique index of a table over the given columns ("a,b").</summary>
        internal string ConstraintName(string table, string columns)
        {
            var index = Scalar("SELECT i.name FROM sqlite_master i WHERE i.type = 'index' AND i.tbl_name = @p0 AND i.sql IS NOT NULL " +
                               "AND (SELECT group_concat(name) FROM pragma_index_info(i.name)) = @p1", table, columns) as string;
            if (index != null)
                return index;

            string sql = Scalar("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0", table) as string ?? string.Empty;
            foreach (Match m in Regex.Matches(sql, @"CONSTRAINT\s+\[?(\w+)\]?\s+(?:PRIMARY\s+KEY|UNIQUE)\s*\(([^)]*)\)", RegexOptions.IgnoreCase))
                if (string.Equals(Regex.Replace(m.Groups[2].Value, @"[\[\]\s]", string.Empty), columns, StringComparison.OrdinalIgnoreCase))
                    return m.Groups[1].Value;
            return string.Empty;
        }

        /// <summary>Ends the SQLite transaction when the ambient transaction ends.</summary>
        sealed class TransactionLink : IEnlistmentNotification
        {
            readonly SqlCeConnection connection;

            public TransactionLink(SqlCeConnection connection)
            {
                this.connection = connection;
            }

            public void Prepare(PreparingEnlistment preparingEnlistment)
            {
                preparingEnlistment.Prepared();
            }

            public void Commit(Enlistment enlistment)
            {
                connection.Finish("COMMIT");
                enlistment.Done();
            }

            public void Rollback(Enlistment enlistment)
            {
                connection.Finish("ROLLBACK");
                enlistment.Done();
            }

            public void InDoubt(Enlistment enlistment)
            {
                Rollback(enlistment);
            }
        }
    }
}
