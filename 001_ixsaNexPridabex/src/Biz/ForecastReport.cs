/*
 * Reads a saved forecast database through SQL Server Compact and turns its rows into report
 * objects for the salon till: business details, a cash-drawer summary, ticket listings, employee
 * cash movements and billing per tax rate. Every method is static and opens its own connection
 * from the string that ForecastFileManager.GetConnectionString returns for the forecast name. Each
 * runs parameterised queries and disposes the connection before returning, so calls share no
 * state. GetCajaInfo is the composite entry point: it calls GetIngresosYSalidasCajaByFecha,
 * GetCajaHistorico and GetCajaTicketStat over the same caja and date range and combines their
 * totals. The other methods stand alone, and most of them keep only tickets that are closed and
 * not cancelled; every date range is inclusive at both ends because the queries use BETWEEN.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ixsaNex.Pridabex.Data.Entities;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Data;
using System.Data.SqlTypes;

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// Groups the report queries; callers use the static methods directly, so no instance is needed
    /// to run any of them.
    /// </summary>
    public class ForecastReport
    {
        /// <summary>
        /// Set only by the constructor; the static report methods take the forecast name as a
        /// parameter rather than reading this field.
        /// </summary>
        private string _name;
        public ForecastReport(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Returns the business record of the named forecast. The query has no WHERE clause, so if
        /// the Empresa table holds several rows, each one overwrites the fields in turn and the
        /// last row read wins. With no rows, the caller gets an EmpresaRow holding whatever its
        /// constructor leaves in it.
        /// </summary>
        public static EmpresaRow GetEmpresaPrevision(string previsionName)
        {
            EmpresaRow empresa = new EmpresaRow();
            // The using blocks dispose the command and close the connection even if a read throws.
            using (SqlCeConnection cn = new SqlCeConnection(ForecastFileManager.GetConnectionString(previsionName)))
            {
                cn.Open();
                using (SqlCeCommand cmd = new SqlCeCommand("" +
                    "SELECT empresaID, nombre, direccion, poblacion, ciudad, cp, cif, telefono, codigo " +
                    "FROM Empresa", cn))
                {
                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Columns are read by position, so the order here must match the SELECT
                        // list: index 0 is the Guid key and indices 1 to 8 are text. GetString
                        // throws on a NULL column, so every text column is expected to hold a
                        // value.
                        empresa.EmpresaID = reader.GetGuid(0);
                        empresa.Nombre = reader.GetString(1);
                        empresa.Direccion = reader.GetString(2);
                        empresa.Poblacion = reader.GetString(3);
                        empresa.Ciudad = reader.GetString(4);
                        empresa.Cp = reader.GetString(5);
                        empresa.Cif = reader.GetString(6);
                        empresa.Telefono = reader.GetString(7);
                        empresa.Codigo = reader.GetString(8);
                    }
                }
            }

            return empresa;
        }

        /// <summary>
        /// Builds the drawer summary for one caja between fechaInicial and fechaFinal from three
        /// sources: movement sums split into income and outgoings, payment sums per payment type
        /// from closed tickets, and ticket counts with line sums by item type. TotalCaja ends up as
        /// cash payments plus income minus outgoings, while TotalVentas counts every payment type.
        /// </summary>
        public static CajaInfo GetCajaInfo(string previsionName, CajaRowKey cajaKey, DateTime fechaInicial, DateTime? fechaFinal)
        {
            CajaInfo caja = new CajaInfo();

            // A null key is swapped for a fresh CajaRowKey so the calls below can read CajaID;
            // each of the three queries applies its own default caja when that ID is 0.
            if (cajaKey == null)
                cajaKey = new CajaRowKey();
            // An open-ended range runs up to the local time of the call.
            if (!fechaFinal.HasValue)
                fechaFinal = DateTime.Now;

            // The query groups by the ingreso flag, so this list has at most two rows: one income
            // sum and one outgoing sum.
            List<Movimiento> listaIngresoSalida = GetIngresosYSalidasCajaByFecha(previsionName, cajaKey.CajaID, fechaInicial, fechaFinal.Value);

            decimal totalIngresos = 0;
            decimal totalSalidas = 0;
            caja.TotalCaja = 0;

            foreach (Movimiento mov in listaIngresoSalida)
            {
                if (mov.Ingreso)
                {
                    // Income sums are added with the sign they were stored with.
                    totalIngresos += mov.Importe.Value;
                }
                else
                {
                    // Outgoings always count as a negative amount, whatever sign they were stored
                    // with: a stored 30 and a stored -30 both add -30 to totalSalidas. Adding
                    // totalSalidas to TotalCaja later therefore subtracts the money taken out.
                    if (mov.Importe > 0)
                        totalSalidas -= mov.Importe.Value;
                    else
                        totalSalidas += mov.Importe.Value;
                }
            }

            caja.TotalEfectivo = 0;
            caja.TotalInvitaciones = 0;
            caja.TotalSaldos = 0;
            caja.TotalTarjeta = 0;
            caja.TotalPuntos = 0;
            caja.TotalVentas = 0;

            // One row per payment type with its summed payments from closed, non-cancelled tickets
            // of this caja in the range.
            List<HistorialCaja> listHistorico = GetCajaHistorico(previsionName, cajaKey.CajaID, fechaInicial, fechaFinal.Value);
            foreach (HistorialCaja hc in listHistorico)
            {
                // Each payment type feeds its own total, and both point types land in TotalPuntos.
                // Only Efectivo also adds to TotalCaja.
                switch (hc.PagoTipoID)
                {
                    case (int)EnumPago.SaldoCliente:
                        // A NULL sum from the query counts as zero here and in every case below.
                        caja.TotalSaldos += (hc.Total == null ? 0 : hc.Total.Value);
                        break;
                    case (int)EnumPago.Efectivo:
                        caja.TotalEfectivo += (hc.Total == null ? 0 : hc.Total.Value);
                        caja.TotalCaja += (hc.Total == null ? 0 : hc.Total.Value);
                        break;
                    case (int)EnumPago.Invitacion:
                        caja.TotalInvitaciones += (hc.Total == null ? 0 : hc.Total.Value);
                        break;
                    case (int)EnumPago.PuntosFidelidad:
                        caja.TotalPuntos += (hc.Total == null ? 0 : hc.Total.Value);
                        break;
                    case (int)EnumPago.TarjetaDebito:
                        caja.TotalTarjeta += (hc.Total == null ? 0 : hc.Total.Value);
                        break;
                    case (int)EnumPago.TarjetaPuntos:
                        caja.TotalPuntos += (hc.Total == null ? 0 : hc.Total.Value);
                        break;
                }

                // Every row is added here, including payment types the switch does not handle, so
                // TotalVentas can exceed the sum of the per-type totals.
                caja.TotalVentas += (hc.Total == null ? 0 : hc.Total.Value);
            }
            // Example: cash payments of 500, income of 50 and outgoings stored as 30 give
            // TotalCaja = 500 + (50 + -30) = 520.
            caja.TotalCaja += (totalIngresos + totalSalidas);

            // Every field is read with .Value; GetCajaTicketStat fills them all, because each of
            // its aggregate queries returns exactly one row.
            CajaTicketStat ticketStat = GetCajaTicketStat(previsionName, cajaKey.CajaID, fechaInicial, fechaFinal.Value);
            caja.NumTicket = ticketStat.NumTickets.Value;
            caja.NumTicketCancelados = ticketStat.NumTicketsCancelados.Value;
            caja.TotalProductos = ticketStat.TotalVentasProducto.Value;
            caja.TotalProductosPeluqueria = ticketStat.TotalVentasProductoPeluqueria.Value;
            caja.TotalProductosEstetica = ticketStat.TotalVentasProductoEstetica.Value;
            // The share is a fraction, not a percentage: 300 of products out of 1200 of sales
            // gives 0.25. The numerator comes from ticket line totals and the denominator from
            // payment totals, so the three shares need not add up to 1. The guard avoids dividing
            // by zero when the range has no payments.
            if (caja.TotalVentas > 0)
                caja.TotalProductosPorcentaje = (float)(caja.TotalProductos / caja.TotalVentas);
            else
                caja.TotalProductosPorcentaje = 0;

            caja.TotalServicios = ticketStat.TotalVentasServicio.Value;
            caja.TotalServiciosPeluqueria = ticketStat.TotalVentasServicioPeluqueria.Value;
            caja.TotalServiciosEstetica = ticketStat.TotalVentasServicioEstetica.Value;
            if (caja.TotalVentas > 0)
                caja.TotalServiciosPorcentaje = (float)(caja.TotalServicios / caja.TotalVentas);
            else
                caja.TotalServiciosPorcentaje = 0;

            caja.TotalBonos = ticketStat.TotalVentasBono.Value;
            caja.TotalBonosPeluqueria = ticketStat.TotalVentasBonoPeluqueria.Value;
            caja.TotalBonosEstetica = ticketStat.TotalVentasBonoEstetica.Value;
            if (caja.TotalVentas > 0)
                caja.TotalBonosPorcentaje = (float)(caja.TotalBonos / caja.TotalVentas);
            else
                caja.TotalBonosPorcentaje = 0;

            // Average ticket is payment total over the count of non-cancelled tickets: 1200 over
            // 40 tickets gives 30, and zero tickets gives 0.
            caja.TicketMedio = (caja.NumTicket > 0) ? (caja.TotalVentas / caja.NumTicket) : 0;

            return caja;
        }

        /// <summary>
        /// Sums the cash movements of one caja within the range, grouped by whether their concept
        /// counts as income. Each returned Movimiento carries the summed Importe (null when the sum
        /// is NULL) and the concept's ingreso flag.
        /// </summary>
        public static List<Movimiento> GetIngresosYSalidasCajaByFecha(string previsionName, int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<Movimiento> rList = new List<Movimiento>();

            // A caja ID of 0 falls back to caja 1.
            if ((cajaID == 0) || cajaID.Equals(null))
            {
                cajaID = 1;
            }

            using (SqlCeConnection cn = new SqlCeConnection(ForecastFileManager.GetConnectionString(previsionName)))
            {
                cn.Open();
                // The inner join keeps only movements whose concept row exists, since the income
                // flag is read from the concept table.
                using (SqlCeCommand cmd = new SqlCeCommand(
                        "SELECT Sum(cajaMovimiento.importe) as importe,cajaMovimientoConcepto.ingreso FROM CajaMovimiento " +
                        "inner join CajaMovimientoConcepto on CajaMovimientoConcepto.cajaMovimientoConceptoID = CajaMovimiento.cajaMovimientoConceptoID " +
                        "WHERE cajaMovimiento.cajaID = @cajaID AND fecha BETWEEN @fechaInicial AND @fechaFinal" +
                        " GROUP BY (cajaMovimientoConcepto.ingreso)", cn))
                {
                    cmd.Parameters.Add("@cajaID", cajaID);
                    cmd.Parameters.Add("@fechaInicial", fechaInicial);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        Movimiento mov = new Movimiento();
                        // SUM yields NULL when every importe in the group is NULL, so the null is
                        // kept on the Movimiento rather than read as a decimal.
                        if (!reader.IsDBNull(0))
                        {
                            mov.Importe = reader.GetDecimal(0);
                        }
                        else
                        {
                            mov.Importe = null;
                        }
                        // GetCajaInfo uses this flag to decide whether the sum is added as income
                        // or taken as an outgoing.
                        mov.Ingreso = reader.GetBoolean(1);
                        rList.Add(mov);
                    }
                }
            }

            return rList;
        }

        /// <summary>
        /// Returns payment totals per payment type for closed, non-cancelled tickets of one caja in
        /// the range. With cajaID 0 it uses the caja with the lowest cajaID, found by the TOP(1)
        /// subquery, rather than caja 1 as the sibling methods do; otherwise it filters on the
        /// given ID.
        /// </summary>
        public static List<HistorialCaja> GetCajaHistorico(string previsionName, int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<HistorialCaja> rList = new List<HistorialCaja>();

            using (SqlCeConnection cn = new SqlCeConnection(ForecastFileManager.GetConnectionString(previsionName)))
            {
                cn.Open();
                if ((cajaID == 0) || cajaID.Equals(null))
                {
                    using (SqlCeCommand cmd = new SqlCeCommand(
                        "SELECT PagoTipo.pagoTipoID,SUM(TicketPago.importe) as total FROM Ticket " +
                        "inner join TicketPago on TicketPago.ticketID = Ticket.ticketID " +
                        "inner join PagoTipo on PagoTipo.pagoTipoID = TicketPago.pagoTipoID " +
                        "WHERE Ticket.cajaID IN (SELECT TOP(1) cajaID from Caja ORDER BY cajaID) " +
                        "AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 " +
                        "AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal " +
                        "GROUP BY (PagoTipo.pagoTipoID)", cn))
                    {
                        cmd.Parameters.Add("@cajaID", cajaID);
                        cmd.Parameters.Add("@fechaInicial", fechaInicial);
                        cmd.Parameters.Add("@fechaFinal", fechaFinal);

                        SqlCeDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            HistorialCaja historicalC = new HistorialCaja();
                            // The inner join to PagoTipo drops payments whose type is missing from
                            // that table; each remaining row gives a type ID and its summed
                            // amount.
                            historicalC.PagoTipoID = reader.GetInt32(0);
                            // A NULL total is kept as null, and GetCajaInfo then counts it as
                            // zero.
                            if (!reader.IsDBNull(1))
                            {
                                historicalC.Total = reader.GetDecimal(1);
                            }
                            else
                            {
                                historicalC.Total = null;
                            }
                            rList.Add(historicalC);
                        }
                    }
                }
                else
                {
                    // Same query and mapping as the branch above, but restricted to the caja
                    // passed in.
                    using (SqlCeCommand cmd = new SqlCeCommand(
                        "SELECT PagoTipo.pagoTipoID,SUM(TicketPago.importe) as total FROM Ticket " +
                        "inner join TicketPago on TicketPago.ticketID = Ticket.ticketID " +
                        "inner join PagoTipo on PagoTipo.pagoTipoID = TicketPago.pagoTipoID " +
                        "WHERE Ticket.cajaID = @cajaID " +
                        "AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 " +
                        "AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal " +
                        "GROUP BY (PagoTipo.pagoTipoID)", cn))
                    {
                        cmd.Parameters.Add("@cajaID", cajaID);
                        cmd.Parameters.Add("@fechaInicial", fechaInicial);
                        cmd.Parameters.Add("@fechaFinal", fechaFinal);

                        SqlCeDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            HistorialCaja historicalC = new HistorialCaja();
                            historicalC.PagoTipoID = reader.GetInt32(0);
                            if (!reader.IsDBNull(1))
                            {
                                historicalC.Total = reader.GetDecimal(1);
                            }
                            else
                            {
                                historicalC.Total = null;
                            }
                            rList.Add(historicalC);
                        }
                    }
                }
            }

            return rList;
        }

        /// <summary>
        /// Collects ticket counts and line sums for one caja by running five aggregate queries in
        /// sequence on one open connection. None of them has a GROUP BY, so each returns exactly
        /// one row and sets its fields once.
        /// </summary>
        public static CajaTicketStat GetCajaTicketStat(string previsionName, int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            CajaTicketStat cTicketStat = new CajaTicketStat();

            // A caja ID of 0 falls back to caja 1.
            if ((cajaID == 0) || cajaID.Equals(null))
            {
                cajaID = 1;
            }

            using (SqlCeConnection cn = new SqlCeConnection(ForecastFileManager.GetConnectionString(previsionName)))
            {
                cn.Open();

                // Counts closed tickets that were not cancelled; COUNT never returns NULL, so the
                // COALESCE leaves the value unchanged.
                string query =
                    "SELECT COALESCE(COUNT(*), 0)";
                query += " FROM Ticket";
                query += " WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND";
                query += " Ticket.fechaHora " + "BETWEEN " + "@fechaInicial" + " AND " + "@fechaFinal";
                using (SqlCeCommand cmd = new SqlCeCommand(query, cn))
                {
                    cmd.Parameters.Add("@cajaID", cajaID);
                    cmd.Parameters.Add("@fechaInicial", fechaInicial);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // COUNT arrives as an int, hence GetInt32.
                        cTicketStat.NumTickets = reader.GetInt32(0);
                    }
                }

                // Same count for closed tickets that were cancelled; this query differs from the
                // previous one only in cancelado = 1.
                query =
                    "SELECT COALESCE(COUNT(*), 0)";
                query += " FROM Ticket";
                query += " WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 1 AND";
                query += " Ticket.fechaHora " + "BETWEEN " + "@fechaInicial" + " AND " + "@fechaFinal";
                using (SqlCeCommand cmd = new SqlCeCommand(query, cn))
                {
                    cmd.Parameters.Add("@cajaID", cajaID);
                    cmd.Parameters.Add("@fechaInicial", fechaInicial);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        cTicketStat.NumTicketsCancelados = reader.GetInt32(0);
                    }
                }

                // Product line totals: the first column covers all products, and the next two only
                // those in department 1 or 2. Lines in any other department appear only in the
                // first column, so the two splits can add up to less than it. COALESCE turns the
                // NULL that SUM gives over no rows into 0.0, so GetDecimal does not fail on an
                // empty range.
                query =
                    "SELECT COALESCE(SUM(TicketLinea.totalLinea), 0.0) ," + //TotalProductos
                    "COALESCE(SUM(CASE WHEN Producto.departamentoID = 1 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0) Peluqueria," + //TotalPeluqueria 
                    "COALESCE(SUM(CASE WHEN Producto.departamentoID = 2 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0) Estetica"; //TotalEstetica 
                // The inner join to Producto limits this query to lines that carry a product;
                // service and bono lines have no matching product and drop out.
                query +=
                    " FROM Ticket INNER JOIN " +
                    "TicketLinea ON Ticket.ticketID = TicketLinea.ticketID INNER JOIN " +
                    "Producto ON TicketLinea.productoID = Producto.productoID ";
                query +=
                    "WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND " +
                    "Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
                using (SqlCeCommand cmd = new SqlCeCommand(query, cn))
                {
                    cmd.Parameters.Add("@cajaID", cajaID);
                    cmd.Parameters.Add("@fechaInicial", fechaInicial);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // The single aggregate row fills all three product fields at once.
                        cTicketStat.TotalVentasProducto = reader.GetDecimal(0);
                        cTicketStat.TotalVentasProductoPeluqueria = reader.GetDecimal(1);
                        cTicketStat.TotalVentasProductoEstetica = reader.GetDecimal(2);
                    }
                }

                // Same three columns for service lines; the join goes through servicioID, so only
                // service lines are summed.
                query =
                    "SELECT " +
                    "COALESCE(SUM(TicketLinea.totalLinea), 0.0) ," + //TotalServicios
                    "COALESCE(SUM(CASE WHEN Servicio.departamentoID = 1 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0)  Peluqueria," + //TotalPeluqueria
                    "COALESCE(SUM(CASE WHEN Servicio.departamentoID = 2 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0)  Estetica"; //TotalEstetica
                query +=
                    " FROM Ticket INNER JOIN " +
                    "TicketLinea ON Ticket.ticketID = TicketLinea.ticketID INNER JOIN " +
                    "Servicio ON TicketLinea.servicioID = Servicio.servicioID ";
                query +=
                    "WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND " +
                    "Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
                using (SqlCeCommand cmd = new SqlCeCommand(query, cn))
                {
                    cmd.Parameters.Add("@cajaID", cajaID);
                    cmd.Parameters.Add("@fechaInicial", fechaInicial);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        cTicketStat.TotalVentasServicio = reader.GetDecimal(0);
                        cTicketStat.TotalVentasServicioPeluqueria = reader.GetDecimal(1);
                        cTicketStat.TotalVentasServicioEstetica = reader.GetDecimal(2);
                    }
                }

                // Same again for bono lines, joined through bonoID.
                query =
                    "SELECT COALESCE(SUM(TicketLinea.totalLinea), 0.0) ," + //TotalBonos
                    "COALESCE(SUM(CASE WHEN Bono.departamentoID = 1 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0)  Peluqueria," + //TotalPeluqueria
                    "COALESCE(SUM(CASE WHEN Bono.departamentoID = 2 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0)  Estetica"; //TotalEstetica
                query +=
                    " FROM Ticket INNER JOIN " +
                    "TicketLinea ON Ticket.ticketID = TicketLinea.ticketID INNER JOIN " +
                    "Bono ON TicketLinea.bonoID = Bono.bonoID ";
                query +=
                    "WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND " +
                    "Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal ";
                using (SqlCeCommand cmd = new SqlCeCommand(query, cn))
                {
                    cmd.Parameters.Add("@cajaID", cajaID);
                    cmd.Parameters.Add("@fechaInicial", fechaInicial);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        cTicketStat.TotalVentasBono = reader.GetDecimal(0);
                        cTicketStat.TotalVentasBonoPeluqueria = reader.GetDecimal(1);
                        cTicketStat.TotalVentasBonoEstetica = reader.GetDecimal(2);
                    }
                }
            }

            return cTicketStat;
        }

        /// <summary>
        /// Lists every closed, non-cancelled ticket in the range in time order, with tax and line
        /// totals summed over its lines. Unlike the caja methods, it covers all cajas. The left
        /// join keeps tickets that have no lines, and COALESCE turns their sums into 0.
        /// </summary>
        public static List<TicketHistory> GetTicketsExtensoInformeByDate(string previsionName, DateTime fechaInicial, DateTime? fechaFinal)
        {
            List<TicketHistory> rList = new List<TicketHistory>();

            using (SqlCeConnection cn = new SqlCeConnection(ForecastFileManager.GetConnectionString(previsionName)))
            {
                cn.Open();
                using (SqlCeCommand cmd = new SqlCeCommand(
                            "SELECT " +
	                            "T.ticketCode," + //TicketCode
	                            "T.fechaHora," + //FechaHora
	                            "COALESCE(SUM(TL.totalImpuesto),0)," + //ImporteImpuesto
                                "COALESCE(SUM(TL.totalLinea),0)" + //TotalLinea
                            " FROM " +
	                            "Ticket T " +
                                "LEFT OUTER JOIN TicketLinea TL ON TL.ticketID = T.ticketID" +
                            " WHERE" +
	                            " T.cerrado = 1 AND T.cancelado = 0 " +
                                "AND (T.fechaHora between @fechaInicial and @fechaFinal)" +
                            " GROUP BY " +
	                            "T.ticketCode," +
	                            "T.fechaHora" +
                            " ORDER BY" +
	                            " T.fechaHora", cn))
                {
                    // Only the two dates are parameters here; there is no caja filter.
                    cmd.Parameters.Add("@fechaInicial", fechaInicial);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal ?? DateTime.Now);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Positions follow the SELECT list: code, time, tax sum, line sum.
                        TicketHistory th = new TicketHistory()
                        {
                            TicketCode = reader.GetString(0),
                            FechaHora = reader.GetDateTime(1),
                            ImporteImpuesto = reader.GetDecimal(2),
                            Total = reader.GetDecimal(3)
                        };
                        rList.Add(th);
                    }
                }
            }

            return rList;
        }

        /// <summary>
        /// Returns one row per calendar day in the range with that day's ticket count, tax sum and
        /// line total. The count is held in TicketCode as text, and FechaHora is the day at
        /// midnight.
        /// </summary>
        public static List<TicketHistory> GetTicketsAgrupadosInformeByDate(string previsionName, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<TicketHistory> rList = new List<TicketHistory>();

            using (SqlCeConnection cn = new SqlCeConnection(ForecastFileManager.GetConnectionString(previsionName)))
            {
                cn.Open();
                // CONVERT with style 103 writes a date as dd/mm/yyyy, and reading it back drops
                // the time, so a ticket at 14:35 groups under midnight of its day. The day's count
                // comes from the aux subquery over Ticket alone, because counting in the outer
                // query would give one row per ticket line: a day with 3 tickets of 2 lines each
                // would show 6. The outer inner join drops days whose tickets have no lines,
                // although aux still counts line-less tickets on days that do appear.
                using (SqlCeCommand cmd = new SqlCeCommand(
                    @"
                    SELECT 
	                    CONVERT(datetime, CONVERT(nvarchar, T.fechaHora, 103), 103) as fecha,
	                    aux.numTicket,
	                    SUM(TL.totalImpuesto) TL_Impuesto,
	                    SUM(TL.totalLinea) TL_Total
                    FROM 
	                    Ticket T INNER JOIN 
	                    TicketLinea TL ON TL.ticketID = T.ticketID LEFT OUTER JOIN
	                    (
		                    SELECT 
			                    CONVERT(datetime, CONVERT(nvarchar, T.fechaHora, 103), 103) as fecha,
			                    COUNT(T.ticketID) numTicket
		                    FROM 
			                    Ticket T
		                    WHERE
			                    T.cerrado = 1 AND T.cancelado = 0 
			                    AND (T.fechaHora between @fechaInicial and @fechaFinal)
		                    GROUP BY 
			                    CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103)
	                    )aux ON aux.fecha = CONVERT(datetime, CONVERT(nvarchar, T.fechaHora, 103), 103)
                    WHERE
	                    T.cerrado = 1 AND T.cancelado = 0 
	                    AND (T.fechaHora between @fechaInicial and @fechaFinal)
                    GROUP BY 
	                    CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103),
	                    aux.numTicket
                    ORDER BY 
	                    CONVERT(datetime, CONVERT(nvarchar, t.fechaHora, 103), 103)
                    ", cn))
                {
                    cmd.Parameters.Add("@fechaInicial", fechaInicial ?? SqlDateTime.MinValue.Value);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal ?? DateTime.Now);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // The per-day count comes back as an int and is turned into text to fit
                        // TicketCode.
                        TicketHistory th = new TicketHistory()
                        {
                            FechaHora = reader.GetDateTime(0),
                            TicketCode = reader.GetInt32(1).ToString(),
                            ImporteImpuesto = reader.GetDecimal(2),
                            Total = reader.GetDecimal(3)
                        };
                        rList.Add(th);
                    }
                }
            }

            return rList;
        }

        /// <summary>
        /// Lists each cash movement of one caja in the range with its date, employee, nickname,
        /// amount and concept text, in no set order since the query has no ORDER BY. The inner join
        /// drops movements whose employee row is missing, and a caja ID of 0 falls back to caja 1.
        /// </summary>
        public static List<CajaMovimientoEmpleado> GetCajaMovimientoByFecha(string previsionName, int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaMovimientoEmpleado> rList = new List<CajaMovimientoEmpleado>();

            if ((cajaID == 0) || cajaID.Equals(null))
            {
                cajaID = 1;
            }

            using (SqlCeConnection cn = new SqlCeConnection(ForecastFileManager.GetConnectionString(previsionName)))
            {
                cn.Open();
                using (SqlCeCommand cmd = new SqlCeCommand(
                        "SELECT CajaMovimiento.fecha, CajaMovimiento.empleadoID, Empleado.apodo as empleadoApodo, CajaMovimiento.importe, CajaMovimiento.concepto " +
                        "FROM CajaMovimiento inner join Empleado on Empleado.empleadoID = CajaMovimiento.empleadoID " +
                        "WHERE CajaMovimiento.cajaID = @cajaID AND CajaMovimiento.fecha BETWEEN @fechaInicial AND @fechaFinal", cn))
                {
                    cmd.Parameters.Add("@cajaID", cajaID);
                    cmd.Parameters.Add("@fechaInicial", fechaInicial);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        CajaMovimientoEmpleado cme = new CajaMovimientoEmpleado();
                        cme.Fecha = reader.GetDateTime(0);
                        cme.EmpleadoID = reader.GetGuid(1);
                        // A NULL nickname is kept as null; the other columns are read directly, so
                        // a NULL in any of them would make its getter throw.
                        if (!reader.IsDBNull(2))
                        {
                            cme.EmpleadoApodo = reader.GetString(2);
                        }
                        else
                        {
                            cme.EmpleadoApodo = null;
                        }
                        cme.Importe = reader.GetDecimal(3);
                        cme.Concepto = reader.GetString(4);

                        rList.Add(cme);
                    }
                }
            }

            return rList;
        }

        /// <summary>
        /// Breaks billing down by tax rate over closed, non-cancelled tickets of all cajas in the
        /// range, returning one FacturacionProduccion per combination of rate and tax name.
        /// </summary>
        public static List<FacturacionProduccion> GetDatosFacturacion(string previsionName, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<FacturacionProduccion> rList = new List<FacturacionProduccion>();

            using (SqlCeConnection cn = new SqlCeConnection(ForecastFileManager.GetConnectionString(previsionName)))
            {
                cn.Open();
                // Line totals include tax, so the net amount is totalLinea / (1 + rate/100) and
                // the tax is the remainder: 121 at 21 gives 100 net and 21 tax. Descuentos is list
                // price times quantity minus the charged total, for example 50 × 2 − 90 = 10. A
                // line belongs to department 1 or 2 through whichever of product, service or bono
                // it carries, read via the left joins. Everything is converted to FLOAT, so the
                // columns read back with GetDouble.
                using (SqlCeCommand cmd = new SqlCeCommand(
                    @"
                    SELECT
	                    CONVERT(FLOAT,TL.porcImpuesto),
	                    I.nombre nombreImpuesto,
	                    SUM ( CONVERT(FLOAT, TL.totalLinea) / (1 + 0.01 * CONVERT(FLOAT,TL.porcImpuesto)) ) FacturacionSinIVA,
	                    SUM ( CONVERT(FLOAT, TL.totalLinea) * ( 1- 1/ (1 + 0.01 * CONVERT(FLOAT,TL.porcImpuesto))) ) IVA,
	                    SUM ( CONVERT(FLOAT,(TL.pvp * TL.cantidad)) - CONVERT(FLOAT,TL.totalLinea) ) Descuentos,
	                    SUM 
		                    (CASE 
			                    WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 1) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 1) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 1)
				                    THEN CONVERT(FLOAT, TL.totalLinea) / (1 + 0.01 * CONVERT(FLOAT,TL.porcImpuesto)) 
			                    ELSE 0
		                    END) FacturacionPeluqueria,
	                    SUM 
		                    (CASE 
			                    WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 2) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 2) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 2)
				                    THEN CONVERT(FLOAT, TL.totalLinea) / (1 + 0.01 * CONVERT(FLOAT,TL.porcImpuesto)) 
			                    ELSE 0
		                    END) FacturacionEstetica,
	                    SUM 
		                    (CASE 
			                    WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 1) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 1) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 1)
				                    THEN  CONVERT(FLOAT, TL.totalLinea) * ( 1- 1/ (1 + 0.01 * CONVERT(FLOAT,TL.porcImpuesto)))
			                    ELSE 0
		                    END) FacturacionPeluqueriaCuota,
	                    SUM 
		                    (CASE 
			                    WHEN (TL.productoID IS NOT NULL AND P.departamentoID = 2) OR (TL.servicioID IS NOT NULL AND S.departamentoID = 2) OR (TL.bonoID IS NOT NULL AND B.departamentoID = 2)
				                    THEN  CONVERT(FLOAT, TL.totalLinea) * ( 1- 1/ (1 + 0.01 * CONVERT(FLOAT,TL.porcImpuesto)))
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
	                    SUM ( CONVERT(FLOAT,TL.totalLinea) ) FacturacionConIVA
                    FROM 
	                    Ticket		T	INNER JOIN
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
	                    I.nombre
                    ", cn))
                {
                    // The tax name comes from the Impuesto row whose porcIVA equals the line's
                    // rate and whose porcRE is 0; a rate with no such row still appears, with a
                    // NULL name.
                    cmd.Parameters.Add("@fechaInicial", fechaInicial ?? SqlDateTime.MinValue.Value);
                    cmd.Parameters.Add("@fechaFinal", fechaFinal ?? DateTime.Now);

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        FacturacionProduccion fp = new FacturacionProduccion();

                        // Column 0 is the rate converted to FLOAT in SQL, so it reads as a double.
                        fp.PorcImpuesto = reader.GetDouble(0);

                        // A missing tax name becomes an empty string, so callers never see null
                        // here.
                        if (!reader.IsDBNull(1))
                        {
                            fp.NombreImpuesto = reader.GetString(1);
                        }
                        else
                        {
                            fp.NombreImpuesto = String.Empty;
                        }

                        // Columns 2 to 11 follow the SELECT order, so adding or moving a column in
                        // the query means renumbering these indices too.
                        fp.FacturacionSinIVA = reader.GetDouble(2);
                        fp.IVA = reader.GetDouble(3);
                        fp.Descuentos = reader.GetDouble(4);
                        fp.FacturacionPeluqueria = reader.GetDouble(5);
                        fp.FacturacionEstetica = reader.GetDouble(6);
                        fp.FacturacionPeluqueriaCuota = reader.GetDouble(7);
                        fp.FacturacionEsteticaCuota = reader.GetDouble(8);
                        fp.FacturacionPeluqueriaTotal = reader.GetDouble(9);
                        fp.FacturacionEsteticaTotal = reader.GetDouble(10);
                        fp.FacturacionConIVA = reader.GetDouble(11);

                        rList.Add(fp);
                    }
                }
            }

            return rList;
        }
    }
}
