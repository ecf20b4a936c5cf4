namespace Pridabex.Services.Client.View
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para ProfileUserPage.xaml
  /// </summary>
  public partial class ProfileUserPage : Page
  {
    public ProfileUserPage()
    {
      this.InitializeComponent();
    }
  }
}
