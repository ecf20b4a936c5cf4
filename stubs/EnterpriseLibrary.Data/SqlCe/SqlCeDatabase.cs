// Stand-in for Enterprise Library Data: the database kind for SQL Server Compact files.
using System.Data.Common;
using System.Data.SqlServerCe;

namespace Microsoft.Practices.EnterpriseLibrary.Data.SqlCe
{
    public class SqlCeDatabase : Database
    {
        public SqlCeDatabase(string connectionString)
            : base(connectionString)
        {
        }

        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection(ConnectionString);
        }

        protected override DbCommand CreateCommand()
        {
            return new SqlCeCommand();
        }
    }
}
