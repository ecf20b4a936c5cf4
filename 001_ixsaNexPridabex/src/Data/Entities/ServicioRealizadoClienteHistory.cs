/*
 * Holds one service done for a customer: the customer's Guid, an optional time and the service as
 * plain text.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class ServicioRealizadoClienteHistory
    {
        public ServicioRealizadoClienteHistory()
        {
        }
        public Guid _clienteID;
        public DateTime? _fechaHora;
        /// <summary>
        /// The service is held as a name string, not a key, so this type alone cannot link a row
        /// back to a service record.
        /// </summary>
        public string _servicio;

        public Guid ClienteID
        {
            get { return this._clienteID; }
            set { this._clienteID = value; }
        }
        public DateTime? FechaHora
        {
            get { return this._fechaHora; }
            set { this._fechaHora = value; }
        }
        public string Servicio
        {
            get { return this._servicio; }
            set { this._servicio = value; }
        }
    }
}
