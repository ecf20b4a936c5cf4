/*
 * Maps rows of the Empleado table to EmpleadoRow objects and back, using static methods that each
 * build a parameterised SQL command on the shared DatabaseObj.Current object and run it there. Get
 * and GetList run a SELECT whose column list fixes the ordinal positions Read depends on, and Read
 * fills one object per reader row. Insert and Update bind every property as a named parameter,
 * turning null optional values into DBNull so the column is stored as NULL. Get throws
 * ArgumentException when the key matches nothing. Update and Delete demand exactly one affected
 * row and otherwise throw DBConcurrencyException.
 */
namespace ixsaNex.Pridabex.DalCompact {

using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

    /// <summary>
    /// Holds no state of its own; every member is static and works only through
    /// DatabaseObj.Current, so calls need no particular order.
    /// </summary>
    class EmpleadoRowDAL {

        /// <summary>
        /// Copies the reader's current row into obj by column ordinal, so the record must present
        /// its columns in exactly the order of the SELECT lists in Get and GetList: index 0 is
        /// empleadoID, 17 is password, 23 is color. Required columns use typed getters that throw
        /// if they meet a NULL. Optional ones are checked with IsDBNull first and become null in
        /// the object.
        /// </summary>
        public static void Read(EmpleadoRow obj, IDataRecord dr) {
            obj.EmpleadoID	= dr.GetGuid(0);
            obj.Nombre	= dr.GetString(1);
            obj.Apellidos	= dr.GetString(2);
            if (!dr.IsDBNull(3)) {
            obj.Apodo	= dr.GetString(3);
            } else {
            obj.Apodo = null;
            }
            obj.Nif	= dr.GetString(4);
            obj.NumSegSocial	= dr.GetString(5);
            if (!dr.IsDBNull(6)) {
            obj.FechaNacimiento	= dr.GetDateTime(6);
            } else {
            obj.FechaNacimiento = null;
            }
            obj.TelefonoFijo	= dr.GetString(7);
            obj.TelefonoMovil	= dr.GetString(8);
            obj.Email	= dr.GetString(9);
            obj.Domicilio	= dr.GetString(10);
            obj.Municipio	= dr.GetString(11);
            obj.Cp	= dr.GetString(12);
            obj.Provincia	= dr.GetString(13);
            if (!dr.IsDBNull(14)) {
            // The photo is taken from the indexer and cast to a byte array, because none of the
            // typed getters used here return binary data.
            obj.Foto	= (byte [])dr[14];
            } else {
            obj.Foto = null;
            }
            if (!dr.IsDBNull(15)) {
            obj.EsCliente	= dr.GetBoolean(15);
            } else {
            obj.EsCliente = null;
            }
            obj.PerfilSeguridadID	= dr.GetInt32(16);
            obj.Password	= dr.GetString(17);
            if (!dr.IsDBNull(18)) {
            obj.Saldo	= dr.GetDecimal(18);
            } else {
            obj.Saldo = null;
            }
            if (!dr.IsDBNull(19)) {
            obj.Codigo	= dr.GetString(19);
            } else {
            obj.Codigo = null;
            }
            obj.Sexo	= dr.GetBoolean(20);
            obj.Activo	= dr.GetBoolean(21);
            obj.Eliminado	= dr.GetBoolean(22);
            // When the color column is NULL, Color is set to null like the other optional
            // columns.
            if (!dr.IsDBNull(23)) {
            obj.Color	= dr.GetString(23);
            } else {
            obj.Color = null;
            }
        }

        /// <summary>
        /// Loads one employee by key into the caller's obj, passing the id as a Guid parameter
        /// rather than as SQL text. Only the first reader row is used. If there is no row,
        /// ArgumentException is thrown and obj is left untouched.
        /// </summary>
        public static void Get(EmpleadoRowKey objKey, EmpleadoRow obj) {

            // The column order here is the contract with Read; inserting or reordering a column
            // means shifting every ordinal after it in Read.
            string sql = @"SELECT empleadoID, nombre, apellidos, apodo, nif, numSegSocial, fechaNacimiento, telefonoFijo, telefonoMovil, email, domicilio, municipio, cp, provincia, foto, esCliente, perfilSeguridadID, password, saldo, codigo, sexo, activo, eliminado, color FROM Empleado WHERE empleadoID = @empleadoid";

                using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) {
                    DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, objKey.EmpleadoID);

