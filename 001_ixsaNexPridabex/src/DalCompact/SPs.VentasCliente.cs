/*
 * Static data-access queries that all run through DatabaseObj.Current. Each method builds an SQL
 * text command, binds named parameters, opens a reader and maps every row by column position into
 * a new entity added to the list it returns. The service search and the three sales queries filter
 * the same way: a null department, category or class leaves that level unfiltered. The sales
 * methods add up closed, non-cancelled tickets, and they decide which lines count by joining each
 * line to its product, service or bono and testing that item's classification. No state is kept
 * between calls, so the methods can be called in any order; each call issues one query and returns
 * a new list, which is empty when nothing matches.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using ixsaNex.Pridabex.Biz.Data;
    using ixsaNex.Pridabex.Data.Entities;

    internal sealed partial class SPs
    {
        #region Custom SPs

        /// <summary>
        /// Returns undeleted services whose classification sits at exactly the level given:
        /// department only, department plus class, department plus category, or all three. The
        /// branch chosen decides whether category and class must be null or must match. A caller
        /// who selects a category therefore sees that category's own services, but not those that
        /// also carry a class.
        /// </summary>
        public static List<ServicioRow> GetSearchServicioByClasificacion(int? departamentoID, int? categoriaID, int? claseID)
        {
            List<ServicioRow> results = new List<ServicioRow>();

            // Zero is folded into null before the branch is chosen, so an unselected value of 0
            // and a null behave alike. For example, (3, 7, 0) becomes (3, 7, null) and takes the
            // category-without-class branch.
            if (departamentoID == 0)
                departamentoID = null;
            if (categoriaID == 0)
                categoriaID = null;
            if (claseID == 0)
                claseID = null;

            DbCommand dbCommand;
            // Neither category nor class given: only department-level services are returned,
            // meaning those with no category and no class. With a null department too, COALESCE
            // compares each row's department with itself, so department-level services of every
            // department with a non-null department match.
            if (categoriaID == null && claseID == null)
            {
                dbCommand = DatabaseObj.Current.GetSqlStringCommand(
@"SELECT [servicioID],
                                                                        [nombre],
                                                                        [pvp],
                                                                        [impuestoID],
                                                                        [departamentoID],
                                                                        [categoriaID],
                                                                        [claseID],
                                                                        [foto],
                                                                        [tiempoMedio],
                                                                        [descripcion],
                                                                        [puntos],
                                                                        [comision],
                                                                        [porcDescuento],
                                                                        [pvpMin],
                                                                        [pvpMax],
                                                                        [activo],
                                                                        [activarPuntos],
                                                                        [activarComision],
                                                                        [activarGenerico],
                                                                        [eliminado],
                                                                        [ordenVenta],
                                                                        [tagServicioCompuestoNombre1],
                                                                        [tagServicioCompuestoComision1],
                                                                        [tagServicioCompuestoNombre2],
                                                                        [ServicioCompuestoActivo] FROM Servicio WHERE Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) AND Servicio.eliminado = 0 AND Servicio.categoriaID IS NULL AND Servicio.claseID IS NULL ");
            }
            else if (categoriaID == null)
            {
                // Class given without category: the service must have no category and must carry
                // the given class.
                dbCommand = DatabaseObj.Current.GetSqlStringCommand(
            @"SELECT [servicioID],
                                                                        [nombre],
                                                                        [pvp],
                                                                        [impuestoID],
                                                                        [departamentoID],
                                                                        [categoriaID],
                                                                        [claseID],
                                                                        [foto],
                                                                        [tiempoMedio],
                                                                        [descripcion],
                                                                        [puntos],
                                                                        [comision],
                                                                        [porcDescuento],
                                                                        [pvpMin],
                                                                        [pvpMax],
                                                                        [activo],
                                                                        [activarPuntos],
                                                                        [activarComision],
                                                                        [activarGenerico],
                                                                        [eliminado],
                                                                        [ordenVenta],
                                                                        [tagServicioCompuestoNombre1],
                                                                        [tagServicioCompuestoComision1],
                                                                        [tagServicioCompuestoNombre2],
                                                                        [ServicioCompuestoActivo] FROM Servicio WHERE Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) AND Servicio.eliminado = 0 AND Servicio.categoriaID IS NULL AND (Servicio.claseID = COALESCE(@claseID,Servicio.claseID) OR (Servicio.claseID is NULL AND @claseID = 0))");
            }
            else if (claseID == null)
            {
                // Category given without class: the service must belong to the given category and
                // have no class.
                dbCommand = DatabaseObj.Current.GetSqlStringCommand(
            @"SELECT [servicioID],
                                                                        [nombre],
                                                                        [pvp],
                                                                        [impuestoID],
                                                                        [departamentoID],
                                                                        [categoriaID],
                                                                        [claseID],
                                                                        [foto],
                                                                        [tiempoMedio],
                                                                        [descripcion],
                                                                        [puntos],
                                                                        [comision],
                                                                        [porcDescuento],
                                                                        [pvpMin],
                                                                        [pvpMax],
                                                                        [activo],
                                                                        [activarPuntos],
                                                                        [activarComision],
                                                                        [activarGenerico],
                                                                        [eliminado],
                                                                        [ordenVenta],
                                                                        [tagServicioCompuestoNombre1],
                                                                        [tagServicioCompuestoComision1],
                                                                        [tagServicioCompuestoNombre2],
                                                                        [ServicioCompuestoActivo] FROM Servicio WHERE Servicio.eliminado = 0 AND Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) AND (Servicio.categoriaID = COALESCE(@categoriaID,Servicio.categoriaID) OR (Servicio.categoriaID is NULL AND @categoriaID = 0)) AND Servicio.claseID IS NULL ");
            }
            else
            {
                // Both given: category and class must both match, while a null department still
                // leaves the department unrestricted.
                dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                    @"SELECT [servicioID],
                                                                        [nombre],
                                                                        [pvp],
                                                                        [impuestoID],
                                                                        [departamentoID],
                                                                        [categoriaID],
                                                                        [claseID],
                                                                        [foto],
                                                                        [tiempoMedio],
                                                                        [descripcion],
                                                                        [puntos],
                                                                        [comision],
                                                                        [porcDescuento],
                                                                        [pvpMin],
                                                                        [pvpMax],
                                                                        [activo],
                                                                        [activarPuntos],
                                                                        [activarComision],
                                                                        [activarGenerico],
                                                                        [eliminado],
                                                                        [ordenVenta],
                                                                        [tagServicioCompuestoNombre1],
                                                                        [tagServicioCompuestoComision1],
                                                                        [tagServicioCompuestoNombre2],
                                                                        [ServicioCompuestoActivo] FROM Servicio WHERE Servicio.eliminado = 0 AND Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) AND (Servicio.categoriaID = COALESCE(@categoriaID,Servicio.categoriaID) OR (Servicio.categoriaID is NULL AND @categoriaID = 0)) AND (Servicio.claseID = COALESCE(@claseID,Servicio.claseID) OR (Servicio.claseID is NULL AND @claseID = 0))  ");
            }

            // A null ID is sent as DBNull.Value, so the COALESCE in the SQL falls back to the
            // row's own value and that level is not filtered.
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, (departamentoID == null) ? DBNull.Value : (object)departamentoID.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, (categoriaID == null) ? DBNull.Value : (object)categoriaID.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@claseID", DbType.Int32, (claseID == null) ? DBNull.Value : (object)claseID.Value);

            // The using block disposes the reader whether the loop finishes or a read throws.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // A new row object is created for each record, so items in the list never
                    // share state.
                    ServicioRow item = new ServicioRow();
                    // Columns are read by ordinal, so these indexes must keep following the order
                    // of the SELECT list. servicioID is read as a 64-bit integer. nombre, pvp,
                    // impuestoID and departamentoID have no null check, so a null in any of them
                    // makes the read throw.
                    item.ServicioID = reader.GetInt64(0);
                    item.Nombre = reader.GetString(1);
                    item.Pvp = reader.GetDecimal(2);
                    item.ImpuestoID = reader.GetInt32(3);
                    item.DepartamentoID = reader.GetInt32(4);
                    // Category and class are kept nullable on the item, matching the IS NULL tests
                    // the SQL branches rely on.
                    if (!reader.IsDBNull(5))
                        item.CategoriaID = reader.GetInt32(5);
                    else
                        item.CategoriaID = null;
                    if (!reader.IsDBNull(6))
                        item.ClaseID = reader.GetInt32(6);
                    else
                        item.ClaseID = null;

                    // The photo is fetched by column name rather than ordinal and cast to a byte
                    // array.
                    if (!reader.IsDBNull(7))
                        item.Foto = (byte[])reader["foto"];
                    else
                        item.Foto = null;
                    // tiempoMedio is carried as a DateTime value, not as a numeric duration.
                    if (!reader.IsDBNull(8))
                        item.TiempoMedio = reader.GetDateTime(8);
                    else
                        item.TiempoMedio = null;
                    if (!reader.IsDBNull(9))
                        item.Descripcion = reader.GetString(9);
                    else
                        item.Descripcion = null;
                    // Points, commission and discount are read as double, while pvp and the price
                    // bounds below are decimal.
                    if (!reader.IsDBNull(10))
                        item.Puntos = reader.GetDouble(10);
                    else
                        item.Puntos = null;
                    if (!reader.IsDBNull(11))
                        item.Comision = reader.GetDouble(11);
                    else
                        item.Comision = null;
                    if (!reader.IsDBNull(12))
                        item.PorcDescuento = reader.GetDouble(12);
                    else
                        item.PorcDescuento = null;
                    if (!reader.IsDBNull(13))
                        item.PvpMin = reader.GetDecimal(13);
                    else
                        item.PvpMin = null;
                    if (!reader.IsDBNull(14))
                        item.PvpMax = reader.GetDecimal(14);
                    else
                        item.PvpMax = null;
                    // These flags have no null check, so every row must have a value for them.
                    item.Activo = reader.GetBoolean(15);
                    item.ActivarPuntos = reader.GetBoolean(16);
                    item.ActivarComision = reader.GetBoolean(17);
                    item.ActivarGenerico = reader.GetBoolean(18);
                    item.Eliminado = reader.GetBoolean(19);

                    if (!reader.IsDBNull(20))
                        item.OrdenVenta = reader.GetInt32(20);
                    else
                        item.OrdenVenta = null;

                    // Missing composite-service fields get defaults: an empty first name, a zero
                    // commission and a false active flag. The second name is the exception and
                    // stays null.
                    if (!reader.IsDBNull(21))
                        item.TagServicioCompuestoNombre1 = reader.GetString(21);
                    else
                        item.TagServicioCompuestoNombre1 = String.Empty;

                    if (!reader.IsDBNull(22))
                        item.TagServicioCompuestoComision1 = reader.GetDouble(22);
                    else
                        item.TagServicioCompuestoComision1 = 0;

                    if (!reader.IsDBNull(23))
                        item.TagServicioCompuestoNombre2 = reader.GetString(23);
                    else
                        item.TagServicioCompuestoNombre2 = null;

                    if (!reader.IsDBNull(24))
                        item.ServicioCompuestoActivo = reader.GetBoolean(24);
                    else
                        item.ServicioCompuestoActivo = false;
                    results.Add(item);
                }
            }

            // Empty when no service matches; never null.
            return results;
        }

        /// <summary>
        /// Returns every employee not marked as deleted, in whatever order the database yields,
        /// since the query has no ORDER BY. Inactive employees are included and carry activo set to
        /// false.
        /// </summary>
        public static List<Empleado> GetEmpleados()
        {
            List<Empleado> results = new List<Empleado>();

            // Plain SQL text with no parameters; the order of the selected columns fixes the
            // ordinals read below.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT empleadoID,nombre, apellidos, apodo, foto, sexo, activo, eliminado, PerfilSeguridadID, telefonoMovil, nif FROM Empleado WHERE eliminado = 0");
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    Empleado item = new Empleado();
                    // empleadoID is a GUID column. nombre, apellidos, sexo, activo, eliminado,
                    // PerfilSeguridadID and nif are read with no null check, so a null in any of
                    // them throws while the list is being filled.
                    item.EmpleadoID = reader.GetGuid(0);
                    item.Nombre = reader.GetString(1);
                    item.Apellidos = reader.GetString(2);
                    // apodo, foto and telefonoMovil are the optional columns and map to null when
                    // empty.
                    if (!reader.IsDBNull(3))
                        item.Apodo = reader.GetString(3);
                    else
                        item.Apodo = null;
                    if (!reader.IsDBNull(4))
                        item.Foto = (byte[])reader["foto"];
                    else
                        item.Foto = null;
                    // sexo is stored as a bit and exposed as a bool.
                    item.Sexo = reader.GetBoolean(5);
                    item.Activo = reader.GetBoolean(6);
                    item.Eliminado = reader.GetBoolean(7);
                    item.PerfilSeguridadID = reader.GetInt32(8);
                    if (!reader.IsDBNull(9))
                        item.TelefonoMovil = reader.GetString(9);
                    else
                        item.TelefonoMovil = null;
                    item.Nif = reader.GetString(10);

                    results.Add(item);
                }
            }

            return results;
        }

        /// <summary>
        /// Lists one entry per closed, non-cancelled ticket of the customer. The amount is the
        /// ticket's total, the sum of all its line totals, with no product or service filter
        /// applied.
        /// </summary>
        public static List<VentaClienteHistory> GetVentasClienteGeneral(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<VentaClienteHistory> results = new List<VentaClienteHistory>();

            // Grouping by ticketID as well as customer and time keeps two tickets with the same
            // fechaHora apart. The INNER JOIN leaves out tickets that have no lines. ticketID is
            // selected for the grouping but is not read back below.
            string sqlCommand = @"SELECT 
                            Ticket.clienteID as clienteID,
                            Ticket.fechaHora as fechaHora,
                            SUM(TicketLinea.totalLinea) as importe,
                            Ticket.ticketID 
                        FROM 
                            Ticket INNER JOIN 
                            TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID 
                        WHERE 
                            clienteID = COALESCE(@clienteID,Ticket.clienteID) AND 
                            fechaHora between @fechaInicial and @fechaFinal AND 
                            Ticket.cerrado = 1 AND 
                            Ticket.cancelado = 0 
	                    GROUP BY
                            Ticket.clienteID,
                            Ticket.fechaHora,
                            Ticket.ticketID ";

            // clienteID is a non-nullable Guid, so the COALESCE fallback in the WHERE never
            // applies and the query always filters on this one customer.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Column 0 is read without a null check. fechaHora and the sum are checked,
                    // and a missing value becomes null.
                    VentaClienteHistory item = new VentaClienteHistory { ClienteID = reader.GetGuid(0) };
                    item.FechaHora = reader.IsDBNull(1) ? (DateTime?)null : reader.GetDateTime(1);
                    item.Importe = reader.IsDBNull(2) ? (decimal?)null : reader.GetDecimal(2);
                    results.Add(item);
                }
            }

            // Empty when the customer has no matching ticket.
            return results;


        }

        /// <summary>
        /// Like GetVentasClienteGeneral, but only lines whose item matches the classification
        /// count: product and bono lines when prodOrServ is false, service lines when it is true.
        /// WHERE runs before GROUP BY, so a ticket's importe is the sum of its matching lines only,
        /// and tickets with no matching line are left out. Example: a ticket with a 30 service line
        /// and a 12 product line in department 2, queried with prodOrServ false and departamentoID
        /// 2, yields one entry with importe 12.
        /// </summary>
        public static List<VentaClienteHistory> GetVentasCliente(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool prodOrServ)
        {
            List<VentaClienteHistory> results = new List<VentaClienteHistory>();

            // As in the service search, 0 becomes null so that an unselected level imposes no
            // filter.
            if (departamentoID == 0)
                departamentoID = null;
            if (categoriaID == 0)
                categoriaID = null;
            if (claseID == 0)
                claseID = null;

            string sqlCommand = string.Empty;
            if (!prodOrServ)
            {
                // The LEFT JOINs to Producto and Bono let one query cover both kinds of line; a
                // line that is neither has both IDs null and fails both halves of the OR. The test
                // COALESCE(x.categoriaID, 0) = COALESCE(@categoriaID, x.categoriaID, 0) is true
                // for every row when @categoriaID is null, because both sides reduce to the row's
                // value or 0. With @categoriaID 5 it holds only for items in category 5. Class
                // uses the same pattern.
                sqlCommand = @"SELECT
                            Ticket.clienteID as clienteID,
                            Ticket.fechaHora as fechaHora,
                            SUM(TicketLinea.totalLinea) as importe, 
                            Ticket.ticketID 
                        FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID LEFT OUTER JOIN
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                        WHERE 
                            (clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND 
                            (fechaHora between @fechaInicial and @fechaFinal) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        (   (Producto.ProductoID IS NOT NULL AND
		                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)  AND 
		                        COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID, Producto.categoriaID, 0) AND
		                        COALESCE(Producto.claseID, 0) = COALESCE(@claseID, Producto.claseID, 0) ) 
	                        OR  (Bono.BonoID IS NOT NULL AND
		                        Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID) AND 
                                    COALESCE(Bono.categoriaID, 0) = COALESCE(@categoriaID, Bono.categoriaID, 0) AND
                                    COALESCE(Bono.claseID, 0) = COALESCE(@claseID, Bono.claseID, 0) ) )
                        GROUP BY
	                        Ticket.clienteID,
                            Ticket.fechaHora,
                            Ticket.ticketID";
            }
            else
            {
                // Service lines only: together with the IS NOT NULL test, the LEFT JOIN acts as an
                // inner join on Servicio. Category and class use the same COALESCE comparison as
                // the product branch.
                sqlCommand = @"SELECT 
                            Ticket.clienteID as clienteID,
                            Ticket.fechaHora as fechaHora,
                            SUM(TicketLinea.totalLinea) as importe,
                            Ticket.ticketID 
                        FROM 
                            Ticket INNER JOIN 
                            TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN 
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID
                        WHERE 
                            clienteID = COALESCE(@clienteID,Ticket.clienteID) AND 
                            fechaHora between @fechaInicial and @fechaFinal AND 
                            Ticket.cerrado = 1 AND 
                            Ticket.cancelado = 0 AND
		                    Servicio.servicioID IS NOT NULL AND
		                    Servicio.departamentoID = COALESCE(@departamentoID,Servicio.departamentoID) AND 
		                    COALESCE(Servicio.categoriaID, 0) = COALESCE(@categoriaID, Servicio.categoriaID, 0) AND
		                    COALESCE(Servicio.claseID, 0) = COALESCE(@claseID, Servicio.claseID, 0)
	                    GROUP BY
                            Ticket.clienteID,
                            Ticket.fechaHora,
                            Ticket.ticketID ";
            }

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, departamentoID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, categoriaID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@claseID", DbType.Int32, claseID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@prodOrServ", DbType.Boolean, prodOrServ);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                // Each row is one ticket; ticketID is only selected for the grouping and is not
                // copied to the item.
                while (reader.Read())
                {
                    VentaClienteHistory item = new VentaClienteHistory();
                    item.ClienteID = reader.GetGuid(0);
                    if (!reader.IsDBNull(1))
                        item.FechaHora = reader.GetDateTime(1);
                    else
                        item.FechaHora = null;
                    // A ticket with no matching line never reaches this point, so Importe is null
                    // only if every summed totalLinea is null.
                    if (!reader.IsDBNull(2))
                        item.Importe = reader.GetDecimal(2);
                    else
                        item.Importe = null;
                    results.Add(item);
                }
            }

            // Empty when no ticket of the customer has a matching line.
            return results;


        }

        /// <summary>
        /// Returns the customer's most recent qualifying purchase as a list of at most one entry:
        /// TOP(1) with ORDER BY fechaHora DESC keeps only the latest group. inclProd selects
        /// product lines and inclServBonus selects service and bono lines. Both true uses all
        /// three, inclProd alone uses only products, and any other combination, including both
        /// false, uses services and bonos. No date range is applied.
        /// </summary>
        public static List<VentaClienteHistory> GetVentasClienteInformeGeneral(Guid clienteID, int? departamentoID, int? categoriaID, int? claseID, bool inclProd, bool inclServBonus)
        {
            List<VentaClienteHistory> results = new List<VentaClienteHistory>();

            string sqlCommand = string.Empty;

            if (inclProd && inclServBonus)
            {
                // Grouping is by customer and fechaHora only, not by ticket, so two tickets with
                // the same timestamp add up into one importe. The three LEFT JOINs let a line
                // qualify through its product, service or bono, and each OR branch requires its
                // own ID to be present. The sum covers only the lines that pass, not the whole
                // ticket.
                sqlCommand = @"SELECT TOP(1)
                            Ticket.clienteID as clienteID,
	                        Ticket.fechaHora AS fechaHora,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID  LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID LEFT OUTER JOIN
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN 
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        (   (Producto.ProductoID IS NOT NULL AND
		                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)  AND 
		                        COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID, Producto.categoriaID, 0) AND
		                        COALESCE(Producto.claseID, 0) = COALESCE(@claseID, Producto.claseID, 0) ) 
                            OR  (Servicio.ServicioID IS NOT NULL AND
		                        Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID) AND 
                                    COALESCE(Servicio.categoriaID, 0) = COALESCE(@categoriaID, Servicio.categoriaID, 0) AND
                                    COALESCE(Servicio.claseID, 0) = COALESCE(@claseID, Servicio.claseID, 0) ) 
	                        OR  (Bono.BonoID IS NOT NULL AND
		                        Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID) AND 
                                    COALESCE(Bono.categoriaID, 0) = COALESCE(@categoriaID, Bono.categoriaID, 0) AND
                                    COALESCE(Bono.claseID, 0) = COALESCE(@claseID, Bono.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                            Ticket.fechaHora
	                        ORDER BY fechaHora DESC ";
            }
            else if (inclProd)
            {
                // Products only: lines for services or bonos have a null ProductoID after the join
                // and are excluded.
                sqlCommand = @"SELECT TOP(1)
                            Ticket.clienteID as clienteID,
	                        Ticket.fechaHora AS fechaHora,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN
	                        Producto ON TicketLinea.ProductoID = Producto.ProductoID 
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        (       (Producto.ProductoID IS NOT NULL AND
		                        Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)  AND 
		                        COALESCE(Producto.categoriaID, 0) = COALESCE(@categoriaID, Producto.categoriaID, 0) AND
		                        COALESCE(Producto.claseID, 0) = COALESCE(@claseID, Producto.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                            Ticket.fechaHora
	                        ORDER BY fechaHora DESC";
            }
            else
            {
                // Services and bonos together: product lines have neither ID and fail both
                // branches.
                sqlCommand = @"SELECT TOP(1)
                            Ticket.clienteID as clienteID,
	                       Ticket.fechaHora AS fechaHora,
                            SUM(TicketLinea.totalLinea) as importe
                            FROM 
                            Ticket INNER JOIN 
                            TicketLinea on TicketLinea.[ticketID] = Ticket.ticketID LEFT OUTER JOIN 
		                    Servicio ON TicketLinea.ServicioID = Servicio.servicioID LEFT OUTER JOIN
	                        Bono ON TicketLinea.BonoID = Bono.BonoID
                            WHERE 
                            (Ticket.clienteID = @clienteID) AND 
                            (Ticket.cerrado = 1) AND 
                            (Ticket.cancelado = 0) AND
	                        ( (Servicio.ServicioID IS NOT NULL AND
		                        Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID) AND 
                                    COALESCE(Servicio.categoriaID, 0) = COALESCE(@categoriaID, Servicio.categoriaID, 0) AND
                                    COALESCE(Servicio.claseID, 0) = COALESCE(@claseID, Servicio.claseID, 0) ) 
	                        OR  (Bono.BonoID IS NOT NULL AND
		                        Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID) AND 
                                    COALESCE(Bono.categoriaID, 0) = COALESCE(@categoriaID, Bono.categoriaID, 0) AND
                                    COALESCE(Bono.claseID, 0) = COALESCE(@claseID, Bono.claseID, 0) ) )
                            GROUP BY
                            Ticket.clienteID,
                             Ticket.fechaHora
	                        ORDER BY fechaHora DESC";
            }

            // Unlike the other sales methods, the IDs are not folded from 0 to null here. A
            // categoriaID or claseID of 0 therefore matches only items whose category or class is
            // null, since COALESCE(column, 0) must equal 0, and a departamentoID of 0 matches only
            // department 0. A null still means no filter.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand);
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, departamentoID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, categoriaID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@claseID", DbType.Int32, claseID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    VentaClienteHistory item = new VentaClienteHistory();
                    item.ClienteID = reader.GetGuid(0);
                    if (!reader.IsDBNull(1))
                        item.FechaHora = reader.GetDateTime(1);
                    else
                        item.FechaHora = null;
                    // A null sum becomes 0 here, not null as in the other sales methods.
                    if (!reader.IsDBNull(2))
                        item.Importe = reader.GetDecimal(2);
                    else
                        item.Importe = 0m;
                    results.Add(item);
                }
            }

            // Empty when the customer has no qualifying ticket, otherwise exactly one entry.
            return results;


        }
        #endregion

    }
}
