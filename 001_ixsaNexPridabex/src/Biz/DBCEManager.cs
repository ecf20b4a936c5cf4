/*
 * Creates, checks and retires the local SQL Server Compact database file. Init prepares the
 * folders and promotes a staged Pridabex.online file. When no database file exists, it builds one
 * from the embedded schema and data scripts, then tries a connection. Creation also records the
 * running assembly version and keeps one backup copy. CreateBackupActualization copies the live
 * file to a version-suffixed name and deletes the original, so the next Init creates a fresh
 * database.
 */
namespace ixsaNex.Pridabex.Biz
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Resources;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using Helpers;
	using ixsaNex.Pridabex.Data.Entities;
	using ixsaNex.Pridabex.DalCompact;
	using System.Data.Common;
	using System.Data.SqlServerCe;
	using ixsaNex.Pridabex.Biz.Data;
	using ixsaNex.Pridabex.Biz.Install;

	public static class DBCEManager
	{
		/// <summary>
		/// Reading this goes through GetDbFilePath and GetFolderPath, so it creates the DataBase
		/// folder if it is missing.
		/// </summary>
		public static string GetConnectionString
		{
			get
			{
				return string.Format("Data Source={0};Persist Security Info=False;", GetDbFilePath);
			}
		}
		
		public static string GetDbFilePath
		{
			get
			{
				return string.Format(@"{0}\PRIDABEX.sdf", GetFolderPath);
			}
		}
		
		public static string GetFolderPath
		{
			get
			{
				var _folderPath = Consts.COMMON_DATABASE_APP_DATA;
				
				if (!Directory.Exists(_folderPath))
				{
					Directory.CreateDirectory(_folderPath);
				}
				
				return _folderPath;
			}
		}

		public static void Init()
		{
			if (!Directory.Exists(Consts.COMMON_DATABASE_APP_DATA))
			{
				Directory.CreateDirectory(Consts.COMMON_DATABASE_APP_DATA);
			}

			if (!Directory.Exists(Consts.COMMON_BACKUP_APP_DATA))
			{
				Directory.CreateDirectory(Consts.COMMON_BACKUP_APP_DATA);
			}

			string rename = Path.Combine(Consts.COMMON_DATABASE_APP_DATA, "Pridabex.online");

			// The staged file overwrites any existing database and is then removed, so it replaces
			// the live file before the existence check below.
			if (File.Exists(rename))
			{
				File.Copy(rename, Path.Combine(Consts.COMMON_DATABASE_APP_DATA, "Pridabex.sdf"), true);
				File.Delete(rename);
			}

			if (!File.Exists(DBCEManager.GetDbFilePath))
			{
				try
				{
					DBCEManager.CreateDataBaseScript();
				}
				catch (Exception)
				{
					// Removes a half-created file, because otherwise the next Init would find it
					// and skip creation.
					if (File.Exists(string.Format(@"{0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA)))
					{
						File.Delete(string.Format(@"{0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA));
					}

					throw;
				}
			}

			DBCEManager.VerifyDataBase();
		}

		/// <summary>
		/// Returns an open connection, or null on any failure, leaving the caller to check for null
		/// and dispose it.
		/// </summary>
		internal static DbConnection CreateConnection()
		{
			try
			{
				var cnx = DatabaseObj.Current.CreateConnection();

				cnx.Open();

				return cnx;
			}
			catch(Exception)
			{
				return null;
			}
		}

		public static void CreateDataBaseScript()
		{
			string scriptSqlCompact = Install.Compact.scripts.dbscripts.dbschemaCE;

			string scriptSqlCompactData = Install.Compact.scripts.dbscripts.systemdataCE;

			using (SqlCeEngine ce = new SqlCeEngine())
			{
				ce.LocalConnectionString = DBCEManager.GetConnectionString;
				ce.CreateDatabase();
			}

			// The as cast yields null when the connection is missing or is not a SqlCeConnection,
			// and that case ends in a DatabaseException.
			DbConnection cnxSqlCompact = CreateConnection() as SqlCeConnection;

			if (cnxSqlCompact == null)
				throw new DatabaseException("No ha sido posible la conexión con la BBDD");

			string errorMessage;

			if (!DBHelper.EjecutaScriptCompact(cnxSqlCompact, scriptSqlCompact, out errorMessage))
			{
				throw new DatabaseException(errorMessage);
			}
			
			cnxSqlCompact.Open();

			// The data script runs after the schema so its rows go into tables that already exist.
			if (!DBHelper.EjecutaScriptCompact(cnxSqlCompact, scriptSqlCompactData, out errorMessage))
			{
				throw new DatabaseException(errorMessage);
			}
			
			var ver = new ActualizacionRow
			{
				FechaCliente = DateTime.Now,
				VersionCliente = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
			};

			// Both version fields start equal to the running assembly version.
			ver.VersionServidor = ver.VersionCliente;

			ActualizacionRowDAL.Insert(ver);

			//Creamos la copia de backup
			if (!File.Exists(string.Format(@"{0}PRIDABEX.sdf", Consts.COMMON_BACKUP_APP_DATA)))
			{
				File.Copy(string.Format(@"{0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA),
				          string.Format(@"{0}\PRIDABEX.sdf", Consts.COMMON_BACKUP_APP_DATA));
			}

			FileHelper.AddPrivilegesToAllUsers(Path.Combine(Consts.COMMON_DATABASE_APP_DATA, "Pridabex.sdf"), FileSystemRights.FullControl);
		}

		public static void VerifyDataBase()
		{
			using (var cnx = CreateConnection())
			{
				if (cnx == null)
					throw new DatabaseException("No ha sido posible la conexión con la BBDD");
			}
		}

		/// <summary>
		/// Crea una copia de la base de datos con su versión en la ruta del DataBase, en caso de que no exista, y elimina la original.
		/// </summary>
		public static void CreateBackupActualization()
		{
			var actualizacion = new Actualizacion();

			var v = actualizacion.GetVersion();
		
			if (File.Exists(string.Format(@"{0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA)))
			{
				// Failures while copying or deleting are swallowed, which can leave the original
				// file in place.
				try
				{
					if (!File.Exists(string.Format(@"{0}\PRIDABEX_{1}.sdf", Consts.COMMON_DATABASE_APP_DATA, v)))
					{
						File.Copy(string.Format(@"{0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA),
						          string.Format(@"{0}\PRIDABEX_{1}.sdf", Consts.COMMON_DATABASE_APP_DATA, v));
					}
					
					// Clearing the attributes removes any read-only flag, and the forced
					// collection runs pending finalizers that may still hold the file open, so the
					// delete can go through.
					File.SetAttributes(String.Format(@"{0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA), FileAttributes.Normal);
					
					GC.Collect();
					GC.WaitForPendingFinalizers();
					
					File.Delete(string.Format(@"{0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA));
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
