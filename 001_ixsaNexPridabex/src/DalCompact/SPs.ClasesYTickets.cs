/*
 * Runs fixed, parameterized SQL against the compact database through DatabaseObj.Current and turns
 * the results into entity rows or single values. Most methods follow the same path: build the
 * command, add parameters, run a reader, copy each row into a new entity by column position, and
 * close the reader in a finally block. Filters follow two conventions. With a plain equality test,
 * a null argument becomes SQL NULL and matches nothing, so the result is empty. With COALESCE(@p,
 * column), a null argument matches any row whose column is not null. The ticket searches treat 0
 * and Guid.Empty as "no filter" and turn them into nulls before the query runs.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using System.Data.Common;
using System.Data.SqlServerCe;

namespace ixsaNex.Pridabex.DalCompact
{
	#region class SPs

	internal sealed partial class SPs
	{

		/// <summary>
		/// Lists the classes whose category belongs to the given department, joining Clase to
		/// Categoria to Departamento; a class appears once per matching category row, and no ORDER
		/// BY is given, so the order is whatever the engine returns.
		/// </summary>
		public static List<ClaseRow> GetSearchClaseByDepartamento(int? departamentoID)
		{
            List<ClaseRow> objList = new List<ClaseRow>();
            // The department test is written in the second join's ON clause, which for an inner
            // join filters exactly as a WHERE would; a null departamentoID compares as unknown, so
            // no row passes and the list comes back empty.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT Clase.claseID, Clase.categoriaID, Clase.nombre, Clase.foto " +
                    "FROM Clase INNER JOIN Categoria ON Categoria.categoriaID = Clase.categoriaID INNER JOIN Departamento ON Departamento.departamentoID = Categoria.departamentoID " +
                        "AND Departamento.departamentoID = @departamentoID");
			// Casting to object first boxes a null int? as null, so the ?? can swap in
			// DBNull.Value, which is what makes the parameter travel as SQL NULL.
			DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, (object)departamentoID??DBNull.Value);
		    IDataReader dataReader = null;
			try 
			{
				dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
				while (dataReader.Read())
				{
                    ClaseRow obj = new ClaseRow();
					obj.ClaseID = dataReader.GetInt32(0);
					// Column 1 is nullable in the entity, so DBNull becomes a C# null rather than
					// reaching GetInt32, which would throw on it.
					if (!dataReader.IsDBNull(1))
					{
						obj.CategoriaID = dataReader.GetInt32(1);
					}
					else
					{
						obj.CategoriaID = null;
					}
					// The name is read with no DBNull check, so every matching Clase row must have
					// a name or the read throws and the loop stops.
					obj.Nombre = dataReader.GetString(2);
                    if (!dataReader.IsDBNull(3))
					{
                        // The picture comes through the indexer and is cast straight to byte[],
                        // which takes the whole blob in one step instead of reading it in chunks
                        // with GetBytes.
                        obj.Foto = (byte[])dataReader[3];
					}
					else
					{
                        obj.Foto = null;
					}
					objList.Add(obj);
				}
			}
			finally 
			{
				// The finally block closes the reader even when a cast or a read throws partway
				// through the rows; any rows already added are then lost with the exception.
				if (dataReader != null && !dataReader.IsClosed)
					dataReader.Close();
			}
			// The list is never null; no matching rows give an empty list.
			return objList;
		}

		/// <summary>
		/// Lists, ordered by name, the categories that have at least one service not marked as
		/// deleted in the given department.
		/// </summary>
		public static List<CategoriaRow> GetSearchCategoriaInServicioByDepartamento(int? departamentoID)
        {
            List<CategoriaRow> objList = new List<CategoriaRow>();
            // The derived table reduces the services to distinct category IDs before the join, so
            // a category with, say, three live services in department 2 still comes back once;
            // departamentoID is taken from Categoria, because the derived table exposes only
            // categoriaID.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
            @"SELECT Categoria.categoriaID, departamentoID, nombre, foto 
                    FROM Categoria inner join 
                        (SELECT DISTINCT categoriaID 
                        FROM Servicio 
                        WHERE Servicio.departamentoID = @departamentoID 
                        AND Servicio.eliminado = 0) t on t.categoriaID = Categoria.categoriaID
                    ORDER BY nombre");
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, (object)departamentoID ?? DBNull.Value);
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    CategoriaRow obj = new CategoriaRow();
                    obj.CategoriaID = dataReader.GetInt32(0);
                    if (!dataReader.IsDBNull(1))
                    {
                        obj.DepartamentoID = dataReader.GetInt32(1);
                    }
                    else
                    {
                        obj.DepartamentoID = null;
                    }
                    obj.Nombre = dataReader.GetString(2);
                    if (!dataReader.IsDBNull(3))
                    {
                        obj.Foto = (byte[])dataReader[3];
                    }
                    else
                    {
                        obj.Foto = null;
                    }
                    objList.Add(obj);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            return objList;
        }

        /// <summary>
        /// Looks up a mail server by its name and always returns a new object; when nothing
        /// matches, the object's fields are never assigned, so callers get the entity's defaults
        /// rather than null.
        /// </summary>
        public static ServidoresSMTPRow GetServidorSMTPByNombre(String NombreServidor)
        {
            ServidoresSMTPRow Obj = new ServidoresSMTPRow();
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT ServidorID,NombreServidor,Servidor,Puerto from ServidoresSMTP WHERE NombreServidor = @NombreServidor");
            // A null name becomes SQL NULL, and NombreServidor = NULL matches no row, so the
            // result is the untouched object.
            DatabaseObj.Current.AddInParameter(dbCommand, "@NombreServidor", DbType.String, (object)NombreServidor ?? DBNull.Value);
          
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                // Every matching row is copied into the same object, so if two servers share a
                // name, the values from the last row read are the ones returned.
                while (dataReader.Read())
                {
                    Obj.ServidorID = dataReader.GetInt32(0);
                    // NombreServidor and Servidor are read without DBNull checks, so a null in
                    // either column makes the lookup throw.
                    Obj.NombreServidor = dataReader.GetString(1);
                    Obj.Servidor = dataReader.GetString(2);
                    Obj.Puerto = dataReader.GetInt32(3);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            return Obj;
        }

        /// <summary>
        /// Lists, by name, the classes used by services that are not marked as deleted and that
        /// match both the department and the category; a null in either argument gives an empty
        /// list.
        /// </summary>
        public static List<ClaseRow> GetSearchClaseInServicioByDepartamentoAndCategoria(int? departamentoID, int? categoriaID)
        {
            List<ClaseRow> objList = new List<ClaseRow>();
            // DISTINCT on claseID lets each class join once however many services share it; both
            // tests are plain equalities, so both IDs must be given.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
            @"SELECT Clase.claseID, categoriaID, nombre, foto 
                    FROM Clase inner join 
                        (SELECT DISTINCT claseID 
                        FROM Servicio 
                        WHERE Servicio.departamentoID = @departamentoID AND 
                            Servicio.categoriaID = @categoriaID AND 
                            Servicio.eliminado = 0) t on t.claseID = Clase.claseID
                    ORDER BY nombre");
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, (object)departamentoID ?? DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, (object)categoriaID ?? DBNull.Value);
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    ClaseRow obj = new ClaseRow();
                    obj.ClaseID = dataReader.GetInt32(0);
                    if (!dataReader.IsDBNull(1))
                    {
                        obj.CategoriaID = dataReader.GetInt32(1);
                    }
                    else
                    {
                        obj.CategoriaID = null;
                    }
                    obj.Nombre = dataReader.GetString(2);
                    if (!dataReader.IsDBNull(3))
                    {
                        obj.Foto = (byte[])dataReader[3];
                    }
                    else
                    {
                        obj.Foto = null;
                    }
                    objList.Add(obj);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            return objList;
        }

        /// <summary>
        /// Lists, by name, every class used by any product, service or bono in the given department
        /// and category, whichever of the three tables holds it.
        /// </summary>
        public static List<ClaseRow> GetSearchClaseInItemByDepartamentoAndCategoria(int? departamentoID, int? categoriaID)
        {
            List<ClaseRow> objList = new List<ClaseRow>();
            // COALESCE(@p, column) turns a null argument into a test of the column against itself,
            // which is true for every non-null value. For example, departamentoID 3 with a null
            // categoriaID returns the classes of items in department 3 whose category is not null.
            // Two nulls return every class referenced by an item whose department and category are
            // both set. Unlike the service-only query, there is no eliminado filter here. UNION
            // and IN together ensure that each class appears only once.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                    @"SELECT Clase.claseID, categoriaID, nombre, foto 
                        FROM Clase
                        WHERE claseID IN
                        (
                            (SELECT DISTINCT
                            claseID
                            FROM Producto
                            WHERE 
                            (Producto.departamentoID = COALESCE(@departamentoID, Producto.departamentoID)) AND (Producto.categoriaID = COALESCE(@categoriaID, Producto.categoriaID)) )
                            UNION
                            (SELECT DISTINCT
                            claseID
                            FROM Servicio
                            WHERE 
                            (Servicio.departamentoID = COALESCE(@departamentoID, Servicio.departamentoID)) AND (Servicio.categoriaID = COALESCE(@categoriaID, Servicio.categoriaID)) )
                            UNION
                            (SELECT DISTINCT
                            claseID
                            FROM Bono
                            WHERE 
                            (Bono.departamentoID = COALESCE(@departamentoID, Bono.departamentoID)) AND (Bono.categoriaID = COALESCE(@categoriaID, Bono.categoriaID)) )
                        ) ORDER BY nombre");
            DatabaseObj.Current.AddInParameter(dbCommand, "@departamentoID", DbType.Int32, (object)departamentoID ?? DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@categoriaID", DbType.Int32, (object)categoriaID ?? DBNull.Value);
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    ClaseRow obj = new ClaseRow();
                    obj.ClaseID = dataReader.GetInt32(0);
                    if (!dataReader.IsDBNull(1))
                    {
                        obj.CategoriaID = dataReader.GetInt32(1);
                    }
                    else
                    {
                        obj.CategoriaID = null;
                    }
                    obj.Nombre = dataReader.GetString(2);
                    if (!dataReader.IsDBNull(3))
                    {
                        obj.Foto = (byte[])dataReader[3];
                    }
                    else
                    {
                        obj.Foto = null;
                    }
                    objList.Add(obj);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            return objList;
        }

        /// <summary>
        /// Reads every line of one ticket into TicketLinea entities; with no ORDER BY, line order
        /// is not fixed by the query, and a null ticketID gives an empty list.
        /// </summary>
        public static List<TicketLinea> GetTicketLineaByTicket(int? ticketID)
        {
            List<TicketLinea> objList = new List<TicketLinea>();
            // The column order here must match the ordinals used in the initializer below; adding
            // or reordering a column means renumbering every GetXxx call that follows it.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
            @"SELECT 
                        ticketLineaID, ticketID, empleadoID, coste, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pvp, 
                        productoID, servicioID, bonoID, clienteServicioBonoID, ticketLineaOriginalID, empleadoSecundarioID, porcComisionEmpPrincipal, totalLineaOriginal 
                    FROM TicketLinea WHERE [ticketID] = @ticketID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@ticketID", DbType.Int32, (object)ticketID ?? DBNull.Value);
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    // productoID, servicioID and bonoID are read as 64-bit values, while
                    // clienteServicioBonoID and ticketLineaOriginalID are read as 32-bit, so each
                    // getter must match its column's stored type or it throws. A null commission
                    // percentage becomes 100, meaning a missing value counts as the full
                    // percentage; columns read without DBNull checks, such as empleadoID and
                    // totalLineaOriginal, must never be null.
                    TicketLinea obj = new TicketLinea()
                    {
                        TicketLineaID = dataReader.GetInt32(0),
                        TicketID = dataReader.GetInt32(1),
                        EmpleadoID = dataReader.GetGuid(2),
                        Coste = dataReader.GetDecimal(3),
                        Cantidad = dataReader.GetInt32(4),
                        Bonificacion = dataReader.GetInt32(5),
                        Descuento = dataReader.GetDouble(6),
                        TotalLinea = dataReader.GetDecimal(7),
                        TotalImpuesto = dataReader.GetDecimal(8),
                        PorcImpuesto = dataReader.GetDouble(9),
                        Pvp = dataReader.GetDecimal(10),
                        ProductoID = dataReader.IsDBNull(11)?null:(long?)dataReader.GetInt64(11),
                        ServicioID = dataReader.IsDBNull(12)?null:(long?)dataReader.GetInt64(12),
                        BonoID = dataReader.IsDBNull(13)?null:(long?)dataReader.GetInt64(13),
                        ClienteServicioBonoID = dataReader.IsDBNull(14)?null:(int?)dataReader.GetInt32(14),
                        TicketLineaOriginalID = dataReader.IsDBNull(15) ? null : (int?)dataReader.GetInt32(15),
                        EmpleadoSecundarioID = dataReader.IsDBNull(16) ? null : (Guid?)dataReader.GetGuid(16),
                        PorcComisionEmpPrincipal = dataReader.IsDBNull(17) ? 100 : dataReader.GetDouble(17),
                        TotalLineaOriginal = dataReader.GetDecimal(18)
                    };
                    objList.Add(obj);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            return objList;
        }
        
        /// <summary>
        /// Reads every payment of one ticket into TicketPagoRow entities, with no guaranteed order;
        /// a null ticketID matches nothing and gives an empty list.
        /// </summary>
        public static List<TicketPagoRow> GetTicketPagoByTicket(int? ticketID)
        {
            List<TicketPagoRow> objList = new List<TicketPagoRow>();
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                @"SELECT ticketPagoID, ticketID, pagoTipoID, importe, cambio, dato1, dato2, factorConversion FROM TicketPago WHERE ticketID = @ticketID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@ticketID", DbType.Int32, (object)ticketID ?? DBNull.Value);
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    TicketPagoRow obj = new TicketPagoRow();
                    obj.TicketPagoID = dataReader.GetInt32(0);
                    obj.TicketID = dataReader.GetInt32(1);
                    obj.PagoTipoID = dataReader.GetInt32(2);
                    obj.Importe = dataReader.GetDecimal(3);
                    // Change, the two free-text data fields and the conversion factor are optional
                    // columns, so each one maps DBNull to null; importe and the three IDs are read
                    // directly and must be present.
                    if (!dataReader.IsDBNull(4))
                    {
                       obj.Cambio = dataReader.GetDecimal(4);
                    }
                    else
                    {
                        obj.Cambio = null;
                    }
                    if (!dataReader.IsDBNull(5))
                    {
                        obj.Dato1 = dataReader.GetString(5);
                    }
                    else
                    {
                        obj.Dato1 = null;
                    }
                    if (!dataReader.IsDBNull(6))
                    {
                        obj.Dato2 = dataReader.GetString(6);
                    }
                    else
                    {
                        obj.Dato2 = null;
                    }
                    // FactorConversion uses the compact conditional form of the same null check
                    // and stays null, not 0, when the column is empty.
                    obj.FactorConversion = dataReader.IsDBNull(7) ? null : (decimal?)dataReader.GetDecimal(7);
                    objList.Add(obj);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            return objList;
        }
        
        /// <summary>
        /// Searches closed tickets within a date range, optionally for one customer and one
        /// employee, newest first.
        /// </summary>
        public static List<TicketRow> GetTickets(int cajaID, Guid empleadoID, Guid clienteID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<TicketRow> objList = new List<TicketRow>();
            // Zero and Guid.Empty mean "no filter"; they become nulls so that the COALESCE tests
            // in the query below let every value through. For example, Guid.Empty as empleadoID
            // with a real clienteID returns that customer's tickets for any employee.
            int? cajaIDNull = cajaID.Equals(0) ? null : (int?)cajaID;
            Guid? empleadoIDNull = empleadoID.Equals(Guid.Empty) ? null : (Guid?)empleadoID;
            Guid? clienteIDNull = clienteID.Equals(Guid.Empty) ? null : (Guid?)clienteID;
            // An unset start date becomes today at midnight; fechaFinal gets no default, and
            // BETWEEN is inclusive at both ends but yields no rows when fechaFinal is earlier than
            // fechaInicial.
            if (fechaInicial == default(DateTime)) { fechaInicial = DateTime.Today; }
            
            // Only closed tickets are returned, but cancelled ones are kept; a row whose clienteID
            // or empleadoID is null is dropped even when that filter is off, because column =
            // column is unknown for null.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT 
                        ticketID, cajaID, clienteID, empleadoID, fechaHora, importeImpuesto, total, cerrado, cancelado, ticketCode, empleadoCierreID, ticketoriginalID, invitacion, pagoPorPuntos, descuentoGeneral, fechaHoraCreacion, facturaID 
                    FROM 
                        Ticket 
                    WHERE 
                        Cerrado = 1 AND 
                        (Ticket.cajaID = COALESCE(@cajaID, Ticket.cajaID)) AND
                        (Ticket.clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND 
                        (Ticket.empleadoID = COALESCE(@empleadoid, Ticket.empleadoID)) AND 
                        (Ticket.fechaHora between @fechaInicial and @fechaFinal) 
                    ORDER 
                        BY fechaHora DESC");
            DatabaseObj.Current.AddInParameter(dbCommand, "@cajaID", DbType.Int32, cajaIDNull);
            // The parameter is named @empleadoid in lower case to match the spelling inside the
            // SQL text.
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, empleadoIDNull);
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteIDNull);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    // Invitacion, PagoPorPuntos and DescuentoGeneral fall back to 0 when null, so
                    // callers can add them up without null checks; empleadoCierreID,
                    // ticketOriginalID and facturaID stay nullable.
                    TicketRow obj = new TicketRow()
                    {
                        TicketID = dataReader.GetInt32(0),
                        CajaID = dataReader.GetInt32(1),
                        ClienteID = dataReader.GetGuid(2),
                        EmpleadoID = dataReader.GetGuid(3),
                        FechaHora = dataReader.GetDateTime(4),
                        ImporteImpuesto = dataReader.GetDecimal(5),
                        Total = dataReader.GetDecimal(6),
                        Cerrado = dataReader.GetBoolean(7),
                        Cancelado = dataReader.GetBoolean(8),
                        TicketCode = dataReader.GetString(9),
                        EmpleadoCierreID = dataReader.IsDBNull(10)?null:(Guid?)dataReader.GetGuid(10),
                        TicketOriginalID = dataReader.IsDBNull(11) ? null : (int?)dataReader.GetInt32(11),
                        Invitacion = dataReader.IsDBNull(12) ? 0 : dataReader.GetDecimal(12),
                        PagoPorPuntos = dataReader.IsDBNull(13) ? 0 : dataReader.GetDecimal(13),
                        DescuentoGeneral = dataReader.IsDBNull(14) ? 0 : dataReader.GetDouble(14),
                        FechaHoraCreacion = dataReader.GetDateTime(15),
                        FacturaID = dataReader.IsDBNull(16) ? null : (int?)dataReader.GetInt32(16)
                    };
                    objList.Add(obj);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            return objList;
        }

        /// <summary>
        /// Tells whether a ticket has been rectified, meaning that some other closed, not cancelled
        /// ticket names it as its original.
        /// </summary>
        public static bool HasTicketRectified(int ticketId)
        {
            bool hasRectified = false;
            
            // Cancelled or still-open rectifying tickets are left out of the count, so a ticket
            // whose only rectification was cancelled reports false.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT count(*) FROM Ticket T WHERE T.cancelado = 0 AND T.cerrado = 1 AND T.ticketOriginalID = @ticketID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@ticketID", DbType.Int32, ticketId);
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                // COUNT(*) always returns one row, so Read() succeeds and the check comes down to
                // whether the count is above zero.
                if (dataReader.Read() && dataReader.GetInt32(0) > 0)
                {
                    hasRectified = true;
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }

            return hasRectified;
        }

        /// <summary>
        /// Searches closed tickets that are not cancelled, not yet invoiced and not themselves
        /// rectifications, optionally filtered by till, customer and employee, within a date range,
        /// newest first.
        /// </summary>
        public static List<TicketRow> GetTicketsNoFacturados(int cajaID, Guid empleadoID, Guid clienteID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<TicketRow> objList = new List<TicketRow>();
            // The same sentinel rules as in GetTickets apply: 0 for the till and Guid.Empty for
            // the IDs switch that filter off, and an unset start date becomes today at midnight.
            int? cajaIDNull = cajaID.Equals(0) ? null : (int?)cajaID;
            Guid? empleadoIDNull = empleadoID.Equals(Guid.Empty) ? null : (Guid?)empleadoID;
            Guid? clienteIDNull = clienteID.Equals(Guid.Empty) ? null : (Guid?)clienteID;
            if (fechaInicial == default(DateTime)) { fechaInicial = DateTime.Today; }

            // facturaID IS NULL keeps only tickets that have no invoice yet, and ticketoriginalID
            // IS NULL drops tickets that rectify another, so only original, open-to-invoice sales
            // remain; the till filter uses COALESCE, so a null cajaID lets any till through.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT 
                        ticketID, cajaID, clienteID, empleadoID, fechaHora, importeImpuesto, total, cerrado, cancelado, ticketCode, empleadoCierreID, ticketoriginalID, invitacion, pagoPorPuntos, descuentoGeneral, fechaHoraCreacion, facturaID 
                    FROM 
                        Ticket 
                    WHERE 
                        Cerrado = 1 AND 
                        Cancelado = 0 AND
                        (Ticket.cajaID = COALESCE(@cajaID, Ticket.cajaID)) AND
                        (Ticket.clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND 
                        (Ticket.empleadoID = COALESCE(@empleadoid, Ticket.empleadoID)) AND 
                        (Ticket.fechaHora between @fechaInicial and @fechaFinal) AND
                        (Ticket.facturaID IS NULL) AND
                        (Ticket.ticketoriginalID IS NULL)
                    ORDER 
                        BY fechaHora DESC");
            DatabaseObj.Current.AddInParameter(dbCommand, "@cajaID", DbType.Int32, cajaIDNull);
            DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, empleadoIDNull);
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteIDNull);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
            IDataReader dataReader = null;
            try
            {
                dataReader = DatabaseObj.Current.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    // This mapping repeats GetTickets column for column; both SELECT lists share
                    // the same order, so a change to one mapping has to be made in both.
                    TicketRow obj = new TicketRow()
                    {
                        TicketID = dataReader.GetInt32(0),
                        CajaID = dataReader.GetInt32(1),
                        ClienteID = dataReader.GetGuid(2),
                        EmpleadoID = dataReader.GetGuid(3),
                        FechaHora = dataReader.GetDateTime(4),
                        ImporteImpuesto = dataReader.GetDecimal(5),
                        Total = dataReader.GetDecimal(6),
                        Cerrado = dataReader.GetBoolean(7),
                        Cancelado = dataReader.GetBoolean(8),
                        TicketCode = dataReader.GetString(9),
                        EmpleadoCierreID = dataReader.IsDBNull(10) ? null : (Guid?)dataReader.GetGuid(10),
                        TicketOriginalID = dataReader.IsDBNull(11) ? null : (int?)dataReader.GetInt32(11),
                        Invitacion = dataReader.IsDBNull(12) ? 0 : dataReader.GetDecimal(12),
                        PagoPorPuntos = dataReader.IsDBNull(13) ? 0 : dataReader.GetDecimal(13),
                        DescuentoGeneral = dataReader.IsDBNull(14) ? 0 : dataReader.GetDouble(14),
                        FechaHoraCreacion = dataReader.GetDateTime(15),
                        FacturaID = dataReader.IsDBNull(16) ? null : (int?)dataReader.GetInt32(16)
                    };
                    objList.Add(obj);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
            return objList;
        }

        /// <summary>
        /// Totals the loyalty points that one customer's movements record against one ticket.
        /// </summary>
        public static Double GetPointsFromTicket(int? ticketID, Guid clienteID)
        {
            // SUM over no rows is NULL, and COALESCE turns that into 0, so a ticket with no
            // movements for this customer reads as zero points; a null ticketID matches no
            // movement and lands on the same fallback.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT COALESCE(SUM(puntos), 0) FROM ClientePuntosMovimiento WHERE ticketID = @ticketID AND clienteID = @clienteID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@ticketID", DbType.Int32, (object)ticketID ?? DBNull.Value);
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID);
            // ExecuteScalar returns the first column of the single result row, which is unboxed as
            // a double before being returned.
            return (DatabaseObj.Current.ExecuteScalar(dbCommand) as Double?).Value;
        }
	}
	
	#endregion
	
}
