/*
 * Shows the user code for device registration and a countdown until the code expires, and opens
 * the dashboard once registration completes. InitializeAsync starts InitProcess without waiting
 * for it. The device-account service calls OnUserCodeAdquired to supply the code and its lifetime.
 * Reading Timer starts a one-second DispatcherTimer that counts the time down. Failures switch the
 * view to an error state, with a retry option for most errors. Cancelling asks for confirmation
 * unless registration has already succeeded.
 */
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.Service.Abstract;
using System.Windows.Input;
using System.Windows.Threading;
using System;
using GalaSoft.MvvmLight.Command;
using Pridabex.Services.Client.Exceptions;
using MahApps.Metro.Controls.Dialogs;
using Pridabex.Services.Client.Service.Exceptions;
using System.Threading.Tasks;
using Pridabex.Services.Client.Resources;
using Pridabex.API.Common.Organization.Services;
using Pridabex.API.Common.Account.Services;
using System.Windows;
using Pridabex.API.Common.Organization.PDO;

namespace Pridabex.Services.Client.ViewModel
{
    internal class DeviceRegisterViewModel : CancellableViewModel, ITitle
    {
        private readonly IDeviceAccountService _devService;
        private readonly ICurrentAccountService _currentaccService;

        #region properties

        private string _userCode;

        public string UserCode
        {
            get => _userCode;
            private set => Set(nameof(UserCode), ref _userCode, value);
        }

        private DeviceRegisterState _deviceRegisterState;

        public DeviceRegisterState DeviceRegisterState
        {
            get => _deviceRegisterState;
            private set => Set(nameof(DeviceRegisterState), ref _deviceRegisterState, value);
        }

        public string Title => Resources.Resources.DEVICEREGISTER_Title;

        private DispatcherTimer _timer;
        private TimeSpan _TotalTime;

        /// <summary>
        /// The first read, usually by the binding, creates and starts the timer. After the
        /// countdown stops, the next read starts a new one. The default TimeSpan format gives text
        /// such as 00:14:59.
        /// </summary>
        public string Timer
        {
            get
            {
                CheckTimer();
                return $"{_TotalTime}";
            }
        }

        private bool _showRetryButton;

        public bool ShowRetryButton
        {
            get => _showRetryButton;
            private set => Set(nameof(ShowRetryButton), ref _showRetryButton, value);
        }

        private string _messageError;

        public string IconError
        {
            get => _iconError;
            private set
            {
                _iconError = value;
                RaisePropertyChanged(nameof(IconError));
            }
        }

        public string MessageError
        {
            get => _messageError;
            private set
            {
                _messageError = value;
                RaisePropertyChanged(nameof(MessageError));
            }
        }

        private ICommand _retryCommand;
        /// <summary>
        /// Set only after a successful, uncancelled registration; QueryToCancel uses it to skip the
        /// confirmation.
        /// </summary>
        private bool _registered;
        private string _iconError;

        public ICommand RetryCommand => _retryCommand ?? (_retryCommand = new RelayCommand(OnRetryCommandExecuted));

        private async void OnRetryCommandExecuted()
        {
            await InitProcess();
        }

        private ICommand _cancelCommand;

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(OnCancelCommandExecute));

        private void OnCancelCommandExecute()
        {
            this.Cancel();
        }

        private ICommand _copyUserCodeCommand;

        public ICommand CopyUserCodeCommand => _copyUserCodeCommand ?? (_copyUserCodeCommand = new RelayCommand(OnCopyUserCodeCommandExecute));

        private void OnCopyUserCodeCommandExecute()
        {
            // Blank codes are not copied, so the clipboard keeps its previous content.
            if (!String.IsNullOrWhiteSpace(UserCode))
            {
                Clipboard.SetText(UserCode);
            }
        }

        #endregion properties

        public DeviceRegisterViewModel(IDeviceAccountService devService, ICurrentAccountService currentAccService)
        {
            _devService = devService;
            _currentaccService = currentAccService;
            DeviceRegisterState = DeviceRegisterState.RequestingActivationCode;
            _registered = false;
            // Written to the field directly, so no change notification is raised during
            // construction.
            _showRetryButton = true;
        }

