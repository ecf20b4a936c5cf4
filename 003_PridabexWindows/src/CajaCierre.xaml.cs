/*
 * Closes a cash register: the view model is built from the register's key, and each focused
 * decimal box becomes the on-screen keypad's target.
 */
using Pridabex.Windows.Controls;
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;

using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows
{
    /// <summary>
    /// Cierre de caja
    /// </summary>
    public partial class CajaCierre : Window
    {
        internal CajaCierre(CajaRowKey caja)
        {
            InitializeComponent();
            CajaCierreViewModel vm = new CajaCierreViewModel(caja);
            this.DataContext = vm;
        }

        private void TextBoxDecimal_GotFocus(object sender, RoutedEventArgs e)
        {
            // Sets the keypad's target element to the box that just received focus.
            tecNumeros.SetValue(TecladoNumerico.TargetUIElementProperty, sender);
        }
    }
}
