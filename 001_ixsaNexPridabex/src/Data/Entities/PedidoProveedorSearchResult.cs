/*
 * Describes one supplier order in a search list: its int key, the supplier's Guid and name, a
 * timestamp, the state as display text and the total. The fields are public, and each property
 * simply gets or sets its field.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class PedidoProveedorSearchResult
    {
        public PedidoProveedorSearchResult()
        {

        }

        #region variables privadas
        public int _pedidoProveedorID;
        public Guid _proveedorID;
        public DateTime _fechaHora;
        public string _nombreProveedor;
        /// <summary>
        /// The state is kept as a text name rather than a numeric code, and this type does no
        /// lookup on it.
        /// </summary>
        public string _estadoNombre;
        /// <summary>
        /// Total is a non-nullable decimal, so an order whose amount was never set reads as 0.
        /// </summary>
        public decimal _total;
        #endregion

        #region Metodos publicos
        public int PedidoProveedorID
        {
            get { return this._pedidoProveedorID; }
            set { this._pedidoProveedorID = value; }
        }
        public Guid ProveedorID
        {
            get { return this._proveedorID; }
            set { this._proveedorID = value; }
        }
        public DateTime FechaHora
        {
            get { return this._fechaHora; }
            set { this._fechaHora = value; }
        }
        public string NombreProveedor
        {
            get { return this._nombreProveedor; }
            set { this._nombreProveedor = value; }
        }
        public string EstadoNombre
        {
            get { return this._estadoNombre; }
            set { this._estadoNombre = value; }
        }
        public decimal Total
        {
            get { return this._total; }
            set { this._total = value; }
        }
        #endregion
    }
}
