/*
 * Dialog window that wraps the three rows it is given in a view model set as its data context, and
 * closes with a true dialog result when that view model raises Close.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for SelectorClasificacion.xaml
    /// </summary>
    public partial class SelectorClasificacion : Window
    {
        internal SelectorClasificacion(ProductoRow producto, ServicioRow servicio, BonoRow bono)
        {
            this.InitializeComponent();
            var vm = new SelectorClasificacionViewModel()
            {
                Producto = producto,
                Servicio = servicio,
                Bono = bono,
            };
            vm.Close += this.VmClose;
            DataContext = vm;
        }

        private void VmClose(object sender, EventArgs e)
        {
            var vm = sender as SelectorClasificacionViewModel;
            // Detaching first stops the view model from keeping the window alive through this
            // handler.
            if (vm != null) vm.Close -= this.VmClose;
            // Dispatcher.Invoke sets the result on the window's UI thread, since Close may be
            // raised from another thread.
            this.Dispatcher.Invoke(() => { this.DialogResult = true; });
        }
    }
}
