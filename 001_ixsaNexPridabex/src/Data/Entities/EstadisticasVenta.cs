/*
 * Holds customer sales statistics: active and new customer counts, sales totals, ticket counts and
 * the average ticket, each split by men and women. The two sales percentages are computed from
 * TotalVentasClientes and the per-sex totals on first read. They are then cached in nullable
 * fields, unless a value was set explicitly first.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Información sobre los datos estadísticos de ventas.
    /// </summary>
    public class EstadisticasVenta
    {
        /// <summary>
        /// Null means not computed yet. Once the getter or the setter fills the field, every later
        /// read returns the stored value, so changing the totals afterwards does not change the
        /// percentage.
        /// </summary>
        private Nullable<decimal> _porcentajeVentasHombres;
        private Nullable<decimal> _porcentajeVentasMujeres;

        /// <summary>
        /// Número total de clientes activos en la base de datos.
        /// </summary>
        public int TotalClientesActivos { get; set; }

        /// <summary>
        /// Número de nuevos clientes.
        /// </summary>
        public int NuevosClientesTotal { get; set; }
        public int NuevosClientesHombre { get; set; }
        public int NuevosClientesMujer { get; set; }

        /// <summary>
        /// Venta de productos y servicios asociados a clientes.
        /// </summary>
        public decimal TotalVentasClientes { get; set; }
        public decimal TotalVentasHombre { get; set; }
        public decimal TotalVentasMujeres { get; set; }

        /// <summary>
        /// Información de tickets emitidos.
        /// </summary>
        public int NumTickets { get; set; }
        public int NumTicketsHombres { get; set; }
        public int NumTicketsMujeres { get; set; }

        /// <summary>
        /// Información de ticket medio.
        /// </summary>
        public decimal TicketMedio { get; set; }
        public decimal TicketMedioHombres { get; set; }
        public decimal TicketMedioMujeres { get; set; }

        public decimal PorcentajeVentasHombres {
            get
            {
                if (_porcentajeVentasHombres.HasValue)
                {
                    return _porcentajeVentasHombres.Value;
                }
                else
                {
                    // Guards the division: a total of zero or less gives 0 instead of dividing by
                    // zero.
                    if (TotalVentasClientes > 0)
                    {
                        // Multiplies before dividing to keep decimal precision, so 250 sold to men
                        // out of 1000 gives 25.
                        _porcentajeVentasHombres = (TotalVentasHombre * 100) / TotalVentasClientes;
                    }
                    else
                    {
                        _porcentajeVentasHombres = 0;
                    }

                    return _porcentajeVentasHombres.Value;
                }
            }
            set
            {
                _porcentajeVentasHombres = value;
            }
        }

        public decimal PorcentajeVentasMujeres
        {
            get
            {
                if (_porcentajeVentasMujeres.HasValue)
                {
                    return _porcentajeVentasMujeres.Value;
                }
                else
                {
                    if (TotalVentasClientes > 0)
                    {
                        // Same computation for women, so 750 out of 1000 gives 75. The two
                        // percentages add up to 100 only when TotalVentasHombre and
                        // TotalVentasMujeres add up to TotalVentasClientes.
                        _porcentajeVentasMujeres = (TotalVentasMujeres * 100) / TotalVentasClientes;
                    }
                    else
                    {
                        _porcentajeVentasMujeres = 0;
                    }

                    return _porcentajeVentasMujeres.Value;
                }
            }
            set
            {
                _porcentajeVentasMujeres = value;
            }
        }
    }
}
