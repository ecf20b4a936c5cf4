/*
 * Sale price dialog for a product row and a service row, bound to a PrecioVentaViewModel. The view
 * model's Close event sets DialogResult. The amount box accepts only digits and one decimal comma.
 */
using System.Windows;
using Pridabex.Windows.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Pridabex.Windows
{
    public partial class PrecioVenta
    {
        internal PrecioVenta(ixsaNex.Pridabex.Data.Entities.ProductoRow productoRow, ixsaNex.Pridabex.Data.Entities.ServicioRow servicioRow)
        {
            InitializeComponent();
			PrecioVentaViewModel vm = new PrecioVentaViewModel(productoRow, servicioRow);
			vm.Close += VmClose;
			this.DataContext = vm;
            txtImporte.Focus();
            txtImporte.SelectAll();
        }

        // Code to restrict input to a numeric value.
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // The pattern matches any non-digit, so digits pass through unhandled and are
            // accepted.
            if (regex.IsMatch(e.Text))
            {
                // The first comma is blocked and ",00" is appended instead, e.g. "12" becomes
                // "12,00" with the caret at 5 - 2 = 3, just after the comma. A second comma is
                // simply blocked.
                if (e.Text == ",")
                {
                    if (txtImporte.Text.Contains(","))
                        e.Handled = regex.IsMatch(e.Text);
                    else
                    {
                        e.Handled = regex.IsMatch(e.Text);
                        txtImporte.Text = txtImporte.Text + ",00";
                        txtImporte.Focus();
                        txtImporte.CaretIndex = txtImporte.Text.Length - 2;
                    }
                }
                else
                    e.Handled = regex.IsMatch(e.Text);
            }
        }

        private void VmClose(object sender, System.EventArgs e)
        {
            // Unsubscribes only when the sender is the view model. Other senders skip straight to
            // closing.
            PrecioVentaViewModel vm = sender as PrecioVentaViewModel;
            if (vm != null)
                vm.Close -= VmClose;

            this.Dispatcher.Invoke(new System.Action(() => { this.DialogResult = true; }));
        }
    }
}
