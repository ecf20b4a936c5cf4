/*
 * Shows a client's points balance and recent points movements, and lets a user whose profile is
 * Gerente reset the balance to zero. CheckResult loads the balance and movements on a thread pool
 * thread, updates the fields and raises change notifications. It runs from the constructor and
 * again after a reset. The reset command asks for confirmation, calls the reset service, then
 * reloads through CheckResult.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Pridabex.Windows.ViewModel
{
    internal class HistorialMovsPuntosViewModel : ViewModelBase
    {
        private List<ClientePuntosHistory> _clientePuntos;
        private CollectionView _clientePuntosView;
        /// <summary>
        /// Null until the first load finishes, which makes Puntos return an empty string.
        /// </summary>
        private double? _puntos;
        private readonly Guid _clienteID;
        /// <summary>
        /// Cached result of the same rule as PuntosResetCanExecuteHandler, recomputed on each load
        /// and exposed to the view as a Visibility.
        /// </summary>
        private bool _puntosResetCanExecute;
        private ICommand _puntosReset;
        private ICommand _puntosModificar;

        public CollectionView HistorialMovsPuntosView
        {
            get
            {
                if (_clientePuntosView == null)
                {
                    _clientePuntosView = (CollectionView)CollectionViewSource.GetDefaultView(_clientePuntos);
                }

                return _clientePuntosView;
            }
        }

        public string Puntos
        {
            get
            {
                if (!_puntos.HasValue)
                {
                    return string.Empty;
                }

                return _puntos.ToString();
            }
        }

        public Visibility PuntosResetCanExecute
        {
            get
            {
                if (_puntosResetCanExecute)
                {
                    return Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed, so the reset control keeps its layout space
                    // while it is not shown.
                    return Visibility.Hidden;
                }
            }
        }

        public void CheckResult(Guid guidID)
        {
            // Cleared and announced before the work is queued, so the control is hidden while the
            // worker runs.
            _puntosResetCanExecute = false;
            OnPropertyChanged("PuntosResetCanExecute");

            ThreadPool.QueueUserWorkItem((o) =>
            {
              try
              {
                var clienteKey = new ClienteRowKey
                {
                    ClienteID = guidID
                };

                // The balance, the flag and the list are assigned only after both service calls
                // have returned.
                var clientLastPuntos = Service.Centro.GetLastClientePuntos(clienteKey, 50);

                Cliente cliente = Service.Venta.GetCliente(clienteKey);

                _puntos = cliente.Puntos;
                // Reset is offered only for a nonzero balance and a current security profile of
                // Gerente.
                _puntosResetCanExecute = (_puntos != 0 &&
                    (Security.Current != null && Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente));

                // The first load hands the list to the view. Later loads refill the same list in
                // place, so the existing view keeps its source. The refill and its Refresh are
                // dispatched because this runs off the UI thread.
                if (_clientePuntos == null)
                {
                    _clientePuntos = clientLastPuntos;
                    // Notifying the view property makes bindings read it again, and that read
                    // creates the cached view over this list.
                    OnPropertyChanged("HistorialMovsPuntosView");
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        _clientePuntos.Clear();
                        _clientePuntos.AddRange(clientLastPuntos);
                        if (_clientePuntosView != null)
                        {
                            _clientePuntosView.Refresh();
                        }
                    }));
                }           
                
                OnPropertyChanged("Puntos");
                OnPropertyChanged("PuntosResetCanExecute");
              }
              catch (Exception)
              {
                  // A failed load keeps the previous data and leaves reset hidden.
              }
            });
        }

        public HistorialMovsPuntosViewModel(Guid clienteID)
        {
            _clienteID = clienteID;
            CheckResult(_clienteID);
        }

        #region commands

        public ICommand PuntosReset
        {
            // Pairs the reset handler with PuntosResetCanExecuteHandler as the second
            // DelegateCommand argument.
            get { return _puntosReset ?? (_puntosReset = new DelegateCommand(PuntosResetCommandHandler, PuntosResetCanExecuteHandler)); }
        }

        private bool PuntosResetCanExecuteHandler(object arg)
        {
            // Same rule as in CheckResult, evaluated against the current _puntos each time it is
            // called.
            return (_puntos != 0 &&
                (Security.Current != null && Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente));
        }

        private void PuntosResetCommandHandler(object obj)
        {
            var messageBoxResult = MessageBoxPridaBex.Show("Si continúa se pondrán a cero los puntos del cliente. ¿Está seguro de querer continuar?",
                                                                "Pridabex",
                                                                System.Windows.Forms.MessageBoxButtons.YesNo,
                                                                System.Windows.Forms.MessageBoxIcon.Warning);

            // Only Yes goes ahead; any other answer leaves the balance untouched.
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                var clienteKey = new ClienteRowKey
                {
                    ClienteID = _clienteID
                };
                Service.Venta.ResetClientePuntos(clienteKey);
                // CheckResult returns as soon as the reload is queued, so the confirmation below
                // can appear before the refreshed balance arrives.
                CheckResult(_clienteID);
                MessageBoxPridaBex.Show("Puntos restablecidos.",
                    "Pridabex",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
            }
        }

        public ICommand PuntosModificar
        {
            get { return _puntosModificar ?? (_puntosModificar = new DelegateCommand(PuntosModificarCommandHandler, PuntosModificarCanExecuteHandler)); }
        }

        private bool PuntosModificarCanExecuteHandler(object arg)
        {
            return true;
        }

        private void PuntosModificarCommandHandler(object obj)
        {
        }
        #endregion commands
    }
}
