/*
 * Holds how many of one product or service a customer bought: the customer's Guid, the item's name
 * and an optional count.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class CantidadVentasProductosServiciosClienteHistory
    {
        public CantidadVentasProductosServiciosClienteHistory()
        {
        }
        public Guid _clienteID;
        /// <summary>
        /// A single name field covers both products and services, so the row itself does not say
        /// which kind of item it is.
        /// </summary>
        public string _nombreProdServ;
        public int? _cantidad;

        public Guid ClienteID
        {
            get { return this._clienteID; }
            set { this._clienteID = value; }
        }
        public string NombreProdServ
        {
            get { return this._nombreProdServ; }
            set { this._nombreProdServ = value; }
        }
        public int? Cantidad
        {
            get { return this._cantidad; }
            set { this._cantidad = value; }
        }
    }
}
