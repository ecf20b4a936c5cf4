/*
 * Opens the cash-register opening window, binding a newly created CajaAperturaViewModel as its
 * data context.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;
using System.Windows;
using System.Windows.Controls;


namespace Pridabex.Windows
{
    /// <summary>
    /// Apertura de Caja
    /// </summary>
    public partial class CajaApertura : Window
    {   
        internal CajaApertura()
        {
            InitializeComponent();
            CajaAperturaViewModel vm = new CajaAperturaViewModel();
            this.DataContext = vm;
        }
    }
}
