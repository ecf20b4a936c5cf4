/*
 * Shows the dashboard of the signed-in account: the remaining SMS balance, whether a license is
 * available, and the current person and company. It also offers commands that navigate to login,
 * store, device activation, purchase history and profile. InitializeAsync runs
 * RefreshServicesAsync, which first calls CheckServices to set DashBoardLogState and switch both
 * services to person or device mode, then queries them and starts a one-minute timer. After that
 * the timer refreshes only the SMS balance until Cleanup stops it.
 */
using GalaSoft.MvvmLight.Command;
using Pridabex.API.Common.Marketing.Services;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ConnectedService.Extensions;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Model;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.ViewModel.Store;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
namespace Pridabex.Services.Client.ViewModel
{
    internal class DashBoardViewModel : ViewModelBase, ITitle
    {
        private readonly ICurrentAccountService _currentAccountService;
        private readonly ISms _smsService;
        private readonly ILicense _licenseService;

        /// <summary>
        /// Each command is created on first read of its property and reused after that.
        /// </summary>
        private ICommand _goToLogInCommand;
        private ICommand _goToStoreCommand;
        private ICommand _goToActivateDeviceCommand;
        private ICommand _goToPurchasedHistoryCommand;
        private ICommand _bannerLicenseCommand;
        private ICommand _goToProfileUserCommand;
        /// <summary>
        /// Written only by CheckServices, and read by OnBannerLicenseCommandExecute to pick where
        /// the banner leads.
        /// </summary>
        private DashBoardLogStates _dashBoardLogSate;
        /// <summary>
        /// Stays null until the first refresh that succeeds, and is reset to null by Cleanup.
        /// </summary>
        private DispatcherTimer _timer;
        private decimal _smsCount;
        private bool _hasAvailableLicense;

        public DashBoardViewModel(ICurrentAccountService currentAccountService,
                                  ISms smsService,
                                  ILicense licenseServie) : base()
        {
            _currentAccountService = currentAccountService;
            _smsService = smsService;
            _licenseService = licenseServie;
            // The dashboard shows zero until the first balance query returns.
            _smsCount = 0;
        }

        #region Properties
        /// <summary>
        /// Gets the Account State 
        /// </summary>
        public DashBoardLogStates DashBoardLogState
        {
            get { return _dashBoardLogSate; }
            private set { Set(() => DashBoardLogState, ref _dashBoardLogSate, value); }
        }
        /// <summary>
        /// Gets the current person when an account is connected
        /// </summary>
        public PersonAccount CurrentPerson => _currentAccountService.Person;
        /// <summary>
        /// Gets the current company when an account is connected
        /// </summary>
        public Company CurrentCompany => _currentAccountService.Company;
        /// <summary>
        /// Gets the current number of remaining sms
        /// </summary>
        public decimal SmsCount
        {
            get { return _smsCount; }
            private set { Set(() => SmsCount, ref _smsCount, value); }
        }
        #endregion Properties

        /// <summary>
        /// Gets the Title of this ViewModel
        /// </summary>
        public string Title => Resources.Resources.DASH_Title;

        /// <summary>
        /// Gets whether there are available licenses
        /// </summary>
        public bool HasAvailableLicense
        {
            get { return _hasAvailableLicense; }
            private set { Set(() => HasAvailableLicense, ref _hasAvailableLicense, value); }
        }
        /// <summary>
        /// Gets the command.
        /// </summary>
        public ICommand GoToLogInCommand => _goToLogInCommand ?? (_goToLogInCommand = new RelayCommand(OnGoToLogInCommandExecute));

        /// <summary>
        /// Gets the command.
        /// </summary>
        public ICommand GoToStoreCommand => _goToStoreCommand ?? (_goToStoreCommand = new RelayCommand(OnGoToStoreCommandExecute));

        /// <summary>
        /// Gets the command.
        /// </summary>
        public ICommand GoToActivateDeviceCommand => _goToActivateDeviceCommand ?? (_goToActivateDeviceCommand = new RelayCommand(OnGoToActivateDeviceCommandExecute));

        /// <summary>
        /// Gets the command.
        /// </summary>
        public ICommand GoToPurchasedHistoryCommand => _goToPurchasedHistoryCommand ?? (_goToPurchasedHistoryCommand = new RelayCommand(OnGoToPurchasedHistoryCommandExecute));

        /// <summary>
        /// Gets the BannerLicenseCommand.
        /// </summary>
        public ICommand BannerLicenseCommand => _bannerLicenseCommand ?? (_bannerLicenseCommand = new RelayCommand(OnBannerLicenseCommandExecute));

        /// <summary>
        /// Gets the command.
        /// </summary>
        public ICommand GoToToProfileUserCommand => _goToProfileUserCommand ?? (_goToProfileUserCommand = new RelayCommand(GoToToProfileUserCommandExecuted));
        /// <summary>
        /// Navigates to the profile screen without checking DashBoardLogState.
        /// </summary>
        private async void GoToToProfileUserCommandExecuted() => await NavigationService.NavigateToAsync<ProfileUserViewModel>();
        #region Private methods
        private async void OnBannerLicenseCommandExecute()
        {
            // A person session, alone or alongside a device, goes to device activation. A
            // device-only session goes to login. Any other state does nothing.
            switch (DashBoardLogState)
            {
                case DashBoardLogStates.PersonLogged:
                case DashBoardLogStates.BothLogged:
                    await NavigationService.NavigateToAsync<DeviceActivateViewModel>();
                    break;
                case DashBoardLogStates.DeviceLogged:
                    await NavigationService.NavigateToAsync<LoginViewModel>();
                    break;
                default:
                    break;
            }
        }

