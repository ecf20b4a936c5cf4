/*
 * Holds one card payment in the register: the origin as text, the date, the amount, a ticket key
 * and the EsPagoTicket flag.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class CajaMovimientoTarjeta
    {
        public CajaMovimientoTarjeta()
        {
        }

        public string _origen;
        public DateTime _fecha;
        public decimal _importe;
        /// <summary>
        /// TicketID is a plain int and EsPagoTicket is stored separately. Nothing here ties one to
        /// the other, so a row may hold a TicketID of 0 with the flag either true or false.
        /// </summary>
        public int _ticketID;
        public bool _esPagoTicket;

        #region Propiedades

        public string Origen
        {
            get { return this._origen; }
            set { this._origen = value; }
        }
        public DateTime Fecha
        {
            get { return this._fecha; }
            set { this._fecha = value; }
        }
        public decimal Importe
        {
            get { return this._importe; }
            set { this._importe = value; }
        }
        public int TicketID
        {
            get { return this._ticketID; }
            set { this._ticketID = value; }
        }
        public bool EsPagoTicket
        {
            get { return this._esPagoTicket; }
            set { this._esPagoTicket = value; }
        }
        #endregion
    }
}
