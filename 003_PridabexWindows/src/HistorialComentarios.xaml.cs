/*
 * Window for one client's comment history, whose content comes from a view model created for the
 * given client ID.
 */
using Pridabex.Windows.ViewModel;
using System;
using System.Windows;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para HistorialComentarios.xaml
    /// </summary>
    public partial class HistorialComentarios : Window
    {
        internal HistorialComentarios(Guid clienteID)
        {
            InitializeComponent();
            var vm = new HistorialComentariosViewModel(clienteID);
            // The XAML bindings read from this view model.
            DataContext = vm;
        }
    }
}
