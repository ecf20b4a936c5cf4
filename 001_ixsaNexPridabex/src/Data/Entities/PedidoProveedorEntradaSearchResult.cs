/*
 * Describes one entry order in a search list. It has the same shape as PedidoProveedorSearchResult
 * plus an invoice number, but the supplier name property is called ProveedorNombre instead of
 * NombreProveedor, so code that binds by name must use the right one.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class PedidoProveedorEntradaSearchResult
    {
        public PedidoProveedorEntradaSearchResult()
        {

        }

        #region variables privadas
        /// <summary>
        /// The key shares its name and int type with ProveedorCompra.PedidoEntradaID.
        /// </summary>
        public int _pedidoEntradaID;
        public Guid _proveedorID;
        public DateTime _fechaHora;
        public string _proveedorNombre;
        public string _estadoNombre;
        /// <summary>
        /// The invoice number is free text and stays null until set.
        /// </summary>
        public string _numFactura;
        public decimal _total;
        #endregion

        #region Metodos publicos
        public int PedidoEntradaID
        {
            get { return this._pedidoEntradaID; }
            set { this._pedidoEntradaID = value; }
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
        public string ProveedorNombre
        {
            get { return this._proveedorNombre; }
            set { this._proveedorNombre = value; }
        }
        public string EstadoNombre
        {
            get { return this._estadoNombre; }
            set { this._estadoNombre = value; }
        }
        public string NumFactura
        {
            get { return this._numFactura; }
            set { this._numFactura = value; }
        }
        public decimal Total
        {
            get { return this._total; }
            set { this._total = value; }
        }
        #endregion
    }
}
