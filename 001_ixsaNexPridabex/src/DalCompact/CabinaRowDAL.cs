/*
 * Maps rows of the Cabina table to CabinaRow objects and back, using the same static pattern on
 * DatabaseObj.Current. Get and GetList run a SELECT whose column order fixes the ordinals Read
 * uses. Insert and Update bind the four properties as named parameters, and Delete removes a row
 * by key. Get throws ArgumentException when no row matches, and Update and Delete throw
 * DBConcurrencyException unless exactly one row is affected.
 */
namespace ixsaNex.Pridabex.DalCompact {

using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

    class CabinaRowDAL {

        /// <summary>
        /// Reads all four columns with typed getters and no IsDBNull checks, so a NULL in any of
        /// them makes the getter throw. Ordinals 0 to 3 follow the SELECT order in Get and GetList.
        /// </summary>
        public static void Read(CabinaRow obj, IDataRecord dr) {
            obj.CabinaID	= dr.GetGuid(0);
            obj.Nombre	= dr.GetString(1);
            obj.MarcaComercial	= dr.GetString(2);
            obj.Activa	= dr.GetBoolean(3);
        }

        /// <summary>
        /// Loads one room by key into obj, using only the first reader row. When nothing matches,
        /// ArgumentException is thrown and obj keeps its previous values.
        /// </summary>
        public static void Get(CabinaRowKey objKey, CabinaRow obj) {

            string sql = @"SELECT cabinaID, nombre, marcaComercial, activa FROM Cabina WHERE cabinaID = @cabinaID";

                using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) {
                    DatabaseObj.Current.AddInParameter(dbCommand, "@cabinaid", DbType.Guid, objKey.CabinaID);

                    using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand)) {
                        if (dataReader.Read()) { 
                            Read(obj, dataReader);
                            return;
                        } else {
                            throw new ArgumentException();
                        }
                    }
                }

		    }

        /// <summary>
        /// Appends one new CabinaRow per table row, leaving existing items in the list. The order
        /// is whatever the database returns, since there is no ORDER BY, and an empty table adds
        /// nothing.
        /// </summary>
        public static void GetList(IList collection) {

            string sql = @"SELECT cabinaID, nombre, marcaComercial, activa FROM Cabina";

                using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) {
                    using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand)) {
                        while (dataReader.Read()) {
                            CabinaRow obj = new CabinaRow();
                            Read(obj, dataReader);
                            collection.Add(obj);
                        }
                    }
                }

		}


        /// <summary>
        /// Adds a row keyed by the caller-supplied CabinaID. Every column is wrapped in COALESCE,
        /// so a null parameter falls back to the literal instead of NULL. The affected-row count is
        /// not checked.
        /// </summary>
        public static void Insert(CabinaRow obj) {
            // Add the new object.
            string sql = @"INSERT INTO Cabina (cabinaid, nombre, marcacomercial, activa) VALUES (COALESCE(@cabinaid, ''), COALESCE(@nombre, ''), COALESCE(@marcacomercial, ''), COALESCE(@activa, ''))";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) {
                DatabaseObj.Current.AddParameter(dbCommand, "@cabinaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.CabinaID);
                DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                DatabaseObj.Current.AddParameter(dbCommand, "@marcacomercial", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.MarcaComercial);
                DatabaseObj.Current.AddParameter(dbCommand, "@activa", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activa);
                DatabaseObj.Current.ExecuteNonQuery(dbCommand);
            }
		}

		/// <summary>
		/// Updates name, brand and the active flag on the row matching CabinaID, leaving the key
		/// unchanged. An id that matches nothing changes 0 rows and throws DBConcurrencyException.
		/// </summary>
		public static void Update(CabinaRow obj) {
            string sql = @"UPDATE Cabina SET nombre = COALESCE(@nombre,''), marcacomercial = COALESCE(@marcacomercial,''), activa = COALESCE(@activa,'') WHERE cabinaid = @cabinaid";

                using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) {

                    DatabaseObj.Current.AddParameter(dbCommand, "@cabinaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.CabinaID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                    DatabaseObj.Current.AddParameter(dbCommand, "@marcacomercial", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.MarcaComercial);
                    DatabaseObj.Current.AddParameter(dbCommand, "@activa", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activa);
                    if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                        throw new DBConcurrencyException();
                }

		}

        /// <summary>
        /// Removes the row by key. A second delete of the same id affects 0 rows and throws
        /// DBConcurrencyException.
        /// </summary>
        public static void Delete(CabinaRowKey objKey) { 
            string sql = @"DELETE FROM Cabina WHERE cabinaid = @cabinaid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) { 
                DatabaseObj.Current.AddInParameter(dbCommand, "@cabinaid", DbType.Guid, objKey.CabinaID);
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                    throw new DBConcurrencyException();
            }
		}

	}
}
