/*
 * Copies the local SQL Server Compact database to a backup folder, either as a plain .sdf file or,
 * when system parameter 62 is "1", as a zip that also holds the forecast .sdf files, and restores
 * from either form. A static timer runs a backup as soon as the class is first used and then every
 * 24 hours, and a lock keeps backups and restores from overlapping. Each copy is checked with
 * SqlCeEngine.Verify before the backup counts as done. Without a date, the previous backup is kept
 * as a single _OLD copy; with a date, each backup gets its own timestamped name.
 */
using System;
using System.Linq;
using System.Threading;

using System.IO;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Data.SqlServerCe;
using System.Globalization;

namespace ixsaNex.Pridabex.Biz.AppServices.Backup
{
    internal static class BackupService
    {
        #region - Private Methods -

        /// <summary>
        /// Kept in a static field so the timer stays referenced for the life of the process.
        /// </summary>
        static Timer _timer;
        /// <summary>
        /// Signalled while no backup is running.
        /// </summary>
        private static ManualResetEvent _waitObject;
        /// <summary>
        /// Held while a backup or restore runs.
        /// </summary>
        private static readonly object _sync = new object();

        private static void DoBackup(string ruta)
        {
            DoBackup(ruta, false);
        }

        private static void DoBackup(string ruta, bool addDate)
        {
            var sisServ = new SistemaService();
            var parametro = sisServ.GetParametroSistema(62);
            // Any value of parameter 62 other than "1" takes the plain copy; "1" takes the zip
            // branch below.
            if (parametro.Valor != "1")
            {
                string originalDataFile = Path.Combine(Consts.COMMON_DATABASE_APP_DATA, "PRIDABEX.sdf");
                string backupDataFile = Path.Combine(ruta, "PRIDABEX.sdf");
                string backupDataFileOld = Path.Combine(ruta, "PRIDABEX_OLD.sdf");

                // A missing source database throws here; DoBackup(bool) catches the exception and
                // reports false.
                if (!File.Exists(originalDataFile))
                {
                    throw new ArgumentException(String.Format("No existe el fichero de datos original. Ruta: {0}", originalDataFile));
                }
                // Rotation keeps one generation: the old _OLD file is deleted, then the current
                // backup is copied to _OLD and deleted. Access-denied errors are ignored, so a
                // rotation step may be skipped while the copy below, which overwrites, still
                // replaces the current file.
                if (!addDate)
                {
                    if (File.Exists(backupDataFileOld))
                    {
                        try
                        {
                            File.Delete(backupDataFileOld);
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                    }

                    if (File.Exists(backupDataFile))
                    {
                        try
                        {
                            File.Copy(backupDataFile, backupDataFileOld, true);

                            Biz.Helpers.FileHelper.AddPrivilegesToAllUsers(backupDataFile, FileSystemRights.FullControl);

                            File.Delete(backupDataFile);
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                    }
                }
                else
                {
                    // Dated names have minute precision, so two dated backups in the same minute
                    // write to the same file and the second overwrites the first.
                    backupDataFile = Path.Combine(ruta, String.Format("PRIDABEX_{0}.sdf", DateTime.Now.ToString("yyyy.MM.dd_HH.mm")));
                }
                File.Copy(originalDataFile, backupDataFile, true);
                ixsaNex.Pridabex.Biz.Helpers.FileHelper.AddPrivilegesToAllUsers(backupDataFile, FileSystemRights.FullControl);

                // The check runs on the copy, not on the live database; a failed check throws
                // after the copy has already been written.
                CheckDatabase(backupDataFile);
            }
            else
            {
                var zipFileName = String.Empty;
                // The same one-generation rotation as the plain copy, applied to PRIDABEX.zip.
                if (!addDate)
                {
                    zipFileName = Path.Combine(ruta, "PRIDABEX.zip");
                    var zipFileNameOld = Path.Combine(ruta, "PRIDABEX_OLD.zip");

                    if (File.Exists(zipFileNameOld))
                    {
                        try
                        {
                            File.Delete(zipFileNameOld);
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                    }

                    if (File.Exists(zipFileName))
                    {
                        try
                        {
                            File.Copy(zipFileName, zipFileNameOld, true);

                            Biz.Helpers.FileHelper.AddPrivilegesToAllUsers(zipFileName, FileSystemRights.FullControl);

                            File.Delete(zipFileName);
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                    }
                }
                else
                {
                    zipFileName = Path.Combine(ruta, String.Format("PRIDABEX_{0}.zip", DateTime.Now.ToString("yyyy.MM.dd_HH.mm")));
                }


                //comprimir en formato zip                
                String tmpFolder = Path.GetTempPath(); //Directorio temporal de Windows
                // GetTempPath ends with a backslash, so plain concatenation gives folders directly
                // under the temp directory; they are wiped and recreated so that files from an
                // earlier run are not zipped again.
                if (Directory.Exists(tmpFolder + "DataBase"))
                {
                    Directory.Delete(tmpFolder + "DataBase", true);
                }

                if (Directory.Exists(tmpFolder + "Forecast"))
                {
                    Directory.Delete(tmpFolder + "Forecast", true);
                }

                Directory.CreateDirectory(tmpFolder + "DataBase");
                Directory.CreateDirectory(tmpFolder + "Forecast");

                String BBDDPath = Path.Combine(Consts.COMMON_DATABASE_APP_DATA, "PRIDABEX.sdf");
                String BBDDPathTmp = Path.Combine(tmpFolder + "DataBase", "PRIDABEX.sdf");

                // copiamos el fichero con la base local en el directorio temporal
                File.Copy(BBDDPath, BBDDPathTmp, true);
                ixsaNex.Pridabex.Biz.Helpers.FileHelper.AddPrivilegesToAllUsers(BBDDPathTmp, FileSystemRights.FullControl);

                // The temp copy is verified before anything is added to the zip, so a bad database
                // throws before the zip gets any entry.
                CheckDatabase(BBDDPathTmp);

                // The thread's cultures are switched to invariant only while zipping, and the
                // finally block restores them even when zipping throws.
                var ci = Thread.CurrentThread.CurrentCulture;
                var uci = Thread.CurrentThread.CurrentUICulture;

                try
                {
                    Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                    Biz.Helpers.Zipper.AddFileToZip(zipFileName, BBDDPathTmp, "Database");

                    if (Directory.Exists(Consts.COMMON_FORECAST_APP_DATA))
                    {
                        // Each forecast .sdf is copied to the temp Forecast folder under its bare
                        // file name, taken after the last backslash, and added from there under
                        // "Forecast"; a missing forecast folder yields a zip with the database
                        // alone.
                        foreach (var f in new DirectoryInfo(Consts.COMMON_FORECAST_APP_DATA).GetFiles("*.sdf").Select(p => p.FullName).ToList())
                        {
                            var fTmp = Path.Combine(tmpFolder + "Forecast", f.Substring(f.LastIndexOf("\\") + 1));
                            File.Copy(f, fTmp, true);
                            Biz.Helpers.Zipper.AddFileToZip(zipFileName, fTmp, "Forecast");
                        }
                    }

                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = ci;
                    Thread.CurrentThread.CurrentUICulture = uci;
                }
            }
        }

        /// <summary>
        /// A .sdf source is verified and then overwrites PRIDABEX.sdf in the database
        /// folder, a .zip is handed to the Zipper, and anything else throws. EndsWith is
        /// case-sensitive here, so a name ending in ".SDF" is rejected.
        /// </summary>
        public static void DoRestoreBackup(string source)
        {
            lock (_sync)
            {
            if (!File.Exists(source))
            {
                throw new ArgumentException("El archivo de usuario no existe.");
            }
            else if (source.EndsWith(".sdf"))
            {
                var dest = Path.Combine(Consts.COMMON_DATABASE_APP_DATA, "PRIDABEX.sdf");
                // Verification runs before the copy, so a file that fails it never replaces the
                // live database.
                CheckDatabase(source);

                File.Copy(source, dest, true);
            }
            else if (source.EndsWith(".zip"))
            {
                Biz.Helpers.Zipper.ExtractFilesFromPackage(source);

            }
            else
            {
                throw new ArgumentException("El archivo de usuario no es compatible con Pridabex.");
            }
            }
        }

        private static void CheckDatabase(String path)
        {
            // COMMON_BLANK_CNX is a format string whose {0} receives the file path.
            var cnx = String.Format(Consts.COMMON_BLANK_CNX, path);
            using (var eng = new SqlCeEngine() { LocalConnectionString = cnx })
            {
            // A false result from Verify becomes an ApplicationException, which is how every
            // caller learns of a bad file.
            bool verify = eng.Verify();
            if (!verify)
            {
                throw new ApplicationException("La base de datos no es correcta");
            }
            }
        }

        static BackupService()
        {
            _waitObject = new ManualResetEvent(true);
            _timer = new Timer(new TimerCallback(TimerExecute));
            // A due time of zero runs the first backup as soon as the class is initialised, then
            // every 24 hours.
            _timer.Change(new TimeSpan(0, 0, 0), new TimeSpan(24, 0, 0)); // copia cada 24 horas
        }

        #endregion

        #region - Public Methods -

        /// <summary>
        /// Uses system parameter 4 as the folder, falls back to the default backup folder when that
        /// value is empty, and creates the folder if it is missing. If creation fails, the property
        /// returns an empty string, which DoBackup(bool) treats as no backup taken.
        /// </summary>
        public static string BackupPath
        {
            get
            {
                var backupPath = GetParametroSistema(4).Valor;
                if (String.IsNullOrEmpty(backupPath))
                {
                    backupPath = Consts.COMMON_BACKUP_APP_DATA;
                }

                if (!Directory.Exists(backupPath))
                {
                    try
                    {
                        Directory.CreateDirectory(backupPath);
                    }
                    catch
                    {
                        backupPath = string.Empty;
                    }
                }

                return backupPath;
            }
        }

        /// <summary>
        /// Calling this runs the static constructor if needed, which starts the timer and the first
        /// backup.
        /// </summary>
        public static void Init()
        {

        }

        /// <summary>
        /// Returns true only when a backup folder was available and the backup finished without an
        /// exception.
        /// </summary>
        public static bool Backup()
        {
            return DoBackup();
        }

        public static bool Backup(bool addDate)
        {
            return DoBackup(addDate);
        }

        public static void Restore(string path)
        {
            DoRestoreBackup(path);
        }

        #endregion

        #region - Private -

        private static void TimerExecute(object state)
        {
            // When a run still holds the event after a minute, this tick is skipped; DoBackup()
            // never throws, so Set is always reached.
            if (_waitObject.WaitOne(new TimeSpan(0, 1, 0)))
            {
                _waitObject.Reset();
                DoBackup();
                _waitObject.Set();
            }
        }

        private static bool DoBackup()
        {
            return DoBackup(false);
        }

        /// <summary>
        /// Every exception, including a failed verification, is caught and turned into false.
        /// </summary>
        private static bool DoBackup(bool addDate)
        {
            bool backup = false;
            lock (_sync)
            {
            try
            {
                var backupPath = BackupPath;
                if (!String.IsNullOrEmpty(backupPath))
                {
                    DoBackup(backupPath, addDate);
                    backup = true;
                }


            }
            catch (Exception)
            {
            }
            }
            return backup;
        }

        /// <summary>
        /// Reads one system parameter by id into a new row through the DAL.
        /// </summary>
        private static ParametroSistemaRow GetParametroSistema(int parametroSistemaID)
        {
            var key = new ParametroSistemaRowKey() { ParametroSistemaID = parametroSistemaID };
            var reg = new ParametroSistemaRow();
            ParametroSistemaRowDAL.Get(key, reg);
            return reg;
        }

        #endregion
    }
}
