namespace Pridabex.Services.Client.View
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media.Animation;

  /// <summary>
  /// Lógica de interacción para PasswordRecoveryPage.xaml
  /// </summary>
  public partial class PasswordRecoveryPage : Page
  {
    /// <summary>
    /// InitializeComponent builds the XAML tree, and named elements stay null until it runs.
    /// </summary>
    public PasswordRecoveryPage()
    {
      this.InitializeComponent();
    }
  }
}
