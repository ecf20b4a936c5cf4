namespace Pridabex.Services.Client.View
{
  using System.Windows;
  using System.Windows.Controls;
  using ViewModel;

  /// <summary>
  /// Lógica de interacción para LogInPage.xaml
  /// </summary>
  public partial class LogInPage : Page
  {
    public LogInPage()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// A PasswordBox cannot be bound, so its text is handed to the view model here.
    /// </summary>
    private void Password_PasswordChanged(object sender, RoutedEventArgs e)
    {
      if (this.DataContext is LoginViewModel vm)
        vm.Password.Value = this.txtPassword.Password;
    }
  }
}
