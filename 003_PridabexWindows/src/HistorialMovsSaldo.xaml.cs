/*
 * Shows a balance movement history, either for an ID and an employee flag or, in the date-only
 * constructor, for a date with an empty Guid and false.
 */
using Pridabex.Windows.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para HistorialMovsSaldo.xaml
    /// </summary>
    public partial class HistorialMovsSaldo : Window
    {
        internal HistorialMovsSaldo(DateTime fechaMovSaldo) : this(Guid.Empty, false, fechaMovSaldo)
        {
            
        }

        internal HistorialMovsSaldo(Guid guidID, bool empleado, DateTime? fechaMovSaldo = null, HistorialMovsSaldo hms = null)
        {
            InitializeComponent();

            // When a date is given, the window passes itself as hms, which replaces any argument
            // supplied.
            if (fechaMovSaldo != null)
            {
                hms = this;
            }

            HistorialMovsSaldoViewModel vm = new HistorialMovsSaldoViewModel(guidID, empleado, fechaMovSaldo, hms);

            DataContext = vm;
        }
    }
}
