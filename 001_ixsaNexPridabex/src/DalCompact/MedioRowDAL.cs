/*
 * Maps the Medio table, a short id plus a name, to MedioRow objects using the same static pattern
 * on DatabaseObj.Current as CampaignClienteRowDAL. Read converts a two-column record and is shared
 * by Get and GetList. Insert writes an id chosen by the caller, while Update and Delete find the
 * row by that id and fail unless exactly one row changes.
 */
namespace ixsaNex.Pridabex.DalCompact {
    using System;
    using ixsaNex.Pridabex.Biz.Data;
    using Microsoft.Practices.EnterpriseLibrary.Data.SqlCe;
    using System.Data;
    using System.Data.Common;
    using System.Collections;
    using ixsaNex.Pridabex.Data.Entities;
    
    /// <summary>
    ///    Acceso a datos para el mapeo de la tabla medio
    ///    Clase que contiene las operaciones de acceso a datos para el mapeo de la tabla medio contra medioRow.
    /// </summary>
    internal class MedioRowDAL {
        /// <summary>
        ///    Read data from Data Access to Business Entity
        ///    Operación para construir el objeto a partir de los datos en el IDataRecord dr a través de obj
        ///    Transforman de SQL a Code
        /// </summary>
        public static void Read(MedioRow obj, IDataRecord dr) {
            // medioID is a 16-bit column read with GetInt16; the ordinals must match the SELECTs
            // in Get and GetList, and neither column is checked for NULL.
            obj.MedioID = dr.GetInt16(0);
            obj.Nombre = dr.GetString(1);
        }

        /// <summary>
        ///    Get Medio by primary key
        ///    Operación para construir un objeto a partir de la PK objKey a través de obj
        ///    Construye la operación con las columnas del objeto que son llave primaria y 
        ///    recupera el objeto que coincide con esas propiedades.  Si no encuentra ninguno
        ///    debe lanzar ArgumentException.
        /// </summary>
        public static void Get(MedioRowKey objKey, MedioRow obj) {
            string commandString = @"SELECT medioID, nombre FROM Medio WHERE medioID = @medioID";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {
                DatabaseObj.Current.AddInParameter(dbCommand, "@medioid", DbType.Int16, objKey.MedioID);

                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand)) {
                    if (dr.Read()) {
                        Read(obj,dr);
                    } else {
                        // When no row has the id, an ArgumentException is thrown and obj is left
                        // unchanged.
                        throw (new ArgumentException());
                    }
                }
            }
        }

        /// <summary>
        ///    Get MedioGetList
        ///    Operación para construir todos los objetos Medio
        /// </summary>
        public static void GetList(IList collection) {
            string commandString = @"SELECT medioID, nombre FROM Medio";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {

                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand)) {
                    // Rows are appended to the given collection without clearing it, so earlier
                    // contents are kept.
                    while (dr.Read()) {
                        MedioRow obj = new MedioRow();
                        Read(obj, dr);
                        collection.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        ///    Insert a Medio
        ///    Operación para insertar el objeto Medio
        /// </summary>
        public static void Insert(MedioRow obj) {
            // Unlike CampaignCliente, the id is part of the INSERT, so the caller chooses MedioID
            // and nothing is read back after the statement runs.
            string commandString = @"INSERT INTO Medio (medioid, nombre) VALUES (COALESCE(@medioid, '0'), COALESCE(@nombre, ''))";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {
                DatabaseObj.Current.AddParameter(dbCommand, "@medioid", DbType.Int16, 0, ParameterDirection.Input, true, 5, 0, null, DataRowVersion.Current, obj.MedioID);
                DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                DatabaseObj.Current.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        ///    Update a Medio
        ///    Operación para actualizar los valores del objeto Medio
        /// </summary>
        public static void Update(MedioRow obj) {
            // Only nombre is changed; medioid is the lookup key, so giving a Medio a different id
            // takes a Delete followed by an Insert.
            string commandString = @"UPDATE Medio SET nombre = COALESCE(@nombre,'') WHERE medioid = @medioid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {
                DatabaseObj.Current.AddParameter(dbCommand, "@medioid", DbType.Int16, 0, ParameterDirection.Input, true, 5, 0, null, DataRowVersion.Current, obj.MedioID);
                DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                // Zero affected rows, for an id that does not exist, raise DBConcurrencyException
                // so the caller knows the name was not saved.
                if ((DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)) {
                    throw new System.Data.DBConcurrencyException();
                }
            }
        }

        /// <summary>
        ///    Delete a Medio
        ///    Operación para borrar el objeto Medio
        /// </summary>
        public static void Delete(MedioRowKey objKey) {
            string commandString = @"DELETE FROM Medio WHERE medioid = @medioid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandString)) {
                DatabaseObj.Current.AddInParameter(dbCommand, "@medioid", DbType.Int16, objKey.MedioID);
                // A delete that removes no row, for example on an id already gone, raises
                // DBConcurrencyException in the same way as Update.
                if ((DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)) {
                    throw new System.Data.DBConcurrencyException();
                }
            }
        }
    }
}
