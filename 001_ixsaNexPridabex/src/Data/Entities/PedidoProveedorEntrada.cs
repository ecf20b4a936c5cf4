/*
 * Extends the receipt row of a supplier order with its receipt line rows. These are held as a
 * plain list reference that is null until a caller assigns one.
 */
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Pedido que se emite a un proveedor.
    /// </summary>
    public class PedidoProveedorEntrada : PedidoProveedorEntradaRow
    {
        private List<PedidoProveedorEntradaLineaRow> _lineas;

        public List<PedidoProveedorEntradaLineaRow> Lineas
        {
            get
            {
                return _lineas;
            }
            set
            {
                _lineas = value;
            }
        }
    }
}
