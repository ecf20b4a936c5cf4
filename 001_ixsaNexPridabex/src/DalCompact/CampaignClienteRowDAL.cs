/*
 * Maps rows of the CampaignCliente table to CampaignClienteRow objects and back, through static
 * methods that all run their SQL on the shared DatabaseObj.Current database. Read is the single
 * column-to-property mapping, and both Get and GetList use it, so both SELECTs must list the
 * twelve columns in the same order. Insert sends every field except the id and then reads the id
 * back into the object. Update and Delete find the row by CampaignClienteId and throw when the
 * statement does not touch exactly one row. Optional values are null in the object and DBNull in
 * the database.
 */
namespace ixsaNex.Pridabex.DalCompact {
    using System;
    using ixsaNex.Pridabex.Biz.Data;
    using Microsoft.Practices.EnterpriseLibrary.Data.SqlCe;
    using System.Data;
    using System.Data.Common;
    using System.Collections;
    using System.Transactions;
    using ixsaNex.Pridabex.Data.Entities;
    
    /// <summary>
    ///    Acceso a datos para el mapeo de la tabla campaignCliente
    ///    Clase que contiene las operaciones de acceso a datos para el mapeo de la tabla campaignCliente contra campaignClienteRow.
    /// </summary>
    internal class CampaignClienteRowDAL {
        /// <summary>
        ///    Read data from Data Access to Business Entity
        ///    Operación para construir el objeto a partir de los datos en el IDataRecord dr a través de obj
        ///    Transforman de SQL a Code
        /// </summary>
        public static void Read(CampaignClienteRow obj, IDataRecord dr) {
            // Ordinals 0 to 11 follow the column order of the SELECT lists in Get and GetList;
            // reordering either the SELECT or these reads shifts values into the wrong properties
            // or makes the typed getters throw.
            obj.CampaignClienteId = dr.GetInt32(0);
            obj.CampaignID = dr.GetInt32(1);
            obj.ClienteID = dr.GetGuid(2);
            // Columns 0 through 4 are read with no IsDBNull check, so a row with NULL in any of
            // them makes this method throw rather than yield an empty value.
            obj.ClienteNombre = dr.GetString(3);
            obj.ClienteApellidos = dr.GetString(4);
            // From here on each column is optional: DBNull becomes null for strings and an empty
            // Nullable for the date and flag, so a NULL fechaEjecucion gives
            // FechaEjecucion.HasValue == false.
            obj.ClienteEmail = dr.IsDBNull(5) ? ((string)null) : dr.GetString(5);
            obj.ClienteMovil = dr.IsDBNull(6) ? ((string)null) : dr.GetString(6);
            obj.FechaEjecucion = dr.IsDBNull(7) ? new DateTime?() : dr.GetDateTime(7);
            obj.HuboError = dr.IsDBNull(8) ? new bool?() : dr.GetBoolean(8);
            obj.TextoError = dr.IsDBNull(9) ? ((string)null) : dr.GetString(9);
            obj.ClienteFacebookID = dr.IsDBNull(10) ? ((string)null) : dr.GetString(10);
            obj.ClienteTwitterID = dr.IsDBNull(11) ? ((string)null) : dr.GetString(11);
        }

