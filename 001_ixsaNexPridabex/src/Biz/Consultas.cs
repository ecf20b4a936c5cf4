using System.Collections.Generic;

using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// Clase contenedora para el soporte de la consulta de pedido
    /// </summary>
    public class Consultas
    {
        /// <summary>
        /// Servicios añadidos al pedido cuyo proveedor pertenece al resultado de a consulta.
        /// </summary>
        public List<AgendaServiciosRow> ExistenServiciosAdded { get; set; }

        /// <summary>
        /// Servicios añadidos al pedido cuyo proveedor no pertenece al resultado de la consulta.
        /// </summary>
        public List<AgendaServiciosRow> NoExistenEnDb { get; set; }

        /// <summary>
        /// Servicios pertenecientes al resultado de la consulta que no han sido incorporados al pedido
        /// </summary>
        public List<AgendaServiciosRow> NoExisteEnListAdded { get; set; }
        
    }
}
