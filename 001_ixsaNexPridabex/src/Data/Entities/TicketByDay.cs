/*
 * Holds per-day ticket totals: the ticket count, tax, taxable base, total and the amount paid by
 * each payment type. The properties use lowercase names, unlike the other classes here. All
 * amounts are decimal, and nothing checks that the payment amounts add up to total.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Agrupa los tickets por día.
    /// </summary>
    public class TicketByDay
    {
        public int numTicket { get; set; }
        public DateTime day { get; set; }
        public decimal importeImpuesto { get; set; }
        public decimal baseImponible { get; set; }
        public decimal total { get; set; }
        public decimal pagoTarjeta { get; set; }
        public decimal pagoEfectivo { get; set; }
        public decimal pagoCredito { get; set; }
        public decimal pagoPuntos { get; set; }
        public decimal pagoInvitacion { get; set; }
        public decimal pagoOtros { get; set; }
    }
}
