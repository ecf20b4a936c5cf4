/*
 * Holds one point of a supplier order history: the supplier's Guid and name, an optional time and
 * an optional amount.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class PedidoHistory
    {
        public PedidoHistory()
        {
        }
        public Guid _proveedorID;
        /// <summary>
        /// Time and amount are nullable, so a row can name a supplier with neither set, and any
        /// sorting or summing code must handle null.
        /// </summary>
        public DateTime? _fechaHora;
        /// <summary>
        /// The name property here is NombreProveedor, whereas PedidoEntradaHistory uses
        /// ProveedorNombre for the same shape.
        /// </summary>
        public string _nombreProveedor;
        public decimal? _importe;

        public Guid ProveedorID
        {
            get { return this._proveedorID; }
            set { this._proveedorID = value; }
        }
        public DateTime? FechaHora
        {
            get { return this._fechaHora; }
            set { this._fechaHora = value; }
        }
        public string NombreProveedor
        {
            get { return this._nombreProveedor; }
            set { this._nombreProveedor = value; }
        }
        public decimal? Importe
        {
            get { return this._importe; }
            set { this._importe = value; }
        }
    }
}
