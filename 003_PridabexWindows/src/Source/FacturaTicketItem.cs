/*
 * Wraps a TicketRow for display in a selectable list of tickets. It adds one mutable selection
 * flag, while code, ID, date and time, total and invoice ID are read-only values passed straight
 * through from the wrapped row.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;

namespace Pridabex.Windows.Source
{
    public class FacturaTicketItem
    {
        #region Members

        private bool _isSelected;
        private TicketRow _innerTicket;

        #endregion

        #region Constructors

        public FacturaTicketItem(TicketRow ticket, bool isSelected)
        {
            // The ticket is stored without a null check, so it must be non-null for the
            // pass-through getters to work.
            _innerTicket = ticket;
            _isSelected = isSelected;
        }

        /// <summary>
        /// Convenience constructor that starts the item unselected.
        /// </summary>
        public FacturaTicketItem(TicketRow ticket)
            : this(ticket, false)
        {
        }

        #endregion

        #region Public Properties

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public string TicketCode
        {
            get { return _innerTicket.TicketCode; }
        }

        public int TicketID
        {
            get { return _innerTicket.TicketID; }
        }

        public DateTime FechaHora
        {
            get { return _innerTicket.FechaHora; }
        }

        public decimal Total
        {
            get { return _innerTicket.Total; }
        }

        /// <summary>
        /// Nullable, and passed through unchanged from the row.
        /// </summary>
        public int? FacturaID
        {
            get { return _innerTicket.FacturaID; }
        }

        #endregion
    }
}
