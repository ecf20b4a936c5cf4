/*
 * Holds one upcoming appointment for a customer: the agenda identifier, start time, employee name,
 * service text, customer identifier and name, and a comment. All members are plain properties over
 * private fields with no logic.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Representa las próximas citar agendadas de clientes específicos.
    /// </summary>
    public class ProximasCitasRow
    {
        private int _agendaID;
        /// <summary>
        /// FechaInicio is not nullable and defaults to DateTime.MinValue if never set.
        /// </summary>
        private DateTime _fechaInicio;
        private string _nombreEmpleado;
        /// <summary>
        /// NombreServicio and NombresServicio are backed by different fields and never copy each
        /// other, so setting one leaves the other unchanged.
        /// </summary>
        private string _nombreServicio;
        private string _nombresServicio;
        /// <summary>
        /// ClienteID is nullable, so an appointment can exist without a linked customer.
        /// NombreCliente is then whatever text the caller sets.
        /// </summary>
        private Nullable<Guid> _clienteID;
        private string _comentario;
        /// <summary>
        /// Comentario and NombreCliente default to null, not to empty strings.
        /// </summary>
        private string _nombreCliente;

        public int AgendaID
        {
            get
            {
                return _agendaID;
            }
            set
            {
                _agendaID = value;
            }
        }

        public DateTime FechaInicio
        {
            get
            {
                return _fechaInicio;
            }
            set
            {
                _fechaInicio = value;
            }
        }

        public string NombreEmpleado
        {
            get
            {
                return _nombreEmpleado;
            }
            set
            {
                _nombreEmpleado = value;
            }
        }

        public string NombresServicio
        {
            get
            {
                return _nombresServicio;
            }
            set
            {
                _nombresServicio = value;
            }
        }

        public string NombreServicio
        {
            get
            {
                return _nombreServicio;
            }
            set
            {
                _nombreServicio = value;
            }
        }

        public Nullable<Guid> ClienteID
        {
            get
            {
                return _clienteID;
            }
            set
            {
                _clienteID = value;
            }
        }

        public string NombreCliente
        {
            get
            {
                return _nombreCliente;
            }
            set
            {
                _nombreCliente = value;
            }
        }

        public string Comentario
        {
            get
            {
                return _comentario;
            }
            set
            {
                _comentario = value;
            }
        }
    }
}
