/*
 * Runs fixed SQL reports against the salon database and turns each result row into a report
 * object. Every method follows the same path: it builds a constant SQL string, binds any
 * parameters on a command from DatabaseObj.Current, executes a reader, and copies columns by
 * position into a new object that it adds to a list. The only shared state is DatabaseObj.Current,
 * so the methods do not depend on each other and can be called in any order. Date ranges are
 * inclusive BETWEEN bounds, and a null start or end date compares as NULL, so that query returns
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Stored procedures
    /// </summary>
    internal sealed partial class SPs
    {
        #region Histórico Venta bonos

        /// <summary>
        /// Returns one row per closed, non-cancelled ticket that sold the given voucher within the
        /// date range. Each row holds that ticket's quantity and amount and their shares of all
        /// voucher sales in the same range. The grouping includes the ticket ID and time, so rows
        /// are not per-voucher totals, and a caller that wants a voucher total must add the rows
        /// up.
        /// </summary>
        public static List<VentaBonoHistoryDate> GetVentasBonoByBonoID(long? bonoID, Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<VentaBonoHistoryDate> tmpList = new List<VentaBonoHistoryDate>();
            // The derived table t is cross joined as a single row holding the totals of every
            // voucher line in the range, for all vouchers and all employees. The two percentages
            // therefore compare one ticket against all voucher sales, not against the selected
            // voucher or employee. Quantities and amounts pass through ABS, so a line with a
            // negative quantity adds to the totals like a sale. Shares are fractions: 3 units out
            // of 12 gives porcCantidadVendida 0.25, and a zero total gives 0 instead of a
            // division.
            const string sql = 
                    @"SELECT 
	                        Bono.bonoID,
	                        Bono.nombre,
	                        COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) AS cantidadVendida,
	                        CASE 
                                WHEN t.totalCantBonos <> 0 
                                THEN 
                                COALESCE(CONVERT(float, SUM(ABS(TicketLinea.cantidad))), 0) / t.totalCantBonos 
                                ELSE 
                                0 
                            END as porcCantidadVendida,
	                        SUM((CASE WHEN TicketLinea.cantidad > 0 THEN 1 ELSE 0 END) * TicketLinea.pvp * TicketLinea.cantidad)/SUM(CASE WHEN TicketLinea.cantidad > 0 THEN TicketLinea.cantidad ELSE 1 END) pvp,
	                        COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) AS totalVentas,
	                        CASE 
		                        WHEN t.totalVentasBonos <> 0 THEN CAST(COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) / t.totalVentasBonos as float) 
		                        ELSE 0 
	                        END as porcTotalVentas,
                            Ticket.fechaHora as fechaHora,
                            Ticket.ticketID as ticketID
                        FROM 
	                        Ticket INNER JOIN 
	                        TicketLinea ON TicketLinea.ticketID = Ticket.ticketID INNER JOIN 
	                        Bono ON Bono.bonoID = TicketLinea.bonoID,
	                        (
		                        SELECT 
			                        COALESCE(SUM(ABS(TicketLinea.cantidad)), 0) as totalCantBonos,
			                        COALESCE(SUM(ABS(TicketLinea.totalLinea)), 0) as totalVentasBonos 
		                        FROM 
			                        Ticket INNER JOIN 
			                        TicketLinea ON TicketLinea.ticketID = Ticket.ticketID 
		                        WHERE 
			                        Ticket.cerrado = 1 AND 
			                        Ticket.cancelado = 0 AND 
			                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND	
			                        TicketLinea.bonoID IS NOT NULL
	                        ) as t 
                        WHERE 
	                        Ticket.cerrado = 1 AND 
	                        Ticket.cancelado = 0 AND
	                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal AND
                            Bono.bonoID = @bonoID AND
                            Ticket.empleadoID = COALESCE(@empleadoid, Ticket.empleadoID)
                        GROUP BY 
	                        Bono.bonoID,
	                        Bono.nombre,
	                        Bono.pvp,
	                        t.totalCantBonos,
	                        t.totalVentasBonos,
                            Ticket.fechaHora,
                            Ticket.ticketID
                        ORDER BY 
	                        totalVentas DESC,
	                        cantidadVendida DESC";

            // The query is sent as text with named placeholders, and each AddInParameter call
            // below supplies one of them by name.
            var cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            // A null bonoID is bound as DBNull, and Bono.bonoID = NULL is never true, so the
            // result is empty rather than covering every voucher.
            DatabaseObj.Current.AddInParameter(cmd, "@bonoID", System.Data.DbType.Int64, bonoID == null ? DBNull.Value : (object)bonoID.Value);
            // The query filters with COALESCE(@empleadoid, Ticket.empleadoID). When the parameter
            // reaches the query as NULL, every ticket compares with its own employee and passes,
            // so all employees are included. Tickets whose empleadoID is NULL still fail the
            // equality and never appear.
            DatabaseObj.Current.AddInParameter(cmd, "@empleadoid", System.Data.DbType.Guid, empleadoID);
            // Both bounds are inclusive and compared as full date-times, so a fechaFinal at
            // midnight leaves out sales made later that day.
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial == null ? DBNull.Value : (object)fechaInicial.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal == null ? DBNull.Value : (object)fechaFinal.Value);

            // The using block disposes the reader when the loop ends or throws. Rows arrive once,
            // in the query's order: largest sale amount first, then largest quantity.
            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Columns are read by position, so these indexes must follow the SELECT order
                    // if the query changes. Pvp is read without a null check. It is the
                    // quantity-weighted price of the ticket's positive lines: lines of 2 at 30 and
                    // 1 at 24 give (60 + 24) / 3 = 28. A negative line adds nothing to the top of
                    // the division and 1 to the bottom.
                    VentaBonoHistoryDate tmp = new VentaBonoHistoryDate()
                    {
                        BonoID = reader.GetInt64(0),
                        Nombre = reader.GetString(1),
                        CantidadVendida = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2),
                        PorcCantidadVendida = reader.IsDBNull(3) ? (double?)null : reader.GetDouble(3),
                        Pvp = reader.GetDecimal(4),
                        TotalVentas = reader.IsDBNull(5) ? (decimal?)null : reader.GetDecimal(5),
                        PorcTotalVentas = reader.IsDBNull(6) ? (double?)null : reader.GetDouble(6),
                        FechaHora = reader.IsDBNull(7) ? (DateTime?)null : reader.GetDateTime(7),
                        TicketID = reader.GetInt32(8)
                    };

                    tmpList.Add(tmp);
                }
            }

            // When no ticket matches, the method returns an empty list, never null.
            return tmpList;
        }

        #endregion

        /// <summary>
        /// Datos para el informe de la producción de los trabajadores
        /// </summary>
        public static List<ProduccionHistory> GetDatosProduccion(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // Builds one entry per employee, ordered by full name, for closed, non-cancelled
            // tickets whose creation time (fechaHoraCreacion, not fechaHora) falls in the range.
            // Each entry holds the money credited to that employee, ticket participation counts
            // and their share of services by client sex. Cliente is inner joined, so tickets
            // without a matching client add nothing to the amounts or counts.
            var tmpList = new List<ProduccionHistory>();

            // Conteo joins Empleado on either the main or the secondary employee of each line, so
            // a shared line produces one row for each of them. The main employee is credited with
            // porcComisionEmpPrincipal percent of totalLinea and the secondary with the rest: a
            // line of 50 at 70 gives 35 and 15. Unit counts are not split, so both employees get
            // the full quantity. Only lines in departments 1 and 2 add money, and VentaTotal is
            // the department 1 amount plus the department 2 amount.
            const string sql = 
                @"SELECT
                        Conteo.empleado,
                        Conteo.empleadoID,
                        NumTicket.ParticipacionTicket,
                        NumTicketProd.ParticipacionTicketProducto,
                        Conteo.ProductosVendidos NumProductosVendidos,
                        Conteo.ServiciosVendidos NumServiciosVendidos,
                        Conteo.BonosVendidos NumBonosVendidos,
                        CONVERT(FLOAT,Conteo.VentaProductos) SumVentaProductos,
                        CONVERT(FLOAT,Conteo.VentaServicios) SumVentaServicios,
                        CONVERT(FLOAT,Conteo.VentaBonos) SumVentaBonos,
                        CONVERT(FLOAT,Conteo.VentaPeluqueria) SumVentaPeluqueria,
                        CONVERT(FLOAT,Conteo.VentaEstetica) SumVentaEstetica,
                        CONVERT(FLOAT,Conteo.VentaTotal) SumVentaTotal,
                        CASE
                            WHEN totales.TotalServiciosHombre > 0 THEN CONVERT(FLOAT, Conteo.ServiciosHombre) / CONVERT(FLOAT, totales.TotalServiciosHombre)
                            ELSE 0
                        END PorcServicioHombre,
                        CASE
                            WHEN totales.TotalServiciosMujer > 0 THEN CONVERT(FLOAT, Conteo.ServiciosMujer) / CONVERT(FLOAT, totales.TotalServiciosMujer)
                            ELSE 0
                        END PorcServicioMujer
                    FROM
                        (
                            SELECT
                                E.nombre + ' ' + E.apellidos as empleado,
                                E.empleadoID,
                                SUM(CASE
                                    WHEN TL.productoID IS NULL THEN 0
                                    ELSE TL.cantidad
                                END) ProductosVendidos,
                                SUM(CASE 
                                    WHEN TL.servicioID IS NULL THEN 0
                                    ELSE TL.cantidad
                                END) ServiciosVendidos,
                                SUM(CASE 
                                    WHEN TL.bonoID IS NULL THEN 0
                                    ELSE TL.cantidad
                                END) BonosVendidos,
                                SUM(CASE
                                    WHEN (P.departamentoID = 1 OR P.departamentoID = 2) THEN 
                                (TL.totalLinea * (CASE WHEN (E.empleadoID = TL.empleadoID) THEN TL.porcComisionEmpPrincipal 
                                ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)
                                ELSE 0 END) VentaProductos,
                                 SUM(CASE
                                    WHEN (S.departamentoID = 1 OR S.departamentoID = 2) THEN 
                                (TL.totalLinea * (CASE WHEN (E.empleadoID = TL.empleadoID) THEN TL.porcComisionEmpPrincipal 
                                ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)
                                ELSE 0 END) 
                                VentaServicios,
                                 SUM(CASE
                                    WHEN (B.departamentoID = 1 OR B.departamentoID = 2) THEN 
                                (TL.totalLinea * (CASE WHEN (E.empleadoID = TL.empleadoID) THEN TL.porcComisionEmpPrincipal 
                                ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)
                                ELSE 0 END) VentaBonos,
                                SUM(CASE
                                    WHEN (P.departamentoID = 1 OR S.departamentoID = 1 OR B.departamentoID = 1) THEN 
                                (TL.totalLinea * (CASE WHEN (E.empleadoID = TL.empleadoID) THEN TL.porcComisionEmpPrincipal 
                                ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)
                                ELSE 0 END) VentaPeluqueria,

                                SUM(CASE
                                    WHEN (P.departamentoID = 2 OR S.departamentoID = 2 OR B.departamentoID = 2) THEN 
                                (TL.totalLinea * (CASE WHEN (E.empleadoID = TL.empleadoID) THEN TL.porcComisionEmpPrincipal 
                                ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)
                                ELSE 0 END)  VentaEstetica,

                                SUM( (CASE
                                    WHEN (P.departamentoID = 1 OR S.departamentoID = 1 OR B.departamentoID = 1) THEN 
                                (TL.totalLinea * (CASE WHEN (E.empleadoID = TL.empleadoID) THEN TL.porcComisionEmpPrincipal 
                                ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)  ELSE 0 END) +  (CASE
                                    WHEN (P.departamentoID = 2 OR S.departamentoID = 2 OR B.departamentoID = 2) THEN 
                                (TL.totalLinea * (CASE WHEN (E.empleadoID = TL.empleadoID) THEN TL.porcComisionEmpPrincipal 
                                ELSE (100 - TL.porcComisionEmpPrincipal) END) / 100)   ELSE 0 END))  VentaTotal,

                                SUM(CASE
                                    WHEN (TL.servicioID IS NOT NULL AND C.sexo = 1) THEN TL.cantidad
                                    ELSE 0
                                END) ServiciosHombre,
                                SUM(CASE
                                    WHEN (TL.servicioID IS NOT NULL AND C.sexo <> 1) THEN TL.cantidad
                                    ELSE 0
                                END) ServiciosMujer
                            FROM 
                                Ticket		T	INNER JOIN
                                TicketLinea TL	ON T.ticketID = TL.ticketID		INNER JOIN
                                Empleado	E	ON (E.empleadoID = TL.empleadoID OR E.empleadoID = TL.empleadoSecundarioID) INNER JOIN
                                Cliente		C	ON T.clienteID = C.clienteID	LEFT OUTER JOIN
                                Producto	P	ON TL.productoID = P.productoID LEFT OUTER JOIN
                                Servicio	S	ON TL.servicioID = S.servicioID LEFT OUTER JOIN
                                Bono		B	ON TL.bonoID = B.bonoID
                            WHERE
                                T.fechaHoraCreacion between @fechaInicial and @fechaFinal AND
                                T.cerrado = 1 AND
                                T.cancelado = 0
                            GROUP BY 
                                E.nombre,
                                E.apellidos,
                                E.empleadoID
                        ) as Conteo INNER JOIN
                        (
                            SELECT	
                                Aux.empleadoID,
                                COUNT(Aux.ticketID) ParticipacionTicket
                            FROM
                                (
                                    SELECT DISTINCT
                                        T.ticketID,
                                        TL.empleadoID
                                    FROM	
                                        Ticket T INNER JOIN
                                        TicketLinea TL ON T.ticketID = TL.ticketID
                                    WHERE
                                        T.fechaHoraCreacion between @fechaInicial and @fechaFinal
                                ) Aux
                            GROUP BY
                                Aux.empleadoID
                        ) as NumTicket ON NumTicket.empleadoID = Conteo.empleadoID  INNER JOIN
                        (
                            SELECT	
                                Aux.empleadoID,
                                COUNT(Aux.ticketID) ParticipacionTicketProducto
                            FROM
                                (
                                    SELECT DISTINCT
                                        T.ticketID,
                                        TL.empleadoID
                                    FROM	
                                        Ticket T INNER JOIN
                                        TicketLinea TL ON T.ticketID = TL.ticketID
                                    WHERE
                                        --TL.productoID IS NOT NULL AND
                                        T.fechaHoraCreacion between @fechaInicial and @fechaFinal
                                ) Aux
                            GROUP BY
                                Aux.empleadoID
                        ) as NumTicketProd ON NumTicketProd.empleadoID = Conteo.empleadoID CROSS JOIN
                        (
                            SELECT
                                SUM
                                    (CASE
                                        WHEN (TL.servicioID IS NOT NULL AND C.sexo = 1) THEN TL.cantidad
                                        ELSE 0
                                    END) TotalServiciosHombre,
                                SUM
                                    (CASE
                                        WHEN (TL.servicioID IS NOT NULL AND C.sexo <> 1) THEN TL.cantidad
                                        ELSE 0
                                    END) TotalServiciosMujer
                            FROM 
                                Ticket		T	INNER JOIN
                                TicketLinea TL	ON T.ticketID = TL.ticketID		INNER JOIN
                                Empleado	E	ON TL.empleadoID = E.empleadoID INNER JOIN
                                Cliente		C	ON T.clienteID = C.clienteID	
                            WHERE
                                T.fechaHoraCreacion between @fechaInicial and @fechaFinal AND
                                T.cerrado = 1 AND
                                T.cancelado = 0
                        ) as totales
                    ORDER BY
                        Conteo.empleado";

            // NumTicket counts the distinct (ticket, main employee) pairs in the range, with no
            // cerrado or cancelado filter. With its product condition commented out, NumTicketProd
            // counts the same pairs, so both participation columns hold the same number. Both are
            // inner joined to Conteo, so an employee who is only ever a secondary employee in the
            // range gets no entry at all.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial == null ? DBNull.Value : (object)fechaInicial.Value);
            // The two date parameters are bound once and used by all four date filters: Conteo,
            // both participation subqueries and totales.
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal == null ? DBNull.Value : (object)fechaFinal.Value);

            // The cross-joined totales row counts service units by client sex once per line,
            // through its main employee only. PorcServicioHombre is the employee's men's service
            // units over that total: 4 of 10 gives 0.4, and a total of 0 gives 0. Clients whose
            // sexo is 1 count as men. Any other value counts as women, while a NULL sexo fails
            // both tests and counts in neither.
            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // The money and percentage columns are converted to FLOAT in the query, which
                    // is why GetDouble matches them. The counts are read as Int32. Every read is
                    // positional and has no null check, so the SELECT order and the reader indexes
                    // must change together.
                    ProduccionHistory tmp = new ProduccionHistory()
                    {
                        Empleado = reader.GetString(0),
                        EmpleadoID = reader.GetGuid(1),
                        ParticipacionTicket = reader.GetInt32(2),
                        ParticipacionTicketProducto = reader.GetInt32(3),
                        NumProductosVendidos = reader.GetInt32(4),
                        NumServiciosVendidos = reader.GetInt32(5),
                        NumBonosVendidos = reader.GetInt32(6),
                        SumVentaProductos = reader.GetDouble(7),
                        SumVentaServicios = reader.GetDouble(8),
                        SumVentaBonos = reader.GetDouble(9),
                        SumVentaPeluqueria = reader.GetDouble(10),
                        SumVentaEstetica = reader.GetDouble(11),
                        SumVentaTotal = reader.GetDouble(12),
                        PorcServicioHombre = reader.GetDouble(13),
                        PorcServicioMujer = reader.GetDouble(14)
                    };
                    tmpList.Add(tmp);
                }
            }

            // When no employee has activity in the range, the method returns an empty list.
            return tmpList;
        }

        /// <summary>
        /// Datos para el informe de la facturación para producción
        /// </summary>
        public static List<FacturacionProduccion> GetDatosFacturacion(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            // Returns one row per tax rate and tax name, summing the lines of closed,
            // non-cancelled tickets whose fechaHora is in the range. Each row gives the amount
            // before tax, the tax, the discounts, splits by department and splits by client sex.
            var tmpList = new List<FacturacionProduccion>();

            // totalLinea includes tax, so the amount before tax is totalLinea minus totalImpuesto:
            // 121 with 21 of tax gives 100. Descuentos is list price times quantity minus
            // totalLinea: 2 units at 20 charged 36 gives 4. Department 1 feeds the Peluqueria
            // columns and department 2 the Estetica columns. For each, the plain column is before
            // tax, Cuota is the tax and Total includes tax, so Peluqueria plus PeluqueriaCuota
            // equals PeluqueriaTotal.
            const string sql = 
                @"SELECT
                        CONVERT(FLOAT,TL.porcImpuesto) Impuesto, 
                        I.nombre nombreImpuesto,
                        SUM ( CONVERT(FLOAT, TL.totalLinea) - CONVERT(FLOAT,TL.totalImpuesto) ) FacturacionSinIVA,
                        SUM ( CONVERT(FLOAT, TL.totalImpuesto) ) IVA,
                        SUM ( CONVERT(FLOAT,(TL.pvp * TL.cantidad)) - CONVERT(FLOAT,TL.totalLinea) ) Descuentos,
                        SUM 
                            (CASE 
                                WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 1) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 1) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 1)
                                    THEN CONVERT(FLOAT, TL.totalLinea) - CONVERT(FLOAT,TL.totalImpuesto) 
                                ELSE 0
                            END) FacturacionPeluqueria,
                        SUM 
                            (CASE 
                                WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 2) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 2) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 2)
                                    THEN CONVERT(FLOAT, TL.totalLinea) - CONVERT(FLOAT,TL.totalImpuesto) 
                                ELSE 0
                            END) FacturacionEstetica,
                        SUM 
                            (CASE 
                                WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 1) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 1) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 1)
                                    THEN  CONVERT(FLOAT, TL.totalImpuesto) 
                                ELSE 0
                            END) FacturacionPeluqueriaCuota,
                        SUM 
                            (CASE 
                                WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 2) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 2) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 2)
                                    THEN  CONVERT(FLOAT, TL.totalImpuesto)
                                ELSE 0
                            END) FacturacionEsteticaCuota,
                        SUM 
                            (CASE 
                                WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 1) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 1) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 1)
                                    THEN CONVERT(FLOAT,TL.totalLinea) 
                                ELSE 0
                            END) FacturacionPeluqueriaTotal,
                        SUM 
                            (CASE 
                                WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 2) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 2) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 2)
                                    THEN CONVERT(FLOAT,TL.totalLinea) 
                                ELSE 0
                            END) FacturacionEsteticaTotal,
                        SUM ( CONVERT(FLOAT,TL.totalLinea) ) FacturacionConIVA,
                        SUM 
                            (CASE 
                                WHEN (C.sexo = 1)
                                    THEN CONVERT(FLOAT, TL.totalLinea) 
                                ELSE 0
                            END) FacturacionHombreConIVA,
                        SUM 
                            (CASE 
                                WHEN (C.sexo <> 1)
                                    THEN CONVERT(FLOAT, TL.totalLinea) 
                                ELSE 0
                            END) FacturacionMujerConIVA,
                        SUM 
                            (CASE 
                                WHEN (C.sexo = 1)
                                    THEN CONVERT(FLOAT, TL.totalLinea) - CONVERT(FLOAT,TL.totalImpuesto) 
                                ELSE 0
                            END) FacturacionHombreSinIVA,
                        SUM 
                            (CASE 
                                WHEN (C.sexo <> 1)
                                    THEN CONVERT(FLOAT, TL.totalLinea) - CONVERT(FLOAT,TL.totalImpuesto) 
                                ELSE 0
                            END) FacturacionMujerSinIVA
                    FROM 
                        Ticket		T	LEFT OUTER JOIN
                        Cliente		C	ON T.clienteID = C.clienteID	INNER JOIN
                        TicketLinea TL	ON T.ticketID = TL.ticketID		LEFT OUTER JOIN
                        Producto	P	ON TL.productoID = P.productoID LEFT OUTER JOIN
                        Servicio	S	ON TL.servicioID = S.servicioID LEFT OUTER JOIN
                        Bono		B	ON TL.bonoID = B.bonoID			LEFT OUTER JOIN
                        Impuesto	I	ON (TL.porcImpuesto = I.porcIVA AND I.porcRE = 0)
                    WHERE
                        T.fechaHora between @fechaInicial and @fechaFinal AND
                        T.cerrado = 1 AND
                        T.cancelado = 0 
                    GROUP BY
                        TL.porcImpuesto,
                        I.nombre";

            // The tax name is found by matching the line's rate to porcIVA on rows with porcRE =
            // 0. A rate with no match still forms a row, with a NULL name. If more than one such
            // row shares a rate, every line of that rate is counted once under each name.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial == null ? DBNull.Value : (object)fechaInicial.Value);
            // Cliente is left joined, so tickets without a client still count in the overall
            // totals. Their NULL sexo matches neither the sexo = 1 nor the sexo <> 1 test, so the
            // men's and women's columns can add up to less than the overall total.
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal == null ? DBNull.Value : (object)fechaFinal.Value);

            // The query has no ORDER BY, so the rows come back in whatever order the database
            // returns them.
            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // A rate with no matching tax row gets string.Empty as its name rather than
                    // null. Every other column is converted to FLOAT in the query and is never
                    // NULL within a group, so GetDouble reads it directly.
                    FacturacionProduccion tmp = new FacturacionProduccion()
                        {
                            PorcImpuesto = reader.GetDouble(0),
                            NombreImpuesto = !reader.IsDBNull(1) ? reader.GetString(1) : string.Empty,
                            FacturacionSinIVA = reader.GetDouble(2),
                            IVA = reader.GetDouble(3),
                            Descuentos = reader.GetDouble(4),
                            FacturacionPeluqueria = reader.GetDouble(5),
                            FacturacionEstetica = reader.GetDouble(6),
                            FacturacionPeluqueriaCuota = reader.GetDouble(7),
                            FacturacionEsteticaCuota = reader.GetDouble(8),
                            FacturacionPeluqueriaTotal = reader.GetDouble(9),
                            FacturacionEsteticaTotal = reader.GetDouble(10),
                            FacturacionConIVA = reader.GetDouble(11),
                            FacturacionHombreConIVA = reader.GetDouble(12),
                            FacturacionMujerConIVA = reader.GetDouble(13),
                            FacturacionHombreSinIVA = reader.GetDouble(14),
                            FacturacionMujerSinIVA = reader.GetDouble(15)
                        };
                    tmpList.Add(tmp);
                }
            }

            // When no ticket falls in the range, the method returns an empty list.
            return tmpList;
        }

        /// <summary>
        /// Datos para el informe del stock de productos
        /// </summary>
        public static List<StockProducto> GetStockProducto()
        {
            // Lists every active product with its stock, stock limits, cost and the names of its
            // department, category and class. It takes no parameters and reads no ticket data, so
            // it shows the stock at the moment of the call.
            var tmpList = new List<StockProducto>();

            // The left joins keep a product even when its department, category or class has no
            // matching row, and the missing name comes back as NULL. Rows are sorted by department
            // name, then category name, class name and product name.
            const string sql = 
                @"SELECT Producto.productoID,Producto.nombre as nombreProducto,Producto.stock,Producto.stockMinimo,Producto.stockMaximo,Producto.coste,Producto.departamentoID,Departamento.nombre as nombreDepartamento,Producto.categoriaID,Categoria.nombre as nombreCategoria,Producto.claseID,Clase.nombre as nombreClase 
                      FROM Producto LEFT OUTER JOIN Departamento ON Departamento.departamentoID = Producto.departamentoID LEFT OUTER JOIN Categoria ON Categoria.categoriaID = Producto.categoriaID LEFT OUTER JOIN Clase ON Clase.claseID = Producto.claseID 
                      WHERE Producto.activo = 1 
                      ORDER BY Departamento.nombre,Categoria.nombre,Clase.nombre,nombreProducto";

            // The command has no parameters, so it needs no AddInParameter call before it runs.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // DepartamentoID is read without a null check, so every active product must
                    // have a departamentoID. Category, class, stock figures and cost may be NULL
                    // and map to null. The stock columns are read as double and the cost as
                    // decimal.
                    StockProducto tmp = new StockProducto()
                        {
                            ProductoID = reader.GetInt64(0),
                            NombreProducto = reader.GetString(1),
                            Stock = reader.IsDBNull(2) ? (double?)null : reader.GetDouble(2),
                            StockMinimo = reader.IsDBNull(3) ? (double?)null : reader.GetDouble(3),
                            StockMaximo = reader.IsDBNull(4) ? (double?)null : reader.GetDouble(4),
                            Coste = reader.IsDBNull(5) ? (decimal?)null : reader.GetDecimal(5),
                            DepartamentoID = reader.GetInt32(6),
                            NombreDepartamento = !reader.IsDBNull(7)?reader.GetString(7) : (string)null,
                            CategoriaID = reader.IsDBNull(8) ? (int?)null : reader.GetInt32(8),
                            NombreCategoria = !reader.IsDBNull(9)?reader.GetString(9) : (string)null,
                            ClaseID = reader.IsDBNull(10) ? (int?)null : reader.GetInt32(10),
                            NombreClase = !reader.IsDBNull(11)?reader.GetString(11) : (string)null
                        };
                    tmpList.Add(tmp);
                }
            }

            // When there are no active products, the method returns an empty list.
            return tmpList;
        }
    }
}
