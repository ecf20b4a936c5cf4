/*
 * Holds one purchase from a supplier, keyed by a PedidoEntradaID. It carries the date, invoice
 * number, an optional discount, the tax base, the tax total and the grand total, and each property
 * passes straight through to its public field.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class ProveedorCompra
    {
        public ProveedorCompra()
        {

        }
        public int _pedidoEntradaID;
        public DateTime _fecha;
        public string _numFactura;
        /// <summary>
        /// Only the discount is nullable. When not set, the three money amounts read 0 and the date
        /// reads DateTime.MinValue.
        /// </summary>
        public double? _descuento;
        public decimal _baseImponible;
        public decimal _totalImpuesto;
        public decimal _total;

        public int PedidoEntradaID
        {
            get { return this._pedidoEntradaID; }
            set { this._pedidoEntradaID = value; }
        }
        public DateTime Fecha
        {
            get { return this._fecha; }
            set { this._fecha = value; }
        }

        public string NumFactura
        {
            get { return this._numFactura; }
            set { this._numFactura = value; }
        }
        public double? Descuento
        {
            get { return this._descuento; }
            set { this._descuento = value; }
        }
        public decimal BaseImponible
        {
            get { return this._baseImponible; }
            set { this._baseImponible = value; }
        }
        public decimal TotalImpuesto
        {
            get { return this._totalImpuesto; }
            set { this._totalImpuesto = value; }
        }
        /// <summary>
        /// Total is stored as given; nothing here checks that it equals BaseImponible plus
        /// TotalImpuesto.
        /// </summary>
        public decimal Total
        {
            get { return this._total; }
            set { this._total = value; }
        }
    }
}
