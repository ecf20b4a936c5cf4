/*
 * Closes a till and can print the closing report. Every command goes through DoClose, which checks
 * the counted and closing amounts and asks for confirmation when the count shows a difference. It
 * then closes the till and logs a final-count drawer opening. The print commands run DoClose
 * first, then ask for an optional ticket comment and print the latest till history for
 * CajaManager.Current.Key. Setting IsDialogClose to true raises change notification and ends each
 * successful flow.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;
using Pridabex.Windows.View;
using Pridabex.Windows.Localization;
using System.Windows.Forms;
using Form = System.Windows.Forms.Form;

namespace Pridabex.Windows.ViewModel {
    internal class CajaCierreViewModel : ViewModelBase {
        #region Fields

        private bool? _blnIsDialogClose;
        private CajaHistoricoItem _cajaHistItem;
        private readonly CajaRowKey _cajaRowKey;
        private decimal? _cajaActual;
        private decimal? _cajaCierre;

        private ICommand _doCloseCommand;
        private ICommand _printCloseTicketCommand;
        private ICommand _printCloseGeneralCommand;

        #endregion Fields

        #region Constructor

        public CajaCierreViewModel(CajaRowKey caja) {
            _cajaRowKey = caja;
            _cajaActual = 0m;
            _cajaCierre = 0m;
        }

        #endregion Constructor

        #region Properties

        public bool? IsDialogClose {
            get { return _blnIsDialogClose; }
            set {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        /// <summary>
        /// CajaActual and CajaCierre start at 0, and their setters raise no change notification.
        /// </summary>
        public decimal? CajaActual {
            get { return _cajaActual; }
            set { _cajaActual = value; }
        }

        public decimal? CajaCierre {
            get { return _cajaCierre; }
            set { _cajaCierre = value; }
        }

        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Returns true only when the till was actually closed. Both amounts must be present and
        /// non-negative, otherwise it returns false with no message.
        /// </summary>
        private bool DoClose() {
            var empleado = new EmpleadoRowKey {EmpleadoID = Pridabex.Windows.Source.Security.Current.EmpleadoID};
            if (_cajaActual.HasValue && _cajaCierre.HasValue && _cajaActual.Value >= 0 && _cajaCierre.Value >= 0) {

                var result = MessageBoxResult.Yes;
                var cajaHistRow = Service.Venta.GetUltimoCajaHistorico(_cajaRowKey);
                var cajaInfo = Service.Venta.GetCajaInfo(_cajaRowKey, cajaHistRow.FechaInicio, DateTime.Now);
                // A non-zero count result is a discrepancy. The user sees the expected total,
                // which is the start fund plus the till total (100 + 250 is shown as 350 in
                // currency format), along with that difference, and may still go ahead.
                var recuento = Service.Venta.RecuentoCaja(_cajaRowKey, _cajaActual.Value);
                if (recuento != 0) {
                    result = MessageBoxPridaBex.Show(
                        string.Format(Localization.TextResources.ErrorDescuadre, (cajaHistRow.FondoCajaInicio + cajaInfo.TotalCaja).ToString("c"), recuento.ToString("c")),
                        "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                // result stays Yes when the count matches, so a balanced till closes without a
                // second question.
                if (result == MessageBoxResult.Yes) {
                    // The close uses CajaManager.Current.Key and the logged-in employee. The
                    // drawer opening is then recorded at the current time with type RecuentoFinal.
                    Service.Venta.CerrarCaja(CajaManager.Current.Key, empleado, _cajaCierre.Value, _cajaActual.Value);
                    var apertura = new AperturaCajonHistoricoRow {
                        FechaHora = DateTime.Now,
                        EmpleadoID = empleado.EmpleadoID,
                        AperturaCajonTipoID = (int)TipoAperturaCajon.RecuentoFinal
                    };
                    Service.Venta.AnotaAperturaCajon(apertura);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null printer type shows the select-printer message and prints nothing. Otherwise the
        /// current till's most recent history record is wrapped in a CajaHistoricoItem and printed
        /// as a ticket with the comment.
        /// </summary>
        private void ImprimirCierre(string tipoImpresora, string comment) {
            if (tipoImpresora != null) {
                var print = new PrintInformeCaja(tipoImpresora);
                _cajaHistItem = new CajaHistoricoItem(Service.Venta.GetUltimoCajaHistorico(CajaManager.Current.Key).CajaHistoricoID);
                print.Ticket(_cajaHistItem, comment);
            } else {
                MessageBoxPridaBex.Show(TextResources.SelectPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        #endregion

        #region Commands

        public ICommand DoCloseCommand {
            get {
                if (_doCloseCommand == null)
                    _doCloseCommand = new DelegateCommand(DoCloseCommandExecute);
                return _doCloseCommand;
            }
        }
        /// <summary>
        /// The user must first answer Yes to the close question. The dialog is flagged to close
        /// only when DoClose succeeds.
        /// </summary>
        private void DoCloseCommandExecute() {
            if (MessageBoxPridaBex.Show(TextResources.QuestionCerrarCajaImprimir, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != MessageBoxResult.Yes)
                return;
            if (DoClose()) {
                IsDialogClose = true;
            }
        }

        public ICommand PrintCloseTicketCommand {
            get {
                if (_printCloseTicketCommand == null)
                    _printCloseTicketCommand = new DelegateCommand(PrintCloseTicketCommandExecute);
                return _printCloseTicketCommand;
            }
        }
        /// <summary>
        /// Closing happens before the comment dialog, so a failed or declined close prints nothing.
        /// The comment stays empty unless the dialog returns true.
        /// </summary>
        private void PrintCloseTicketCommandExecute() {
            if (!DoClose())
                return;
            var comment = string.Empty;
            DialogTicketComment dialog = new DialogTicketComment();
            var result = dialog.ShowDialog();

            if ((result) == true) {
                comment = dialog.ResponseText;
            }
            ImprimirCierre("Impresora Ticket", comment);
            IsDialogClose = true;
        }

        public ICommand PrintCloseGeneralCommand {
            get {
                if (_printCloseGeneralCommand == null)
                    _printCloseGeneralCommand = new DelegateCommand(PrintCloseGeneralCommandExecute);
                return _printCloseGeneralCommand;
            }
        }
        /// <summary>
        /// Same flow as the ticket command, but it prints to the general printer type.
        /// </summary>
        private void PrintCloseGeneralCommandExecute() {
            if (!DoClose()) return;
            var comment = string.Empty;
            DialogTicketComment dialog = new DialogTicketComment();
            var result = dialog.ShowDialog();

            if ((result) == true) {
                comment = dialog.ResponseText;
            }
            ImprimirCierre("Impresora General", comment);
            IsDialogClose = true;
        }
        #endregion
    }
}
