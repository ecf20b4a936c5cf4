/*
 * Holds one quote line and its key, with PresupuestoID tying the line to a PresupuestoRow. Amounts
 * are decimal while Descuento and PorcImpuesto are double, so combining them needs an explicit
 * conversion. ProductoID, ServicioID and BonoID are nullable.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    [Serializable]
    public class PresupuestoLineaRow
    {
        public int PresupuestoLineaID { get; set; }
        public int PresupuestoID { get; set; }
        public int Cantidad { get; set; }
        public int Bonificacion { get; set; }
        public double Descuento { get; set; }
        public decimal TotalLinea { get; set; }
        public decimal TotalImpuesto { get; set; }
        public double PorcImpuesto { get; set; }
        public decimal Pvp { get; set; }
        public Nullable<long> ProductoID { get; set; }
        public Nullable<long> ServicioID { get; set; }
        public Nullable<long> BonoID { get; set; }
    }

    [Serializable]
    public class PresupuestoLineaRowKey
    {
        public int PresupuestoLineaID { get; set; }
    }
}
