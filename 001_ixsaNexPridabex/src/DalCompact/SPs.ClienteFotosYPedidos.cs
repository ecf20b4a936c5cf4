/*
 * Static data-access helpers that run parameterized SQL through the shared DatabaseObj.Current
 * database object and turn each result row into a row entity from the Entities namespace. Every
 * query method follows the same path: build a text command, bind typed parameters, stream rows
 * with a data reader inside a using block, copy columns by ordinal into a new row object, and
 * return the filled list, a single row or an out value. Methods keep no state between calls and
 * need no call order. The only write is the referral reset, and the only scalar is the
 * highest-code lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Sealed class with only static members. Each method opens its own reader and closes it before
    /// returning, so callers get fully materialized lists and no open cursor.
    /// </summary>
    sealed partial class SPs
    {
        #region Cliente

        /// <summary>
        /// Returns every photo of one client, newest first. Returns an empty list when nothing
        /// matches.
        /// </summary>
        public static List<ClienteFotoRow> GetClienteFotos(Guid? clienteID)
        {
            List<ClienteFotoRow> list = new List<ClienteFotoRow>();

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT clienteFotoID,foto,fecha FROM ClienteFoto WHERE clienteID = @clienteID ORDER BY fecha DESC");
            // A null clienteID is bound as DBNull. Since an SQL comparison with NULL is never
            // true, a null argument yields no rows.
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID == null ? DBNull.Value : (object)clienteID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    ClienteFotoRow item = new ClienteFotoRow();
                    // clienteFotoID and fecha are read without a null check, so these columns must
                    // hold values. Only foto is allowed to be NULL.
                    item.ClienteFotoID = reader.GetInt32(0);

                    if (!reader.IsDBNull(1))
                        item.Foto = (byte[])reader[1];
                    else
                        item.Foto = null;

                    item.Fecha = reader.GetDateTime(2);

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Same query as GetClienteFotos cut to the single newest row. Returns null rather than an
        /// empty row when the client has no photos or clienteID is null.
        /// </summary>
        public static ClienteFotoRow GetLastClienteFoto(Guid? clienteID)
        {
            ClienteFotoRow item = null;

            // TOP(1) with ORDER BY fecha DESC picks the latest photo. If two photos share the same
            // fecha, the query does not fix which one is returned.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT TOP(1) clienteFotoID,foto,fecha FROM ClienteFoto WHERE clienteID = @clienteID ORDER BY fecha DESC");
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID == null ? DBNull.Value : (object)clienteID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                // An if instead of a while: at most one row can come back, and item stays null
                // when there is none.
                if (reader.Read())
                {
                    item = new ClienteFotoRow();
                    item.ClienteFotoID = reader.GetInt32(0);

                    if (!reader.IsDBNull(1))
                        item.Foto = (byte[])reader[1];
                    else
                        item.Foto = null;

                    item.Fecha = reader.GetDateTime(2);
                }
            }

            return item;
        }

        /// <summary>
        /// Sets the client's RecomendadoPor column to NULL. The affected row count is not checked,
        /// so an unknown clienteID completes silently.
        /// </summary>
        public static void ResetClienteRecomendadoPor(Guid clienteID)
        {
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("UPDATE Cliente SET RecomendadoPor = NULL WHERE ClienteID = @clienteID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@clienteID", DbType.Guid, clienteID);

            DatabaseObj.Current.ExecuteNonQuery(dbCommand);
        }

        #endregion

        #region Pedido

        /// <summary>
        /// Lists the raw lines of one supplier order with no product data joined in. The result
        /// order is not fixed because the query has no ORDER BY.
        /// </summary>
        public static List<PedidoProveedorLineaRow> GetPedidoLineaByPedido(int pedidoID)
        {
            List<PedidoProveedorLineaRow> list = new List<PedidoProveedorLineaRow>();

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT pedidoProveedorLineaID, pedidoProveedorID,productoID,cantidad,coste,porcIva,porcRE,descuento,subTotal FROM PedidoProveedorLinea WHERE [pedidoProveedorID] = @pedidoID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoID", DbType.Int32, pedidoID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    PedidoProveedorLineaRow item = new PedidoProveedorLineaRow();

                    // Ordinals 0 to 8 follow the SELECT column order exactly. Adding or reordering
                    // a column in the text requires shifting these reads. Every column is read
                    // without a null check, so all must be non-null.
                    item.PedidoProveedorLineaID = reader.GetInt32(0);
                    item.PedidoProveedorID = reader.GetInt32(1);
                    item.ProductoID = reader.GetInt64(2);
                    // Here cantidad is read as an Int32, while the delivery-line methods below
                    // read their cantidad as a Double.
                    item.Cantidad = reader.GetInt32(3);
                    item.Coste = reader.GetDecimal(4);
                    item.PorcIva = reader.GetDouble(5);
                    item.PorcRE = reader.GetDouble(6);
                    item.Descuento = reader.GetDouble(7);
                    item.SubTotal = reader.GetDecimal(8);

                    list.Add(item);
                }
            }

            return list;
        }

        #endregion

        #region GererarFichero
        /// <summary>
        /// Lists one supplier's orders placed within the date range, with the estado code replaced
        /// by its text from PedidoProveedorEstado, oldest first.
        /// </summary>
        public static List<PedidoRealizadoHistoryRow> GetPedidoRealizadoByProveedorYFecha(Guid proveedorID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<PedidoRealizadoHistoryRow> list = new List<PedidoRealizadoHistoryRow>();

            // BETWEEN is inclusive at both ends and compares full date-times. A fechaFinal at
            // 00:00 therefore leaves out orders later that same day. The inner join drops any
            // order whose estado has no matching row in the state table.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT pedidoProveedorID AS pedidoID,fecha,total,PedidoProveedorEstado.estado FROM PedidoProveedor INNER JOIN PedidoProveedorEstado ON PedidoProveedor.estado = PedidoProveedorEstado.pedidoProveedorEstadoID WHERE proveedorID = @proveedorID AND\t(fecha BETWEEN @fechaInicial AND @FechaFinal) ORDER BY fecha");
            DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    PedidoRealizadoHistoryRow item = new PedidoRealizadoHistoryRow();

                    item.PedidoID = reader.GetInt32(0);
                    item.Fecha = reader.GetDateTime(1);
                    item.Total = reader.GetDecimal(2);
                    item.Estado = reader.GetString(3);

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Delivery counterpart of the previous method. It reads PedidoProveedorEntrada, adds the
        /// invoice number and takes the estado text from PedidoProveedorEntradaEstado.
        /// </summary>
        public static List<PedidoRecibidoHistoryRow> GetPedidoRecibidoByProveedorYFecha(Guid proveedorID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<PedidoRecibidoHistoryRow> list = new List<PedidoRecibidoHistoryRow>();

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT pedidoEntradaID AS pedidoID,fecha,numFactura,total,PedidoProveedorEntradaEstado.estado AS estado FROM PedidoProveedorEntrada INNER JOIN PedidoProveedorEntradaEstado ON PedidoProveedorEntrada.estado = PedidoProveedorEntradaEstado.pedidoProveedorEntradaEstadoID WHERE proveedorID = @proveedorID AND fecha BETWEEN @fechaInicial AND @FechaFinal ORDER BY fecha");
            DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    PedidoRecibidoHistoryRow item = new PedidoRecibidoHistoryRow();

                    item.PedidoID = reader.GetInt32(0);
                    item.Fecha = reader.GetDateTime(1);
                    // numFactura is read with GetString and no null check, so deliveries in the
                    // range must have an invoice number.
                    item.NumFactura = reader.GetString(2);
                    item.Total = reader.GetDecimal(3);
                    item.Estado = reader.GetString(4);

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Summarizes what was ordered from one supplier in the range. Each output row has a
        /// product name, the total quantity ordered, the last cost and the product's current cost.
        /// The result order is not fixed.
        /// </summary>
        public static List<ProductosPedidosHistoryRow> GetProductosPedidosByProveedorYFecha(Guid proveedorID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<ProductosPedidosHistoryRow> list = new List<ProductosPedidosHistoryRow>();

            // Subquery t keeps only order lines whose date is the product's latest order date in
            // the whole table. The NOT EXISTS check on PP2 filters by neither supplier nor date.
            // So a product appears only if its newest order anywhere is from this supplier and
            // inside the range. For that date, t takes MAX(coste). Example: lines for P on the 5th
            // at 10 (qty 3) and on the 20th at 12 and 11 (qty 4 and 2), with no later order, give
            // P, 9, 12, Producto.coste. The outer GROUP BY is on nombre, so same-named products
            // with equal costs merge.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
		                                                        Producto.nombre,
		                                                        SUM(COALESCE(PedidoProveedorLinea.cantidad, 0)) AS Cantidad,
		                                                        t.ultimoCoste AS ultimoCoste,
		                                                        Producto.coste AS CosteActual
                                                                FROM	
		                                                        PedidoProveedor 
		                                                        INNER JOIN PedidoProveedorLinea ON PedidoProveedor.pedidoProveedorID = PedidoProveedorLinea.pedidoProveedorID
		                                                        INNER JOIN Producto ON PedidoProveedorLinea.productoID = Producto.productoID
		                                                        INNER JOIN (
				                                                        SELECT DISTINCT
						                                                        PPL1.productoID,
						                                                        MAX(PPL1.coste) AS ultimoCoste,
						                                                        PP1.fecha
				                                                                FROM	
						                                                        PedidoProveedor PP1
						                                                        INNER JOIN PedidoProveedorLinea PPL1 ON PP1.pedidoProveedorID = PPL1.pedidoProveedorID
				                                                                WHERE
						                                                        PP1.proveedorID = @proveedorID AND
						                                                        (PP1.fecha BETWEEN @fechaInicial AND @FechaFinal) AND
						                                                        NOT EXISTS 
						                                                        (SELECT 
								                                                        PP2.fecha
						                                                                FROM	
								                                                        PedidoProveedor PP2
								                                                        INNER JOIN PedidoProveedorLinea PPL2 ON PP2.pedidoProveedorID = PPL2.pedidoProveedorID
						                                                                WHERE	
								                                                        PPL2.productoID = PPL1.productoID AND
								                                                        PP2.fecha > PP1.fecha)
				                                                                GROUP BY 
						                                                        PPL1.productoID,
						                                                        PP1.fecha
		                                                        ) AS t ON t.productoID = Producto.productoID
                                                                WHERE
		                                                        PedidoProveedor.proveedorID = @proveedorID AND
		                                                        (PedidoProveedor.fecha BETWEEN @fechaInicial AND @FechaFinal)
                                                                GROUP BY 
		                                                        Producto.nombre,
		                                                        t.ultimoCoste,
		                                                        Producto.coste");
            DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    ProductosPedidosHistoryRow item = new ProductosPedidosHistoryRow();

                    item.Nombre = reader.GetString(0);

                    // The nullable columns are checked before reading, and a NULL leaves the
                    // property at its default. SUM over COALESCE counts a line with a NULL
                    // quantity as 0.
                    if (!reader.IsDBNull(1))
                        item.Cantidad = reader.GetInt32(1);

                    if (!reader.IsDBNull(2))
                        item.UltimoCoste = reader.GetDecimal(2);

                    if (!reader.IsDBNull(3))
                        item.CosteActual = reader.GetDecimal(3);

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Delivery version of the ordered-products summary. It sums received quantities per
        /// product name and pairs them with the product's latest delivered cost and its current
        /// cost.
        /// </summary>
        public static List<ProductosRecibidosHistoryRow> GetProductosRecibidosByProveedorYFecha(Guid proveedorID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<ProductosRecibidosHistoryRow> list = new List<ProductosRecibidosHistoryRow>();

            // The outer WHERE counts only deliveries whose estado equals 2. The t subquery has no
            // estado filter, so ultimoCoste comes from the product's latest delivery whatever its
            // estado. As in the ordered query, a product is kept only when its newest delivery
            // anywhere has this supplier and falls in the range.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT Producto.nombre,SUM(COALESCE(PedidoProveedorEntradaLinea.cantidad, 0)) AS Cantidad,t.ultimoCoste AS ultimoCoste,Producto.coste AS CosteActual FROM  PedidoProveedorEntrada \tINNER JOIN PedidoProveedorEntradaLinea ON PedidoProveedorEntrada.pedidoEntradaID = PedidoProveedorEntradaLinea.pedidoEntradaID INNER JOIN Producto ON PedidoProveedorEntradaLinea.productoID = Producto.productoID INNER JOIN (SELECT DISTINCT\tPPL1.productoID,MAX(PPL1.coste) AS ultimoCoste,\tPP1.fecha FROM PedidoProveedorEntrada PP1\tINNER JOIN PedidoProveedorEntradaLinea PPL1 ON PP1.pedidoEntradaID = PPL1.pedidoEntradaID\tWHERE PP1.proveedorID = @proveedorID AND\t(PP1.fecha BETWEEN @fechaInicial AND @FechaFinal) AND\tNOT EXISTS (SELECT PP2.fecha FROM PedidoProveedorEntrada PP2\tINNER JOIN PedidoProveedorEntradaLinea PPL2 ON PP2.pedidoEntradaID = PPL2.pedidoEntradaID\tWHERE PPL2.productoID = PPL1.productoID AND PP2.fecha > PP1.fecha)\tGROUP BY PPL1.productoID,PP1.fecha) AS t ON t.productoID = Producto.productoID WHERE\tPedidoProveedorEntrada.proveedorID = @proveedorID AND (PedidoProveedorEntrada.fecha BETWEEN @fechaInicial AND @FechaFinal) AND\tPedidoProveedorEntrada.estado = 2 GROUP BY Producto.nombre,t.ultimoCoste,\tProducto.coste");
            DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    ProductosRecibidosHistoryRow item = new ProductosRecibidosHistoryRow
                    {
                        Nombre = reader.GetString(0),
                        Cantidad = reader.IsDBNull(1) ? (double?)null : reader.GetDouble(1),
                        UltimoCoste = reader.IsDBNull(2) ? (decimal?)null : reader.GetDecimal(2),
                        CosteActual = reader.IsDBNull(3) ? (decimal?)null : reader.GetDecimal(3)
                    };

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Lists one delivery's lines with the product name joined in. Any line whose productoID
        /// has no Producto row is dropped by the inner join.
        /// </summary>
        public static List<PedidoEntradaLineaDetalleHistoryRow> GetPedidoEntradaLineaDetalleByPedidoEntrada(int pedidoEntradaID)
        {
            List<PedidoEntradaLineaDetalleHistoryRow> list = new List<PedidoEntradaLineaDetalleHistoryRow>();

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT PPEL.pedidoEntradaLineaID,PPEL.pedidoEntradaID,PPEL.productoID,PPEL.cantidad,PPEL.coste,PPEL.porcIva,PPEL.porcRE,PPEL.descuento,PPEL.subTotal,P.nombre AS nombreProducto FROM PedidoProveedorEntradaLinea PPEL INNER JOIN Producto P ON PPEL.productoid = P.productoid WHERE PPEL.pedidoEntradaID = @pedidoEntradaID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoEntradaID", DbType.Int32, pedidoEntradaID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    PedidoEntradaLineaDetalleHistoryRow item = new PedidoEntradaLineaDetalleHistoryRow
                    {
                        PedidoEntradaLineaID = reader.GetInt32(0),
                        PedidoEntradaID = reader.GetInt32(1),
                        ProductoID = reader.GetInt64(2),
                        Cantidad = reader.GetDouble(3),
                        Coste = reader.GetDecimal(4),
                        PorcIva = reader.GetDouble(5),
                        PorcRE = reader.GetDouble(6),
                        Descuento = reader.GetDouble(7),
                        SubTotal = reader.GetDecimal(8),
                        NombreProducto = reader.GetString(9)
                    };

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Order-line version of the previous method. It reads the same ten columns from
        /// PedidoProveedorLinea and joins Producto for the name.
        /// </summary>
        public static List<PedidoLineaDetalleHistoryRow> GetPedidoLineaDetalleByPedido(int pedidoProveedorID)
        {
            List<PedidoLineaDetalleHistoryRow> list = new List<PedidoLineaDetalleHistoryRow>();

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT PPL.pedidoProveedorLineaID,PPL.pedidoProveedorID,PPL.productoID,PPL.cantidad,PPL.coste,PPL.porcIva,PPL.porcRE,PPL.descuento,PPL.subTotal,P.nombre AS nombreProducto FROM PedidoProveedorLinea PPL INNER JOIN Producto P ON PPL.productoid = P.productoid WHERE PPL.pedidoProveedorID = @pedidoProveedorID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoProveedorID", DbType.Int32, pedidoProveedorID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    PedidoLineaDetalleHistoryRow item = new PedidoLineaDetalleHistoryRow
                    {
                        PedidoProveedorLineaID = reader.GetInt32(0),
                        PedidoProveedorID = reader.GetInt32(1),
                        ProductoID = reader.GetInt64(2),
                        Cantidad = reader.GetInt32(3),
                        Coste = reader.GetDecimal(4),
                        PorcIva = reader.GetDouble(5),
                        PorcRE = reader.GetDouble(6),
                        Descuento = reader.GetDouble(7),
                        SubTotal = reader.GetDecimal(8),
                        NombreProducto = reader.GetString(9)
                    };

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Lists one delivery's raw lines without the product name. Its ordinals match
        /// GetPedidoEntradaLineaDetalleByPedidoEntrada minus the name column.
        /// </summary>
        public static List<PedidoProveedorEntradaLineaRow> GetPedidoEntradaLineaByPedidoEntrada(int pedidoEntradaID)
        {
            List<PedidoProveedorEntradaLineaRow> list = new List<PedidoProveedorEntradaLineaRow>();

            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT pedidoEntradaLineaID,pedidoEntradaID,productoID,cantidad,coste,porcIva,porcRE,descuento,subTotal FROM PedidoProveedorEntradaLinea WHERE pedidoEntradaID = @pedidoEntradaID");
            DatabaseObj.Current.AddInParameter(dbCommand, "@pedidoEntradaID", DbType.Int32, pedidoEntradaID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    PedidoProveedorEntradaLineaRow item = new PedidoProveedorEntradaLineaRow
                    {
                        PedidoEntradaLineaID = reader.GetInt32(0),
                        PedidoEntradaID = reader.GetInt32(1),
                        ProductoID = reader.GetInt64(2),
                        Cantidad = reader.GetDouble(3),
                        Coste = reader.GetDecimal(4),
                        PorcIva = reader.GetDouble(5),
                        PorcRE = reader.GetDouble(6),
                        Descuento = reader.GetDouble(7),
                        SubTotal = reader.GetDecimal(8)
                    };

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Lists one supplier's delivery headers in the date range. The range is inclusive and the
        /// order is not fixed, since there is no ORDER BY.
        /// </summary>
        public static List<PedidoProveedorEntradaRow> GetPedidoEntradaByProveedorYFecha(Guid proveedorID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<PedidoProveedorEntradaRow> list = new List<PedidoProveedorEntradaRow>();

            // SELECT * makes the ordinals below depend on the table's physical column order.
            // Adding or reordering a column in PedidoProveedorEntrada shifts every read after it.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT * FROM PedidoProveedorEntrada WHERE proveedorID = @proveedorID AND\tfecha BETWEEN @fechaInicial AND @FechaFinal");
            DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    PedidoProveedorEntradaRow item = new PedidoProveedorEntradaRow
                    {
                        PedidoEntradaID = reader.GetInt32(0),
                        ProveedorID = reader.GetGuid(1),
                        Fecha = reader.GetDateTime(2),
                        NumFactura = reader.GetString(3),
                        Descuento = reader.IsDBNull(4) ? (double?)null : reader.GetDouble(4),
                        BaseImponible = reader.GetDecimal(5),
                        TotalImpuesto = reader.GetDecimal(6),
                        Total = reader.GetDecimal(7),
                        Estado = reader.GetInt32(8)
                    };

                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Lists one supplier's order headers in the inclusive date range, unsorted.
        /// </summary>
        public static List<PedidoProveedorRow> GetPedidoByProveedorYFecha(Guid proveedorID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<PedidoProveedorRow> list = new List<PedidoProveedorRow>();

            // SELECT * here too. Ordinals 0 to 6 assume PedidoProveedor's column order exactly,
            // and no column is checked for NULL.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT * FROM PedidoProveedor WHERE proveedorID = @proveedorID AND fecha BETWEEN @fechaInicial AND @FechaFinal");
            DatabaseObj.Current.AddInParameter(dbCommand, "@proveedorID", DbType.Guid, proveedorID);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    PedidoProveedorRow item = new PedidoProveedorRow
                    {
                        PedidoProveedorID = reader.GetInt32(0),
                        ProveedorID = reader.GetGuid(1),
                        Fecha = reader.GetDateTime(2),
                        BaseImponible = reader.GetDecimal(3),
                        TotalImpuesto = reader.GetDecimal(4),
                        Total = reader.GetDecimal(5),
                        Estado = reader.GetInt32(6)
                    };

                    list.Add(item);
                }
            }

            return list;
        }
        #endregion

        #region Producto

        /// <summary>
        /// Finds the largest itemID that has 13 characters as text and begins with "99", excluding
        /// id itself. Example: with items 9900000000005 and 9900000000012 and id 9900000000012, the
        /// result is 9900000000005. With no match, the result is 0.
        /// </summary>
        public static void GetMaxCode(long id, bool prodOrServ, out long idresult)
        {
            // The out parameter is assigned before the query runs, as C# requires an out value on
            // every return path.
            idresult = 0;

            long maxID = 0;
            // COALESCE turns the MAX of no rows into 0, so the query always returns exactly one
            // row. Casting to nvarchar keeps negative ids out of the match, because their text
            // begins with '-'.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(@"
SELECT 
	COALESCE(MAX(itemID), 0) 
FROM Item 
WHERE (LEN(CAST(itemID AS nvarchar)) = 13) AND (CAST(itemID AS nvarchar) LIKE '99%') AND (itemID <> @id)");

            DatabaseObj.Current.AddInParameter(dbCommand, "@id", DbType.Int64, id);
            DatabaseObj.Current.AddInParameter(dbCommand, "@prodOrServ", DbType.Boolean, prodOrServ);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                // The loop runs once, since the query returns a single aggregate row, and maxID
                // takes that value.
                while (reader.Read())
                {
                    maxID = reader.GetInt64(0);
                }
            }

            idresult = maxID;
        }
        #endregion
    }
}
