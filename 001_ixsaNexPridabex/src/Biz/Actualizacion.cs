/*
 * Brings the local SQL Server Compact database up to the version of the running assembly.
 * GetVersion reads the stored client version, and NecesitaActualizacion compares it with the
 * assembly version. UpdateOnlyDB calls ActualizarBD, which copies the database file aside, checks
 * for sync tables, rebuilds ParametroSistema if needed, and runs the schema and data scripts
 * chosen by the stored major.minor version. Only a successful run stamps the Actualizacion row
 * with the assembly version, so after a failure the next attempt picks the same scripts again.
 */
#region using

using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Biz.Install;
using ixsaNex.Pridabex.Biz.Update.Compact.scripts;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.SqlCe;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

#endregion using

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// Implementación para que el cliente compruebe la actualización
    /// pendiente, ejecutarla e indicar si la versión se ha actualizado
    /// correctamente. Hereda de <see cref="CommonService"/>
    /// </summary>
    public class Actualizacion : CommonService, IActualizacion
    {
        #region IActualizacion Members

        /// <summary>
        /// Versión del assembly en ejecución
        /// </summary>
        public Version VersionAplicacion
        { get { return Assembly.GetExecutingAssembly().GetName().Version; } }

        /// <summary>
        /// Obtener la actual versión del cliente desde la tabla Actualización
        /// de la base de datos local en formato <see cref="Version"/>
        /// </summary>
        /// <returns>Versión de la tabla Actualizacion</returns>
        public Version GetVersion()
        {
            try
            {
                List<ActualizacionRow> listVer = new List<ActualizacionRow>();
                ActualizacionRowDAL.GetList(listVer);


                // Only the first row counts as the version record, and an empty table also gives
                // 0.0.0.0.
                if (listVer.Count > 0)
                {
                    ActualizacionRow act = listVer[0];
                    return act.VersionCliente == string.Empty ? new Version(0, 0, 0, 0) : new Version(act.VersionCliente);
                }
                else
                    return new Version(0, 0, 0, 0);
            }
            catch (Exception)
            {
                return new Version(0, 0, 0, 0);
            }

        }

        /// <summary>
        /// Comprobar si el cliente necesita actualización
        /// </summary>
        /// <returns>True, necesita actualización</returns>
        public bool NecesitaActualizacion()
        {
            return GetVersion().CompareTo(VersionAplicacion) < 0;
        }

        /// <summary>
        /// Ejecuta la actualización de Base de Datos
        /// </summary>
        /// <returns></returns>
        public bool UpdateOnlyDB()
        {
            // The row is loaded before the scripts run so that afterwards the code knows whether
            // to insert a new version record or update the existing one.
            List<ActualizacionRow> listVer = new List<ActualizacionRow>();
            ActualizacionRowDAL.GetList(listVer);

            bool is_updated_BD = ActualizarBD();

            // Success also covers a stored version with no script resources: the record is still
            // stamped. ParametroSistema row 6 receives the current thread's culture name through
            // the inherited Update.
            if (is_updated_BD)
            {
                ActualizacionRow act = listVer.Count == 0 ? new ActualizacionRow() : listVer[0];
                act.FechaCliente = DateTime.Now;
                // Client and server versions both get the assembly version, so
                // NecesitaActualizacion returns false from then on.
                act.VersionCliente = VersionAplicacion.ToString();
                act.VersionServidor = VersionAplicacion.ToString();
                if (listVer.Count == 0)
                {
                    //Insertamos
                    ActualizacionRowDAL.Insert(act);
                }
                else
                {
                    //Actualizamos
                    ActualizacionRowDAL.Update(act);
                }
                //Cambio Idioma programa
                Update("ParametroSistema", "Valor", Thread.CurrentThread.CurrentCulture.Name, "parametroSistemaID", 6);

                return true;
            }

            // Nothing is stamped on failure, so GetVersion keeps returning the old version.
            return false;
        }

        #endregion IActualizacion Members

        /// <summary>
        /// Acts only when ParametroSistema has exactly one auto-increment column. It rebuilds the
        /// table with parametroSistemaID as a plain int primary key and keeps every row's ID,
        /// nombre and valor.
        /// </summary>
        public static void CheckParameterTable()
        {
            using (DbConnection conn = DatabaseObj.Current.CreateConnection())
            {
                conn.Open();

                using (SqlCeCommand cmd = new SqlCeCommand())
                {
                cmd.Connection = conn as SqlCeConnection;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE AUTOINC_INCREMENT IS NOT NULL AND TABLE_NAME='ParametroSistema'";

                // After a rebuild the count is zero, so a second call does nothing.
                if (((int)cmd.ExecuteScalar()) == 1)
                {
                    cmd.CommandText = @"CREATE TABLE [ParametroSistemaTemp] ([parametroSistemaID] int NOT NULL, [nombre] nvarchar(50) NOT NULL, [valor] nvarchar(1000) NULL)";
                    cmd.ExecuteNonQuery();
                    // Rows are copied with their existing IDs before the original is dropped;
                    // swapping these steps would lose the data.
                    cmd.CommandText = @"INSERT INTO [ParametroSistemaTemp] SELECT [parametroSistemaID], [nombre], [valor] FROM [ParametroSistema]";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = @"DROP TABLE [ParametroSistema]";
                    cmd.ExecuteNonQuery();
                    // The copy takes the original name before the key is added, so the primary key
                    // constraint ends up on ParametroSistema.
                    cmd.CommandText = @"sp_rename 'ParametroSistemaTemp', 'ParametroSistema'";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = @"ALTER TABLE [ParametroSistema] ADD CONSTRAINT [PK_parametroSistemaID] PRIMARY KEY ([parametroSistemaID])";
                    cmd.ExecuteNonQuery();
                }
                }
            }
        }

        ///<summary>
        /// Retrocompatiblity function
        /// Check if database has sync scopes
        /// It launches exception if exists at least one sync scope
        ///</summary>
        public static void CheckSyncProvisioning()
        {
            using (DbConnection conn = DatabaseObj.Current.CreateConnection())
            {
                conn.Open();
                using (SqlCeCommand cmd = new SqlCeCommand())
                {
                cmd.Connection = conn as SqlCeConnection;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES Tab WHERE Tab.TABLE_TYPE != 'SYSTEM TABLE' AND (Tab.TABLE_NAME LIKE '%_tracking%' OR Tab.TABLE_NAME LIKE '%sync_scope_%')";
                // Any matching table throws before ActualizarBD runs a script, so the database is
                // left unchanged apart from the file copy already made.
                if (((int)cmd.ExecuteScalar()) > 0)
                {
                    throw new ExistsSyncScopeProvisioningException();
                }
                }
            }
        }

        #region Privates

        private bool ActualizarBD()
        {
            Version ver = this.GetVersion();
            var version = new Version(ver.Major, ver.Minor, 0, 0).ToString().Replace('.', '_');
            var fileNameLog = string.Format("{0}UPDATELOG_{1}.txt", Consts.COMMON_LOG_APP_DATA, ver.ToString().Replace('.', '_'));

            //BackUp Database
            BackupCurrentDatabase(ver);

            // The backup is taken before any check or script, so it exists even when the run later
            // fails or throws.
            string scriptSQL = string.Empty;
            //HotFix 
            if (ver >= new Version("2.12.0.0") && ver < new Version("2.13.0.0") && DBHelper.CheckDbForListadoPropiedadField())
            {
                scriptSQL = @"--UPDATE TO v.2.12.1.0

SET IDENTITY_INSERT [ListadoPropiedad] ON;
INSERT INTO [ListadoPropiedad]([ListadoPropiedadID],[NombrePropiedadMostrar],[NombrePropiedadTabla],[ListadoID])VALUES(55,'Ficha Técnica','valor',1);
SET IDENTITY_INSERT [ListadoPropiedad] OFF;
";
            }

            var compactSchema = UpdateResource.ResourceManager.GetString(string.Format("dbschema_{0}", version), UpdateResource.Culture);
            // A missing resource gives null, and concatenating null leaves scriptSQL unchanged, so
            // the hotfix can still run alone.
            scriptSQL += UpdateResource.ResourceManager.GetString(string.Format("systemdata_{0}", version), UpdateResource.Culture);

            bool error = false;
            // With neither script present nothing runs, error stays false, and the method reports
            // success.
            if (!string.IsNullOrEmpty(compactSchema) || !string.IsNullOrEmpty(scriptSQL))
            {
                //Run
                CheckSyncProvisioning();
                // The sync check throws instead of returning false. The parameter table is rebuilt
                // before the scripts so they see the rebuilt ParametroSistema.
                CheckParameterTable();

                using (DbConnection conn = DatabaseObj.Current.CreateConnection())
                {                    
                    if (!string.IsNullOrEmpty(compactSchema))
                    {
                        error = !RunScript(conn, compactSchema, fileNameLog);
                    }
                    // The data script runs only if the schema script was absent or succeeded.
                    if (!error && !string.IsNullOrEmpty(scriptSQL))
                    {
                        error = !RunScript(conn, scriptSQL, fileNameLog);
                    }
                    
                }
            }

            return !error;
        }

        /// <summary>
        /// Hace una copia del fichero de base de datos
        /// </summary>
        /// <param name="verInitial">Version del proceso de actualización</param>
        private void BackupCurrentDatabase(Version verInitial)
        {
            // The copy carries the stored version in its name, such as PRIDABEX_2_12_1_0.sdf.
            // Overwrite is allowed, so a repeated attempt from the same version replaces the
            // earlier copy; a missing database file skips the backup.
            var backupFile = string.Format("{0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA);
            var backupFileName = string.Format("{0}PRIDABEX_{1}.sdf", Consts.COMMON_BACKUP_APP_DATA, verInitial.ToString().Replace('.', '_'));
            if (File.Exists(backupFile))
            {
                File.Copy(backupFile, backupFileName, true);
            }
        }

        /// <summary>
        /// A través de la conexión ejecuta un script sql 
        /// </summary>
        /// <param name="conn">Conexión a la base de datos dónde se ejecuta el script</param>
        /// <param name="sql">Script SQL</param>
        /// <returns>True si ha funcionado, False Si ha habido algún error</returns>
        private bool RunScript(DbConnection conn, string sql, string pathLog)        {
            conn.Open();
            string error;
            // The error text is appended to the log, and false makes ActualizarBD skip any later
            // script.
            if (!DBHelper.EjecutaScriptCompact(conn, sql, out error))
            {
                //Guarda el log
                File.AppendAllText(pathLog, error);
                return false;
            }
            return true;
        }

        #endregion Privates
    }
}
