/*
 * Holds one entry of the ticket list for a range of days: the identifier, code, date and time,
 * taxable base, tax and total. Each property reads and writes a private field with no logic.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Datos básicos para crear una lista con los tickets emitidos durante un intervalo de días dado.
    /// </summary>
    public class TicketHistory
    {
        private int _ticketID;
        /// <summary>
        /// TicketCode is text kept beside the numeric TicketID, and both are stored as given.
        /// </summary>
        private string _ticketCode;
        /// <summary>
        /// FechaHora is not nullable, so an unset entry carries DateTime.MinValue.
        /// </summary>
        private DateTime _fechaHora;
        /// <summary>
        /// The three amounts are nullable, so a ticket without a computed amount keeps null rather
        /// than 0. Callers that sum them must handle null, for example with GetValueOrDefault.
        /// </summary>
        private Nullable<decimal> _baseImponible;
        private Nullable<decimal> _importeImpuesto;
        private Nullable<decimal> _total;

        public int TicketID
        {
            get
            {
                return _ticketID;
            }
            set
            {
                _ticketID = value;
            }
        }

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

        public DateTime FechaHora
        {
            get
            {
                return _fechaHora;
            }
            set
            {
                _fechaHora = value;
            }
        }

        public Nullable<decimal> BaseImponible
        {
            get
            {
                return _baseImponible;
            }
            set
            {
                _baseImponible = value;
            }
        }

        public Nullable<decimal> ImporteImpuesto
        {
            get
            {
                return _importeImpuesto;
            }
            set
            {
                _importeImpuesto = value;
            }
        }

        public Nullable<decimal> Total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
            }
        }
    }
}
