/*
 * Runs parameterised SQL against the salon database through the shared DatabaseObj.Current
 * accessor and turns each result row into an entity object. The client history methods choose one
 * of three nearly identical query texts from two flags, bind the client key (and a date range),
 * and read six columns into VentaConsumoHistory. The sales reports come in pairs: a per-category
 * total, and a per-subcategory drill-down that takes the category key the first one returned, with
 * 0 standing for lines whose item has no category. The remaining methods list automatic
 * technical-record concepts, clear appointment links to a ticket, and test whether any voucher for
 * a service still has uses left. Every method is static and builds its own command, so calls share
 * no state and may run in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using System.Data.Common;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Holds only static query methods; nothing is cached between calls, and each call opens its
    /// own reader through DatabaseObj.Current.
    /// </summary>
    internal sealed partial class SPs
    {
        /// <summary>
        /// Returns the client's newest line from a closed, non-cancelled ticket as a list of at
        /// most one item, because every query text uses TOP(1) ordered by ticket fechaHora
        /// descending. isProducto is tested first, so with both flags true the product query runs
        /// and isServicio is ignored. With both flags false, a line of any kind can be returned. An
        /// empty list means the client has no line that passes the filters.
        /// </summary>
        public static List<VentaConsumoHistory> GetConsumoClienteInformeGeneral(Guid clienteID, Boolean isProducto, Boolean isServicio)
        {
            List<VentaConsumoHistory> consumo = new List<VentaConsumoHistory>();
            // Every branch below overwrites this, so the command never runs with the empty text.
            String sqlText = string.Empty;

            if (isProducto)
            {
                // Product case: the line must have a product and neither a service nor a voucher.
                // The COALESCE picks the first non-null name among product, service and voucher,
                // so here it gives the product name, or an empty string when the product row is
                // not found by the LEFT join.
                sqlText = @"SELECT TOP(1) t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, 
                    tl.totalLinea as Total, e.nombre as Empleado, t.ticketID, COALESCE(e2.nombre, '') as Empleado2 
                FROM ticketlinea as tl
                    INNER join ticket as t on t.ticketid = tl.ticketid
                    LEFT join producto as p on p.productoid = tl.productoid
                    LEFT join servicio as s on s.servicioid = tl.servicioid
                    LEFT join bono as b on b.bonoid = tl.bonoid
                    LEFT join empleado as e on e.empleadoid = tl.empleadoid
                    LEFT OUTER JOIN empleado as e2 on e2.empleadoid = tl.empleadosecundarioid
                WHERE 
	                (t.clienteID = @clienteID) AND 
	                (t.cerrado = 1) AND 
	                (t.cancelado = 0) AND
	                tl.ProductoID IS NOT NULL AND
                    tl.ServicioID IS NULL AND
                    tl.BonoID IS NULL
                ORDER BY
                    t.fechaHora DESC
                ";
            }
            else
            {
                // Service case groups services and vouchers together: a line qualifies if it has
                // either one, and it must have no product.
                if (isServicio)
                {
                    sqlText = @"SELECT TOP(1) t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, 
                    tl.totalLinea as Total, e.nombre as Empleado, t.ticketID, COALESCE(e2.nombre, '') as Empleado2
                FROM ticketlinea as tl
                    INNER join ticket as t on t.ticketid = tl.ticketid
                    LEFT join producto as p on p.productoid = tl.productoid
                    LEFT join servicio as s on s.servicioid = tl.servicioid
                    LEFT join bono as b on b.bonoid = tl.bonoid
                    LEFT join empleado as e on e.empleadoid = tl.empleadoid
                    LEFT OUTER JOIN empleado as e2 on e2.empleadoid = tl.empleadosecundarioid
                WHERE 
	                (t.clienteID = @clienteID) AND 
	                (t.cerrado = 1) AND 
	                (t.cancelado = 0) AND
	                (tl.ServicioID IS NOT NULL OR tl.BonoID IS NOT NULL) AND
                    tl.ProductoID IS NULL
                ORDER BY
                    t.fechaHora DESC
                ";
                }
                else
                {
                    // Neither flag set: no filter on line type, only on client and ticket state,
                    // so the newest line of any kind wins.
                    sqlText = @"SELECT TOP(1) t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, 
                    tl.totalLinea as Total, e.nombre as Empleado, t.ticketID, COALESCE(e2.nombre, '') as Empleado2
                FROM ticketlinea as tl
                    INNER join ticket as t on t.ticketid = tl.ticketid
                    LEFT join producto as p on p.productoid = tl.productoid
                    LEFT join servicio as s on s.servicioid = tl.servicioid
                    LEFT join bono as b on b.bonoid = tl.bonoid
                    LEFT join empleado as e on e.empleadoid = tl.empleadoid
                    LEFT OUTER JOIN empleado as e2 on e2.empleadoid = tl.empleadosecundarioid
                WHERE 
	                (t.clienteID = @clienteID) AND 
	                (t.cerrado = 1) AND 
	                (t.cancelado = 0)
                ORDER BY
                    t.fechaHora DESC 
                ";
                }
            }

            // All three query texts use the same @clienteID name, so one binding serves whichever
            // branch was chosen.
            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand(sqlText);
            DatabaseObj.Current.AddInParameter(dbcmd, "@clienteID", DbType.Guid, clienteID);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                // With TOP(1) in every query text, this loop adds at most one entry.
                while (dr.Read())
                {
                    // Reader positions follow the SELECT order: 0 ticket date, 1 item name, 2 line
                    // total, 3 main employee, 4 ticket key, 5 second employee. The date and the
                    // main employee are null-checked here; the name and the second employee are
                    // already replaced by an empty string in SQL when missing.
                    VentaConsumoHistory ventasCliente = new VentaConsumoHistory
                    {
                        ClienteID = clienteID,
                        FechaHora = dr.IsDBNull(0) ? (DateTime?)null : dr.GetDateTime(0),
                        Nombre = dr.GetString(1),
                        Importe = dr.GetDecimal(2),
                        Empleado1 = dr.IsDBNull(3) ? string.Empty : dr.GetString(3),
                        TicketID = dr.GetInt32(4),
                        Empleado2 = dr.GetString(5)
                    };

                    consumo.Add(ventasCliente);
                }
            }

            return consumo;
        }

        /// <summary>
        /// Same three-way choice of line type as GetConsumoClienteInformeGeneral, with isProducto
        /// taking precedence, but returns every matching line, oldest first, with no TOP limit.
        /// Tickets are kept when their creation time lies between fechaInicial and fechaFinal.
        /// BETWEEN includes both ends, so a final value at midnight keeps tickets created exactly
        /// at that instant but drops any created later the same day.
        /// </summary>
        public static List<VentaConsumoHistory> GetConsumoClienteInforme(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal, Boolean isProducto, Boolean isServicio)
        {
            List<VentaConsumoHistory> consumo = new List<VentaConsumoHistory>();
            String sqlText = string.Empty;

            if (isProducto)
            {
                // The range test uses t.fechaHoraCreacion while the ordering uses t.fechaHora, so
                // rows are chosen by creation time but sorted by the ticket's fechaHora.
                sqlText = @"SELECT t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, 
                    tl.totalLinea as Total, e.nombre as Empleado, t.ticketID, COALESCE(e2.nombre, '') as Empleado2 
                FROM ticketlinea as tl
                    INNER join ticket as t on t.ticketid = tl.ticketid
                    LEFT join producto as p on p.productoid = tl.productoid
                    LEFT join servicio as s on s.servicioid = tl.servicioid
                    LEFT join bono as b on b.bonoid = tl.bonoid
                    LEFT join empleado as e on e.empleadoid = tl.empleadoid
                    LEFT OUTER JOIN empleado as e2 on e2.empleadoid = tl.empleadosecundarioid
                WHERE 
	                (t.clienteID = @clienteID) AND 
	                (t.fechaHoraCreacion between @fechaInicial and @fechaFinal) AND 
	                (t.cerrado = 1) AND 
	                (t.cancelado = 0) AND
	                tl.ProductoID IS NOT NULL AND
                    tl.ServicioID IS NULL AND
                    tl.BonoID IS NULL
                ORDER BY
                    t.fechaHora
                ";
            }
            else
            {
                // Services and vouchers count together here, as in the latest-line method, and
                // product lines are left out.
                if (isServicio)
                {
                    sqlText = @"SELECT t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, 
                    tl.totalLinea as Total, e.nombre as Empleado, t.ticketID, COALESCE(e2.nombre, '') as Empleado2
                FROM ticketlinea as tl
                    INNER join ticket as t on t.ticketid = tl.ticketid
                    LEFT join producto as p on p.productoid = tl.productoid
                    LEFT join servicio as s on s.servicioid = tl.servicioid
                    LEFT join bono as b on b.bonoid = tl.bonoid
                    LEFT join empleado as e on e.empleadoid = tl.empleadoid
                    LEFT OUTER JOIN empleado as e2 on e2.empleadoid = tl.empleadosecundarioid
                WHERE 
	                (t.clienteID = @clienteID) AND 
	                (t.fechaHoraCreacion between @fechaInicial and @fechaFinal) AND 
	                (t.cerrado = 1) AND 
	                (t.cancelado = 0) AND
	                (tl.ServicioID IS NOT NULL OR tl.BonoID IS NOT NULL) AND
                    tl.ProductoID IS NULL
                ORDER BY
                    t.fechaHora
                ";
                }
                else
                {
                    // No line-type filter: products, services and vouchers within the range are
                    // all returned.
                    sqlText = @"SELECT t.fechaHora, COALESCE(p.nombre, s.nombre, b.nombre, '') as nombre, 
                    tl.totalLinea as Total, e.nombre as Empleado, t.ticketID, COALESCE(e2.nombre, '') as Empleado2
                FROM ticketlinea as tl
                    INNER join ticket as t on t.ticketid = tl.ticketid
                    LEFT join producto as p on p.productoid = tl.productoid
                    LEFT join servicio as s on s.servicioid = tl.servicioid
                    LEFT join bono as b on b.bonoid = tl.bonoid
                    LEFT join empleado as e on e.empleadoid = tl.empleadoid
                    LEFT OUTER JOIN empleado as e2 on e2.empleadoid = tl.empleadosecundarioid
                WHERE 
	                (t.clienteID = @clienteID) AND 
	                (t.fechaHoraCreacion between @fechaInicial and @fechaFinal) AND 
	                (t.cerrado = 1) AND 
	                (t.cancelado = 0)
                ORDER BY
                    t.fechaHora
                ";
                }
            }

            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand(sqlText);
            DatabaseObj.Current.AddInParameter(dbcmd, "@clienteID", DbType.Guid, clienteID);
            // Both bounds are non-nullable DateTime values here, unlike the sales reports below,
            // which accept missing bounds.
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaFinal", DbType.DateTime, fechaFinal);
            
            // The row mapping matches GetConsumoClienteInformeGeneral; each entry also carries the
            // clienteID that was passed in rather than a value read from the row.
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                while (dr.Read())
                {
                    VentaConsumoHistory ventasCliente = new VentaConsumoHistory
                    {
                        ClienteID = clienteID,
                        FechaHora = dr.IsDBNull(0) ? (DateTime?)null : dr.GetDateTime(0),
                        Nombre = dr.GetString(1),
                        Importe = dr.GetDecimal(2),
                        Empleado1 = dr.IsDBNull(3) ? string.Empty : dr.GetString(3),
                        TicketID = dr.GetInt32(4),
                        Empleado2 = dr.GetString(5)
                    };

                    consumo.Add(ventasCliente);
                }
            }

            return consumo;
        }

        // VENTAS PRODUCTOS

        public static List<VentaFamilia> GetProductsSalesbyCategory(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // Totals product sales per category for closed, non-cancelled tickets whose fechaHora
            // lies in the range, giving one row per category with summed quantity and summed line
            // total, highest category key first. Products with no category still count because of
            // the LEFT OUTER JOIN; they fall into one group with a null key.
            List<VentaFamilia> result = new List<VentaFamilia>();

            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT 
                        categoria.categoriaid,
                        categoria.nombre as familia,
                        sum(ticketlinea.cantidad) as cantidad,
                        sum(ticketlinea.totallinea) as ventas
                    FROM 
                        ticket INNER JOIN 
	                    ticketlinea on ticket.ticketid=ticketlinea.ticketid INNER JOIN
	                    producto on ticketlinea.productoid = producto.productoid LEFT OUTER JOIN 
	                    categoria on producto.categoriaid = categoria.categoriaid
                    where 
	                    ticketlinea.productoID is not null AND
	                    ticket.cancelado = 0 AND ticket.cerrado = 1 AND
	                    ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal  
                    GROUP BY
                        categoria.nombre, categoria.categoriaid
                    ORDER BY 
                        categoria.categoriaid DESC ");

            // A missing bound is sent as DBNull. A BETWEEN test against NULL is never true in SQL,
            // so leaving either date empty returns an empty list, not an open-ended range.
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? Convert.DBNull : fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? Convert.DBNull : fechaFinal.Value);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                while (dr.Read())
                {
                    // A null category key becomes FamiliaId 0 with the label "(Sin Familia)".
                    // GetProductsSalesbyClass matches that 0 to products without a category, so
                    // the caller can pass FamiliaId straight back as familiaID.
                    VentaFamilia row = new VentaFamilia
                    {
                        FamiliaId = !dr.IsDBNull(0) ? dr.GetInt32(0) : 0,
                        Familia = !dr.IsDBNull(1) ? dr.GetString(1) : "(Sin Familia)",
                        Cantidad = dr.GetInt32(2),
                        Ventas = dr.GetDecimal(3)
                    };

                    result.Add(row);
                }
            }

            return result;
        }

        /// <summary>
        /// Drill-down for one category: sums product sales per clase within the same date and
        /// ticket-state filters, for products whose category equals familiaID. Products with no
        /// clase form one group with a null key, which is read as FamiliaId 0 and "(Sin
        /// SubFamilia)". The returned FamiliaId holds the clase key, not the category key.
        /// </summary>
        public static List<VentaFamilia> GetProductsSalesbyClass(DateTime? fechaInicial, DateTime? fechaFinal, int familiaID)
        {
            List<VentaFamilia> result = new List<VentaFamilia>();
            // The INNER JOIN on producto already keeps only product lines, so no separate
            // productoID null test is needed. The result columns have no aliases and are read by
            // position only.
            string sql = @"
                        SELECT 
                            clase.claseid,
                            clase.nombre,
                            sum(ticketlinea.cantidad),
                            sum(ticketlinea.totallinea)
                        FROM 
	                        ticket INNER JOIN
	                        ticketlinea on ticket.ticketid = ticketlinea.ticketid INNER JOIN
	                        producto on ticketlinea.productoid = producto.productoid LEFT OUTER JOIN
	                        clase on producto.claseid = clase.claseid
                        WHERE
	                        ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND
	                        ticket.cancelado = 0 AND ticket.cerrado = 1 AND
                        	COALESCE(producto.categoriaid, 0) = @familia
                        GROUP BY
                            clase.nombre, clase.claseid
                        ORDER BY
                            clase.claseid DESC ";

            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand(sql);

            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? Convert.DBNull : fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? Convert.DBNull : fechaFinal.Value);
            // @familia is compared with COALESCE(producto.categoriaid, 0), so familiaID 0 selects
            // products with no category; it does not mean all categories.
            DatabaseObj.Current.AddInParameter(dbcmd, "@familia", DbType.Int32, familiaID);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                while (dr.Read())
                {
                    VentaFamilia row = new VentaFamilia
                    {
                        FamiliaId = !dr.IsDBNull(0) ? dr.GetInt32(0) : 0,
                        Familia = !dr.IsDBNull(1) ? dr.GetString(1) : "(Sin SubFamilia)",
                        Cantidad = dr.GetInt32(2),
                        Ventas = dr.GetDecimal(3)
                    };

                    result.Add(row);
                }
            }

            return result;
        }

        // VENTAS SERVICIOS

        public static List<VentaFamilia> GetServicesSalesbyCategory(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // Same report as GetProductsSalesbyCategory but joined through servicio, so only
            // service lines are summed. Voucher lines are totalled separately by
            // GetBondsSalesbyCategory. Services without a category still appear, grouped under
            // FamiliaId 0.
            List<VentaFamilia> result = new List<VentaFamilia>();

            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand(@"
                    SELECT 
                        categoria.categoriaid,
                        categoria.nombre as familia,
                        sum(ticketlinea.cantidad) as cantidad,
                        sum(ticketlinea.totallinea) as ventas
                    FROM 
	                    ticket INNER JOIN 
	                    ticketlinea on ticket.ticketid=ticketlinea.ticketid INNER JOIN
	                    servicio on ticketlinea.servicioid = servicio.servicioid LEFT OUTER JOIN 
	                    categoria on servicio.categoriaid = categoria.categoriaid
                    where 
	                    ticketlinea.servicioid is not null AND
	                    ticket.cancelado = 0 AND ticket.cerrado = 1 AND
	                    ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal  
                    GROUP BY
	                    categoria.nombre, categoria.categoriaid 
                    ORDER BY categoria.categoriaid DESC ");

            // As in the product report, a missing date bound makes the BETWEEN test unknown for
            // every ticket, so the list comes back empty.
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? Convert.DBNull : fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? Convert.DBNull : fechaFinal.Value);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                while (dr.Read())
                {
                    // The null category key becomes 0 so it can be passed back to
                    // GetServicesSalesbyClass, which coalesces servicio.categoriaid to 0 in the
                    // same way.
                    VentaFamilia row = new VentaFamilia
                    {
                        FamiliaId = !dr.IsDBNull(0) ? dr.GetInt32(0) : 0,
                        Familia = !dr.IsDBNull(1) ? dr.GetString(1) : "(Sin Familia)",
                        Cantidad = dr.GetInt32(2),
                        Ventas = dr.GetDecimal(3)
                    };

                    result.Add(row);
                }
            }

            return result;
        }

        public static List<VentaFamilia> GetServicesSalesbyClass(DateTime? fechaInicial, DateTime? fechaFinal, int familiaID)
        {
            // Per-clase drill-down for service sales within one category. The INNER JOIN on
            // servicio limits it to service lines, and the date, cancelled and closed filters
            // match the category report, so the clase totals of a category add up to that
            // category's row.
            List<VentaFamilia> result = new List<VentaFamilia>();
            string sql = @"
                    SELECT 
                        clase.claseid,
                        clase.nombre,
                        sum(ticketlinea.cantidad),
                        sum(ticketlinea.totallinea)
                    FROM 
	                    ticket INNER JOIN
	                    ticketlinea on ticket.ticketid = ticketlinea.ticketid INNER JOIN
	                    servicio on ticketlinea.servicioid = servicio.servicioid LEFT OUTER JOIN
	                    clase on servicio.claseid = clase.claseid
                    WHERE
	                    ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND
	                    ticket.cancelado = 0 AND ticket.cerrado = 1 AND
	                    COALESCE(servicio.categoriaid, 0) = @familia
                    GROUP BY
                        clase.nombre, clase.claseid
                    ORDER BY
                        clase.claseid DESC ";

            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand(sql);

            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? Convert.DBNull : fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? Convert.DBNull : fechaFinal.Value);
            // familiaID 0 picks services whose categoriaid is null, through the COALESCE in the
            // WHERE clause.
            DatabaseObj.Current.AddInParameter(dbcmd, "@familia", DbType.Int32, familiaID);


            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                while (dr.Read())
                {
                    // Services with no clase are grouped under a null key and shown as "(Sin
                    // SubFamilia)" with key 0.
                    VentaFamilia row = new VentaFamilia
                    {
                        FamiliaId = !dr.IsDBNull(0) ? dr.GetInt32(0) : 0,
                        Familia = !dr.IsDBNull(1) ? dr.GetString(1) : "(Sin SubFamilia)",
                        Cantidad = dr.GetInt32(2),
                        Ventas = dr.GetDecimal(3)
                    };

                    result.Add(row);
                }
            }

            return result;
        }

        // VENTAS BONOS

        public static List<VentaFamilia> GetBondsSalesbyCategory(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // Voucher counterpart of the product and service category reports: only lines joined
            // to a bono row are summed, grouped by the voucher's category, with vouchers lacking a
            // category under key 0 and "(Sin Familia)".
            List<VentaFamilia> result = new List<VentaFamilia>();

            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand(@"
                SELECT 
                    categoria.categoriaid,
                    categoria.nombre as familia,
                    sum(ticketlinea.cantidad) as cantidad,
                    sum(ticketlinea.totallinea) as ventas
                FROM 
                    ticket INNER JOIN 
	                ticketlinea on ticket.ticketid=ticketlinea.ticketid INNER JOIN
	                bono on ticketlinea.bonoid = bono.bonoid LEFT OUTER JOIN 
	                categoria on bono.categoriaid = categoria.categoriaid
                where 
	                ticketlinea.BonoID is not null AND
	                ticket.cancelado = 0 AND ticket.cerrado = 1 AND
	                ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal  
                GROUP BY
                    categoria.nombre,categoria.categoriaid
                ORDER BY 
                    categoria.categoriaid DESC ");

            // Null bounds give an empty result, the same as in the other sales reports.
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? Convert.DBNull : fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? Convert.DBNull : fechaFinal.Value);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                while (dr.Read())
                {
                    VentaFamilia row = new VentaFamilia
                    {
                        FamiliaId = !dr.IsDBNull(0) ? dr.GetInt32(0) : 0,
                        Familia = !dr.IsDBNull(1) ? dr.GetString(1) : "(Sin Familia)",
                        Cantidad = dr.GetInt32(2),
                        Ventas = dr.GetDecimal(3)
                    };

                    result.Add(row);
                }
            }

            return result;
        }

        public static List<VentaFamilia> GetBondsSalesbyClass(DateTime? fechaInicial, DateTime? fechaFinal, int familiaID)
        {
            // Per-clase drill-down for voucher sales in one category. familiaID is matched against
            // COALESCE(bono.categoriaid, 0), so the 0 produced by GetBondsSalesbyCategory for
            // vouchers with no category finds them here.
            List<VentaFamilia> result = new List<VentaFamilia>();
            string sql = @"
                    SELECT 
                        clase.claseid,
                        clase.nombre,
                        sum(ticketlinea.cantidad),
                        sum(ticketlinea.totallinea)
                    FROM 
	                    ticket INNER JOIN
	                    ticketlinea on ticket.ticketid = ticketlinea.ticketid INNER JOIN
	                    bono on ticketlinea.bonoid = bono.bonoid LEFT OUTER JOIN
	                    clase on bono.claseid = clase.claseid
                    WHERE
	                    ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal  AND
	                    ticket.cancelado = 0 AND ticket.cerrado = 1 AND
	                    COALESCE(bono.categoriaid, 0) = @familia
                    GROUP BY
                        clase.nombre, clase.claseid
                    ORDER BY
                        clase.claseid DESC";

            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand(sql);

            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaInicial", DbType.DateTime, !fechaInicial.HasValue ? Convert.DBNull : fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(dbcmd, "@fechaFinal", DbType.DateTime, !fechaFinal.HasValue ? Convert.DBNull : fechaFinal.Value);
            DatabaseObj.Current.AddInParameter(dbcmd, "@familia", DbType.Int32, familiaID);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                while (dr.Read())
                {
                    // Reads by position: 0 clase key, 1 clase name, 2 summed quantity, 3 summed
                    // line total.
                    VentaFamilia row = new VentaFamilia
                    {
                        FamiliaId = !dr.IsDBNull(0) ? dr.GetInt32(0) : 0,
                        Familia = !dr.IsDBNull(1) ? dr.GetString(1) : "(Sin SubFamilia)",
                        Cantidad = dr.GetInt32(2),
                        Ventas = dr.GetDecimal(3)
                    };

                    result.Add(row);
                }
            }

            return result;
        }





        


        

        /// <summary>
        /// Lists the technical-record concepts whose automatico column matches 'True', in whatever
        /// order the database returns them. Each row gives the key, the name and the flag.
        /// </summary>
        public static List<FichaTecnicoConceptoRow> GetFichaTecnicoConcepto()
        {
            List<FichaTecnicoConceptoRow> result = new List<FichaTecnicoConceptoRow>();

            String sqlText = "SELECT fichaTecnicoConceptoID, nombre, automatico FROM FichaTecnicoConcepto WHERE automatico = 'True'";

            // The command and the reader are both in using blocks, so each is disposed even if
            // reading a row throws.
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sqlText))
            {
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        FichaTecnicoConceptoRow ftc = new FichaTecnicoConceptoRow();
                        ftc.FichaTecnicoConceptoID = dr.GetInt32(0);
                        ftc.Nombre = dr.GetString(1);
                        // Automatico is a nullable bool, so a database null stays null instead of
                        // being read as false.
                        if(!dr.IsDBNull(2))
                            ftc.Automatico = dr.GetBoolean(2);
                        else
                            ftc.Automatico = null;

                        result.Add(ftc);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Detaches every appointment in Agenda that points at ticketID by setting its TicketID to
        /// NULL; the appointments themselves are kept. When no appointment matches, the update
        /// changes nothing and no error is raised. The affected-row count from ExecuteNonQuery is
        /// not returned.
        /// </summary>
        public static void ResetCitasLinkTicket(int ticketID)
        {
            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand("UPDATE Agenda SET TicketID = NULL WHERE TicketID = @ticketID");
            DatabaseObj.Current.AddInParameter(dbcmd, "@ticketID", DbType.Int32, ticketID);

            DatabaseObj.Current.ExecuteNonQuery(dbcmd);
        }

        /// <summary>
        /// Returns true when at least one ClienteServicioBono row for this service has numUsos
        /// greater than numUsosRealizados, meaning some voucher for the service still has uses
        /// left. For example, 10 uses with 7 done counts, but 10 with 10 done does not. The test
        /// covers all clients' vouchers, not one client's. If no rows match, the count is 0 and the
        /// result is false.
        /// </summary>
        public static Boolean checkNumUsosIsBiggerThanNumUsosRealizados(ServicioRowKey servicioKey)
        {
            Boolean result = false;

            // The embedded line break only splits the SQL text over two lines; it does not change
            // the query.
            DbCommand dbcmd = DatabaseObj.Current.GetSqlStringCommand("SELECT Count(*) FROM ClienteServicioBono WHERE servicioID = @servicioID AND \r\n" +
                                                                      "               numUsos > numUsosRealizados");
            // Only ServicioID is taken from the key, and it is bound as a 64-bit integer.
            DatabaseObj.Current.AddInParameter(dbcmd, "@servicioID", DbType.Int64, servicioKey.ServicioID);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbcmd))
            {
                // COUNT(*) without GROUP BY always yields exactly one row, so this read finds the
                // count even when no voucher matches.
                if (dr.Read())
                {
                    if (dr.GetInt32(0) > 0)
                        result = true;
                }
            }

            return result;
        }
    }
}
