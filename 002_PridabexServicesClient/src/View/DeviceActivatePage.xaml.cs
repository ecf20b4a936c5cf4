namespace Pridabex.Services.Client.View
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para DeviceActivatePage.xaml
  /// </summary>
  public partial class DeviceActivatePage : Page
  {
    public DeviceActivatePage()
    {
      this.InitializeComponent();
    }
  }
}
