/*
 * Copies a snapshot of the main business data into a separate SQL Server Compact forecast database
 * on a BackgroundWorker thread. TransferData starts the worker. WorkerDoWork first calls GetData,
 * which reads every source list into fields and counts the rows, then opens one connection to the
 * forecast file and runs the Copy methods in a fixed order; they all share that connection and the
 * running _count. A cancel requested through StopCopy is polled between steps, and the writes are
 * kept only when the TransactionScope is completed with no cancel pending. Progress and the end of
 * the run reach callers through the ProgressChanged and Completed events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.Linq;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using Pridabex.Biz.Logging;

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// One instance drives one background copy. The list fields carry the source rows from the read
    /// phase to the write phase, so GetData must finish before any Copy method runs.
    /// </summary>
    public class ForecastDataCopy
    {
        /// <summary>
        /// The date range is fixed at construction. GetData uses it to select tickets and till
        /// records, and InsertPrevisionLinea uses it to record the copied range in the forecast
        /// database.
        /// </summary>
        private readonly DateTime _endDate;
        private readonly string _name;
        private readonly DateTime _startDate;
        /// <summary>
        /// Each source list is filled by GetData and read by the matching Copy method. A list stays
        /// null if GetData returns early on a cancel. That is harmless only because WorkerDoWork
        /// checks CancellationPending before any Copy method can run.
        /// </summary>
        private List<BonoRow> _bonos;
        private List<CajaHistoricoRow> _cajaHistoricos;
        private List<CajaMovimientoRow> _cajaMovimientos;
        private List<ClienteRow> _clientes;
        /// <summary>
        /// Assigned only by the using block in WorkerDoWork and shared by every Copy method and
        /// helper that writes to the forecast file. It is disposed when that block ends, so those
        /// methods can only be called from inside it.
        /// </summary>
        private SqlCeConnection _cnx;
        /// <summary>
        /// Running number of rows handled across all Copy methods. It goes up once per attempted
        /// row, including rows skipped as duplicates or logged as failures, and is the numerator of
        /// every step-two percentage. It starts at zero and accumulates across every copy step.
        /// </summary>
        private int _count;
        /// <summary>
        /// Total of the eleven list counts, computed at the end of GetData and used as the
        /// denominator of every step-two percentage. It is only set when GetData runs to its end.
        /// </summary>
        private int _dataCount;
        private List<EmpleadoRow> _empleados;
        private List<EmpresaRow> _empresa;
        /// <summary>
        /// Copied from the worker's Cancelled flag just before Completed is raised, so Completed
        /// handlers can read IsCanceled.
        /// </summary>
        private bool _isCanceled;
        private List<ProductoRow> _productos;
        private List<ServicioRow> _servicios;
        private List<TicketLineaRow> _ticketLineas;
        private List<TicketPagoRow> _ticketPagos;
        private List<TicketRow> _tickets;
        /// <summary>
        /// A new worker is created by each TransferData call. StopCopy and every
        /// CancellationPending check read this field.
        /// </summary>
        private BackgroundWorker _worker;

        private ILogger _logger;
        /// <summary>
        /// The logger is created on first use and then reused, so it is looked up once per
        /// instance.
        /// </summary>
        protected ILogger Log
        {
            get
            {
                if (_logger == null)
                    _logger = Logger.GetLogger(NLogSources.ForeCast);
                return _logger;
            }
        }

        /// <summary>
        /// Only stores the name and the range. Nothing is read or written until TransferData is
        /// called.
        /// </summary>
        public ForecastDataCopy(string name, DateTime startDate, DateTime endDate)
        {
            _name = name;
            _startDate = startDate;
            _endDate = endDate;
        }

        /// <summary>
        /// The name selects the forecast database through ForecastFileManager's connection string
        /// and is also passed with the STATUS update when the copy finishes.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
        }

        /// <summary>
        /// Meaningful only after Completed has been raised; before that it keeps its default of
        /// false.
        /// </summary>
        public bool IsCanceled
        {
            get { return _isCanceled; }
        }

        /// <summary>
        /// Raised directly from the background thread by GetData and the Copy methods, not through
        /// the worker's ReportProgress. A Windows Forms subscriber must therefore marshal to the UI
        /// thread itself before touching controls.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// Raised from the worker's RunWorkerCompleted handler. When TransferData was called on a
        /// UI thread, that handler runs back on that thread. Completed fires after success, after a
        /// cancel and after a logged failure alike.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Returns at once while the work runs on a thread-pool thread. The handlers are attached
        /// before RunWorkerAsync so none of the worker's events can be missed. Cancellation support
        /// must be on, or StopCopy's CancelAsync would throw InvalidOperationException.
        /// </summary>
        public void TransferData()
        {
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.ProgressChanged += WorkerProgressChanged;
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            _worker.DoWork += WorkerDoWork;
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Only requests a stop: CancellationPending becomes true and is seen at the next check. In
        /// step two those checks fall between whole copy steps, so a request made during
        /// CopyTickets still lets every ticket, line and payment be written before the remaining
        /// steps are skipped and the transaction is discarded. This must be called after
        /// TransferData, because _worker is null before that.
        /// </summary>
        public void StopCopy()
        {
            _worker.CancelAsync();
        }

        /// <summary>
        /// Left empty because this class never calls ReportProgress on its private worker. Progress
        /// goes out through OnProgressChanged instead.
        /// </summary>
        private static void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs after WorkerDoWork returns. e.Cancelled mirrors the e.Cancel value set at the end
        /// of WorkerDoWork, and it is stored before Completed is raised so handlers see the final
        /// state.
        /// </summary>
        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _isCanceled = e.Cancelled;
            OnCompleted(EventArgs.Empty);
        }

        /// <summary>
        /// Reading happens outside the transaction and writing happens inside it on a single
        /// connection. For example, a cancel requested during CopyProducts lets CopyProducts
        /// finish. Every later step, InsertPrevisionLinea and ts.Complete are then skipped, and
        /// disposing the scope discards every row written so far.
        /// </summary>
        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            Log.Trace("Getting Data Init");
            GetData();
            Log.Trace("Getting Data Completed");
            // If GetData stopped on a cancel, some lists are still null, so no write may start.
            // Within a run CancellationPending does not go back to false once set, which keeps
            // every later check consistent with this one.
            if (!_worker.CancellationPending)
                using (var ts = new TransactionScope())
                {
                    try
                    {
                        Log.Trace("Creating ForecastDataBase witn name: '{0}'", Name);

                        // The connection is opened inside the scope so that its writes belong to
                        // the ambient transaction. Nothing written below is kept unless
                        // ts.Complete runs.
                        using (_cnx = new SqlCeConnection(ForecastFileManager.GetConnectionString(Name)))
                        {
                            _cnx.Open();
                            Log.Trace("ForecastDataBase '{0}' opened", _cajaHistoricos.Count);
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            // The order matters. Company, staff, customers, products, services and
                            // vouchers are written before the tickets, lines and payments that
                            // carry their IDs, and till records come last. Each step is skipped
                            // once a cancel is pending.
                            if (!_worker.CancellationPending)
                                CopyCompany();
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            if (!_worker.CancellationPending)
                                CopyEmployees();
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            if (!_worker.CancellationPending)
                                CopyCustomers();
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            if (!_worker.CancellationPending)
                                CopyProducts();
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            if (!_worker.CancellationPending)
                                CopyServices();
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            if (!_worker.CancellationPending)
                                CopyBonos();
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            if (!_worker.CancellationPending)
                                CopyTickets();
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            if (!_worker.CancellationPending)
                                CopyCajaMovimiento();
                            Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                            // The copied range and the STATUS value "Preparada" are written inside
                            // the same transaction, so they are stored only together with the
                            // data, and never after a cancel.
                            if (!_worker.CancellationPending)
                            {
                                InsertPrevisionLinea(_startDate, _endDate);
                                ForecastFileManager.UpdateForecastParam(_cnx, _name, "STATUS", "Preparada");
                            }
                        }
                        Log.Trace("CancellationPending {0}", _worker.CancellationPending);
                        // Checked once more after the connection is closed. A cancel that arrives
                        // after the last step still leaves the scope uncompleted, so all writes
                        // are rolled back when the scope is disposed.
                        if (!_worker.CancellationPending)
                        {
                            Log.Trace("TransactionScope Completing");
                            ts.Complete();
                            Log.Trace("TransactionScope Completed");                            
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown while opening or writing before ts.Complete lands
                        // here and is logged with its stack trace without being rethrown. Complete
                        // has then not run, so the scope rolls back on disposal. The worker
                        // then reports cancelled, so the failed run is not taken for a success.
                        Log.Error(ex, string.Format("TransactionScope Error. {0}", ex.Message + Environment.NewLine + ex.StackTrace));
                        e.Cancel = true;
                    }
                }

            // This value is what RunWorkerCompleted sees as Cancelled. It is true both when the
            // read phase stopped early and when the writes were discarded because of a cancel or
            // a failure.
            e.Cancel = e.Cancel || _worker.CancellationPending;
        }

        /// <summary>
        /// Checks for subscribers first, so raising the event with no handler attached does
        /// nothing. It runs on whatever thread calls it, which in this class is always the worker
        /// thread.
        /// </summary>
        protected void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, e);
        }

        /// <summary>
        /// Same null check as OnProgressChanged. Here the caller is the RunWorkerCompleted handler,
        /// so it runs on that handler's thread.
        /// </summary>
        protected void OnCompleted(EventArgs e)
        {
            if (Completed != null)
                Completed(this, e);
        }

        /// <summary>
        /// Reads every source list from the main data store in a fixed order and reports step-one
        /// progress in roughly equal eighths: the eight fetches report 12, 25, 37, 50, 62, 75, 87
        /// and 100 percent, each about 100/8 further with the fraction dropped. It checks for a
        /// cancel before each fetch and after each ticket; on a cancel it returns with the later
        /// lists null and _dataCount left at zero.
        /// </summary>
        private void GetData()
        {
            // A cancel requested before anything is read leaves every list null.
            if (_worker.CancellationPending) return;

            OnProgressChanged(new ProgressChangedEventArgs(12, "Paso 1/2 - Obteniendo Datos de Empresa"));
            _empresa = new List<EmpresaRow>();
            EmpresaRowDAL.GetList(_empresa);
            Log.Trace("Copy Company Data. Element Count: {0}", _empresa.Count);

            if (_worker.CancellationPending) return;

            OnProgressChanged(new ProgressChangedEventArgs(25, "Paso 1/2 - Obteniendo Datos de Empleados"));
            _empleados = new List<EmpleadoRow>();
            EmpleadoRowDAL.GetList(_empleados);
            Log.Trace("Copy Employee Data. Element Count: {0}", _empleados.Count);

            if (_worker.CancellationPending) return;

            OnProgressChanged(new ProgressChangedEventArgs(37, "Paso 1/2 - Obteniendo Datos de Clientes"));
            _clientes = new List<ClienteRow>();
            ClienteRowDAL.GetList(_clientes);
            Log.Trace("Copy Client Data. Element Count: {0}",_clientes.Count);

            if (_worker.CancellationPending) return;

            OnProgressChanged(new ProgressChangedEventArgs(50, "Paso 1/2 - Obteniendo Datos de Productos"));
            _productos = new List<ProductoRow>();
            ProductoRowDAL.GetList(_productos);
            Log.Trace("Copy Product Data. Element Count: {0}", _productos.Count);

            if (_worker.CancellationPending) return;

            OnProgressChanged(new ProgressChangedEventArgs(62, "Paso 1/2 - Obteniendo Datos de Servicios"));
            _servicios = new List<ServicioRow>();
            ServicioRowDAL.GetList(_servicios);
            Log.Trace("Copy Service Data. Element Count: {0}", _servicios.Count);

            if (_worker.CancellationPending) return;

            OnProgressChanged(new ProgressChangedEventArgs(75, "Paso 1/2 - Obteniendo Datos de Bonos"));
            _bonos = new List<BonoRow>();
            BonoRowDAL.GetList(_bonos);
            Log.Trace("Copy 'Bonos' Data. Element Count: {0}", _bonos.Count);

            if (_worker.CancellationPending) return;

            OnProgressChanged(new ProgressChangedEventArgs(87, "Paso 1/2 - Obteniendo Datos de Tickets"));
            // Only tickets and the till data are limited to the start and end dates. Company,
            // staff, customers, products, services and vouchers are read in full.
            _tickets = SPs.GetTickets(0, Guid.Empty, Guid.Empty, _startDate, _endDate);
            Log.Trace("Copy Tickets Data. Element Count: {0}", _tickets.Count);

            // Both lists are created before the loop, so they exist and are empty when there are
            // no tickets in the range.
            _ticketLineas = new List<TicketLineaRow>();
            _ticketPagos = new List<TicketPagoRow>();

            // Lines and payments are fetched ticket by ticket, so N tickets cost 2N extra calls.
            // For example, 500 tickets mean 1000 calls, with a cancel check after each ticket's
            // pair.
            foreach (TicketRow ticket in _tickets)
            {
                foreach (TicketLineaRow t in SPs.GetTicketLineaByTicket(ticket.TicketID))
                    _ticketLineas.Add(t);

                foreach (var p in SPs.GetTicketPagoByTicket(ticket.TicketID))
                    _ticketPagos.Add(p);

                // A return here leaves the till lists null and _dataCount unset. Tickets already
                // processed keep their lines and payments in the partial lists.
                if (_worker.CancellationPending) return;
            }
            
            Log.Trace("Copy TicketLine Data. Element Count: {0}", _ticketLineas.Count);
            Log.Trace("Copy Payment Data. Element Count: {0}", _ticketPagos.Count);

            if (_worker.CancellationPending) return;

            // 100 percent is reported before the till data is read, so step one shows as complete
            // while that read is still running.
            OnProgressChanged(new ProgressChangedEventArgs(100, "Paso 1/2 - Obteniendo Datos de Caja"));
            var service = new VentaService();
            CajaRowKey key = new CajaRowKey();
            key.CajaID = 1;
            // Till movements come through VentaService and till history through SPs, both over the
            // same start and end dates as the tickets.
            _cajaMovimientos = service.GetCajaMovimientos(_startDate, _endDate);
            Log.Trace("Copy 'CajaMovimientos' Data. Element Count: {0}", _cajaMovimientos.Count);
            _cajaHistoricos = SPs.GetHistoricoCajaByDate(1, _startDate, _endDate);
            Log.Trace("Copy 'CajaHistoricos' Data. Element Count: {0}", _cajaHistoricos.Count);

            // With, say, 1 company row, 5 staff, 200 customers, 40 products, 30 services, 10
            // vouchers, 500 tickets, 20 movements and 14 history rows, the sum is 820. Each
            // step-two percentage is then _count*100/820 with integer division.
            _dataCount = _empresa.Count + _clientes.Count + _empleados.Count + _productos.Count + _servicios.Count + 
                         _bonos.Count + _tickets.Count + _ticketLineas.Count + _ticketPagos.Count +
                         _cajaMovimientos.Count + _cajaHistoricos.Count;
        }

        /// <summary>
        /// Updates instead of inserting, so the forecast database must already hold a company row
        /// with the same empresaID. An update that matches no row changes nothing and raises no
        /// error. A failure is logged per row and the loop goes on.
        /// </summary>
        private void CopyCompany()
        {
            foreach (EmpresaRow row in _empresa)
            {
                using (var cmd = new SqlCeCommand(@"UPDATE Empresa SET nombre = @nombre, direccion = @direccion, poblacion = @poblacion, 
                                           ciudad = @ciudad, cp = @cp, cif = @cif, telefono = @telefono, codigo = @codigo 
                                           WHERE empresaID = @empresaID", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("empresaID", row.EmpresaID));
                    cmd.Parameters.Add(new SqlCeParameter("nombre", row.Nombre));
                    cmd.Parameters.Add(new SqlCeParameter("direccion", row.Direccion));
                    cmd.Parameters.Add(new SqlCeParameter("poblacion", row.Poblacion));
                    cmd.Parameters.Add(new SqlCeParameter("ciudad", row.Ciudad));
                    cmd.Parameters.Add(new SqlCeParameter("cp", row.Cp));
                    cmd.Parameters.Add(new SqlCeParameter("cif", row.Cif));
                    cmd.Parameters.Add(new SqlCeParameter("telefono", row.Telefono));
                    cmd.Parameters.Add(new SqlCeParameter("codigo", row.Codigo));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        Log.Trace("CopyCompany completed");
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyCompany error. {0}", ex.Message));
                    }
                    finally
                    {
                        // Progress is reported before the increment, so the very first row shows 0
                        // percent. With _dataCount 820 and _count 41, the percentage is 4100/820,
                        // which is 5.
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Datos de la Empresa"));
                        _count++;
                    }
                }
            } 
        }

        private void CopyEmployees()
        {
            foreach (EmpleadoRow row in _empleados)
            {
                // Skips the one employee with this fixed ID. Because continue comes before the
                // try, such a row writes nothing and does not advance _count.
                if (row.EmpleadoID.Equals(new Guid("825011d8-e8c7-4615-b270-dfb450c9782b"))) continue; //Initialize

                using (var cmd = new SqlCeCommand(@"INSERT INTO Empleado (empleadoID, nombre, apellidos, perfilSeguridadID, password, eliminado) 
                                            VALUES (@empleadoid, @nombre, @apellidos, @perfilSeguridadID, @password, @eliminado)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("empleadoID", row.EmpleadoID));
                    cmd.Parameters.Add(new SqlCeParameter("nombre", row.Nombre));
                    cmd.Parameters.Add(new SqlCeParameter("apellidos", row.Apellidos));
                    cmd.Parameters.Add(new SqlCeParameter("perfilSeguridadID", row.PerfilSeguridadID));
                    cmd.Parameters.Add(new SqlCeParameter("password", row.Password));
                    cmd.Parameters.Add(new SqlCeParameter("eliminado", row.Eliminado));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        // Trim drops the trailing space left when Apellidos is empty, so the log
                        // shows just the first name.
                        Log.Trace("CopyEmployees completed. {0}", string.Format("{0} {1}", row.Nombre, row.Apellidos).Trim());
                    }
                    catch (SqlCeException sqlex)
                    {
                        // A duplicate key is recognised only by finding the constraint name in the
                        // lower-cased message text. The continue still runs the finally block, so
                        // the duplicate advances _count and progress but is not logged as an
                        // error. Any other failure is logged, and the loop goes on with the next
                        // employee.
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_empleadoid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyEmployees error. ID: {0}", row.EmpleadoID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyEmployees error. ID: {0}", row.EmpleadoID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count * 100 / _dataCount, "Paso 2/2 - Añadiendo Empleados"));
                        _count++;
                    }
                }
            }
        }

        private void CopyCustomers()
        {
            foreach (ClienteRow row in _clientes)
            {
                // Skips customers for which Consts.IsClienteVarios returns true. As with the
                // skipped employee, they write nothing and do not advance _count.
                if (Consts.IsClienteVarios(row.ClienteID))
                    continue; //Initialize

                using (var cmd = new SqlCeCommand(@"INSERT INTO Cliente (clienteID, nombre, apellidos, nif, telefonoFijo, TelefonoMovil, email,
                                           domicilio, poblacion, cp, provincia, puntos, eliminado) 
                                           VALUES (@clienteID, @nombre, @apellidos, @nif, @telefonoFijo, @TelefonoMovil, @email,
                                           @domicilio, @poblacion, @cp, @provincia, @puntos, @eliminado)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("clienteID", row.ClienteID));
                    cmd.Parameters.Add(new SqlCeParameter("nombre", row.Nombre));
                    cmd.Parameters.Add(new SqlCeParameter("apellidos", row.Apellidos));
                    cmd.Parameters.Add(new SqlCeParameter("nif", row.Nif));
                    cmd.Parameters.Add(new SqlCeParameter("telefonoFijo", row.TelefonoFijo));
                    cmd.Parameters.Add(new SqlCeParameter("telefonoMovil", row.TelefonoMovil));
                    cmd.Parameters.Add(new SqlCeParameter("email", row.Email));
                    cmd.Parameters.Add(new SqlCeParameter("domicilio", row.Domicilio));
                    cmd.Parameters.Add(new SqlCeParameter("poblacion", row.Poblacion));
                    cmd.Parameters.Add(new SqlCeParameter("cp", row.Cp));
                    cmd.Parameters.Add(new SqlCeParameter("provincia", row.Provincia));
                    cmd.Parameters.Add(new SqlCeParameter("puntos", row.Puntos));
                    cmd.Parameters.Add(new SqlCeParameter("eliminado", row.Eliminado));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        Log.Trace("CopyCustomers completed. {0}", string.Format("{0} {1}", row.Nombre, row.Apellidos).Trim());
                    }
                    catch (SqlCeException sqlex)
                    {
                        // Same duplicate handling as for employees: the duplicate is silently
                        // counted, and other failures are logged.
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_clienteid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyCustomers error. ID: {0}", row.ClienteID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyCustomers error. ID: {0}", row.ClienteID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Clientes"));
                        _count++;
                    }
                }
            }
        }

        /// <summary>
        /// Each product gets two inserts on the same command: first the Producto row, then an Item
        /// row.
        /// </summary>
        private void CopyProducts()
        {
            foreach (ProductoRow row in _productos)
            {
                using (var cmd = new SqlCeCommand(@"INSERT INTO Producto (productoID, marcaID, nombre, pvp, impuestoCompraID, 
                                            impuestoVentaID, departamentoID, eliminado) 
                                            VALUES (@productoID, @marcaID, @nombre, @pvp, @impuestoCompraID, 
                                            @impuestoVentaID, @departamentoID, @eliminado)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("productoID", row.ProductoID));
                    cmd.Parameters.Add(new SqlCeParameter("marcaID", row.MarcaID));
                    cmd.Parameters.Add(new SqlCeParameter("nombre", row.Nombre));
                    cmd.Parameters.Add(new SqlCeParameter("pvp", row.Pvp));
                    cmd.Parameters.Add(new SqlCeParameter("impuestoCompraID", row.ImpuestoCompraID));
                    cmd.Parameters.Add(new SqlCeParameter("impuestoVentaID", row.ImpuestoVentaID));
                    cmd.Parameters.Add(new SqlCeParameter("departamentoID", row.DepartamentoID));
                    cmd.Parameters.Add(new SqlCeParameter("eliminado", row.Eliminado));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        Log.Trace("CopyProducts completed. {0}", row.Nombre);
                        // Changing only CommandText keeps the parameter collection, so @productoID
                        // fills both itemID and productoID. This second insert runs only when the
                        // first one succeeded, because an exception jumps straight to the catch.
                        cmd.CommandText = "INSERT INTO Item(itemID, productoID) VALUES (@productoID, @productoID)";
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlCeException sqlex)
                    {
                        // A product that is already present also skips its Item insert, since the
                        // failure happens at the first ExecuteNonQuery. It is still counted in the
                        // finally block.
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_productoid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyProducts error. ID: {0}", row.ProductoID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyProducts error. ID: {0}", row.ProductoID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Productos"));
                        _count++;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the product pattern: the Servicio insert is followed by an Item row whose itemID
        /// and servicioID both take the service's ID.
        /// </summary>
        private void CopyServices()
        {
            foreach (ServicioRow row in _servicios)
            {
                using (var cmd = new SqlCeCommand(@"INSERT INTO Servicio (servicioID, nombre, pvp, impuestoID, departamentoID, eliminado) 
                                           VALUES (@servicioID, @nombre, @pvp, @impuestoID, @departamentoID, @eliminado)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("servicioID", row.ServicioID));
                    cmd.Parameters.Add(new SqlCeParameter("nombre", row.Nombre));
                    cmd.Parameters.Add(new SqlCeParameter("pvp", row.Pvp));
                    cmd.Parameters.Add(new SqlCeParameter("impuestoID", row.ImpuestoID));
                    cmd.Parameters.Add(new SqlCeParameter("departamentoID", row.DepartamentoID));
                    cmd.Parameters.Add(new SqlCeParameter("eliminado", row.Eliminado));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        Log.Trace("CopyServices completed. {0}", row.Nombre);
                        // Reuses the same parameters as the Servicio insert; it runs only after
                        // that insert succeeded.
                        cmd.CommandText = "INSERT INTO Item (itemID, servicioID) VALUES(@servicioID, @servicioID)";
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlCeException sqlex)
                    {
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_servicioid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyServices error. ID: {0}", row.ServicioID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyServices error. ID: {0}", row.ServicioID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Servicios"));
                        _count++;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the product pattern for vouchers, with the Item row keyed by bonoID in both
        /// columns.
        /// </summary>
        private void CopyBonos()
        {
            foreach (BonoRow row in _bonos)
            {
                using (var cmd = new SqlCeCommand(@"INSERT INTO Bono (bonoID, nombre, pvp, impuestoID, departamentoID, bonoPeriodoID, eliminado) 
                                           VALUES (@bonoID, @nombre, @pvp, @impuestoID, @departamentoID, @bonoPeriodoID, @eliminado)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("bonoID", row.BonoID));
                    cmd.Parameters.Add(new SqlCeParameter("nombre", row.Nombre));
                    cmd.Parameters.Add(new SqlCeParameter("pvp", row.Pvp));
                    cmd.Parameters.Add(new SqlCeParameter("impuestoID", row.ImpuestoID));
                    cmd.Parameters.Add(new SqlCeParameter("departamentoID", row.DepartamentoID));
                    cmd.Parameters.Add(new SqlCeParameter("bonoPeriodoID", row.BonoPeriodoID));
                    cmd.Parameters.Add(new SqlCeParameter("eliminado", row.Eliminado));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        Log.Trace("CopyBonos completed");
                        // Runs only when the Bono insert succeeded, reusing @bonoID for both
                        // columns.
                        cmd.CommandText = "INSERT INTO Item (itemID, bonoID) VALUES(@bonoID, @bonoID)";
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlCeException sqlex)
                    {
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_bonoid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyBonos error. ID: {0}", row.BonoID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyBonos error. ID: {0}", row.BonoID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Bonos"));
                        _count++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns one more than the highest TicketID in the forecast Ticket table. COALESCE turns
        /// the NULL that MAX gives on an empty table into 0, so an empty table yields 1 and a table
        /// whose highest ID is 57 yields 58. The cast requires the column to come back as int, and
        /// _cnx must already be open.
        /// </summary>
        private int GetLastTicketID()
        {
            int lastID = 0;

            using (var cmd = new SqlCeCommand("SELECT COALESCE(MAX(TicketID), 0) FROM Ticket", _cnx))
            {
                lastID = (int)cmd.ExecuteScalar();
            }

            return lastID + 1;
        }

        /// <summary>
        /// Records the copied date range in ForecastCopyData on the open connection. A failure is
        /// logged and rethrown, so WorkerDoWork does not go on to set the STATUS value.
        /// </summary>
        private void InsertPrevisionLinea(DateTime startDate,  DateTime endDate)
        {
            using (var cmd = new SqlCeCommand("INSERT INTO ForecastCopyData (startDate, endDate) VALUES (@startDate, @endDate)", _cnx))
            {
                cmd.Parameters.Add(new SqlCeParameter("startDate", startDate));
                cmd.Parameters.Add(new SqlCeParameter("endDate", endDate));
                try
                {
                    // ToShortDateString follows the current culture, so the date format in these
                    // log lines depends on the machine.
                    Log.Trace("InsertPrevisionLinea working. startDate {0}; endDate {1}", startDate.ToShortDateString(), endDate.ToShortDateString());
                    cmd.ExecuteNonQuery();
                    Log.Trace("InsertPrevisionLinea completed. startDate {0}; endDate {1}", startDate.ToShortDateString(), endDate.ToShortDateString());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, string.Format("InsertPrevisionLinea error. startDate {0}; endDate {1}; {2}", startDate.ToShortDateString(), endDate.ToShortDateString(), ex.Message));
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes all tickets first, then all lines, then all payments. Tickets keep their source
        /// TicketID, so lines and payments that carry that TicketID still point at their tickets in
        /// the forecast database.
        /// </summary>
        private void CopyTickets()
        {
            foreach (TicketRow row in _tickets)
            {
                using (var cmd = new SqlCeCommand(@"
                    INSERT INTO Ticket (
	                    ticketID, 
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
	                    facturaID) 
                    VALUES (
	                    @ticketID, 
	                    @cajaID, 
	                    @clienteID, 
	                    @empleadoid, 
	                    @fechahora, 
	                    @importeImpuesto, 
	                    @total,
	                    @cerrado, 
	                    @cancelado, 
	                    @ticketCode, 
	                    @fechahoraCreacion, 
	                    @empleadoCierreID,
	                    @ticketOriginalID,
	                    @invitacion,
	                    @pagoPorPuntos,
	                    @descuentoGeneral,
	                    @facturaID)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("ticketID", row.TicketID));
                    cmd.Parameters.Add(new SqlCeParameter("cajaID", row.CajaID));
                    cmd.Parameters.Add(new SqlCeParameter("clienteID", row.ClienteID));
                    cmd.Parameters.Add(new SqlCeParameter("empleadoID", row.EmpleadoID));
                    cmd.Parameters.Add(new SqlCeParameter("fechaHora", row.FechaHora));
                    cmd.Parameters.Add(new SqlCeParameter("importeImpuesto", row.ImporteImpuesto));
                    cmd.Parameters.Add(new SqlCeParameter("total", row.Total));
                    cmd.Parameters.Add(new SqlCeParameter("cerrado", row.Cerrado));
                    cmd.Parameters.Add(new SqlCeParameter("cancelado", row.Cancelado));
                    cmd.Parameters.Add(new SqlCeParameter("ticketCode", row.TicketCode));
                    cmd.Parameters.Add(new SqlCeParameter("fechaHoraCreacion", row.FechaHoraCreacion));
                    // Empty nullable values are sent as DBNull.Value because ADO.NET providers
                    // take DBNull.Value as SQL NULL; a filled value is unwrapped before boxing.
                    cmd.Parameters.Add(new SqlCeParameter("empleadoCierreID", (row.EmpleadoCierreID.HasValue) ? (object)row.EmpleadoCierreID.Value : DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("ticketOriginalID", (row.TicketOriginalID.HasValue) ? (object)row.TicketOriginalID.Value : DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("invitacion", row.Invitacion));
                    cmd.Parameters.Add(new SqlCeParameter("pagoPorPuntos", row.PagoPorPuntos));
                    cmd.Parameters.Add(new SqlCeParameter("descuentoGeneral", row.DescuentoGeneral));
                    cmd.Parameters.Add(new SqlCeParameter("facturaID", (row.FacturaID.HasValue) ? (object)row.FacturaID.Value : DBNull.Value));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        Log.Trace("Insert ticket '{0}' (Code '{1}') completed", row.TicketID, row.TicketCode);
                    }
                    catch (SqlCeException sqlex)
                    {
                        // Same duplicate handling as for employees. A skipped ticket still
                        // advances _count in the finally block, and its lines and payments are
                        // still attempted below.
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_ticketid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyTickets error. ID: {0}", row.TicketID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyTickets error. ID: {0}", row.TicketID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Tickets"));
                        _count++;
                    }
                }
            }

            // Lines are inserted without TicketLineaID, so the source line ID appears only in the
            // log and error messages. Each line keeps its source TicketID.
            foreach (TicketLineaRow row in _ticketLineas)
            {
                using (var cmd = new SqlCeCommand(@"
                    INSERT INTO TicketLinea (
	                    ticketID, 
	                    empleadoID, 
	                    coste, 
	                    cantidad, 
	                    bonificacion, 
	                    descuento, 
	                    totalLinea, 
	                    totalImpuesto, 
	                    porcImpuesto, 
	                    pvp, 
	                    productoID, 
	                    servicioID, 
	                    bonoID, 
	                    clienteServicioBonoID,
	                    ticketlineaOriginalID,
	                    empleadoSecundarioID,
	                    porcComisionEmpPrincipal,
	                    totalLineaOriginal) 
                    VALUES (
	                    @ticketID, 
	                    @empleadoid, 
	                    @coste, 
	                    @cantidad, 
	                    @bonificacion, 
	                    @descuento, 
	                    @totallinea, 
	                    @totalImpuesto, 
	                    @porcImpuesto, 
	                    @pvp, 
	                    @productoID, 
	                    @servicioID, 
	                    @bonoID, 
	                    @clienteServicioBonoID,
	                    @ticketlineaOriginalID,
	                    @empleadoSecundarioID,
	                    @porcComisionEmpPrincipal,
	                    @totalLineaOriginal)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("ticketID", row.TicketID));
                    cmd.Parameters.Add(new SqlCeParameter("empleadoID", row.EmpleadoID));
                    cmd.Parameters.Add(new SqlCeParameter("coste", row.Coste));
                    cmd.Parameters.Add(new SqlCeParameter("cantidad", row.Cantidad));
                    cmd.Parameters.Add(new SqlCeParameter("bonificacion", row.Bonificacion));
                    cmd.Parameters.Add(new SqlCeParameter("descuento", row.Descuento));
                    cmd.Parameters.Add(new SqlCeParameter("totalLinea", row.TotalLinea));
                    cmd.Parameters.Add(new SqlCeParameter("totalImpuesto", row.TotalImpuesto));
                    cmd.Parameters.Add(new SqlCeParameter("porcImpuesto", row.PorcImpuesto));
                    cmd.Parameters.Add(new SqlCeParameter("pvp", row.Pvp));
                    // Boxing a Nullable that has a value boxes the underlying value, so passing
                    // row.ProductoID sends the same value that .Value would.
                    cmd.Parameters.Add(new SqlCeParameter("productoID", (row.ProductoID.HasValue) ? (object)row.ProductoID : DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("servicioID", (row.ServicioID.HasValue) ? (object)row.ServicioID : DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("bonoID", (row.BonoID.HasValue) ? (object)row.BonoID : DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("clienteServicioBonoID", (row.ClienteServicioBonoID.HasValue) ? (object)row.ClienteServicioBonoID : DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("ticketlineaOriginalID", (row.TicketLineaOriginalID.HasValue) ? (object)row.TicketLineaOriginalID.Value : DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("empleadoSecundarioID", (row.EmpleadoSecundarioID.HasValue) ? (object)row.EmpleadoSecundarioID.Value : DBNull.Value));
                    cmd.Parameters.Add(new SqlCeParameter("porcComisionEmpPrincipal", row.PorcComisionEmpPrincipal));
                    cmd.Parameters.Add(new SqlCeParameter("totalLineaOriginal", row.TotalLineaOriginal));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        Log.Trace("Insert ticketline '{0}' (TicketID '{1}') completed", row.TicketLineaID, row.TicketID);
                    }
                    catch (SqlCeException sqlex)
                    {
                        // Unlike the other loops this one has no continue or finally. A
                        // duplicate-key error is simply not logged, any other error is logged, and
                        // the progress lines below run for every line either way.
                        if (string.IsNullOrEmpty(sqlex.Message) || !sqlex.Message.ToLowerInvariant().Contains("pk_ticketlineaid"))
                            Log.Error(sqlex, string.Format("CopyTicketLines error. ID: {0}", row.TicketLineaID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyTicketLines error. ID: {0}", row.TicketLineaID));
                    }
                    // A line whose insert failed is counted the same as one that succeeded.
                    OnProgressChanged(new ProgressChangedEventArgs(_count * 100 / _dataCount, "Paso 2/2 - Añadiendo Líneas de Tickets"));
                    _count++;
                }
            }

            // Payments likewise keep their source TicketID and are inserted without TicketPagoID.
            foreach (TicketPagoRow row in _ticketPagos)
            {
                using (var cmd = new SqlCeCommand(@"INSERT INTO TicketPago (ticketID, pagoTipoID, importe, cambio, dato1, dato2) 
                                               VALUES (@ticketID, @pagoTipoID, @importe, @cambio, @dato1, @dato2)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("ticketID", row.TicketID));
                    cmd.Parameters.Add(new SqlCeParameter("pagoTipoID", row.PagoTipoID));
                    cmd.Parameters.Add(new SqlCeParameter("importe", row.Importe));
                    cmd.Parameters.Add(new SqlCeParameter("cambio", (row.Cambio.HasValue) ? (object)row.Cambio : DBNull.Value));
                    // Null strings are sent as DBNull.Value so the dato columns receive SQL NULL.
                    cmd.Parameters.Add(new SqlCeParameter("dato1", (row.Dato1 == null) ? DBNull.Value : (object)row.Dato1));
                    cmd.Parameters.Add(new SqlCeParameter("dato2", (row.Dato2 == null) ? DBNull.Value : (object)row.Dato2));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        Log.Trace("Insert TicketPago '{0}' (TicketID '{1}') completed", row.TicketPagoID, row.TicketID);
                    }
                    catch (SqlCeException sqlex)
                    {
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_ticketpagoid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyTicketPagos error. ID: {0}", row.TicketPagoID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyTicketPagos error. ID: {0}", row.TicketPagoID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Pagos de Tickets"));
                        _count++;
                    }
                }
            }
        }

        /// <summary>
        /// Writes till movements and then till history rows, each inserted without an ID column of
        /// its own. The ID shown in the error messages is the CajaID, not a row ID.
        /// </summary>
        private void CopyCajaMovimiento()
        {
            foreach (CajaMovimientoRow row in _cajaMovimientos)
            {
                using (var cmd = new SqlCeCommand(@"INSERT INTO CajaMovimiento (cajaID, cajaMovimientoConceptoID, concepto, 
                                                  importe, fecha, empleadoID) VALUES (@cajaID, @cajaMovimientoConceptoID, 
                                                  @concepto, @importe, @fecha, @empleadoid)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("cajaID", row.CajaID));
                    cmd.Parameters.Add(new SqlCeParameter("cajaMovimientoConceptoID", row.CajaMovimientoConceptoID));
                    cmd.Parameters.Add(new SqlCeParameter("concepto", row.Concepto));
                    cmd.Parameters.Add(new SqlCeParameter("importe", row.Importe));
                    cmd.Parameters.Add(new SqlCeParameter("fecha", row.Fecha));
                    cmd.Parameters.Add(new SqlCeParameter("empleadoID", row.EmpleadoID));
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlCeException sqlex)
                    {
                        // Same duplicate handling as for employees: the duplicate is counted in
                        // the finally block, and other failures are logged.
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_cajamovimientoid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyCajaMovimientos error. ID: {0}", row.CajaID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyCajaMovimientos error. ID: {0}", row.CajaID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Movimientos de caja"));
                        _count++;
                    }
                }
            }
        
            // History rows are written only after every movement has been attempted, all within
            // the same transaction.
            foreach (CajaHistoricoRow row in _cajaHistoricos)
            {
                using (var cmd = new SqlCeCommand(@"INSERT INTO CajaHistorico (cajaID, empleadoInicioID, fechaInicio, 
                                                 fondoCajaInicio, fechaCierre, empleadoCierreID, totalVentas, totalTarjeta, totalEfectivo, 
                                                 totalSaldos, totalCaja, fondoCajaCierre, totalInvitaciones, totalPuntos) 
                                                 VALUES (@cajaID, @empleadoInicioID, @fechaInicio, @fondoCajaInicio, @fechaCierre, 
                                                 @empleadoCierreID, @totalVentas, @totalTarjeta, @totalEfectivo, @totalSaldos, 
                                                 @totalCaja, @fondoCajaCierre, @totalInvitaciones, @totalPuntos)", _cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("cajaID", row.CajaID));
                    cmd.Parameters.Add(new SqlCeParameter("empleadoInicioID", row.EmpleadoInicioID));
                    cmd.Parameters.Add(new SqlCeParameter("fechaInicio", row.FechaInicio));
                    cmd.Parameters.Add(new SqlCeParameter("fondoCajaInicio", row.FondoCajaInicio));
                    cmd.Parameters.Add(new SqlCeParameter("fechaCierre", row.FechaCierre));
                    cmd.Parameters.Add(new SqlCeParameter("empleadoCierreID", row.EmpleadoCierreID));
                    cmd.Parameters.Add(new SqlCeParameter("totalVentas", row.TotalVentas));
                    cmd.Parameters.Add(new SqlCeParameter("totalTarjeta", row.TotalTarjeta));
                    cmd.Parameters.Add(new SqlCeParameter("totalEfectivo", row.TotalEfectivo));
                    cmd.Parameters.Add(new SqlCeParameter("totalSaldos", row.TotalSaldos));
                    cmd.Parameters.Add(new SqlCeParameter("totalCaja", row.TotalCaja));
                    cmd.Parameters.Add(new SqlCeParameter("fondoCajaCierre", row.FondoCajaCierre));
                    cmd.Parameters.Add(new SqlCeParameter("totalInvitaciones", row.TotalInvitaciones));
                    cmd.Parameters.Add(new SqlCeParameter("totalPuntos", row.TotalPuntos));
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlCeException sqlex)
                    {
                        // Same duplicate handling. Every history row, written or not, advances
                        // _count and progress.
                        if (!string.IsNullOrEmpty(sqlex.Message) && sqlex.Message.ToLowerInvariant().Contains("pk_cajahistoricoid"))
                            continue; //Primary key violation
                        Log.Error(sqlex, string.Format("CopyCajaHistoricos error. ID: {0}", row.CajaID));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Format("CopyCajaHistoricos error. ID: {0}", row.CajaID));
                    }
                    finally
                    {
                        OnProgressChanged(new ProgressChangedEventArgs(_count*100/_dataCount, "Paso 2/2 - Añadiendo Históricos de caja"));
                        _count++;
                    }
                }
            }
        }
    }
}