        private void CheckTimer()
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Tick += Timer_Tick;
                _timer.Interval = TimeSpan.FromSeconds(1);
                _timer.Start();
            }
        }

        /// <summary>
        /// Subtracts one second per tick and notifies Timer. Starting at 00:00:03, three ticks
        /// reach zero, and the fourth tick stops, unhooks and drops the timer.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_TotalTime.Equals(TimeSpan.Zero))
            {
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
                _timer = null;
                return;
            }
            _TotalTime = _TotalTime.Add(TimeSpan.FromSeconds(-1));
            RaisePropertyChanged(nameof(Timer));
        }

        /// <summary>
        /// Once registered, cancelling needs no confirmation. Otherwise it proceeds only when the
        /// user answers Affirmative.
        /// </summary>
        public override async Task<bool> QueryToCancel()
        {
            if (_registered)
            {
                return true;
            }
            
            var msnResult = await DialogService.ShowMessageAsync(Title, Resources.Resources.DEVICEREGISTER_CancelProcess_Message, MessageDialogStyle.AffirmativeAndNegative);
            if (msnResult == MessageDialogResult.Affirmative)
            {
                return true;
            }
            return false;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            #pragma warning disable CS4014
            // InitProcess is started without being awaited, so InitializeAsync finishes while
            // registration is still running. CS4014 is suppressed for that un-awaited task.
            Task.Factory.StartNew(InitProcess);
            #pragma warning restore CS4014

            await base.InitializeAsync(navigationData);
        }

        /// <summary>
        /// Resets the state to RequestingActivationCode on every run, including retries, and passes
        /// false to the registration request. _registered is set before navigating, so any later
        /// QueryToCancel returns true without a dialog.
        /// </summary>
        private async Task InitProcess()
        {
            DeviceRegisterState = DeviceRegisterState.RequestingActivationCode;
            IsBusy = true;
            try
            {
                await _devService.InitRegisterRequestAsync(OnUserCodeAdquired, false, CancellationToken);

                if (!IsCanceled)
                {
                    _registered = true;
                    await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
                }
            }
            catch (NetworkException)
            {
                DeviceRegisterState = DeviceRegisterState.ShowErrorMessage;
                IconError = "../Resources/Img/ic_noServer.png";
                MessageError = Resources.Resources.EXCEPTION_Network_Message;
                ShowRetryButton = true;
            }
            catch(LegacyLicenseMismatchingException)
            {
                DeviceRegisterState = DeviceRegisterState.ShowErrorMessage;
                IconError = "../Resources/Img/ic_Support_Green.png";
                MessageError = Resources.Resources.EXCEPTION_LegacyLicenseMismatching_Message;
                ShowRetryButton = false;
            }
            catch(Exception ex)
            {
                LoggerService.Error(ex, TechnicalResources.DeviceRegisterViewModel_InitProcess);
                DeviceRegisterState = DeviceRegisterState.ShowErrorMessage;
                IconError = "../Resources/Img/ic_noServer.png";
                MessageError = Resources.Resources.EXCEPTION_General_Message;
                ShowRetryButton = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Stores the code and the remaining time, then notifies Timer so the binding reads it and
        /// the countdown starts. An empty code keeps the requesting state; any other code switches
        /// to waiting for activation. It completes synchronously.
        /// </summary>
        private Task OnUserCodeAdquired(string usercode, TimeSpan expireIn)
        {
            UserCode = usercode;
            _TotalTime = expireIn;
            RaisePropertyChanged(nameof(Timer));
            if (String.IsNullOrEmpty(UserCode))
            {
                DeviceRegisterState = DeviceRegisterState.RequestingActivationCode;
            }
            else
            {
                DeviceRegisterState = DeviceRegisterState.WatingForActivation;
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Stops and unhooks the countdown timer before base cleanup, so ticks stop after the view
        /// model is discarded.
        /// </summary>
        public override void Cleanup()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
                _timer = null;
            }
            base.Cleanup();
        }
    }
}
