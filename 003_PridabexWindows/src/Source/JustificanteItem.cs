/*
 * Plain data holder with no logic: an int id, a Guid, a DateTime and seven decimal amounts, each
 * freely settable.
 */
using System;

namespace Pridabex.Windows.Source
{
    public class JustificanteItem
    {
        public int ClienteSaldoMovimientoId { get; set; }
        public Guid ClienteID { get; set; }
        public DateTime FechaHora { get; set; }
        /// <summary>
        /// No check links Total to the other amounts.
        /// </summary>
        public decimal Total { get; set; }
        public decimal Efectivo { get; set; }
        public decimal Tarjeta { get; set; }
        public decimal Puntos { get; set; }
        public decimal Invitacion { get; set; }
        public decimal Acumulado { get; set; }
        public decimal Cambio { get; set; }
    }
}
