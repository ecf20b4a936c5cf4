/*
 * Runs the payment dialog for one ticket, both first payment and later edits. The constructor
 * loads the customer's balance and points and rebuilds the entry fields from the ticket's existing
 * payment rows. Bound properties (cash, card, other, invitation, on-account, points,
 * second-currency cash) feed the derived Total, Pendiente and Cambio; each setter raises change
 * notices for the values that depend on it. The point and balance commands change the shared
 * _puntos, _puntosDisponibles and _liquidar fields that Total and Pendiente read. DoPaymentCommand
 * validates through IDataErrorInfo, turns the fields into rows with GetPagos, and stores them,
 * either on the closed ticket or by closing the open one, before opening the drawer, optionally
 * printing, and setting IsDialogClose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using ixsaNex.Pridabex.Data.Entities;

using Pridabex.Biz.Logging;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using Forms = System.Windows.Forms;

using DelegateCommand = Pridabex.Windows.DelegateCommand;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// IDataErrorInfo serves two callers: the view, through the per-field indexer, and
    /// IsPaymentCorrect, which reuses the combined Error text as the gate for DoPaymentCommand.
    /// </summary>
    internal class PagoViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Stays null until a payment has been stored; DoPaymentCommandExecute sets it to true only
        /// after a successful save.
        /// </summary>
        private bool? _isDialogClose;
        private TicketItem _ticket;
        /// <summary>
        /// Customer balance. It is zero for the generic customer, and for a closed ticket it is
        /// shifted by the ticket's existing credit rows in the constructor.
        /// </summary>
        private decimal _saldoActual;
        private decimal _aCuenta;
        private decimal _efectivo;
        private decimal _invitacion;
        private string _lastError;
        /// <summary>
        /// Amount of outstanding balance settled inside this payment. It is added to both Total and
        /// SaldoFinal, is set by LiquidarSaldoCommand to -_saldoActual, and is rebuilt in the
        /// constructor from prior credit rows.
        /// </summary>
        private decimal _liquidar;
        /// <summary>
        /// Monetary value paid with points, not a point count; _factorConvPuntos converts between
        /// the two.
        /// </summary>
        private decimal _puntos;
        /// <summary>
        /// Point balance at open. RestorePointCommand returns to it for open tickets, while
        /// _puntosDisponibles shrinks as points are spent.
        /// </summary>
        private double _puntosIniciales;
        private double _puntosDisponibles;
        private string _tarjetaAutorizacion;
        private decimal _tarjetaImporte;
        private string _tarjetaNumero;
        private readonly string _segundaMoneda;
        /// <summary>
        /// Second-currency units per base unit. Dividing EfectivoSegundaMoneda by it gives the base
        /// amount, and multiplying a base amount by it gives second-currency units.
        /// </summary>
        private readonly double _factorConversion;
        private decimal _efectivoSegundaMoneda;
        /// <summary>
        /// Points per monetary unit: 1 unless the PuntosModo parameter is 1. Example: with a factor
        /// of 100, 1000 points are worth 10.
        /// </summary>
        private double _factorConvPuntos;
        private decimal _otroPagoImporte;
        private string _otroConceptoA;
        private string _otroConceptoB;

        public PagoViewModel(TicketItem ticket)
        {
            base.LOG_NAME = NLogSources.TicketPago;

            _ticket = ticket;

            _factorConvPuntos = 1;
            if (Service.Sistema.GetParametro<int>(ixsaNex.Pridabex.Biz.Parameters.PuntosModo) == 1)
            {
                _factorConvPuntos = Parameters.Default.ConversionMonedas;
            }

            // Only a named customer has a balance and points; the generic customer keeps both at
            // zero in the else branch.
            if (!Const.IsClienteVarios(_ticket.Cliente.ClienteID))
            {
                // Expiry runs before Puntos is read, so the available balance excludes points that
                // have just expired.
                Service.Sistema.CaducarPuntosByCliente(_ticket.Cliente, null, false, false);

                _saldoActual = _ticket.Cliente.Saldo ?? 0;

                if (_ticket.Cliente.Puntos != null)
                {
                    _puntosIniciales = _ticket.Cliente.Puntos.Value;
                    _puntosDisponibles = _ticket.Cliente.Puntos.Value;

                    // For a closed ticket, the points that the history service links to this
                    // ticket are taken off both balances. If the result is negative, both are
                    // clamped to zero; for example, 30 held and 50 linked gives -20, which becomes
                    // 0.
                    if (_ticket.IsClosed)
                    {
                        double puntosATicket = Service.VentaHistory.GetPointsFromTicket(new TicketRowKey{ TicketID = _ticket.TicketID });
                        if (puntosATicket > 0)
                        {
                            _puntosIniciales -= puntosATicket;
                            _puntosDisponibles -= puntosATicket;

                            if (_puntosIniciales < 0)
                            {
                                _puntosIniciales = _puntosDisponibles = 0;
                            }
                        }
                    }
                }
            }
            else
            {
                _saldoActual = 0;
                _puntosIniciales = _puntosDisponibles = 0;
            }

            _liquidar = 0;

            _segundaMoneda = Parameters.Default.SegundaMoneda;
            _factorConversion = Parameters.Default.FactorConversion;

            // Sum of existing credit rows. When it is positive on a zero or negative ticket, it
            // starts _liquidar negative; for example, credit rows of 20 on a ticket of -5 give
            // _liquidar = -20.
            decimal liquidarSaldo = _ticket.Pagos.Where(tp => tp.PagoTipoID == (int)TipoPago.Credito).Sum(tp => tp.Importe);
            if (liquidarSaldo > 0 && _ticket.Total <= 0)
                _liquidar = -liquidarSaldo;

            // Rebuilds the fields from stored rows so that editing a payment starts from the saved
            // values. Efectivo, ACuenta, Tarjeta and Otro go through their setters, which notify;
            // the other values are written straight to their fields.
            foreach (TicketPagoRow pago in _ticket.Pagos )
            {
                TipoPago tipoPago = (TipoPago)pago.PagoTipoID;

                switch (tipoPago)
                {
                    case TipoPago.Credito:
                        {
                            // With a non-negative total, a negative credit row is a prior
                            // settlement and is added to _liquidar as a positive value, while a
                            // positive row is an on-account amount, negated when the total is
                            // zero. On a closed ticket the row is added back to _saldoActual; for
                            // example, a stored balance of -50 and a row of 20 give a saldo of -30
                            // and an ACuenta of 20, so SaldoFinal is still -50.
                            if (_ticket.Total >= 0)
                            {
                                if (pago.Importe < 0)
                                    _liquidar += -pago.Importe;
                                else
                                {
                                    if (_ticket.Total == 0)
                                        ACuenta += -pago.Importe;
                                    else
                                        ACuenta += pago.Importe;
                                    if (_ticket.IsClosed)
                                        _saldoActual += pago.Importe;
                                }
                            }
                            else
                            {
                                if (liquidarSaldo < 0 && _ticket.Total < 0)
                                    _aCuenta += pago.Importe;
                                else
                                    _aCuenta += -pago.Importe;
                                if (_ticket.IsClosed)
                                    _saldoActual += pago.Importe;
                            }
                        }
                        break;
                    case TipoPago.Efectivo:
                        {
                            // Stored cash is loaded only for positive totals; on zero or refund
                            // tickets the cash field starts at zero.
                            if (_ticket.Total > 0)
                                Efectivo += pago.Importe;
                        }
                        break;
                    // Amounts from several rows add up, but the two text fields keep only the last
                    // row's values. The Tarjeta case below works the same way.
                    case TipoPago.Talon:
                        OtroPagoImporte += pago.Importe;
                        OtroConceptoA = pago.Dato1;
                        OtroConceptoB = pago.Dato2;
                        break;
                    case TipoPago.Tarjeta:
                        TarjetaImporte += pago.Importe;
                        TarjetaNumero = pago.Dato1;
                        TarjetaAutorizacion = pago.Dato2;
                        break;
                    // The row stores a base amount, which is converted back to second-currency
                    // units; for example, 10 at a factor of 1.2 gives 12. This is an assignment,
                    // so the last such row wins.
                    case TipoPago.SegundaMoneda:
                        _efectivoSegundaMoneda = pago.Importe*(decimal) _factorConversion;
                        break;
                }
            }

            // Invitation and points combine the ticket-level amounts with any prior rows of those
            // types.
            _invitacion = _ticket.Invitacion + _ticket.Pagos.Where(pago => pago.PagoTipoID == (int)TipoPago.Invitacion).Sum(item => item.Importe);
            _puntos = _ticket.PagoPorPuntos + _ticket.Pagos.Where(pago => pago.PagoTipoID == (int)TipoPago.Puntos).Sum(item => item.Importe);
            // Card number and authorization are masked as *** in the trace output.
            if (Log.IsTraceEnabled)
            {
                Log.Trace("TicketPago Init. TicketID: {0}", _ticket.TicketID);
                Log.Trace("Total Ticket: {0}", _ticket.Total);
                _ticket.Pagos.ForEach(p => Log.Trace($"Pago Previo-> Tipo: {p.PagoTipoID}, Importe: {p.Importe}, Cambio: {p.Cambio}, Dato1: {(p.PagoTipoID == (int)TipoPago.Tarjeta ? "***" : p.Dato1)}, Dato2: {(p.PagoTipoID == (int)TipoPago.Tarjeta ? "***" : p.Dato2)}, Factor: {p.FactorConversion}"));
                Log.Trace("Saldo Inicial: {0}, Puntos: {1}", _saldoActual, _puntosIniciales);
                Log.Trace("Segunda Moneda: {0} , Factor: {1}", _segundaMoneda, _factorConversion);
            }
            
        }

        #region Otro

        /// <summary>
        /// The nullable type suits the binding, but a cleared field is stored as 0, so the getter
        /// always returns a value. Cambio and Pendiente are notified because both include this
        /// amount.
        /// </summary>
        public decimal? OtroPagoImporte
        {
            get
            {
                return _otroPagoImporte;
            }
            set
            {
                _otroPagoImporte = value ?? 0;

                OnPropertyChanged(nameof(OtroPagoImporte));
                OnPropertyChanged(nameof(Cambio));
                OnPropertyChanged(nameof(Pendiente));

                _doPaymentCommand?.RaiseCanExecuteChanged();
            }
        }

        public string OtroConceptoA
        {
            get { return _otroConceptoA; }
            set
            {
                _otroConceptoA = value;
                OnPropertyChanged(nameof(OtroConceptoA));
            }
        }

        public string OtroConceptoB
        {
            get { return _otroConceptoB; }
            set
            {
                _otroConceptoB = value;
                OnPropertyChanged(nameof(OtroConceptoB));
            }
        }

        #endregion

        /// <summary>
        /// Only DoPaymentCommandExecute sets this; validation or save errors leave it unchanged.
        /// </summary>
        public bool? IsDialogClose
        {
            get { return _isDialogClose;}
            private set
            {
                _isDialogClose = value;
                OnPropertyChanged(nameof(IsDialogClose));
            }
        }

        /// <summary>
        /// Reads the raw ticket total, not Total, so settling a balance does not turn a refund into
        /// a sale here.
        /// </summary>
        public bool IsNegative
        {
            get { return _ticket.Total < 0; }
        }

        /// <summary>
        /// Recomputed on every read. For a closed ticket, invitation and points are added back on
        /// top of the stored total, and the Invitacion and Puntos fields then deduct them again.
        /// For example, a closed total of 80 with an invitation of 20 gives a Total of 100 and a
        /// Pendiente of 80 before any other tender. _liquidar raises Total by the settled balance.
        /// </summary>
        public decimal Total
        {
            get
            {
                if (_ticket.IsClosed)
                {
                    decimal invitacion = _ticket.Invitacion + _ticket.Pagos.Where(pago => pago.PagoTipoID == (int) TipoPago.Invitacion).Sum(item => item.Importe);
                    decimal puntos = _ticket.PagoPorPuntos + _ticket.Pagos.Where(pago => pago.PagoTipoID == (int) TipoPago.Puntos).Sum(item => item.Importe);
                    return _ticket.Total + _liquidar + invitacion + puntos;
                }

                return _ticket.Total + _liquidar;
            }
        }

        public Visibility PendienteVisibility
        {
            get { return Total < 0 ? Visibility.Collapsed : Visibility.Visible; }
        }
        /// <summary>
        /// Refund branch: Total and the tenders are negative, so subtracting tenders moves the
        /// value toward zero. Second-currency cash is added rather than subtracted, and any result
        /// above 0 is clamped to 0; for example, a Total of -40 with Efectivo of -25 gives -15.
        /// </summary>
        public decimal Pendiente
        {
            get
            {
                if (Total < 0)
                {
                    decimal pendiente = Total - (Efectivo + Invitacion + ACuenta + Puntos);
                    if (EfectivoSegundaMonedaConversion > 0)
                        pendiente += EfectivoSegundaMonedaConversion;
                    if (TarjetaImporte != null)
                        pendiente -= (decimal)TarjetaImporte;
                    if (OtroPagoImporte != null)
                        pendiente -= (decimal)OtroPagoImporte;
                    return pendiente > 0 ? 0 : pendiente;
                }

                // Sale branch: the remainder after all tenders, with overpayment clamped to 0 so
                // that it shows up in Cambio instead. Example: Total 100, Efectivo 50 and Tarjeta
                // 30 leave 20.
                decimal pendienteNeg = Total - Efectivo - Invitacion - ACuenta - Puntos;
                if (EfectivoSegundaMonedaConversion > 0)
                    pendienteNeg -= EfectivoSegundaMonedaConversion;
                if (TarjetaImporte != null)
                    pendienteNeg -= (decimal)TarjetaImporte;
                if (OtroPagoImporte != null)
                    pendienteNeg -= (decimal)OtroPagoImporte;

                return pendienteNeg < 0 ? 0 : pendienteNeg;
            }
        }

        /// <summary>
        /// Reading this property also refreshes LastError, so a single read both validates and
        /// updates the message shown to the user.
        /// </summary>
        public bool IsPaymentCorrect
        {
            get
            {
                LastError = ((IDataErrorInfo)this).Error;
                return string.IsNullOrEmpty(_lastError);
            }
        }

        public string LastError
        {
            get { return _lastError; }
            private set
            {
                _lastError = value;
                OnPropertyChanged(nameof(LastError));
            }
        }
        public decimal Efectivo
        {
            get { return _efectivo; }
            set
            {
                _efectivo = value;
                OnPropertyChanged(nameof(Efectivo));
                OnPropertyChanged(nameof(Cambio));
                OnPropertyChanged(nameof(Pendiente));

                _doPaymentCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Change due, in base currency, from cash only; second-currency change is handled by
        /// CambioSegundaMoneda.
        /// </summary>
        public decimal? Cambio
        {
            get
            {
                // Non-cash tenders are applied first and cash covers the rest. For example, Total
                // 100, Tarjeta 30 and Efectivo 100 give change of 100 - 70 = 30. If non-cash
                // tenders alone exceed Total, all of the cash is returned as change.
                if (Total >= 0)
                {
                    decimal totalPagado = Invitacion + ACuenta + Puntos;
                    if (TarjetaImporte != null)
                        totalPagado += (decimal)TarjetaImporte;
                    if (OtroPagoImporte != null)
                        totalPagado += (decimal)OtroPagoImporte;
                    if (Efectivo <= 0)
                        return 0;
                    if (totalPagado > Total)
                        return Efectivo;
                    return Efectivo > Total - totalPagado ? Efectivo - (Total - totalPagado) : 0;
                }

                // On refunds, null means no change applies: on-account or card amounts are
                // positive, or the other tenders go below Total. Because decimal? arithmetic with
                // null yields null, and null != 0 is true, a null Cambio always makes validation
                // fail.
                if (ACuenta > 0 || (TarjetaImporte != null && TarjetaImporte > 0)) return null;

                decimal totalDescuentos = ACuenta + Puntos + Invitacion;
                if (TarjetaImporte != null)
                    totalDescuentos += (decimal)TarjetaImporte;
                if (OtroPagoImporte != null)
                    totalDescuentos += (decimal)OtroPagoImporte;
                if (totalDescuentos < Total)
                    return null;

                // Example: a Total of -40 with only Efectivo of -30 gives -(-40 + 30) = 10.
                return -(Total - totalDescuentos - Efectivo);
            }
        }

        #region TarjetaBanco
        /// <summary>
        /// As with OtroPagoImporte, null is stored as 0, and Cambio and Pendiente are notified.
        /// </summary>
        public decimal? TarjetaImporte
        {
            get { return _tarjetaImporte; }
            set
            {
                _tarjetaImporte = value ?? 0;

                OnPropertyChanged(nameof(TarjetaImporte));
                OnPropertyChanged(nameof(Cambio));
                OnPropertyChanged(nameof(Pendiente));

                _doPaymentCommand?.RaiseCanExecuteChanged();
            }
        }

        public string TarjetaNumero
        {
            get { return _tarjetaNumero; }
            set
            {
                _tarjetaNumero = value;
                OnPropertyChanged(nameof(TarjetaNumero));
            }
        }

        public string TarjetaAutorizacion
        {
            get { return _tarjetaAutorizacion; }
            set
            {
                _tarjetaAutorizacion = value;
                OnPropertyChanged(nameof(TarjetaAutorizacion));
            }
        }
        #endregion TarjetaBanco
        public decimal Invitacion
        {
            get { return _invitacion; }
            set
            {
                _invitacion = value;
                OnPropertyChanged(nameof(Invitacion));
                OnPropertyChanged(nameof(Cambio));
                OnPropertyChanged(nameof(Pendiente));

                _doPaymentCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Invitations are offered only when there is a positive amount to pay, which includes any
        /// balance being settled.
        /// </summary>
        public bool IsInvitacionEnabled
        {
            get { return Total > 0; }
        }

        public Visibility CreditoVisibility
        {
            get { return !Const.IsClienteVarios(_ticket.Cliente.ClienteID) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Shown when the customer has no balance value or a negative one.
        /// </summary>
        public Visibility LiquidarVisibility
        {
            get { return !_ticket.Cliente.Saldo.HasValue || _ticket.Cliente.Saldo.Value < 0 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public decimal Liquidacion
        {
            get { return _liquidar; }
        }

        /// <summary>
        /// SaldoFinal is notified as well, because it subtracts this amount.
        /// </summary>
        public decimal ACuenta
        {
            get { return _aCuenta; }
            set
            {
                _aCuenta = value;
                OnPropertyChanged(nameof(ACuenta));
                OnPropertyChanged(nameof(SaldoFinal));
                OnPropertyChanged(nameof(Cambio));
                OnPropertyChanged(nameof(Pendiente));

                _doPaymentCommand?.RaiseCanExecuteChanged();
            }
        }

        public decimal SaldoActual
        {
            get { return _saldoActual; }
        }

        /// <summary>
        /// A positive on-account amount lowers the balance, and a settlement raises it. Example: a
        /// balance of -50 with ACuenta 20 gives -70; after settling with _liquidar 50, it gives
        /// -20.
        /// </summary>
        public decimal SaldoFinal
        {
            get { return _saldoActual - _aCuenta + _liquidar; }
        }

        #region Puntos
        
        public Visibility PuntosVisibility
        {
            get { return !Const.IsClienteVarios(_ticket.Cliente.ClienteID) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsPuntosEnabled
        {
            get { return !Const.IsClienteVarios(_ticket.Cliente.ClienteID) && Total > 0; }
        }
        
        /// <summary>
        /// Visible only when at least one monetary unit's worth of points remains. Hidden, rather
        /// than Collapsed, keeps the layout in place.
        /// </summary>
        public Visibility UsePointVisibility
        {
            get { return _puntosDisponibles >= _factorConvPuntos ? Visibility.Visible : Visibility.Hidden; }
        }
        
        public double PuntosDisponibles
        {
            get { return _puntosDisponibles; }
        }
        
        /// <summary>
        /// Worth of the available points. Example: 250 points at a factor of 100 are worth 2.50
        /// when decimals are allowed, and 2 (floored) when they are not. A factor of zero or below
        /// gives 0 instead of dividing.
        /// </summary>
        public decimal ValorMonetario
        {
            get
            {
                if (_factorConvPuntos <= 0)
                    return 0;
                if (Parameters.Default.PuntosPermiteDecimales)
                {
                    return Math.Round(Convert.ToDecimal(_puntosDisponibles/_factorConvPuntos), 2, MidpointRounding.ToEven);
                }
                else
                {
                    return Convert.ToDecimal(Math.Floor(_puntosDisponibles / _factorConvPuntos));
                }
            }
        }
        /// <summary>
        /// Read-only; only UsePointCommand and RestorePointCommand change it.
        /// </summary>
        public decimal Puntos
        {
            get { return _puntos; }
        }

        #endregion

        #region Segunda Moneda

        /// <summary>
        /// Requires a configured currency name and a non-zero factor. On refunds it is shown only
        /// for compensation tickets.
        /// </summary>
        public Visibility SegundaMonedaVisibility
        {
            get
            {
                if (!String.IsNullOrEmpty(Parameters.Default.SegundaMoneda) && _factorConversion!= 0)
                {

                    if (!IsNegative || _ticket.Compensacion)
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public string SegundaMonedaHeader
        {
            get { return !String.IsNullOrEmpty(SegundaMoneda) ? string.Format("Efectivo" + "\n" + "({0})", SegundaMonedaSimbolo) : String.Empty; }
        }

        public string SegundaMonedaSimbolo
        {
            // Takes the text starting two characters after the first '-'; for example, "X - Y"
            // yields "Y". Without a '-', IndexOf returns -1 and only the first character is
            // dropped.
            get { return !String.IsNullOrEmpty(SegundaMoneda) ? SegundaMoneda.Substring(SegundaMoneda.IndexOf("-") + 2) : String.Empty; }
        }


        public string SegundaMoneda
        {
            get { return _segundaMoneda; }
        }

        public double FactorConversion
        {
            get { return _factorConversion; }
        }

        /// <summary>
        /// Amount handed over in second-currency units. It is converted to base currency by
        /// EfectivoSegundaMonedaConversion.
        /// </summary>
        public decimal EfectivoSegundaMoneda
        {
            get { return _efectivoSegundaMoneda; }
            set
            {
                _efectivoSegundaMoneda = value;
                OnPropertyChanged(nameof(EfectivoSegundaMoneda));
                OnPropertyChanged(nameof(EfectivoSegundaMonedaConversion));
                OnPropertyChanged(nameof(CambioSegundaMoneda));
                OnPropertyChanged(nameof(CambioSegundaMonedaConversion));
                OnPropertyChanged(nameof(Pendiente));

                _doPaymentCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Computed only once base-currency Pendiente is zero. The base amount not covered by the
        /// other tenders is converted into second currency and subtracted from what was handed
        /// over. Example: Total 100, Efectivo 80, factor 1.2 and 30 handed over leave 20 uncovered,
        /// which is 24 in second currency, so the change is 6.
        /// </summary>
        public decimal? CambioSegundaMoneda
        {
            get
            {
                if (EfectivoSegundaMoneda == 0 || IsNegative || Pendiente != 0)
                {
                    return 0;
                }
                

                decimal restante = Total - Efectivo - Invitacion - ACuenta - Puntos;
                if(TarjetaImporte!=null)
                    restante -= (decimal)TarjetaImporte;
                if (OtroPagoImporte != null)
                    restante -= (decimal)OtroPagoImporte;

                restante = restante < 0 ? 0 : restante;

                return EfectivoSegundaMoneda - Decimal.Round(restante * (decimal)_factorConversion, 2, MidpointRounding.ToEven);
            }
        }

        /// <summary>
        /// Converts second-currency cash to base currency, rounded to cents; for example, 30 at a
        /// factor of 1.2 gives 25. A zero factor gives 0 instead of dividing.
        /// </summary>
        public decimal EfectivoSegundaMonedaConversion
        {
            get
            {
                if (_factorConversion == 0)
                    return 0;
                return Decimal.Round(EfectivoSegundaMoneda/ (decimal) _factorConversion, 2, MidpointRounding.ToEven);
            }
        }

        /// <summary>
        /// Second-currency change expressed in base currency; for example, 6 at a factor of 1.2
        /// gives 5. Validation and GetPagos use this base value.
        /// </summary>
        public decimal? CambioSegundaMonedaConversion
        {
            get { return CambioSegundaMoneda == null ? (decimal?)null : _factorConversion == 0 ? 0 : Decimal.Round((decimal)CambioSegundaMoneda / (decimal)_factorConversion, 2, MidpointRounding.ToEven); }
        }
        #endregion Segunda Moneda

        #region ICommands

        #region RestorePoint

        private DelegateCommand _restorePointCommand;
        /// <summary>
        /// Created lazily on first binding; the other commands below follow the same pattern.
        /// </summary>
        public ICommand RestorePointCommand
        {
            get
            {
                if (_restorePointCommand == null)
                {
                    _restorePointCommand = new DelegateCommand(RestorePointCommandExecute, RestorePointCommandCanExecute);
                }

                return _restorePointCommand;
            }
        }

        /// <summary>
        /// On a closed ticket, the points' value is returned at the current factor (5 at a factor
        /// of 100 adds 500), because _puntos may have come from stored rows rather than from this
        /// dialog. On an open ticket the balance is reset to its value at open.
        /// </summary>
        private void RestorePointCommandExecute()
        {
            if (_ticket.IsClosed)
            {
                _puntosDisponibles += Convert.ToDouble(_puntos) * _factorConvPuntos;
            }
            else
            {
                _puntosDisponibles = _puntosIniciales;
            }
            _puntos = 0;
            
            OnPropertyChanged(nameof(Puntos));
            OnPropertyChanged(nameof(PuntosDisponibles));
            OnPropertyChanged(nameof(ValorMonetario));
            OnPropertyChanged(nameof(Pendiente));
            OnPropertyChanged(nameof(Cambio));
            OnPropertyChanged(nameof(UsePointVisibility));

            _restorePointCommand.RaiseCanExecuteChanged();
            _usePointCommand?.RaiseCanExecuteChanged();

            _doPaymentCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Points cannot be returned on refund tickets.
        /// </summary>
        private bool RestorePointCommandCanExecute()
        {
            return _puntos > 0 && !IsNegative;
        }

        #endregion RestorePoint

        #region UsePoint
        private DelegateCommand _usePointCommand;
        public ICommand UsePointCommand
        {
            get
            {
                if (_usePointCommand == null)
                {
                    _usePointCommand = new DelegateCommand(UsePointCommandExecute, UsePointCommandCanExecute);
                }

                return _usePointCommand;
            }
        }

        /// <summary>
        /// Converts Pendiente into points. With decimals allowed the cost is rounded to cents;
        /// otherwise it is rounded up, so a partial unit costs a whole point. For example, a
        /// Pendiente of 12.30 at a factor of 1 costs 13 points.
        /// </summary>
        private void UsePointCommandExecute()
        {
            if (_puntosDisponibles <= 0)
                return;

            double totalPuntosPagar = 0;

            if (Parameters.Default.PuntosPermiteDecimales)
            {
                totalPuntosPagar = Math.Round(Convert.ToDouble(Pendiente) * _factorConvPuntos, 2, MidpointRounding.ToEven);
            }
            else
            {
                totalPuntosPagar = Math.Ceiling(Convert.ToDouble(Pendiente)*_factorConvPuntos);
            }
            // Zero when nothing is pending, since Pendiente clamps overpayment of a sale to 0.
            if (totalPuntosPagar == 0)
                return;

            if (totalPuntosPagar <= _puntosDisponibles)
            {
                _puntos = Pendiente;
                _puntosDisponibles -= totalPuntosPagar;
            }
            else
            {
                // Not enough points: all whole units are spent. For example, 250 points at a
                // factor of 100 against a Pendiente of 5 pay 2, and 50 points remain through the
                // modulo.
                if (Parameters.Default.PuntosPermiteDecimales)
                {
                    double pagoPunto = Math.Round(_puntosDisponibles/_factorConvPuntos, 2, MidpointRounding.ToEven);
                    _puntos = Convert.ToDecimal(pagoPunto);
                    _puntosDisponibles -= pagoPunto * _factorConvPuntos;
                }
                else
                {
                    _puntos = Convert.ToDecimal(Math.Floor(_puntosDisponibles / _factorConvPuntos));
                    _puntosDisponibles %= _factorConvPuntos;
                }
            }

            OnPropertyChanged(nameof(PuntosDisponibles));
            OnPropertyChanged(nameof(ValorMonetario));
            OnPropertyChanged(nameof(Puntos));
            OnPropertyChanged(nameof(Cambio));
            OnPropertyChanged(nameof(Pendiente));
            OnPropertyChanged(nameof(Total));

            _usePointCommand.RaiseCanExecuteChanged();
            _restorePointCommand?.RaiseCanExecuteChanged();
            _doPaymentCommand?.RaiseCanExecuteChanged();
        }

        private bool UsePointCommandCanExecute()
        {
            // Points can be used only once; RestorePointCommand must reset _puntos to 0 before
            // they can be used again.
            return _puntos == 0 && _puntosDisponibles > 0;
        }
        #endregion UsePoint

        #region LiquidarSaldoCommand

        private DelegateCommand _liquidarSaldoCommand;
        public ICommand LiquidarSaldoCommand
        {
            get
            {
                if (_liquidarSaldoCommand == null)
                {
                    _liquidarSaldoCommand = new DelegateCommand(LiquidarSaldoCommandExecute, LiquidarSaldoCommandCanExecute);
                }

                return _liquidarSaldoCommand;
            }
        }

        private void LiquidarSaldoCommandExecute()
        {
            // CanExecute guarantees that the balance is negative, so _liquidar becomes positive.
            // For example, a balance of -30 adds 30 to Total and returns SaldoFinal to -ACuenta.
            _liquidar = -_saldoActual;

            OnPropertyChanged(nameof(Total));
            OnPropertyChanged(nameof(SaldoFinal));
            OnPropertyChanged(nameof(Cambio));
            OnPropertyChanged(nameof(Pendiente));
            OnPropertyChanged(nameof(IsInvitacionEnabled));
            OnPropertyChanged(nameof(IsPuntosEnabled));
            OnPropertyChanged(nameof(PendienteVisibility));
            _liquidarSaldoCommand.RaiseCanExecuteChanged();
        }

        private bool LiquidarSaldoCommandCanExecute()
        {
            // Not allowed on compensation tickets; only a negative balance qualifies, and only
            // once, while _liquidar is still 0.
            return !_ticket.Compensacion && _saldoActual < 0 && _liquidar == 0;
        }

        #endregion LiquidarSaldoCommand

        #region DoPaymentCommand

        private DelegateCommand<string> _doPaymentCommand;
        public ICommand DoPaymentCommand
        {
            get
            {
                if (_doPaymentCommand == null)
                {
                    _doPaymentCommand = new DelegateCommand<string>(DoPaymentCommandExecute);
                }

                return _doPaymentCommand;
            }
        }

        /// <summary>
        /// The parameter is a bool text. A null string converts to false, and text that cannot be
        /// parsed is caught as a FormatException and also means no print.
        /// </summary>
        private void DoPaymentCommandExecute(string print)
        {
            if (!IsPaymentCorrect)
            {
                MessageBoxPridaBex.Show(LastError, "Pridabex", Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
                return;
            }

            // Rows are built before branching, so both the closed and the open path store the same
            // set.
            List<TicketPagoRow> pagos = GetPagos();

            // A closed ticket has its payment rows replaced through the service; on failure the
            // message is shown and the dialog stays open. An open ticket is closed with the rows.
            if (_ticket.IsClosed)
            {
                try
                {
                    Service.Venta.ChangeTicketPayment(new TicketRowKey { TicketID = _ticket.TicketID }, pagos);
                }
                catch
                {
                    MessageBoxPridaBex.Show(TextResources.ErrorPagoNoCompleto, "Pridabex", Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
                    return;
                }
            }
            else
                _ticket.Close(pagos);

            // Drawer and printing errors are swallowed, so once the payment is stored the dialog
            // still closes.
            try
            {
                Source.Print.AbrirCajon(_ticket.TicketID, TipoAperturaCajon.VentaConPagoDetallado);

                bool bPrint = false;
                try
                {
                    bPrint = System.Convert.ToBoolean(print);
                }
                catch(FormatException)
                {
                    bPrint = false;
                }
                if (bPrint)
                {
                    Source.Print printer = new Source.Print();
                    TicketRowKey key = new TicketRowKey { TicketID = _ticket.TicketID };
                    // The ticket is reloaded from the service, so the printout reflects the stored
                    // payments rather than this in-memory item.
                    var ticket = new TicketItem(Service.Venta.GetTicket(key), null);
                    printer.Ticket(ticket);
                }
            }
            catch
            {
            }

            IsDialogClose = true;
        }

        #endregion DoPaymentCommand

        #endregion ICommands


        #region IDataErrorInfo

        /// <summary>
        /// Field errors are collected first; the balance check runs only when every field is valid.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get
            {
                var messages = new System.Text.StringBuilder();
                string error = string.Empty;

                if (!string.IsNullOrEmpty(error = ((IDataErrorInfo) this)["Puntos"]))
                    messages.AppendLine(error);
                if (!string.IsNullOrEmpty(error = ((IDataErrorInfo)this)["Invitacion"]))
                    messages.AppendLine(error);
                if (!string.IsNullOrEmpty(error = ((IDataErrorInfo) this)["TarjetaImporte"]))
                    messages.AppendLine(error);
                if (!string.IsNullOrEmpty(error = ((IDataErrorInfo)this)["OtroPagoImporte"]))
                    messages.AppendLine(error);
                if (!string.IsNullOrEmpty(error = ((IDataErrorInfo)this)["ACuenta"]))
                    messages.AppendLine(error);

                if (string.IsNullOrEmpty(messages.ToString()))
                {

                    // Revisar si Diferencia=0
                    if (Total >= 0)
                    {
                        decimal totalDescuentos = Invitacion + ACuenta + Puntos;
                        if (TarjetaImporte != null)
                            totalDescuentos += (decimal)TarjetaImporte;
                        if (OtroPagoImporte != null)
                            totalDescuentos += (decimal)OtroPagoImporte;
                        if (totalDescuentos > Total)
                            messages.AppendLine(TextResources.ErrorSumaTotal);
                        // Everything must net to zero. Example: Total 100, Tarjeta 30, Efectivo
                        // 100 and Cambio 30 give 100 - 30 - 100 + 30 = 0. With second currency,
                        // Total 100, Efectivo 80, 25 converted and 5 of change give 100 - 80 - 25
                        // + 5 = 0.
                        decimal? diferencia = Total  - totalDescuentos - Efectivo - EfectivoSegundaMonedaConversion + Cambio + CambioSegundaMonedaConversion;
                        if (diferencia != 0)
                            messages.AppendLine(TextResources.ErrorPagoNoCompleto);
                    }
                    else
                    {

                        // On refunds, only on-account, card and other tenders count toward the
                        // limit; going below Total means refunding more than is owed.
                        decimal totalDescuentos = ACuenta;
                        if (TarjetaImporte != null)
                            totalDescuentos += (decimal)TarjetaImporte;
                        if (OtroPagoImporte != null)
                            totalDescuentos += (decimal)OtroPagoImporte;
                        if (totalDescuentos < Total )
                            messages.AppendLine(TextResources.ErrorSumaDevolucion);
                        decimal? diferencia = Total- totalDescuentos  - Efectivo + Cambio - Puntos - Invitacion - EfectivoSegundaMonedaConversion + CambioSegundaMonedaConversion;
                        if (diferencia != 0)
                            messages.AppendLine(TextResources.ErrorDevolucionNoCompleta);
                    }
                }

                return messages.ToString();
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Any other name, such as Efectivo, always
        /// returns an empty string.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch (columnName.ToLower())
                {
                    case "puntos":
                        // Points and invitation are limited only on sales, where each may not
                        // exceed Total.
                        if (Total >= 0 && _puntos > Total)
                            return TextResources.ErrorPuntosTotal;
                    break;
                    case "invitacion":
                    {
                        if (Total >= 0 && _invitacion > Total)
                            return TextResources.ErrorInvitacionTotal;
                    }
                    break;
                    case "tarjetaimporte":
                    {
                        // A sale needs a card amount between 0 and Total. A refund needs one
                        // between Total and 0; for example, with a Total of -40, -30 passes and
                        // -50 fails.
                        if (Total >= 0)
                        {
                            if (_tarjetaImporte < 0)
                                return "El importe en Tarjeta no puede ser inferior a cero";
                            else
                            {
                                if (_tarjetaImporte > Total)
                                    return TextResources.ErrorTarjetaTotal;
                            }
                        }
                        else
                        {
                            if (_tarjetaImporte > 0)
                                return TextResources.ErrorTarjetaPositiva;
                            else
                            {
                                if (_tarjetaImporte < Total)
                                    return TextResources.ErrorTarjetaTotal;
                            }
                        }
                    }
                    break;
                    case "acuenta":
                    {
                        // On refunds, the on-account amount must be zero or negative.
                        if (Total >= 0)
                        {
                            if (ACuenta > Total)
                                return TextResources.ErrorACuentaTotal;
                        }
                        else
                        {
                            if (ACuenta > 0)
                                return TextResources.ErrorAcuentaPositiva;
                        }
                    }
                    break;
                }

                return string.Empty;
            }
        }

        #endregion IDataErrorInfo

        /// <summary>
        /// Each non-zero tender becomes one row, and the row signs follow the same sale/refund
        /// split as Pendiente and Cambio.
        /// </summary>
        private List<TicketPagoRow> GetPagos()
        {

            List<TicketPagoRow> pagos = new List<TicketPagoRow>();

            if (Efectivo != 0 || (Cambio != null && Cambio != 0))
            {
                TicketPagoRow tpr = new TicketPagoRow { TicketID = _ticket.TicketID, PagoTipoID = (int)TipoPago.Efectivo };
                // Cash is stored net of change. For a sale, Efectivo 100 with Cambio 30 stores
                // -(30 - 100) = 70; for a refund, a positive Cambio is subtracted from Efectivo.
                // The row is dropped when the net amount is zero.
                tpr.Importe = _ticket.Total < 0 ? (Cambio != null && Cambio > 0 ? Efectivo - (decimal)Cambio : Efectivo) : ((Cambio != null && Cambio > 0 ? (-((decimal)Cambio - Efectivo)) : Efectivo));
                tpr.Cambio = Cambio;

                if (tpr.Importe != 0)
                    pagos.Add(tpr);
            }
            if (TarjetaImporte != null && TarjetaImporte != 0)
                pagos.Add(new TicketPagoRow
                {
                    TicketID = _ticket.TicketID,
                    PagoTipoID = (int)TipoPago.Tarjeta,
                    Importe = (decimal)TarjetaImporte,
                    Dato1 = TarjetaNumero,
                    Dato2 = TarjetaAutorizacion
                });
            if (OtroPagoImporte != null && OtroPagoImporte != 0)
                pagos.Add(new TicketPagoRow
                {
                    TicketID = _ticket.TicketID,
                    PagoTipoID = (int)TipoPago.Talon,
                    Importe = (decimal)OtroPagoImporte,
                    Dato1 = OtroConceptoA,
                    Dato2 = OtroConceptoB
            });

            // A settlement is stored as a negative credit row, which the constructor reads back
            // into _liquidar for a ticket with a non-negative total.
            if (Liquidacion > 0)
                pagos.Add(new TicketPagoRow { TicketID = _ticket.TicketID, PagoTipoID = (int)TipoPago.Credito, Importe = -Liquidacion });

            // The on-account row's amount is set to zero in two cases: when there are several
            // prior credit rows plus cash, the payment balances and the balance is unchanged; or
            // when a zero-total ticket ends with a zero balance.
            if (ACuenta != 0)
            {
                var compensacion = new TicketPagoRow { TicketID = _ticket.TicketID, PagoTipoID = (int)TipoPago.Credito, Importe = ACuenta };
                if ((_ticket.Pagos.Count(p => p.PagoTipoID == (int)TipoPago.Credito) > 1
                    && _ticket.Pagos.Any(p => p.PagoTipoID == (int)TipoPago.Efectivo)
                    && Total < ACuenta
                    && _saldoActual != SaldoFinal))
                {
                    compensacion.Importe = ACuenta;
                }
                else
                if (_ticket.Pagos.Count(p => p.PagoTipoID == (int)TipoPago.Credito) > 1
                    && _ticket.Pagos.Any(p => p.PagoTipoID == (int)TipoPago.Efectivo)
                    && (Total - ACuenta - Efectivo + Cambio - Puntos - Invitacion + CambioSegundaMonedaConversion - EfectivoSegundaMonedaConversion == 0)
                    && _saldoActual == SaldoFinal)
                {
                    compensacion.Importe = 0;
                }
                else
                if (_ticket.Total == 0 && SaldoFinal == 0)
                {
                    compensacion.Importe = 0;
                }
                pagos.Add(compensacion);
            }

            if (Invitacion != 0)
                pagos.Add(new TicketPagoRow { TicketID = _ticket.TicketID, PagoTipoID = (int)TipoPago.Invitacion, Importe = Invitacion });

            if (Puntos != 0)
                pagos.Add(new TicketPagoRow { TicketID = _ticket.TicketID, PagoTipoID = (int)TipoPago.Puntos, Importe = Puntos });

            // Stored as the base amount net of change, together with the factor, which the
            // constructor multiplies back into second-currency units.
            if (EfectivoSegundaMoneda > 0)
            {
                var sm = new TicketPagoRow { TicketID = _ticket.TicketID, PagoTipoID = (int)TipoPago.SegundaMoneda };
                sm.Importe = _ticket.Total < 0 ? (CambioSegundaMonedaConversion != null && CambioSegundaMonedaConversion > 0 ? EfectivoSegundaMonedaConversion - (decimal)CambioSegundaMonedaConversion : EfectivoSegundaMonedaConversion) : ((CambioSegundaMonedaConversion != null && CambioSegundaMonedaConversion > 0 ? (-((decimal)CambioSegundaMonedaConversion - EfectivoSegundaMonedaConversion)) : EfectivoSegundaMonedaConversion));
                sm.Cambio = CambioSegundaMonedaConversion;
                sm.Dato1 = string.Empty;
                sm.Dato2 = string.Empty;
                sm.FactorConversion = (decimal)_factorConversion;

                pagos.Add(sm);
            }

            if (Log.IsTraceEnabled)
            {
                // Card data is masked here as well.
                pagos.ForEach(p => Log.Trace($"Pago-> Tipo: {p.PagoTipoID}, Importe: {p.Importe}, Cambio: {p.Cambio}, Dato1: {(p.PagoTipoID == (int)TipoPago.Tarjeta ? "***" : p.Dato1)}, Dato2: {(p.PagoTipoID == (int)TipoPago.Tarjeta ? "***" : p.Dato2)}, Factor: {p.FactorConversion}"));
            }

            return pagos;
        }
    }
}
