/*
 * Gathers everything shown for one past cash-register session and exposes it to WPF bindings. The
 * session row is read by its ID. Its CajaID and its start and close dates then drive queries for
 * cash movements, card movements, the cash summary, tickets, per-employee stats, the register and
 * openings. The keyed constructor loads all of this at once. Setting CajaHistoricoID instead calls
 * Refresh, which reloads the session row on the calling thread and queues the rest onto the thread
 * pool. Tickets and openings bind through CollectionViews over lists that are refilled in place,
 * and TicketFilterMode filters the ticket view.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Data;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Globalization;

namespace Pridabex.Windows.Source
{
    class CajaHistoricoItem : INotifyPropertyChanged
    {
        private int _cajaHistoricoID;
        private CajaHistoricoRow _cajaHistorico;
        private List<CajaMovimientoEmpleado> _movimientos;
        private List<CajaMovimientoTarjeta> _movimientosTarjeta;
        private CajaInfo _cajaInfo;
        /// <summary>
        /// Sell is the default, so a new ticket view hides cancelled and unclosed tickets until the
        /// mode changes.
        /// </summary>
        private TicketFilterModes _ticketFilterMode = TicketFilterModes.Sell;
        /// <summary>
        /// Created lazily by TicketsView over the exact _tickets instance. This is why Refresh
        /// clears and refills that list instead of assigning a new one, which would leave the view
        /// showing the old list.
        /// </summary>
        private CollectionView _ticketView;
        private CollectionView _aperturaCajaView;
        private List<TicketRow> _tickets;
        private List<CajaHistoricoApertura> _historicoApertura;
        private List<CajaEmpleadoStat> _empleadoStat;
        private CajaRow _caja;
        /// <summary>
        /// Each Refresh increments this. A queued reload that finds a newer number when it starts
        /// skips its work, so after several quick refreshes only the last one that starts late does
        /// the reload.
        /// </summary>
        private int _refreshVersion;
        /// <summary>
        /// Serialises the background reloads so that two of them never write the fields and lists
        /// at the same time.
        /// </summary>
        private readonly object _refreshLock = new object();

        /// <summary>
        /// Loads every piece synchronously on the calling thread. All queries use the session's
        /// FechaInicio and its nullable FechaCierre as the date range.
        /// </summary>
        public CajaHistoricoItem(int cajaHistoricoKey)
        {
            var cajaKey = new CajaHistoricoRowKey();
            cajaKey.CajaHistoricoID = cajaHistoricoKey;
            _cajaHistorico = Service.Venta.GetCajaHistorico(cajaKey);
            var caja = new CajaRowKey();
            caja.CajaID = _cajaHistorico.CajaID;
            _movimientos = Service.Venta.GetCajaMovimientos(caja, null, _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
            _movimientosTarjeta = Service.Venta.GetTarjetaMovimientos( _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
            _cajaInfo = Service.Venta.GetCajaInfo(caja, _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
            _tickets = Service.VentaHistory.GetTickets(caja, null, null, _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
            _empleadoStat = Service.VentaHistory.GetCajaEmpleadoStat(caja, _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
            _caja = Service.Venta.GetCaja(caja);
            _historicoApertura = Service.Venta.GetCajaHistoricoApertura(_cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
        }

        public CollectionView HistoricoAperturaCaja
        {
            get
            {
                // The view is built only once. Later openings arrive by refilling
                // _historicoApertura, the list this view wraps.
                if(_aperturaCajaView==null)
                {
                    // An empty list stands in, so the view always has a source to wrap.
                    if (_historicoApertura == null)
                    {
                        _historicoApertura = new List<CajaHistoricoApertura>();
                    }
                    _aperturaCajaView =  (CollectionView)CollectionViewSource.GetDefaultView(_historicoApertura);
                }
                return _aperturaCajaView;
            }
        }

        public List<CajaHistoricoApertura> HistoricoApertura
        {
            get
            {
                return _historicoApertura;
            }
        }

        /// <summary>
        /// Starts with an empty session row and no child data. Until CajaHistoricoID is set and
        /// Refresh runs, the lists and the summary stay null, and CajaInfo returns a table with
        /// columns but no rows.
        /// </summary>
        public CajaHistoricoItem()
        {

            _ticketFilterMode = TicketFilterModes.Sell;
            _cajaHistorico = new CajaHistoricoRow();
        }

       

        public int CajaHistoricoID
        {
            get
            {
                return _cajaHistoricoID;
            }
            // Every assignment reloads, even when the ID is the same, because no equality check is
            // made.
            set
            {
                _cajaHistoricoID = value;
                Refresh();

            }
        }

        
        public CajaHistoricoRow CajaHistorico
        {
            get
            {
                return _cajaHistorico;
            }
        }

        public List<CajaMovimientoEmpleado> Movimientos
        {
            get
            {
               return _movimientos;
            }
        }

        public List<CajaMovimientoTarjeta> MovimientosTarjeta
        {
            get
            {
                return _movimientosTarjeta;
            }
        }

        public List<TicketRow> Tickets
        {
            get
            {
                return _tickets;
            }
        }

        public CollectionView TicketsView
        {
            get
            {
                if (_ticketView == null)
                {
                    if(_tickets == null)
                    {
                        _tickets = new List<TicketRow>();
                    }
                    _ticketView = (CollectionView) CollectionViewSource.GetDefaultView(_tickets);
                    // The predicate runs when the view is created and again on each
                    // _ticketView.Refresh, which both TicketFilterMode and the background reload
                    // trigger.
                    _ticketView.Filter = new Predicate<object>(TicketFilter);
                }
                return _ticketView;
            }
        }


        public List<CajaEmpleadoStat> EmpleadoStat
        {
            get
            {
                // Returns null when no employee is logged in. The EmpleadoControlCaja profile,
                // when VerPestanaVentasCaja is off, sees only its own rows: stats for employees 4
                // and 7, with 7 logged in, leave only 7's row. During a Refresh the field is null
                // until the background reload sets it, and ?. then yields null.
                if (Security.IsEmpleadoLogged)
                {
                    if (Security.CurrentProfile == SecurityProfile.EmpleadoControlCaja && !Parameters.Default.VerPestanaVentasCaja)
                        return _empleadoStat?.Where(C => C.EmpleadoID == Security.Current.EmpleadoID).ToList();
                    return _empleadoStat;
                }
                return null;
            } 
        }
        public string CajaNombre
        {
            get
            {
                return _caja?.Nombre;
            }
        }

        public CajaInfo CajaResume
        {
            get
            {
                return _cajaInfo;
            }
        }

        public DataTable CajaInfo
        {
            get
            {
                // A new table is built on every read, so bindings pick up fresh values whenever
                // CajaInfo is notified.
                string moneda2 = string.Empty;

                if (Parameters.Default.SegundaMoneda != string.Empty)
                {
                    // Keeps the text starting two characters after the first '-', so "ABC - XYZ"
                    // gives "XYZ". If there is no '-', IndexOf returns -1 and the text from index
                    // 1 is taken.
                    moneda2 = Parameters.Default.SegundaMoneda.Substring(Parameters.Default.SegundaMoneda.IndexOf("-") + 2);
                }
                var resumenCaja = new DataTable("CajaInfo");
                // Columns by position are: label, second-currency tag, money, percentage and
                // integer. Each row's array fills them from left to right, so rows pad with nulls
                // to reach the percentage or integer slot.
                resumenCaja.Columns.Add("Dato", typeof(string));
                resumenCaja.Columns.Add("ValorSecondCurrency", typeof(string));
                resumenCaja.Columns.Add("ValorCurrency", typeof(decimal));
                resumenCaja.Columns.Add("ValorPercentage", typeof(float));
                resumenCaja.Columns.Add("ValorInt", typeof(int));
                // With no summary loaded, the table is returned with its columns and no rows.
                if (_cajaInfo != null)
                {
                    // The register total adds the opening float: 150 in sales plus a 50 float
                    // shows 200.
                    resumenCaja.Rows.Add(new object[] { TextResources.TotalCaja, string.Empty, _cajaInfo?.TotalCaja + _cajaHistorico.FondoCajaInicio });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.FondoInicio, string.Empty, _cajaHistorico.FondoCajaInicio });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.Efectivo_Venta, string.Empty, _cajaInfo?.TotalEfectivo });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.EntregaCuentaEfectivo, string.Empty, _cajaInfo?.TotalEntregaCuentaEfectivo });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.MovCaja, string.Empty, _cajaInfo?.TotalIngresoRetiradaEfectivo });
                    if (moneda2 != string.Empty)
                    {
                        // Sales cash is stored in the main currency and converted into the second
                        // one with FactorConversion, for example 10 × 1.2 = 12. Cash movements are
                        // already stored in the second currency.
                        resumenCaja.Rows.Add(new object[] { "     " + string.Format(TextResources.SegundaMoneda_Venta, moneda2), moneda2, _cajaInfo.TotalEfectivoSegundaMoneda * Convert.ToDecimal(Parameters.Default.FactorConversion) });
                        resumenCaja.Rows.Add(new object[] { "     " + string.Format(TextResources.MovCajaSegundaMoneda, moneda2), moneda2, _cajaInfo.TotalIngresoRetiradaEfectivoSegundaMoneda });
                    }
                    resumenCaja.Rows.Add(new object[] { TextResources.EntregaCuentaTarjeta, string.Empty, _cajaInfo.TotalEntregaCuentaTarjeta });
                    resumenCaja.Rows.Add(new object[] { TextResources.TotalVentas, string.Empty, _cajaInfo.TotalVentas });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.Efectivo, string.Empty, _cajaInfo.TotalEfectivo });
                    if (moneda2 != string.Empty)
                    {
                        // Here TotalEfectivoSegundaMoneda is shown unconverted. It is tagged with
                        // the current culture's currency symbol rather than moneda2.
                        resumenCaja.Rows.Add(new object[] { "     " + string.Format("{0} ({1})", TextResources.SegundaMoneda, moneda2), NumberFormatInfo.CurrentInfo.CurrencySymbol, _cajaInfo.TotalEfectivoSegundaMoneda });
                    }

                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.Tarjeta, string.Empty, _cajaInfo.TotalTarjeta });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.ACredito, string.Empty, _cajaInfo.TotalSaldos });
                    resumenCaja.Rows.Add(new object[] { TextResources.Puntos, string.Empty, _cajaInfo.TotalPuntos });
                    resumenCaja.Rows.Add(new object[] { TextResources.Invitaciones, string.Empty, _cajaInfo.TotalInvitaciones });

                    // Counts go to the fifth (integer) column, so the money and percentage slots
                    // are null.
                    resumenCaja.Rows.Add(new object[] { TextResources.NumTickets, string.Empty,null,null, _cajaInfo.NumTicket });
                    resumenCaja.Rows.Add(new object[] { TextResources.TicketMedio, string.Empty, _cajaInfo.TicketMedio });
                    resumenCaja.Rows.Add(new object[] { TextResources.NumTicketsCancelados, string.Empty, null, null,_cajaInfo.NumTicketCancelados });
                    resumenCaja.Rows.Add(new object[] { TextResources.VentasProductos, string.Empty, _cajaInfo.TotalProductos });
                    // Percentages go to the fourth column, which leaves the money column null.
                    resumenCaja.Rows.Add(new object[] { TextResources.VentasProductosPorcentaje, string.Empty,null,  _cajaInfo.TotalProductosPorcentaje });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.VentasProductosPeluqueria, string.Empty, _cajaInfo.TotalProductosPeluqueria });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.VentasProductosEstetica, string.Empty, _cajaInfo.TotalProductosEstetica });
                    resumenCaja.Rows.Add(new object[] { TextResources.VentasServicios, string.Empty, _cajaInfo.TotalServicios });
                    resumenCaja.Rows.Add(new object[] { TextResources.VentasServiciosPorcentaje, string.Empty, null, _cajaInfo.TotalServiciosPorcentaje });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.VentasServiciosPeluqueria, string.Empty, _cajaInfo.TotalServiciosPeluqueria });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.VentasServiciosEstetica, string.Empty, _cajaInfo.TotalServiciosEstetica });
                    resumenCaja.Rows.Add(new object[] { TextResources.VentasBonos, string.Empty, _cajaInfo.TotalBonos });
                    resumenCaja.Rows.Add(new object[] { TextResources.VentasBonosPorcentaje, string.Empty, null, _cajaInfo.TotalBonosPorcentaje });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.VentasBonosPeluqueria, string.Empty, _cajaInfo.TotalBonosPeluqueria });
                    resumenCaja.Rows.Add(new object[] { "     " + TextResources.VentasBonosEstetica, string.Empty, _cajaInfo.TotalBonosEstetica });
                }

                return resumenCaja;
            }
        }

        /// <summary>
        /// Looks the employee up through the service on every read, with no caching, and joins
        /// Nombre and Apellidos with a space.
        /// </summary>
        public string EmpleadoInicio
        {
            get
            {
                var empleadoKey = new EmpleadoRowKey();
                empleadoKey.EmpleadoID = _cajaHistorico.EmpleadoInicioID;
                var empleado = Service.Centro.GetEmpleado(empleadoKey);
                return string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos);
            }
        }

        public string EmpleadoCierre
        {
            get
            {
                // With no closing employee recorded, an empty string is returned instead of
                // calling the service.
                if (_cajaHistorico.EmpleadoCierreID.HasValue)
                {
                    var empleadoKey = new EmpleadoRowKey();
                    empleadoKey.EmpleadoID = _cajaHistorico.EmpleadoCierreID.Value;
                    var empleado = Service.Centro.GetEmpleado(empleadoKey);
                    return string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos);
                }
                else
                {
                    return string.Empty;
                }
                
            }
        }

        public DateTime FechaInicio
        {
            get { return _cajaHistorico.FechaInicio; }
        }

        public DateTime? FechaCierre
        {
            get
            {
                // Passes the nullable close date through unchanged; it is null when no close date
                // is recorded.
                return (_cajaHistorico.FechaCierre) != null ? _cajaHistorico.FechaCierre : null;
                
            }
        }

        public TicketFilterModes TicketFilterMode
        {
            get { return _ticketFilterMode; }
            set
            {
                // Setting the same mode returns early, so the view is not refreshed.
                if (_ticketFilterMode == value)
                    return;

                _ticketFilterMode = value;

                // Invoke runs the view refresh synchronously on the view's own dispatcher at
                // DataBind priority, so this setter can be called from another thread. If the view
                // does not exist yet, the mode is only stored and takes effect when TicketsView
                // creates it.
                if (_ticketView != null)
                    _ticketView.Dispatcher.Invoke((MethodInvoker)delegate
                    {
                        _ticketView.Refresh();
                    }, DispatcherPriority.DataBind);
            }
        }

        /// <summary>
        /// Works in two phases. The first runs on the caller's thread: it reloads the session row,
        /// announces the header properties and blanks some lists. The second runs as one
        /// thread-pool work item that reloads everything else in a fixed order. It announces each
        /// part as soon as that part is assigned.
        /// </summary>
        public void Refresh()
        {
            var caja = new CajaHistoricoRowKey();
            caja.CajaHistoricoID = _cajaHistoricoID;
            // The session row is read synchronously, so the header properties announced next
            // already reflect the new session.
            _cajaHistorico = Service.Venta.GetCajaHistorico(caja);
            OnNotifyPropertyChanged("CajaHistorico");
            OnNotifyPropertyChanged("EmpleadoInicio");
            OnNotifyPropertyChanged("EmpleadoCierre");
            OnNotifyPropertyChanged("FechaInicio");
            OnNotifyPropertyChanged("FechaCierre");
            // These lists are made non-null but not emptied. The old tickets and openings stay
            // visible until the background refill replaces them.
            if (_tickets == null)
            {
                _tickets = new List<TicketRow>();
            }
            if (_historicoApertura == null)
            {
                _historicoApertura = new List<CajaHistoricoApertura>();
            }
            // These three become null straight away, so bound grids go empty until each one is
            // reloaded below.
            _empleadoStat = null;
            _movimientos = null;
            _movimientosTarjeta = null;
            OnNotifyPropertyChanged("Tickets");
            OnNotifyPropertyChanged("Movimientos");
            OnNotifyPropertyChanged("MovimientosTarjeta");
            OnNotifyPropertyChanged("EmpleadoStat");
            OnNotifyPropertyChanged("CajaInfo");
            OnNotifyPropertyChanged("CajaNombre");
            OnNotifyPropertyChanged("HistoricoApertura");
            // The version is taken before queueing, so the work item can tell whether another
            // Refresh has happened since.
            var version = Interlocked.Increment(ref _refreshVersion);
            ThreadPool.QueueUserWorkItem(o =>
            {
                lock (_refreshLock)
                {
                // If a newer Refresh has run, this work item returns without touching anything.
                // That one's own work item does the reload.
                if (version != _refreshVersion)
                    return;
                var rowKey = new CajaRowKey();
                rowKey.CajaID = _cajaHistorico.CajaID;
                // From here on, each result is assigned and announced as soon as it arrives, so
                // bindings update piece by piece. These PropertyChanged events are raised on the
                // thread-pool thread.
                _movimientos = Service.Venta.GetCajaMovimientos(rowKey, null, _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
                OnNotifyPropertyChanged("Movimientos");

                var aperturas = Service.Venta.GetCajaHistoricoApertura(_cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
                // The list is filled in place on the view's UI thread, then the view is refreshed.
                if (_aperturaCajaView != null)
                    _aperturaCajaView.Dispatcher.Invoke((MethodInvoker)delegate
                    {                        
                        _historicoApertura.Clear();
                        _historicoApertura.AddRange(aperturas);
                        _aperturaCajaView.Refresh();
                    }, DispatcherPriority.DataBind);
                else
                {
                    // Without a view there is no dispatcher to marshal to, so the list is refilled
                    // directly on the worker thread.
                    _historicoApertura.Clear();
                    _historicoApertura.AddRange(aperturas);
                }
                OnNotifyPropertyChanged("HistoricoApertura");

                _movimientosTarjeta = Service.Venta.GetTarjetaMovimientos(_cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
                OnNotifyPropertyChanged("MovimientosTarjeta");
                // CajaInfo and CajaResume read this field, and the next read of CajaInfo builds
                // its table from the new summary.
                _cajaInfo = Service.Venta.GetCajaInfo(rowKey, _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
                OnNotifyPropertyChanged("CajaInfo");

                // Tickets are fetched off the UI thread. Only the clear, add and view refresh
                // below run on the view's dispatcher.
                var ticks = Service.VentaHistory.GetTickets(rowKey, null, null, _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);

                if (_ticketView != null)
                    _ticketView.Dispatcher.Invoke((MethodInvoker)delegate
                    {
                        _tickets.Clear();
                        _tickets.AddRange(ticks);
                        _ticketView.Refresh();
                    }, DispatcherPriority.DataBind);
                else
                {
                    _tickets.Clear();
                    _tickets.AddRange(ticks);
                }
                OnNotifyPropertyChanged("Tickets");

                // Assigned unfiltered. The EmpleadoStat getter applies the per-profile filter each
                // time it is read.
                _empleadoStat = Service.VentaHistory.GetCajaEmpleadoStat(rowKey, _cajaHistorico.FechaInicio, _cajaHistorico.FechaCierre);
                OnNotifyPropertyChanged("EmpleadoStat");

                // Loaded last, so CajaNombre stays null or stale until every other query has
                // finished.
                _caja = Service.Venta.GetCaja(rowKey);
                OnNotifyPropertyChanged("CajaNombre");
                }
            });
        }

        private bool TicketFilter(object item)
        {
            // Called by the CollectionView for each item in _tickets.
            var ticket = item as TicketRow;

            if (ticket != null)
            {
                switch (_ticketFilterMode)
                {
                    case TicketFilterModes.All:
                        return true;
                    case TicketFilterModes.Sell:
                        // Sell shows only tickets that are closed and not cancelled. A closed,
                        // cancelled ticket is hidden here but shown under Cancelled.
                        return (!ticket.Cancelado && ticket.Cerrado);                        
                    case TicketFilterModes.Cancelled:
                        return ticket.Cancelado;                      
                }
                // Any enum value not listed above lets the ticket through.
                return true;
            }
            else
            {
                // Items that are not TicketRow never pass the filter.
                return false;
            }
        }

        /// <summary>
        /// Selects which tickets TicketFilter lets into TicketsView.
        /// </summary>
        public enum TicketFilterModes
        {
            All = 0,
            Sell = 1,
            Cancelled = 2
        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called both from the UI thread and from the Refresh work item, so handlers run on
        /// whichever thread raised the event.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;

            var e = new PropertyChangedEventArgs(propertyName);

            PropertyChanged(this, e);
        }
    }
}
