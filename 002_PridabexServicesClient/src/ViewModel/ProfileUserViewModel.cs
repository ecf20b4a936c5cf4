/*
 * Loads the signed-in person's profile and lets the user edit and save the first and last name.
 * The same screen can resend the confirmation email or open the change-password screen.
 * InitializeAsync fetches the person and copies the names into two validatable fields.
 * UpdatePersonCommand compares those fields with the loaded person, validates them, and sends a
 * full PersonBase. It copies the new names back onto Person only after the server call succeeds.
 * Errors are reported in dialogs, and a failed load navigates back.
 */
using GalaSoft.MvvmLight.Command;
using MahApps.Metro.Controls.Dialogs;
using Pridabex.API.Common.Account.DTO;
using Pridabex.API.Common.Account.Services;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.Resources;
using Pridabex.Services.Client.Service.Abstract;
using Pridabex.Services.Client.Validations;
using Pridabex.Services.Client.ViewModel.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
namespace Pridabex.Services.Client.ViewModel
{
    internal class ProfileUserViewModel : ValidableViewModel, ITitle
    {
        private readonly IAccount _accServ;
        private readonly IDialogService _dialogService;
        private Person _personProfile;
        private ICommand _goToEditPasswordCommand;
        private ICommand _updatePersonCommand;
        private ICommand _confirmEmailCommand;
        /// <summary>
        /// The name fields must exist before AddValidations attaches rules to them.
        /// </summary>
        public ProfileUserViewModel(IAccount accountServ, IDialogService dialogService) : base()
        {
            _accServ = accountServ;
            _dialogService = dialogService;
            FirstName = new ValidatableObject<string>();
            LastName = new ValidatableObject<string>();
            AddValidations();
        }
        #region Properties
        /// <summary>
        /// Gets the First Name into the ValidatableObject 
        /// </summary>
        public ValidatableObject<string> FirstName { get; }
        /// <summary>
        /// Gets the Last Name into the ValidatableObject 
        /// </summary>
        public ValidatableObject<string> LastName { get; }
        /// <summary>
        /// Gets the current profile person
        /// </summary>
        public Person Person
        {
            get
            {
                return _personProfile;
            }
            private set
            {
                _personProfile = value;
                RaisePropertyChanged(() => Person);
            }
        }
        #endregion Properties
        #region Commands
        /// <summary>
        /// Gets the ConfirmEmailCommand.
        /// </summary>
        public ICommand ConfirmEmailCommand => _confirmEmailCommand ?? (_confirmEmailCommand = new RelayCommand(ConfirmEmailCommandExecuted));
        /// <summary>
        /// The confirmation message is shown only after ResendEmailAsync completes. Network
        /// failures get the network message. Other failures are logged and get the general message.
        /// </summary>
        private async void ConfirmEmailCommandExecuted()
        {
            try
            {
                // IsBusy is cleared in finally whichever dialog was shown.
                IsBusy = true;

                await _accServ.ResendEmailAsync();

                await _dialogService
                      .ShowMessageAsync(Resources.Resources.PROFILEUSER_Title,
                                        Resources.Resources.PROFILEUSER_ResendconfirmationEmail);
            }
            catch (NetworkException)
            {
                await _dialogService
                      .ShowMessageAsync(Resources.Resources.PROFILEUSER_Title,
                                        Resources.Resources.EXCEPTION_Network_Message);
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, $"ProfileUserViewModel --> {nameof(ConfirmEmailCommandExecuted)}");
                await _dialogService
                      .ShowMessageAsync(Resources.Resources.PROFILEUSER_Title,
                                        Resources.Resources.EXCEPTION_General_Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Gets the GoToEditPasswordCommand.
        /// </summary>
        public ICommand GoToEditPasswordCommand => _goToEditPasswordCommand ?? (_goToEditPasswordCommand = new RelayCommand(GoToEditPasswordCommandExecuted));
        private async void GoToEditPasswordCommandExecuted() => await NavigationService.NavigateToAsync<ChangePasswordViewModel>();
        #endregion Commands
        /// <summary>
        /// Gets the Title of this ViewModel
        /// </summary>
        public string Title => Resources.Resources.PROFILEUSER_Title;
        #region Commands
        /// <summary>
        /// Gets the UpdatePersonCommand.
        /// </summary>
        public ICommand UpdatePersonCommand => _updatePersonCommand ?? (_updatePersonCommand = new RelayCommand(UpdatePersonCommandExecuted));
        private async void UpdatePersonCommandExecuted()
        {
            // Nothing is sent before a profile is loaded or when both names match the loaded
            // values exactly. The comparison is ordinal and case-sensitive, so changing "Ann" to
            // "ann" counts as an edit.
            if (Person == null || (string.Equals(Person.FirstName, FirstName.Value) && string.Equals(Person.LastName, LastName.Value)))
                return;

            // Stops when either name field fails its rules, leaving the field messages for the
            // view.
            if (!Validate())
                return;

            // Email, phone, culture and time zone are copied from the loaded Person so the update
            // sends them unchanged alongside the edited names.
            var content = new PersonBase()
            {
                FirstName = FirstName.Value,
                LastName = LastName.Value,
                Email = Person.Email,
                PhoneNumber = Person.PhoneNumber,
                Culture = Person.Culture,
                TimeZone = Person.TimeZone

            };

            try
            {
                IsBusy = true;

                await _accServ.UpdateAsync(content);

                // Person is updated only after UpdateAsync returns without throwing. On failure
                // Person keeps the old names and the fields keep the edited text, so the next
                // click still sees a difference and retries.
                Person.FirstName = content.FirstName;
                Person.LastName = content.LastName;

            }
            catch (HttpRequestExceptionEx)
            {
                await DialogService.ShowErrorAsync(Resources.Resources.PROFILEUSER_Title,
                                                   Resources.Resources.EXCEPTION_HttpRequest_Ex_Message);
            }
            catch (NetworkException)
            {
                await DialogService.ShowErrorAsync(Resources.Resources.PROFILEUSER_Title,
                                                   Resources.Resources.EXCEPTION_Network_Message);
            }
            catch (Exception ex)
            {
                LoggerService.Error(ex, $"ProfileUserViewModel --> {nameof(UpdatePersonCommandExecuted)}");
                await DialogService.ShowErrorAsync(Resources.Resources.PROFILEUSER_Title,
                                                   Resources.Resources.EXCEPTION_General_Message);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion Commands

        #region Overrides
        /// <summary>
        /// Both fields are validated before their results are combined. If the first check ran
        /// alone and short-circuited, the second field would show no message when the first fails.
        /// </summary>
        protected override bool OnValidate()
        {
            FirstName.Validate();
            LastName.Validate();

            return FirstName.IsValid && LastName.IsValid;
        }

        /// <summary>
        /// Replaces Person and the field values each time the screen is initialized, discarding any
        /// unsaved edits.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            try
            {
                IsBusy = true;

                //Reload data
                Person = await _accServ.GetMeAsync();

                // If GetMeAsync returns null, the fields keep their earlier values and
                // UpdatePersonCommand does nothing while Person stays null.
                if (Person != null)
                {
                    FirstName.Value = Person.FirstName;
                    LastName.Value = Person.LastName;
                }
            }
            catch (NetworkException)
            {
                await DialogService.ShowErrorAsync(Resources.Resources.PROFILEUSER_Title,
                                                   Resources.Resources.EXCEPTION_Network_Message);
                // The screen is left on a load failure because there is no profile to edit. The
                // return in catch still runs finally, so IsBusy is cleared.
                await NavigationService.NavigateBackAsync();
                return;
            }
            catch (Exception)
            {
                await DialogService.ShowErrorAsync(Resources.Resources.PROFILEUSER_Title,
                                                   Resources.Resources.EXCEPTION_General_Message);
                await NavigationService.NavigateBackAsync();
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion Overrides
        #region Validations

        /// <summary>
        /// A first or last name that is null or empty is rejected, each with its own message.
        /// </summary>
        private void AddValidations()
        {
            FirstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_FirstName_NullEmpty });
            LastName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Resources.Resources.COMMON_VALIDATIONS_LastName_NullEmpty });
        }
        #endregion Validations

    }

}
