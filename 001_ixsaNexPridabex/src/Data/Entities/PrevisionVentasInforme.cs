/*
 * Holds one row of the sales estimate report: an agenda identifier with start and end times, the
 * customer and employee names, and a service count. ClienteID and the six Pvp totals are nullable,
 * so a missing customer or amount stays null instead of 0.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Fila que contiene datos para el informe de estimación de ventas.
    /// </summary>
    public class PrevisionVentasInforme
    {
        public int AgendaID { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public Nullable<Guid> ClienteID { get; set; }
        public string ClienteNombre { get; set; }
        public string EmpleadoNombre { get; set; }
        public string EmpleadoApellidos { get; set; }
        public int NumServicios { get; set; }
        public Nullable<decimal> PvpTotal { get; set; }
        public Nullable<decimal> PvpTotalWithImp1 { get; set; }
        public Nullable<decimal> PvpTotalWithImp2 { get; set; }
        public Nullable<decimal> PvpTotalWithImp3 { get; set; }
        public Nullable<decimal> PvpTotalWithImp4 { get; set; }
        public Nullable<decimal> PvpTotalWithImp5 { get; set; }
    }
}