                    // Both using blocks dispose the reader and the command even when Read throws
                    // on an unexpected NULL.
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
        /// Appends every Empleado row to collection as a new EmpleadoRow, in whatever order the
        /// database returns them, since the query has no ORDER BY. Items already in the list are
        /// kept, so a list holding 2 items and a table with 3 rows ends with 5 items. An empty
        /// table adds nothing.
        /// </summary>
        public static void GetList(IList collection) {

            string sql = @"SELECT empleadoID, nombre, apellidos, apodo, nif, numSegSocial, fechaNacimiento, telefonoFijo, telefonoMovil, email, domicilio, municipio, cp, provincia, foto, esCliente, perfilSeguridadID, password, saldo, codigo, sexo, activo, eliminado, color FROM Empleado";

                using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) {
                    using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand)) {
                        while (dataReader.Read()) {
                            // A fresh object per row is needed because Read overwrites fields in
                            // place; reusing one instance would add the same reference several
                            // times, all showing the last row.
                            EmpleadoRow obj = new EmpleadoRow();
                            Read(obj, dataReader);
                            collection.Add(obj);
                        }
                    }
                }

		}


        /// <summary>
        /// Adds obj as a new row keyed by its own EmpleadoID; nothing here generates an id, so the
        /// caller must set one. The affected-row count is not checked, so a failure shows up only
        /// as an exception from the provider.
        /// </summary>
        public static void Insert(EmpleadoRow obj) {
            // Add the new object.
            string sql = @"INSERT INTO Empleado (empleadoid, nombre, apellidos, apodo, nif, numsegsocial, fechanacimiento, telefonofijo, telefonomovil, email, domicilio, municipio, cp, provincia, foto, escliente, perfilseguridadid, password, saldo, codigo, sexo, activo, eliminado, color) VALUES (COALESCE(@empleadoid, ''), COALESCE(@nombre, ''), COALESCE(@apellidos, ''), @apodo, COALESCE(@nif, ''), COALESCE(@numsegsocial, ''), @fechanacimiento, COALESCE(@telefonofijo, ''), COALESCE(@telefonomovil, ''), COALESCE(@email, ''), COALESCE(@domicilio, ''), COALESCE(@municipio, ''), COALESCE(@cp, ''), COALESCE(@provincia, ''), @foto, @escliente, COALESCE(@perfilseguridadid, '0'), COALESCE(@password, ''), @saldo, @codigo, COALESCE(@sexo, ''), COALESCE(@activo, ''), COALESCE(@eliminado, ''), @color)";
            // In the SQL, required columns wrap their parameter in COALESCE, so a null parameter
            // falls back to the literal given there. The optional columns apodo, fechanacimiento,
            // foto, escliente, saldo, codigo and color take the parameter as is and may be stored
            // as NULL.
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) {
                // Each AddParameter call gives type, size, direction, nullability, precision, scale,
                // source column, row version and finally the value. Parameters are matched by name,
                // not by position in the SQL.
                DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID);
                DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                DatabaseObj.Current.AddParameter(dbCommand, "@apellidos", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Apellidos);
                // ADO.NET does not send a plain null parameter value as SQL NULL, so each optional
                // value is converted to DBNull.Value explicitly.
                DatabaseObj.Current.AddParameter(dbCommand, "@apodo", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Apodo == null) ? DBNull.Value : (object)obj.Apodo);
                DatabaseObj.Current.AddParameter(dbCommand, "@nif", DbType.String, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nif);
                DatabaseObj.Current.AddParameter(dbCommand, "@numsegsocial", DbType.String, 15, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NumSegSocial);
                // The nullable date is cast to object so both branches of the conditional share one
                // type; a nullable that holds a value boxes to the plain DateTime.
                DatabaseObj.Current.AddParameter(dbCommand, "@fechanacimiento", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.FechaNacimiento != null) ? (object)obj.FechaNacimiento : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@telefonofijo", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TelefonoFijo);
                DatabaseObj.Current.AddParameter(dbCommand, "@telefonomovil", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TelefonoMovil);
                DatabaseObj.Current.AddParameter(dbCommand, "@email", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Email);
                DatabaseObj.Current.AddParameter(dbCommand, "@domicilio", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Domicilio);
                DatabaseObj.Current.AddParameter(dbCommand, "@municipio", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Municipio);
                DatabaseObj.Current.AddParameter(dbCommand, "@cp", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Cp);
                DatabaseObj.Current.AddParameter(dbCommand, "@provincia", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Provincia);
                DatabaseObj.Current.AddParameter(dbCommand, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto == null) ? DBNull.Value : (object)obj.Foto);
                DatabaseObj.Current.AddParameter(dbCommand, "@escliente", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.EsCliente != null) ? (object)obj.EsCliente : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@perfilseguridadid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PerfilSeguridadID);
                DatabaseObj.Current.AddParameter(dbCommand, "@password", DbType.String, 255, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Password);
                // The balance is sent as DbType.Currency with precision 19 and scale 4; a null balance
                // becomes DBNull and stores NULL.
                DatabaseObj.Current.AddParameter(dbCommand, "@saldo", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, (obj.Saldo != null) ? (object)obj.Saldo : DBNull.Value);
                DatabaseObj.Current.AddParameter(dbCommand, "@codigo", DbType.String, 30, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Codigo == null) ? DBNull.Value : (object)obj.Codigo);
                DatabaseObj.Current.AddParameter(dbCommand, "@sexo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Sexo);
                DatabaseObj.Current.AddParameter(dbCommand, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activo);
                DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Eliminado);
                DatabaseObj.Current.AddParameter(dbCommand, "@color", DbType.String, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Color == null) ? DBNull.Value : (object)obj.Color);
                // Runs once with no transaction of its own, so each insert stands alone.
                DatabaseObj.Current.ExecuteNonQuery(dbCommand);
            }
		}

		/// <summary>
		/// Overwrites every column except the key on the row whose empleadoid equals
		/// obj.EmpleadoID, so Get is usually called first to fill all fields. Exactly one row must
		/// change. If the id is missing, for example after a Delete, 0 rows change and
		/// DBConcurrencyException is thrown.
		/// </summary>
		public static void Update(EmpleadoRow obj) {
            // Optional columns take the parameter directly, so setting such a property to null
            // clears the stored value. Required columns keep the COALESCE fallback.
            string sql = @"UPDATE Empleado SET nombre = COALESCE(@nombre,''), apellidos = COALESCE(@apellidos,''), apodo = @apodo, nif = COALESCE(@nif,''), numsegsocial = COALESCE(@numsegsocial,''), fechanacimiento = @fechanacimiento, telefonofijo = COALESCE(@telefonofijo,''), telefonomovil = COALESCE(@telefonomovil,''), email = COALESCE(@email,''), domicilio = COALESCE(@domicilio,''), municipio = COALESCE(@municipio,''), cp = COALESCE(@cp,''), provincia = COALESCE(@provincia,''), foto = @foto, escliente = @escliente, perfilseguridadid = COALESCE(@perfilseguridadid,''), password = COALESCE(@password,'0'), saldo = @saldo, codigo = @codigo, sexo = COALESCE(@sexo,'0'), activo = COALESCE(@activo,''), eliminado = COALESCE(@eliminado,''), Color = @color WHERE empleadoid = @empleadoid";

                using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) {

                    // The key goes only into the WHERE clause, which is why Update can never move
                    // a row to another id.
                    DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                    DatabaseObj.Current.AddParameter(dbCommand, "@apellidos", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Apellidos);
                    DatabaseObj.Current.AddParameter(dbCommand, "@apodo", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Apodo == null) ? DBNull.Value : (object)obj.Apodo);
                    DatabaseObj.Current.AddParameter(dbCommand, "@nif", DbType.String, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nif);
                    DatabaseObj.Current.AddParameter(dbCommand, "@numsegsocial", DbType.String, 15, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NumSegSocial);
                    DatabaseObj.Current.AddParameter(dbCommand, "@fechanacimiento", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.FechaNacimiento != null) ? (object)obj.FechaNacimiento : DBNull.Value);
                    DatabaseObj.Current.AddParameter(dbCommand, "@telefonofijo", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TelefonoFijo);
                    DatabaseObj.Current.AddParameter(dbCommand, "@telefonomovil", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TelefonoMovil);
                    DatabaseObj.Current.AddParameter(dbCommand, "@email", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Email);
                    DatabaseObj.Current.AddParameter(dbCommand, "@domicilio", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Domicilio);
                    DatabaseObj.Current.AddParameter(dbCommand, "@municipio", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Municipio);
                    DatabaseObj.Current.AddParameter(dbCommand, "@cp", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Cp);
                    DatabaseObj.Current.AddParameter(dbCommand, "@provincia", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Provincia);
                    DatabaseObj.Current.AddParameter(dbCommand, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto == null) ? DBNull.Value : (object)obj.Foto);
                    DatabaseObj.Current.AddParameter(dbCommand, "@escliente", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.EsCliente != null) ? (object)obj.EsCliente : DBNull.Value);
                    DatabaseObj.Current.AddParameter(dbCommand, "@perfilseguridadid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PerfilSeguridadID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@password", DbType.String, 255, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Password);
                    DatabaseObj.Current.AddParameter(dbCommand, "@saldo", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, (obj.Saldo != null) ? (object)obj.Saldo : DBNull.Value);
                    DatabaseObj.Current.AddParameter(dbCommand, "@codigo", DbType.String, 30, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Codigo == null) ? DBNull.Value : (object)obj.Codigo);
                    DatabaseObj.Current.AddParameter(dbCommand, "@sexo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Sexo);
                    DatabaseObj.Current.AddParameter(dbCommand, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activo);
                    DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Eliminado);
                    DatabaseObj.Current.AddParameter(dbCommand, "@color", DbType.String, 255, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Color == null) ? DBNull.Value : (object)obj.Color);
                    // Any count other than 1 throws; the using block still disposes the command,
                    // and the caller sees the exception rather than the count.
                    if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                        throw new DBConcurrencyException();
                }

		}

        /// <summary>
        /// Removes the row outright rather than setting its eliminado column. A missing id affects
        /// 0 rows and throws DBConcurrencyException, so deleting the same key twice fails on the
        /// second call.
        /// </summary>
        public static void Delete(EmpleadoRowKey objKey) { 
            string sql = @"DELETE FROM Empleado WHERE empleadoid = @empleadoid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql)) { 
                DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, objKey.EmpleadoID);
                if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
                    throw new DBConcurrencyException();
            }
		}
	}
}
