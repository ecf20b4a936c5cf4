/*
 * Keeps each sales forecast as its own SQL Server Compact file, named after the forecast, in a
 * shared Forecast folder. Every operation opens a fresh connection, and no state is kept apart
 * from the logger. Creation builds the database file, runs the schema scripts, writes a version
 * row and then upserts default parameters through UpdateForecastParam, all keyed by the
 * ForecastParameter constants. Reading maps the paramname/paramvalue rows of the ForecastParameter
 * table onto PrevisionRow, and listing also filters forecasts and writes the file name back over a
 * differing stored name. Import, export, rename and delete work on the files directly, and most
 * failures are logged and reported as false or null instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Security.AccessControl;
using ixsaNex.Pridabex.Biz.Helpers;
using ixsaNex.Pridabex.Biz.Install;
using ixsaNex.Pridabex.Biz.Install.Compact.scripts;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Biz.Logging;

namespace ixsaNex.Pridabex.Biz
{
    public static class ForecastFileManager
    {
        /// <summary>
        /// Single logger shared by every method; most failure paths log through it and return false
        /// or null rather than rethrowing.
        /// </summary>
        private static global::Pridabex.Biz.Logging.ILogger Log = global::Pridabex.Biz.Logging.Logger.GetLogger(NLogSources.ForeCast);

        #region Main Methods

        /// <summary>
        /// The forecast folder of Consts (COMMON_FORECAST_APP_DATA), read on every access, where
        /// Import also copies; GetForecastPath and the listing both resolve files from it.
        /// </summary>
        public static string ForecastFolderPath 
        {
            get 
            {
                return Consts.COMMON_FORECAST_APP_DATA;
            }
        } 

        /// <summary>
        /// Retorna todas las previsiones del directorio compartido
        /// </summary>
        /// <returns>Lista de nombres de previsiones en el directorio compartido</returns>
        public static List<string> GetAllPrevisionNameInDirectory()
        {
            List<string> previsionesOut = new List<string>();
            // A missing folder yields an empty list rather than an exception, because only
            // CreatePrevision creates the folder.
            if (System.IO.Directory.Exists(ForecastFolderPath))
            {
                // Entries are full paths, not bare names, and GetPrevisionesList relies on that to
                // open each file. A three-letter extension pattern in Directory.GetFiles also
                // matches longer extensions that begin with .sdf.
                string[] files = System.IO.Directory.GetFiles(ForecastFolderPath, "*.sdf", System.IO.SearchOption.TopDirectoryOnly); ;
                previsionesOut.AddRange(files);
            }

            return previsionesOut;
        }

        /// <summary>
        /// Crea una nueva prevision con el nombre proporcionado
        /// </summary>
        public static bool CreatePrevision(String previsionName)
        {
            // The folder may not exist on first use, and the database file can only be created
            // once its directory exists.
            if (!System.IO.Directory.Exists(ForecastFolderPath))
            {
                System.IO.Directory.CreateDirectory(ForecastFolderPath);
            }

            // An existing file makes the method return false without touching it, so each name
            // maps to at most one forecast.
            if (!System.IO.File.Exists(GetForecastPath(previsionName)))
            {
                try
                {
                    // Order matters: each step opens the file the previous step created, and the
                    // parameter upserts need the forecast tables added by the schema steps.
                    CreateDataBaseScript(previsionName);
                    AddForecastSchema(previsionName);
                    AddActualizacionData(previsionName);

                    // Parámetros Previsión.
                    UpdateForecastParam(previsionName, ixsaNex.Pridabex.Biz.ForecastParameter.Name, previsionName);

                    // Dates are stored as text in the current culture's format and parsed back
                    // with Convert.ToDateTime, so reading them expects the culture that wrote
                    // them.
                    UpdateForecastParam(previsionName, ixsaNex.Pridabex.Biz.ForecastParameter.CreatedOn, DateTime.Now.ToString());
                    UpdateForecastParam(previsionName, ixsaNex.Pridabex.Biz.ForecastParameter.ModifiedOn, DateTime.Now.ToString());
                    // New forecasts start as status "Borrador", with card payment on, credit
                    // payment off and a discount amount of 10.
                    UpdateForecastParam(previsionName, ixsaNex.Pridabex.Biz.ForecastParameter.Status, "Borrador");

                    // Booleans are stored as "1" and "0", and the readers treat only "1" as true.
                    UpdateForecastParam(previsionName, ixsaNex.Pridabex.Biz.ForecastParameter.PagoTarjeta, "1");
                    UpdateForecastParam(previsionName, ixsaNex.Pridabex.Biz.ForecastParameter.PagoCredito, "0");
                    UpdateForecastParam(previsionName, ixsaNex.Pridabex.Biz.ForecastParameter.CantidadDescuento, "10");

                    return true;
                }
                catch (InvalidOperationException)
                {
                    // Script failures surface as InvalidOperationException. The partly built file
                    // is removed so that a retry with the same name is not stopped by the
                    // existence check, and then the exception is rethrown.
                    if (System.IO.File.Exists(GetForecastPath(previsionName)))
                        System.IO.File.Delete(GetForecastPath(previsionName));
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is only logged. The method returns false and leaves any
                    // file already created in place, so a later create with the same name also
                    // returns false.
                    Log.Error(ex, string.Format("CreatePrevision '{0}'.", previsionName));
                }
            }

            return false;
        }

        /// <summary>
        /// Elimina la prevision del directorio publico
        /// </summary>
        /// <param name="previsionName">Nombre de la prevision a eliminar</param>
        /// <returns>El resultado de la operacion</returns>
        public static bool DeletePrevision(string previsionName)
        {
            // A missing file returns false without logging anything.
            if (System.IO.File.Exists(GetForecastPath(previsionName)))
            {
                try
                {
                    // Forcing a collection and waiting for finalizers lets objects that still hold
                    // the database file release it, so that File.Delete does not fail because the
                    // file is in use.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    System.IO.File.Delete(GetForecastPath(previsionName));
                    return true;
                }
                catch (Exception ex)
                {
                    // A failed delete is logged and reported as false.
                    Log.Error(ex, string.Format("DeletePrevision '{0}'.", previsionName));
                }
            }
            else
                return false;
            return false;
        }

        /// <summary>
        /// Renombra la prevision
        /// </summary>
        /// <param name="oldName">Nombre actual de la prevision</param>
        /// <param name="newName">Nuevo nombre</param>
        public static void RenamePrevision(String oldName, String newName)
        {
            // A missing source is ignored silently. File.Move throws if a forecast with the new
            // name already exists, and in that case NAME is not changed.
            if (System.IO.File.Exists(GetForecastPath(oldName))) 
            {
                System.IO.File.Move(GetForecastPath(oldName), GetForecastPath(newName));
                // Rewrites the stored NAME in the moved file so it matches the new file name;
                // otherwise GetPrevisionesList would write the file name back on the next listing.
                UpdateForecastParam(newName, ixsaNex.Pridabex.Biz.ForecastParameter.Name, newName);
            }
        }

        /// <summary>
        /// Importa la prevision a la carpeta de datos compartidos
        /// </summary>
        /// <param name="filename">Ruta del archivo</param>
        /// <returns>El resultado de la operacion</returns>
        public static bool Import(string filename)
        {
            // Only files that pass IsForecast are copied, so a file with an .sdf extension but
            // without the forecast tables is rejected.
            if (IsForecast(filename))
            {
                FileInfo fileInfo = new FileInfo(filename);

                try
                {
                    // File.Copy without overwrite throws IOException when a file with the same
                    // name is already in the destination; that case is logged and returns false.
                    File.Copy(filename, Path.Combine(Consts.COMMON_FORECAST_APP_DATA, fileInfo.Name));
                    return true;
                }
                catch (IOException ex)
                {
                    Log.Error(ex, string.Format("Import. Forecast: {0}", filename));
                }
            }
            return false;
        }

        /// <summary>
        /// Exporta la prevision al lugar designado
        /// </summary>
        /// <param name="name">Nombre de la prevision</param>
        /// <param name="path">Carpeta de destino</param>
        public static bool Export(string name, string path)
        {
            // A missing destination folder and a missing forecast both return false without
            // logging.
            if (Directory.Exists(path))
            {
                var fileInfo = new FileInfo(GetForecastPath(name));
                if (fileInfo.Exists)
                {
                    try
                    {
                        // The exported file keeps the forecast's file name. An existing file at
                        // the destination is not overwritten and ends in the IOException branch.
                        File.Copy(fileInfo.FullName, Path.Combine(path, fileInfo.Name));
                        return true;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Log.Error(ex, string.Format("Export. Forecast: {0} to Path: {1}", fileInfo.FullName, path));
                    }
                    catch (IOException ex)
                    {
                        Log.Error(ex, string.Format("Export. Forecast: {0} to Path: {1}", fileInfo.FullName, path));
                    }
                }
            }

            return false;
        }

        #endregion

        #region ForecastManager

        /// <summary>
        /// Obtiene la prevision del directorio compartido
        /// </summary>
        /// <param name="previsionName">Nombre de la prevision</param>
        public static ixsaNex.Pridabex.Data.Entities.PrevisionRow GetPrevision(String previsionName)
        {
            // Stays null when the file is missing or when opening fails before the row is created.
            // Keys absent from the table leave the row's default values.
            PrevisionRow previsionRowOut = null;
            string path = GetForecastPath(previsionName);
            if (System.IO.File.Exists(path))
            {
                try
                {
                    using (SqlCeConnection cnx = new SqlCeConnection(GetconnectionStringFromPath(path)))
                    {
                        cnx.Open();
                        previsionRowOut = new PrevisionRow();
                        using (SqlCeCommand cmd = new SqlCeCommand("SELECT paramname, paramvalue FROM ForecastParameter", cnx))
                        {
                            SqlCeDataReader SqlReader = cmd.ExecuteReader();
                            while (SqlReader.Read())
                            {
                                // Each row is one key/value pair. Keys are matched exactly against
                                // the upper-case ForecastParameter constants, and unknown keys are
                                // ignored.
                                switch (SqlReader.GetString(0))
                                {
                                    case ForecastParameter.Name:
                                        previsionRowOut.Nombre = SqlReader.GetString(1);
                                        break;
                                    case ForecastParameter.Description:
                                        previsionRowOut.Descripcion = SqlReader.GetString(1);
                                        break;
                                    case ForecastParameter.Status:
                                        previsionRowOut.Estado = SqlReader.GetString(1);
                                        break;
                                    case ForecastParameter.PagoTarjeta:
                                        // Only the exact text "1" counts as true, which matches
                                        // what UpdateForecastParam stores for "True".
                                        bool result = SqlReader.GetString(1).Equals("1");
                                        previsionRowOut.PagoTarjeta = result;
                                        break;
                                    case ForecastParameter.PagoCredito:
                                        bool result2 = SqlReader.GetString(1).Equals("1");
                                        previsionRowOut.PagoCredito = result2;
                                        break;
                                    case ForecastParameter.CantidadDescuento:
                                        // Decimal and date values are parsed with the current
                                        // culture, and a FormatException raised here reaches the
                                        // caller.
                                        decimal descamount = Convert.ToDecimal(SqlReader.GetString(1));
                                        previsionRowOut.CantidadDescuento = descamount;
                                        break;
                                    case ForecastParameter.CreatedOn :
                                        previsionRowOut.FechaCreacion = Convert.ToDateTime(SqlReader.GetString(1));
                                        break;
                                    case ForecastParameter.ModifiedOn:
                                        previsionRowOut.UltimaModificacion = Convert.ToDateTime(SqlReader.GetString(1));
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (SqlCeException ex)
                {
                    // Only SQL Compact errors are caught here; a row created before the error is
                    // still returned, possibly only partly filled.
                    Log.Error(ex, string.Format("GetPrevision. Open Forecast '{0}'", previsionName));
                }
            }
            return previsionRowOut;
        }

        /// <summary>
        /// Obtiene la lista de previsiones en el directorio compartido
        /// </summary>
        /// <returns>La lista de previsiones</returns>
        public static List<PrevisionRow> GetPrevisionesList(string nombre, string estado, DateTime fechaCreacion)
        {
            List<PrevisionRow> listPrevisionesOut = new List<PrevisionRow>();
            // Each file is opened and read on its own, so a single unreadable or badly formatted
            // forecast is logged and skipped without stopping the rest.
            foreach (var file in GetAllPrevisionNameInDirectory())
            {
                string filename = Path.GetFileNameWithoutExtension(file);
                try
                {
                    using (SqlCeConnection cnx = new SqlCeConnection(GetconnectionStringFromPath(file)))
                    {
                        cnx.Open();
                        PrevisionRow prevision = new PrevisionRow();

                        // The switch handles keys in any order, so the row order has no effect on
                        // the result.
                        using (SqlCeCommand cmd = new SqlCeCommand("SELECT paramname, paramvalue FROM ForecastParameter ORDER BY paramname ASC", cnx))
                        {
                            SqlCeDataReader SqlReader = cmd.ExecuteReader();
                            while (SqlReader.Read())
                            {
                                switch (SqlReader.GetString(0))
                                {
                                    case ForecastParameter.Name:
                                        prevision.Nombre = SqlReader.GetString(1);
                                        break;
                                    case ForecastParameter.Description:
                                        prevision.Descripcion = SqlReader.GetString(1);
                                        break;
                                    case ForecastParameter.Status:
                                        prevision.Estado = SqlReader.GetString(1);
                                        break;
                                    case ForecastParameter.PagoTarjeta:
                                        bool result = SqlReader.GetString(1).Equals("1");
                                        prevision.PagoTarjeta = result;
                                        break;
                                    case ForecastParameter.PagoCredito:
                                        bool result2 = SqlReader.GetString(1).Equals("1");
                                        prevision.PagoCredito = result2;
                                        break;
                                    case ForecastParameter.CantidadDescuento:
                                        decimal descamount = Convert.ToDecimal(SqlReader.GetString(1));
                                        prevision.CantidadDescuento = descamount;
                                        break;
                                    case ForecastParameter.CreatedOn :
                                        prevision.FechaCreacion = Convert.ToDateTime(SqlReader.GetString(1));
                                        break;
                                    case ForecastParameter.ModifiedOn:
                                        prevision.UltimaModificacion = Convert.ToDateTime(SqlReader.GetString(1));
                                        break;
                                }

                            }

                            // The name filter is a case-sensitive prefix match on the stored NAME,
                            // applied before the name is synchronised below. For example, nombre
                            // "Ven" keeps a forecast named "Ventas" but not one named "ventas".
                            if ((!string.IsNullOrEmpty(nombre)) && (!prevision.Nombre.StartsWith(nombre))) 
                            {
                                // The continue statement leaves both using blocks, which disposes
                                // the command and the connection, and skips the name sync and the
                                // Add.
                                continue;
                            }

                            if ((!string.IsNullOrEmpty(estado)) && (!prevision.Estado.Equals(estado, StringComparison.InvariantCultureIgnoreCase)) && (!estado.Equals("(Todos)")))
                            {
                                continue;
                            }

                            // Forecasts created at or before fechaCreacion are dropped, and only
                            // strictly later ones are kept. Passing DateTime.MinValue therefore
                            // keeps every forecast whose creation date is later than that minimum.
                            if ((!string.IsNullOrEmpty(fechaCreacion.ToString())) && (DateTime.Compare(prevision.FechaCreacion, fechaCreacion) <= 0)) 
                            {
                                continue;
                            }
                        }

                        // When a file was renamed or copied without RenamePrevision, its stored
                        // NAME differs from the file name. The file name wins and is written back:
                        // for example, Ventas.sdf holding NAME "Ventas copia" is updated to
                        // "Ventas".
                        if (!prevision.Nombre.Equals(filename))
                        {
                            // The literal 'NAME' matches because UpdateForecastParam inserts keys
                            // upper-cased.
                            using (SqlCeCommand cmd = new SqlCeCommand("UPDATE ForecastParameter SET paramvalue = @name WHERE paramname = 'NAME'", cnx))
                            {
                                cmd.Parameters.Add("@name", filename);
                                cmd.ExecuteNonQuery();
                                prevision.Nombre = filename;
                            }
                        }

                        listPrevisionesOut.Add(prevision);
                    }
                }
                catch (SqlCeException ex)
                {
                    Log.Error(ex, string.Format("GetPrevisionesList. Open Forecast '{0}'", filename));
                }
                catch (FormatException ex)
                {
                    // FormatException comes from the decimal and date conversions. Other exception
                    // types are not caught and end the whole listing.
                    Log.Error(ex, string.Format("GetPrevisionesList. Open Forecast '{0}'. FormatException", filename));
                }
            }

            return listPrevisionesOut;
        }

        /// <summary>
        /// Verifica que el archivo proporcionado sea una prevision SDF
        /// </summary>
        /// <param name="filename">Ruta del archivo</param>
        /// <returns>El resultado de la operacion</returns>
        public static bool IsForecast(string filename)
        {
            // The cheap file checks come first, so only existing .sdf files are opened. The
            // extension test is case-sensitive, so a file ending in .SDF is rejected.
            if (!File.Exists(filename)) return false;
            FileInfo fileinfo = new FileInfo(filename);
            if (fileinfo.Extension != ".sdf") 
            {
                return false;
            }

            try
            {
                using (SqlCeConnection cnx = new SqlCeConnection(GetconnectionStringFromPath(filename)))
                {
                    cnx.Open();
                    // Both tables must be present; a compact database that lacks either one is not
                    // treated as a forecast.
                    return TableExists(cnx, "ForecastParameter") && TableExists(cnx, "ForecastCopyData");
                }
            }
            catch (SqlCeException ex)
            {
                // A file that cannot be opened as a compact database is logged and counted as not
                // a forecast. Other exception types propagate to the caller.
                Log.Error(ex, string.Format("Check IsForecast. Filename: {0}", filename));
                return false;
            }
        }

        #endregion

        #region Copy Data

        /// <summary>
        /// Obtiene la lista de sincronizaciones en la prevision
        /// </summary>
        /// <returns>La lista de sincronizaciones</returns>
        public static List<ForecastCopyDataRow> GetPrevisionesLineaList(String previsionName)
        {
            List<ForecastCopyDataRow> listSCDataOut = new List<ForecastCopyDataRow>();
            // A missing forecast gives an empty list, the same result as a forecast with no copied
            // ranges.
            if (System.IO.File.Exists(GetForecastPath(previsionName))) 
            {
                try
                {
                    using (SqlCeConnection cnx = new SqlCeConnection(GetConnectionString(previsionName)))
                    {
                        cnx.Open();
                        using (SqlCeCommand cmd = new SqlCeCommand("SELECT startDate, endDate FROM ForecastCopyData", cnx))
                        {
                            SqlCeDataReader SqlReader = cmd.ExecuteReader();
                            while (SqlReader.Read())
                            {
                                ForecastCopyDataRow scDataRow = new ForecastCopyDataRow();
                                // GetDateTime does not accept NULL, so every stored range needs
                                // both a start date and an end date.
                                scDataRow.StartDate = SqlReader.GetDateTime(0);
                                scDataRow.EndDate = SqlReader.GetDateTime(1);
                                listSCDataOut.Add(scDataRow);
                            }
                        }
                    }
                }
                catch (SqlCeException ex)
                {
                    Log.Error(ex, string.Format("GetPrevisionesLineaList. Forecast: {0}", previsionName));
                }
            }
            return listSCDataOut;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns a connection that is already open, or null after logging when the file cannot be
        /// opened; callers get null instead of an exception.
        /// </summary>
        internal static SqlCeConnection CreateConnection(String previsionName)
        {
            try
            {
                SqlCeConnection cnx = new SqlCeConnection(GetConnectionString(previsionName));
                cnx.Open();

                return cnx;
            }
            catch (Exception ex)
            {
                Log.Error(ex, string.Format("CreateConnection '{0}' Error. {1}", previsionName, ex.Message));
                return null;
            }
        }

        public static string GetConnectionString(String name)
        {
            return GetconnectionStringFromPath(GetForecastPath(name));
        }

        /// <summary>
        /// Builds a minimal SQL Compact connection string with no password, inserting the path as
        /// given.
        /// </summary>
        public static string GetconnectionStringFromPath(String path)
        {
            return string.Format("Data Source={0};Persist Security Info=False;", path);
        }

        public static string GetForecastPath(String name)
        {
            // Each forecast name maps one-to-one to a file name. For example, "Ventas" becomes
            // Ventas.sdf inside the Forecast folder.
            return Path.Combine(ForecastFolderPath, string.Format("{0}.sdf", name));
        }

        /// <summary>
        /// Creates the empty database file and runs the base schema script. Only if that script
        /// succeeds does it run the system data script, and finally it grants all users full
        /// control of the file in the shared folder.
        /// </summary>
        private static void CreateDataBaseScript(String previsionName)
        {
            string schemascript = dbscripts.dbschemaForecastCE;
            string systemscript = dbscripts.systemdataCE;

            string lastError;

            using (SqlCeEngine engine = new SqlCeEngine())
            {
                engine.LocalConnectionString = GetConnectionString(previsionName);
                // CreateDatabase fails if the file already exists, which is why CreatePrevision
                // checks for the file first.
                engine.CreateDatabase();
            }

            using (SqlCeConnection cnx = CreateConnection(previsionName))
            {
                if (DBHelper.EjecutaScriptCompact(cnx, schemascript, out lastError))
                {
                    cnx.Open();
                    // A failed system data script throws InvalidOperationException, which
                    // CreatePrevision uses to delete the file. A failed schema script throws
                    // nothing here.
                    if (!DBHelper.EjecutaScriptCompact(cnx, systemscript, out lastError))
                        throw new InvalidOperationException("No se pudo crear la base de datos de la Previsión.");
                }

                // Permissions are granted whether or not the scripts succeeded.
                FileHelper.AddPrivilegesToAllUsers(GetForecastPath(previsionName), FileSystemRights.FullControl);
            }
        }

        /// <summary>
        /// Adds the forecast tables to an existing database. A failed script throws
        /// InvalidOperationException, so CreatePrevision removes the file.
        /// </summary>
        public static void AddForecastSchema(String previsionName)
        {
            string schemascript = dbscripts.forecastschemaCE;

            string lastError;

            using (var cnx = CreateConnection(previsionName)) 
            {
                if (!DBHelper.EjecutaScriptCompact(cnx, schemascript, out lastError))
                    throw new InvalidOperationException("No se pudo añadir la tabla Prevision a la base de datos.");
            }
        }

        /// <summary>
        /// Inserts a single Actualizacion row with the running assembly version as both the client
        /// and the server version, and stores the file and date columns as NULL.
        /// </summary>
        public static void AddActualizacionData(String previsionName)
        {
            using (SqlCeConnection cnx = CreateConnection(previsionName))
            {
                ActualizacionRow actualizacionRow = new ActualizacionRow();
                actualizacionRow.FechaCliente = DateTime.Now;
                actualizacionRow.VersionCliente = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                actualizacionRow.VersionServidor = actualizacionRow.VersionCliente;

                using (SqlCeCommand cmd = new SqlCeCommand("INSERT INTO Actualizacion (versioncliente, archivocliente, fechacliente, versionservidor, fechaservidor) VALUES (@versioncliente, @archivocliente, @fechacliente, @versionservidor, @fechaservidor)", cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("@versioncliente", actualizacionRow.VersionCliente));
                    cmd.Parameters.Add(new SqlCeParameter("@archivocliente", DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("@fechacliente", DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("@versionservidor", actualizacionRow.VersionServidor));
                    cmd.Parameters.Add(new SqlCeParameter("@fechaservidor", DBNull.Value));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Opens its own connection for each call, so CreatePrevision opens and closes the file
        /// once per default parameter.
        /// </summary>
        public static void UpdateForecastParam(String forecastName, String name, String value)
        {
            using (SqlCeConnection cnx = new SqlCeConnection(GetConnectionString(forecastName)))
            {
                cnx.Open();
                UpdateForecastParam(cnx, forecastName, name, value);
            }
        }

        /// <summary>
        /// Acts as an upsert on an already open connection. The key is matched case-insensitively,
        /// and when no row matches, a new row is inserted with the key upper-cased, keeping keys in
        /// the form of the ForecastParameter constants.
        /// </summary>
        public static void UpdateForecastParam(SqlCeConnection cnx, String forecastName, String name, String value)
        {
            string strValue = string.Empty;

            // Convert Bool To int
            switch (value.ToUpper()) 
            {
                case "TRUE":
                    strValue = "1";
                    break;

                case "FALSE":
                    strValue = "0";
                    break;

                default:
                    strValue = value;
                    break;
            }

            using (SqlCeCommand cmd = new SqlCeCommand("UPDATE ForecastParameter SET paramvalue = @value WHERE UPPER(paramname) = UPPER(@name)", cnx))
            {
                cmd.Parameters.Add(new SqlCeParameter("@name", name));
                cmd.Parameters.Add(new SqlCeParameter("@value", strValue));
                Log.Trace("UPDATE ForecastParameter SET paramvalue = @value WHERE UPPER(paramname) = UPPER(@name); @value = {0}; @name = {1}", strValue, name);
                // Zero affected rows means the key is not present yet. For example, the first
                // write of STATUS inserts the row and later writes update it.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    using (SqlCeCommand cmd2 = new SqlCeCommand("INSERT INTO ForecastParameter (paramname, paramvalue) VALUES (UPPER(@name), @value)", cnx))
                    {
                        cmd2.Parameters.Add(new SqlCeParameter("@name", name));
                        cmd2.Parameters.Add(new SqlCeParameter("@value", strValue));
                        Log.Trace("INSERT INTO ForecastParameter (paramname, paramvalue) VALUES (UPPER(@name), @value); @value = {0}; @name = {1}", strValue, name);

                        cmd2.ExecuteNonQuery();
                        Log.Trace("INSERT INTO ForecastParameter Completed");
                    }
                }
            }
        }
        #endregion

        #region Aux methods
        /// <summary>
        /// Looks the table up in the catalog view by exact name and confirms the returned name
        /// ignoring case; a query error counts as the table being absent.
        /// </summary>
        private static bool TableExists(SqlCeConnection cnx, string name) 
        {
            try 
            {
                using (SqlCeCommand cmd = new SqlCeCommand("SELECT TABLE_NAME FROM Information_Schema.Tables WHERE TABLE_NAME = @tableName" , cnx)) 
                {
                    cmd.Parameters.Add(new SqlCeParameter("@tableName", name));

                    object result = cmd.ExecuteScalar();
                    return result != null && result.ToString().ToUpper() == name.ToUpper();
                }
            }
            catch (SqlCeException ex)
            {
                Log.Error(ex, string.Format("Check TableExists. Table: {0}", name));
                return false;
            }
        }
        #endregion
    }
}
