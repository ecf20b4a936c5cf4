/*
 * Builds the parameters of the single-field updates that CommonService writes, and runs them
 * through the shared database object.
 */
namespace ixsaNex.Pridabex.Biz.Comun
{
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlServerCe;
	using ixsaNex.Pridabex.Biz.Data;

	public static class TableUpdateHelper
	{
		public static DbParameter CreateParameter(string name, object value)
		{
			return new SqlCeParameter(name, value ?? System.DBNull.Value);
		}

		/// <summary>
		/// Runs the update. A command that changes no row throws DBConcurrencyException, and a
		/// duplicate key or unique value throws ConstraintException.
		/// </summary>
		public static bool Update(DbCommand command)
		{
			int filas;

			try
			{
				filas = DatabaseObj.Current.ExecuteNonQuery(command);
			}
			catch (SqlCeException ex)
			{
				if (ex.NativeError == 25016)
					throw new ConstraintException(ex.Message, ex);

				throw;
			}

			if (filas == 0)
				throw new DBConcurrencyException();

			return true;
		}
	}
}
