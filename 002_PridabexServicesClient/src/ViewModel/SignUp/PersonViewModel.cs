/*
 * Collects personal account details for a sign-up step, registers the account through the register
 * service, and then logs in with the same email and password. Fields are checked by the rules
 * added in AddValidations, and a consent box must also be ticked before Complete sends anything.
 * When InitializeAsync receives a PersonAccount, its names and email prefill the form and controls
 * are disabled. Two commands open the terms page and the privacy page from resource URLs.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Pridabex.API.Common.Account.DTO;
using Pridabex.API.Common.Account.PDO;
using Pridabex.API.Common.Account.Services;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Model;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.Validations;

namespace Pridabex.Services.Client.ViewModel.SignUp
{
    class PersonViewModel : SignUpStepViewModel
    {
        private readonly IRegister _registerService;
        private readonly IPersonAccountService _personService;
        private bool _isConsentChecked;
        private bool _showConsentError;
        private ICommand _goToTermsCommand;
        private ICommand _goToConditionsCommand;

        public PersonViewModel(IRegister register, IPersonAccountService personService)
        {
            _registerService = register;
            _personService = personService;
            FirstName = new ValidatableObject<string>();
            LastName = new ValidatableObject<string>();
            UserEmail = new ValidatableObject<string>();
            PhoneNumber = new ValidatableObject<string>();
            // Only the two password fields set AutoValidate; the other fields of this step leave
            // it at its default.
            Password = new ValidatableObject<string> { AutoValidate = true };
            ConfirmPassword = new ValidatableObject<string>() { AutoValidate = true };
            EnableControls = true;
            IsConsentChecked = false;
            ShowConsentError = false;
            AddValidations();
        }

        #region [ properties ]

        public ValidatableObject<string> FirstName { get; }
        public ValidatableObject<string> LastName { get; }
        public ValidatableObject<string> UserEmail { get; }
        public ValidatableObject<string> PhoneNumber { get; }
        public ValidatableObject<string> Password { get; }
        public ValidatableObject<string> ConfirmPassword { get; }
        public bool IsConsentChecked
        {
            get
            {
                return _isConsentChecked;
            }
            set
            {
                _isConsentChecked = value;
                RaisePropertyChanged(nameof(IsConsentChecked));
            }
        }

        public bool ShowConsentError
        {
            get
            {
                return _showConsentError;
            }
            set
            {
                _showConsentError = value;
                RaisePropertyChanged(nameof(ShowConsentError));
            }
        }

        public ICommand GoToConditionsCommand => _goToConditionsCommand ?? (_goToConditionsCommand = new RelayCommand(GoToConditionsCommandExecuted));

        public ICommand GoToTermsCommand => _goToTermsCommand ?? (_goToTermsCommand = new RelayCommand(GoToTermsCommandExecuted));

        #endregion

        #region [ methods ]

        /// <summary>
        /// Passes the resource URL to Process.Start to open it outside the application, and nothing
        /// here checks the result.
        /// </summary>
        private void GoToTermsCommandExecuted()
        {
            Process.Start(Resources.Resources.COMMON_TermsAndConditions_Url);
        }

        private void GoToConditionsCommandExecuted()
        {
            Process.Start(Resources.Resources.COMMON_PrivacyAndCookies_Url);
        }

        /// <summary>
        /// Returns true only when both registration and login succeed, and controls then stay
        /// disabled. A validation failure or any caught exception re-enables controls and returns
        /// false. That happens even when InitializeAsync had disabled them for a prefilled account.
        /// </summary>
        public override async Task<bool> Complete()
        {
            if (Validate())
            {
                EnableControls = false;
                // Culture and time zone come from the running thread and the machine, for example
                // a culture name such as es-ES and the standard name of the local time zone.
                var data = new RegisterPerson
                {
                    FirstName = FirstName.Value,
                    LastName = LastName.Value,
                    Email = UserEmail.Value,
                    Culture = Thread.CurrentThread.CurrentCulture.Name,
                    TimeZone = System.TimeZone.CurrentTimeZone.StandardName,
                    Password = Password.Value,
                    PhoneNumber = PhoneNumber.Value
                };

                try
                {
                    // IsBusy is set inside the try so the finally below always clears it, even
                    // when registration throws.
                    IsBusy = true;
                    await _registerService.RegisterAsync(data);

                    // Login runs only once registration has completed, reusing the credentials
                    // just sent. If login then fails, the account is already registered, yet the
                    // step returns false and shows the matching dialog.
                    await _personService.LoginAsync(data.Email, data.Password);

                    return true;
                }
                catch (PasswordValidatorException ex)
                {
                    // The specific API, HTTP and network exceptions come before the general
                    // handler, and only exceptions reaching that last catch are logged.
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.APIEXCEPTION_PasswordValidator);
                }
                catch (EmailExistsException)
                {
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.APIEXCEPTION_EmailExist);
                }
                catch (HttpRequestExceptionEx httpEx)
                {
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.EXCEPTION_HttpRequest_Ex_Message);
                }
                catch (NetworkException ex)
                {
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.EXCEPTION_Network_Message);
                }
                catch (System.Exception ex)
                {
                    LoggerService.Error(ex, nameof(PersonViewModel) + " --> " + nameof(Complete));
                    await DialogService.ShowErrorAsync(Resources.Resources.SIGNUP_Title, Resources.Resources.EXCEPTION_General_Message);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            EnableControls = true;
            return false;
        }

        /// <summary>
        /// Each field is validated before the &amp;&amp; chain so every message refreshes.
        /// PhoneNumber has no rules and is not validated here. ShowConsentError is recomputed on
        /// each call, so it clears once consent is checked and validation runs again.
        /// </summary>
        protected override bool OnValidate()
        {
            FirstName.Validate();
            LastName.Validate();
            UserEmail.Validate();
            Password.Validate();
            ConfirmPassword.Validate();
            ShowConsentError = !IsConsentChecked;

            return FirstName.IsValid && LastName.IsValid && UserEmail.IsValid && Password.IsValid && ConfirmPassword.IsValid && IsConsentChecked;
        }

        /// <summary>
        /// Prefills only when the navigation data is a PersonAccount; any other value, including
        /// null, leaves the form empty and enabled. The base call's task is returned in both cases.
        /// </summary>
        public override Task InitializeAsync(object navigationData = null)
        {
            if (navigationData is PersonAccount user)
            {
                FirstName.Value = user.FirstName;
                LastName.Value = user.LastName;
                UserEmail.Value = user.Email;
                EnableControls = false;
                RaisePropertyChanged(nameof(EnableControls));
            }

            return base.InitializeAsync(navigationData);
        }

        private void AddValidations()
        {
            FirstName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_FirstName_NullEmpty
            });
            LastName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_LastName_NullEmpty
            });
            UserEmail.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_Email_NullEmpty
            });
            UserEmail.Validations.Add(new EmailRule()
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_Email_NoCorrect
            });
            Password.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_PassWord_NullEmpty
            });
            ConfirmPassword.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_ConfirmPass_NullEmpty
            });
            // Value is given the Password field object, not its current string, as the value the
            // confirmation is compared with.
            ConfirmPassword.Validations.Add(new EqualValueRule<string>
            {
                Value = Password,
                ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_ConfirmPass_NoEquals
            });
        }

        #endregion
    }
}
