/*
 * Holds one history point for supplier entry orders: the supplier's Guid and name, an optional
 * time and an optional amount. It has the same shape as PedidoHistory.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class PedidoEntradaHistory
    {
        public PedidoEntradaHistory()
        {
        }

        public Guid _proveedorID;
        public DateTime? _fechaHora;
        /// <summary>
        /// This property is named ProveedorNombre, so binding code written for PedidoHistory's
        /// NombreProveedor will not find it here.
        /// </summary>
        public string _proveedorNombre;
        /// <summary>
        /// Importe is nullable, and adding a null amount into a decimal? running total with +=
        /// leaves that total null.
        /// </summary>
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
        public string ProveedorNombre
        {
            get { return this._proveedorNombre; }
            set { this._proveedorNombre = value; }
        }
        public decimal? Importe
        {
            get { return this._importe; }
            set { this._importe = value; }
        }
    }
}
