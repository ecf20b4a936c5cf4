/*
 * Uploads register shifts, cash adjustments and closed receipts from the local database to a
 * remote sync service, and does this only while the device is authenticated. Start resolves the
 * service clients and launches DoProcess after a delay. DoProcess then loops on an AutoResetEvent
 * and runs DoWork each time SetEvent signals it, whether from a public call, the authenticate
 * handler or the one-shot timer. Each pass fetches the service's watermarks, walks the shifts from
 * the earliest of them, uploads receipts in batches of ten, sends the shift itself, then drains
 * the resend queue and reports completion. The receipt watermark is written to the ReceiptSyncAt
 * parameter after every batch, so a pass that fails resumes after the last uploaded batch.
 */
using ixsaNex.Pridabex.Biz.Data;
using Pridabex.Biz.Logging;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Pridabex.API.Common.SalesSync.DTO;
using Pridabex.API.Common.SalesSync.Services;
using Pridabex.Services.Client;
using Pridabex.Services.Client.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ixsaNex.Pridabex.Biz.AppServices.SyncSales
{
    /// <summary>
    /// Used as a single instance through Instance; all state below is shared by the background
    /// loop, the timer callback and callers of the public methods.
    /// </summary>
    class SyncSalesService
    {

        #region Consts

        /// <summary>
        /// Milliseconds that Start waits before the first pass runs.
        /// </summary>
        private const int TIMER_START_DUE = 60000;
        /// <summary>
        /// Network retry backoff: the first retry comes after 10 s and each further consecutive
        /// NetworkException adds 10 s up to 60 s, giving 10, 20, 30, 40, 50, 60, 60 and so on. Any
        /// successful pass resets it to 10 s.
        /// </summary>
        private const int TIMER_CONNECTION_ERROR = 10000;
        private const int TIMER_CONNECTION_INC = 10000;
        private const int TIMER_CONNECTION_MAX = 60000;
        /// <summary>
        /// Delay before a pass requested through SyncReceipts, so receipts closed within that
        /// minute go up in one pass.
        /// </summary>
        private const int TIMER_RECEIPT_LATER = 60000;

        /// <summary>
        /// Receipts per upload call; the receipt watermark is saved after each full batch, so a
        /// failure loses at most one batch of progress.
        /// </summary>
        private const int RECEIPT_BUFFER = 10;

        #endregion Consts

        #region Members

        private ISyncService _syncService;
        private IRegisterShift _registerShiftService;
        private IBulkSales _bulkSalesService;
        private CommonService _commonService;

        /// <summary>
        /// Watermarks returned by the service at the start of each DoWork and moved forward in
        /// memory while that pass uploads.
        /// </summary>
        private SalesSyncInfo _statInfo;

        /// <summary>
        /// Keeps the authenticate handler from being attached more than once.
        /// </summary>
        private bool _isOnAuthenticateRegistered;

        private bool _isInitialized;
        /// <summary>
        /// MinValue means no delayed receipt pass is pending; SyncReceipts sets it and
        /// Timer_Elapsed clears it.
        /// </summary>
        private DateTime _laterReceiptOn = DateTime.MinValue;
        /// <summary>
        /// Each Set lets exactly one pass through the WaitOne in DoProcess.
        /// </summary>
        private AutoResetEvent _syncEvent;
        /// <summary>
        /// Incremented on every SetEvent; DoProcess compares it before and after a pass to detect
        /// requests that arrived during the pass.
        /// </summary>
        private Int32 _syncCounter;

        /// <summary>
        /// One one-shot timer serves both network retries and delayed receipt passes; every
        /// CheckTimer call replaces whatever due time was pending.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Supplies the ISO currency symbol stamped on payments that carry no other currency.
        /// </summary>
        private readonly RegionInfo _regionInfo;
        /// <summary>
        /// Register row whose CajaID filters every shift, adjustment and ticket query.
        /// </summary>
        private CajaRow _cajaRow;
        /// <summary>
        /// Lookup caches, filled on first use and never cleared for the life of the instance.
        /// </summary>
        private List<EmpleadoRow> _empleados;
        private List<PagoTipoRow> _payments;
        private Dictionary<int, DepartamentoRow> _departamentos;
        private Dictionary<int, CategoriaRow> _catagorias;
        private Dictionary<int, ClaseRow> _clases;
        private Dictionary<int, ClienteProcedenciaRow> _origins;
        private Dictionary<Guid, ClienteRow> _genericCustomers;

        private bool _isProcessRunning;
        /// <summary>
        /// While NotSyncYet, ReceiptChangePayments queues nothing, because a later first sync picks
        /// up every closed ticket anyway.
        /// </summary>
        private ReceiptSyncStatus _receiptSyncStatus;

        #endregion Members

        #region Constructor

        public SyncSalesService()
        {
            // RegionInfo follows the regional settings; its currency symbol is read for each
            // receipt payment.
            this._regionInfo = RegionInfo.CurrentRegion;
            this._receiptSyncStatus = ReceiptSyncStatus.NotSyncYet;
            // Created signalled, so the first WaitOne in DoProcess returns at once and the first
            // pass runs without any request.
            this._syncEvent = new AutoResetEvent(true);
            this._laterReceiptOn = DateTime.MinValue;
        }

        #endregion Constructor

        #region Singleton

        public static SyncSalesService Instance { get; } = new SyncSalesService();

        #endregion Singleton

        #region Public methods

        /// <summary>
        /// Safe to call repeatedly: InitServices only runs once, and an extra DoProcess returns at
        /// once while another loop is running. When the device is not authenticated, only the
        /// handler is attached, and the handler calls Start again later.
        /// </summary>
        public void Start()
        {
            if (!ConnectedServicesDevice.Instance.IsAuthenticate)
            {
                RegisterOnAuthenticate();
                return;
            }

            InitServices();

            // A stored ReceiptSyncAt other than MinValue shows receipts were uploaded before, so
            // resend requests are accepted even before the first pass of this run.
            if (ParameterManager.GetParametro<DateTime>(Parameters.ReceiptSyncAt) != DateTime.MinValue)
            {
                this._receiptSyncStatus = ReceiptSyncStatus.SyncActive;
            }

            // The loop starts TIMER_START_DUE after Start returns, and the caller does not wait
            // for it.
            Task.Run(async () =>
            {
                await Task.Delay(TIMER_START_DUE);
                await this.DoProcess();
            });
        }

        public void SyncRegisterShifts()
        {
            // Runs a pass as soon as the loop is waiting, with no delay.
            this.SetEvent();
        }

        public void SyncReceipts()
        {
            // Only the first call in a window schedules the timer; later calls before it fires do
            // nothing, so a burst of closed receipts gives one pass.
            if (this._laterReceiptOn == DateTime.MinValue)
            {
                this._laterReceiptOn = DateTime.Now;
                this.CheckTimer(TIMER_RECEIPT_LATER);
            }
        }

        /// <summary>
        /// Queues a ticket for re-upload when its payments change after it may already have been
        /// sent. With a watermark of 10:00, a ticket closed at 10:05 is skipped because the normal
        /// pass still uploads it. A ticket closed at 09:50 is queued and a delayed pass is
        /// scheduled.
        /// </summary>
        public void ReceiptChangePayments(int ticketId, DateTime ticketClosedAt)
        {
            if (ticketId == 0) throw new ArgumentException(nameof(ticketId));
            if (this._receiptSyncStatus == ReceiptSyncStatus.NotSyncYet) return;

            DateTime syncPoint = ParameterManager.GetParametro<DateTime>(Parameters.ReceiptSyncAt);
            // When the watermark is still MinValue but the status is active, every changed ticket
            // is queued.
            if (syncPoint > DateTime.MinValue && syncPoint < ticketClosedAt) return;

            this.InsertTicketToResend(ticketId, ticketClosedAt);
            this.SyncReceipts();
        }

        #endregion Public methods

        #region Private
        /// <summary>
        /// Runs on the task from Start until an authentication failure ends it. Each iteration
        /// waits for a signal, runs one DoWork and classifies any failure.
        /// </summary>
        private async Task DoProcess()
        {
            // Not atomic; the guard only stops a loop that starts after another one has set the
            // flag.
            if (this._isProcessRunning) return;

            int networkErrorTimer = TIMER_CONNECTION_ERROR;

            try
            {
                this._isProcessRunning = true;
                bool exit = false;

                while (!exit)
                {
                    // Waits with no timeout; nothing inside the loop ends this wait except a
                    // signal from SetEvent.
                    this._syncEvent.WaitOne(-1);
                    // Snapshot taken before the pass, so signals raised during DoWork can be
                    // detected afterwards.
                    int currentSynCounter = this._syncCounter;

                    try
                    {
                        await this.DoWork();

                        if (!this._isInitialized)
                        {
                            this._isInitialized = true;
                        }

                        // A clean pass resets the backoff, so the next network error again waits
                        // 10 s.
                        networkErrorTimer = TIMER_CONNECTION_ERROR;
                        // If SetEvent ran during the pass, the event is set again so the loop
                        // makes one more pass instead of waiting for a new signal.
                        if (currentSynCounter != this._syncCounter) this._syncEvent.Set();
                    }
                    catch (ServiceAuthenticationException)
                    {
                        // The loop ends on an authentication failure; the handler attached here
                        // calls Start again on the next authentication.
                        this.RegisterOnAuthenticate();
                        exit = true;
                    }
                    catch (NetworkException)
                    {
                        // The pass is retried only through the timer: the loop goes back to
                        // WaitOne and runs again when the timer calls SetEvent.
                        this.CheckTimer(networkErrorTimer);

                        if (networkErrorTimer < TIMER_CONNECTION_MAX)
                            networkErrorTimer += TIMER_CONNECTION_INC;
                    }
                    catch (TaskCanceledException ex)
                    {
                        Logger.Instance.Error(ex, "SyncSalesServices->DoProcess");
                        this.CheckTimer(networkErrorTimer);

                        if (networkErrorTimer < TIMER_CONNECTION_MAX)
                            networkErrorTimer += TIMER_CONNECTION_INC;
                    }
                    catch (Exception ex)
                    {
                        // Other failures are logged without scheduling a retry, so the next pass
                        // waits for a fresh signal.
                        Logger.Instance.Error(ex, "SyncSalesServices->DoProcess");
                    }
                }
            }
            finally
            {
                // Cleared on every exit so the authenticate handler can start a new loop.
                this._isProcessRunning = false;
            }
        }

        private void RegisterOnAuthenticate()
        {
            if (this._isOnAuthenticateRegistered) return;

            ConnectedServicesDevice.Instance.OnAuthenticate += ConnectedServices_OnAuthenticate;
            this._isOnAuthenticateRegistered = true;
        }

        /// <summary>
        /// Starts a loop when none is running, which waits TIMER_START_DUE as usual. The signal
        /// lets a loop that is already waiting run at once.
        /// </summary>
        private void ConnectedServices_OnAuthenticate(object sender, EventArgs e)
        {
            if (!this._isProcessRunning) this.Start();

            this.SetEvent();
        }

        #endregion

        #region Privates

        /// <summary>
        /// One sync pass. A null or disabled status ends it before anything is uploaded, and
        /// SynchronizedAsync is then not called. Any exception thrown here aborts the rest of the
        /// pass and is handled by DoProcess.
        /// </summary>
        private async Task DoWork()
        {
            this._statInfo = await this._syncService.GetAsync();
            if (this._statInfo == null || !this._statInfo.Enabled) return;

            this._receiptSyncStatus = ReceiptSyncStatus.SyncActive;

            // The shift query is lazy and its reader stays open across the awaits in this loop.
            foreach (var registerShift in this.GetPendingRegisterShift())
            {
                // Read again for each shift, because the batches of the previous shift have moved
                // it forward.
                DateTime receiptSyncAt = this._statInfo.ReceiptSyncAt.LocalDateTime;
                // Open shifts and shifts closed today count as current. Their receipts go through
                // the register-shift service, and all older ones go through bulk upload.
                bool currentRegisterShift = registerShift.FechaCierre == null || registerShift.FechaCierre.HasValue == false || registerShift.FechaCierre.Value.Date == DateTime.Now.Date;
                var receipts = new List<Receipt>();
                // Open shifts take tickets up to now. Tickets are chosen by register and time
                // window, not by a link to the shift row.
                foreach (var ticket in this.GetTicketInRegisterShiftPending(receiptSyncAt, registerShift.FechaCierre ?? DateTime.Now))
                {
                    Receipt receipt = this.ConvertoToDTO(ticket);
                    receipts.Add(receipt);

                    if (receipts.Count >= RECEIPT_BUFFER)
                    {
                        if (currentRegisterShift)
                            await this._registerShiftService.UploadReceiptsAsync(receipts);
                        else
                            await this._bulkSalesService.UploadReceiptsAsync(receipts);

                        // Here ticket is the last one added to the batch, so the stored watermark
                        // is that ticket's local close time. Storing it after the upload means a
                        // failed upload resends the whole batch.
                        this._commonService.Update("ParametroSistema", "Valor", ticket.FechaHora, "ParametroSistemaID", Parameters.ReceiptSyncAt);
                        this._statInfo.ReceiptSyncAt = ticket.FechaHora.ToUniversalTime();
                        receipts.Clear();
                    }
                }

                // Uploads the remainder smaller than a full batch. With 12 tickets, one batch of
                // 10 is sent with the watermark at ticket 10, then 2 are sent here with the
                // watermark at ticket 12.
                if (receipts.Count > 0)
                {
                    if (currentRegisterShift)
                        await this._registerShiftService.UploadReceiptsAsync(receipts);
                    else
                        await this._bulkSalesService.UploadReceiptsAsync(receipts);

                    DateTimeOffset lastClosedAt = receipts.Last().ClosedAt;
                    this._commonService.Update("ParametroSistema", "Valor", lastClosedAt.ToLocalTime().DateTime, "ParametroSistemaID", Parameters.ReceiptSyncAt);
                    this._statInfo.ReceiptSyncAt = lastClosedAt;
                }
                
                // Skips a shift that started at or before the watermark and is either still open
                // or closed at or before it. An open shift created in an earlier pass is skipped
                // until it closes after the watermark, and it is then sent again as a close.
                if (registerShift.FechaInicio <= this._statInfo.RegisterShiftSyncAt.LocalDateTime &&
                    (registerShift.FechaCierre == null || registerShift.FechaCierre.Value <= this._statInfo.RegisterShiftSyncAt.LocalDateTime)) continue;

                RegisterShift registerShiftItem = this.ConvertoToDTO(registerShift);

                // A create sets the watermark to the shift start, which is what lets the check
                // above skip it while it stays open.
                if (registerShift.FechaCierre == null) //open
                {
                    await this._registerShiftService.CreateAsync(registerShiftItem);
                    this._statInfo.RegisterShiftSyncAt = registerShift.FechaInicio.ToUniversalTime();

                }
                else if (registerShift.FechaCierre.Value.Date == DateTime.Now.Date)//close
                {
                    await this._registerShiftService.UpdateAsync(registerShiftItem);
                    this._statInfo.RegisterShiftSyncAt = registerShift.FechaCierre.Value.ToUniversalTime();
                }
                else //batch
                {
                    await this._bulkSalesService.UploadRegisterShiftAsync(registerShiftItem);
                    this._statInfo.RegisterShiftSyncAt = registerShift.FechaCierre.Value.ToUniversalTime();
                }
            }

            // Runs after the regular upload, so a queued ticket that is also in the current window
            // is sent twice in one pass.
            await this.TicketsToResendDoWork();

            await this._syncService.SynchronizedAsync();
        }

        /// <summary>
        /// Re-uploads each queued ticket. A ticket whose load throws ArgumentException is dropped
        /// from the queue without an upload. An upload that throws leaves its row queued for the
        /// next pass.
        /// </summary>
        private async Task TicketsToResendDoWork()
        {
            foreach (var item in this.GetTicketsToResend())
            {
                var ticket = new TicketRow();
                // Get is given a new row to fill; an ArgumentException is taken to mean the ticket
                // no longer exists.
                try { TicketRowDAL.Get(new TicketRowKey() { TicketID = item.TicketID }, ticket); } catch (ArgumentException) { ticket = null; }

                if (ticket != null)
                {
                    var receipt = this.ConvertoToDTO(ticket);
                    await this._registerShiftService.UpdateAsync(receipt);
                }

                // Deleted only after the upload has returned, so a failed upload keeps the row.
                this.DeleteTicketToResend(item);
            }
        }

        /// <summary>
        /// Runs once; the non-null _syncService marks the clients as resolved. It needs an
        /// authenticated device, which is why Start checks authentication first.
        /// </summary>
        private void InitServices()
        {
            if (this._syncService != null) return;

            this._syncService = ConnectedServicesDevice.Instance.Resolve<ISyncService>();
            this._registerShiftService = ConnectedServicesDevice.Instance.Resolve<IRegisterShift>();
            this._bulkSalesService = ConnectedServicesDevice.Instance.Resolve<IBulkSales>();
            this._commonService = new CommonService();

            this.InitCaja();
        }

        /// <summary>
        /// Lazily yields the register's shifts that started at or after a start point, oldest
        /// first.
        /// </summary>
        private IEnumerable<CajaHistoricoRow> GetPendingRegisterShift()
        {
            string sql = @"SELECT cajaHistoricoID, cajaID, empleadoInicioID, fechaInicio, fondoCajaInicio, fechaCierre, empleadoCierreID, totalVentas, totalTarjeta, totalEfectivo, totalSaldos, totalCaja, fondoCajaCierre, totalInvitaciones, totalPuntos
                FROM CajaHistorico 
                WHERE cajaID = @cajaID AND CajaHistorico.fechaInicio >= @fechaInicial
                ORDER BY fechaInicio ASC";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);
            // Start point = max(min(shift watermark, receipt watermark), LastestAt). With a shift
            // mark of 08:00, a receipt mark of 12:00 and LastestAt at MinValue, this gives 08:00,
            // so a shift that started at 08:00 is still returned by the >= filter.
            var requestDate = Max(Min(this._statInfo.RegisterShiftSyncAt, this._statInfo.ReceiptSyncAt), this._statInfo.LastestAt).LocalDateTime;
            // DateTime.MinValue lies below the SQL datetime range, so unset watermarks are raised
            // to the lowest value SQL accepts.
            if (requestDate < SqlDateTime.MinValue.Value) requestDate = SqlDateTime.MinValue.Value;

            DatabaseObj.Current.AddInParameter(command, "@cajaID", DbType.Int32, this._cajaRow.CajaID);
            DatabaseObj.Current.AddInParameter(command, "@fechaInicial", DbType.DateTime, requestDate);


            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    var row = new CajaHistoricoRow();
                    CajaHistoricoRowDAL.Read(row, dr);
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Returns the register's cash movements in a shift's time window. BETWEEN includes both
        /// ends, so a movement stamped exactly at the open or close time is included.
        /// </summary>
        private IList<CajaMovimientoRow> GetCashAdjustment(DateTime from, DateTime to)
        {
            var list = new List<CajaMovimientoRow>();

            string sql = @"SELECT cajaMovimientoID, cajaID, cajaMovimientoConceptoID, concepto, importe, fecha, empleadoID, factorconversion 
                        FROM CajaMovimiento 
                        WHERE cajaID = @cajaID AND fecha BETWEEN @fechaInicial AND @fechaFinal
                        ORDER BY fecha ASC";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);

            DatabaseObj.Current.AddInParameter(command, "@cajaID", DbType.Int32, this._cajaRow.CajaID);
            DatabaseObj.Current.AddInParameter(command, "@fechaInicial", DbType.DateTime, from);
            DatabaseObj.Current.AddInParameter(command, "@fechaFinal", DbType.DateTime, to);

            using (var dr = DatabaseObj.Current.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    var row = new CajaMovimientoRow();
                    CajaMovimientoRowDAL.Read(row, dr);
                    list.Add(row);
                }
            }

            return list;
        }

        /// <summary>
        /// Lazily yields closed, non-cancelled tickets of the register with fechaHora after from
        /// and at or before to. The strict lower bound keeps the ticket sitting on the watermark
        /// from being uploaded again.
        /// </summary>
        private IEnumerable<TicketRow> GetTicketInRegisterShiftPending(DateTime from, DateTime to)
        {
            string sql = @"SELECT ticketID, cajaID, clienteID, empleadoID, fechaHora, importeImpuesto, total, cerrado, cancelado, ticketCode, fechaHoraCreacion, empleadoCierreID, ticketoriginalID, invitacion, pagoPorPuntos, descuentoGeneral, facturaID 
                FROM Ticket
                WHERE cajaID = @cajaID AND cancelado = 0 AND cerrado = 1 AND fechaHora > @fechaInicial AND fechaHora <= @fechaFinal
                ORDER BY fechaHora ASC";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);

            // Same range clamping as in GetPendingRegisterShift; a watermark of MinValue becomes
            // the SQL minimum.
            if (from < SqlDateTime.MinValue.Value) from = SqlDateTime.MinValue.Value;
            if (to < SqlDateTime.MinValue.Value) to = SqlDateTime.MinValue.Value;

            DatabaseObj.Current.AddInParameter(command, "@cajaID", DbType.Int32, this._cajaRow.CajaID);
            DatabaseObj.Current.AddInParameter(command, "@fechaInicial", DbType.DateTime, from);
            DatabaseObj.Current.AddInParameter(command, "@fechaFinal", DbType.DateTime, to);

            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    var row = new TicketRow();
                    TicketRowDAL.Read(row, dr);
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Lines of one ticket, in no particular order because the query has no ORDER BY.
        /// </summary>
        private IList<TicketLineaRow> GetTicketLines(int ticketid)
        {
            var list = new List<TicketLineaRow>();
            string sql = @"SELECT ticketLineaID, ticketID, empleadoID, coste, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pvp, productoID, servicioID, bonoID, clienteServicioBonoID, ticketlineaoriginalID, empleadoSecundarioID, porcComisionEmpPrincipal, totalLineaOriginal 
                        FROM TicketLinea WHERE ticketID = @ticketID";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);

            DatabaseObj.Current.AddInParameter(command, "@ticketID", DbType.Int32, ticketid);

            using (var dr = DatabaseObj.Current.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    var row = new TicketLineaRow();
                    TicketLineaRowDAL.Read(row, dr);
                    list.Add(row);
                }
            }

            return list;
        }

        /// <summary>
        /// Only balance movements with concept id 2 for the ticket are taken.
        /// </summary>
        private IList<EmpleadoSaldoMovimientoRow> GetTicketCommissions(int ticketid)
        {
            var list = new List<EmpleadoSaldoMovimientoRow>();
            string sql = @"SELECT empleadoSaldoMovimientoID, empleadoID, fechaHora, importe, basecalculo, empleadoSaldoMovimientoConceptoID, concepto, ticketID 
                            FROM EmpleadoSaldoMovimiento
                            WHERE ticketID = @ticketID AND empleadoSaldoMovimientoConceptoID = 2";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(command, "@ticketID", DbType.Int32, ticketid);

            using (var dr = DatabaseObj.Current.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    var row = new EmpleadoSaldoMovimientoRow();
                    EmpleadoSaldoMovimientoRowDAL.Read(row, dr);
                    list.Add(row);
                }
            }

            return list;
        }

        /// <summary>
        /// Reads the whole resend queue into memory first, so rows queued while the queue is being
        /// processed wait for the next pass.
        /// </summary>
        private IList<SyncSalesTicketToResend> GetTicketsToResend()
        {
            var list = new List<SyncSalesTicketToResend>();
            string sql = @"SELECT SyncSalesTicketToResendID, ticketID, fecha 
                            FROM SyncSalesTicketToResend";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);

            using (var dr = DatabaseObj.Current.ExecuteReader(command))
            {
                while (dr.Read())
                {
                    var row = new SyncSalesTicketToResend();
                    row.SyncSalesTicketToResendID = dr.GetInt32(0);
                    row.TicketID = dr.GetInt32(1);
                    list.Add(row);
                }
            }

            return list;
        }

        /// <summary>
        /// Does not check for an existing row, so a ticket queued twice is uploaded twice.
        /// </summary>
        private void InsertTicketToResend(int ticketid, DateTime ticketClosedAt)
        {
            string sql = @"INSERT INTO SyncSalesTicketToResend (ticketID, fecha) VALUES (@ticketID, @fecha)";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(command, "@ticketID", DbType.Int32, ticketid);
            DatabaseObj.Current.AddInParameter(command, "@fecha", DbType.DateTime, ticketClosedAt);

            DatabaseObj.Current.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Deletes by queue row id, so a new row added for the same ticket while it was uploading
        /// survives.
        /// </summary>
        private void DeleteTicketToResend(SyncSalesTicketToResend item)
        {
            string sql = @"DELETE FROM SyncSalesTicketToResend WHERE SyncSalesTicketToResendID = @syncSalesTicketToResendID";

            DbCommand command = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(command, "@syncSalesTicketToResendID", DbType.Int32, item.SyncSalesTicketToResendID);

            DatabaseObj.Current.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Builds the shift DTO with UTC times. ToUniversalTime treats an Unspecified DateTime as
        /// local time.
        /// </summary>
        private RegisterShift ConvertoToDTO(CajaHistoricoRow row)
        {
            var registerShift = new RegisterShift()
            {
                DeviceId = ParameterManager.GetParametro<Guid>(Parameters.DeviceId),
                LocalId = row.CajaHistoricoID,
                Open = new Cashfloat()
                {
                    RecordAt = row.FechaInicio.ToUniversalTime(),
                    Amount = row.FondoCajaInicio,
                    StaffId = row.EmpleadoInicioID,
                    StaffName = this.ResolveStaffName(row.EmpleadoInicioID)
                },
            };

            // A closed row is expected to carry closing float and closing staff as well; .Value on
            // a null throws InvalidOperationException and ends the pass.
            if (row.FechaCierre != null)
            {
                registerShift.Close = new Cashfloat()
                {
                    RecordAt = row.FechaCierre.Value.ToUniversalTime(),
                    Amount = row.FondoCajaCierre.Value,
                    StaffId = row.EmpleadoCierreID.Value,
                    StaffName = this.ResolveStaffName(row.EmpleadoCierreID.Value)
                };


            }

            // Adjustments stay null when the window has none; an open shift takes its adjustments
            // up to now.
            IList<CajaMovimientoRow> adjustments = this.GetCashAdjustment(row.FechaInicio, row.FechaCierre ?? DateTime.Now);
            if (adjustments != null && adjustments.Count > 0)
            {
                registerShift.Adjustments = new List<CashAdjustment>();
                foreach (var adjustment in adjustments)
                {
                    registerShift.Adjustments.Add(new CashAdjustment()
                    {
                        CreatedAt = adjustment.Fecha.ToUniversalTime(),
                        Amount = adjustment.Importe,
                        LocalId = adjustment.CajaMovimientoID,
                        ConceptId = adjustment.CajaMovimientoConceptoID,
                        ConceptDescription = adjustment.Concepto,
                        StaffId = adjustment.EmpleadoID,
                        StaffName = this.ResolveStaffName(adjustment.EmpleadoID)
                    });
                }
            }

            return registerShift;
        }

        /// <summary>
        /// Builds the receipt DTO from the ticket row plus separate queries for lines, payments,
        /// commissions and any refunded ticket. An unknown staff id or payment type throws
        /// ArgumentException from the resolvers and ends the pass.
        /// </summary>
        private Receipt ConvertoToDTO(TicketRow ticket)
        {
            var receipt = new Receipt()
            {
                DeviceId = ParameterManager.GetParametro<Guid>(Parameters.DeviceId),
                LocalId = ticket.TicketID,
                Code = ticket.TicketCode,
                Customer = this.ResolveCustomer(ticket.ClienteID),
                CreatedAt = ticket.FechaHoraCreacion.ToUniversalTime(),
                ClosedAt = ticket.FechaHora.ToUniversalTime(),
                CreatedByStaffId = ticket.EmpleadoID,
                CreatedByStaffName = this.ResolveStaffName(ticket.EmpleadoID),
                Total = ticket.Total,
                TotalTax = ticket.ImporteImpuesto,
                GlobalDiscountPercent = (float)ticket.DescuentoGeneral
            };

            IList<TicketLineaRow> lineas = this.GetTicketLines(ticket.TicketID);
            receipt.Lines = new List<ReceiptLine>();

            foreach (var l in lineas)
            {
                var linea = new ReceiptLine()
                {
                    ItemId = l.ProductoID ?? l.ServicioID ?? l.BonoID ?? 0,
                    Cost = l.Coste,
                    UnitPrice = l.Pvp,
                    StaffID = l.EmpleadoID,
                    StaffName = this.ResolveStaffName(l.EmpleadoID),
                    PrimaryStaffPercent = (float)l.PorcComisionEmpPrincipal,
                    SecondaryStaffId = l.EmpleadoSecundarioID,
                    SecondaryStaffName = l.EmpleadoSecundarioID == null ? default(string) : this.ResolveStaffName(l.EmpleadoSecundarioID.Value),
                    Discount = (float)l.Descuento,
                    Quantity = (float)l.Cantidad,
                    TotalLine = l.TotalLinea,
                    TotalLineTax = l.TotalImpuesto,
                    TaxPercent = (float)l.PorcImpuesto
                };

                this.ResolveItemInfo(linea, l);
                receipt.Lines.Add(linea);
            }

            receipt.Payments = new List<ReceiptPayment>();
            // Payments stored for the ticket are reported with AmountApplied equal to Amount, in
            // the local currency at a rate of 1 unless type 7 overrides both below.
            foreach (var p in SPs.GetTicketPagoByTicket(ticket.TicketID))
            {
                var payment = new ReceiptPayment()
                {
                    PaymentTypeId = p.PagoTipoID,
                    Amount = p.Importe,
                    AmountApplied = p.Importe,
                    Extra = p.Dato1,
                    PaymentTypeName = this.ResolvePaymentName(p.PagoTipoID),
                    Currency = this._regionInfo.ISOCurrencySymbol,
                    CurrencyRate = 1
                };

                if (p.PagoTipoID == 7)
                {
                    payment.Currency = this.ResolverSecondaryCurrency();
                    // The ticket payment's own conversion factor comes first; when it is null, the
                    // FactorConversion parameter is used instead.
                    payment.CurrencyRate = p.FactorConversion == null ? ParameterManager.GetParametro<float>(Parameters.FactorConversion) : (float)p.FactorConversion.Value;
                }

                receipt.Payments.Add(payment);
            }

            // A nonzero PagoPorPuntos becomes an extra payment of type 6 with AmountApplied 0 and
            // no CurrencyRate set, unlike the table payments above.
            if (ticket.PagoPorPuntos != 0m)
            {
                receipt.Payments.Add(new ReceiptPayment()
                {
                    PaymentTypeId = 6,
                    Amount = ticket.PagoPorPuntos,
                    AmountApplied = 0m,
                    PaymentTypeName = this.ResolvePaymentName(6),
                    Currency = this._regionInfo.ISOCurrencySymbol
                });
            }

            // A nonzero Invitacion is added the same way as a type 3 payment with AmountApplied 0.
            if (ticket.Invitacion != 0m)
            {
                receipt.Payments.Add(new ReceiptPayment()
                {
                    PaymentTypeId = 3,
                    Amount = ticket.Invitacion,
                    AmountApplied = 0m,
                    PaymentTypeName = this.ResolvePaymentName(3),
                    Currency = this._regionInfo.ISOCurrencySymbol
                });
            }

            IList<EmpleadoSaldoMovimientoRow> commissions = this.GetTicketCommissions(ticket.TicketID);
            if (commissions != null && commissions.Count > 0)
            {
                // Sums the movements per employee: rows of 3.00 and 2.00 for the same staff become
                // one commission of 5.00. StaffCommissions stays null when there are none.
                var commissionLines = from c in commissions
                                      group c by c.EmpleadoID into cGroup
                                      select new { StaffId = cGroup.Key, Amount = cGroup.Sum(cm => cm.Importe) };

                receipt.StaffCommissions = new List<ReceiptCommission>();
                foreach (var l in commissionLines)
                {
                    receipt.StaffCommissions.Add(new ReceiptCommission()
                    {
                        StaffID = l.StaffId,
                        StaffName = this.ResolveStaffName(l.StaffId),
                        Amount = l.Amount
                    });
                }
            }

            // A ticket with TicketOriginalID is sent as a refund that carries the original's id
            // and code; the original row is loaded only to read its code.
            if (ticket.TicketOriginalID != null)
            {
                receipt.IsRefund = true;
                receipt.RefundedLocalId = ticket.TicketOriginalID.Value;

                var refunded = new TicketRow();
                TicketRowDAL.Get(new TicketRowKey() { TicketID = ticket.TicketOriginalID.Value }, refunded);
                receipt.RefundedCode = refunded.TicketCode;
            }

            return receipt;
        }

        /// <summary>
        /// Fills type, code, name and three category levels for the first non-null of product,
        /// service and BonoID. A line with none of them keeps these fields unset.
        /// </summary>
        private void ResolveItemInfo(ReceiptLine line, TicketLineaRow ticketLinea)
        {
            if (ticketLinea.ProductoID != null)
            {
                //Producto resolve  
                var producto = new ProductoRow();
                ProductoRowDAL.Get(new ProductoRowKey() { ProductoID = ticketLinea.ProductoID.Value }, producto);

                line.ItemType = "PRODUCT";
                line.ItemCode = producto.ProductoID.ToString();
                line.ItemName = producto.Nombre;
                // Each category lookup is cached and returns null when the row cannot be read.
                line.ItemCategory1 = this.ResolveDepartamento(producto.DepartamentoID);
                line.ItemCategory2 = this.ResolveCategoria(producto.CategoriaID);
                line.ItemCategory3 = this.ResolveClase(producto.ClaseID);
            }
            else if (ticketLinea.ServicioID != null)
            {
                //Servicio resolve
                var servicio = new ServicioRow();
                ServicioRowDAL.Get(new ServicioRowKey() { ServicioID = ticketLinea.ServicioID.Value }, servicio);

                line.ItemType = "SERVICE";
                line.ItemCode = servicio.ServicioID.ToString();
                line.ItemName = servicio.Nombre;
                line.ItemCategory1 = this.ResolveDepartamento(servicio.DepartamentoID);
                line.ItemCategory2 = this.ResolveCategoria(servicio.CategoriaID);
                line.ItemCategory3 = this.ResolveClase(servicio.ClaseID);
            }
            else if (ticketLinea.BonoID != null)
            {
                //bono resolve
                var bono = new BonoRow();
                BonoRowDAL.Get(new BonoRowKey() { BonoID = ticketLinea.BonoID.Value }, bono);

                line.ItemType = "BONUS";
                line.ItemCode = bono.BonoID.ToString();
                line.ItemName = bono.Nombre;
                line.ItemCategory1 = this.ResolveDepartamento(bono.DepartamentoID);
                line.ItemCategory2 = this.ResolveCategoria(bono.CategoriaID);
                line.ItemCategory3 = this.ResolveClase(bono.ClaseID);
            }
        }

        /// <summary>
        /// Loads every employee on first use and searches the list in memory. An employee not
        /// found causes the list to be loaded again before ArgumentException is thrown.
        /// </summary>
        private string ResolveStaffName(Guid staffId)
        {
            if (this._empleados == null)
            {
                this._empleados = new List<EmpleadoRow>();
                EmpleadoRowDAL.GetList(this._empleados);
            }

            EmpleadoRow staff = this._empleados.FirstOrDefault(s => s.EmpleadoID == staffId);
            if (staff == null)
            {
                var empleados = new List<EmpleadoRow>();
                EmpleadoRowDAL.GetList(empleados);
                this._empleados = empleados;
                staff = empleados.FirstOrDefault(s => s.EmpleadoID == staffId);
            }
            if (staff == null) throw new ArgumentException(nameof(staffId));

            // Empty surname gives just the first name, otherwise "first last".
            if (string.IsNullOrEmpty(staff.Apellidos)) return staff.Nombre;
            return staff.Nombre + " " + staff.Apellidos;
        }

        /// <summary>
        /// Same load-once rule as ResolveStaffName: an unknown payment type id throws
        /// ArgumentException.
        /// </summary>
        private string ResolvePaymentName(int id)
        {
            if (this._payments == null)
            {
                this._payments = new List<PagoTipoRow>();
                PagoTipoRowDAL.GetList(this._payments);
            }

            PagoTipoRow payment = this._payments.FirstOrDefault(p => p.PagoTipoID == id);
            if (payment == null) throw new ArgumentException(nameof(id));

            return payment.Nombre;
        }

        private string ResolverSecondaryCurrency()
        {
            return string.Empty;
        }

        /// <summary>
        /// Generic customers come from a cache; any other customer is read from the database for
        /// every receipt.
        /// </summary>
        private ReceiptCustomer ResolveCustomer(Guid customerid)
        {
            var customer = new ReceiptCustomer() { CustomerId = customerid };

            ClienteRow client = null;
            if (Consts.IsClienteVarios(customerid))
            {
                client = this.ResolveGenericCustomer(customerid);
            }
            else
            {
                client = new ClienteRow();
                ClienteRowDAL.Get(new ClienteRowKey() { ClienteID = customerid }, client);
            }

            if (string.IsNullOrEmpty(client.Apellidos))
            {
                customer.CustomerName = client.Nombre;
            }
            else
            {
                customer.CustomerName = client.Nombre + " " + client.Apellidos;
            }

            if (client.FechaNacimiento != null)
                customer.DateOfBirth = client.FechaNacimiento.Value.ToString("yyyyMM");

            customer.PostalCode = client.Cp;
            customer.Origin = this.ResolveOrigin(client.ClienteProcedenciaID);
            // Sexo true maps to "MEN", and false maps to "WOMAN".
            customer.Gender = client.Sexo ? "MEN" : "WOMAN";

            return customer;
        }

        /// <summary>
        /// Caches departments by id. When Get throws ArgumentException the result is null, nothing
        /// is cached, and the lookup is tried again for the next line.
        /// </summary>
        private string ResolveDepartamento(int id)
        {
            if (this._departamentos == null) this._departamentos = new Dictionary<int, DepartamentoRow>();
            DepartamentoRow departamento;

            if (!this._departamentos.TryGetValue(id, out departamento))
            {
                try
                {
                    departamento = new DepartamentoRow();
                    DepartamentoRowDAL.Get(new DepartamentoRowKey() { DepartamentoID = id }, departamento);
                    this._departamentos.Add(id, departamento);
                }
                catch (ArgumentException)
                {
                    departamento = null;
                }
            }

            if (departamento == null) return null;
            return departamento.Nombre;
        }

        /// <summary>
        /// A null category id gives null with no database access; a failed read is not cached, so
        /// it is retried each time.
        /// </summary>
        private string ResolveCategoria(int? id)
        {
            if (id == null) return null;

            if (this._catagorias == null) this._catagorias = new Dictionary<int, CategoriaRow>();
            CategoriaRow categoria;

            if (!this._catagorias.TryGetValue(id.Value, out categoria))
            {
                try
                {
                    categoria = new CategoriaRow();
                    CategoriaRowDAL.Get(new CategoriaRowKey() { CategoriaID = id.Value }, categoria);
                    this._catagorias.Add(id.Value, categoria);
                }
                catch (ArgumentException)
                {
                    categoria = null;
                }
            }

            if (categoria == null) return null;
            return categoria.Nombre;
        }

        /// <summary>
        /// Same pattern for the third category level: null id gives null, and a failed read gives
        /// null and is not cached.
        /// </summary>
        private string ResolveClase(int? id)
        {
            if (id == null) return null;

            if (this._clases == null) this._clases = new Dictionary<int, ClaseRow>();
            ClaseRow clase;

            if (!this._clases.TryGetValue(id.Value, out clase))
            {
                try
                {
                    clase = new ClaseRow();
                    ClaseRowDAL.Get(new ClaseRowKey() { ClaseID = id.Value }, clase);
                    this._clases.Add(id.Value, clase);
                }
                catch (ArgumentException)
                {
                    clase = null;
                }
            }

            if (clase == null) return null;
            return clase.Nombre;
        }

        /// <summary>
        /// Customer origin lookup with the same caching rules; this is where the Origin field of
        /// the receipt customer comes from.
        /// </summary>
        private string ResolveOrigin(int? id)
        {
            if (id == null) return null;

            if (this._origins == null) this._origins = new Dictionary<int, ClienteProcedenciaRow>();
            ClienteProcedenciaRow origin;

            if (!this._origins.TryGetValue(id.Value, out origin))
            {
                try
                {
                    origin = new ClienteProcedenciaRow();
                    ClienteProcedenciaRowDAL.Get(new ClienteProcedenciaRowKey() { ClienteProcedenciaID = id.Value }, origin);
                    this._origins.Add(id.Value, origin);
                }
                catch (ArgumentException)
                {
                    origin = null;
                }
            }

            if (origin == null) return null;
            return origin.Nombre;
        }

        /// <summary>
        /// Caches generic customer rows by id. Unlike the category resolvers it has no catch, so a
        /// failed read propagates and ends the pass.
        /// </summary>
        private ClienteRow ResolveGenericCustomer(Guid customerid)
        {
            //No se pueden crear y actualizar clientes genericos, solo obtener su informacion
            if (this._genericCustomers == null) this._genericCustomers = new Dictionary<Guid, ClienteRow>();
            ClienteRow row;
            if (!this._genericCustomers.TryGetValue(customerid, out row))
            {
                row = new ClienteRow();
                ClienteRowDAL.Get(new ClienteRowKey() { ClienteID = customerid }, row);
                this._genericCustomers.Add(customerid, row);
            }

            return row;
        }

        /// <summary>
        /// Takes the first register row; the queries assume at least one exists, because a null
        /// _cajaRow fails at its first use.
        /// </summary>
        private void InitCaja()
        {
            var cajaRows = new List<CajaRow>();
            CajaRowDAL.GetList(cajaRows);
            this._cajaRow = cajaRows.FirstOrDefault();
        }

        /// <summary>
        /// Period -1 disables repetition, so the timer fires once per call. Change replaces any
        /// pending due time, so a receipt request and a network retry can cancel each other's
        /// earlier schedule.
        /// </summary>
        private void CheckTimer(int period)
        {
            if (this._timer == null)
            {
                this._timer = new Timer(Timer_Elapsed, null, period, -1);
            }
            else
            {
                this._timer.Change(period, -1);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Clearing _laterReceiptOn lets the next SyncReceipts call
        /// schedule a new delayed pass.
        /// </summary>
        private void Timer_Elapsed(Object state)
        {
            this.SetEvent();
            this._laterReceiptOn = DateTime.MinValue;
        }

        /// <summary>
        /// The counter goes up after Set. If the loop wakes between the two steps, it sees a
        /// changed counter after the pass and runs one extra pass, which does no harm.
        /// </summary>
        private void SetEvent()
        {
            this._syncEvent.Set();
            Interlocked.Increment(ref this._syncCounter);
        }

        #endregion Privates

        #region Sync Tickets Resend

        /// <summary>
        /// One row of the resend queue table; only the two ids are filled when the queue is read.
        /// </summary>
        private class SyncSalesTicketToResend
        {
            public int SyncSalesTicketToResendID { get; set; }
            public int TicketID { get; set; }
            public DateTime Fecha { get; set; }
        }

        #endregion

        /// <summary>
        /// params wrappers over LINQ Min and Max; they compare DateTimeOffset by UTC instant and
        /// throw on an empty argument list.
        /// </summary>
        private DateTimeOffset Min(params DateTimeOffset[] dt1)
        {
            return dt1.Min();
        }

        private DateTimeOffset Max(params DateTimeOffset[] dt1)
        {
            return dt1.Max();
        }

        #region Enums

        /// <summary>
        /// NotSyncYet until a stored watermark or an enabled status from the service has been seen;
        /// nothing sets it back.
        /// </summary>
        private enum ReceiptSyncStatus
        {
            NotSyncYet = 0,
            SyncActive = 1
        }

        #endregion Enums
    }
}
