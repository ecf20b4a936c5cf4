/*
 * Handles the sign-in screen by collecting a user name and password as validatable values and
 * checking them against rules added in the constructor. It then calls the person account service
 * to log in. After a successful login it routes to sign-up when the current account's corporation
 * is empty, and otherwise to the dashboard as the new root. Failures are mapped by exception type
 * to error dialogs, with IsBusy covering the whole attempt. InitializeAsync only records whether
 * the screen was opened after an authentication failure.
 */
using GalaSoft.MvvmLight.Command;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.Service.Exceptions;
using Pridabex.Services.Client.ViewModel.Base;
using Pridabex.Services.Client.ViewModel.SignUp;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Pridabex.Services.Client.Validations;

namespace Pridabex.Services.Client.ViewModel
{
    internal class LoginViewModel : ViewModelBase , ITitle
    {
        #region Services
        private readonly IPersonAccountService _accountService;
        private readonly ICurrentAccountService _currentaccService;
        private readonly ICorporation _servCorporation;
        #endregion

        #region Attributes

        private bool _error;
        private bool _isAuthenticationException;
        private string _errorMessage;
        private string _user;

        private ICommand _loginCommand;
        private ICommand _recoverPasswordCommand;
        private ICommand _signUpCommand;
        #endregion

        #region Constructor
        public LoginViewModel(IPersonAccountService accountService, ICurrentAccountService currentAccService, ICorporation servCorporation)
        {
            _accountService = accountService;
            _currentaccService = currentAccService;
            _servCorporation = servCorporation;

            _error = false;
            _errorMessage = string.Empty;
            // Validation rules are attached by AddValidations at the end of the constructor, so
            // both objects must exist before that call runs.
            UserName = new ValidatableObject<string>();
            Password = new ValidatableObject<string>()
            {
                AutoValidate = true
            };
            _user = string.Empty;
            AddValidations();
        }
        #endregion

        #region Properties

        /// <summary>
        /// A plain field wrapper with no change notification; the login reads UserName, not this
        /// property.
        /// </summary>
        public string User
        {
            get => _user;
            set => _user = value;            
        }
        public ValidatableObject<string> UserName { get; }
        public ValidatableObject<string> Password { get; }
      
        /// <summary>
        /// Raises its own change notification, unlike the auto-properties here; only the general
        /// failure branch of a login sets it to true.
        /// </summary>
        public bool Error
        {
            get => _error;
            set
            {
                _error = value;
                RaisePropertyChanged(() => Error);
            }
        }
        #endregion

        #region Commands
        public ICommand LogInCommand => _loginCommand ?? (_loginCommand = new RelayCommand(LogInCommandExecute));
        public ICommand RecoverPasswordCommand => _recoverPasswordCommand ?? (_recoverPasswordCommand = new RelayCommand(RecoverCommandExecute));
        public ICommand SignUpCommand => _signUpCommand ?? ( _signUpCommand =  new RelayCommand(SingUpCommandExecute));
        #endregion

        public string Title => Resources.Resources.LOGIN_Title;

        private async void LogInCommandExecute()
        {            
            // Invalid input returns before IsBusy or Error is touched, so the previous Error value
            // stays in place.
            if (!Validate())
                return;

            Error = false;
            IsBusy = true;
            try
            {
                // The catch handlers sit in the inner try so that the outer finally clears IsBusy
                // even when a handler's own dialog call throws.
                try
                {
                    // PostLogin runs only if LoginAsync completes without throwing, so navigation
                    // never follows a failed login.
                    await _accountService.LoginAsync(UserName.Value, Password.Value);
                    await PostLogin();
                }
                catch (ServiceAuthenticationException ex)
                {
                    await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_ServiceAuthentication_Message);
                }
                catch (CorporationMismatchingException ex)
                {
                    // Logout and dialog share one try: if the logout throws, the dialog is skipped
                    // and the failure is only logged.
                    try
                    {
                        await _accountService.LogoutAsync(); //Cerramos la sesión de la persona porque hay algo raro
                        await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_CorporationMismatching_Message);
                    }
                    catch (Exception innerEx)
                    {
                        LoggerService.Error(innerEx, "LoginViewModel --> LogInCommandExecute");
                    }
                }
                catch (NetworkException ex)
                {
                    await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_Network_CredentialsMessage);
                }
                catch (Exception ex)
                {
                    // Catch order matters: the specific exception types above must come before
                    // this catch-all, which is the only branch that logs and sets Error.
                    LoggerService.Error(ex, "LoginViewModel --> LogInCommandExecute");
                    Error = true;
                    await DialogService.ShowErrorAsync(Title, Resources.Resources.EXCEPTION_General_Message);
                }
            }
            finally
            {
                IsBusy = false;
            }
            
        }

        private async Task PostLogin()
        {
            // Corporation is dereferenced without a null check, so the account service must have
            // it set once LoginAsync succeeds.
            if (_currentaccService.Corporation.IsEmpty)
                await NavigationService.NavigateToAsync<SignUpViewModel>();
            else
                await NavigationService.NavigateAsRootAsync<DashBoardViewModel>();
        }

        private async void RecoverCommandExecute()
        {
            await NavigationService.NavigateToAsync<PasswordRecoveryViewModel>();
        }       

        private void SingUpCommandExecute()
        {
            NavigationService.NavigateToAsync<SignUpViewModel>();
        }

        #region Validation

        private bool Validate()
        {
            // Both fields are validated before the combined test so that each one's messages
            // update; validating inside the && would skip the password whenever the user name
            // fails.
            UserName.Validate();
            Password.Validate();

            return UserName.IsValid
                   && Password.IsValid;
        }

        private void AddValidations()
        {
            // The user name must be non-empty and also pass EmailRule, each rule with its own
            // message; the password only needs to be non-empty.
            UserName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.LOGIN_VALIDATIONS_UsernameNullEmpty
            });

            UserName.Validations.Add(new EmailRule()
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_Email_NoCorrect
            });            

            Password.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_PassWord_NullEmpty
            });
        }

        #endregion

        public bool IsAuthenticationException => _isAuthenticationException;

        public override Task InitializeAsync(object navigationData)
        {
            // Only a boxed true sets the flag; false or any other navigation data leaves it
            // unchanged, and nothing here resets it.
            if (navigationData is bool isAuthenticationException)
            {
                if (isAuthenticationException)
                {
                    _isAuthenticationException = true;
                }
            }
            return base.InitializeAsync(navigationData);
        }
    }
}
