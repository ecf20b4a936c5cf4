/*
 * Shows the window for carrying out an appointment's service, binding a view model built from the
 * appointment as its data context.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;
using Pridabex.Windows.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridabex.Windows
{
    /// <summary>
    /// Ventana para ejecutar un servicio
    /// </summary>
    public partial class AgendaServicios : Window
    {
        internal AgendaServicios(PridabexAppointment app)
        {
            InitializeComponent();

            AgendaServiciosViewModel vm = new AgendaServiciosViewModel(app);
            this.DataContext = vm;

            // Return with no modifier in the product-code search box runs the view model's
            // KeyEnterCommand.
            txtSearchCodigoProducto.InputBindings.Add(new KeyBinding(vm.KeyEnterCommand, Key.Return, ModifierKeys.None));
            txtSearchNombreProducto.Focus();
        }
    }
}
