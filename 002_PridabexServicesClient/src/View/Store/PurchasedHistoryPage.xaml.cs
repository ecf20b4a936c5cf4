namespace Pridabex.Services.Client.View.Store
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para PurchasedHistoryPage.xaml
  /// </summary>
  public partial class PurchasedHistoryPage : Page
  {
    /// <summary>
    /// InitializeComponent loads the XAML, and named elements stay null until it runs.
    /// </summary>
    public PurchasedHistoryPage()
    {
      this.InitializeComponent();
    }
  }
}
