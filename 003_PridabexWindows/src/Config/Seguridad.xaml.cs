/*
 * Settings page for security options stored in Parameters.Default, which it sets as the page's
 * DataContext. Two Checked handlers make each password option depend on its parent employee
 * option: the password checkbox is shown while the parent setting is on, and is hidden and
 * switched off when the parent is off.
 */
using System.Windows;
using System.Windows.Controls;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using ixsaNex.Pridabex.Data;

namespace Pridabex.Windows.Config
{
    /// <summary>
    /// Interaction logic for Seguridad.xaml
    /// </summary>
    public partial class Seguridad : Page
    {

        public Seguridad()
        {
            InitializeComponent();
            // Makes Parameters.Default the binding source for the page's controls.
            DataContext = Parameters.Default;
        }

        private void InitData()
        {

            cbPermitirEmpleado.IsChecked = Pridabex.Windows.Parameters.Default.SeguridadEmpleadoDescuento;
            cbPermitirEmpleadoControlCaja.IsChecked = Pridabex.Windows.Parameters.Default.SeguridadEmpleadoCajaDescuento;
            cbPermitirHistorial.IsChecked = Pridabex.Windows.Parameters.Default.SeguridadClienteHistorial;
            cbPermitirSMS.IsChecked = Pridabex.Windows.Parameters.Default.SeguridadEnviarSms;
            cbPermitirConsumo.IsChecked = Pridabex.Windows.Parameters.Default.EmpleadoConsumo;
            cbPermitirModificarTicket.IsChecked = Pridabex.Windows.Parameters.Default.SeguridadEmpleadoModificarTicket;
            cbPermitirEntradaYSalida.IsChecked = Pridabex.Windows.Parameters.Default.RegistrarEntradaYSalida;
            cbActivarEmpleado.IsChecked = Pridabex.Windows.Parameters.Default.ActivarEmpleado;
            cbActivarPasswordVentas.IsChecked = Pridabex.Windows.Parameters.Default.ActivarPasswordVentas;
            cbActivarEmpleadoCajonVentas.IsChecked = Pridabex.Windows.Parameters.Default.ActivarEmpleadoCajonVentas;
            cbActivarPasswordCajonVentas.IsChecked = Pridabex.Windows.Parameters.Default.ActivarPasswordCajonVentas;
            cbPermitirVerVentasTodosEMpleados.IsChecked = Pridabex.Windows.Parameters.Default.VerPestanaVentasCaja;
        }

        private void cbActivarEmpleado_Checked(object sender, RoutedEventArgs e)
        {

            // Branches on the stored ActivarEmpleado setting, not on the sender's checked state,
            // so the result depends on that setting already holding the new value.
            if (Pridabex.Windows.Parameters.Default.ActivarEmpleado)
            { cbActivarPasswordVentas.Visibility = Visibility.Visible; }
            else
            {
                cbActivarPasswordVentas.Visibility = Visibility.Hidden;
                // The assignment both turns the stored setting off and yields false for the
                // checkbox, so the hidden option can't stay enabled.
                cbActivarPasswordVentas.IsChecked = (Pridabex.Windows.Parameters.Default.ActivarPasswordVentas = false);
            }
        }

        private void cbActivarEmpleadoCajonVentas_Checked(object sender, RoutedEventArgs e)
        {

            // Same pattern for the cash drawer: ActivarPasswordCajonVentas is visible only while
            // ActivarEmpleadoCajonVentas is on, and is forced off when it is off.
            if (Pridabex.Windows.Parameters.Default.ActivarEmpleadoCajonVentas)
            { cbActivarPasswordCajonVentas.Visibility = Visibility.Visible; }
            else
            {
                cbActivarPasswordCajonVentas.Visibility = Visibility.Hidden;
                cbActivarPasswordCajonVentas.IsChecked = (Pridabex.Windows.Parameters.Default.ActivarPasswordCajonVentas = false);
            }
        }

    }
}
