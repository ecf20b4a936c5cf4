/*
 * Shows a window of upcoming appointments for one client, whose ID is handed to the view model
 * that becomes the window's data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
    /// <summary>
    /// Próximas citas
    /// </summary>
    public partial class ProximasCitas : Window
    {
        internal ProximasCitas(Guid clienteID)
        {
            InitializeComponent();
            var oModel = new ProximasCitasViewModel(clienteID);
            this.DataContext = oModel;
        }
    }
}
