namespace Pridabex.Services.Client.View
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para InfoPage.xaml
  /// </summary>
  public partial class InfoPage : Page
  {
    public InfoPage()
    {
      this.InitializeComponent();
    }
  }
}
