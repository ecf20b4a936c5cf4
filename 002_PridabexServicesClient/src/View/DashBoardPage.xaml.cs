namespace Pridabex.Services.Client.View
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para DashBoardPage.xaml
  /// </summary>
  public partial class DashBoardPage : Page
  {
    public DashBoardPage()
    {
      this.InitializeComponent();
    }
  }
}
