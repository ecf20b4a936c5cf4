namespace Pridabex.Services.Client.View
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para HomePage.xaml
  /// </summary>
  public partial class HomePage : Page
  {
    public HomePage()
    {
      this.InitializeComponent();
    }
  }
}
