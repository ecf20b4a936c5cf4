/*
 * Builds register-shift statistics and manages the shift lifecycle for a cash register.
 * GetCajaInfo gathers cash deposits and withdrawals, account-balance payments, per-payment-type
 * ticket totals, invitation and points totals and ticket counts over a date range. It folds them
 * into one CajaInfo whose TotalCaja is the cash expected on top of the opening float. AbrirCaja
 * inserts a new history row only when the register's latest row is closed. CerrarCaja must follow
 * it: it recomputes totals from that row's start date, books any discrepancy and float adjustment
 * as cash movements, stamps the closing time, syncs shifts and sends notifications. The remaining
 * methods pass queries through to SPs, except the card listing, which merges two sources.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data;
using System.Transactions;
using System.Data.SqlServerCe;
using System.ComponentModel;
using System.Data;
using System.Management;
using Microsoft.Practices.EnterpriseLibrary.Data.SqlCe;


using ixsaNex.Pridabex.Biz.AppServices.SyncSales;
using System.Windows.Resources;
using System.Windows;

namespace ixsaNex.Pridabex.Biz
{
    public partial class VentaService : CommonService, IVenta
    {
        #region GetCajaStats

        /// <summary>
        /// Returns stats for the register between fechaInicial and fechaFinal; a null key becomes a
        /// default CajaRowKey and a missing end date means now. Each region reads its own stored
        /// query, and TotalCaja collects only the cash-affecting pieces while the other totals are
        /// kept separately.
        /// </summary>
        public CajaInfo GetCajaInfo(CajaRowKey cajaKey, DateTime fechaInicial, DateTime? fechaFinal)
        {
            CajaInfo cajaInfo = new CajaInfo();
            if (cajaKey == null)
            {
                cajaKey = new CajaRowKey();
            }
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            #region Ingresos y retiradas de efectivo segunda moneda

            List<Movimiento> movimientosIngresosYSalidas = SPs.GetIngresosYSalidasCajaByFecha(cajaKey.CajaID, fechaInicial, fechaFinal.Value);
            var totalIngresosSegundaMoneda = 0M;
            var totalRetiradasSegundaMoneda = 0M;
            cajaInfo.TotalCaja = 0M;
            // Rows without an Importe are skipped. Deposits add their Importe, while withdrawals
            // always reduce the total whatever sign the stored Importe has: a withdrawal stored as
            // 30 or as -30 moves totalRetiradasSegundaMoneda by -30 either way.
            foreach (var mov in movimientosIngresosYSalidas.Where(mov => mov.Importe.HasValue))
            {
                if (mov.Ingreso)
                    totalIngresosSegundaMoneda += mov.Importe.Value;
                else
                {
                    if (mov.Importe.Value > 0)
                        totalRetiradasSegundaMoneda -= mov.Importe.Value;
                    else
                        totalRetiradasSegundaMoneda += mov.Importe.Value;
                }
            }
            // Net of deposits and withdrawals from the first query; the same two sums are also
            // added into TotalCaja after the history loop.
            cajaInfo.TotalIngresoRetiradaEfectivo = totalIngresosSegundaMoneda + totalRetiradasSegundaMoneda;

            #endregion Ingresos y retiradas de efectivo segunda moneda

            #region Ingresos y retiradas de efectivo

            var totalIngreso = 0M;
            var totalRetirada = 0M;
            var totalIngresosMonedaOriginal = 0M;
            var totalRetiradasMonedaOriginal = 0M;
            // The second query follows the same sign rule and also accumulates amounts divided by
            // each row's FactorConversion, so that value must be present on every row with an
            // Importe or .Value throws.
            foreach (var mov in SPs.GetIngresosYSalidasCajaByFechaSegundaMoneda(cajaKey.CajaID, fechaInicial, fechaFinal.Value).Where(mov => mov.Importe.HasValue))
            {
                if (mov.Ingreso)
                {
                    totalIngreso += mov.Importe.Value;
                    totalIngresosMonedaOriginal += (mov.Importe.Value / mov.FactorConversion.Value);
                }
                else
                {
                    if (mov.Importe.Value > 0)
                    {
                        totalRetirada -= mov.Importe.Value;
                        totalRetiradasMonedaOriginal -= (mov.Importe.Value / mov.FactorConversion.Value);
                    }
                    else
                    {
                        totalRetirada += mov.Importe.Value;
                        totalRetiradasMonedaOriginal += (mov.Importe.Value / mov.FactorConversion.Value);
                    }
                }
            }

            // Only the unconverted sums are exposed here; the expected-cash total further down
            // uses totalIngresosMonedaOriginal and totalRetiradasMonedaOriginal instead.
            cajaInfo.TotalIngresoRetiradaEfectivoSegundaMoneda = totalIngreso + totalRetirada;
            #endregion Ingresos y retiradas de efectivo

            #region Saldo Efectivo
            // Balance payments are filtered by date only, with no register ID, so account payments
            // from every register in the range count here. Cash balance payments (PagoTipoID 2)
            // count net of change: Importe 40 with Cambio 5 adds 35.
            List<ClienteSaldoMovimientoPagoRow> saldoMovimientosPagos = SPs.GetClienteSaldoMovimientoByFecha(fechaInicial, fechaFinal);
            decimal saldoEfectivo = saldoMovimientosPagos
                .Where(saldoMovimientoPago => saldoMovimientoPago.PagoTipoID == (int)EnumPago.Efectivo)
                .Sum(saldoMovimientoPago => saldoMovimientoPago.Importe - saldoMovimientoPago.Cambio);
            cajaInfo.TotalEntregaCuentaEfectivo = saldoEfectivo;

            #endregion Saldo Efectivo

            #region Saldo Tarjeta

            // Card, invitation and points balance payments (types 4, 3 and 6) sum Importe without
            // subtracting change.
            decimal saldoTarjeta = saldoMovimientosPagos
                .Where(saldoMovimientoPago => saldoMovimientoPago.PagoTipoID == (int)EnumPago.TarjetaDebito)
                .Sum(saldoMovimientoPago => saldoMovimientoPago.Importe);
            cajaInfo.TotalEntregaCuentaTarjeta = saldoTarjeta;

            #endregion Saldo Tarjeta

            #region Saldo Invitaciones

            decimal saldoInvitaciones = saldoMovimientosPagos
                .Where(saldoMovimientoPago => saldoMovimientoPago.PagoTipoID == (int)EnumPago.Invitacion)
                .Sum(saldoMovimientoPago => saldoMovimientoPago.Importe);
            // TotalInvitaciones and TotalPuntos are assigned here and only added to later by the
            // history loop and the invitations-and-points query, so this region must run before
            // them; the reset block below does not touch them.
            cajaInfo.TotalInvitaciones = saldoInvitaciones;

            #endregion Saldo Invitaciones

            #region Saldo Puntos
            decimal saldoPuntos = saldoMovimientosPagos
                .Where(saldoMovimientoPago => saldoMovimientoPago.PagoTipoID == (int)EnumPago.PuntosFidelidad)
                .Sum(saldoMovimientoPago => saldoMovimientoPago.Importe);
            cajaInfo.TotalPuntos = saldoPuntos;

            #endregion Saldo Puntos

            // Resets the totals the history loop accumulates with +=, so they start from zero for
            // this call.
            cajaInfo.TotalEfectivo = 0;
            cajaInfo.TotalEfectivoSegundaMoneda = 0;
            cajaInfo.TotalSaldos = 0;
            cajaInfo.TotalTarjeta = 0;
            cajaInfo.TotalVentas = 0;
            var query = from cajas in SPs.GetCajaHistorico(cajaKey.CajaID, fechaInicial, fechaFinal.Value)
                        select cajas;
            // Each history row adds its Total to one bucket chosen by PagoTipoID, and every row,
            // including types the switch does not match, then adds its Total to TotalVentas. A
            // missing Total or Cambio counts as 0.
            foreach (HistorialCaja dr in query)
            {
                switch (dr.PagoTipoID)
                {
                    case 1:
                        {
                            cajaInfo.TotalSaldos += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            break;
                        }
                    // Type 2 counts toward both TotalEfectivo and the expected cash TotalCaja.
                    case 2:
                        {
                            cajaInfo.TotalEfectivo += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            cajaInfo.TotalCaja += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            break;
                        }
                    case 3:
                        {
                            cajaInfo.TotalInvitaciones += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            break;
                        }
                    case 5:
                        {
                            cajaInfo.TotalOtros += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            break;
                        }
                    case 4:
                        {
                            cajaInfo.TotalTarjeta += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            break;
                        }
                    case 6:
                        {
                            cajaInfo.TotalPuntos += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            break;
                        }
                    // Type 7 adds its Total to the second-currency cash and TotalCaja, then
                    // subtracts Cambio from TotalEfectivo, TotalCaja and TotalVentas. Example:
                    // Total 50, Cambio 5 gives TotalEfectivoSegundaMoneda +50, TotalCaja +45,
                    // TotalEfectivo -5 and, after the shared line below the switch, TotalVentas
                    // +45.
                    case 7:
                        {
                            cajaInfo.TotalEfectivoSegundaMoneda += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            cajaInfo.TotalCaja += (!dr.Total.HasValue ? 0 : dr.Total.Value);
                            cajaInfo.TotalEfectivo -= (!dr.Cambio.HasValue ? 0 : dr.Cambio.Value);
                            cajaInfo.TotalCaja -= (!dr.Cambio.HasValue ? 0 : dr.Cambio.Value);
                            cajaInfo.TotalVentas -= (!dr.Cambio.HasValue ? 0 : dr.Cambio.Value);
                            break;
                        }
                }
                cajaInfo.TotalVentas += (!dr.Total.HasValue ? 0 : dr.Total.Value);
            }
            // Expected cash adds the first query's net movements, the second query's converted
            // deposits and withdrawals, and the net cash balance payments to the cash ticket
            // payments already summed. CerrarCaja compares the opening float plus this value with
            // the counted cash.
            cajaInfo.TotalCaja += totalIngresosSegundaMoneda + totalRetiradasSegundaMoneda + totalIngresosMonedaOriginal + totalRetiradasMonedaOriginal + saldoEfectivo;

            #region Invitaciones Y Puntos

            // Adds further invitation and points amounts on top of the balance and history totals
            // already gathered.
            var invitacionesPuntos = SPs.GetCajaPuntosInvitacionesDescuentos(cajaKey.CajaID, fechaInicial, fechaFinal.Value);
            cajaInfo.TotalInvitaciones += invitacionesPuntos.Invitaciones;
            cajaInfo.TotalPuntos += invitacionesPuntos.Puntos;

            #endregion Invitaciones Y Puntos

            #region Ticket Stat

            // Counters and per-category sales keep their defaults when the stored query returns
            // null for them.
            CajaTicketStat ticketStat = SPs.GetCajaTicketStat(cajaKey.CajaID, fechaInicial, fechaFinal.Value);
            if (ticketStat.NumTickets.HasValue)
                cajaInfo.NumTicket = ticketStat.NumTickets.Value;
            if (ticketStat.NumTicketsCancelados.HasValue)
                cajaInfo.NumTicketCancelados = ticketStat.NumTicketsCancelados.Value;
            if (ticketStat.TotalVentasProducto.HasValue)
                cajaInfo.TotalProductos = ticketStat.TotalVentasProducto.Value;
            cajaInfo.TotalProductosEstetica = ticketStat.TotalVentasProductoEstetica ?? 0;
            cajaInfo.TotalProductosPeluqueria = ticketStat.TotalVentasProductoPeluqueria ?? 0;
            // The Porcentaje fields are fractions of TotalVentas, not percentages: products 150
            // out of sales 600 gives 0.25. They stay 0 when TotalVentas is zero or negative, which
            // also avoids dividing by zero.
            cajaInfo.TotalProductosPorcentaje = cajaInfo.TotalVentas > 0 ? (float)(cajaInfo.TotalProductos / cajaInfo.TotalVentas) : 0;
            if (ticketStat.TotalVentasServicio.HasValue)
                cajaInfo.TotalServicios = ticketStat.TotalVentasServicio.Value;
            cajaInfo.TotalServiciosEstetica = ticketStat.TotalVentasServicioEstetica ?? 0;
            cajaInfo.TotalServiciosPeluqueria = ticketStat.TotalVentasServicioPeluqueria ?? 0;
            cajaInfo.TotalServiciosPorcentaje = cajaInfo.TotalVentas > 0 ? (float)(cajaInfo.TotalServicios / cajaInfo.TotalVentas) : 0;
            if (ticketStat.TotalVentasBono.HasValue)
                cajaInfo.TotalBonos = ticketStat.TotalVentasBono.Value;
            cajaInfo.TotalBonosEstetica = ticketStat.TotalVentasBonoEstetica ?? 0;
            cajaInfo.TotalBonosPeluqueria = ticketStat.TotalVentasBonoPeluqueria ?? 0;
            cajaInfo.TotalBonosPorcentaje = cajaInfo.TotalVentas > 0 ? (float)(cajaInfo.TotalBonos / cajaInfo.TotalVentas) : 0;
            // Average ticket: sales 500 over 20 tickets gives 25; it is 0 when there are no
            // tickets.
            cajaInfo.TicketMedio = cajaInfo.NumTicket > 0 ? cajaInfo.TotalVentas / (decimal)cajaInfo.NumTicket : 0m;

            #endregion Ticket Stat
            // Billing data uses only the dates, not the register key.
            VentaHistoryService service = new VentaHistoryService();
            cajaInfo.DatosFacturacion = service.GetDatosFacturacion(fechaInicial, fechaFinal);

            return cajaInfo;
        }

        #endregion GetCajaStats

        #region AbrirCaja

        /// <summary>
        /// Opens a new shift with the given opening float. It fails when the register's latest
        /// history row is still open or the float is negative; empleado must not be null since its
        /// EmpleadoID is read directly.
        /// </summary>
        public void AbrirCaja(CajaRowKey cajaKey, EmpleadoRowKey empleado, decimal fondoInicial)
        {
            CajaHistoricoRow caja = new CajaHistoricoRow();
            if (cajaKey == null)
                cajaKey = new CajaRowKey();
            var ultimaCaja = SPs.GetUltimoHistoricoCaja(cajaKey.CajaID);
            // A shift counts as open when it has no closing date or its closing date is 1 January
            // 1900.
            if (ultimaCaja.Count != 0)
                if (!ultimaCaja[0].FechaCierre.HasValue || ultimaCaja[0].FechaCierre.Value.Date == new DateTime(1900, 1, 1))
                    throw new System.InvalidOperationException("La Caja aún está abierta");

            if (fondoInicial < 0)
                throw new System.ArgumentException("El fondo inicial debe ser mayor o igual a 0");

            caja.CajaID = cajaKey.CajaID;
            caja.EmpleadoInicioID = empleado.EmpleadoID;
            // FechaInicio is where GetCajaInfo starts counting when this shift is later closed.
            caja.FechaInicio = DateTime.Now;
            caja.FondoCajaInicio = fondoInicial;

            CajaHistoricoRowDAL.Insert(caja);

            // Sync runs only after the insert returns, so the new shift is included; an exception
            // from Insert skips it.
            SyncSalesService.Instance.SyncRegisterShifts();
        }

        #endregion AbrirCaja

        #region CerrarCaja

        /// <summary>
        /// Closes the register's current shift. fondoFinal is the float left in the drawer and
        /// fondoActual the cash counted at closing. Throws when the key is null or its ID is zero,
        /// or when the latest row already has a closing date.
        /// </summary>
        public void CerrarCaja(CajaRowKey cajaKey, EmpleadoRowKey empleado, decimal fondoFinal, decimal fondoActual)
        {
            if (cajaKey == null || cajaKey.CajaID == 0)
                throw new System.ArgumentException("La caja indicada no existe");

            var ultimaCaja = SPs.GetUltimoHistoricoCaja(cajaKey.CajaID);
            if (ultimaCaja.Count == 0 || (ultimaCaja[0].FechaCierre.HasValue && ultimaCaja[0].FechaCierre.Value.Date != new DateTime(1900, 1, 1)))
                throw new System.InvalidOperationException("La Caja no está abierta");

            CajaHistoricoRow hist = ultimaCaja[0];
            // Totals are recomputed from the shift's start up to now and copied onto the history
            // row, except TotalCaja, which records the counted cash.
            CajaInfo cajaInfo = GetCajaInfo(cajaKey, hist.FechaInicio, DateTime.Now);
            hist.TotalEfectivo = cajaInfo.TotalEfectivo;
            hist.TotalInvitaciones = cajaInfo.TotalInvitaciones;
            hist.TotalSaldos = cajaInfo.TotalSaldos;
            hist.TotalTarjeta = cajaInfo.TotalTarjeta;
            hist.TotalPuntos = cajaInfo.TotalPuntos;
            hist.TotalVentas = cajaInfo.TotalVentas;
            hist.TotalCaja = fondoActual;
            hist.FondoCajaCierre = fondoFinal;
            hist.EmpleadoCierreID = empleado.EmpleadoID;


            // A mismatch between expected cash (opening float plus TotalCaja) and counted cash is
            // booked as an accepted discrepancy. Example: float 100, TotalCaja 250, counted 340
            // gives Importe -10 under concept 1; counted 360 gives +10 under concept 2.
            if ((hist.FondoCajaInicio + cajaInfo.TotalCaja) != fondoActual)
            {

                // The movement is dated one second before now, so it precedes the FechaCierre
                // stamped afterwards.
                CajaMovimientoRow descuadre = new CajaMovimientoRow
                {
                    CajaID = cajaKey.CajaID,
                    EmpleadoID = empleado.EmpleadoID,
                    Fecha = DateTime.Now.AddSeconds(-1),
                    Importe = fondoActual - hist.FondoCajaInicio - cajaInfo.TotalCaja
                };
                if (descuadre.Importe > 0)
                {
                    descuadre.CajaMovimientoConceptoID = 2; //ingreso
                    descuadre.Concepto = "Descuadre aceptado";
                }
                else
                {
                    descuadre.CajaMovimientoConceptoID = 1; //retirada
                    descuadre.Concepto = "Descuadre aceptado";
                }

                CajaMovimientoRowDAL.Insert(descuadre);
            }

            // The gap between the float to leave and the counted cash is booked as a cash deposit
            // or withdrawal. Example: counted 340 with fondoFinal 100 gives Importe -240, a
            // "Retirada Efectivo". Both movements are inserted before the shift row is updated.
            if (fondoFinal != fondoActual)
            {
                CajaMovimientoRow retirada = new CajaMovimientoRow
                {
                    CajaID = cajaKey.CajaID,
                    EmpleadoID = empleado.EmpleadoID,
                    Fecha = DateTime.Now.AddSeconds(-1),
                    Importe = fondoFinal - fondoActual
                };
                if (retirada.Importe > 0)
                {
                    retirada.CajaMovimientoConceptoID = 2; //ingreso
                    retirada.Concepto = "Ingreso Efectivo";
                }
                else
                {
                    retirada.CajaMovimientoConceptoID = 1; //retirada
                    retirada.Concepto = "Retirada Efectivo";
                }

                CajaMovimientoRowDAL.Insert(retirada);
            }

            // Setting FechaCierre is what makes the shift count as closed for AbrirCaja and for
            // later CerrarCaja calls.
            hist.FechaCierre = DateTime.Now;
            // If the loaded row carries CajaID 0, the ID is taken from SPs.GetCajaID before the
            // update.
            if (hist.CajaID.Equals(0))
            {
                int cajaID;
                SPs.GetCajaID(out cajaID);
                hist.CajaID = cajaID;
            }
            CajaHistoricoRowDAL.Update(hist);

            // Sync and the SMS run synchronously after the update; the email is sent on a
            // BackgroundWorker so closing does not wait for it.
            SyncSalesService.Instance.SyncRegisterShifts();

            //Sms
            this.SendSMSCajaCierre(hist);

            //Email
            try
            {
                SistemaService service = new SistemaService();
                // The email goes out only when system parameter 95 holds "True" or "1". Any
                // exception raised while reading it or starting the worker is caught and ignored,
                // so the closed shift stands; exceptions inside DoWork go to the worker's
                // completion result, not to this catch.
                var paramCierreCaja = service.GetParametroSistema(95);
                if (paramCierreCaja != null && (paramCierreCaja.Valor == "True" || paramCierreCaja.Valor == "1"))
                {
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        this.SendEmailCaja(hist);
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex) { }
        }

        #endregion CerrarCaja

        /// <summary>
        /// Returns the register's latest history row, or null when it has none; a null key is
        /// replaced by a default CajaRowKey.
        /// </summary>
        public CajaHistoricoRow GetUltimoCajaHistorico(CajaRowKey cajaKey = null)
        {
            if (cajaKey == null)
                cajaKey = new CajaRowKey();
            var ultimaCaja = SPs.GetUltimoHistoricoCaja(cajaKey.CajaID);
            return ultimaCaja.Count != 0 ? ultimaCaja[0] : null;
        }

        #region Ficha

        /// <summary>
        /// Inserts the technical record and returns its key through fichaKey, read from ficha after
        /// Insert, so it carries whatever ID the insert left on the row.
        /// </summary>
        public void AddClienteFichaTecnico(ClienteFichaTecnicoRow ficha, out ClienteFichaTecnicoRowKey fichaKey)
        {
            fichaKey = new ClienteFichaTecnicoRowKey();
            ClienteFichaTecnicoRowDAL.Insert(ficha);
            fichaKey.ClienteFichaTecnicoID = ficha.ClienteFichaTecnicoID;
        }

        /// <summary>
        /// cliente must not be null; these pass-through queries read its ClienteID directly.
        /// </summary>
        public List<Ficha> GetClienteFichaTecnicoByCliente(ClienteRowKey cliente)
        {
            return SPs.GetClienteFichaTecnicoByCliente(cliente.ClienteID);
        }

        public List<ixsaNex.Pridabex.Data.Entities.Comentario> GetTicketComentariosByCliente(ClienteRowKey cliente)
        {
            return SPs.GetTicketComentariosByClienteID(cliente.ClienteID);
        }

        public List<TicketComentarioRow> GetTicketComentariosByTicketLineaID(int ticketlineaID)
        {
            return SPs.GetTicketComentariosByTicketLineaID(ticketlineaID);
        }

        /// <summary>
        /// Both filters are nullable and passed unchanged to SPs.GetClienteComentarios.
        /// </summary>
        public List<ixsaNex.Pridabex.Data.Entities.Comentario> GetClienteComentarios(Guid? clienteID, DateTime? fechaInicial)
        {
            return SPs.GetClienteComentarios(clienteID, fechaInicial);
        }

        #endregion Ficha

        #region CajaMovimiento

        /// <summary>
        /// Lists register movements for a register and employee over a date range; null keys become
        /// default keys and a missing end means now. Throws when the end precedes the start.
        /// </summary>
        public List<CajaMovimientoEmpleado> GetCajaMovimientos(CajaRowKey caja, EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (caja == null)
                caja = new CajaRowKey();
            if (empleadoID == null)
                empleadoID = new EmpleadoRowKey();
            if (!fechaFinal.HasValue)
                fechaFinal = DateTime.Now;

            if (fechaFinal < fechaInicial)
                throw new System.ArgumentException("La fecha inicial es posterior a la final");

            return SPs.GetCajaMovimientoByFecha(caja.CajaID, empleadoID.EmpleadoID, fechaInicial, fechaFinal.Value);
        }

        #endregion CajaMovimiento
        /// <summary>
        /// Lists card payments from balance payments and ticket payments together, newest first,
        /// with the same date defaulting and check as GetCajaMovimientos.
        /// </summary>
        public List<CajaMovimientoTarjeta> GetTarjetaMovimientos(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
                fechaFinal = DateTime.Now;

            if (fechaFinal < fechaInicial)
                throw new System.ArgumentException("La fecha inicial es posterior a la final");

            List<CajaMovimientoTarjeta> resultado = new List<CajaMovimientoTarjeta>();
            var movimientosSaldo = SPs.GetCajaMovimientoSaldoTarjetaByFecha(fechaInicial, fechaFinal.Value);
            // Origen labels which query each row came from, and the final loop turns it into
            // EsPagoTicket.
            foreach (CajaMovimientoTarjeta movimiento in movimientosSaldo)            
                movimiento.Origen = "Pago Saldo";
                        
            // resultado becomes the same list object as movimientosSaldo, so AddRange appends the
            // ticket rows to that list.
            resultado = movimientosSaldo;
            var movimientosTicket = SPs.GetCajaMovimientoTicketTarjetaByFecha(fechaInicial, fechaFinal.Value);
            foreach (CajaMovimientoTarjeta movimiento in movimientosTicket)            
                movimiento.Origen = "Pago Ticket";            

            resultado.AddRange(movimientosTicket);
            // OrderByDescending is stable, so rows with equal Fecha keep balance payments ahead of
            // ticket payments.
            var movs = resultado.OrderByDescending(o => o.Fecha).ToList();
            foreach (var m in movs)
            {
                // EsPagoTicket is true only for rows labelled "Pago Ticket"; balance rows get
                // false.
                if (m.Origen.Equals("Pago Ticket"))
                {
                    m.EsPagoTicket = true;
                }
                else
                {
                    m.EsPagoTicket = false;
                }
            }
            return movs;
        }

        /// <summary>
        /// devuelve los movimientos para el informe de caja
        /// </summary>
        public CajaInfo GetCajaInfo(CajaRowKey cajaKey)
        {
            if (cajaKey == null)
                cajaKey = new CajaRowKey();
            // Uses the latest shift's start and its closing date, or now while the shift is still
            // open (no closing date or the 1900-01-01 placeholder). A register never opened has no
            // shift, so its stats cover the empty range from now to now.
            var ultCaja = this.GetUltimoCajaHistorico(cajaKey);
            if (ultCaja == null)
                return GetCajaInfo(cajaKey, DateTime.Now, DateTime.Now);
            return GetCajaInfo(cajaKey, ultCaja.FechaInicio, ultCaja.FechaCierre.HasValue && ultCaja.FechaCierre.Value.Date != new DateTime(1900, 1, 1) ? ultCaja.FechaCierre.Value : DateTime.Now);
        }

    }
}
