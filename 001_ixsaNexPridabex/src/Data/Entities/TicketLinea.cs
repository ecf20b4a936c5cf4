/*
 * Adds product, service and bono rows to a ticket line, each null unless assigned.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class TicketLinea : TicketLineaRow
    {
        public ProductoRow Producto { get; set; }
        public ServicioRow Servicio { get; set; }
        public BonoRow Bono { get; set; }
    }
}
