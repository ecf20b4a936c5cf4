/*
 * Maps rows of the Proveedor table to and from ProveedorRow objects through the shared
 * DatabaseObj.Current database. Read copies one record by column position, and Get and GetList
 * both pass their readers to it, so the column order of their SELECT lists must match the ordinals
 * Read uses. Insert and Update send every property as a parameter and let COALESCE in SQL replace
 * a NULL with a default value. The one exception is observaciones, the only column written and
 * read back as NULL. Update and Delete require exactly one affected row and throw
 * DBConcurrencyException otherwise, while Get throws ArgumentException when the key matches
 * nothing.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Text;
    using System.Data.Common;
    using System.Collections;
    using ixsaNex.Pridabex.Data.Entities;
    using ixsaNex.Pridabex.Biz.Data;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    /// <summary>
    /// This class is the datasource for the ProveedorRow class.
    /// </summary>
    internal class ProveedorRowDAL
    {
        /// <summary>
        /// Fills obj from the current record of dr by ordinal. Ordinal 0 is the Guid key, 1 to 15
        /// are strings, 16 is a boolean and 17 an Int32. Only ordinal 13 is checked for DBNull, so
        /// a NULL in any other column makes its typed getter throw. The reader is not advanced
        /// here: the caller must already have called Read on it and must have selected the columns
        /// in exactly this order.
        /// </summary>
        public static void Read(ProveedorRow obj, IDataRecord dr)
        {
            obj.ProveedorID = dr.GetGuid(0);
            obj.Nombre = dr.GetString(1);
            obj.Contacto = dr.GetString(2);
            obj.Cif = dr.GetString(3);
            obj.TelefonoFijo = dr.GetString(4);
            obj.TelefonoMovil = dr.GetString(5);
            obj.Fax = dr.GetString(6);
            obj.Web = dr.GetString(7);
            obj.Email = dr.GetString(8);
            obj.Domicilio = dr.GetString(9);
            obj.Municipio = dr.GetString(10);
            obj.Cp = dr.GetString(11);
            obj.Provincia = dr.GetString(12);
            // DBNull becomes null, the reverse of Insert and Update, which send a null
            // Observaciones as DBNull.Value; this lets an empty note round-trip as null.
            obj.Observaciones = dr.IsDBNull(13) ? null : dr.GetString(13);
            obj.BancoNombre = dr.GetString(14);
            obj.BancoCCC = dr.GetString(15);
            obj.Eliminado = dr.GetBoolean(16);
            obj.ModoEnvioPedido = dr.GetInt32(17);
        }

        /// <summary>
        /// Loads the supplier whose key equals objKey.ProveedorID into the caller's obj rather than
        /// returning a new object. At most one row is consumed from the reader.
        /// </summary>
        public static void Get(ProveedorRowKey objKey, ProveedorRow obj)
        {
            string commandText = @"SELECT proveedorID, nombre, contacto, cif, telefonoFijo, telefonoMovil, fax, web, email, domicilio, municipio, cp, provincia, observaciones, bancoNombre, bancoCCC, eliminado, ModoEnvioPedido FROM Proveedor WHERE proveedorID = @proveedorID";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorid", DbType.Guid, objKey.ProveedorID);
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    // Only the first row is looked at; on a match obj is filled and the method
                    // returns before reaching the throw.
                    if (dr.Read())
                    {
                        Read(obj, dr);
                        return;
                    }
                    // Reached only when no row has this key; obj is left exactly as the caller
                    // passed it.
                    throw new System.ArgumentException();
                }
            }
        }

        /// <summary>
        /// Appends one new ProveedorRow per table row to collection. The collection is not cleared
        /// first and the query has no ORDER BY, so rows arrive in whatever order the database
        /// returns them. Rows whose eliminado flag is set are included as well. An empty table
        /// leaves the collection unchanged.
        /// </summary>
        public static void GetList(IList collection)
        {
            string commandText = @"SELECT proveedorID, nombre, contacto, cif, telefonoFijo, telefonoMovil, fax, web, email, domicilio, municipio, cp, provincia, observaciones, bancoNombre, bancoCCC, eliminado, ModoEnvioPedido FROM Proveedor";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        ProveedorRow obj = new ProveedorRow();
                        Read(obj, dr);
                        collection.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new supplier row using obj.ProveedorID as the key, so the caller must set the
        /// Guid before calling; nothing here generates or returns an id.
        /// </summary>
        public static void Insert(ProveedorRow obj)
        {
            // Every value except observaciones passes through COALESCE. A null string property is
            // therefore stored as an empty string, and a null modoenviopedido as '0'. This keeps
            // those columns non-NULL, which Read's GetString and GetInt32 calls depend on.
            // Observaciones is inserted as given so that it can remain NULL.
            string commandText = "INSERT INTO Proveedor (proveedorid, nombre, contacto, cif, telefonofijo, telefonomovil, fax, web, email, domicilio, municipio, cp, provincia, observaciones, banconombre, bancoccc, eliminado, modoenviopedido) VALUES (COALESCE(@proveedorid, ''), COALESCE(@nombre, ''), COALESCE(@contacto, ''), COALESCE(@cif, ''), COALESCE(@telefonofijo, ''), COALESCE(@telefonomovil, ''), COALESCE(@fax, ''), COALESCE(@web, ''), COALESCE(@email, ''), COALESCE(@domicilio, ''), COALESCE(@municipio, ''), COALESCE(@cp, ''), COALESCE(@provincia, ''), @observaciones, COALESCE(@banconombre, ''), COALESCE(@bancoccc, ''), COALESCE(@eliminado, ''), COALESCE(@modoenviopedido, '0'))";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter(dbCommand, "@proveedorid", DbType.Guid, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.ProveedorID);
                DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Nombre);
                DatabaseObj.Current.AddParameter(dbCommand, "@contacto", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Contacto);
                DatabaseObj.Current.AddParameter(dbCommand, "@cif", DbType.String, 20, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Cif);
                DatabaseObj.Current.AddParameter(dbCommand, "@telefonofijo", DbType.String, 10, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.TelefonoFijo);
                DatabaseObj.Current.AddParameter(dbCommand, "@telefonomovil", DbType.String, 10, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.TelefonoMovil);
                DatabaseObj.Current.AddParameter(dbCommand, "@fax", DbType.String, 10, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Fax);
                DatabaseObj.Current.AddParameter(dbCommand, "@web", DbType.String, 50, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Web);
                DatabaseObj.Current.AddParameter(dbCommand, "@email", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Email);
                DatabaseObj.Current.AddParameter(dbCommand, "@domicilio", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Domicilio);
                DatabaseObj.Current.AddParameter(dbCommand, "@municipio", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Municipio);
                DatabaseObj.Current.AddParameter(dbCommand, "@cp", DbType.String, 10, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Cp);
                DatabaseObj.Current.AddParameter(dbCommand, "@provincia", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Provincia);
                // A null Observaciones is replaced by DBNull.Value, which ADO.NET uses to mean SQL
                // NULL, so the column receives NULL.
                DatabaseObj.Current.AddParameter(dbCommand, "@observaciones", DbType.String, 1073741823, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Observaciones == null ? System.DBNull.Value : (object)obj.Observaciones);
                DatabaseObj.Current.AddParameter(dbCommand, "@banconombre", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.BancoNombre);
                DatabaseObj.Current.AddParameter(dbCommand, "@bancoccc", DbType.String, 23, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.BancoCCC);
                DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Eliminado);
                DatabaseObj.Current.AddParameter(dbCommand, "@modoenviopedido", DbType.Int32, 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.ModoEnvioPedido);
                // The affected-row count returned here is not checked, unlike in Update and Delete.
                DatabaseObj.Current.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Overwrites every non-key column of the row whose key is obj.ProveedorID with obj's
        /// current values. The key itself is only used in the WHERE clause and never changes. Null
        /// strings are stored as empty strings, following the same COALESCE rule as Insert.
        /// </summary>
        public static void Update(ProveedorRow obj)
        {
            string commandText = @"UPDATE Proveedor SET nombre = COALESCE(@nombre,''), contacto = COALESCE(@contacto,''), cif = COALESCE(@cif,''), telefonofijo = COALESCE(@telefonofijo,''), telefonomovil = COALESCE(@telefonomovil,''), fax = COALESCE(@fax,''), web = COALESCE(@web,''), email = COALESCE(@email,''), domicilio = COALESCE(@domicilio,''), municipio = COALESCE(@municipio,''), cp = COALESCE(@cp,''), provincia = COALESCE(@provincia,''), observaciones = @observaciones, banconombre = COALESCE(@banconombre,''), bancoccc = COALESCE(@bancoccc,''), eliminado = COALESCE(@eliminado,''), modoenviopedido = COALESCE(@modoenviopedido,'') WHERE proveedorid = @proveedorid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter(dbCommand, "@proveedorid", DbType.Guid, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.ProveedorID);
                DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Nombre);
                DatabaseObj.Current.AddParameter(dbCommand, "@contacto", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Contacto);
                DatabaseObj.Current.AddParameter(dbCommand, "@cif", DbType.String, 20, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Cif);
                DatabaseObj.Current.AddParameter(dbCommand, "@telefonofijo", DbType.String, 10, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.TelefonoFijo);
                DatabaseObj.Current.AddParameter(dbCommand, "@telefonomovil", DbType.String, 10, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.TelefonoMovil);
                DatabaseObj.Current.AddParameter(dbCommand, "@fax", DbType.String, 10, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Fax);
                DatabaseObj.Current.AddParameter(dbCommand, "@web", DbType.String, 50, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Web);
                DatabaseObj.Current.AddParameter(dbCommand, "@email", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Email);
                DatabaseObj.Current.AddParameter(dbCommand, "@domicilio", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Domicilio);
                DatabaseObj.Current.AddParameter(dbCommand, "@municipio", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Municipio);
                DatabaseObj.Current.AddParameter(dbCommand, "@cp", DbType.String, 10, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Cp);
                DatabaseObj.Current.AddParameter(dbCommand, "@provincia", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Provincia);
                // Handles null the same way as Insert: DBNull.Value clears the stored note to NULL
                // instead of keeping the old text.
                DatabaseObj.Current.AddParameter(dbCommand, "@observaciones", DbType.String, 1073741823, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Observaciones == null ? System.DBNull.Value : (object)obj.Observaciones);
                DatabaseObj.Current.AddParameter(dbCommand, "@banconombre", DbType.String, 100, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.BancoNombre);
                DatabaseObj.Current.AddParameter(dbCommand, "@bancoccc", DbType.String, 23, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.BancoCCC);
                DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, obj.Eliminado);
                DatabaseObj.Current.AddParameter(dbCommand, "@modoenviopedido", DbType.Int32, 0, ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, obj.ModoEnvioPedido);
                // Exactly one row must change. A result of 0 means no supplier has this key, for
                // example because the row was deleted after it was read, and the caller sees that
                // as a DBConcurrencyException.
                if ((DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1))
                {
                    throw new System.Data.DBConcurrencyException();
                }
            }
        }

        /// <summary>
        /// Removes the supplier row with objKey.ProveedorID. It throws DBConcurrencyException when
        /// the number of deleted rows is anything but one, including when the key is already gone.
        /// </summary>
        public static void Delete(ProveedorRowKey objKey)
        {
            string commandText = @"DELETE FROM Proveedor WHERE proveedorid = @proveedorid";
            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorid", DbType.Guid, objKey.ProveedorID);
                if ((DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1))
                {
                    throw new System.Data.DBConcurrencyException();
                }
            }
        }
    }
}
