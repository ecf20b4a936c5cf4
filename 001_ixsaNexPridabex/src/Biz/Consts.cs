/*
 * Supplies program-wide settings: a seed chosen by application version, size limits, the two
 * generic client identifiers, a cached connection string and the folder layout. Every folder path
 * derives from COMMON_APP_DATA_FOLDER, whose base depends on where the assembly runs. Static
 * fields initialize in textual order, so the database folder is already set when CNX_STR_SA reads
 * CNX_STR.
 */
namespace ixsaNex.Pridabex.Biz
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Resources;

	public static class Consts
	{
		public static string SEED {
			get {
				var actualizar = new Actualizacion();

				var version = actualizar.VersionAplicacion;

				if (version < new System.Version("2.0.0.0")) {
					return "PRIDABEX            ";
				} else if (version < new System.Version("3.0.0.0")) {
					return "PRIDABEX 2.0.0.0            ";
				} else {
					return "PRIDABEX 3.0.0.0            ";
				}
			}
		}
		
		public static string KEY {
			get { return "KEY_PLACEHOLDER"; }
		}

		public static int MAX_IMAGE_SIZE = 184320;
		public static int MAX_COMMENTS_SIZE = 1024;

		private static Guid _clienteVariosHombre = new Guid("04addd47-af00-4edb-859e-fea1de2d7d4e");

		private static Guid _clienteVariosMujer = new Guid("a98db5e6-a531-4974-92a5-f302bee04553");

		/// <summary>
		/// True only for the two fixed identifiers; any other value, Guid.Empty included, returns
		/// false.
		/// </summary>
		public static bool IsClienteVarios(Guid clienteid)
		{
			return clienteid.Equals(_clienteVariosHombre) || clienteid.Equals(_clienteVariosMujer);
		}

		public static string ConnectionString;
		/// <summary>
		/// The first read resolves the value and stores it in ConnectionString, and later reads
		/// return it unchanged. A non-empty value assigned to ConnectionString beforehand wins over
		/// configuration. Without a "PridaBexCNX" entry it points at PRIDABEX.sdf in the database
		/// folder, with a 256 MB size cap.
		/// </summary>
		public static string CNX_STR {
			get {
				if (!string.IsNullOrEmpty(ConnectionString))
					return ConnectionString;

				var _connectionStringSettings = System.Configuration.ConfigurationManager.ConnectionStrings["PridaBexCNX"];

				if (_connectionStringSettings == null) {
					ConnectionString = string.Format("Data Source={0}PRIDABEX.sdf;Max Database Size=256;Encrypt Database=False;File Mode=Read Write;Persist Security Info=False", COMMON_DATABASE_APP_DATA);
				} else {
					ConnectionString = _connectionStringSettings.ConnectionString;
				}

				return ConnectionString;
			}
		}

		public static string COMMON_APP_DATA = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

		/// <summary>
		/// A location containing the Program Files folder selects the shared CommonApplicationData
		/// base, and anywhere else selects the current user's roaming ApplicationData. Each read
		/// recomputes the path, but the static paths below capture it once.
		/// </summary>
		public static string COMMON_APP_DATA_FOLDER 
		{
			get 
			{
				string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Replace(@"file:\\", String.Empty);

				if (currentPath.Equals(string.Format(@"{0}\ixsaNex\PridaBex", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))) || currentPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))) 
				{
					return string.Format(@"{0}\ixsaNex\PridaBex\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
				}
				else
				{
					return string.Format(@"{0}\ixsaNex\PridaBex\", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
				}
			}
		}

		public static string COMMON_BACKUP_APP_DATA = string.Format(@"{0}Backup\", COMMON_APP_DATA_FOLDER);

		public static string COMMON_DATABASE_APP_DATA = string.Format(@"{0}DataBase\", COMMON_APP_DATA_FOLDER);

		public static string COMMON_LOG_APP_DATA = string.Format(@"{0}Log\", COMMON_APP_DATA_FOLDER);

		public static string COMMON_APP_DATA_CACHE_FOLDER = string.Format(@"{0}Cache\v4", COMMON_APP_DATA_FOLDER);
		public static string COMMON_APP_DATA_SELECTOR_FILE = string.Format(@"{0}\CampaignSelectors.xml", COMMON_APP_DATA_CACHE_FOLDER);
		public static string COMMON_APP_DATA_TEMPLATE_FILE = string.Format(@"{0}\CampaignTemplates.xml", COMMON_APP_DATA_CACHE_FOLDER);

		public static string COMMON_FORECAST_APP_DATA = string.Format(@"{0}Forecast\", COMMON_APP_DATA_FOLDER);

		public static string COMMON_FORECAST_SCRIPT_ROLLBACK_APP_DATA = string.Format(@"{0}Forecast\Temp\", COMMON_APP_DATA_FOLDER);

		public static string COMMON_CLIENT_TEMPLATE_FILE = string.Format(@"{0}Templates\Cliente\", COMMON_APP_DATA_FOLDER);

		public static string COMMON_REPORTS_TEMPLATE_FILE = string.Format(@"{0}Templates\Reports\", COMMON_APP_DATA_FOLDER);

		public static string COMMON_EMAIL_TEMPLATE_FILE = string.Format(@"{0}Templates\Email\", COMMON_APP_DATA_FOLDER);

		/// <summary>
		/// The {0} placeholder takes the database file path through string.Format.
		/// </summary>
		public static string COMMON_BLANK_CNX = @"Data Source={0};Encrypt Database=False;File Mode=Read Write;Persist Security Info=False";

		/// <summary>
		/// Captures CNX_STR once at type initialization, so later changes to ConnectionString do
		/// not reach it.
		/// </summary>
		public static string CNX_STR_SA = CNX_STR;

		public static string SUPPORT_MAIL = "soporte@support.example";

		public static string SUPPORT_URL = "http://www.support.example/soporte_mini.aspx";
	}
}
