/*
 * Decides which entry buttons the start screen shows and whether an authentication error banner
 * appears. The three visibility properties are computed on each read from the current account's
 * person and device and from the init configuration's legacy-license flag and database device id.
 * The only state kept here is a flag that forces the activation button on. InitializeAsync reads
 * an optional AuthExceptionsResolve passed as navigation data and sets the banner text and that
 * flag. It then raises change notifications for the banner and all three button properties so that
 * bindings read them again.
 */
using Pridabex.Services.Client.Model;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.ViewModel.SignUp;
using System;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pridabex.Services.Client.ViewModel
{
    internal class InitViewModel : ViewModelBase
    {
        private readonly ICurrentAccountService _currentAccountService;
        private readonly IInitConfigurationService _initService;
        
        private ICommand _gotoSignUpCommand;
        private ICommand _gotoLogInCommand;
        private ICommand _gotoInfoCommand;        
        private ICommand _deviceRegisterCommand;

        private HomeStates _homeState;

        /// <summary>
        /// Set only by a DeviceTokenInvalid navigation result; nothing in this class clears it, so
        /// once true the activation button stays visible for the life of this instance.
        /// </summary>
        private bool _forceActivationButton;

        public InitViewModel(ICurrentAccountService currentAccountService, IInitConfigurationService initService)
        {
            _currentAccountService = currentAccountService;
            _initService = initService;
            _forceActivationButton = false;
        }

        public HomeStates HomeStates
        {
            get => _homeState;
            private set => Set(ref _homeState, value);
        }
        public bool IsLogInButtonVisible
        {
            get
            {
                // A signed-in person hides the button. With a legacy license the button shows only
                // when the device id differs from the database device id, and a null device also
                // counts as differing. With a legacy license and matching ids it is hidden, and
                // without a legacy license it is shown.
                if (_currentAccountService.Person != null) return false;

                if (_initService.HasLegacyLicense)
                    if (_currentAccountService.Device?.DeviceId != _initService.DatabaseDeviceID)
                        return true;

                if (_initService.HasLegacyLicense)
                    return false;

                return true;
            }
        }
        public bool IsSignUpButtonVisible
        {
            get
            {
                // Visible only while no device is known: for any non-null device the second
                // condition holds through its right-hand operand, so the result is false whatever
                // the device id is.
                if (_currentAccountService.Device == null)
                    return true;

                if (_currentAccountService.Device?.DeviceId != _initService.DatabaseDeviceID || _currentAccountService.Device != null)
                    return false;

                return true;
            }
        }
        public bool IsActivationButtonVisible
        {
            get
            {
                if (_forceActivationButton) return true;
                if (_currentAccountService.Device == null) return true;
                return false;
            }
        }

        public string AuthExceptionMessage { get; private set; }

        #region Login Actions
        /// <summary>
        /// Each command is built on first read and cached in its field, so later reads return the
        /// same instance.
        /// </summary>
        public ICommand GotoLogInCommand => _gotoLogInCommand ?? (_gotoLogInCommand = new RelayCommand(OnLogInCommand, OnLogInCommandCanExecute));
        #endregion

        #region SignUp Actions
        public ICommand GotoSignUpCommand => _gotoSignUpCommand ?? (_gotoSignUpCommand = new RelayCommand(OnSignUpCommand, OnSignUpCommandCanExecute));
        #endregion

        #region DeviceRegister Actions
        public ICommand DeviceRegisterCommand => _deviceRegisterCommand ?? (_deviceRegisterCommand = new RelayCommand(OnDeviceRegisterCommand));
        #endregion

        public ICommand GotoInfoCommand => _gotoInfoCommand ?? (_gotoInfoCommand = new RelayCommand(OnGotoInfoCommandExecuted));

        private void OnGotoInfoCommandExecuted()
        {
            NavigationService.NavigateToAsync<InfoViewModel>();
        }

        #region Login

        private void OnLogInCommand(){ NavigationService.NavigateToAsync<LoginViewModel>(); }

        private bool OnLogInCommandCanExecute() => true;

        #endregion

        #region SignUp

        private async void OnSignUpCommand() => await NavigationService.NavigateToAsync<SignUpViewModel>();

        private bool OnSignUpCommandCanExecute() => true;
        #endregion

        #region DeviceRegister
        private async void OnDeviceRegisterCommand() => await NavigationService.NavigateToAsync<DeviceRegisterViewModel>();

        #endregion

        public bool IsBannerErrorVisible { get; private set;}

        public override async Task InitializeAsync(object navigationData)
        {   
            // The rest runs only when CheckNavigateTo returns false; otherwise the method does
            // nothing more, including the base initialization.
            if (!await CheckNavigateTo(navigationData))
            {
                // The banner is reset first so that a navigation without an AuthExceptionsResolve
                // clears a banner left from an earlier call.
                IsBannerErrorVisible = false;

                if (navigationData is AuthExceptionsResolve resolve)
                {
                    switch (resolve.AuthException)
                    {
                        case AuthException.MismatchingDevice:
                            AuthExceptionMessage =
                                Resources.Resources.INIT_AUTHEXCEPTION_MismatchinDeviceMessage;
                            break;
                        case AuthException.UserTokenInvalid:
                            AuthExceptionMessage = Resources.Resources.INIT_AUTHEXCEPTION_UserTokenInvalid;
                            break;
                        case AuthException.DeviceTokenInvalid:
                            AuthExceptionMessage = Resources.Resources.INIT_AUTHEXCEPTION_DeviceTokenInvalid;
                            _forceActivationButton = true;
                            break;
                    }

                    // The banner is shown for any AuthExceptionsResolve, even one whose value
                    // matches none of the three cases; in that case the previous message is kept.
                    IsBannerErrorVisible = true;
                }

                // AuthExceptionMessage and IsBannerErrorVisible are auto-properties that raise
                // nothing themselves, so their notifications are sent here once both are set.
                RaisePropertyChanged(() => AuthExceptionMessage);
                RaisePropertyChanged(() => IsBannerErrorVisible);

                CheckServices();

                await base.InitializeAsync(navigationData);                
            }
        }        

        private void CheckServices()
        {
            RaisePropertyChanged(() => IsLogInButtonVisible);
            RaisePropertyChanged(() => IsSignUpButtonVisible);
            RaisePropertyChanged(() => IsActivationButtonVisible);
        }        
    }
}
