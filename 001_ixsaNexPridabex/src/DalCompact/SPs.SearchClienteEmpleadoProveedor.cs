/*
 * Runs fixed, parameterised SQL searches over the Cliente, Empleado and Proveedor tables through
 * the shared DatabaseObj.Current object, and turns each result row into a search-result object.
 * Every method follows the same path: it builds a command from a SQL string, binds values by
 * parameter name, reads rows with a reader that the using block disposes, and copies columns by
 * position into a new list. Rows flagged as deleted (eliminado = 0 is required) are always left
 * out. The code lookups also require activo = 1, while the filtered searches take LIKE patterns
 * and an optional active flag. The class holds no state, so each call builds its own command.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ixsaNex.Pridabex.Biz.Data;
using System.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Esta clase encapsula llamadas a querys de la base de datos
    /// </summary>
    internal sealed partial class SPs
    {

        /// <summary>
        /// Devuelve los clientes que cumplen con los parámetros indicados
        /// </summary>
        /// <param name="codigo"></param>
        /// <returns></returns>
        public static List<ClienteSearchResult> SearchClienteByCode(string codigo)
        {
            // The list is created before the query runs, so a search with no matches returns an
            // empty list, not null.
            List<ClienteSearchResult> clientes = new List<ClienteSearchResult>();

            // Exact match on codigo, limited to active, non-deleted clients. The column order in
            // this SELECT fixes the ordinals read below, so reordering columns means changing the
            // reader indexes too.
            var cmd = DatabaseObj.Current.GetSqlStringCommand(
@"SELECT clienteID, nombre, apellidos, telefonoFijo, telefonoMovil, nif, codigo, puntuacion
                          FROM Cliente 
                          WHERE codigo = @codigo AND Cliente.activo = 1 AND Cliente.eliminado = 0"
            );

            // The code is bound as a String parameter rather than joined into the SQL text.
            DatabaseObj.Current.AddInParameter(cmd, "@codigo", DbType.String, codigo);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Only puntuacion is checked for DBNull. The other columns are read directly,
                    // so a matching row with NULL in any of them makes the Get call throw.
                    ClienteSearchResult c = new ClienteSearchResult()
                    {
                        ClienteID = reader.GetGuid(0),
                        Nombre = reader.GetString(1),
                        Apellidos = reader.GetString(2),
                        TelefonoFijo = reader.GetString(3),
                        TelefonoMovil = reader.GetString(4),
                        Nif = reader.GetString(5),
                        Codigo = reader.GetString(6),
                        Puntuacion = reader.IsDBNull(7) ? (int?)null : (int?)reader.GetInt32(7)
                    };


                    clientes.Add(c);
                }
            }

            return clientes;
        }

        #region Cliente

        /// <summary>
        /// Returns non-deleted clients that pass every filter, each paired with at most its newest
        /// photo, ordered by surname and then first name. The text filters are LIKE patterns. A
        /// null argument is sent as NULL, and NULL never satisfies LIKE, so a caller who wants no
        /// filter on a field must pass a pattern such as "%".
        /// </summary>
        public static List<ClienteFotoSearchResult> SearchClienteFoto(
            string nombre,
            string apellidos,
            string nif,
            string telefono,
            decimal? codigo,
            bool? activos,
            int? page,
            int? itemCount)
        {
            List<ClienteFotoSearchResult> clientes = new List<ClienteFotoSearchResult>();

            // FotoMax finds each client's newest photo date, and the second left join fetches the
            // photo row with that exact date. A client without photos still appears, with foto and
            // fecha NULL. If two photos share the newest date, that client appears once per photo.
            // The single @telefono pattern matches when either the landline or the mobile number
            // fits it.
            string select = 
@"SELECT 
	                    Cliente.clienteID, 
	                    nombre, apellidos, 
	                    telefonoFijo, telefonoMovil, 
	                    nif, sexo, 
	                    ClienteFoto.foto as foto, 
	                    ClienteFoto.fecha as fecha
                    FROM 
	                    Cliente LEFT OUTER JOIN
	                    (
		                    SELECT 
			                    clienteID, MAX(fecha) as fecha
		                    FROM
			                    ClienteFoto
		                    GROUP BY
			                    clienteID 
	                    ) AS FotoMax ON FotoMax.clienteID = Cliente.clienteID LEFT OUTER JOIN
	                    ClienteFoto ON (Cliente.clienteID = ClienteFoto.clienteID AND FotoMax.fecha = ClienteFoto.fecha )
                    WHERE Cliente.nombre LIKE @nombre AND Cliente.apellidos LIKE @apellidos AND Cliente.nif LIKE @nif AND (Cliente.telefonoFijo LIKE @telefono OR Cliente.telefonoMovil LIKE @telefono) AND COALESCE(cliente.codigo, 0) = COALESCE(COALESCE(@codigo, Cliente.codigo), 0) AND Cliente.activo = COALESCE(@activos,Cliente.activo) AND Cliente.eliminado = 0 
                    ORDER BY Cliente.apellidos asc, Cliente.nombre asc";

            var cmd = DatabaseObj.Current.GetSqlStringCommand(select);
            DatabaseObj.Current.AddInParameter(cmd, "@nombre", DbType.String, nombre == null ? (object)(DBNull.Value) : nombre);
            DatabaseObj.Current.AddInParameter(cmd, "@apellidos", DbType.String, apellidos == null ? (object)(DBNull.Value) : apellidos);
            DatabaseObj.Current.AddInParameter(cmd, "@nif", DbType.String, nif == null ? (object)(DBNull.Value) : nif);
            DatabaseObj.Current.AddInParameter(cmd, "@telefono", DbType.String, telefono == null ? (object)(DBNull.Value) : telefono);
            // Worked example for the codigo filter: with @codigo NULL, both sides reduce to
            // COALESCE(codigo, 0), so every row passes, including rows with no code. With @codigo
            // = 12, only code 12 matches. With @codigo = 0, clients with code 0 and clients with a
            // NULL code both match.
            DatabaseObj.Current.AddInParameter(cmd, "@codigo", DbType.Decimal, (codigo.HasValue ? (object)codigo : DBNull.Value));
            // When @activos is NULL, the column is compared with itself, so the filter passes
            // every row whose activo is not NULL. When it is true, only active clients are
            // returned; when it is false, only inactive ones.
            DatabaseObj.Current.AddInParameter(cmd, "@activos", DbType.Boolean, (activos.HasValue ? (object)activos.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(cmd, "@page", DbType.Int32, (page.HasValue ? (object)page.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(cmd, "@itemCount", DbType.Int32, (itemCount.HasValue ? (object)itemCount.Value : DBNull.Value));

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Sexo, foto and fecha may be NULL. Fecha and foto are NULL together whenever
                    // the client has no photo row. The photo is read as a raw value and cast to a
                    // byte array.
                    ClienteFotoSearchResult c = new ClienteFotoSearchResult()
                    {
                        ClienteID = reader.GetGuid(0),
                        Nombre = reader.GetString(1),
                        Apellidos = reader.GetString(2),
                        TelefonoFijo = reader.GetString(3),
                        TelefonoMovil = reader.GetString(4),
                        Nif = reader.GetString(5),
                        Sexo = reader.IsDBNull(6) ? (bool?)null : (bool?)reader.GetBoolean(6),
                        Foto = reader.IsDBNull(7) ? (byte[])(null) : (byte[])reader[7],
                        Fecha = reader.IsDBNull(8) ? (System.DateTime?)null : (System.DateTime?)(reader.GetDateTime(8))
                    };


                    clientes.Add(c);
                }
            }

            return clientes;
        }

        #endregion

        #region Empleado

        /// <summary>
        /// Returns non-deleted employees sorted by surname and then first name. Unlike the client
        /// search, the landline and the mobile number each take their own pattern, and both
        /// patterns must match. A null pattern sends NULL, which matches no row.
        /// </summary>
        public static List<EmpleadoSearchResult> SearchEmpleado(string nombre, 
            string apellidos, string nif, string telefonoFijo, 
            string telefonoMovil, bool? activos, 
            int? page,
            int? itemCount)
        {
            List<EmpleadoSearchResult> empleados = new List<EmpleadoSearchResult>();

            var cmd = DatabaseObj.Current.GetSqlStringCommand
(@"SELECT empleadoID,nombre,apellidos,telefonoFijo,telefonoMovil,nif,fechaNacimiento FROM Empleado WHERE Empleado.nombre LIKE @nombre AND Empleado.apellidos LIKE @apellidos AND Empleado.nif LIKE @nif AND Empleado.telefonoFijo LIKE @telefonoFijo AND Empleado.telefonoMovil LIKE @telefonoMovil AND Empleado.activo = COALESCE(@activos,Empleado.activo) AND Empleado.eliminado = 0 ORDER BY Empleado.apellidos asc, Empleado.nombre asc");

            DatabaseObj.Current.AddInParameter(cmd, "@nombre", DbType.String, nombre == null ? (object)(DBNull.Value) : nombre);
            DatabaseObj.Current.AddInParameter(cmd, "@apellidos", DbType.String, apellidos == null ? (object)(DBNull.Value) : apellidos);
            DatabaseObj.Current.AddInParameter(cmd, "@nif", DbType.String, nif == null ? (object)(DBNull.Value) : nif);
            DatabaseObj.Current.AddInParameter(cmd, "@telefonoFijo", DbType.String, telefonoFijo == null ? (object)(DBNull.Value) : telefonoFijo);
            DatabaseObj.Current.AddInParameter(cmd, "@telefonoMovil", DbType.String, telefonoMovil == null ? (object)(DBNull.Value) : telefonoMovil);
            // Same rule as the client search: NULL keeps every non-deleted employee whose activo
            // is not NULL, and true or false selects active or inactive employees only.
            DatabaseObj.Current.AddInParameter(cmd, "@activos", DbType.Boolean, (activos.HasValue ? (object)activos.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(cmd, "@page", DbType.Int32, (page.HasValue ? (object)page.Value : DBNull.Value));
            DatabaseObj.Current.AddInParameter(cmd, "@itemCount", DbType.Int32, (itemCount.HasValue ? (object)itemCount.Value : DBNull.Value));

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Columns 0 to 5 are read without DBNull checks, so each matching row must
                    // hold values there.
                    EmpleadoSearchResult e = new EmpleadoSearchResult();
                    e.EmpleadoID = reader.GetGuid(0);
                    e.Nombre = reader.GetString(1);
                    e.Apellidos = reader.GetString(2);
                    e.TelefonoFijo = reader.GetString(3);
                    e.TelefonoMovil = reader.GetString(4);
                    e.Nif = reader.GetString(5);

                    // Birth date is optional, so a NULL column becomes a null FechaNacimiento
                    // rather than an exception.
                    if (!reader.IsDBNull(6))
                    {
                        e.FechaNacimiento = reader.GetDateTime(6);
                    }
                    else
                    {
                        e.FechaNacimiento = null;
                    }

                    empleados.Add(e);
                }
            }

            return empleados;
        }

        /// <summary>
        /// Devuelve los empleados que cumplen con los parámetros indicados
        /// </summary>
        /// <param name="codigo"></param>
        /// <returns></returns>
        public static List<EmpleadoSearchResult> SearchEmpleadoByCode(string codigo)
        {
            List<EmpleadoSearchResult> empleados = new List<EmpleadoSearchResult>();

            // Exact code lookup for employees, restricted to active, non-deleted rows, like the
            // client lookup. It can return several rows if several employees share a code.
            var cmd = DatabaseObj.Current.GetSqlStringCommand(
@"SELECT empleadoID, nombre, apellidos, telefonoFijo, telefonoMovil, nif, codigo, fechaNacimiento
                          FROM Empleado 
                          WHERE codigo = @codigo AND activo = 1 AND eliminado = 0"
            );

            DatabaseObj.Current.AddInParameter(cmd, "@codigo", DbType.String, codigo);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // The code is read back as a string at ordinal 6, and the birth date, which
                    // may be NULL, is read at ordinal 7.
                    EmpleadoSearchResult e = new EmpleadoSearchResult()
                    {
                        EmpleadoID = reader.GetGuid(0),
                        Nombre = reader.GetString(1),
                        Apellidos = reader.GetString(2),
                        TelefonoFijo = reader.GetString(3),
                        TelefonoMovil = reader.GetString(4),
                        Nif = reader.GetString(5),
                        Codigo = reader.GetString(6),
                        FechaNacimiento = reader.IsDBNull(7) ? (DateTime?)null : (DateTime?)reader.GetDateTime(7)
                    };

                    empleados.Add(e);
                }
            }

            return empleados;
        }
        #endregion

        #region Proveedores
        /// <summary>
        /// Devuelve los proveedores que cumplen con los parámetros indicados
        /// </summary>
        /// <param name="nombre"></param>
        /// <param name="cif"></param>
        /// <param name="contacto"></param>
        /// <param name="telefonoFijo"></param>
        /// <param name="telefonoMovil"></param>
        /// <returns></returns>
        public static List<ProveedorSearchResult> SearchProveedor(
            string nombre,
            string cif,
            string contacto,
            string telefonoFijo,
            string telefonoMovil)
        {
            List<ProveedorSearchResult> proveedores = new List<ProveedorSearchResult>();

            // All five LIKE patterns must match, and suppliers have no active flag, only the
            // deleted flag. Results are ordered by supplier name. As in the other searches, a null
            // argument becomes NULL and matches nothing.
            var cmd = DatabaseObj.Current.GetSqlStringCommand
(@"SELECT proveedorID, nombre, cif, contacto, telefonoFijo, telefonoMovil FROM Proveedor WHERE Proveedor.nombre LIKE @nombre AND Proveedor.cif LIKE @cif AND	Proveedor.contacto LIKE @contacto AND Proveedor.telefonoFijo LIKE @telefonoFijo	AND Proveedor.telefonoMovil LIKE @telefonoMovil AND Proveedor.eliminado = 0 ORDER BY Proveedor.nombre asc");

            DatabaseObj.Current.AddInParameter(cmd, "@nombre", DbType.String, nombre == null ? (object)(DBNull.Value) : nombre);
            DatabaseObj.Current.AddInParameter(cmd, "@cif", DbType.String, cif == null ? (object)(DBNull.Value) : cif);
            DatabaseObj.Current.AddInParameter(cmd, "@contacto", DbType.String, contacto == null ? (object)(DBNull.Value) : contacto);
            DatabaseObj.Current.AddInParameter(cmd, "@telefonoFijo", DbType.String, telefonoFijo == null ? (object)(DBNull.Value) : telefonoFijo);
            DatabaseObj.Current.AddInParameter(cmd, "@telefonoMovil", DbType.String, telefonoMovil == null ? (object)(DBNull.Value) : telefonoMovil);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // All six columns are read without DBNull checks, so a supplier row with a
                    // NULL contact or phone number makes the read throw.
                    ProveedorSearchResult p = new ProveedorSearchResult();
                    p.ProveedorID = reader.GetGuid(0);
                    p.Nombre = reader.GetString(1);
                    p.Cif = reader.GetString(2);
                    p.Contacto = reader.GetString(3);
                    p.TelefonoFijo = reader.GetString(4);
                    p.TelefonoMovil = reader.GetString(5);

                    proveedores.Add(p);
                }
            }

            // Rows keep the ORDER BY of the query, because they are appended in the order the
            // reader returns them.
            return proveedores;
        }

        
        #endregion
    }
}
