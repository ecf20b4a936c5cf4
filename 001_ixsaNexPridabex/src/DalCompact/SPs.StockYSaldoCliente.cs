/*
 * Runs fixed SQL queries against the shop database through DatabaseObj.Current and turns each
 * result row into an entity object, for stock reports and for customer balance and loyalty-points
 * history. Every list method follows the same path: build a text command, bind typed parameters,
 * read rows with a forward-only reader inside a using block, and map columns by ordinal position
 * into a new list. The scalar helpers run a single aggregate and turn a database NULL into false
 * or zero. The methods share no state beyond DatabaseObj.Current and need no call order, so each
 * can be used on its own.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
namespace ixsaNex.Pridabex.DalCompact
{
    internal sealed partial class SPs
    {
         /// <summary>
         /// Builds the reorder list of active, undeleted products whose stock has fallen to or
         /// below their minimum. The stockMinimo &gt; 0 test leaves out products with no minimum
         /// set: stock 0 with minimum 0 is not listed, while stock 3 with minimum 5 is. A product
         /// with NULL stock or minimum fails the comparison and is also left out. The left joins
         /// keep products whose department, category or class row is missing, and give NULL names
         /// for them.
         /// </summary>
         public static List<StockProducto> GetStockMinProducto()
        {
            List<StockProducto> result = new List<StockProducto>();

            // The reader mapping below uses column ordinals, so the order of this SELECT list must
            // stay in step with the indices 0 to 11.
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                        SELECT 
                            Producto.productoID,Producto.nombre as nombreProducto,Producto.stock,Producto.stockMinimo,Producto.stockMaximo,Producto.coste,Producto.departamentoID,Departamento.nombre as nombreDepartamento,Producto.categoriaID,Categoria.nombre as nombreCategoria,Producto.claseID,Clase.nombre as nombreClase 
                        FROM        
                            Producto 
                        LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID 
                        LEFT OUTER JOIN	Categoria ON Categoria.categoriaID = Producto.categoriaID 
                        LEFT OUTER JOIN	Clase ON Clase.claseID = Producto.claseID 
                        WHERE 
                            Producto.activo = 1 AND	Producto.eliminado = 0 AND Producto.stock <= Producto.stockMinimo AND Producto.stockMinimo > 0
                        ORDER BY 
                            Producto.productoID, Departamento.nombre,Categoria.nombre,Clase.nombre");

            // The using block closes the reader even when a row fails to map and an exception
            // leaves the loop.
            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    // DepartamentoID and NombreProducto are read without a DBNull check, so a NULL
                    // in either column makes the getter throw and ends the whole call. The other
                    // columns are nullable and map NULL to null.
                    StockProducto stockproducto = new StockProducto()
                    {
                        ProductoID = tmp.GetInt64(0),
                        NombreProducto = tmp.GetString(1),
                        Stock = (tmp.IsDBNull(2) == false) ? (double?)tmp.GetDouble(2) : null,
                        StockMinimo = (tmp.IsDBNull(3) == false) ? (double?)tmp.GetDouble(3) : null,
                        StockMaximo = (tmp.IsDBNull(4) == false) ? (double?)tmp.GetDouble(4) : null,
                        Coste = (tmp.IsDBNull(5) == false) ? (decimal?)tmp.GetDecimal(5) : null,

                        DepartamentoID = tmp.GetInt32(6),
                        NombreDepartamento = (tmp.IsDBNull(7) == false) ? tmp.GetString(7) : null,

                        CategoriaID = (tmp.IsDBNull(8) == false) ? (int?)tmp.GetInt32(8) : null,
                        NombreCategoria = (tmp.IsDBNull(9) == false) ? tmp.GetString(9) : null,

                        ClaseID = (tmp.IsDBNull(10) == false) ? (int?)tmp.GetInt32(10) : null,
                        NombreClase = (tmp.IsDBNull(11) == false) ? tmp.GetString(11) : null
                    };
                    result.Add(stockproducto);
                }
            }
            return result;
        }

        /// <summary>
        /// Lists active, undeleted products together with the name of each supplier linked through
        /// ProveedorProducto, ordered by supplier name and then by product name. A product linked
        /// to several suppliers appears once per supplier. The WHERE clause also keeps only rows
        /// with no linked supplier or whose linked supplier is not marked deleted.
        /// </summary>
        public static List<StockProductoProveedor> GetStockProductoProveedor()
        {
            List<StockProductoProveedor> result = new List<StockProductoProveedor>();

            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                        SELECT 
	                        Proveedor.nombre as nombreProveedor,
                            Producto.productoID,
	                        Producto.nombre as nombreProducto,
	                        Producto.stock,
	                        Producto.stockMinimo,
	                        Producto.stockMaximo,
                            Producto.coste,
	                        Producto.departamentoID,
	                        Departamento.nombre as nombreDepartamento,
	                        Producto.categoriaID,
	                        Categoria.nombre as nombreCategoria,
	                        Producto.claseID,
	                        Clase.nombre as nombreClase 
                        FROM        
                            Producto LEFT OUTER JOIN 
                            Departamento ON Departamento.departamentoID = Producto.departamentoID LEFT OUTER JOIN	
                            Categoria ON Categoria.categoriaID = Producto.categoriaID LEFT OUTER JOIN	
                            Clase ON Clase.claseID = Producto.claseID LEFT OUTER JOIN
	                        ProveedorProducto ON ProveedorProducto.productoID = Producto.productoID LEFT OUTER JOIN
	                        Proveedor ON Proveedor.ProveedorID = ProveedorProducto.ProveedorID
                        WHERE 
                            Producto.activo = 1 AND
	                        Producto.eliminado = 0 AND
                            (Proveedor.ProveedorID IS NULL OR Proveedor.eliminado = 0)
                        ORDER BY 
	                        COALESCE(Proveedor.nombre, 'zzz'),
                            Producto.nombre");

            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    // Column 0 is the supplier name, so every later ordinal is one higher than in
                    // GetStockMinProducto. A NULL supplier name becomes an empty string rather
                    // than null.
                    StockProductoProveedor stockproducto = new StockProductoProveedor()
                    {
                        NombreProveedor = (tmp.IsDBNull(0) == false) ? tmp.GetString(0) : String.Empty,
                        ProductoID = tmp.GetInt64(1),
                        NombreProducto = tmp.GetString(2),
                        Stock = (tmp.IsDBNull(3) == false) ? (double?)tmp.GetDouble(3) : null,
                        StockMinimo = (tmp.IsDBNull(4) == false) ? (double?)tmp.GetDouble(4) : null,
                        StockMaximo = (tmp.IsDBNull(5) == false) ? (double?)tmp.GetDouble(5) : null,
                        Coste = (tmp.IsDBNull(6) == false) ? (decimal?)tmp.GetDecimal(6) : null,

                        DepartamentoID = tmp.GetInt32(7),
                        NombreDepartamento = (tmp.IsDBNull(8) == false) ? tmp.GetString(8) : null,

                        CategoriaID = (tmp.IsDBNull(9) == false) ? (int?)tmp.GetInt32(9) : null,
                        NombreCategoria = (tmp.IsDBNull(10) == false) ? tmp.GetString(10) : null,

                        ClaseID = (tmp.IsDBNull(11) == false) ? (int?)tmp.GetInt32(11) : null,
                        NombreClase = (tmp.IsDBNull(12) == false) ? tmp.GetString(12) : null
                    };
                    result.Add(stockproducto);
                }
            }
            return result;
        }

        /// <summary>
        /// Lists products that are switched off (activo = 0) but not deleted, ordered by ID. Only
        /// the six Producto columns are read, so the department, category and class members of each
        /// StockProducto stay at their defaults.
        /// </summary>
        public static List<StockProducto> GetStockProductoInactivo()
        {
            List<StockProducto> result = new List<StockProducto>();

            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Producto.productoID,Producto.nombre as nombreProducto,Producto.stock,Producto.stockMinimo,Producto.stockMaximo, Producto.coste 
                    FROM Producto 
                    WHERE Producto.activo = 0 AND Producto.eliminado = 0
                    ORDER BY Producto.productoID");

            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    StockProducto stockproducto = new StockProducto();
                    stockproducto.ProductoID = tmp.GetInt64(0);
                    stockproducto.NombreProducto = tmp.GetString(1);

                    // Each nullable stock and cost column becomes null when the database value is
                    // NULL, the same mapping GetStockMinProducto uses.
                    if (tmp.IsDBNull(2) == false)
                        stockproducto.Stock = tmp.GetDouble(2);
                    else
                        stockproducto.Stock = null;

                    if (tmp.IsDBNull(3) == false)
                        stockproducto.StockMinimo = tmp.GetDouble(3);
                    else
                        stockproducto.StockMinimo = null;

                    if (tmp.IsDBNull(4) == false)
                        stockproducto.StockMaximo = tmp.GetDouble(4);
                    else
                        stockproducto.StockMaximo = null;

                    if (tmp.IsDBNull(5) == false)
                        stockproducto.Coste = tmp.GetDecimal(5);
                    else
                        stockproducto.Coste = null;
                    result.Add(stockproducto);
                }
            }
            return result;
        }

        #region Saldo Cliente
        /// <summary>
        /// Counts the customer's balance movements and reports whether there is at least one.
        /// COUNT(*) yields zero rather than NULL when no rows match, so an unknown customer gives
        /// false.
        /// </summary>
        public static bool ClienteSaldoMovimiento_HasMovements(Guid clienteID)
        {
            var cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT COUNT(*) FROM ClienteSaldoMovimiento WHERE clienteID = @clienteid");
            DatabaseObj.Current.AddInParameter(cmd, "@clienteid", DbType.Guid, clienteID);

            var result = DatabaseObj.Current.ExecuteScalar(cmd);

            return ((result != System.DBNull.Value) && (((int)result) > 0));
        }

        /// <summary>
        /// Returns the sum of importe over this customer's movements whose ID is strictly greater
        /// than movID, so movement movID itself is not included. For example, movements 5 (+10) and
        /// 6 (-3) with movID 4 give 7. With movID 6 no row matches, SUM yields NULL, and the method
        /// returns 0.
        /// </summary>
        public static decimal ClienteSaldo_SumFromMov(int movID, Guid clienteID)
        {
            var cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT SUM(importe) FROM ClienteSaldoMovimiento WHERE clienteSaldoMovimientoID > @clienteSaldoMovimientoID AND clienteID = @clienteid");
            DatabaseObj.Current.AddInParameter(cmd, "@clienteSaldoMovimientoID", DbType.Int32, movID);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteid", DbType.Guid, clienteID);

            var result = DatabaseObj.Current.ExecuteScalar(cmd);

            if (result != System.DBNull.Value)
                return (decimal)result;

            return 0;
        }

        /// <summary>
        /// Returns a customer's balance movements from a start time onwards, oldest first, each
        /// with its payment ID and a ticket ID. The query uses plain equality and &gt;=, so a null
        /// clienteID or fechaInicial is bound as NULL. No row then matches, and the list is empty.
        /// </summary>
        public static List<ClienteSaldoHistory> GetClienteSaldoMovimiento(Guid? clienteID, DateTime? fechaInicial)
        {
            // The start is moved one hour earlier before binding. A start of 10:00 is queried as
            // 09:00, so movements in the hour before are returned as well.
            if (fechaInicial.HasValue)
                fechaInicial = fechaInicial.Value.AddHours(-1);

            List<ClienteSaldoHistory> result = new List<ClienteSaldoHistory>();
            // When the movement has no ticketID, the left join to ticket supplies one: a ticket of
            // the same customer whose time is from zero to two seconds after the movement, for
            // example a movement at 12:00:05 and a ticket at 12:00:06. A movement with several
            // payments, or with several tickets in that window, comes back once per match. A
            // caller can therefore see the same movement ID more than once.
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"
                        SELECT 
                            csm.clienteSaldoMovimientoID,
                            csmp.clienteSaldoMovimientoPago,
                            csm.clienteID,
                            csm.fechaHora,
                            csm.importe,
                            csm.concepto,
                            CASE WHEN csm.ticketID IS NULL 
		                        THEN t.ticketID 
		                        ELSE csm.ticketID 
	                        END ticketID
                        FROM 
                            clienteSaldoMovimiento csm   left outer join clientesaldomovimientopago csmp ON csm.clienteSaldoMovimientoID = csmp.clienteSaldoMovimientoID
                            left outer join ticket t on (t.clienteID = csm.clienteID AND csm.fechaHora BETWEEN DATEADD(second, -2, t.fechaHora) AND t.fechaHora)
                        WHERE 
	                        csm.clienteID = @clienteID and 
	                        csm.fechaHora >= @fechaInicial 
                        ORDER BY fechaHora");
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, (clienteID.HasValue == false ? DBNull.Value : (object)clienteID.Value));
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue == false ? DBNull.Value : (object)fechaInicial.Value));
            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    // A missing payment or ticket is mapped to 0, not null, so callers read 0 as
                    // none. A NULL concepto becomes an empty string.
                    ClienteSaldoHistory clientesaldomovimiento = new ClienteSaldoHistory
                    {
                        ClienteSaldoMovimientoID = tmp.GetInt32(0),
                        ClienteSaldoMovimientoPago = tmp.IsDBNull(1) ? 0 : (int?)tmp.GetInt32(1),
                        ClienteID = tmp.GetGuid(2),
                        FechaHora = tmp.GetDateTime(3),
                        Importe = tmp.GetDecimal(4),
                        Concepto = tmp.IsDBNull(5) ? String.Empty : tmp.GetString(5),
                        TicketID = tmp.IsDBNull(6) ? 0 : tmp.GetInt32(6)
                    };
                    result.Add(clientesaldomovimiento);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns every balance movement tied to one ticket. The query has no ORDER BY, so the
        /// rows come in no set order.
        /// </summary>
        public static List<ClienteSaldoMovimientoRow> GetClienteSaldoMovimientoByTicketID(int ticketID)
        {
            List<ClienteSaldoMovimientoRow> result = new List<ClienteSaldoMovimientoRow>();
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
	                                                                csm.clienteSaldoMovimientoID,
                                                                    csm.clienteID,
	                                                                csm.fechaHora,
	                                                                csm.importe,
                                                                    csm.concepto,
                                                                    csm.ticketid
                                                                FROM 
                                                                    clienteSaldoMovimiento csm
                                                                WHERE 
	                                                                csm.ticketID = @ticketID
                                                                ");
            DatabaseObj.Current.AddInParameter(cmd, "@ticketid", DbType.Int32, ticketID);

            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    // TicketID is read without a DBNull check. The WHERE clause only lets through
                    // rows whose ticketID equals the argument, so that column is never NULL here.
                    ClienteSaldoMovimientoRow clientesaldomovimiento = new ClienteSaldoMovimientoRow
                    {
                        ClienteSaldoMovimientoID = tmp.GetInt32(0),
                        ClienteID = tmp.GetGuid(1),
                        FechaHora = tmp.GetDateTime(2),
                        Importe = tmp.GetDecimal(3),
                        Concepto = tmp.IsDBNull(4) ? String.Empty : tmp.GetString(4),
                        TicketID = tmp.GetInt32(5)
                    };
                    result.Add(clientesaldomovimiento);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the payment lines of one balance movement, each with its payment type, the
        /// amount paid and the change given. An unknown movement ID gives an empty list.
        /// </summary>
        public static List<ClienteSaldoMovimientoPagoRow> GetClienteSaldoMovimientoPagoBySaldoMovimiento(int saldoMovimientoID)
        {
            List<ClienteSaldoMovimientoPagoRow> result = new List<ClienteSaldoMovimientoPagoRow>();
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                            clienteSaldoMovimientoPago, 
	                        clienteSaldoMovimientoID,
                            pagoTipoID, 
                            importe,
	                        cambio
                        FROM 
	                        ClienteSaldoMovimientoPago
                        WHERE 
                            clienteSaldoMovimientoID = @clienteSaldoMovimientoID");
            DatabaseObj.Current.AddInParameter(cmd, "@clienteSaldoMovimientoID", System.Data.DbType.Int32, saldoMovimientoID);

            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    // The first column, clienteSaldoMovimientoPago, holds the payment row's own
                    // ID. Importe and cambio are read without NULL checks, so both columns must
                    // hold values.
                    ClienteSaldoMovimientoPagoRow clientesaldomovimientopago = new ClienteSaldoMovimientoPagoRow
                    {
                        ClienteSaldoMovimientoPagoID = tmp.GetInt32(0),
                        ClienteSaldoMovimientoID = tmp.GetInt32(1),
                        PagoTipoID = tmp.GetInt32(2),
                        Importe = tmp.GetDecimal(3),
                        Cambio = tmp.GetDecimal(4)
                    };
                    result.Add(clientesaldomovimientopago);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the payment lines of all movements whose time falls in a range; the inner join
        /// drops movements that have no payment. BETWEEN includes both ends. A missing end becomes
        /// DateTime.Now at the moment of the call, so a start of midnight with no end covers
        /// everything up to now.
        /// </summary>
        public static List<ClienteSaldoMovimientoPagoRow> GetClienteSaldoMovimientoByFecha(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal.HasValue == false)
                fechaFinal = DateTime.Now;

            List<ClienteSaldoMovimientoPagoRow> result = new List<ClienteSaldoMovimientoPagoRow>();
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                            CSMP.clienteSaldoMovimientoPago, 
	                        CSMP.clienteSaldoMovimientoID,
                            CSMP.pagoTipoID, 
                            CSMP.importe,
	                        CSMP.cambio
                        FROM 
                            ClienteSaldoMovimiento CSM INNER JOIN
	                        ClienteSaldoMovimientoPago CSMP ON CSM.clienteSaldoMovimientoID = CSMP.clienteSaldoMovimientoID
                        WHERE 
                            CSM.fechaHora BETWEEN @fechaInicial AND @fechaFinal ");
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal.Value);

            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    ClienteSaldoMovimientoPagoRow clientesaldomovimientopago = new ClienteSaldoMovimientoPagoRow
                    {
                        ClienteSaldoMovimientoPagoID = tmp.GetInt32(0),
                        ClienteSaldoMovimientoID = tmp.GetInt32(1),
                        PagoTipoID = tmp.GetInt32(2),
                        Importe = tmp.GetDecimal(3),
                        Cambio = tmp.GetDecimal(4)
                    };
                    result.Add(clientesaldomovimientopago);
                }
            }
            return result;
        }
        #endregion

        #region Historico Puntos
        /// <summary>
        /// Works the same way as ClienteSaldoMovimiento_HasMovements, but over loyalty-points
        /// movements: COUNT(*) gives zero for an unknown customer, so the result is false.
        /// </summary>
        public static bool ClientePuntosMovimiento_HasMovements(Guid clienteID)
        {
            var cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT COUNT(*) FROM clientePuntosMovimiento WHERE clienteID = @clienteid");
            DatabaseObj.Current.AddInParameter(cmd, "@clienteid", DbType.Guid, clienteID);

            var result = DatabaseObj.Current.ExecuteScalar(cmd);

            return ((result != System.DBNull.Value) && (((int)result) > 0));
        }

        /// <summary>
        /// Returns points movements newest first, with the balance after each one. Acumulado is
        /// worked back from the customer's current total in cliente.puntos by subtracting every
        /// later movement of the same customer. With 100 current points and later movements of +20
        /// and -5, a movement's total is 100 - 15 = 85. The newest movement has no later rows, so
        /// its total is the current 100. Movements with the same fechaHora are not subtracted from
        /// one another, so they show the same total.
        /// </summary>
        public static List<ClientePuntosHistory> GetClientePuntos(Guid? clienteID, DateTime? fechaInicial)
        {
            List<ClientePuntosHistory> result = new List<ClientePuntosHistory>();
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                        M1.clientePuntosMovimientoID,
                        M1.fechaHora, 
	                    M1.puntos,
	                    COALESCE(C.puntos, 0) - SUM(COALESCE(M2.puntos, 0))as Acumulado,
                        M1.isPuntosCaducados,
                        M1.FechaCaducado
                    FROM 
                        clientePuntosMovimiento M1 INNER JOIN
	                    cliente C ON (M1.clienteID = C.clienteID) LEFT OUTER JOIN
	                    clientePuntosMovimiento M2 ON (M1.fechaHora < M2.fechaHora and M1.clienteID = M2.clienteID) 
                    WHERE 
                        M1.clienteID = COALESCE(@clienteID, M1.clienteID) and 
                        M1.fechaHora >= COALESCE(@fechaInicial, M1.fechaHora)
                    GROUP BY M1.clientePuntosMovimientoID, M1.fechaHora, M1.puntos, C.puntos, M1.isPuntosCaducados, M1.FechaCaducado
                    ORDER BY M1.fechaHora DESC");
            // Unlike the balance query, a null argument here is absorbed by COALESCE. A null
            // clienteID returns movements of all customers, and a null fechaInicial sets no lower
            // time limit.
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, (clienteID.HasValue == false ? DBNull.Value : (object)clienteID.Value));
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue == false ? DBNull.Value : (object)fechaInicial.Value));
            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    // isPuntosCaducados is read without a NULL check, so that column must always
                    // hold a value. FechaCaducado may be NULL and maps to null.
                    ClientePuntosHistory clientepuntos = new ClientePuntosHistory
                    {
                        ClientePuntosMovimientoID = tmp.GetInt32(0),
                        FechaHora = tmp.GetDateTime(1),
                        Puntos = tmp.GetDouble(2),
                        PuntosAcumulados = tmp.GetDouble(3),
                        IsPuntosCaducados = tmp.GetBoolean(4),
                        FechaCaducado = tmp.IsDBNull(5) ? (DateTime?)null : tmp.GetDateTime(5)
                    };
                    result.Add(clientepuntos);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the newest top points movements of one customer, with the same running total as
        /// GetClientePuntos. TOP is applied after ORDER BY fechaHora DESC, so top 3 yields the
        /// three latest movements. Each total is still computed against all later movements, not
        /// only those returned. A null clienteID matches nothing here, because this query has no
        /// COALESCE.
        /// </summary>
        public static List<ClientePuntosHistory> GetLastClientePuntos(Guid? clienteID, int top)
        {
            List<ClientePuntosHistory> result = new List<ClientePuntosHistory>();
            var cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT TOP(@top)
                        M1.clientePuntosMovimientoID,
                        M1.fechaHora, 
	                    M1.puntos,
	                    COALESCE(C.puntos, 0) - SUM(COALESCE(M2.puntos, 0))as Acumulado,
                        M1.isPuntosCaducados,
                        M1.FechaCaducado
                    FROM 
                        clientePuntosMovimiento M1 INNER JOIN
	                    cliente C ON (M1.clienteID = C.clienteID) LEFT OUTER JOIN
	                    clientePuntosMovimiento M2 ON (M1.fechaHora < M2.fechaHora and M1.clienteID = M2.clienteID) 
                    WHERE 
                        M1.clienteID = @clienteID 
                    GROUP BY M1.clientePuntosMovimientoID, M1.fechaHora, M1.puntos, C.puntos, M1.isPuntosCaducados, M1.FechaCaducado
                    ORDER BY M1.fechaHora DESC");
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, (clienteID.HasValue == false ? DBNull.Value : (object)clienteID.Value));
            // The row limit is bound as a parameter inside TOP(@top), so its value is set per call
            // rather than written into the SQL text.
            DatabaseObj.Current.AddInParameter(cmd, "@top", DbType.Int32, top);
            using (var tmp = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (tmp.Read())
                {
                    ClientePuntosHistory clientepuntos = new ClientePuntosHistory
                    {
                        ClientePuntosMovimientoID = tmp.GetInt32(0),
                        FechaHora = tmp.GetDateTime(1),
                        Puntos = tmp.GetDouble(2),
                        PuntosAcumulados = tmp.GetDouble(3),
                        IsPuntosCaducados = tmp.GetBoolean(4),
                        FechaCaducado = tmp.IsDBNull(5) ? (DateTime?)null : tmp.GetDateTime(5)
                    };
                    result.Add(clientepuntos);
                }
            }
            return result;
        }
        #endregion


    }
}
