/*
 * Starts the customer points expiry update in the background as soon as the view model is built.
 * It turns the worker's progress and completion events into bindable status text, a percentage and
 * a visibility value. The handlers are attached before BeginUpdatePoints is called, so early
 * reports are not lost. CanClose reads the worker's IsBusy state to decide whether the window may
 * close, and FinishCommand closes it through IsDialogClose.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using ixsaNex.Pridabex.Biz;
using Pridabex.Windows.Source;
using System.Windows.Forms;
using System.Windows;

namespace Pridabex.Windows.ViewModel
{
    public class ActualizarCaducidadPuntosClientesViewModel : ViewModelBase
    {
        private bool? _blnIsDialogClose;
        private CaducarPuntosClientes _updatePoints;
        private string _infoProgress;
        private string _infoPercentage;
        private int _cantProgress;
        private bool _recalcularPuntosCaducados;
        /// <summary>
        /// Construction starts the work at once. soloSiNoActualizadoHoy is passed straight to the
        /// worker, and recalcularPuntosCaducados is also kept so CanClose can forbid cancelling a
        /// recalculation.
        /// </summary>
        public ActualizarCaducidadPuntosClientesViewModel(bool soloSiNoActualizadoHoy, bool recalcularPuntosCaducados)
        {
            _recalcularPuntosCaducados = recalcularPuntosCaducados;
            _infoProgress = "0 % Completado";
            _cantProgress = 0;
            _updatePoints = new CaducarPuntosClientes(soloSiNoActualizadoHoy, recalcularPuntosCaducados);
            // Subscribing before BeginUpdatePoints matters. If the handlers were attached
            // afterwards, progress or completion raised at the start would have no listener.
            _updatePoints.ProgressChanged += UpdatePointsProgressChanged;
            _updatePoints.Completed += UpdatePointsCompleted;
            _updatePoints.BeginUpdatePoints();
        }
        public bool? IsDialogClose
        {
            get { return _blnIsDialogClose; }
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public string InfoProgress
        {
            get { return _infoProgress; }
            set
            {
                // The equality guard skips PropertyChanged when the text is unchanged, which
                // avoids redundant view updates on repeated progress reports.
                if (_infoProgress == value)
                    return;
                _infoProgress = value;
                OnPropertyChanged("InfoProgress");
            }
        }

        public string InfoPercentage
        {
            get { return _infoPercentage; }
            set
            {
                if (_infoPercentage == value)
                    return;
                _infoPercentage = value;
                OnPropertyChanged("InfoPercentage");
            }
        }

        public int CantProgress
        {
            get { return _cantProgress; }
            set
            {
                if (_cantProgress == value)
                    return;
                _cantProgress = value;
                OnPropertyChanged("CantProgress");
            }
        }

        /// <summary>
        /// Returns Collapsed while the worker is busy and Visible once it stops. It has no setter,
        /// so CanClose and UpdatePointsCompleted raise its notification by hand.
        /// </summary>
        public Visibility IsWorking
        {
            get
            {
                return _updatePoints.IsBusy ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        // Call this method from the closing event or whenever it is better to check.
        public bool CanClose()
        {
            // Closing is allowed when idle. While busy, a recalculation can never be cancelled.
            // Otherwise the user confirms: OK stops the worker and returns true, and Cancel keeps
            // the window open.
            bool res= true;

            if (_updatePoints.IsBusy)
            {
                if (_recalcularPuntosCaducados)
                {
                    MessageBoxPridaBex.Show("Esta ventana no puede cerrarse mientras se recalculan los puntos caducados de los clientes.",
                        "Pridabex", MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    res = false;
                }
                else if (MessageBoxPridaBex.Show("Está seguro de que desea cancelar esta operación?",
                                      "Pridabex", MessageBoxButtons.OKCancel,
                                      MessageBoxIcon.Exclamation) ==
                                     System.Windows.MessageBoxResult.OK)
                {
                    // Only requests the stop and returns true straight away. The Completed handler
                    // later reports the cancellation.
                    _updatePoints.Stop();
                }
                else
                {
                    res = false;
                }
            }

            this.OnPropertyChanged("IsWorking");

            return res;
        }

        private void UpdatePointsProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The status line comes from UserState, and both the bar value and the label come from
            // ProgressPercentage. For example, 40 gives CantProgress 40 and "40 % Completado".
            InfoProgress = e.UserState.ToString();
            CantProgress = e.ProgressPercentage;
            InfoPercentage = e.ProgressPercentage + " % Completado";
        }

        private void UpdatePointsCompleted(object sender, EventArgs e)
        {
            // On cancel the message is appended to the last progress text, so the user still sees
            // where it stopped. On success the text is replaced.
            if (_updatePoints.IsCanceled)
                InfoProgress += "Proceso Cancelado por el usuario";
            else
                InfoProgress = "Proceso finalizado con éxito";

            this.OnPropertyChanged("IsWorking");
        }

        private ICommand _finishCommand;
        public ICommand FinishCommand
        {
            get
            {
                if (this._finishCommand == null)
                {
                    this._finishCommand = new DelegateCommand(this.FinishCommandCommandExecute);
                }
                return this._finishCommand;
            }
        }
        private void FinishCommandCommandExecute()
        {
            IsDialogClose = true;
        }
    }
}
