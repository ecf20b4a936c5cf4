/*
 * Drives the password recovery screen: the user enters an email, and the send command checks it
 * against a not-empty rule and an email-format rule. Only a valid address goes to the
 * forgot-password service. On success a confirmation dialog is awaited, and then navigation resets
 * to the login flow. On failure, Error and ErrorMessage are set for the view instead of anything
 * being thrown, and IsBusy brackets the whole request.
 */
using System;
using MahApps.Metro.Controls.Dialogs;
using Pridabex.API.Common.Account.Services;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.Validations;
using Pridabex.Services.Client.ViewModel.Base;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace Pridabex.Services.Client.ViewModel
{
    internal class PasswordRecoveryViewModel : ValidableViewModel, ITitle
    {
        /// <summary>
        /// Error and ErrorMessage are changed only by the send command, and both setters raise
        /// change notifications so the view can show or hide the message.
        /// </summary>
        private bool _error = false;
        private string _errorMessage = string.Empty;
        private readonly IDialogService _dialogService;
        private readonly IForgotPassword _forgotPasswordService;
        private ICommand _sendEmailRecoverPasswordCommand;

        public PasswordRecoveryViewModel(IDialogService dialogService, IForgotPassword forgotPasswordService)
        {
            _dialogService = dialogService;
            _forgotPasswordService = forgotPasswordService;
            UserEmailPasswordRecover = new ValidatableObject<string>();
            AddValidations();
        }

        #region [ Properties ]

        public ValidatableObject<string> UserEmailPasswordRecover { get; }

        public bool Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public string Title => Resources.Resources.PASSRECOVERY_Title;

        /// <summary>
        /// The command is built on first read and cached, so the view always binds to the same
        /// instance.
        /// </summary>
        public ICommand SendEmailRecoverPasswordCommand => _sendEmailRecoverPasswordCommand ?? (_sendEmailRecoverPasswordCommand = new RelayCommand(SendEmailRecoverPasswordCommandExecute));
        #endregion

        #region [ Methods ]

        /// <summary>
        /// Declared async void because RelayCommand takes an Action, so every exception is caught
        /// inside. If validation fails nothing else runs, and Error, ErrorMessage and IsBusy keep
        /// their previous values.
        /// </summary>
        private async void SendEmailRecoverPasswordCommandExecute()
        {
            if (Validate())
            {
                // Clears a message left by an earlier failed attempt before the new request
                // starts.
                Error = false;
                IsBusy = true;

                try
                {
                    await _forgotPasswordService.RequestAsync(UserEmailPasswordRecover.Value);
                    await _dialogService.ShowMessageAsync(Resources.Resources.PASSRECOVERY_Title, Resources.Resources.PASSRECOVERY_EmailSended, MessageDialogStyle.Affirmative);
                    // Each step is awaited, so navigation runs only after the dialog closes. A
                    // failure in the request skips both the dialog and the navigation.
                    await NavigationService.NavigateAsRootAsync<InitViewModel>(typeof(LoginViewModel));
                }
                catch (NetworkException)
                {
                    // Network failures get their own message and are not logged. Every other
                    // exception is logged with its origin before the general message is set.
                    Error = true;
                    ErrorMessage = Resources.Resources.EXCEPTION_Network_Message;
                }
                catch (Exception ex)
                {
                    LoggerService.Error(ex, nameof(PasswordRecoveryViewModel) + " --> " + nameof(SendEmailRecoverPasswordCommandExecute));
                    Error = true;
                    ErrorMessage = Resources.Resources.EXCEPTION_General_Message;
                }
                finally
                {
                    // Runs on every path, including failures, so the busy state is always cleared.
                    IsBusy = false;
                }
            }
        }

        protected override bool OnValidate()
        {
            UserEmailPasswordRecover.Validate();

            return UserEmailPasswordRecover.IsValid;
        }

        private void AddValidations()
        {
            // The not-empty rule is added before the email format rule.
            UserEmailPasswordRecover.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_Email_NullEmpty
            });
            UserEmailPasswordRecover.Validations.Add(new EmailRule
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_Email_NoCorrect
            });
        }

        #endregion
    }
}
