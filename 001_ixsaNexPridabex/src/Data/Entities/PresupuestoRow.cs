/*
 * Holds a quote header and its key, both marked [Serializable]. The customer and the employee are
 * referenced by Guid. EmpleadoTicketID and TicketID are nullable and stay null until they are set.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    [Serializable]
    public class PresupuestoRow
    {
        public int PresupuestoID { get; set; }
        public string PresupuestoCode { get; set; }
        public Guid ClienteID { get; set; }
        public Guid EmpleadoID { get; set; }
        public DateTime Fecha { get; set; }
        public decimal ImporteImpuesto { get; set; }
        public decimal Total { get; set; }
        public Nullable<Guid> EmpleadoTicketID { get; set; }
        public double DescuentoGeneral { get; set; }
        public Nullable<int> TicketID { get; set; }
    }

    [Serializable]
    public class PresupuestoRowKey
    {
        public int PresupuestoID { get; set; }
    }
}
