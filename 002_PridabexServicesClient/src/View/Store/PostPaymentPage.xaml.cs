/*
 * Ends a purchase from the browser side. After each navigation it checks the page reached and runs
 * the PaymentViewModel's cancel or finish command.
 */
namespace Pridabex.Services.Client.View.Store
{
  using System.Windows.Controls;
  using System.Windows.Navigation;
  using ViewModel.Store;

  /// <summary>
  /// Lógica de interacción para PostPaymentPage.xaml
  /// </summary>
  public partial class PostPaymentPage : Page
  {
    public PostPaymentPage()
    {
      this.InitializeComponent();
    }

    private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
    {
      var vm = this.DataContext as PaymentViewModel;
      if (vm != null)
      {
        // Contains matches the page name anywhere in the path or query, not only as a prefix.
        // Other pages are ignored.
        if (e.Uri.PathAndQuery.Contains("cancel_review.aspx"))
        {
          vm.CancelPurchaseCommand.Execute(null);
        }
        else if (e.Uri.PathAndQuery.Contains("confirmation_review.aspx"))
        {
          vm.FinishPurchaseCommand.Execute(null);
        }
      }
    }
  }
}
