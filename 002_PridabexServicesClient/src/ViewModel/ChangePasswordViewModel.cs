/*
 * Backs a change-password form with three auto-validating fields. The constructor attaches the
 * rules once. EditPasswordCommand checks them, sends the current and new passwords to the account
 * service, and navigates back on success. Known network and HTTP failures show specific dialogs,
 * and anything else is logged and shown as a general error.
 */
using Pridabex.API.Common.Account.DTO;
using Pridabex.API.Common.Account.Services;
using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Services.Client.ViewModel.Base;
using GalaSoft.MvvmLight.Command;
using System;
using Labels = Pridabex.Services.Client.Resources.Resources;
using Validation = Pridabex.Services.Client.Validations;

namespace Pridabex.Services.Client.ViewModel
{
  using System.Windows.Input;

  internal class ChangePasswordViewModel : ValidableViewModel, ITitle
  {
    private readonly IAccount _accServ;

    /// <summary>
    /// Created on first access to EditPasswordCommand and reused afterwards.
    /// </summary>
    private ICommand _editPasswordCommand;

    public ChangePasswordViewModel(IAccount accountServ)
    {
      this._accServ = accountServ;

      // Each field only gets AutoValidate here; AddValidations supplies the actual rules right
      // after.
      this.Password = new Validation.ValidatableObject<string> { AutoValidate = true };
      this.NewPassword = new Validation.ValidatableObject<string> { AutoValidate = true };
      this.ConfirmNewPassword = new Validation.ValidatableObject<string> { AutoValidate = true };

      this.AddValidations();
    }

    public Validation.ValidatableObject<string> Password { get; }

    public Validation.ValidatableObject<string> NewPassword { get; }

    public Validation.ValidatableObject<string> ConfirmNewPassword { get; }

    public string Title => Labels.CHANGEPASSWORD_Title;


    public ICommand EditPasswordCommand =>
      _editPasswordCommand ?? (_editPasswordCommand = new RelayCommand(this.EditPasswordCommandExecuted));

    /// <summary>
    /// Nothing is sent unless every field passes. The try block covers both the service call and
    /// the back navigation.
    /// </summary>
    private async void EditPasswordCommandExecuted()
    {
      if (this.Validate())
      {
        // ConfirmNewPassword is never sent; it only has to match NewPassword locally.
        var obj = new ChangePassword { Password = this.Password.Value, NewPassword = this.NewPassword.Value };

        try
        {
          // Reset in finally, so the busy flag clears on success and after every handled error.
          IsBusy = true;

          await _accServ.ChangePasswordAsync(obj);

          await NavigationService.NavigateBackAsync();
        }
        catch (HttpRequestExceptionEx)
        {
          await DialogService.ShowErrorAsync(Labels.CHANGEPASSWORD_Title,
              Labels.EXCEPTION_HttpRequest_Ex_Message);
        }
        catch (NetworkException)
        {
          await DialogService.ShowErrorAsync(Labels.CHANGEPASSWORD_Title,
              Labels.EXCEPTION_Network_Message);
        }
        catch (Exception ex)
        {
          // Only this general branch logs. The two specific exception types just show their own
          // message.
          LoggerService.Error(ex, "ChangePasswordViewModel --> EditPasswordCommandExecuted");

          await DialogService.ShowErrorAsync(Labels.CHANGEPASSWORD_Title,
              Labels.EXCEPTION_General_Message);
        }
        finally
        {
          IsBusy = false;
        }
      }
    }

    protected override bool OnValidate()
    {
      // All three fields are validated before combining the results. Every field therefore gets
      // its messages even when an earlier one fails.
      Password.Validate();
      NewPassword.Validate();
      ConfirmNewPassword.Validate();

      return Password.IsValid && NewPassword.IsValid && ConfirmNewPassword.IsValid;
    }

    private void AddValidations()
    {
      this.Password.Validations.Add(new Validation.IsNotNullOrEmptyRule<string>
      {
        ValidationMessage = Labels.COMMON_VALIDATIONS_PassWord_NullEmpty
      });

      this.NewPassword.Validations.Add(new Validation.IsNotNullOrEmptyRule<string>
      {
        ValidationMessage = Labels.COMMON_VALIDATIONS_NewPass_NullEmpty
      });

      this.ConfirmNewPassword.Validations.Add(new Validation.IsNotNullOrEmptyRule<string>
      {
        ValidationMessage = Labels.COMMON_VALIDATIONS_ConfirmPass_NullEmpty
      });

      // Receives the NewPassword object itself rather than a copied string. For example, a new
      // password "abc" with confirmation "abd" produces the no-equals message.
      this.ConfirmNewPassword.Validations.Add(new Validation.EqualValueRule<string>
      {
        Value = NewPassword,
        ValidationMessage = Labels.COMMON_VALIDATIONS_ConfirmPass_NoEquals
      });
    }
  }
}
