/*
 * Sales control whose edit boxes check limits and permissions before editing starts. Quantity
 * edits on lines tied to a client service bono are capped by the bono's remaining uses, fetched
 * through Service.Venta. Discount and price edits are refused unless a current user holds the
 * matching security permission.
 */
using ixsaNex.Pridabex.Data.Entities;
using Microsoft.AppCenter.Crashes;
using Pridabex.Biz;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Source;
using Pridabex.Windows.ViewModel;

using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using UserControl = System.Windows.Controls.UserControl;

namespace Pridabex.Windows
{
    /// <summary>
    /// Control para Ventas
    /// </summary>
    public partial class Ventas : UserControl
    {
        /// <summary>
        /// Set only by the internal constructor; null when the public parameterless constructor is
        /// used.
        /// </summary>
        readonly Pridabex.Windows.Source.VentaController _controller;

        /// <summary>
        /// Constructor especial para ventas
        /// </summary>
        internal Ventas(Pridabex.Windows.Source.VentaController controller)
            : this()
        {
            _controller = controller;
        }

        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public Ventas()
        {
            InitializeComponent();
        }

        private void EbCantidadVenta_EnteringEditMode(object sender, CancelEventArgs e)
        {
            // Each guard returns with the limits untouched, so lines without a
            // ClienteServicioBonoID keep their existing limits.
            if (sender is not Pridabex.Windows.Controls.EditBoxNumeric ebcantidad) { return; }
            if ((ebcantidad.DataContext as Pridabex.Windows.Source.TicketItemLine) is not { } ticketitemline) { return; }
            if (ticketitemline.ClienteServicioBonoID is not { } ClienteServicioBonoId) { return; }

            ClienteServicioBonoRowKey rowkey = new ClienteServicioBonoRowKey { ClienteServicioBonoID = ClienteServicioBonoId };
            ClienteServicioBonoRow clienteServicioBono = Service.Venta.GetClienteServicioBono(rowkey);

            ebcantidad.Minimum = 0;
            // Allows the current quantity plus the bono's unused uses; for example Value 2,
            // NumUsos 10 and NumUsosRealizados 7 give a maximum of 2 + 3 = 5.
            ebcantidad.Maximum = ebcantidad.Value + (clienteServicioBono.NumUsos - clienteServicioBono.NumUsosRealizados);
        }

        private void ebDescuento_EnteringEditMode(object sender, CancelEventArgs e)
        {
            if (sender is Pridabex.Windows.Controls.EditBoxDecimal)
            {
                // Editing is cancelled when no user is logged in or the user lacks the Descuentos
                // permission; other sender types leave e.Cancel unchanged.
                e.Cancel = Pridabex.Windows.Source.Security.Current == null || !Pridabex.Windows.Source.Security.IsUserAllowTo(Pridabex.Windows.Source.SecurityPermission.Descuentos);
            }
        }

        private void ebPVP_EnteringEditMode(object sender, CancelEventArgs e)
        {
            if (sender is Pridabex.Windows.Controls.EditBoxDecimal)
            {
                // Same rule as the discount box, checked against the EstablecerPrecio permission.
                e.Cancel = Pridabex.Windows.Source.Security.Current == null || !Pridabex.Windows.Source.Security.IsUserAllowTo(Pridabex.Windows.Source.SecurityPermission.EstablecerPrecio);
            }
        }
    }
}
