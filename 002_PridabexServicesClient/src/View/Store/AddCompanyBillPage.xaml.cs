namespace Pridabex.Services.Client.View.Store
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para AddCompanyBillPage.xaml
  /// </summary>
  public partial class AddCompanyBillPage : Page
  {
    /// <summary>
    /// InitializeComponent loads the XAML, and named elements stay null until it runs.
    /// </summary>
    public AddCompanyBillPage()
    {
      this.InitializeComponent();
    }
  }
}
