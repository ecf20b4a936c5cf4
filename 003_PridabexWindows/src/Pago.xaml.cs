using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Biz;
using Pridabex.Windows.Source;
using Pridabex.Windows.ViewModel;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Input;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for Pago.xaml
    /// </summary>
    public partial class Pago : Window
    {
        private readonly PagoViewModel _control;
        private readonly TicketItem _ticketItem;


        /// <summary>
        /// Needs either a ticket or a ticket in progress, because Total is read straight away.
        /// </summary>
        internal Pago(TicketItem ticket)
        {
            InitializeComponent();
            InitCommandBinding();

            //-- Si el controlador es null, se utiliza el ticket en curso
            _ticketItem = ticket ?? TicketManager.Current.CurrentTicket;

            //-- Inicializar el control del formulario
            _control = new PagoViewModel(_ticketItem);

            //-- Establecer DataContext
            DataContext = _control;

            //-- Establecer algunas opciones para cuando el total es negativo
            if (_ticketItem.Total <= 0)
            {
                // Zero and negative totals are refunds, so the account field has to accept a
                // negative amount.
                txtACuenta.IsNegativeAllowed = true;
            }
            txtEntregado.Focus();
        }

        private void BtnUtilizarClick(object sender, RoutedEventArgs e)
        {
            // A zero total also goes to the refund branch.
            if (_control.Total > 0)
            {
                //-- El ticket es positivo, caso normal
                if (_control.Pendiente > 0)
                {
                    // Indices follow the tab order in Pago.xaml: 0 cash, 1 card, 2 other concept,
                    // 3 account, 4 points, 5 complimentary, 6 second currency. Reordering the tabs
                    // changes which amount this button fills. Points has no case, so the button
                    // does nothing there.
                    switch (tbcFormasPago.SelectedIndex)
                    {
                        case 0:
                            _control.Efectivo += _control.Pendiente;
                            break;
                        case 1:
                            _control.TarjetaImporte += _control.Pendiente;
                            break;
                        case 2:
                            _control.OtroPagoImporte += _control.Pendiente;
                            break;
                        case 3:
                            _control.ACuenta += _control.Pendiente;
                            break;
                        case 5:
                            _control.Invitacion += _control.Pendiente;
                            break;
                        case 6:
                            // The pending amount is in local currency and is converted before it
                            // is added. For example, pending 10 with a factor of 1.5 adds 15.
                            _control.EfectivoSegundaMoneda += _control.Pendiente * decimal.Parse(Parameters.Default.FactorConversion.ToString());
                            break;
                    }
                }
            }
            else
            {
                //-- El ticket es a negativo, hay que devolver dinero
                switch (tbcFormasPago.SelectedIndex)
                {
                    case 1://-- Tarjeta de Crédito/Débito
                        // Card and account take the pending amount outright, replacing any earlier
                        // entry. Other concept adds to what is already there.
                        _control.TarjetaImporte = _control.Pendiente;
                        break;
                    case 2://-- Otro Concepto
                        _control.OtroPagoImporte += _control.Pendiente;
                        break;
                    case 3://-- A cuenta
                        _control.ACuenta = _control.Pendiente;
                        break;
                }
            }
        }
        
        private void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //-- Dependiendo del tab seleccionado, ponemos el focus en un control
            UIElement ctrlToFocus = null;

            switch (tbcFormasPago.SelectedIndex)
            {
                case 0://-- Efectivo
                    //-- Mostrar el teclado numérico
                    tecNumeros.Visibility = Visibility.Visible;

                    //-- Hay que detectar a partir de qué textbox se invoca
                    tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, txtEntregado);
                    ctrlToFocus = txtEntregado;
                    break;

                case 1://-- Tarjeta de Crédito/Débito
                    //-- Mostrar el teclado numérico
                    tecNumeros.Visibility = Visibility.Visible;

                    tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, txtTarjetaImporte);
                    ctrlToFocus = txtTarjetaImporte;
                    break;

                case 2://-- Otro Concepto
                    //-- Mostrar el teclado numérico
                    tecNumeros.Visibility = Visibility.Visible;

                    tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, txtOtroPagoImporte);
                    ctrlToFocus = txtOtroPagoImporte;
                    break;

                case 3://-- A Cuenta
                    //-- Mostrar el teclado numérico
                    tecNumeros.Visibility = Visibility.Visible;

                    tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, txtACuenta);
                    ctrlToFocus = txtACuenta;
                    break;

                case 4://-- Puntos
                    //-- Ocultar el teclado numérico
                    tecNumeros.Visibility = Visibility.Collapsed;
                    break;

                case 5://-- Invitación
                    //-- Mostrar el teclado numérico
                    tecNumeros.Visibility = Visibility.Visible;

                    tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, txtInvitacion);
                    ctrlToFocus = txtInvitacion;
                    break;
                case 6://-- SegundaMoneda
                    //-- Mostrar el teclado numérico
                    tecNumeros.Visibility = Visibility.Visible;

                    tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, txtEntregadoSegundaMoneda);
                    ctrlToFocus = txtEntregadoSegundaMoneda;
                    break;
                default:
                    break;
            }

            //-- Si hay algún control en el focus, se lo ponemos
            if (ctrlToFocus != null)
                Dispatcher.BeginInvoke(DispatcherPriority.Input,
                   new ThreadStart(() => {
                       ctrlToFocus.Focus();
                   }));
        }

        /// <summary>
        /// Retargets the keypad whenever another amount field is entered directly.
        /// </summary>
        private void TextBoxDecimal_GotFocus(object sender, RoutedEventArgs e)
        {
            //-- Apuntamos el teclado numérico al textbox actual
            tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, sender);
        }

        private void InitCommandBinding()
        {
            var cmdCajon = new CommandBinding(TpvCommands.OpenCashDrawer, OpenCashDrawerCommandHandler);
            CommandBindings.Add(cmdCajon);
        }

        private static void OpenCashDrawerCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes null when no ticket is in progress.
            var ticketID = TicketManager.Current.CurrentTicket == null?(int?) null:TicketManager.Current.CurrentTicket.TicketID;
            Print.AbrirCajon(ticketID, TipoAperturaCajon.APeticionDesdePantallaPago);
        }
    }
}
