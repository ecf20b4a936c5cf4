/*
 * Extends a supplier order row with its line rows. Lineas is a plain settable list reference and
 * is null until a caller assigns one.
 */
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Pedido que se emite a un proveedor.
    /// </summary>
    public class PedidoProveedor : PedidoProveedorRow
    {
        private List<PedidoProveedorLineaRow> _lineas;

        public List<PedidoProveedorLineaRow> Lineas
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