        private async void OnGoToLogInCommandExecute()
        {
            await NavigationService.NavigateToAsync<LoginViewModel>();
        }

        private async void OnGoToStoreCommandExecute()
        {
            await NavigationService.NavigateToAsync<StoreViewModel>();
        }

        private async void OnGoToActivateDeviceCommandExecute()
        {
            await NavigationService.NavigateToAsync<DeviceActivateViewModel>();
        }

        private async void OnGoToPurchasedHistoryCommandExecute()
        {
            await NavigationService.NavigateToAsync<PurchasedHistoryViewModel>();
        }
        #endregion Private methods



        public override async Task InitializeAsync(object navigationData)
        {
            // When CheckNavigateTo returns true, the refresh runs on a background task that is not
            // awaited, with ShowUiUser false. Authentication failures then produce no navigation.
            // Otherwise the busy indicator is shown and the refresh is awaited with ShowUiUser
            // true.
            if (await CheckNavigateTo(navigationData))
            {
                Task.Run(async () => await RefreshServicesAsync(false));
            }
            else
            {
                IsBusy = true;
                //Refresh Services
                await RefreshServicesAsync(true);
            }
        }

        /// <summary>
        /// Order matters here. CheckServices switches the SMS and license services to person
        /// or device mode before they are queried. The timer is started only after both queries
        /// succeed, so a failed refresh leaves no periodic update until a later refresh succeeds.
        /// Network errors are ignored and the shown values keep their last state.
        /// </summary>
        private async Task RefreshServicesAsync(bool ShowUiUser)
        {
            try
            {
                CheckServices();

                //Check Sms count
                SmsCount = await _smsService.GetBalanceAsync();

                //Check Licenses
                HasAvailableLicense = await _licenseService.HasAvailableAsync();

                //Check Timer
                CheckTimer();

            }
            catch (ServiceAuthenticationException)
            {
                // An authentication failure redirects only on the awaited path. A person session
                // goes to login as the new root. A device-only session goes to the init screen
                // with DeviceTokenInvalid. On the background path the failure is swallowed.
                if (ShowUiUser)
                {
                    if(_currentAccountService.IsPerson)
                        await NavigationService.NavigateAsRootAsync<LoginViewModel>(true);
                    else
                        await NavigationService.NavigateAsRootAsync<InitViewModel>(new AuthExceptionsResolve(AuthException.DeviceTokenInvalid));
                }
            }
            catch (NetworkException)
            {
            }
            catch (Exception ex)
            {
                // Logged under InitializeAsync's name because that method is the only caller.
                LoggerService.Error(ex, $"DashBoardViewModel --> {nameof(InitializeAsync)}");
            }
            finally
            {
                // Runs on both paths, so IsBusy is cleared even when InitializeAsync never set it.
                IsBusy = false;
            }
        }

        /// <summary>
        /// When both a device and a person are present, the
        /// services query as the person and both CurrentPerson and CurrentCompany are raised. With
        /// neither present, the state and the service mode are left as they were.
        /// </summary>
        private void CheckServices()
        {
            // Each branch raises change notifications only for the account parts that are present.
            // The device-only branch raises CurrentCompany and the person-only branch raises
            // CurrentPerson.
            if (_currentAccountService.Device != null && _currentAccountService.Person != null)
            {
                DashBoardLogState = DashBoardLogStates.BothLogged;

                _smsService.AsPerson();
                _licenseService.AsPerson();

                RaisePropertyChanged(() => CurrentPerson);
                RaisePropertyChanged(() => CurrentCompany);
            }
            else if (_currentAccountService.Device != null)
            {
                DashBoardLogState = DashBoardLogStates.DeviceLogged;

                _smsService.AsDevice();
                _licenseService.AsDevice();

                RaisePropertyChanged(() => CurrentCompany);
            }
            else if (_currentAccountService.Person != null)
            {
                DashBoardLogState = DashBoardLogStates.PersonLogged;

                _smsService.AsPerson();
                _licenseService.AsPerson();

                RaisePropertyChanged(() => CurrentPerson);
            }
        }

        private void CheckTimer()
        {
            // The null check keeps repeated refreshes from creating and starting more than one
            // timer or attaching Tick more than once.
            if (_timer == null)
            {
                // Bound to the application dispatcher, so Tick runs on the UI thread, where
                // setting SmsCount updates bindings directly.
                _timer = new DispatcherTimer(DispatcherPriority.Normal, System.Windows.Application.Current.Dispatcher);
                _timer.Tick += Timer_Tick;
                _timer.Interval = TimeSpan.FromMinutes(1); //One minunte
                _timer.Start();
            }
        }

        /// <summary>
        /// Refreshes only the SMS balance and not the license flag. It keeps the service mode
        /// chosen by the last CheckServices call.
        /// </summary>
        private async void Timer_Tick(object sender, EventArgs e)
        {
            // Authentication and network failures leave SmsCount unchanged with no message. Any
            // other exception is logged, so the timer keeps ticking.
            try
            {
                SmsCount = await _smsService.GetBalanceAsync();
            }
            catch (ServiceAuthenticationException)
            {
            }
            catch (NetworkException)
            {

            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, $"DashBoardViewModel --> {nameof(Timer_Tick)}");
            }
        }

        #region Overrides
        public override void Cleanup()
        {
            // Stopping the timer and detaching Tick keeps the timer from querying the balance
            // after the view model is cleaned up. Setting it to null lets a later successful
            // refresh start a fresh timer through CheckTimer.
            if(_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
                _timer = null;
            }

            base.Cleanup();
        }
        #endregion Overrides
    }

}
