/*
 * Holds one invoice line and its key. FacturaID ties the line to an invoice and TicketLineaID ties
 * it to a ticket line. ProductoID, ServicioID and BonoID are nullable, so a line fills only the
 * reference that applies to it. Unlike the row, FacturaLineaRowKey is marked [Serializable] and
 * carries only the line identifier.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class FacturaLineaRow
    {
        public int FacturaLineaID { get; set; }
        public int FacturaID { get; set; }
        public int TicketLineaID { get; set; }
        public string ItemName { get; set; }
        public int Cantidad { get; set; }
        public int Bonificacion { get; set; }
        public double Descuento { get; set; }
        public decimal TotalLinea { get; set; }
        public decimal TotalImpuesto { get; set; }
        public decimal TotalBase { get; set; }
        public double PorcImpuesto { get; set; }
        public decimal PU { get; set; }
        public Nullable<long> ProductoID { get; set; }
        public Nullable<long> ServicioID { get; set; }
        public Nullable<long> BonoID { get; set; }
    }

    [Serializable]
    public class FacturaLineaRowKey
    {
        public int FacturaLineaID { get; set; }
    }
}