        /// <summary>
        ///    Get CampaignCliente by primary key
        ///    Operación para construir un objeto a partir de la PK objKey a través de obj
        ///    Construye la operación con las columnas del objeto que son llave primaria y 
        ///    recupera el objeto que coincide con esas propiedades.  Si no encuentra ninguno
        ///    debe lanzar ArgumentException.
        /// </summary>
        public static void Get(CampaignClienteRowKey objKey, CampaignClienteRow obj) {
            string commandString = @"SELECT campaignClienteId, campaignID, clienteID, clienteNombre, clienteApellidos, clienteEmail, clienteMovil, fechaEjecucion, huboError, textoError, clienteFacebookID, clienteTwitterID FROM CampaignCliente WHERE campaignClienteId = @campaignClienteId";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {
                // The key is the only filter; because campaignClienteId identifies one row, only
                // the first record returned is read.
                DatabaseObj.Current.AddInParameter(dbCommand, "@campaignclienteid", DbType.Int32, objKey.CampaignClienteId);

                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand)) {
                    if (dr.Read()) {
                        Read(obj,dr);
                    } else {
                        // An empty result means no row has that id; the caller gets an
                        // ArgumentException with no message, and obj keeps whatever values it had.
                        throw (new ArgumentException());
                    }
                }
            }
        }

        /// <summary>
        ///    Get CampaignClienteGetList
        ///    Operación para construir todos los objetos CampaignCliente
        /// </summary>
        public static void GetList(IList collection) {
            string commandString = @"SELECT campaignClienteId, campaignID, clienteID, clienteNombre, clienteApellidos, clienteEmail, clienteMovil, fechaEjecucion, huboError, textoError, clienteFacebookID, clienteTwitterID FROM CampaignCliente";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {

                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand)) {
                    // Each record gets a fresh CampaignClienteRow that is appended to the caller's
                    // collection; the collection is not cleared first, so existing items stay and
                    // an empty table adds nothing.
                    while (dr.Read()) {
                        CampaignClienteRow obj = new CampaignClienteRow();
                        Read(obj, dr);
                        collection.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        ///    Insert a CampaignCliente
        ///    Operación para insertar el objeto CampaignCliente
        /// </summary>
        public static void Insert(CampaignClienteRow obj) {
            // The id column is left out of the column list so the database assigns it; COALESCE
            // puts a default in the four required columns when their parameter is NULL.
            string commandString = @"INSERT INTO CampaignCliente (campaignid, clienteid, clientenombre, clienteapellidos, clienteemail, clientemovil, fechaejecucion, huboerror, textoerror, clientefacebookid, clientetwitterid) VALUES (COALESCE(@campaignid, '0'), COALESCE(@clienteid, ''), COALESCE(@clientenombre, ''), COALESCE(@clienteapellidos, ''), @clienteemail, @clientemovil, @fechaejecucion, @huboerror, @textoerror, @clientefacebookid, @clientetwitterid)";
            // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
            using (TransactionScope scope = new TransactionScope()) {
                using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {
                    DatabaseObj.Current.AddParameter(dbCommand, "@campaignid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CampaignID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID);
                    // The size arguments set the string parameter lengths: 50 for the name, 100 for
                    // surnames and email, 10 for the mobile, 50 for the social ids and 2000 for the error
                    // text.
                    DatabaseObj.Current.AddParameter(dbCommand, "@clientenombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteNombre);
                    DatabaseObj.Current.AddParameter(dbCommand, "@clienteapellidos", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteApellidos);
                    // Optional properties become DBNull.Value when null or without a value, so the
                    // parameter writes SQL NULL instead of being treated as missing.
                    DatabaseObj.Current.AddParameter(dbCommand, "@clienteemail", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.ClienteEmail == null)?(object)System.DBNull.Value:obj.ClienteEmail));
                    DatabaseObj.Current.AddParameter(dbCommand, "@clientemovil", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.ClienteMovil == null)?(object)System.DBNull.Value:obj.ClienteMovil));
                    DatabaseObj.Current.AddParameter(dbCommand, "@fechaejecucion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((!obj.FechaEjecucion.HasValue)?(object)System.DBNull.Value:obj.FechaEjecucion));
                    DatabaseObj.Current.AddParameter(dbCommand, "@huboerror", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((!obj.HuboError.HasValue)?(object)System.DBNull.Value:obj.HuboError));
                    DatabaseObj.Current.AddParameter(dbCommand, "@textoerror", DbType.String, 2000, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.TextoError == null)?(object)System.DBNull.Value:obj.TextoError));
                    DatabaseObj.Current.AddParameter(dbCommand, "@clientefacebookid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.ClienteFacebookID == null)?(object)System.DBNull.Value:obj.ClienteFacebookID));
                    DatabaseObj.Current.AddParameter(dbCommand, "@clientetwitterid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.ClienteTwitterID == null)?(object)System.DBNull.Value:obj.ClienteTwitterID));
                    DatabaseObj.Current.ExecuteNonQuery(dbCommand);
                }
                // The new row's id is taken as the identity the insert generated, and that value is
                // written back into obj.
                obj.CampaignClienteId = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                scope.Complete();
            }
        }

        /// <summary>
        ///    Update a CampaignCliente
        ///    Operación para actualizar los valores del objeto CampaignCliente
        /// </summary>
        public static void Update(CampaignClienteRow obj) {
            // Every column except the id is overwritten from obj, so the caller must pass a fully
            // loaded object; a null optional property clears that column.
            string commandString = @"UPDATE CampaignCliente SET campaignid = COALESCE(@campaignid,'0'), clienteid = COALESCE(@clienteid,'0'), clientenombre = COALESCE(@clientenombre,''), clienteapellidos = COALESCE(@clienteapellidos,''), clienteemail = @clienteemail, clientemovil = @clientemovil, fechaejecucion = @fechaejecucion, huboerror = @huboerror, textoerror = @textoerror, clientefacebookid = @clientefacebookid, clientetwitterid = @clientetwitterid WHERE campaignclienteid = @campaignclienteid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {
                DatabaseObj.Current.AddParameter(dbCommand, "@campaignclienteid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CampaignClienteId);
                DatabaseObj.Current.AddParameter(dbCommand, "@campaignid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CampaignID);
                DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID);
                DatabaseObj.Current.AddParameter(dbCommand, "@clientenombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteNombre);
                DatabaseObj.Current.AddParameter(dbCommand, "@clienteapellidos", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteApellidos);
                DatabaseObj.Current.AddParameter(dbCommand, "@clienteemail", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.ClienteEmail == null)?(object)System.DBNull.Value:obj.ClienteEmail));
                DatabaseObj.Current.AddParameter(dbCommand, "@clientemovil", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.ClienteMovil == null)?(object)System.DBNull.Value:obj.ClienteMovil));
                DatabaseObj.Current.AddParameter(dbCommand, "@fechaejecucion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((!obj.FechaEjecucion.HasValue)?(object)System.DBNull.Value:obj.FechaEjecucion));
                DatabaseObj.Current.AddParameter(dbCommand, "@huboerror", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((!obj.HuboError.HasValue)?(object)System.DBNull.Value:obj.HuboError));
                DatabaseObj.Current.AddParameter(dbCommand, "@textoerror", DbType.String, 2000, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.TextoError == null)?(object)System.DBNull.Value:obj.TextoError));
                DatabaseObj.Current.AddParameter(dbCommand, "@clientefacebookid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.ClienteFacebookID == null)?(object)System.DBNull.Value:obj.ClienteFacebookID));
                DatabaseObj.Current.AddParameter(dbCommand, "@clientetwitterid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, ((obj.ClienteTwitterID == null)?(object)System.DBNull.Value:obj.ClienteTwitterID));
                // Exactly one affected row is required. A count of 0 means no row with that id
                // exists, for example because it was deleted after being read. The
                // DBConcurrencyException tells the caller the change was not applied.
                if ((DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)) {
                    throw new System.Data.DBConcurrencyException();
                }
            }
        }

        /// <summary>
        ///    Delete a CampaignCliente
        ///    Operación para borrar el objeto CampaignCliente
        /// </summary>
        public static void Delete(CampaignClienteRowKey objKey) {
            string commandString = @"DELETE FROM CampaignCliente WHERE campaignclienteid = @campaignclienteid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {
                DatabaseObj.Current.AddInParameter(dbCommand, "@campaignclienteid", DbType.Int32, objKey.CampaignClienteId);
                // As in Update, any count other than one, such as 0 for an id already removed,
                // raises DBConcurrencyException.
                if ((DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)) {
                    throw new System.Data.DBConcurrencyException();
                }
            }
        }
    }
}
