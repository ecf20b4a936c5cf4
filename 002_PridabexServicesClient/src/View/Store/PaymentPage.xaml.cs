/*
 * Hosts a payment gateway in a WebBrowser and ties it to a PaymentViewModel. Changes to the view
 * model's UrlToNavigate decide where the browser goes. The path the browser then lands on runs the
 * view model's cancel or finish command.
 */
namespace Pridabex.Services.Client.View.Store
{
  using Helpers;
  using System.ComponentModel;
  using System.Windows.Controls;
  using System.Windows.Navigation;
  using ViewModel.Store;

  /// <summary>
  /// Lógica de interacción para PaymentPage.xaml
  /// </summary>
  public partial class PaymentPage : Page
  {
    public PaymentPage()
    {
      if (!WebBrowserRegistry.IsBrowserEmulationSet())
        WebBrowserRegistry.SetBrowserEmulationVersion();
      this.InitializeComponent();
      this.DataContextChanged += (s, e) =>
      {
        // Only a PaymentViewModel is listened to; any other DataContext leaves the browser
        // unlinked from the view model.
        if (e.NewValue is PaymentViewModel vm)
          vm.PropertyChanged += Vm_PropertyChanged;
      };
    }

    /// <summary>
    /// WebBrowser.Source cannot be bound, so the gateway page is opened here when the view model
    /// sets UrlToNavigate.
    /// </summary>
    private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // A null or empty URL is ignored, so clearing UrlToNavigate never navigates.
      if (e.PropertyName == nameof(PaymentViewModel.UrlToNavigate) && sender is PaymentViewModel vm && !string.IsNullOrEmpty(vm.UrlToNavigate))
        this.browser.Navigate(vm.UrlToNavigate);
    }

    private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
    {
      var vm = this.DataContext as PaymentViewModel;
      if (vm != null)
      {
        // This is a prefix test on path plus query, so "/paypal/cancel?token=x" triggers cancel.
        // Any other page, or a DataContext that is not a PaymentViewModel, leaves the view model
        // untouched.
        if (e.Uri.PathAndQuery.StartsWith("/paypal/cancel"))
        {
          vm.CancelPurchaseCommand.Execute(null);
        }
        else if (e.Uri.PathAndQuery.StartsWith("/paypal/confirmation"))
        {
          vm.FinishPurchaseCommand.Execute(null);
        }
      }
    }
  }
}
