// Stand-in for SQL Server Compact: creates and checks database files (SQLite files here).
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        public string LocalConnectionString { get; set; }

        /// <summary>Makes a new, empty database file; an existing file is an error.</summary>
        public void CreateDatabase()
        {
            string path = SqlCeConnection.FilePath(LocalConnectionString);
            if (File.Exists(path))
                throw new SqlCeException(string.Format("File already exists. Try using a different database name. [ File name = {0} ]", path), 25114);
            using (var connection = new SqliteConnection("Data Source=" + path))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "PRAGMA user_version = 1";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>True when the file opens as a database and passes the integrity check.</summary>
        public bool Verify()
        {
            try
            {
                using (var connection = new SqlCeConnection(LocalConnectionString))
                {
                    connection.Open();
                    return "ok".Equals(connection.Scalar("PRAGMA integrity_check"));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
        }
    }
}
