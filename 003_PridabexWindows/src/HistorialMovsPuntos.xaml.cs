/*
 * Window whose content comes from a HistorialMovsPuntosViewModel created for the given client ID.
 */
using Pridabex.Windows.ViewModel;
using System;
using System.Windows;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para HistorialMovsPuntos.xaml
    /// </summary>
    public partial class HistorialMovsPuntos : Window
    {
        internal HistorialMovsPuntos(Guid clienteID)
        {
            InitializeComponent();
            var vm = new HistorialMovsPuntosViewModel(clienteID);
            // The XAML bindings read from this view model.
            DataContext = vm;
        }
    }
}
