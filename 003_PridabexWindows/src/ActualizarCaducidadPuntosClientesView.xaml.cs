/*
 * Hosts the window that updates clients' points expiry; the constructor hands both flags to a new
 * view model and binds it, and the Closing handler asks that view model whether closing is
 * allowed.
 */
using Pridabex.Windows.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Pridabex.Windows
{
    /// <summary>
    /// Ventana de actualización de Puntos
    /// </summary>
    public partial class ActualizarCaducidadPuntosClientesView : Window
    {
        ActualizarCaducidadPuntosClientesViewModel vm;

        /// <summary>
        /// Constructor de visualización
        /// </summary>
        internal ActualizarCaducidadPuntosClientesView(bool soloSiNoActualizadoHoy, bool recalcularPuntosCaducados)
        {
            InitializeComponent();

            vm = new ActualizarCaducidadPuntosClientesViewModel(soloSiNoActualizadoHoy, recalcularPuntosCaducados);
            
            this.DataContext = vm;
        }

        void ActualizarCaducidadPuntosClientesView_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled whenever CanClose returns false, so the window stays open.
            e.Cancel = !vm.CanClose();
        }
    }
}
