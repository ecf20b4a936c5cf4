/*
 * Reads invoice lines, tickets, employee commissions and schedules, low-stock products and client
 * search results from the local database, and returns each result as a list of entity objects.
 * Every method follows the same path: build a SQL text command on the shared
 * Biz.Data.DatabaseObj.Current object, bind named parameters, read rows with a reader that a using
 * block disposes, and copy columns by ordinal position. Each SELECT's column order must therefore
 * stay in step with the getter indexes below it. Optional filters are sent as DBNull and paired in
 * SQL with COALESCE so that a missing value matches every row. The class keeps no fields, so its
 * methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ixsaNex.Pridabex.Data.Entities;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ixsaNex.Pridabex.DalCompact      
{
	/// <summary>
	/// Static query helpers with no instance state; being internal and sealed, they are reached
	/// only as SPs.Method calls from within the same assembly.
	/// </summary>
	internal sealed partial class SPs
	{
        /// <summary>
        /// Returns one FacturaLinea per invoice line of the given invoice, each tagged with the
        /// code of the ticket it came from; an invoice with no lines gives an empty list.
        /// </summary>
        public static List<FacturaLinea> GetFacturaLineaByFactura(FacturaRowKey facturaKey)
        {
            List<FacturaLinea> lista = new List<FacturaLinea>();
            // The two inner joins walk line to ticket line to ticket so that T.ticketcode can be
            // returned as column 15; an invoice line whose ticket line or ticket row is missing is
            // dropped from the result, not returned without a code. No ORDER BY is given, so lines
            // come back in whatever order the engine produces.
            System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
	                    FL.facturaLineaID, 
	                    FL.facturaID, 
	                    FL.ticketLineaID, 
	                    FL.cantidad, 
	                    FL.bonificacion, 
	                    FL.descuento, 
	                    FL.totalLinea, 
	                    FL.totalImpuesto, 
	                    FL.porcImpuesto, 
	                    FL.pu, 
	                    FL.productoID, 
	                    FL.servicioID, 
	                    FL.bonoID, 
	                    FL.itemName, 
	                    FL.TotalBase,
	                    T.ticketcode
                    FROM 
	                    FacturaLinea FL INNER JOIN
	                    TicketLinea TL ON FL.TicketLineaID = TL.TicketLineaID INNER JOIN
	                    Ticket T ON TL.ticketID = T.ticketID
                    WHERE 
	                    FL.facturaID = @facturaid");

            // Only FacturaID is taken from the key and bound as Int32; the same parameter pattern
            // is repeated in the two ticket methods below.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@facturaid", DbType.Int32, facturaKey.FacturaID);            
            using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while(dataReader.Read())
                {
                    // Ordinals 0–15 follow the SELECT list exactly. Only productoID, servicioID
                    // and bonoID are checked for DBNull, because a line refers to just one of
                    // product, service or voucher; every other column must be non-null or its
                    // typed getter throws.
                    FacturaLinea obj = new FacturaLinea()
                    {
                        FacturaLineaID = dataReader.GetInt32(0),
                        FacturaID = dataReader.GetInt32(1),
                        TicketLineaID = dataReader.GetInt32(2),
                        Cantidad = dataReader.GetInt32(3),
                        Bonificacion = dataReader.GetInt32(4),
                        Descuento = dataReader.GetDouble(5),
                        TotalLinea = dataReader.GetDecimal(6),
                        TotalImpuesto = dataReader.GetDecimal(7),
                        PorcImpuesto = dataReader.GetDouble(8),
                        PU = dataReader.GetDecimal(9),
                        ProductoID = dataReader.IsDBNull(10) ? (long?)null : dataReader.GetInt64(10),
                        ServicioID = dataReader.IsDBNull(11) ? (long?)null : dataReader.GetInt64(11),                        
                        BonoID = dataReader.IsDBNull(12) ? (long?)null : dataReader.GetInt64(12),
                        ItemName = dataReader.GetString(13),
                        TotalBase = dataReader.GetDecimal(14),
                        TicketCode = dataReader.GetString(15)
                    };
                    lista.Add(obj);
                }
            }
            return lista;
        }

        /// <summary>
        /// Same filter as GetTicketsFromFactura, but it reads only the ticket IDs, so it serves
        /// callers that need just the keys.
        /// </summary>
        public static List<TicketRowKey> GetTicketKeysFromFactura(FacturaRowKey facturaKey)
        {
            List<TicketRowKey> lista = new List<TicketRowKey>();
            // Selects tickets directly by their facturaID column and does not go through the
            // invoice lines, so a ticket is listed even if none of its lines were invoiced.
            System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand("SELECT ticketID FROM Ticket WHERE facturaID = @facturaid");

            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@facturaid", DbType.Int32, facturaKey.FacturaID);            
            using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while(dataReader.Read())
                {
                    // A fresh key object per row; with no matching tickets the loop never runs and
                    // the empty list is returned.
                    TicketRowKey obj = new TicketRowKey();
                    obj.TicketID = dataReader.GetInt32(0);
                    lista.Add(obj);
                }
            }
            return lista;
        }

        /// <summary>
        /// Loads the full ticket rows linked to one invoice, using the same 17-column layout and
        /// mapping as GetLastTenTickets.
        /// </summary>
        public static List<TicketRow> GetTicketsFromFactura(FacturaRowKey facturaKey)
        {
            List<TicketRow> lista = new List<TicketRow>();
            System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"  SELECT ticketID,
                            cajaID,
                            clienteID,
                            empleadoID,
                            fechaHora,
                            importeImpuesto,
                            total,
                            cerrado,
                            cancelado,
                            ticketCode,
                            fechaHoraCreacion,
                            empleadoCierreID,
                            ticketOriginalID,
                            invitacion,
                            pagoPorPuntos,
                            descuentoGeneral,
                            facturaID
                        FROM 
                            Ticket 
                        WHERE 
                            facturaID = @facturaid");

            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@facturaid", DbType.Int32, facturaKey.FacturaID);            
            using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while(dataReader.Read())
                {
                    // Columns 11, 12 and 16 are the only nullable ones (closing employee, original
                    // ticket, invoice); each is read as a null when DBNull, and the remaining
                    // columns are read directly.
                    TicketRow obj = new TicketRow();
                    obj.TicketID = dataReader.GetInt32(0);
                    obj.CajaID = dataReader.GetInt32(1);
                    obj.ClienteID = dataReader.GetGuid(2);
                    obj.EmpleadoID = dataReader.GetGuid(3);
                    obj.FechaHora = dataReader.GetDateTime(4);
                    obj.ImporteImpuesto = dataReader.GetDecimal(5);
                    obj.Total = dataReader.GetDecimal(6);
                    obj.Cerrado = dataReader.GetBoolean(7);
                    obj.Cancelado = dataReader.GetBoolean(8);
                    obj.TicketCode = dataReader.GetString(9);
                    obj.FechaHoraCreacion = dataReader.GetDateTime(10);
                    obj.EmpleadoCierreID = dataReader.IsDBNull(11) ? (Guid?)null : dataReader.GetGuid(11);
                    obj.TicketOriginalID = dataReader.IsDBNull(12) ? (int?)null : dataReader.GetInt32(12);
                    obj.Invitacion = dataReader.GetDecimal(13);
                    obj.PagoPorPuntos = dataReader.GetDecimal(14);
                    obj.DescuentoGeneral = dataReader.GetDouble(15);
                    // facturaID is null-checked even though the WHERE clause guarantees a value,
                    // because the same mapping is shared with GetLastTenTickets, where uninvoiced
                    // tickets appear.
                    obj.FacturaID = dataReader.IsDBNull(16) ? (int?)null : dataReader.GetInt32(16);
                    lista.Add(obj);
                }
            }
            return lista;
        }

        /// <summary>
        /// Returns the ten most recent tickets that are closed and not cancelled. Guid.Empty for
        /// the employee or client means no filter on that field. Example: an empty employee with a
        /// set client returns that client's last ten tickets, whoever served them.
        /// </summary>
        public static List<TicketRow> GetLastTenTickets(int cajaID, Guid empleadoID, Guid clienteID)
        {
            List<TicketRow> lista = new List<TicketRow>();
            // Zero and Guid.Empty are turned into nulls so that they reach the database as DBNull,
            // which COALESCE in the query replaces with the row's own value.
            int? cajaIDNull = cajaID.Equals(0) ? (int?)null : cajaID;
            Guid? empleadoIDNull = empleadoID.Equals(Guid.Empty) ? (Guid?) null : empleadoID;
            Guid? clienteIDNull = clienteID.Equals(Guid.Empty) ? (Guid?) null : clienteID;



            // COALESCE(@x, column) compares a column with itself when the parameter is null, so
            // that condition is true for any non-null value. TOP (10) combined with ORDER BY
            // fechaHora DESC keeps the newest ten, and fewer come back if fewer tickets qualify.
            System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT TOP (10) ticketID, cajaID, clienteID, empleadoID, fechaHora, importeImpuesto, total, cerrado, cancelado, ticketCode, fechaHoraCreacion, empleadoCierreID, ticketoriginalID, invitacion, pagoPorPuntos, descuentoGeneral, facturaID FROM Ticket WHERE Cerrado = 1 AND Cancelado = 0 AND (Ticket.cajaID = COALESCE(@cajaID, Ticket.cajaID)) AND (Ticket.clienteID = COALESCE(@clienteID, Ticket.clienteID)) AND (Ticket.empleadoID = COALESCE(@empleadoid, Ticket.empleadoID)) ORDER BY fechaHora DESC");
            
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@cajaID", DbType.Int32, cajaIDNull);
            // The parameter names must match the placeholders in the SQL text, @empleadoid and
            // @clienteID.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, empleadoIDNull);            
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteIDNull);
            
            using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while(dataReader.Read())
                {
                    TicketRow obj = new TicketRow();
                    obj.TicketID = dataReader.GetInt32(0);
                    obj.CajaID = dataReader.GetInt32(1);
                    obj.ClienteID = dataReader.GetGuid(2);
                    obj.EmpleadoID = dataReader.GetGuid(3);
                    obj.FechaHora = dataReader.GetDateTime(4);
                    obj.ImporteImpuesto = dataReader.GetDecimal(5);
                    obj.Total = dataReader.GetDecimal(6);
                    obj.Cerrado = dataReader.GetBoolean(7);
                    obj.Cancelado = dataReader.GetBoolean(8);
                    obj.TicketCode = dataReader.GetString(9);
                    obj.FechaHoraCreacion = dataReader.GetDateTime(10);
                    // The mapping repeats GetTicketsFromFactura's mapping column for column, so a
                    // change to the SELECT list must be made in both places.
                    obj.EmpleadoCierreID = dataReader.IsDBNull(11) ? (Guid?)null : dataReader.GetGuid(11);
                    obj.TicketOriginalID = dataReader.IsDBNull(12) ? (int?)null : dataReader.GetInt32(12);
                    obj.Invitacion = dataReader.GetDecimal(13);
                    obj.PagoPorPuntos = dataReader.GetDecimal(14);
                    obj.DescuentoGeneral = dataReader.GetDouble(15);
                    obj.FacturaID = dataReader.IsDBNull(16) ? (int?)null : dataReader.GetInt32(16);
                    lista.Add(obj);
                }
            }
            return lista;
        }

		/// <summary>
		/// Returns the commission rules stored for one employee, with one row per department rule.
		/// A null employeeID is sent as DBNull, and because equality with NULL is never true in
		/// SQL, that call returns an empty list.
		/// </summary>
		public static List<EmpleadoComisionRow> GetEmpleadoComisionByEmpleado(Guid? empleadoID)
		{
			List<EmpleadoComisionRow> lista = new List<EmpleadoComisionRow>();
			System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand("SELECT empleadoComisionID, empleadoID, departamentoID, importeMinimo, porcProducto, porcServicio FROM EmpleadoComision WHERE empleadoID = @empleadoid");

			// The nullable Guid is unwrapped to a boxed Guid when it has a value; the same
			// null-to-DBNull conversion is used for the schedule and stock-alert queries.
			Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, (empleadoID == null) ? DBNull.Value : (object)(Guid)empleadoID);
			using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
			{
				while (dataReader.Read())
				{
					EmpleadoComisionRow tmp = new EmpleadoComisionRow();
					tmp.EmpleadoComisionID = dataReader.GetInt32(0);
					tmp.EmpleadoID = dataReader.GetGuid(1);
					// Department, minimum amount and the product and service percentages are
					// optional columns; each is assigned only when not DBNull, so a null column
					// leaves the property at whatever value a new EmpleadoComisionRow holds.
					if (!dataReader.IsDBNull(2))
					tmp.DepartamentoID = dataReader.GetInt32(2);
					if (!dataReader.IsDBNull(3))
					tmp.ImporteMinimo = dataReader.GetDecimal(3);
					if (!dataReader.IsDBNull(4))
					tmp.PorcProducto = dataReader.GetDouble(4);
					if (!dataReader.IsDBNull(5))
					tmp.PorcServicio = dataReader.GetDouble(5);
					lista.Add(tmp);
				}
			}
			return lista;
		}

		/// <summary>
		/// Returns one employee's schedule slots, and a null ID gives an empty list for the same
		/// reason as in the commission query.
		/// </summary>
		public static List<EmpleadoHorarioRow> GetEmpleadoHorarioByEmpleado(Guid? empleadoID)
		{
			List<EmpleadoHorarioRow> lista = new List<EmpleadoHorarioRow>();
			// The ORDER BY groups the slots by day and then by start time, so callers receive each
			// day's slots in chronological order without sorting them again.
			System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand("SELECT empleadoHorarioID, empleadoID, dia, horaInicio, horaFin FROM EmpleadoHorario WHERE empleadoID = @empleadoid ORDER BY dia asc, horaInicio asc");

			Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoid", DbType.Guid, (empleadoID == null) ? DBNull.Value : (object)(Guid)empleadoID);
			using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
			{
				while (dataReader.Read())
				{
					EmpleadoHorarioRow tmp = new EmpleadoHorarioRow();
					tmp.EmpleadoHorarioID = dataReader.GetInt32(0);
					// This check tolerates a null empleadoID even though the WHERE clause filters
					// on it; dia, horaInicio and horaFin are read without checks and must be
					// non-null.
					if (!dataReader.IsDBNull(1))
					tmp.EmpleadoID = dataReader.GetGuid(1);
					tmp.Dia = dataReader.GetInt32(2);
					tmp.HoraInicio = dataReader.GetDateTime(3);
					tmp.HoraFin = dataReader.GetDateTime(4);
					lista.Add(tmp);
				}
			}
			return lista;
		}

        /// <summary>
        /// Lists products whose stock is at or below their minimum, either for one supplier or,
        /// with null or Guid.Empty, for every supplier.
        /// </summary>
        public static List<AlarmaProducto> GetAlarmasProducto(Guid? proveedorID)
        {
            List<AlarmaProducto> lista = new List<AlarmaProducto>();

            // The Nullable Equals call is true only when a value is present and equals Guid.Empty,
            // so Guid.Empty is treated the same as null and later becomes DBNull, which means no
            // supplier filter.
            if (proveedorID.Equals(Guid.Empty))
                proveedorID = null;

            // The inner join on ProveedorProducto yields one row per product and supplier pair.
            // When no supplier is given, a product sold by two suppliers therefore appears twice.
            // Category and class use outer joins, so products without them still qualify and
            // return NULL names. Example: Stock 2 with StockMinimo 5 is listed, and Stock 6 is
            // not.
            System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT Producto.ProductoID, Producto.Nombre, Departamento.Nombre AS NombreDepartamento, Categoria.Nombre AS NombreCategoria, Clase.Nombre AS NombreClase, Producto.Stock, Producto.StockMinimo, Producto.StockMaximo 
                    FROM Producto 
                    INNER JOIN ProveedorProducto ON ProveedorProducto.productoID = Producto.ProductoID 
                    INNER JOIN Departamento ON Departamento.DepartamentoID = Producto.DepartamentoID 
                    LEFT OUTER JOIN Categoria ON Categoria.CategoriaID = Producto.CategoriaID 
                    LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID 
                    WHERE  Producto.Stock <= Producto.StockMinimo AND ProveedorProducto.ProveedorID = COALESCE(@proveedorID, ProveedorProducto.ProveedorID) ORDER BY ProductoID");

            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, (proveedorID == null) ? DBNull.Value : (object)(Guid)proveedorID);         
            using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while(dataReader.Read())
                {
                    AlarmaProducto tmp = new AlarmaProducto();
                    // ProductoID is read as Int64, unlike the Int32 keys elsewhere in this class,
                    // so the column type must stay bigint.
                    tmp.ProductoID = dataReader.GetInt64(0);
                    tmp.Nombre = dataReader.GetString(1);
                    tmp.NombreDepartamento = dataReader.GetString(2);
                    // Category, class and the three stock figures are set explicitly to null on
                    // DBNull, so each alert carries a definite value for every field.
                    if (!dataReader.IsDBNull(3))
                        tmp.NombreCategoria = dataReader.GetString(3);
                    else
                        tmp.NombreCategoria = null;

                    if (!dataReader.IsDBNull(4))
                        tmp.NombreClase = dataReader.GetString(4);
                    else
                        tmp.NombreClase = null;

                    if (!dataReader.IsDBNull(5))
                        tmp.Stock = dataReader.GetDouble(5);
                    else
                        tmp.Stock = null;

                    if (!dataReader.IsDBNull(6))
                        tmp.StockMinimo = dataReader.GetDouble(6);
                    else
                        tmp.StockMinimo = null;

                    if (!dataReader.IsDBNull(7))
                        tmp.StockMaximo = dataReader.GetDouble(7);
                    else
                        tmp.StockMaximo = null;

                    lista.Add(tmp);
                }
            }
            return lista;
        }

        /// <summary>
        /// Searches clients that are not deleted, matching each text argument as a LIKE pattern
        /// against its column and sorting by surname and then first name. Callers supply the
        /// wildcards; for example '%' leaves a field unfiltered and 'Gar%' matches surnames
        /// starting with Gar.
        /// </summary>
        public static List<ClienteSearchResult> SearchCliente(string nombre, string apellidos, string nif, string telefonoFijo, string telefonoMovil, string codigo, string puntuacion, int procedencia, bool? activos, int? page, int? itemCount)
        {
            List<ClienteSearchResult> lista = new List<ClienteSearchResult>();
            // codigo and puntuacion are converted to text and null-coalesced to an empty string,
            // so clients without a code or score still match a '%' pattern. The last condition
            // matches everything when @procedencia is null, including clients with no origin, and
            // otherwise matches only that origin ID.
            System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                            clienteID,
                            nombre,
                            apellidos,
                            telefonoFijo,
                            telefonoMovil,
                            nif, 
                            COALESCE(CONVERT(nvarchar(30), codigo), '') AS Codigo, 
                            puntuacion
                    FROM Cliente 
                    WHERE 
                        Cliente.nombre LIKE @nombre 
                        AND 
                        Cliente.apellidos LIKE @apellidos 
                        AND 
                        Cliente.nif LIKE @nif 
                        AND 
                        Cliente.telefonoFijo LIKE @telefonoFijo 
                        AND 
                        Cliente.telefonoMovil LIKE @telefonoMovil 
                        AND
                        COALESCE(CONVERT(nvarchar(30),Cliente.codigo), '') LIKE @codigo 
                        AND
                        COALESCE(CONVERT(nvarchar(100),Cliente.puntuacion), '') LIKE @puntuacion 
                        AND 
                        Cliente.activo = COALESCE(@activos,Cliente.activo) 
                        AND 
                        Cliente.eliminado = 0     
                        AND
                        (Cliente.clienteProcedenciaID = COALESCE(@procedencia, Cliente.clienteProcedenciaID) OR (@procedencia IS NULL AND Cliente.clienteProcedenciaID IS NULL))
                    ORDER BY Cliente.apellidos asc, Cliente.nombre asc");

            // A null text argument becomes DBNull, and because LIKE NULL is never true, passing
            // null for any of these seven fields returns no rows.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@nombre", DbType.String, (nombre == null) ? DBNull.Value : (object)nombre);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@apellidos", DbType.String, (apellidos == null) ? DBNull.Value : (object)apellidos);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@nif", DbType.String, (nif == null) ? DBNull.Value : (object)nif);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@telefonoFijo", DbType.String, (telefonoFijo == null) ? DBNull.Value : (object)telefonoFijo);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@telefonoMovil", DbType.String, (telefonoMovil == null) ? DBNull.Value : (object)telefonoMovil);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@codigo", DbType.String, (codigo == null) ? DBNull.Value : (object)codigo);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@puntuacion", DbType.String, (puntuacion == null) ? DBNull.Value : (object)puntuacion);
            // A null value for activos lets COALESCE compare Cliente.activo with itself, which
            // returns both active and inactive clients; true or false restricts the search to one
            // of the two.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@activos", DbType.Boolean, activos == null ? DBNull.Value : (object)activos.Value);            
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@page", DbType.Int32, page == null ? DBNull.Value : (object)page.Value);
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@itemCount", DbType.Int32, itemCount == null ? DBNull.Value : (object)itemCount.Value);
            // Zero or a negative origin means no origin filter. Example: 0 sends DBNull and every
            // origin matches, while 3 keeps only clients with clienteProcedenciaID 3.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@procedencia", DbType.Int32, procedencia <= 0 ? DBNull.Value : (object)procedencia);

            using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while(dataReader.Read())
                {
                    // Columns 1–6 are read as non-null strings, and Codigo is always safe to read
                    // because the SQL coalesces it to an empty string; only puntuacion is nullable
                    // here.
                    ClienteSearchResult row = new ClienteSearchResult()
                    {
                        ClienteID = dataReader.GetGuid(0),
                        Nombre = dataReader.GetString(1),
                        Apellidos = dataReader.GetString(2),
                        TelefonoFijo = dataReader.GetString(3),
                        TelefonoMovil = dataReader.GetString(4),
                        Nif = dataReader.GetString(5),
                        Codigo = dataReader.GetString(6),
                        Puntuacion = dataReader.IsDBNull(7) ? (int?)null : dataReader.GetInt32(7)
                    };
                    lista.Add(row);
                }
            }
            return lista;
        }

        /// <summary>
        /// Quick search by one term over NIF, both phones, full name and code, limited to active,
        /// non-deleted clients. A maxItems of zero or less returns every match.
        /// </summary>
        public static List<ClienteFotoSearchResult> SearchClienteByTerm(string term, int maxItems)
        {
            List<ClienteFotoSearchResult> lista = new List<ClienteFotoSearchResult>();

            // The {0} slot receives "TOP (n)" only when maxItems is positive. Example: 20 yields
            // SELECT TOP (20), while 0 leaves the slot empty. Because maxItems is an int, only
            // digits reach the SQL text. Code is compared with the bare term, so it matches only
            // the whole code, while the other fields match the term anywhere in the value. The
            // full name is matched as nombre plus a space plus apellidos, so "Ana Ruiz" can match
            // across both columns. Two fixed client IDs are always excluded from the results.
            System.Data.Common.DbCommand dbCommand = Biz.Data.DatabaseObj.Current.GetSqlStringCommand(string.Format(@"SELECT {0}
	                    Cliente.clienteID, 
	                    nombre, apellidos, 
	                    telefonoFijo, telefonoMovil, 
	                    nif, sexo
                    FROM 
	                    Cliente
                    WHERE   (
                                Cliente.nif LIKE '%' + @term + '%'
                                OR 
                                Cliente.telefonoFijo LIKE '%' + @term + '%'
                                OR 
                                Cliente.telefonoMovil LIKE '%' + @term + '%'
                                OR
                                COALESCE(CONVERT(nvarchar(30),Cliente.codigo), '') LIKE @term 
                                OR
                                (Cliente.nombre + ' ' + Cliente.apellidos) LIKE '%' + @term + '%'
                            )
                            AND Cliente.activo = 1 AND Cliente.eliminado = 0 AND
							Cliente.clienteID <> '04addd47-af00-4edb-859e-fea1de2d7d4e' AND
							Cliente.clienteID <> 'a98db5e6-a531-4974-92a5-f302bee04553'
                    ORDER BY Cliente.apellidos asc, Cliente.nombre asc", maxItems > 0 ? string.Format("TOP ({0})", maxItems) : string.Empty));

            // A null term becomes DBNull, which turns every '%' + @term + '%' pattern into NULL,
            // so the search returns an empty list.
            Biz.Data.DatabaseObj.Current.AddInParameter(dbCommand, "@term", DbType.String, (term == null) ? DBNull.Value : (object)term);

            using (System.Data.IDataReader dataReader = Biz.Data.DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // sexo is the only nullable column read here, and it maps to a nullable bool;
                    // the other text columns must be non-null or GetString throws.
                    ClienteFotoSearchResult row = new ClienteFotoSearchResult()
                    {
                        ClienteID = dataReader.GetGuid(0),
                        Nombre = dataReader.GetString(1),
                        Apellidos = dataReader.GetString(2),
                        TelefonoFijo = dataReader.GetString(3),
                        TelefonoMovil = dataReader.GetString(4),
                        Nif = dataReader.GetString(5),
                        Sexo = dataReader.IsDBNull(6) ? (bool?)null : dataReader.GetBoolean(6)                        
                    };
     
                    lista.Add(row);
                }
            }
            return lista;
        }
    }
}
