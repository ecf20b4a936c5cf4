/*
 * The single entry point of the data access code to the local SQL Server Compact database. Current
 * creates the database object on first use from Consts.CNX_STR, and creates it again when that
 * connection string changes.
 */
namespace ixsaNex.Pridabex.Biz.Data
{
	using Microsoft.Practices.EnterpriseLibrary.Data;
	using Microsoft.Practices.EnterpriseLibrary.Data.SqlCe;

	public static class DatabaseObj
	{
		private static Database _current;

		public static Database Current
		{
			get
			{
				var database = _current;
				string cnx = Consts.CNX_STR;

				if (database == null || database.ConnectionString != cnx)
				{
					database = new SqlCeDatabase(cnx);
					_current = database;
				}

				return database;
			}
		}
	}
}
