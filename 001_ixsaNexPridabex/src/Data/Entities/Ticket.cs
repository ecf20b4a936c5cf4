/*
 * Extends the ticket row with its lines, its payments, the full customer object and a compensation
 * flag. Lines carry their product, service or bono rows, while payments are plain payment rows.
 * Both lists and the customer are null until assigned.
 */
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Modelo de datos usado para insertar un ticket, bien sea de corte de caja o de venta.
    /// </summary>
    public class Ticket : TicketRow
    {
        /// <summary>
        /// Lineas de productos.
        /// </summary>
        private List<TicketLinea> _lineas;

        /// <summary>
        /// Pagos de productos.
        /// </summary>
        private List<TicketPagoRow> _pagos;

        /// <summary>
        /// Cliente is independent of any customer identifier in the inherited row, so nothing here
        /// keeps the two in step.
        /// </summary>
        private Cliente _cliente;

        /// <summary>
        /// El ticket es uno de compensación.
        /// </summary>
        private bool _ticketCompensado;

        public List<TicketLinea> Lineas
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

        public List<TicketPagoRow> Pagos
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

        public Cliente Cliente
        {
            get
            {
                return _cliente;
            }
            set
            {
                _cliente = value;
            }
        }

        /// <summary>
        /// Defaults to false unless a caller sets it.
        /// </summary>
        public bool TicketCompensado
        {
            get
            {
                return _ticketCompensado;
            }
            set
            {
                _ticketCompensado = value;
            }
        }
    }
}
