/*
 * Discount dialog bound to a DescuentoGeneralViewModel; when the view model raises Close, the
 * dialog ends with a true DialogResult.
 */
using System.Windows;

using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
	public partial class DescuentoGeneral
	{
		internal DescuentoGeneral( double descuento ) {
			this.InitializeComponent();

            var viewModel = new DescuentoGeneralViewModel( descuento );
            viewModel.Close += VmClose;
			this.DataContext = viewModel;
		}

        private void VmClose(object sender, System.EventArgs e) {
            var vm = sender as DescuentoGeneralViewModel;
            if (vm != null) {
                // After unsubscribing, a later Close raise no longer reaches this window.
                vm.Close -= VmClose;
            }

            // Invoke sets DialogResult on the window's UI thread.
            this.Dispatcher.Invoke(() => {
                DialogResult = true;
            });
        }
    }
}
