/*
 * Reads and writes the appointment, catalogue, tax and export data through the shared
 * DatabaseObj.Current database object. Every method follows the same steps: it builds a SQL text
 * command, binds any parameters, runs it, and maps each reader row into a row or entity object
 * before returning the list. Several category queries use a COALESCE filter, so a null argument
 * does not restrict that column. DataExport also edits the DataTable it gets back, adding and
 * filling columns before it returns. The class keeps no state of its own between calls, so the
 * methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
using System.Transactions;
using ixsaNex.Pridabex.Biz.Entity;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Clase interna que accede a los datos mediante sentencias SQL.
    /// </summary>
    internal sealed partial class SPs
    {
        /// <summary>
        /// Returns the full Servicio rows linked to one appointment through the AgendaServicios
        /// link table. It yields one entry per link row, so a service booked twice in the same
        /// appointment appears twice. If the appointment has no services, the list is empty.
        /// </summary>
        public static List<ServicioRow> GetServicioByAgendaID(int agendaID)
        {
            List<ServicioRow> lrRet = new List<ServicioRow>();

            // The INNER JOIN drops link rows whose servicioID has no matching Servicio row, so
            // those never reach ServicioRowDAL.Read.
            string sqlCommand = @"SELECT s.servicioID, s.nombre, s.pvp, s.impuestoID, s.departamentoID, s.categoriaID, s.claseID, s.foto, s.tiempoMedio, s.descripcion, s.puntos, s.comision, s.porcDescuento, s.pvpMin, s.pvpMax, s.activo, s.activarPuntos, s.activarComision, s.activarGenerico, s.eliminado, s.ordenVenta, s.tagServicioCompuestoNombre1, s.tagServicioCompuestoComision1, s.tagServicioCompuestoNombre2, s.servicioCompuestoActivo, tiempoTransicion
                        FROM
	                        agendaservicios a INNER JOIN
	                        servicio s ON s.servicioID = a.servicioID 
                        WHERE a.agendaID = @agendaID
                        ";


            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            DatabaseObj.Current.AddInParameter(command, "@agendaID", DbType.Int32, agendaID);

            // The using block disposes the reader even if the row mapping throws partway through,
            // so the command's reader is not left open.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    ServicioRow servicio = new ServicioRow();
                    // ServicioRowDAL.Read fills the new object from the reader's current row. A
                    // fresh object is created on each pass so that list entries do not share one
                    // instance.
                    ServicioRowDAL.Read(servicio, reader);
                    lrRet.Add(servicio);
                }
            }

            return lrRet;

        }


        /// <summary>
        /// Returns the raw link rows for one appointment: the service, employee, cabin and
        /// start/end hours of each booked service. No join is made here, so rows whose service was
        /// removed are still returned.
        /// </summary>
        public static List<AgendaServiciosRow> GetAgendaServiciosByAgendaID(int agendaID)
        {
            List<AgendaServiciosRow> lrRet = new List<AgendaServiciosRow>();

            string sqlCommand = @"SELECT AgendaServicioID, agendaID, servicioID, empleadoID, cabinaID, HoraInicio, HoraFin
                        FROM AgendaServicios
                        WHERE agendaID = @agendaID";


            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            DatabaseObj.Current.AddInParameter(command, "@agendaID", DbType.Int32, agendaID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    AgendaServiciosRow agendaServicios = new AgendaServiciosRow();
                    AgendaServiciosRowDAL.Read(agendaServicios, reader);
                    lrRet.Add(agendaServicios);
                }
            }

            return lrRet;

        }


        /// <summary>
        /// Builds an Agenda entity in two round trips. The first query reads the header fields; the
        /// second adds the booked services, ordered by start hour, to lrRet.Servicios. If no Agenda
        /// row matches the key, the default-constructed Agenda is returned. The second query then
        /// finds nothing either, because it inner-joins on Agenda.
        /// </summary>
        public static Agenda GetAgendaByID(AgendaRowKey key)
        {
            Agenda lrRet = new Agenda();

            // The CASE expressions prefer the name stored on the appointment itself and fall back
            // to the linked client's name only when the stored one is NULL or empty. For example,
            // an appointment with nombreCliente '' and a client named Ana yields Ana. The LEFT
            // JOIN keeps appointments that have no client, and ClienteID is then NULL.
            string sqlCommand = @"SELECT 
	                        A.AgendaID, 
	                        A.fechaInicio, 
	                        A.fechaFin, 
                            A.observaciones,
                            C.ClienteID,
	                        CASE WHEN A.nombreCliente IS NULL OR A.nombreCliente = '' THEN C.Nombre ELSE A.nombreCliente END nombreCliente,
	                        CASE WHEN A.apellidosCliente IS NULL OR A.apellidosCliente = '' THEN C.Apellidos ELSE A.apellidosCliente END apellidosCliente,
	                        A.RecursoID, 
                            A.ticketID,
                            A.citaRecursivaID,
                            A.ausencia
                        FROM 
	                        Agenda A
	                        LEFT OUTER JOIN Cliente C ON C.ClienteID = A.ClienteID
	                        LEFT OUTER JOIN Servicio S ON S.ServicioID = A.ServicioID
	                        WHERE A.agendaID = @agendaID";


            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            DatabaseObj.Current.AddInParameter(command, "@agendaID", DbType.Int32, key.AgendaID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                // A new Agenda is created on each row, so if several rows came back, only the
                // fields of the last one would be kept.
                while (reader.Read())
                {

                    lrRet = new Agenda();

                    lrRet.AgendaID = reader.GetInt32(0);
                    lrRet.FechaInicio = reader.GetDateTime(1);
                    lrRet.FechaFin = reader.GetDateTime(2);
                    // Nullable columns are mapped to string.Empty for text and to null for the
                    // Guid and int identifiers. FechaInicio, FechaFin and ausencia are read
                    // directly and must not be NULL.
                    lrRet.Comentario = !reader.IsDBNull(3) ? reader.GetString(3) : string.Empty;
                    lrRet.ClienteID = !reader.IsDBNull(4) ? (Guid?)reader.GetGuid(4) : null;
                    lrRet.ClienteNombre = !reader.IsDBNull(5) ? reader.GetString(5) : string.Empty;
                    lrRet.ClienteApellidos = !reader.IsDBNull(6) ? reader.GetString(6) : string.Empty;
                    lrRet.RecursoID = !reader.IsDBNull(7) ? (Guid?)reader.GetGuid(7) : null;
                    lrRet.TicketID = !reader.IsDBNull(8) ? (int?)reader.GetInt32(8) : null;
                    lrRet.CitaRecursivaID = !reader.IsDBNull(9) ? (int?)reader.GetInt32(9) : null;
                    lrRet.Ausencia = reader.GetBoolean(10);
                }
            }
            // The services are sorted by AgS.HoraInicio, so lrRet.Servicios ends up in
            // chronological order within the appointment.
            sqlCommand = @"SELECT 
                        A.AgendaID,
                        AgS.AgendaServicioID, 
                        AgS.HoraInicio,
                        AgS.HoraFin,
                        S.ServicioID, 
                        S.Nombre,
                        S.Pvp,
                        S.tiempoMedio,
                        S.tiempoTransicion
                    FROM 
                        Agenda A INNER JOIN 
	                    AgendaServicios AgS ON AgS.AgendaID = A.AgendaID INNER JOIN 
	                    Servicio S ON S.ServicioID = AgS.ServicioID 
                    WHERE 
	                    A.agendaID = @agendaID ORDER BY AgS.HoraInicio";


            command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            DatabaseObj.Current.AddInParameter(command, "@agendaID", DbType.Int32, key.AgendaID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    int agendaID = reader.GetInt32(0);

                    Biz.Entity.AgendaServicio agendaServicio = new AgendaServicio();
                    agendaServicio.AgendaServicioID = reader.GetInt32(1);
                    agendaServicio.HoraInicio = reader.GetDateTime(2);
                    agendaServicio.HoraFin = reader.GetDateTime(3);
                    // ServicioID is read with GetInt64, so the Servicio key column must come back
                    // as a 64-bit integer for this cast to succeed.
                    agendaServicio.ServicioID = reader.GetInt64(4);
                    agendaServicio.Nombre = reader.GetString(5);
                    agendaServicio.Pvp = reader.GetDecimal(6);
                    // tiempoMedio is stored as a date-time, and only its time of day is kept as
                    // the duration. A stored value of 00:45 becomes 45 minutes. A NULL falls back
                    // to a 5-minute default.
                    if (!reader.IsDBNull(7))
                    {
                        agendaServicio.TiempoMedio = reader.GetDateTime(7).TimeOfDay;
                    }
                    else
                    {
                        agendaServicio.TiempoMedio = new TimeSpan(0, 5, 0);
                    }
                    // Unlike tiempoMedio, a missing transition time stays null rather than getting
                    // a default, so callers must handle a null TiempoTransicion.
                    if (!reader.IsDBNull(8))
                    {
                        agendaServicio.TiempoTransicion = reader.GetDateTime(8).TimeOfDay;
                    }
                    else
                    {
                        agendaServicio.TiempoTransicion = null;
                    }
                    // lrRet here is the Agenda produced by the first query, so services are
                    // attached to that same entity.
                    lrRet.Servicios.Add(agendaServicio);
                }
            }

            return lrRet;

        }


        /// <summary>
        /// Resets the identity seed of Impuesto.impuestoID to a new starting value, with an
        /// increment of 1. Any valorInicial of 1 or more is used as given. For example, passing 20
        /// makes the next generated ID 20.
        /// </summary>
        public static void SetImpuestoIDentity(int valorInicial)
        {
            int valor = valorInicial;

            // For zero or negative input, the seed is derived from the table instead. With a
            // current maximum ImpuestoID of 7 the seed becomes 8, and an empty table gives
            // ISNULL(NULL, 0) + 1 = 1. The (int) cast requires the scalar result to be a boxed
            // Int32.
            if (valor < 1)
            {
                valor = (int)DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT ISNULL(MAX(ImpuestoID), 0) FROM Impuesto");
                valor++;
            }
            
            // The seed is formatted into the statement text rather than bound as a parameter,
            // because the IDENTITY clause of ALTER COLUMN takes literal values.
            string sql = string.Format("ALTER TABLE Impuesto ALTER COLUMN impuestoID  IDENTITY ({0} ,1)", valor);

            DatabaseObj.Current.ExecuteNonQuery(CommandType.Text, sql);

        }

        /// <summary>
        /// Moves every product whose purchase tax is impuestoViejo over to impuestoNuevo. Only
        /// impuestoCompraID is touched. If no product uses the old tax, the update simply affects
        /// zero rows.
        /// </summary>
        public static void ActualizaImpuestoProducto(int impuestoViejo, int impuestoNuevo)
        {
            string sql = @"UPDATE Producto
	                                                                    SET impuestoCompraID = @impuestoNuevo
	                                                                    WHERE impuestoCompraID = @impuestoViejo";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(command, "@impuestoNuevo", DbType.Int32, impuestoNuevo);
            DatabaseObj.Current.AddInParameter(command, "@impuestoViejo", DbType.Int32, impuestoViejo);

            DatabaseObj.Current.ExecuteNonQuery(command);
        }


        /// <summary>
        /// Returns a DataSet holding the non-deleted rows of TableName, restricted to the
        /// comma-separated column list in properties. Both names are concatenated into the SQL text
        /// as given, so they must be valid column and table names for that table. The table must
        /// have an eliminado column, which the WHERE clause filters on.
        /// </summary>
        public static System.Data.DataSet DataExport(string TableName, string properties)
        {
            string sql; 
            System.Data.DataSet ds = null;

            //Somos conscientes que repescar el campo sexo devolviendo numérico no es muy correcto desde el punto de vista del diseño ni muy elegante.

            string pro = properties.Replace("sexo", "CASE WHEN sexo = 1 THEN 'Hombre' ELSE 'Mujer' END as sexo");

            // By this point, every occurrence of the text sexo in the column list has been
            // replaced by a CASE that turns 1 into 'Hombre' and any other value into 'Mujer',
            // keeping the sexo column name. Then, if the list contains valor, the client
            // technical-sheet concepts are exported as extra columns in place of that token.
            if (pro.Contains("valor")) //Es la golosina que hemos añadido para el proyecto de estética.
            { //Insertamos el clienteID en la primera columna para poder hacer después los casting con las nuevas columnas, después borramos esa primera columna que hemos insertado y todo cuadra.
                // clienteID is put first so that row[0] holds each client's key for the per-row
                // lookup below. The two Replace calls then remove the valor token. For example,
                // nombre,valor,email becomes clienteID,nombre,email, and valor alone becomes just
                // clienteID.
                pro = pro.Insert(0, "clienteID,");
                pro = pro.Replace("valor,", "");
                pro = pro.Replace(",valor", "");

                List<string> pNames = new List<string>();

                //Recuperamos los nombres de todos los campos de la ficha técnica
                string shseetCampos = "select  nombre from FichaTecnicoConcepto order by fichaTecnicoConceptoID";

                // Collects every concept name in fichaTecnicoConceptoID order. Each name becomes
                // one extra column, so the added columns appear in that order after the selected
                // ones.
                DbCommand command = DatabaseObj.Current.GetSqlStringCommand(shseetCampos);
                using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        pNames.Add(reader.GetString(0));
                    }
                }

                //Y copnstruimos la sentencia que nos recupere los campos 1º
                sql = "SELECT " + pro + " FROM " + TableName + "  WHERE eliminado = 0  order by clienteID";
                // Rows are ordered by clienteID only in this branch. ds.Tables[0] is the single
                // result table of the SELECT.
                ds = DatabaseObj.Current.ExecuteDataSet(CommandType.Text, sql);
                DataTable dt = ds.Tables[0];
                foreach (string p in pNames) //Post añadimos al datatable las columnas que necesitemos...
                { //Todos los datos se añadirán como cadenas.
                    // Each concept is added as a string column named after it.
                    // DataColumnCollection.Add throws if a name is repeated among the concepts or
                    // matches a column already selected.
                    dt.Columns.Add(p, typeof(string));
                }

                // Runs one lookup query per exported row, writing each stored concept value into
                // the matching column of that row. Values whose concept name has no column are
                // skipped. Concepts a client lacks stay DBNull. After the loop, column 0, the
                // inserted clienteID, is removed so that only the requested columns and the
                // concept columns remain.
                foreach (object o in dt.Rows)
                {
                    DataRow row = o as DataRow;

                    //Recuperamos los datos de la ficha técnica que pertenecen al cliente
                    shseetCampos = "select concepto,valor from  ClienteFichaTecnico where clienteId = @clienteID order by fichaTecnicoConceptoID";

                    command = DatabaseObj.Current.GetSqlStringCommand(shseetCampos);
                    // row[0] is the clienteID placed first above, bound as a Guid. The exported
                    // table's clienteID must therefore hold Guid values.
                    DatabaseObj.Current.AddInParameter(command, "@clienteID", DbType.Guid, row[0]);
                    using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            // ClienteFichaTecnico stores the concept by name, so this check
                            // matches it against the column names created from
                            // FichaTecnicoConcepto.
                            if (dt.Columns.Contains(reader.GetString(0)))
                            {
                                row[reader.GetString(0)] = reader.GetString(1);
                            }
                        }
                    }
                }
                //post insertamos los tados de la ficha técnica  en las nuevas columnas en la misma tabla y fila al mismo tiempo.
                dt.Columns.RemoveAt(0); //por último eliminamos la primera columna que habíamos añadido del proyecto de ficha técnica.
            }
            else
            {
                // Without valor, the export is the plain filtered SELECT, with no ordering and no
                // extra columns.
                sql = "SELECT " + pro + " FROM " + TableName + " WHERE eliminado = 0";
                ds = DatabaseObj.Current.ExecuteDataSet(CommandType.Text, sql);
            }


            return ds;

        }


        /// <summary>
        /// Returns the display and table property names configured for one listing. Because of
        /// SELECT *, the ordinal reads below depend on the column order of ListadoPropiedad: the ID
        /// first, then the display name, then the table name, with neither name NULL.
        /// </summary>
        public static List<ListadoPropiedadRow> GetListadoPropiedadByListado(int ListadoID)
        {
            List<ListadoPropiedadRow> lrRet = new List<ListadoPropiedadRow>();

            string sqlCommand = "SELECT * from ListadoPropiedad WHERE ListadoID = @ListadoID";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            DatabaseObj.Current.AddInParameter(command, "@ListadoID", DbType.Int32, ListadoID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    ListadoPropiedadRow row = new ListadoPropiedadRow();
                    row.ListadoPropiedadID = reader.GetInt32(0);
                    row.NombrePropiedadMostrar = reader.GetString(1);
                    row.NombrePropiedadTabla = reader.GetString(2);

                    lrRet.Add(row);
                }
            }

            return lrRet;

        }

        /// <summary>
        /// Returns the categories used by at least one product, service or bono in the given
        /// department, ordered by name. UNION removes duplicates, so a category used by both a
        /// product and a service is returned once. Deleted items are not excluded here.
        /// </summary>
        public static List<CategoriaRow> GetCategoriaByDepartamento(int? departamentoID)
        {
            List<CategoriaRow> lrRet = new List<CategoriaRow>();

            // COALESCE(@departamentoID, col) turns a null argument into col = col, which matches
            // every row whose departamentoID is not NULL. Passing 3 keeps only department 3.
            string sqlCommand = @"SELECT Categoria.categoriaID, departamentoID, nombre, foto 
                    FROM Categoria
                    WHERE categoriaID IN
                    (
                        (SELECT DISTINCT
                        categoriaID
                        FROM Producto
                        Where 
                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID) )
                        UNION
                        (SELECT DISTINCT
                        categoriaID
                        FROM Servicio
                        Where 
                        Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID) )
                        UNION
                        (SELECT DISTINCT
                        categoriaID
                        FROM Bono
                        Where 
                        Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID) )
                    ) ORDER BY nombre";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            // A null argument is bound as DBNull.Value, so the COALESCE in the query falls back to
            // the column itself.
            DatabaseObj.Current.AddInParameter(command, "@departamentoID", DbType.Int32, departamentoID == null ? DBNull.Value : (object)departamentoID.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    CategoriaRow categoria = new CategoriaRow();

                    categoria.CategoriaID = reader.GetInt32(0);
                    if (!reader.IsDBNull(1))
                    {
                        categoria.DepartamentoID = reader.GetInt32(1);
                    }
                    else
                    {
                        categoria.DepartamentoID = null;
                    }

                    categoria.Nombre = reader.GetString(2);

                    if (!reader.IsDBNull(3))
                    {
                        categoria.Foto = (byte[])reader[3];
                    }
                    else
                    {
                        categoria.Foto = null;
                    }

                    lrRet.Add(categoria);
                }
            }

            return lrRet;

        }
        /// <summary>
        /// Returns the classes of one category, unordered, with nullable CategoriaID and Foto
        /// mapped to null.
        /// </summary>
        public static List<ClaseRow> GetClaseByCategoria(int? categoriaID)
        {
            List<ClaseRow> lrRet = new List<ClaseRow>();

            string sqlCommand = @"SELECT 
                                                                  claseID, 
                                                                  categoriaID, 
                                                                  nombre, 
                                                                  foto 
                                                                  FROM 
                                                                  Clase 
                                                                  WHERE 
                                                                  categoriaID = @categoriaID";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            // The category is compared directly rather than through COALESCE, so a null
            // categoriaID does not widen the filter to all classes.
            DatabaseObj.Current.AddInParameter(command, "@categoriaID", DbType.Int32, categoriaID == null ? DBNull.Value : (object)categoriaID.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    ClaseRow clase = new ClaseRow();

                    clase.ClaseID = reader.GetInt32(0);
                    if (!reader.IsDBNull(1))
                    {
                        clase.CategoriaID = reader.GetInt32(1);
                    }
                    else
                    {
                        clase.CategoriaID = null;
                    }

                    clase.Nombre = reader.GetString(2);

                    if (!reader.IsDBNull(3))
                    {
                        clase.Foto = (byte[])reader[3];
                    }
                    else
                    {
                        clase.Foto = null;
                    }

                    lrRet.Add(clase);
                }
            }

            return lrRet;

        }

        /// <summary>
        /// Returns, by name, the categories that have a non-deleted product matching both
        /// department and usoInterno, or a non-deleted bono in the department. usoInterno applies
        /// only to the product branch, so bonos match regardless of it. Null arguments drop their
        /// filter through COALESCE.
        /// </summary>
        public static List<CategoriaRow> GetSearchCategoriaInProductoByDepartamento(int? departamentoID, bool? usoInterno)
        {
            List<CategoriaRow> lrRet = new List<CategoriaRow>();

            string sqlCommand = @"SELECT categoriaID, departamentoID, nombre, foto 
                    FROM Categoria
                    WHERE
	                    categoriaID IN
	                    (SELECT DISTINCT  categoriaID 
	                    FROM Producto
	                    WHERE Producto.eliminado = 0 AND Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID) AND Producto.UsoInterno = COALESCE(@usoInterno, Producto.UsoInterno)
	                    )
	                    OR categoriaID IN
	                    ( SELECT DISTINCT categoriaID
	                    FROM Bono
	                    WHERE Bono.eliminado = 0 AND Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID))
                    ORDER BY nombre";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            // Both nullable arguments are bound as DBNull.Value when absent, which makes their
            // COALESCE conditions match any non-NULL value.
            DatabaseObj.Current.AddInParameter(command, "@departamentoID", DbType.Int32, departamentoID == null ? DBNull.Value : (object)departamentoID.Value);
            DatabaseObj.Current.AddInParameter(command, "@usoInterno", DbType.Boolean, usoInterno == null ? DBNull.Value : (object)usoInterno.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    CategoriaRow categoria = new CategoriaRow();

                    categoria.CategoriaID = reader.GetInt32(0);
                    if (!reader.IsDBNull(1))
                    {
                        categoria.DepartamentoID = reader.GetInt32(1);
                    }
                    else
                    {
                        categoria.DepartamentoID = null;
                    }

                    categoria.Nombre = reader.GetString(2);

                    if (!reader.IsDBNull(3))
                    {
                        categoria.Foto = (byte[])reader[3];
                    }
                    else
                    {
                        categoria.Foto = null;
                    }

                    lrRet.Add(categoria);
                }
            }

            return lrRet;

        }

        /// <summary>
        /// Returns the categories of non-deleted products in the department that are supplied by
        /// the given provider and match usoInterno. The DISTINCT subquery joined to Categoria
        /// yields each category once. The result has no ORDER BY.
        /// </summary>
        public static List<CategoriaRow> GetSearchCategoriaInProductoByDepartamentoAndProveedor(int? departamentoID, bool? usoInterno, Guid? proveedorID)
        {
            List<CategoriaRow> lrRet = new List<CategoriaRow>();

            // Guid.Empty is treated like null, so the COALESCE on proveedorID matches any
            // provider. Products with no ProveedorProducto row are still excluded by the INNER
            // JOIN.
            if (proveedorID.Equals(Guid.Empty))
                proveedorID = null;

            // Only proveedorID and usoInterno go through COALESCE. departamentoID is compared
            // directly, so a null department matches no product.
            string sqlCommand = @"SELECT Categoria.categoriaID, departamentoID, nombre,foto 
                        FROM Categoria 
                            INNER JOIN 
                            (SELECT DISTINCT 
                            categoriaID 
                            FROM 
                            Producto 
                            INNER JOIN 
                            ProveedorProducto 
                            ON ProveedorProducto.productoID = Producto.productoID 
                        WHERE 
                            Producto.departamentoID = @departamentoID AND 
                            ProveedorProducto.proveedorID = COALESCE(@proveedorID, ProveedorProducto.proveedorID) AND
                            Producto.usoInterno = COALESCE(@usoInterno, Producto.usoInterno) AND
                            Producto.eliminado = 0) t on t.categoriaID = Categoria.categoriaID";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            DatabaseObj.Current.AddInParameter(command, "@departamentoID", DbType.Int32, departamentoID == null ? DBNull.Value : (object)departamentoID.Value);
            DatabaseObj.Current.AddInParameter(command, "@usoInterno", DbType.Boolean, usoInterno == null ? DBNull.Value : (object)usoInterno.Value);
            DatabaseObj.Current.AddInParameter(command, "@proveedorID", DbType.Guid, proveedorID == null ? DBNull.Value : (object)proveedorID.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    CategoriaRow categoria = new CategoriaRow();

                    categoria.CategoriaID = reader.GetInt32(0);
                    if (!reader.IsDBNull(1))
                    {
                        categoria.DepartamentoID = reader.GetInt32(1);
                    }
                    else
                    {
                        categoria.DepartamentoID = null;
                    }

                    categoria.Nombre = reader.GetString(2);

                    if (!reader.IsDBNull(3))
                    {
                        categoria.Foto = (byte[])reader[3];
                    }
                    else
                    {
                        categoria.Foto = null;
                    }

                    lrRet.Add(categoria);
                }
            }

            return lrRet;

        }

        /// <summary>
        /// Returns the categories of non-deleted products in one department and class, optionally
        /// filtered by usoInterno. Department and class are compared directly, so both must be
        /// given to get any rows. Only usoInterno falls back to any value when null.
        /// </summary>
        public static List<CategoriaRow> GetSearchCategoriaInProductoByDepartamentoAndClase(int? departamentoID, int? claseID, bool? usoInterno)
        {
            List<CategoriaRow> lrRet = new List<CategoriaRow>();

            string sqlCommand = @"SELECT Categoria.categoriaID, departamentoID, nombre, foto 
                    FROM Categoria INNER JOIN 
                        (SELECT DISTINCT categoriaID 
                        FROM Producto 
                        WHERE Producto.departamentoID = @departamentoID AND 
                        Producto.claseID = @claseID AND 
                        Producto.eliminado = 0 AND Producto.usoInterno = COALESCE(@usoInterno, Producto.usoInterno)) t ON t.categoriaID = Categoria.categoriaID";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            DatabaseObj.Current.AddInParameter(command, "@departamentoID", DbType.Int32, departamentoID == null ? DBNull.Value : (object)departamentoID.Value);
            DatabaseObj.Current.AddInParameter(command, "@claseID", DbType.Int32, claseID == null ? DBNull.Value : (object)claseID.Value);
            DatabaseObj.Current.AddInParameter(command, "@usoInterno", DbType.Boolean, usoInterno == null ? DBNull.Value : (object)usoInterno.Value);
        
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    CategoriaRow categoria = new CategoriaRow();

                    categoria.CategoriaID = reader.GetInt32(0);
                    if (!reader.IsDBNull(1))
                    {
                        categoria.DepartamentoID = reader.GetInt32(1);
                    }
                    else
                    {
                        categoria.DepartamentoID = null;
                    }

                    categoria.Nombre = reader.GetString(2);

                    if (!reader.IsDBNull(3))
                    {
                        categoria.Foto = (byte[])reader[3];
                    }
                    else
                    {
                        categoria.Foto = null;
                    }

                    lrRet.Add(categoria);
                }
            }

            return lrRet;

        }

        /// <summary>
        /// The service counterpart of the product-by-class search. It returns the categories of
        /// non-deleted services in the given department and class, each once, unordered. There is
        /// no usoInterno filter, and null department or class values are compared directly rather
        /// than through COALESCE.
        /// </summary>
        public static List<CategoriaRow> GetSearchCategoriaInServicioByDepartamentoAndClase(int? departamentoID, int? claseID)
        {
            List<CategoriaRow> lrRet = new List<CategoriaRow>();

            string sqlCommand = @"SELECT Categoria.categoriaID, departamentoID, nombre, foto FROM Categoria INNER JOIN (SELECT DISTINCT categoriaID FROM Servicio WHERE Servicio.departamentoID = @departamentoID AND Servicio.claseID = @claseID AND Servicio.eliminado = 0) t ON t.categoriaID = Categoria.categoriaID";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            DatabaseObj.Current.AddInParameter(command, "@departamentoID", DbType.Int32, departamentoID == null ? DBNull.Value : (object)departamentoID.Value);
            DatabaseObj.Current.AddInParameter(command, "@claseID", DbType.Int32, claseID == null ? DBNull.Value : (object)claseID.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    CategoriaRow categoria = new CategoriaRow();

                    categoria.CategoriaID = reader.GetInt32(0);
                    if (!reader.IsDBNull(1))
                    {
                        categoria.DepartamentoID = reader.GetInt32(1);
                    }
                    else
                    {
                        categoria.DepartamentoID = null;
                    }

                    categoria.Nombre = reader.GetString(2);

                    if (!reader.IsDBNull(3))
                    {
                        categoria.Foto = (byte[])reader[3];
                    }
                    else
                    {
                        categoria.Foto = null;
                    }

                    lrRet.Add(categoria);
                }
            }

            return lrRet;
        }

    }
}
