/*
 * Reads salon data from SQL Server Compact through the shared `DatabaseObj.Current` database and
 * maps each row into entity objects or summary totals. Every method builds a SQL string, binds its
 * inputs as parameters, executes it and reads columns by position, so each SELECT list must keep
 * the order the readers expect. Appointments take two passes: the appointments first, then their
 * services, which are attached to the appointments already loaded. Methods that take a till treat
 * 0 as "not given" and call `GetCajaID` to fill it before querying. The statistics methods filter
 * on an inclusive date range and mostly count only closed, non-cancelled tickets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Transactions;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Biz.Entity;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
    internal sealed partial class SPs
    {

        #region Agenda

        /// <summary>
        /// Returns appointments starting within the inclusive range, each with its services,
        /// optionally limited to one employee. Two queries with the same filter run in turn: the
        /// first builds the list, the second adds services to the appointments it finds there. The
        /// result is sorted by appointment start, and each appointment's services are sorted by
        /// their own start time.
        /// </summary>
        public static List<Agenda> GetEntradasAgendaMod(Guid? empleadoID, DateTime fechaInicio, DateTime fechaFin)
                {
                    // An empty Guid is treated the same as no employee, so both mean "all
                    // employees" in the SQL filter below.
                    if (empleadoID.Equals(Guid.Empty))
                        empleadoID = null;

                    List<Agenda> list = new List<Agenda>();
                    // The client name columns prefer the name typed on the appointment and fall
                    // back to the client record only when that is null or empty. In the employee
                    // filter, the OR on a null parameter lets appointments with no employee
                    // through as well; with a value set, only appointments whose RecursoID matches
                    // that employee remain.
                    string strSql = @"SELECT 
	                        A.AgendaID, 
	                        A.fechaInicio, 
	                        A.fechaFin, 
	                        C.ClienteID, 
	                        CASE WHEN A.nombreCliente IS NULL OR A.nombreCliente = '' THEN C.Nombre ELSE A.nombreCliente END nombreCliente,
	                        CASE WHEN A.apellidosCliente IS NULL OR A.apellidosCliente = '' THEN C.Apellidos ELSE A.apellidosCliente END apellidosCliente,
	                        S.ServicioID, 
	                        S.Nombre, 
	                        A.RecursoID,
	                        E.Nombre + ' ' + E.Apellidos, 
	                        A.observaciones, 
	                        A.ticketID,
                            A.citaRecursivaID,
                            A.ausencia
                        FROM 
	                        Agenda A
	                        LEFT OUTER JOIN Cliente C ON C.ClienteID = A.ClienteID
	                        LEFT OUTER JOIN Servicio S ON S.ServicioID = A.ServicioID
	                        LEFT OUTER JOIN Empleado E ON E.EmpleadoID = A.RecursoID
                        WHERE [fechaInicio] between @fechaInicio AND @fechaFin 
                        AND (E.empleadoID = COALESCE(@empleadoid, E.empleadoID) OR @empleadoid is null)
                        ORDER BY fechaInicio ";

                    DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);

                    // All three parameters are bound again for the second query below, because it
                    // runs on a new command object.
                    DatabaseObj.Current.AddInParameter(dbCam, "@empleadoid", DbType.Guid, empleadoID);
                    DatabaseObj.Current.AddInParameter(dbCam, "@fechaInicio", DbType.DateTime, fechaInicio);
                    DatabaseObj.Current.AddInParameter(dbCam, "@fechaFin", DbType.DateTime, fechaFin);

                    using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
                    {
                        while (reader.Read())
                        {
                            // Nullable columns map to null for ids and to an empty string for
                            // text. Columns 6 and 7 are selected but not read here, since services
                            // are loaded by the second query.
                            Agenda ag = new Agenda()
                            {
                                AgendaID = reader.GetInt32(0),
                                FechaInicio = reader.GetDateTime(1),
                                FechaFin = reader.GetDateTime(2),
                                ClienteID = reader.IsDBNull(3) ? (Guid?)null : reader.GetGuid(3),
                                ClienteNombre = !reader.IsDBNull(4) ? reader.GetString(4) : String.Empty,
                                ClienteApellidos = !reader.IsDBNull(5) ? reader.GetString(5) : String.Empty,
                                RecursoID = reader.IsDBNull(8) ? (Guid?)null : reader.GetGuid(8),
                                EmpleadoNombre = !reader.IsDBNull(9) ? reader.GetString(9) : String.Empty,
                                Comentario = !reader.IsDBNull(10) ? reader.GetString(10) : String.Empty,
                                TicketID = reader.IsDBNull(11) ? (int?)null : reader.GetInt32(11),
                                CitaRecursivaID = reader.IsDBNull(12) ? (int?)null : reader.GetInt32(12),
                                Ausencia = reader.GetBoolean(13) 
                            };

                            list.Add(ag);
                        }
                    }

                    // The WHERE clause repeats the first query's date and employee filter, so the
                    // services returned belong to the same appointments. The inner joins leave out
                    // appointments with no services, which keep an empty service list.
                    strSql = @"SELECT 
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
	                    Servicio S ON S.ServicioID = AgS.ServicioID LEFT OUTER JOIN 
	                    Empleado E ON E.EmpleadoID = A.RecursoID
                    WHERE 
	                    fechaInicio between @fechaInicio AND @fechaFin AND 
	                    (E.empleadoID = COALESCE(@empleadoid, E.empleadoID) OR @empleadoid is null)
                    ORDER BY 
	                    AgS.HoraInicio";

                    dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);
                    DatabaseObj.Current.AddInParameter(dbCam, "@empleadoid", DbType.Guid, empleadoID);
                    DatabaseObj.Current.AddInParameter(dbCam, "@fechaInicio", DbType.DateTime, fechaInicio);
                    DatabaseObj.Current.AddInParameter(dbCam, "@fechaFin", DbType.DateTime, fechaFin);


                    using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
                    {
                        while (reader.Read())
                        {
                            // The appointment id links this service row back to an appointment in
                            // the list.
                            int agendaID = reader.GetInt32(0);
                            AgendaServicio agS = new AgendaServicio
                            {
                                AgendaServicioID = reader.GetInt32(1),
                                HoraInicio = reader.GetDateTime(2),
                                HoraFin = reader.GetDateTime(3),
                                ServicioID = reader.GetInt64(4),
                                Nombre = reader.GetString(5),
                                Pvp = reader.GetDecimal(6)
                            };
                            // Control de tiempo medio nulo
                            if (!reader.IsDBNull(7))
                                agS.TiempoMedio = reader.GetDateTime(7).TimeOfDay;
                            else
                                agS.TiempoMedio = new TimeSpan(0, 5, 0);

                            // Control de tiempo de transicion nulo
                            if (!reader.IsDBNull(8))
                                agS.TiempoTransicion = reader.GetDateTime(8).TimeOfDay;
                            else
                                agS.TiempoTransicion = null;

                            // Each service row does a linear search of the list for its
                            // appointment. If the two queries' filters ever differed, services
                            // whose appointment was not loaded would be dropped by the null check
                            // instead of throwing.
                            Agenda ag = list.Where(c => c.AgendaID == agendaID).FirstOrDefault();
                            if(ag != null)
                            ag.Servicios.Add(agS);

                        }
                    }

                    return list;
        }

        #endregion

        #region Recurso

        /// <summary>
        /// Returns the resources of one type, sorted by name. Since every row shares the filtered
        /// type, ordering by type first has no effect.
        /// </summary>
        public static List<RecursoRow> Recurso_GetListBy_RecursoTipo(int? recursoTipoID)
        {
            List<RecursoRow> list = new List<RecursoRow>();

            // `SELECT *` is read by position, so the reader below depends on the table's column
            // order: id, name, type, active flag.
            string strSql = @"SELECT * FROM Recurso WHERE recursoTipoID = @recursoTipoID ORDER BY recursoTipoID,nombre";

            DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);
            // A null type is passed as DBNull; comparing a column with NULL using = matches no
            // rows, so a null argument returns an empty list.
            DatabaseObj.Current.AddInParameter(dbCam, "@recursoTipoID", DbType.Int32, recursoTipoID.HasValue ? recursoTipoID.Value : (object)DBNull.Value);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                while (reader.Read())
                {
                    RecursoRow recursoRow = new RecursoRow();
                    // The active flag is the only nullable column handled here, so a resource with
                    // no flag comes back with `Activo` null.
                    recursoRow.RecursoID = reader.GetGuid(0);
                    recursoRow.Nombre = reader.GetString(1);
                    recursoRow.RecursoTipoID = reader.GetInt32(2);
                    if (!reader.IsDBNull(3))
                        recursoRow.Activo = reader.GetBoolean(3);
                    else
                        recursoRow.Activo = null;

                    list.Add(recursoRow);
                }
            }

            return list;
        }

        #endregion

        #region Ticket

        /// <summary>
        /// Returns the ids of tickets on a till that are neither closed nor cancelled. A null or
        /// zero till makes the method ask `GetCajaID` for one before querying.
        /// </summary>
        public static List<TicketOpen> GetOpenTickets(int? cajaID)
        {
            int cajaIDValidate;

            List<TicketOpen> list = new List<TicketOpen>();

            // `Equals(null)` on an `int?` is true when it has no value, and the short-circuit
            // keeps `.Value` from being read on a null.
            if (cajaID.Equals(null) || cajaID.Value == 0)
            {
                GetCajaID(out cajaIDValidate);
            }
            else
            {
                cajaIDValidate = (int)cajaID;
            }

            // "Open" means both flags are 0; a cancelled ticket is excluded even if it was never
            // closed.
            string strSql = @"SELECT ticketID FROM Ticket WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 0 AND Ticket.cancelado = 0";

            DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);

            DatabaseObj.Current.AddInParameter(dbCam, "@cajaID", DbType.Int32, cajaIDValidate);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                while (reader.Read())
                {
                    TicketOpen ticket = new TicketOpen();
                    ticket.TicketID = reader.GetInt32(0);

                    list.Add(ticket);
                }
            }

            return list;

        }
        #endregion

        #region Stats


        /// <summary>
        /// Returns the cash movements of one till within the inclusive date range, for one employee
        /// or, when none is given, for all. There is no ORDER BY, so rows come back in whatever
        /// order the engine produces.
        /// </summary>
        public static List<CajaMovimientoEmpleado> GetCajaMovimientoByFecha(int cajaID, Guid? empleadoID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaMovimientoEmpleado> list = new List<CajaMovimientoEmpleado>();
            // An empty Guid becomes null so the COALESCE below falls back to each row's own
            // employee and matches every movement.
            if (empleadoID.Equals(Guid.Empty))
                empleadoID = null;
            // A zero till id is replaced through the out parameter before the query is built.
            if (cajaID == 0 || cajaID.Equals(null))
                GetCajaID(out cajaID);
            // The inner join with Empleado drops movements whose employee has no matching row,
            // which is why `EmpleadoID` can be read below without a null check.
            string strSql = @"SELECT CajaMovimiento.fecha, CajaMovimiento.empleadoID, Empleado.apodo as empleadoApodo, CajaMovimiento.factorconversion, CajaMovimiento.importe, CajaMovimiento.concepto FROM CajaMovimiento inner join Empleado on Empleado.empleadoID = CajaMovimiento.empleadoID WHERE CajaMovimiento.cajaID = @cajaID AND CajaMovimiento.empleadoID = COALESCE(@empleadoid,CajaMovimiento.empleadoID) AND CajaMovimiento.fecha BETWEEN @fechaInicial AND @fechaFinal";
            DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(dbCam, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(dbCam, "@empleadoid", DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                while (reader.Read())
                {
                    // Only the nickname and conversion factor may be null; the date, employee,
                    // amount and concept columns are read directly and would throw on a null.
                    CajaMovimientoEmpleado cajaMovimiento = new CajaMovimientoEmpleado()
                    {
                        Fecha = reader.GetDateTime(0),
                        EmpleadoID = reader.GetGuid(1),
                        EmpleadoApodo = !reader.IsDBNull(2) ? reader.GetString(2):null,
                        FactorConversion = reader.IsDBNull(3) ? (decimal?)null : reader.GetDecimal(3),
                        Importe = reader.GetDecimal(4),
                        Concepto = reader.GetString(5)
                    };
                    list.Add(cajaMovimiento);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns client balance movements paid with payment type 4 within the inclusive range,
        /// with each amount's sign reversed. A movement with several type 4 payment rows appears
        /// once per row.
        /// </summary>
        public static List<CajaMovimientoTarjeta> GetCajaMovimientoSaldoTarjetaByFecha(DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaMovimientoTarjeta> list = new List<CajaMovimientoTarjeta>();
            // The type is compared with the string '4', which the engine converts to the numeric
            // column type before matching.
            string strSql = @"SELECT csm.fechaHora, csm.importe FROM ClienteSaldoMovimiento AS csm INNER JOIN ClienteSaldoMovimientoPago AS csmp 
                    ON csm.clienteSaldoMovimientoID = csmp.clienteSaldoMovimientoID INNER JOIN PagoTipo AS p ON csmp.pagoTipoID = p.pagoTipoID
                    WHERE p.pagoTipoID = '4' AND csm.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
            DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                while (reader.Read())
                {
                    // Both branches of the amount expression negate the value: -25.00 becomes
                    // 25.00, because 0 - (-25.00) is 25.00, and 25.00 becomes -25.00, because
                    // 25.00 * -1 is -25.00.
                    CajaMovimientoTarjeta cajaMovimientoTarjeta = new CajaMovimientoTarjeta()
                    {
                        Fecha = reader.GetDateTime(0),
                        Importe = reader.GetDecimal(1) < 0 ? 0 - reader.GetDecimal(1) : (reader.GetDecimal(1) * -1)
                    };
                    list.Add(cajaMovimientoTarjeta);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the client balance movements whose timestamp equals the given moment exactly,
        /// each with a payment id and a ticket id. A null date is bound as DBNull, which matches no
        /// rows, so it returns an empty list.
        /// </summary>
        public static List<ClienteSaldoHistory> GetClienteSaldoMovimientoByUniqueDate(DateTime? fechaMovimiento)
        {
            List<ClienteSaldoHistory> list = new List<ClienteSaldoHistory>();
            // When a movement has no ticket of its own, the ticket is taken from a ticket of the
            // same client stamped at most two seconds after the movement. For example, a movement
            // at 10:00:01 matches a ticket at 10:00:02, because it falls between 10:00:00 and
            // 10:00:02. Both joins are outer joins, so one movement can produce several rows if it
            // has several payment rows or several tickets fall inside that window.
            string strSql = @"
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
	                        csm.fechaHora = @fechaInicial 
                        ";
            DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaInicial", DbType.DateTime, fechaMovimiento.HasValue ? fechaMovimiento.Value : (object)DBNull.Value);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                while (reader.Read())
                {
                    // A missing payment id or ticket id becomes 0 instead of null, so a caller
                    // cannot tell "none" from an id of 0.
                    ClienteSaldoHistory clienteSaldoHistory = new ClienteSaldoHistory
                    {
                        ClienteSaldoMovimientoID = reader.GetInt32(0),
                        ClienteSaldoMovimientoPago = !reader.IsDBNull(1) ? reader.GetInt32(1) : 0,
                        ClienteID = reader.GetGuid(2),
                        FechaHora = reader.GetDateTime(3),
                        Importe = reader.GetDecimal(4),
                        Concepto = !reader.IsDBNull(5) ? reader.GetString(5) : String.Empty,
                        TicketID = !reader.IsDBNull(6) ? reader.GetInt32(6) : 0
                    };
                    list.Add(clienteSaldoHistory);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns one row per type 4 ticket payment within the inclusive range, with the ticket's
        /// date, the payment amount and the ticket id. Only the cancelled flag is checked, so
        /// tickets that are still open are included as well.
        /// </summary>
        public static List<CajaMovimientoTarjeta> GetCajaMovimientoTicketTarjetaByFecha(DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaMovimientoTarjeta> list = new List<CajaMovimientoTarjeta>();
            // Dates are filtered on the ticket's own timestamp, not on the payment.
            string strSql = @"SELECT t.fechaHora, tp.importe, t.ticketID 
                    FROM TicketPago AS tp 
                    INNER JOIN PagoTipo AS p ON tp.pagoTipoID = p.pagoTipoID 
                    INNER JOIN Ticket AS t ON t.ticketID = tp.ticketID 
                    WHERE tp.pagoTipoID = '4' 
                    AND t.cancelado = 'false'  
                    AND t.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
            DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                while (reader.Read())
                {
                    CajaMovimientoTarjeta cajaMovimientoTarjeta = new CajaMovimientoTarjeta()
                    {
                        Fecha = reader.GetDateTime(0),
                        Importe = reader.GetDecimal(1),
                        TicketID = reader.GetInt32(2)
                    };
                    list.Add(cajaMovimientoTarjeta);
                }
            }
            return list;
        }

        /// <summary>
        /// Builds one summary for a till and inclusive date range: the counts of closed tickets
        /// that were and were not cancelled, and the sales of products, services and vouchers, each
        /// split into two departments. One command is reused for every query; only its text
        /// changes, so the till and date parameters bound once apply to all five statements.
        /// </summary>
        public static CajaTicketStat GetCajaTicketStat(int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            CajaTicketStat cajaTicketStat = new CajaTicketStat();
            if (cajaID == 0 || cajaID.Equals(null))
                GetCajaID(out cajaID);
            // COUNT always returns one row, so the COALESCE never changes the result; the count is
            // 0 when no tickets match.
            string strSql = @"SELECT COALESCE(COUNT(*), 0) FROM Ticket WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
            DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(dbCam, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaFinal", DbType.DateTime, fechaFinal);
            // The `as int?` cast gives null rather than throwing if the scalar is not a boxed int.
            cajaTicketStat.NumTickets = DatabaseObj.Current.ExecuteScalar(dbCam) as int?;
            // Same count as above, but for tickets that are closed and also cancelled.
            dbCam.CommandText = "SELECT COALESCE(COUNT(*), 0) FROM Ticket WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 1 AND Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
            cajaTicketStat.NumTicketsCancelados = DatabaseObj.Current.ExecuteScalar(dbCam) as int?;
            // ventas producto
            dbCam.CommandText =
                    @"SELECT COALESCE(SUM(TicketLinea.totalLinea), 0.0) ,
	                                    COALESCE(SUM(CASE WHEN Producto.departamentoID = 1 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0) Peluqueria,
	                                    COALESCE(SUM(CASE WHEN Producto.departamentoID = 2 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0) Estetica
                                FROM Ticket INNER JOIN 
                                    TicketLinea ON Ticket.ticketID = TicketLinea.ticketID INNER JOIN 
                                    Producto ON TicketLinea.productoID = Producto.productoID 
                                WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND
                                    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
            // The inner join with Producto keeps only product lines. In the split, department 1 is
            // summed as Peluqueria and department 2 as Estetica; lines in any other department
            // count only in the total. For example, lines of 20 (department 1), 30 (department 2)
            // and 10 (department 3) give 60, 20 and 30. An aggregate with no GROUP BY always
            // returns one row, and the COALESCE calls turn the empty-set NULLs into 0, so
            // `GetDecimal` never sees a null.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                if (reader.Read())
                {
                    cajaTicketStat.TotalVentasProducto = reader.GetDecimal(0);
                    cajaTicketStat.TotalVentasProductoPeluqueria = reader.GetDecimal(1);
                    cajaTicketStat.TotalVentasProductoEstetica = reader.GetDecimal(2);
                }
            }
            // ventas servicio
            dbCam.CommandText = @"	SELECT 
                                        COALESCE(SUM(TicketLinea.totalLinea), 0.0) ,
	                                    COALESCE(SUM(CASE WHEN Servicio.departamentoID = 1 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0)  Peluqueria,
	                                    COALESCE(SUM(CASE WHEN Servicio.departamentoID = 2 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0)  Estetica
                                    FROM Ticket INNER JOIN 
                                        TicketLinea ON Ticket.ticketID = TicketLinea.ticketID INNER JOIN 
                                        Servicio ON TicketLinea.servicioID = Servicio.servicioID 
                                    WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND 
                                        Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal";
            // Same split as for products, restricted to service lines by the inner join with
            // Servicio.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                if (reader.Read())
                {
                    cajaTicketStat.TotalVentasServicio = reader.GetDecimal(0);
                    cajaTicketStat.TotalVentasServicioPeluqueria = reader.GetDecimal(1);
                    cajaTicketStat.TotalVentasServicioEstetica = reader.GetDecimal(2);
                }
            }
            //ventas bonos
            dbCam.CommandText = @"SELECT COALESCE(SUM(TicketLinea.totalLinea), 0.0) ,
	                                COALESCE(SUM(CASE WHEN Bono.departamentoID = 1 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0)  Peluqueria,
	                                COALESCE(SUM(CASE WHEN Bono.departamentoID = 2 THEN COALESCE(TicketLinea.totalLinea, 0) ELSE 0 END), 0.0)  Estetica
                                FROM Ticket INNER JOIN 
                                    TicketLinea ON Ticket.ticketID = TicketLinea.ticketID INNER JOIN 
                                    Bono ON TicketLinea.bonoID = Bono.bonoID 
                                WHERE Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND 
                                    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal ";
            // Same split again, restricted to voucher lines by the inner join with Bono.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                if (reader.Read())
                {
                    cajaTicketStat.TotalVentasBono = reader.GetDecimal(0);
                    cajaTicketStat.TotalVentasBonoPeluqueria = reader.GetDecimal(1);
                    cajaTicketStat.TotalVentasBonoEstetica = reader.GetDecimal(2);
                }
            }
            return cajaTicketStat;
        }

        /// <summary>
        /// Sums the invitation and points-payment columns of a till's closed, non-cancelled tickets
        /// within the inclusive date range. A zero till id is replaced through `GetCajaID` first.
        /// </summary>
        public static CajaPuntosInvitacionesDescuentos GetCajaPuntosInvitacionesDescuentos(int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            CajaPuntosInvitacionesDescuentos cajaPuntosInvitacionesDescuentos = new CajaPuntosInvitacionesDescuentos();
            if (cajaID == 0 || cajaID.Equals(null))
                GetCajaID(out cajaID);
            // SUM without GROUP BY returns one row even when no tickets match, but its values are
            // then NULL, which the reader below turns into 0.
            string strSql = @"
                SELECT 
	                SUM(invitacion) invitacion,
	                SUM(pagoPorPuntos) pagoPorPuntos
                FROM 
	                Ticket 
                WHERE 
	                Ticket.cajaID = @cajaID AND Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND 
	                Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal";

            DbCommand dbCam = DatabaseObj.Current.GetSqlStringCommand(strSql);
            DatabaseObj.Current.AddInParameter(dbCam, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dbCam, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCam))
            {
                if (reader.Read())
                {
                    // `GetDecimal` expects both summed columns to come back as decimal; a NULL sum
                    // is stored as 0.
                    cajaPuntosInvitacionesDescuentos.Invitaciones = (reader.IsDBNull(0) ? 0 : reader.GetDecimal(0));
                    cajaPuntosInvitacionesDescuentos.Puntos = (reader.IsDBNull(1) ? 0 : reader.GetDecimal(1));
                }
            }
            return cajaPuntosInvitacionesDescuentos;
        }
        #endregion
    }
}
