/*
 * Builds and unpacks the zip backups: the database goes under the "Database" folder of the zip and
 * each forecast file under "Forecast".
 */
namespace ixsaNex.Pridabex.Biz.Helpers
{
	using System;
	using System.IO;
	using System.IO.Compression;

	public static class Zipper
	{
		/// <summary>
		/// Adds the file to the zip (created if missing) as folderInZip/file name, replacing an entry
		/// of the same name.
		/// </summary>
		public static void AddFileToZip(string zipFileName, string fileToAdd, string folderInZip)
		{
			using (ZipArchive zip = ZipFile.Open(zipFileName, ZipArchiveMode.Update))
			{
				string nombre = string.Format("{0}/{1}", folderInZip, Path.GetFileName(fileToAdd));

				ZipArchiveEntry anterior = zip.GetEntry(nombre);
				if (anterior != null)
				{
					anterior.Delete();
				}

				zip.CreateEntryFromFile(fileToAdd, nombre);
			}
		}

		/// <summary>
		/// Restores a zip backup: the files of its "Database" folder replace those of the database
		/// folder, and those of its "Forecast" folder the forecast files.
		/// </summary>
		public static void ExtractFilesFromPackage(string zipFileName)
		{
			using (ZipArchive zip = ZipFile.OpenRead(zipFileName))
			{
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					string carpeta = Path.GetDirectoryName(entry.FullName.Replace('\\', '/'));
					string destino;

					if (string.Equals(carpeta, "Database", StringComparison.OrdinalIgnoreCase))
						destino = Consts.COMMON_DATABASE_APP_DATA;
					else if (string.Equals(carpeta, "Forecast", StringComparison.OrdinalIgnoreCase))
						destino = Consts.COMMON_FORECAST_APP_DATA;
					else
						continue;

					Directory.CreateDirectory(destino);
					entry.ExtractToFile(Path.Combine(destino, entry.Name), true);
				}
			}
		}
	}
}
