/*
 * Extends the invoice row with its lines and the keys of the tickets it covers, and exposes the
 * employee and the customer as key objects. Lineas and TicketsKey are null until assigned.
 */
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class Factura : FacturaRow
    {
        private List<FacturaLinea> _lineas;
        private List<TicketRowKey> _ticketsKey;

        public List<FacturaLinea> Lineas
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

        public List<TicketRowKey> TicketsKey
        {
            get
            {
                return _ticketsKey;
            }
            set
            {
                _ticketsKey = value;
            }
        }

        public EmpleadoRowKey EmpleadoRowKey
        {
            get
            {
                // Builds a new key from the current EmpleadoID on every read, so editing the
                // returned key leaves the invoice unchanged. ClienteRowKey works the same way with
                // ClienteID.
                return new EmpleadoRowKey { EmpleadoID = EmpleadoID };
            }
        }

        public ClienteRowKey ClienteRowKey
        {
            get
            {
                return new ClienteRowKey { ClienteID = ClienteID };
            }
        }
    }
}
