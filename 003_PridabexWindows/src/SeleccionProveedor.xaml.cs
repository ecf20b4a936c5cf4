/*
 * Dialog for choosing a supplier, with the view model as its data context; the view model's Close
 * event ends the dialog with DialogResult true.
 */
using System;
using System.Windows;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
    /// <summary>
    /// Seleccionar Proveedor
    /// </summary>
    public partial class SeleccionProveedor : Window
    {
        internal SeleccionProveedor()
        {
            InitializeComponent();
            SeleccionProveedorViewModel = new SeleccionProveedorViewModel();
            SeleccionProveedorViewModel.Close += VmClose;
            this.DataContext = SeleccionProveedorViewModel;
        }

        public SeleccionProveedorViewModel SeleccionProveedorViewModel { get; private set; }

        private void VmClose(object sender, EventArgs e)
        {
            // Unsubscribes before closing, then sets DialogResult on the window's dispatcher
            // thread, which closes a window opened with ShowDialog.
            SeleccionProveedorViewModel.Close -= VmClose;
            Dispatcher.Invoke(new Action(() =>
            {
                DialogResult = true;
            }));
        }
    }
}
