/*
 * Wraps only a ticket's int key in a property over a public field; the key reads 0 until set.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class TicketOpen
    {
        public TicketOpen()
        {
        }
        public int _ticketID;

        public int TicketID
        {
            get { return this._ticketID; }
            set { this._ticketID = value; }
        }

    }
}
