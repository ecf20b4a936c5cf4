using ixsaNex.Pridabex.Biz.Entity;
using System.Collections.Generic;

namespace Pridabex.Windows.Controls.Print
{
    /// <summary>
    /// Clase de la data para imprimir el ticket de la App
    /// </summary>
    public class AppointPrintData
    {
        /// <summary>
        /// Obtiene o establece cliente
        /// </summary>
        public string Cliente { get; set; }

        /// <summary>
        /// Obtiene o establece order empleado
        /// </summary>
        public string Empleado { get; set; }

        /// <summary>
        /// Fecha de cita
        /// </summary>
        public string Fecha { get; set; }

        /// <summary>
        /// Servicios de la cita
        /// </summary>
        public List<AgendaServicio> Servicios { get; set; }

        /// <summary>
        /// Comentario de la cita
        /// </summary>
        public string Comentario { get; set; }
    }
}
