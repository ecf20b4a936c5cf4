/*
 * Extends a balance movement row with its list of payment rows. Pagos is a plain reference with no
 * default, so it is null until a caller assigns a list.
 */
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Modelo usado para operar sobre movimientos de saldo.
    /// </summary>
    public class ClienteSaldoMovimiento : ClienteSaldoMovimientoRow
    {
        private List<ClienteSaldoMovimientoPagoRow> _pagos;

        public List<ClienteSaldoMovimientoPagoRow> Pagos
        {
            get
            {
                return _pagos;
            }
            set
            {
                _pagos = value;
            }
        }
    }
}
