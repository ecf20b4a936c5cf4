/*
 * Adds the ticket code to an invoice line. The code is stored as given and is null until assigned.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class FacturaLinea : FacturaLineaRow
    {
        private string _ticketCode;

        public string TicketCode
        {
            get
            {
                return _ticketCode;
            }
            set
            {
                _ticketCode = value;
            }
        }
    }
}
