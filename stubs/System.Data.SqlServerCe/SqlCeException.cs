// Stand-in for SQL Server Compact: the error a failed statement raises, with the engine's native error number.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    [Serializable]
    public class SqlCeException : DbException
    {
        /// <summary>Native error of a duplicate value in a primary key or unique index.</summary>
        internal const int DuplicateValue = 25016;

        public SqlCeException(string message, int nativeError, Exception inner = null)
            : base(message, inner)
        {
            NativeError = nativeError;
        }

        public int NativeError { get; private set; }
    }
}
