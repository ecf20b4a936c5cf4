/*
 * A two-step wizard window that sets every client's score from their sales over the past year.
 * Moving forward starts a BackgroundWorker, which saves each client it loads into _clientesBackup
 * and sums that client's sale amounts. It ranks the clients by total and writes a score from 10
 * down to 2 by rank, reporting progress as it goes. If the run is cancelled with Escape or fails,
 * RevertChanges writes the saved scores back from _clientesBackup. The worker fills
 * _clientesBackup, and RevertChanges reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using Pridabex.Windows.Localization;
using System.Windows.Forms;
using System.Windows.Input;
using System.Reactive.Linq;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source.Base;
using System.Threading;

namespace Pridabex.Windows{
    /// <summary>
    /// Wizard that recalculates the clients' scores from their sales
    /// </summary>
    public partial class ModificarPuntuacionClientes {

        #region Instance Variables
        readonly BackgroundWorker _bckwrkChangePuntuacion;
        private List<ClienteSearchResult> _clientesBackup;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ModificarPuntuacionClientes() {
            InitializeComponent();
            _clientesBackup = new List<ClienteSearchResult>();
            // Cancellation is enabled so that Escape can stop the run. Progress reporting is
            // enabled to drive the progress bar and percentage label.
            _bckwrkChangePuntuacion = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            _bckwrkChangePuntuacion.DoWork += BckwrkChangePuntuacionDoWork;
            _bckwrkChangePuntuacion.ProgressChanged += BckwrkChangePuntuacionoProgressChanged;
            _bckwrkChangePuntuacion.RunWorkerCompleted += BckwrkChangePuntuacionRunWorkerCompleted;
            PreviewKeyDown += CloseOnEscape;
            gPrimerPaso.Visibility = Visibility.Visible;
            gSegundoPaso.Visibility = Visibility.Collapsed;
            UpdateWizard(false);
        }

        /// <summary>
        /// Escape acts only while the worker is running. Any other case leaves the key unhandled.
        /// </summary>
        private void CloseOnEscape(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == Key.Escape && _bckwrkChangePuntuacion.IsBusy) {
                if (MessageBoxPridaBex.Show(TextResources.CancelarModificarPuntuacion, "Pridabex", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == MessageBoxResult.Yes) {
                    // CancelAsync only sets CancellationPending. The worker stops before its next
                    // client, and the scores are restored once it has stopped; if it ended while
                    // the question was shown, they are restored here.
                    _bckwrkChangePuntuacion.CancelAsync();
                    if (!_bckwrkChangePuntuacion.IsBusy)
                        RevertChanges();
                }
            } else e.Handled = false;
        }

        /// <summary>
        /// The method returns as soon as every update is queued. The catch sees only errors raised
        /// while queuing, because each update runs later on a thread-pool thread outside this try.
        /// </summary>
        private void RevertChanges() {
            try {
                foreach (var clientVenta in _clientesBackup) {
                    ThreadPool.QueueUserWorkItem(o => Service.Common.Update("Cliente", "puntuacion", clientVenta.Puntuacion, "ClienteID", clientVenta.ClienteID));
                }
            } catch (Exception ex) {
                MessageBoxPridaBex.Show(ex.Message, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BckwrkChangePuntuacionDoWork(object sender, DoWorkEventArgs e){
            // Every client in this result is added to _clientesBackup with its Puntuacion before
            // any score is written. Clients that Const.IsClienteVarios flags are saved but never
            // rescored.
            var clientes = Service.Venta.SearchCliente(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, null, 0, 0);
            var now = DateTime.Now;
            var oneYearAgo = now.AddYears(-1);
            var listVentas = new Dictionary<Guid, decimal>();

            foreach (var cliente in clientes) {
                _clientesBackup.Add(cliente);
                var key = new ClienteRowKey { ClienteID = cliente.ClienteID };
                if (!Const.IsClienteVarios(key.ClienteID)) {
                    var ventas = Service.VentaHistory.GetVentasClienteGeneral(key, oneYearAgo, now);
                    // Sales with no Importe are left out. A client with no sales totals 0 and
                    // still ranks last.
                    var totalVentas = ventas.Where(v => v.Importe.HasValue).Sum(v => v.Importe.Value);
                    // If the same ClienteID appears twice, Add throws. The worker then ends with
                    // an error, which triggers the revert.
                    listVentas.Add(cliente.ClienteID, totalVentas);
                }
            }
            var listOrdenada = listVentas.OrderByDescending(entry => entry.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
            listVentas.Clear();
            listVentas = null;
            // The keys come from the totals sorted highest first, and each key's list position is
            // its rank.
            var keys = new List<Guid>(listOrdenada.Keys);
            listOrdenada.Clear();
            // The clients are split into five bands. For example, with 12 clients division is 2:
            // ranks 0–1 score 10, 2–3 score 8, 4–5 score 6, and 6–7 score 4. From rank 8 on the
            // score stays at 2, because valueScore stops at 1. With fewer than 5 clients, division
            // is 1 and scores fall by 2 per rank.
            var division = Math.Max(1, keys.Count / 5);
            var valueScore = 5;
            var divisionmultiplicator = 1;
            var actualposition = 0;
            foreach (var key in keys) {
                // Cancellation is checked before each write. Clients already written keep their
                // new score until the completion handler reverts them.
                if (_bckwrkChangePuntuacion.CancellationPending) {
                    e.Cancel = true;
                    return;
                }
                //P1: 10 - P2: 8 - P3: 6 - P4: 4 - P5: 2
                if (actualposition == division * divisionmultiplicator && valueScore > 1) {
                    divisionmultiplicator++;
                    valueScore--;
                }
                Service.Common.Update("Cliente", "puntuacion", valueScore * 2, "clienteID", key);
                // Integer percentage of the clients done before this one. The last value reported
                // is below 100, for example 91 for 12 clients.
                _bckwrkChangePuntuacion.ReportProgress((actualposition * 100 / keys.Count));
                actualposition++;
            }
        }


        void BckwrkChangePuntuacionoProgressChanged(object sender, ProgressChangedEventArgs e){
            progress.Value = e.ProgressPercentage;
            lbPorcentaje.Content = e.ProgressPercentage + " %";
        }

        void BckwrkChangePuntuacionRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e){
            // After an error or a cancel, the finish step is not shown and Siguiente stays
            // disabled. A cancel or an error restores the scores saved before the worker wrote
            // any; an error is shown and the wizard closes.
            if (e.Cancelled || e.Error != null)
                RevertChanges();
            if (e.Error != null) {
                MessageBoxPridaBex.Show(e.Error.Message, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = false;
            }
            if (e.Error != null || e.Cancelled)
                return;
            // Success path. gSegundoPaso is still visible, so UpdateWizard(true) bolds the third
            // step label. btnAnterior becomes visible but stays disabled.
            btnAnterior.IsEnabled = false;
            btnSiguiente.IsEnabled = true;
            // Pressing Siguiente again goes to Forward. Since the first step is collapsed, Forward
            // closes the dialog with DialogResult false.
            btnSiguiente.Content = "Finalizar";
            progress.Visibility = Visibility.Collapsed;
            lbPorcentaje.Visibility = Visibility.Collapsed;
            lbInfoLoading.Content = TextResources.CambiosRealizados;
            imgFinish.Visibility = Visibility.Visible;
            UpdateWizard(true);
        }


        /// <summary>
        /// Update wizard dynamic text
        /// </summary>
        public void UpdateWizard(bool finnished) {
            // The bold label marks the current step. The third step has no panel of its own; it is
            // the second panel with finnished true.
            if (gPrimerPaso.Visibility == Visibility.Visible) {
                lbPrimerPaso.FontWeight = FontWeights.Bold;
                lbSegundoPaso.FontWeight = FontWeights.Normal;
                lbTercerPaso.FontWeight = FontWeights.Normal;
                btnAnterior.Visibility = Visibility.Collapsed;
            } else if (gSegundoPaso.Visibility == Visibility.Visible) {

                if (!finnished) {
                    lbSegundoPaso.FontWeight = FontWeights.Bold;
                    lbPrimerPaso.FontWeight = FontWeights.Normal;
                    lbTercerPaso.FontWeight = FontWeights.Normal;
                    btnAnterior.Visibility = Visibility.Collapsed;
                } else {
                    lbTercerPaso.FontWeight = FontWeights.Bold;
                    lbSegundoPaso.FontWeight = FontWeights.Normal;
                    lbPrimerPaso.FontWeight = FontWeights.Normal;
                    btnAnterior.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Handles the Forward event
        /// </summary>
        public void Forward() {
            // Only the first press starts the worker. Any later press, including Finalizar, closes
            // the window.
            if (gPrimerPaso.Visibility == Visibility.Visible) {
                gPrimerPaso.Visibility = Visibility.Collapsed;
                gSegundoPaso.Visibility = Visibility.Visible;
                btnSiguiente.IsEnabled = false;
                // CancelAsync does not stop a running worker at once. IsBusy stays true, so the
                // next line does not start a second run.
                if (_bckwrkChangePuntuacion.IsBusy) _bckwrkChangePuntuacion.CancelAsync();
                if (!_bckwrkChangePuntuacion.IsBusy) _bckwrkChangePuntuacion.RunWorkerAsync();
            } else DialogResult = false;
        }

        /// <summary>
        /// Handles the Backward event
        /// </summary>
        public void Backward() {
            // Both branches end with the first step shown and the second step collapsed.
            if (gPrimerPaso.Visibility == Visibility.Visible) {
                gPrimerPaso.Visibility = Visibility.Visible;
                gSegundoPaso.Visibility = Visibility.Collapsed;
            } else if (gSegundoPaso.Visibility == Visibility.Visible) {
                gPrimerPaso.Visibility = Visibility.Visible;
                gSegundoPaso.Visibility = Visibility.Collapsed;
            }
        }

        private void BtnAnteriorClick(object sender, RoutedEventArgs e) {
            Backward();
            UpdateWizard(false);
        }

        /// <summary>
        /// Forward has already switched panels, so UpdateWizard(false) bolds the label for the step
        /// now shown.
        /// </summary>
        private void BtnSiguienteClick(object sender, RoutedEventArgs e) {
            Forward();
            UpdateWizard(false);
        }
    }
}
