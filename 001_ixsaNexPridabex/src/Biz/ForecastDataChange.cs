/*
 * Applies a sales change to the tickets copied into a forecast database, on a BackgroundWorker
 * thread. The change is a percentage or an amount over the closed, not cancelled tickets of a date
 * range, limited to a line (Peluqueria or Estetica) and a branch (products or services), and may
 * leave out tickets paid by card or on credit. A rise raises the prices of the chosen lines; a fall
 * raises their line discount, by at most the line increment and up to the line maximum, and what the
 * lines cannot take goes to the ticket's general discount, within the global increment and maximum
 * (a maximum of 0 means no limit), or to the chosen lines' discount on a ticket that has others.
 * Each changed ticket is then totalled as CloseTicket totals it, and its payments follow the new
 * total. Before the first change the forecast file is kept aside, so RevertChanges can bring it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Biz.Logging;

namespace ixsaNex.Pridabex.Biz
{
    public class ForecastDataChange
    {
        public enum Mode
        {
            Amount,
            Percent
        }

        public enum LineaType
        {
            Todos,
            Peluqueria,
            Estetica
        }

        public enum RamaType
        {
            Todos,
            Productos,
            Servicios
        }

        private readonly string _name;
        private readonly DateTime _startDate;
        private readonly DateTime _endDate;
        private readonly Mode _mode;
        private readonly decimal _amount;
        private readonly bool _excluirTarjeta;
        private readonly bool _excluirCredito;
        private readonly LineaType _linea;
        private readonly RamaType _rama;
        private readonly double _descLineaInc;
        private readonly double _descLineaMax;
        private readonly double _descGlobalInc;
        private readonly double _descGlobalMax;

        private decimal _totalAmount;
        private decimal _amountChanged;
        private bool _isCanceled;
        private BackgroundWorker _worker;

        private static readonly ILogger Log = Logger.GetLogger(NLogSources.ForeCast);

        public ForecastDataChange(string name, DateTime startDate, DateTime endDate, Mode mode, decimal amount,
                                  bool excluirTarjeta, bool excluirCredito, LineaType linea, RamaType rama,
                                  double descLineaInc, double descLineaMax, double descGlobalInc, double descGlobalMax)
        {
            _name = name;
            _startDate = startDate;
            _endDate = endDate;
            _mode = mode;
            _amount = amount;
            _excluirTarjeta = excluirTarjeta;
            _excluirCredito = excluirCredito;
            _linea = linea;
            _rama = rama;
            _descLineaInc = descLineaInc;
            _descLineaMax = descLineaMax;
            _descGlobalInc = descGlobalInc;
            _descGlobalMax = descGlobalMax;
        }

        public DateTime StartDate
        {
            get { return _startDate; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
        }

        public Mode OperationMode
        {
            get { return _mode; }
        }

        /// <summary>
        /// The percentage or the amount as it was asked for.
        /// </summary>
        public decimal Amount
        {
            get { return _amount; }
        }

        /// <summary>
        /// The change asked for, as an amount over the chosen lines.
        /// </summary>
        public decimal TotalAmount
        {
            get { return _totalAmount; }
        }

        /// <summary>
        /// The change made to the ticket totals, which the discount limits may keep below
        /// TotalAmount.
        /// </summary>
        public decimal AmountChanged
        {
            get { return _amountChanged; }
        }

        public bool IsCanceled
        {
            get { return _isCanceled; }
        }

        /// <summary>
        /// Raised when the worker ends, after a change, a cancel or a logged failure.
        /// </summary>
        public event EventHandler Completed;

        public void ApplyChangesToPrevision()
        {
            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += WorkerDoWork;
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            _worker.RunWorkerAsync();
        }

        public void Stop()
        {
            if (_worker != null)
                _worker.CancelAsync();
        }

        public bool RevertChanges()
        {
            return RevertChanges(_name);
        }

        /// <summary>
        /// Puts back the forecast as it was before its first change. False when there is nothing
        /// to revert or the file cannot be written.
        /// </summary>
        public static bool RevertChanges(string name)
        {
            string backup = GetBackupPath(name);
            if (!File.Exists(backup))
                return false;
            try
            {
                File.Copy(backup, ForecastFileManager.GetForecastPath(name), true);
                File.Delete(backup);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, string.Format("RevertChanges '{0}'.", name));
                return false;
            }
        }

        private static string GetBackupPath(string name)
        {
            return Path.ChangeExtension(ForecastFileManager.GetForecastPath(name), ".bak");
        }

        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _isCanceled = e.Cancelled;
            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }

        /// <summary>
        /// All the writes belong to one TransactionScope, kept only when no cancel is pending.
        /// </summary>
        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!File.Exists(GetBackupPath(_name)))
                    File.Copy(ForecastFileManager.GetForecastPath(_name), GetBackupPath(_name));

                using (var ts = new TransactionScope())
                {
                    using (var cnx = new SqlCeConnection(ForecastFileManager.GetConnectionString(_name)))
                    {
                        cnx.Open();
                        List<int> tickets;
                        Dictionary<int, decimal> lineas = GetLineas(cnx, out tickets);
                        decimal total = lineas.Values.Sum();
                        decimal porc = _mode == Mode.Percent ? _amount : (total == 0 ? 0 : _amount * 100m / total);
                        _totalAmount = decimal.Round(total * porc / 100m, 2, MidpointRounding.ToEven);
                        _amountChanged = 0;

                        foreach (int ticketID in tickets)
                        {
                            if (_worker.CancellationPending)
                                break;
                            _amountChanged += ChangeTicket(cnx, ticketID, lineas, (double)porc);
                        }

                        if (!_worker.CancellationPending)
                            ForecastFileManager.UpdateForecastParam(cnx, _name, ForecastParameter.ModifiedOn, DateTime.Now.ToString());
                    }
                    if (!_worker.CancellationPending)
                        ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, string.Format("ApplyChangesToPrevision '{0}'. {1}", _name, ex.Message));
                e.Cancel = true;
            }
            e.Cancel = e.Cancel || _worker.CancellationPending;
        }

        /// <summary>
        /// The chosen lines, by ticketLineaID, with their totals, and their tickets.
        /// </summary>
        private Dictionary<int, decimal> GetLineas(SqlCeConnection cnx, out List<int> tickets)
        {
            string query = "SELECT TicketLinea.ticketLineaID, TicketLinea.totalLinea, Ticket.ticketID FROM Ticket " +
                           "INNER JOIN TicketLinea ON Ticket.ticketID = TicketLinea.ticketID " +
                           "LEFT JOIN Producto ON TicketLinea.productoID = Producto.productoID " +
                           "LEFT JOIN Servicio ON TicketLinea.servicioID = Servicio.servicioID " +
                           "LEFT JOIN Bono ON TicketLinea.bonoID = Bono.bonoID " +
                           "WHERE Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND Ticket.fechaHora BETWEEN @startDate AND @endDate";
            if (_rama == RamaType.Productos)
                query += " AND TicketLinea.productoID IS NOT NULL";
            else if (_rama == RamaType.Servicios)
                query += " AND TicketLinea.servicioID IS NOT NULL";
            if (_linea != LineaType.Todos)
                query += " AND COALESCE(Producto.departamentoID, Servicio.departamentoID, Bono.departamentoID) = @departamentoID";
            if (_excluirTarjeta)
                query += " AND NOT EXISTS (SELECT * FROM TicketPago WHERE TicketPago.ticketID = Ticket.ticketID AND TicketPago.pagoTipoID = @tarjeta)";
            if (_excluirCredito)
                query += " AND NOT EXISTS (SELECT * FROM TicketPago WHERE TicketPago.ticketID = Ticket.ticketID AND TicketPago.pagoTipoID = @credito)";

            var lineas = new Dictionary<int, decimal>();
            tickets = new List<int>();
            using (var cmd = new SqlCeCommand(query, cnx))
            {
                cmd.Parameters.Add(new SqlCeParameter("@startDate", _startDate));
                cmd.Parameters.Add(new SqlCeParameter("@endDate", _endDate));
                cmd.Parameters.Add(new SqlCeParameter("@departamentoID", _linea == LineaType.Peluqueria ? 1 : 2));
                cmd.Parameters.Add(new SqlCeParameter("@tarjeta", (int)EnumPago.TarjetaDebito));
                cmd.Parameters.Add(new SqlCeParameter("@credito", (int)EnumPago.SaldoCliente));
                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        lineas[reader.GetInt32(0)] = reader.GetDecimal(1);
                        if (!tickets.Contains(reader.GetInt32(2)))
                            tickets.Add(reader.GetInt32(2));
                    }
                }
            }
            return lineas;
        }

        /// <summary>
        /// Changes the chosen lines of one ticket by porc percent, totals the ticket again and
        /// returns how much its total moved.
        /// </summary>
        private decimal ChangeTicket(SqlCeConnection cnx, int ticketID, Dictionary<int, decimal> elegidas, double porc)
        {
            decimal totalAnterior;
            var ticket = new Ticket { Lineas = new List<TicketLinea>() };
            using (var cmd = new SqlCeCommand("SELECT total, descuentoGeneral FROM Ticket WHERE ticketID = @ticketID", cnx))
            {
                cmd.Parameters.Add(new SqlCeParameter("@ticketID", ticketID));
                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    totalAnterior = reader.GetDecimal(0);
                    ticket.DescuentoGeneral = reader.GetDouble(1);
                }
            }

            List<TicketLinea> lineas = ticket.Lineas;
            using (var cmd = new SqlCeCommand("SELECT ticketLineaID, cantidad, bonificacion, descuento, pvp, porcImpuesto FROM TicketLinea WHERE ticketID = @ticketID ORDER BY ticketLineaID", cnx))
            {
                cmd.Parameters.Add(new SqlCeParameter("@ticketID", ticketID));
                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        lineas.Add(new TicketLinea { TicketLineaID = reader.GetInt32(0), Cantidad = reader.GetInt32(1), Bonificacion = reader.GetInt32(2), Descuento = reader.GetDouble(3), Pvp = reader.GetDecimal(4), PorcImpuesto = reader.GetDouble(5) });
                }
            }

            // A fall the line discounts cannot take is left, weighted by the line totals, for the
            // general discount.
            decimal pendiente = 0;
            foreach (TicketLinea l in lineas.Where(l => elegidas.ContainsKey(l.TicketLineaID)))
            {
                if (porc >= 0)
                {
                    l.Pvp = decimal.Round(l.Pvp * (1m + (decimal)porc / 100m), 2, MidpointRounding.ToEven);
                    continue;
                }
                double inc = Math.Min(-porc, _descLineaInc);
                if (_descLineaMax != 0)
                    inc = Math.Max(0, Math.Min(inc, _descLineaMax - l.Descuento));
                l.Descuento += inc;
                pendiente += elegidas[l.TicketLineaID] * (decimal)(-porc - inc);
            }
            // The general discount moves every line as it comes after its own discount, so it is
            // sized on those totals and taken only when all the ticket's lines are chosen; else
            // the chosen lines take the rest in their own discount.
            bool todas = lineas.All(l => elegidas.ContainsKey(l.TicketLineaID));
            new VentaService().CloseTicket_ProcessLines(ticket);
            decimal totalLineas = todas ? lineas.Sum(l => l.TotalLineaOriginal) : lineas.Where(l => elegidas.ContainsKey(l.TicketLineaID)).Sum(l => elegidas[l.TicketLineaID]);
            if (pendiente > 0 && totalLineas > 0)
            {
                double inc = Math.Min((double)(pendiente / totalLineas), _descGlobalInc);
                if (_descGlobalMax != 0)
                    inc = Math.Max(0, Math.Min(inc, _descGlobalMax - ticket.DescuentoGeneral));
                if (todas)
                    ticket.DescuentoGeneral += inc;
                else
                    lineas.Where(l => elegidas.ContainsKey(l.TicketLineaID)).ToList().ForEach(l => l.Descuento += inc);
            }

            // The ticket is totalled as CloseTicket totals it.
            new VentaService().CloseTicket_ProcessLines(ticket);
            foreach (TicketLinea l in lineas)
            {
                using (var cmd = new SqlCeCommand("UPDATE TicketLinea SET pvp = @pvp, descuento = @descuento, totalLineaOriginal = @totalLineaOriginal, totalLinea = @totalLinea, totalImpuesto = @totalImpuesto WHERE ticketLineaID = @ticketLineaID", cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("@pvp", l.Pvp));
                    cmd.Parameters.Add(new SqlCeParameter("@descuento", l.Descuento));
                    cmd.Parameters.Add(new SqlCeParameter("@totalLineaOriginal", l.TotalLineaOriginal));
                    cmd.Parameters.Add(new SqlCeParameter("@totalLinea", l.TotalLinea));
                    cmd.Parameters.Add(new SqlCeParameter("@totalImpuesto", l.TotalImpuesto));
                    cmd.Parameters.Add(new SqlCeParameter("@ticketLineaID", l.TicketLineaID));
                    cmd.ExecuteNonQuery();
                }
            }
            using (var cmd = new SqlCeCommand("UPDATE Ticket SET total = @total, importeImpuesto = @importeImpuesto, descuentoGeneral = @descuentoGeneral WHERE ticketID = @ticketID", cnx))
            {
                cmd.Parameters.Add(new SqlCeParameter("@total", ticket.Total));
                cmd.Parameters.Add(new SqlCeParameter("@importeImpuesto", ticket.ImporteImpuesto));
                cmd.Parameters.Add(new SqlCeParameter("@descuentoGeneral", ticket.DescuentoGeneral));
                cmd.Parameters.Add(new SqlCeParameter("@ticketID", ticketID));
                cmd.ExecuteNonQuery();
            }
            if (totalAnterior != 0)
                AjustaPagos(cnx, ticketID, ticket.Total / totalAnterior);

            return ticket.Total - totalAnterior;
        }

        /// <summary>
        /// Scales the payments of a ticket by factor, the rounding left on the last one.
        /// </summary>
        private static void AjustaPagos(SqlCeConnection cnx, int ticketID, decimal factor)
        {
            var pagos = new List<KeyValuePair<int, decimal>>();
            using (var cmd = new SqlCeCommand("SELECT ticketPagoID, importe FROM TicketPago WHERE ticketID = @ticketID ORDER BY ticketPagoID", cnx))
            {
                cmd.Parameters.Add(new SqlCeParameter("@ticketID", ticketID));
                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        pagos.Add(new KeyValuePair<int, decimal>(reader.GetInt32(0), reader.GetDecimal(1)));
                }
            }
            decimal objetivo = decimal.Round(pagos.Sum(p => p.Value) * factor, 2, MidpointRounding.ToEven);
            for (int i = 0; i < pagos.Count; i++)
            {
                decimal importe = decimal.Round(pagos[i].Value * factor, 2, MidpointRounding.ToEven);
                if (i == pagos.Count - 1)
                    importe = objetivo;
                objetivo -= importe;
                using (var cmd = new SqlCeCommand("UPDATE TicketPago SET importe = @importe WHERE ticketPagoID = @ticketPagoID", cnx))
                {
                    cmd.Parameters.Add(new SqlCeParameter("@importe", importe));
                    cmd.Parameters.Add(new SqlCeParameter("@ticketPagoID", pagos[i].Key));
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
