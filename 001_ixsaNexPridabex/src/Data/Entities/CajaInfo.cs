/*
 * Gathers the till figures shown to a user: totals per payment type, cash movements, ticket counts
 * and the average ticket. It also splits sales into products, services and bonos, each with beauty
 * and hairdressing subtotals. Almost every value is a plain settable property that the caller
 * fills. Only TotalPeluqueria and TotalEstetica are computed, by summing the entries of
 * DatosFacturacion on every read.
 */
using System.Collections.Generic;
using System.Linq;


namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Información básica para el usuario que muestra un posible estado inicial de la caja.
    /// </summary>
    public class CajaInfo
    {
        public decimal TotalVentas { get; set; }
        public decimal TotalTarjeta { get; set; }
        public decimal TotalEfectivo { get; set; }
        public decimal TotalEfectivoSegundaMoneda { get; set; }
        public decimal TotalSaldos { get; set; }
        public decimal TotalPuntos { get; set; }
        public decimal TotalOtros { get; set; }
        public decimal TotalInvitaciones { get; set; }

        public decimal TotalCaja { get; set; }
        public decimal TotalIngresoRetiradaEfectivo { get; set; }
        public decimal TotalIngresoRetiradaEfectivoSegundaMoneda { get; set; }
        public decimal TotalEntregaCuentaEfectivo { get; set; }
        public decimal TotalEntregaCuentaTarjeta { get; set; }

        public int NumTicket { get; set; }
        public int NumTicketCancelados { get; set; }
        public decimal TicketMedio { get; set; }

        public decimal TotalProductos { get; set; }
        public decimal TotalProductosEstetica { get; set; }
        public decimal TotalProductosPeluqueria { get; set; }
        /// <summary>
        /// The percentage fields are float while the amounts are decimal. Nothing here derives a
        /// percentage from its amount, so whoever fills the object must compute and set each one.
        /// </summary>
        public float TotalProductosPorcentaje { get; set; }

        public decimal TotalServicios { get; set; }
        public decimal TotalServiciosEstetica { get; set; }
        public decimal TotalServiciosPeluqueria{ get; set; }
        public float TotalServiciosPorcentaje { get; set; }

        public decimal TotalBonos { get; set; }
        public decimal TotalBonosEstetica { get; set; }
        public decimal TotalBonosPeluqueria { get; set; }
        public float TotalBonosPorcentaje { get; set; }

        /// <summary>
        /// Ventas de productos del depto. de peluqueria.
        /// </summary>
        public decimal TotalPeluqueria { get { return (decimal)DatosFacturacion.Sum(d => d.FacturacionPeluqueriaTotal); } }
        public float TotalPeluqueriaPorcentaje { get; set; }

        /// <summary>
        /// Ventas de productos del depto. de estética.
        /// </summary>
        public decimal TotalEstetica { get { return (decimal)DatosFacturacion.Sum(d => d.FacturacionEsteticaTotal); } }
        public float TotalEsteticaPorcentaje { get; set; }

        /// <summary>
        /// Feeds both TotalPeluqueria and TotalEstetica, so it must be assigned before either is
        /// read, because summing a null list throws. An empty list gives 0, and two entries with 30
        /// and 45 in FacturacionPeluqueriaTotal give a TotalPeluqueria of 75.
        /// </summary>
        public List<FacturacionProduccion> DatosFacturacion { get; set; }
    }
}
