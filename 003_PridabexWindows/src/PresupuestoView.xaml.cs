/*
 * Code-behind for a WPF user control that keeps the controller passed to its internal constructor
 * and blocks editing of two decimal edit boxes unless the current user holds the matching
 * permission.
 */
using System.Windows;
using System.Windows.Controls;

using Pridabex.Windows.Controller;
using Pridabex.Windows.Source;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para PresupuestoView.xaml
    /// </summary>
    public partial class PresupuestoView : UserControl
    {
        #region Miembros privados

        PresupuestoController _controller;

        #endregion

        #region Constructores

        internal PresupuestoView(PresupuestoController controller) : this()
        {
            _controller = controller;
        }

        public PresupuestoView()
        {
            InitializeComponent();
        }

        #endregion

        #region Eventos Privados

        private void ebDescuento_EnteringEditMode(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is Pridabex.Windows.Controls.EditBoxDecimal)
            {
                // Cancel becomes true when there is no security context or
                // SecurityPermission.Descuentos is missing. Because || short-circuits,
                // IsUserAllowTo runs only when a context exists.
                e.Cancel = Security.Current == null || !Security.IsUserAllowTo(SecurityPermission.Descuentos);
            }
        }

        private void ebPVP_EnteringEditMode(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is Pridabex.Windows.Controls.EditBoxDecimal)
            {
                // Same rule, checked against SecurityPermission.EstablecerPrecio instead.
                e.Cancel = Security.Current == null || !Security.IsUserAllowTo(SecurityPermission.EstablecerPrecio);
            }
        }

        #endregion
    }
}
