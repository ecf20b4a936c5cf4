/*
 * Client payment window bound to a PagoClienteViewModel built from the given client. It has two
 * panels: first the amount entry, then the payment panel, where a tab control picks the payment
 * method. Switching tabs chooses the input to focus. The on-screen numeric keypad is pointed at
 * whichever decimal text box last received focus.
 */
using System.Windows;
using Pridabex.Windows.ViewModel;
using Pridabex.Windows.Controls;
using System.Threading;
using System.Windows.Threading;
using Pridabex.Windows.Source;

namespace Pridabex.Windows
{
    public partial class PagoCliente
    {
        private readonly PagoClienteViewModel _vm;

        internal PagoCliente(ixsaNex.Pridabex.Data.Entities.Cliente cliente)
        {
            InitializeComponent();
            _vm = new PagoClienteViewModel(cliente);
            this.DataContext = _vm;
        }

        private void TabControlSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UIElement ctrlToFocus = null;
            // Tab order maps to inputs: 0 cash, 1 card amount, 2 other payment amount, 3 and 4
            // both the invitation box. Any other index focuses nothing.
            switch (tbcFormasPago.SelectedIndex)
            {
                case 0:
                    ctrlToFocus = txtEfectivo;
                    break;
                case 1:
                    ctrlToFocus = txtTarjetaImporte;
                    break;
                case 2:
                    ctrlToFocus = txtOtroPagoImporte;
                    break;
                case 3:
                    ctrlToFocus = txtInvitacion;
                    break;
                case 4:
                    ctrlToFocus = txtInvitacion;
                    break;
            }
            if (ctrlToFocus != null)
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() => { ctrlToFocus.Focus(); }));
        }

        private void TextBoxDecimal_GotFocus(object sender, RoutedEventArgs e)
        {
            // The keypad then sends its key presses to this text box.
            tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, sender);
        }

        private void btnImporte_Click(object sender, RoutedEventArgs e)
        {
            grImporte.Visibility = Visibility.Hidden;
            grPago.Visibility = Visibility.Visible;

            // A negative total disables the points and invitation controls; a zero or positive
            // total enables them again.
            if (_vm.Total < 0)
            {
                lblPuntosActuales.IsEnabled = false;
                lblValorPuntos.IsEnabled = false;
                lblValorPuntosUsados.IsEnabled = false;
                lblInvitacion.IsEnabled = false;
                txtInvitacion.IsEnabled = false;
            }
            else
            {
                lblPuntosActuales.IsEnabled = true;
                lblValorPuntos.IsEnabled = true;
                lblValorPuntosUsados.IsEnabled = true;
                lblInvitacion.IsEnabled = true;
                txtInvitacion.IsEnabled = true;
            }
            // Passes null arguments, which is fine because the handler only reads the tab's
            // SelectedIndex. It focuses the current tab's input when the payment panel opens.
            TabControlSelectionChanged(this, null);
        }

        private void btnVolverImporte_Click(object sender, RoutedEventArgs e)
        {
            grImporte.Visibility = Visibility.Visible;
            grPago.Visibility = Visibility.Hidden;
            txtTotal.Focus();
        }
    }
}
