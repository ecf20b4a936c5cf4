/*
 * Holds one sale in a customer's history: the customer's Guid, an optional time and an optional
 * amount.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class VentaClienteHistory
    {
        public VentaClienteHistory()
        {
        }
        public Guid _clienteID;
        public DateTime? _fechaHora;
        /// <summary>
        /// Adding a null amount into a decimal? running total makes that total null, so code
        /// summing these rows must handle null.
        /// </summary>
        public decimal? _importe;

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
        public decimal? Importe
        {
            get { return this._importe; }
            set { this._importe = value; }
        }
    }
}
