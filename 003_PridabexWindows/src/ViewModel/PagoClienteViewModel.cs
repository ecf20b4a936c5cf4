/*
 * Runs the dialog in which a customer pays against their account balance, or, when Total is
 * negative, receives money back on card or in cash. The constructor loads the starting balance and
 * points, and picks the points-to-money conversion factor. Each payment property setter refreshes
 * the derived Pendiente and Cambio values and re-queries DoPaymentCommand. The IDataErrorInfo
 * members check the amounts against Total. The commands fill the active payment type with what is
 * still pending, spend or restore points, and finally record one balance movement with its list of
 * payment rows, optionally printing a receipt and opening the cash drawer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Input;

using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Biz.Logging;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;

namespace Pridabex.Windows.ViewModel
{
    internal class PagoClienteViewModel : ViewModelBase, IDataErrorInfo
    {
        public PagoClienteViewModel(Cliente cliente)
        {
            LOG_NAME = NLogSources.PagoCliente;
            this._cliente = cliente;

            // One point equals one unit of money unless the PuntosModo parameter is 1, in which
            // case ConversionMonedas points make up one unit of money.
            this._factorConvPuntos = 1;
            if (Service.Sistema.GetParametro<int>(ixsaNex.Pridabex.Biz.Parameters.PuntosModo) == 1)
            {//es dinero, hay factor de conversion
                this._factorConvPuntos = Parameters.Default.ConversionMonedas;
            }

            // For the special "varios" customer no balance or points are loaded, so points can
            // never be spent for it.
            if (!Source.Base.Const.IsClienteVarios(this._cliente.ClienteID))
            {
                //caducidad
                Service.Sistema.CaducarPuntosByCliente(this._cliente, null, false, false);

                // Expiry runs first, so the balance and points read below are taken after that
                // step. A null Saldo counts as zero.
                this._saldoInicial = this._cliente.Saldo.HasValue ? this._cliente.Saldo.Value : decimal.Zero;
                // When Puntos is null, both initial and available points keep their default of
                // zero.
                if (_cliente.Puntos.HasValue)
                {
                    this._puntosIniciales = this._cliente.Puntos.Value;
                    this._puntosDisponibles = this._cliente.Puntos.Value;
                }
            }
            else
            {
                this._saldoInicial = 0;
                this._puntosIniciales = this._puntosDisponibles = 0;
            }
        }

        private bool? _isDialogClose;
        public bool? IsDialogClose
        {
            get { return this._isDialogClose; }
            set
            {
                this._isDialogClose = value;
                this.OnPropertyChanged(nameof(this.IsDialogClose));
            }
        }
        public bool IsNegative { get => this.Total > decimal.Zero; }
        public bool IsAllowedNegative
        {
            get
            {
                // Recomputed on every read: true only when a user is logged in and that user's
                // profile is Gerente.
                if (Security.Current != null && Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente)
                {
                    this._isAllowedNegative = true;
                }
                else
                {
                    this._isAllowedNegative = false;
                }
                return this._isAllowedNegative;
            }
        }
        private Cliente _cliente;
        private int _tipoPagoActivo;
        public int TipoPagoActivo
        {
            get { return this._tipoPagoActivo; }
            set
            {
                this._tipoPagoActivo = value;
                this.OnPropertyChanged(nameof(this.TipoPagoActivo));
            }
        }
        private bool _isAllowedNegative;
        private decimal _total;
        private decimal _saldoInicial;
        private decimal _puntos;
        private double _puntosIniciales;
        private double _puntosDisponibles;
        private double _factorConvPuntos;
        private decimal _tarjetaImporte;
        private string _tarjetaAutorizacion;
        private string _tarjetaNumero;
        private decimal _invitacion;
        private decimal _efectivo;
        private string _lastError;
        private decimal _otroPagoImporte;
        private string _otroConceptoA;
        private string _otroConceptoB;

        public decimal SaldoInicial { get { return _saldoInicial; } }
        /// <summary>
        /// Balance after this movement is applied, shown next to SaldoInicial.
        /// </summary>
        public decimal SaldoFinal { get { return this._saldoInicial + this._total; } }
        public decimal Total
        {
            get { return this._total; }
            set
            {
                this._total = value;

                // Total feeds every derived value below, so each dependent property is
                // re-announced here for the bindings.
                OnPropertyChanged(nameof(this.Total));
                OnPropertyChanged(nameof(this.SaldoFinal));
                OnPropertyChanged(nameof(this.Pendiente));
                OnPropertyChanged(nameof(this.PendienteVisibility));
                OnPropertyChanged(nameof(this.Cambio));
                OnPropertyChanged(nameof(this.IsPuntosEnabled));
            }
        }

        /// <summary>
        /// The pending amount is shown for zero or positive totals and hidden for refunds.
        /// </summary>
        public Visibility PendienteVisibility => this.Total >= 0 ? Visibility.Visible : Visibility.Collapsed;

        public decimal Pendiente
        {
            get
            {
                // Whatever the payments do not yet cover. For example, Total 100 with Efectivo 30
                // and card 50 leaves 20. Overpayment clamps to zero rather than going negative.
                var actualPago = this.Total - this.Efectivo -
                    Convert.ToDecimal(this.TarjetaImporte) -
                    this.Invitacion - this.Puntos - this.OtroPagoImporte;
                return actualPago < 0 ? decimal.Zero : actualPago;
            }
        }
        public decimal Efectivo
        {
            get { return _efectivo; }
            set
            {
                _efectivo = value;
                // Stored as a magnitude: entering -20 keeps 20. Invitacion and OtroPagoImporte do
                // the same.
                if (_efectivo < 0) _efectivo = -_efectivo;
                OnPropertyChanged(nameof(this.Efectivo));
                OnPropertyChanged(nameof(this.Cambio));
                OnPropertyChanged(nameof(this.Pendiente));

                if (this._doPaymentCommand != null) this._doPaymentCommand.RaiseCanExecuteChanged();
            }
        }

        public decimal? Cambio
        {
            get
            {
                // Sum of every non-cash payment. Cash is then compared against whatever these
                // leave uncovered.
                var pagos = this._tarjetaImporte + this._invitacion + this._puntos + this._otroPagoImporte;
                // Refund case. Change is undefined (null) when any positive card amount is
                // entered, or when the non-cash payments are below Total. Otherwise it is the part
                // of the refund not given on card, less any cash entered. For example, Total -50
                // with card -50 gives 0.
                if (this._total < decimal.Zero)
                {
                    var tarjeta = TarjetaImporte;
                    if (tarjeta != null && tarjeta > decimal.Zero) return null;
                    if (pagos < this.Total) return null;

                    return Math.Abs(this._total - this._tarjetaImporte - this._efectivo);
                }

                // Payment case. For example, Total 100, card 30 and Efectivo 100: the uncovered
                // amount is 70, so the change is 30. If the non-cash payments already exceed
                // Total, all the cash counts as change. With no cash, the change is zero.
                var ret = this.Efectivo > decimal.Zero ?
                    pagos > this.Total ? this.Efectivo : this.Efectivo > (this.Total - pagos) ? this.Efectivo - (this.Total - pagos) : decimal.Zero
                    : decimal.Zero;
                return ret;
            }
        }

        public decimal? TarjetaImporte
        {
            get { return this._tarjetaImporte; }
            set
            {
                // Null is stored as zero, so the getter never returns null. Unlike the other
                // amounts, a negative value is kept, because refunds on card are entered as
                // negatives.
                _tarjetaImporte = value.HasValue ? value.Value : decimal.Zero;

                OnPropertyChanged(nameof(this.TarjetaImporte));
                OnPropertyChanged(nameof(this.Cambio));
                OnPropertyChanged(nameof(this.Pendiente));

                if (this._doPaymentCommand != null) this._doPaymentCommand.RaiseCanExecuteChanged();
            }
        }
        public string TarjetaNumero
        {
            get { return this._tarjetaNumero; }
            set
            {
                _tarjetaNumero = value;
                OnPropertyChanged(nameof(this.TarjetaNumero));
            }
        }
        public string TarjetaAutorizacion
        {
            get { return this._tarjetaAutorizacion; }
            set
            {
                _tarjetaAutorizacion = value;
                OnPropertyChanged(nameof(this.TarjetaAutorizacion));
            }
        }

        public bool IsInvitacionEnabled => true;

        public decimal Invitacion
        {
            get { return this._invitacion; }
            set
            {
                _invitacion = value;
                if (_invitacion < decimal.Zero) _invitacion = -_invitacion;
                OnPropertyChanged(nameof(this.Invitacion));
                OnPropertyChanged(nameof(this.Cambio));
                OnPropertyChanged(nameof(this.Pendiente));

                if (this._doPaymentCommand != null) this._doPaymentCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsPuntosEnabled => this.Total > 0;
        public bool IsOtrosEnabled => true;

        public decimal OtroPagoImporte
        {
            get { return this._otroPagoImporte; }
            set
            {
                _otroPagoImporte = value;
                if (_otroPagoImporte < 0) _otroPagoImporte = -_otroPagoImporte;
                OnPropertyChanged(nameof(this.OtroPagoImporte));
                OnPropertyChanged(nameof(this.Cambio));
                OnPropertyChanged(nameof(this.Pendiente));

                if (this._doPaymentCommand != null) this._doPaymentCommand.RaiseCanExecuteChanged();
            }
        }

        public string OtroConceptoA
        {
            get { return this._otroConceptoA; }
            set
            {
                this._otroConceptoA = value;
                OnPropertyChanged(nameof(this.OtroConceptoA));
            }
        }

        public string OtroConceptoB
        {
            get { return this._otroConceptoB; }
            set
            {
                this._otroConceptoB = value;
                OnPropertyChanged(nameof(this.OtroConceptoB));
            }
        }

        /// <summary>
        /// The spend button is shown only when at least one full money unit of points is available.
        /// For example, factor 10 with 9 points hides it.
        /// </summary>
        public Visibility UsePointVisibility => this._puntosDisponibles >= this._factorConvPuntos ? Visibility.Visible : Visibility.Hidden;

        public double PuntosDisponibles { get { return this._puntosDisponibles; } }

        public decimal ValorMonetario
        {
            get
            {
                // Money value of the remaining points. With 25 points and factor 10 this is 2.5
                // when decimals are allowed (rounded to cents, half to even), or 2 otherwise.
                if (this._factorConvPuntos <= 0) return decimal.Zero;

                if (Parameters.Default.PuntosPermiteDecimales)
                    return Math.Round(Convert.ToDecimal(this._puntosDisponibles / this._factorConvPuntos), 2, MidpointRounding.ToEven);

                return Convert.ToDecimal(Math.Floor(this._puntosDisponibles / this._factorConvPuntos));
            }
        }

        public decimal Puntos { get { return this._puntos; } }

        public bool IsPaymentCorrect
        {
            get
            {
                // Reading this property also refreshes LastError, which DoPaymentCommandExecute
                // then shows to the user.
                this.LastError = ((IDataErrorInfo)this).Error;
                return string.IsNullOrEmpty(this._lastError);
            }
        }

        public string LastError
        {
            get { return this._lastError; }
            private set
            {
                this._lastError = value;
                OnPropertyChanged(nameof(this.LastError));
            }
        }

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                string error = string.Empty;
                IDataErrorInfo me = this;
                // The per-field checks run first. "OtroPago" is the key the indexer uses for
                // OtroPagoImporte.
                error = me[nameof(this.Puntos)];
                if (!string.IsNullOrEmpty(error)) sb.AppendLine(error);
                error = me[nameof(this.Invitacion)];
                if (!string.IsNullOrEmpty(error)) sb.AppendLine(error);
                error = me[nameof(this.TarjetaImporte)];
                if (!string.IsNullOrEmpty(error)) sb.AppendLine(error);
                error = me["OtroPago"];
                if (!string.IsNullOrEmpty(error)) sb.AppendLine(error);

                // The overall consistency checks run only when every field passed on its own.
                if (string.IsNullOrEmpty(sb.ToString()))
                {//condicion generica
                    // All non-cash payments together must not exceed the size of Total, in either
                    // direction.
                    var formaPago = this.Invitacion + this.Puntos + Convert.ToDecimal(this.TarjetaImporte) + this.OtroPagoImporte;
                    if (formaPago > Math.Abs(this.Total))
                        sb.AppendLine(TextResources.ErrorSumaTotal);

                    // The books must balance exactly. For example, Total 100, card 30, cash 100
                    // and change 30 gives 100-30-100+30 = 0. When Cambio is null the sum is null,
                    // which compares as not equal to zero, so the payment is reported as
                    // incomplete.
                    var checkPago = this.Total - formaPago - this.Efectivo + this.Cambio;
                    if (checkPago != decimal.Zero)
                        sb.AppendLine(TextResources.ErrorPagoNoCompleto);
                }
                return sb.ToString();
            }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Matching is case-insensitive. Any unknown column yields an empty string, meaning
                // no error.
                switch (columnName.ToLower())
                {
                    case "puntos":
                        // Points, invitation and other-payment limits apply only when Total is
                        // positive. A zero or negative Total skips them.
                        if (this._puntos > this.Total && this.Total > decimal.Zero)
                            return TextResources.ErrorPuntosTotal;
                        break;
                    case "invitacion":
                        if (this._invitacion > this.Total && this.Total > decimal.Zero)
                            return TextResources.ErrorInvitacionTotal;
                        break;
                    case "tarjetaimporte":
                        // For a payment the card amount must lie between 0 and Total. For a refund
                        // it must lie between Total and 0, for example between -40 and 0 when
                        // Total is -40.
                        if (this.Total >= 0)
                        {
                            if (_tarjetaImporte < decimal.Zero) return "El importe en Tarjeta no puede ser inferior a cero";
                            else if (_tarjetaImporte > this.Total) return TextResources.ErrorTarjetaTotal;
                        }
                        else
                        {
                            if (_tarjetaImporte > decimal.Zero)
                                return TextResources.ErrorTarjetaPositiva;
                            else if (_tarjetaImporte < this.Total)
                                return TextResources.ErrorTarjetaTotal;
                        }
                        break;
                    case "otropago":
                        if (this._otroPagoImporte > this.Total && this.Total > decimal.Zero)
                            return TextResources.ErrorInvitacionTotal;
                        break;
                }

                return string.Empty;

            }
        }

        #endregion

        #region Commands

        private DelegateCommand _applyPendienteCommand;
        public ICommand ApplyPendienteCommand
        {
            get
            {
                if (this._applyPendienteCommand == null)
                    this._applyPendienteCommand = new DelegateCommand(this.ApplyPendienteCommandExecute);
                return this._applyPendienteCommand;
            }
        }

        private void ApplyPendienteCommandExecute()
        {
            // Puts the still-pending amount onto the payment type currently selected in the
            // dialog. Any other type value does nothing.
            switch (this._tipoPagoActivo)
            {
                case (int)ixsaNex.Pridabex.Data.Key.Pago_Efectivo:
                    this.Efectivo += this.Pendiente;
                    break;
                case (int)ixsaNex.Pridabex.Data.Key.Pago_Tarjeta:
                    // For a refund the whole negative Total goes on the card at once, unless the
                    // card already holds exactly Total. This keeps repeated presses from doubling
                    // it. With Total zero, nothing changes.
                    if (this.Total > decimal.Zero)
                        this.TarjetaImporte += this.Pendiente;
                    else if (this.Total < decimal.Zero)
                        this.TarjetaImporte += this.TarjetaImporte == this.Total ? decimal.Zero : this.Total;
                    break;
                case (int)ixsaNex.Pridabex.Data.Key.Pago_Otros:
                    this.OtroPagoImporte += this.Pendiente;
                    break;
                case (int)ixsaNex.Pridabex.Data.Key.Pago_Invitacion:
                    this.Invitacion += this.Pendiente;
                    break;
            }

        }

        private DelegateCommand _restorePointCommand;
        public ICommand RestorePointCommand
        {
            get
            {
                if (this._restorePointCommand == null)
                    this._restorePointCommand = new DelegateCommand(this.RestorePointCommandExecute, this.RestorePointCommandCanExecute);
                return this._restorePointCommand;
            }
        }

        private void RestorePointCommandExecute()
        {
            // Undoes a points spend by returning to the balance loaded at construction, then
            // re-announces every value that depends on points.
            this._puntosDisponibles = this._puntosIniciales;
            this._puntos = decimal.Zero;

            OnPropertyChanged("Puntos");
            OnPropertyChanged("PuntosDisponibles");
            OnPropertyChanged("ValorMonetario");
            OnPropertyChanged("Pendiente");
            OnPropertyChanged("Cambio");
            OnPropertyChanged("UsePointVisibility");

            // Spending and restoring toggle each other's availability, so both commands and the
            // payment command are re-queried.
            this._restorePointCommand.RaiseCanExecuteChanged();
            if (this._usePointCommand != null)
                this._usePointCommand.RaiseCanExecuteChanged();
            if (this._doPaymentCommand != null)
                this._doPaymentCommand.RaiseCanExecuteChanged();
        }

        private bool RestorePointCommandCanExecute()
        {
            // Restore is possible only after some points have been applied.
            return this._puntos > decimal.Zero ? true : false;
        }

        private DelegateCommand _usePointCommand;
        public ICommand UsePointCommand
        {
            get
            {
                if (this._usePointCommand == null)
                    this._usePointCommand = new DelegateCommand(this.UsePointCommandExecute, this.UsePointCommandCanExecute);
                return this._usePointCommand;
            }
        }
        private void UsePointCommandExecute()
        {
            // Converts the pending money into points, spending as much as the available balance
            // covers.
            if (this._puntosDisponibles <= 0) return;

            double puntoUsar = 0;
            if (Parameters.Default.PuntosPermiteDecimales)
            {
                // Points needed for Pendiente. For example, with factor 10 and Pendiente 12.34
                // this is 123.4 when decimals are allowed, otherwise rounded up to 124 so the
                // points always cover the amount.
                puntoUsar = Math.Round(Convert.ToDouble(Pendiente) * this._factorConvPuntos, 2, MidpointRounding.ToEven);
            }
            else
            {
                puntoUsar = Math.Ceiling(Convert.ToDouble(Pendiente) * this._factorConvPuntos);
            }

            // Nothing is pending, so nothing is spent.
            if (puntoUsar == 0) return;

            // Enough points: the whole pending amount is paid with points.
            if (puntoUsar <= this._puntosDisponibles)
            {
                this._puntos = Pendiente;
                this._puntosDisponibles -= puntoUsar;
            }
            else
            {
                // Not enough points: only their full money value is used. For example, with 95
                // points, factor 10 and decimals not allowed, 9 is applied and 5 points remain.
                // With decimals allowed, the value is rounded to cents and exactly that many
                // points are deducted.
                if (Parameters.Default.PuntosPermiteDecimales)
                {
                    var pendiente = Math.Round(this._puntosDisponibles / this._factorConvPuntos, 2, MidpointRounding.ToEven);
                    this._puntos = Convert.ToDecimal(pendiente);
                    this._puntosDisponibles -= pendiente * this._factorConvPuntos;
                }
                else
                {
                    this._puntos = Convert.ToDecimal(Math.Floor(this._puntosDisponibles / this._factorConvPuntos));
                    this._puntosDisponibles %= this._factorConvPuntos;
                }
            }

            OnPropertyChanged("PuntosDisponibles");
            OnPropertyChanged("ValorMonetario");
            OnPropertyChanged("Puntos");
            OnPropertyChanged("Cambio");
            OnPropertyChanged("Pendiente");
            OnPropertyChanged("Total");

            this._usePointCommand.RaiseCanExecuteChanged();
            if (this._restorePointCommand != null)
                this._restorePointCommand.RaiseCanExecuteChanged();
            if (this._doPaymentCommand != null)
                this._doPaymentCommand.RaiseCanExecuteChanged();
        }

        private bool UsePointCommandCanExecute()
        {
            // Points can be applied only once; Restore must clear them before another spend.
            return this._puntos == decimal.Zero && this._puntosDisponibles > 0 ? true : false;
        }

        private DelegateCommand<string> _doPaymentCommand;
        public ICommand DoPaymentCommand
        {
            get
            {
                if (this._doPaymentCommand == null)
                    this._doPaymentCommand = new DelegateCommand<string>(this.DoPaymentCommandExecute);
                return this._doPaymentCommand;
            }
        }

        private void DoPaymentCommandExecute(string print)
        {
            // Validation failures are shown and nothing is saved.
            if (!this.IsPaymentCorrect)
            {
                MessageBoxPridaBex.Show(this._lastError,
                    "Pridabex",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            ClienteSaldoMovimientoRow mov = new ClienteSaldoMovimientoRow();
            mov.ClienteID = this._cliente.ClienteID;
            mov.FechaHora = DateTime.Now;
            // The amount credited equals all payments minus the change handed back. For example,
            // cash 100, card 30 and change 30 gives 100. A null Cambio converts to zero.
            mov.Importe = this._efectivo + this._tarjetaImporte + this._invitacion +
                this._puntos + this._otroPagoImporte - Convert.ToDecimal(this.Cambio);
            mov.Importe = -mov.Importe; //hay que ponerlo negativo
            mov.Concepto = "Pago a Cuenta";

            ClienteSaldoMovimientoRowKey movKey;
            // The movement key comes back from the save, and both the receipt and the drawer
            // opening below depend on it.
            Service.Centro.AddClienteSaldoMovimiento(mov, GetPagos(), out movKey);

            bool imprimir;
            // A missing or unparsable command parameter counts as false, meaning no receipt is
            // printed.
            bool.TryParse(print, out imprimir);
            if (imprimir)
            {
                Pridabex.Windows.Source.Print ptr = new Source.Print();
                ptr.Justificante(movKey);
            }

            //apertura de cajon si hay efectivo
            if (this._efectivo > decimal.Zero)
                Print.AbrirCajon(movKey.ClienteSaldoMovimientoID, TipoAperturaCajon.MovimientoSaldoCliente, null);

            // Set only after a successful save, so the dialog stays open on validation errors.
            IsDialogClose = false;
        }

        /// <summary>
        /// Builds one row for each payment method that holds an amount.
        /// </summary>
        private List<ClienteSaldoMovimientoPagoRow> GetPagos()
        {
            var listPagos = new List<ClienteSaldoMovimientoPagoRow>();
            // Cash gets a row when cash was entered or change is due, so a refund paid out as
            // change is still recorded. This row alone carries Total and Cambio.
            if (_efectivo > decimal.Zero || Cambio > decimal.Zero)
                listPagos.Add(new ClienteSaldoMovimientoPagoRow()
                {
                    PagoTipoID = (int)TipoPago.Efectivo,
                    Total = this._total,
                    Importe = this._efectivo,
                    Cambio = Convert.ToDecimal(this.Cambio)
                });
            // The card uses a non-zero test, so negative refund amounts are recorded too. The
            // other methods are recorded only when positive.
            if (_tarjetaImporte != decimal.Zero)
                listPagos.Add(new ClienteSaldoMovimientoPagoRow()
                {
                    PagoTipoID = (int)TipoPago.Tarjeta,
                    Importe = this._tarjetaImporte,
                    Cambio = decimal.Zero
                });
            if (_invitacion > decimal.Zero)
                listPagos.Add(new ClienteSaldoMovimientoPagoRow()
                {
                    PagoTipoID = (int)TipoPago.Invitacion,
                    Importe = this._invitacion,
                    Cambio = decimal.Zero
                });
            // Other payments are recorded under the Talon payment type.
            if (_otroPagoImporte > decimal.Zero)
                listPagos.Add(new ClienteSaldoMovimientoPagoRow()
                {
                    PagoTipoID = (int)TipoPago.Talon,
                    Importe = this._otroPagoImporte,
                    Cambio = decimal.Zero
                });
            if (_puntos > decimal.Zero)
                listPagos.Add(new ClienteSaldoMovimientoPagoRow()
                {
                    PagoTipoID = (int)TipoPago.Puntos,
                    Importe = this._puntos,
                    Cambio = decimal.Zero
                });

            return listPagos;
        }
        #endregion
    }
}
