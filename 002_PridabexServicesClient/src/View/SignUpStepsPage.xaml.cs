namespace Pridabex.Services.Client.View
{
  using System.Windows.Controls;

  /// <summary>
  /// Lógica de interacción para SignUpStepsPage.xaml
  /// </summary>
  public partial class SignUpStepsPage : Page
  {
    /// <summary>
    /// InitializeComponent builds the tab pages from XAML, and named elements stay null before it.
    /// </summary>
    public SignUpStepsPage()
    {
      this.InitializeComponent();
    }
  }
}
