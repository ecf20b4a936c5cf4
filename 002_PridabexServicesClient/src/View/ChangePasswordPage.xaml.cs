namespace Pridabex.Services.Client.View
{
  using System.Windows;
  using System.Windows.Controls;
  using ViewModel;

  /// <summary>
  /// Lógica de interacción para ChangePasswordPage.xaml
  /// </summary>
  public partial class ChangePasswordPage : Page
  {
    public ChangePasswordPage()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// PasswordBoxes cannot be bound, so their texts are handed to the view model here.
    /// </summary>
    private void Password_PasswordChanged(object sender, RoutedEventArgs e)
    {
      if (this.DataContext is ChangePasswordViewModel vm)
      {
        if (sender == this.txtPassword)
          vm.Password.Value = this.txtPassword.Password;
        else if (sender == this.txtNewPassword)
          vm.NewPassword.Value = this.txtNewPassword.Password;
        else
          vm.ConfirmNewPassword.Value = this.txtConfirmNewPassword.Password;
      }
    }
  }
}
