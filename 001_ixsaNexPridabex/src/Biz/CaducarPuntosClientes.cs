/*
 * Expires customers' loyalty points on a BackgroundWorker, one customer at a time, using the
 * validity period in months held in system parameter 73. BeginUpdatePoints creates and starts a
 * new worker, and Stop asks it to cancel, which takes effect before the next customer. Progress is
 * raised straight from the work loop, so ProgressChanged handlers run on the background thread.
 * Completed is raised from RunWorkerCompleted after IsCanceled has been set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    public class CaducarPuntosClientes
    {
        private BackgroundWorker _worker;
        private bool _isCanceled;

        private bool _soloSiNoActualizadoHoy;
        /// <summary>
        /// Both flags are passed through to SistemaService.CaducarPuntosByCliente.
        /// _recalcularPuntosCaducados also keeps the run going when the validity period is zero.
        /// </summary>
        private bool _recalcularPuntosCaducados;

        /// <summary>
        /// Cosntructor
        /// </summary>
        /// <param name="soloSiNoActualizadoHoy">Si es true solo se actua sobre el cliente si la fecha
        /// de actualizacion es diferente de la fecha actual</param>
        /// <param name="recalcularPuntosCaducados"></param>
        public CaducarPuntosClientes(bool soloSiNoActualizadoHoy, bool recalcularPuntosCaducados)
        {
            _soloSiNoActualizadoHoy = soloSiNoActualizadoHoy;
            _recalcularPuntosCaducados = recalcularPuntosCaducados;
        }

        /// <summary>
        /// Cosntructor
        /// </summary>
        public CaducarPuntosClientes()
            : this(false, false)
        {}

        /// <summary>
        /// Indica si se ha cancelado
        /// </summary>
        public bool IsCanceled { get { return _isCanceled; } }

        /// <summary>
        /// Indica si esta ocupado
        /// </summary>
        public bool IsBusy { get { return _worker != null && _worker.IsBusy; } }

        #region Custom Event

        /// <summary>
        /// Evento que notifica el progreso del proceso en background
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Evento que notifica que el proceso ha finalizado
        /// </summary>
        public event EventHandler Completed;
        #endregion Custom Event

        #region Public

        /// <summary>
        /// Inicia el proceso de caducación de puntos
        /// </summary>
        public void BeginUpdatePoints()
        {
            // Each call builds a new worker and replaces the field, so IsBusy and Stop refer to
            // the most recent run.
            _worker = new BackgroundWorker
                          {
                              WorkerReportsProgress = true,
                              WorkerSupportsCancellation = true
                          };

            _worker.ProgressChanged += WorkerProgressChanged;
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            _worker.DoWork += WorkerDoWork;

            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Cancela el proceso de caducación de puntos
        /// </summary>
        public void Stop()
        {
            // This only sets CancellationPending, so the customer being processed finishes first.
            if (_worker != null)
                _worker.CancelAsync();
        }

        #endregion Public

        #region Privates

        //Eventos
        private static void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {}

        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Set before Completed is raised so handlers can read IsCanceled.
            _isCanceled = e.Cancelled || e.Error != null;
            OnCompleted(EventArgs.Empty);
        }

        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var sS = new SistemaService();
            var worker = (BackgroundWorker)sender;
            
            //Obtiene los meses de validez de los puntos
            int meses;
            try
            {
                // A missing or non-numeric parameter gives zero months. Zero without recalculation
                // ends the work at once: no progress is reported, and Completed is still raised as
                // not cancelled.
                meses = Convert.ToInt32(sS.GetParametroSistema(73).Valor);
            }
            catch { meses = 0;}

            //no tiene caducidad
            if (meses == 0 && !_recalcularPuntosCaducados) return;

            //Obtiene el listado de clientes
            var allCustomers = new List<ClienteRow>();
            ClienteRowDAL.GetList(allCustomers);
            int i = 0;
            // After the loop, e.Cancel mirrors CancellationPending, so a Stop arriving after the
            // last customer still reports the run as cancelled.
            foreach (ClienteRow customer in allCustomers)
            {
                i++;
                //Se ha solicitado la cancelacion del proceso
                if (worker.CancellationPending)
                    break;
                // actualiza los puntos
                sS.CaducarPuntosByCliente(customer, meses, _soloSiNoActualizadoHoy, _recalcularPuntosCaducados);
                // i is counted before the cancellation check, and the division is integer. With
                // three customers, progress reads 33, 66, 100. The loop body only runs when the
                // list is non-empty, so Count is never zero here.
                OnProgressChanged(new ProgressChangedEventArgs((100 * i) / allCustomers.Count, ""));
            }

            //Determina si el proceso ha sido cancelado
            e.Cancel = worker.CancellationPending;
        }

        // Invoke the ProgressChanged event
        protected void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }

        protected void OnCompleted(EventArgs e)
        {
            if (Completed != null)
            {
                Completed(this, e);
            }
        }

        #endregion Privates
    }
}
