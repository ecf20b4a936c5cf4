namespace Pridabex.Services.Client.View
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para DeviceRegisterPage.xaml
  /// </summary>
  public partial class DeviceRegisterPage : Page
  {
    public DeviceRegisterPage()
    {
      this.InitializeComponent();
    }
  }
}
