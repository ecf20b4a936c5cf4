/*
 * Adds the product, service and bono rows to a quote line, each null unless assigned.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class PresupuestoLinea : PresupuestoLineaRow
    {
        public ProductoRow Producto { get; set; }
        public ServicioRow Servicio { get; set; }
        public BonoRow Bono { get; set; }
    }
}
