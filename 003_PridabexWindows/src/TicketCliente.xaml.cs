using System.Windows;
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows
{
    /// <summary>
    /// Ticket del cliente
    /// </summary>
    public partial class TicketCliente
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ticketRowKey"></param>
        internal TicketCliente(TicketRowKey ticketRowKey): this(ticketRowKey,true)
        {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ticketRowKey"></param>
        /// <param name="mostrarFactura"></param>
        internal TicketCliente(TicketRowKey ticketRowKey, bool mostrarFactura)
        {
            // The invoice flag goes to the view model unchanged, and the one-argument constructor
            // always passes true.
            InitializeComponent();
            var vmodel = new TicketClienteViewModel(ticketRowKey, mostrarFactura);
            this.DataContext = vmodel;
        }
    }
}
