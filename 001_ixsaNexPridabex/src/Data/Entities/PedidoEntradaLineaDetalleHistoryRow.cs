/*
 * Holds one line of an entry order for display: the line and order keys, the long product key and
 * name, quantity, unit cost, VAT and RE percentages, discount and subtotal. Each value is stored
 * exactly as set. Nothing here works SubTotal out from the other fields, so a caller that changes
 * the quantity, cost or rates must update SubTotal itself.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class PedidoEntradaLineaDetalleHistoryRow
    {
        public PedidoEntradaLineaDetalleHistoryRow()
        {
        }

        #region variables privadas
        public int _pedidoEntradaLineaID;
        /// <summary>
        /// PedidoEntradaID links the line to its order. It shares its name and type with the key in
        /// ProveedorCompra and PedidoProveedorEntradaSearchResult.
        /// </summary>
        public int _pedidoEntradaID;
        public long _productoID;
        /// <summary>
        /// Quantity is a double here, whereas PedidoLineaDetalleHistoryRow uses int, so a
        /// fractional quantity fits only in this type.
        /// </summary>
        public double _cantidad;
        public decimal _coste;
        /// <summary>
        /// The percentages and the discount are double while Coste and SubTotal are decimal. C# has
        /// no implicit conversion between double and decimal, so any arithmetic mixing them needs
        /// an explicit cast.
        /// </summary>
        public double _porcIva;
        public double _porcRE;
        public double _descuento;
        public decimal _subTotal;
        public string _nombreProducto;
        #endregion

        public int PedidoEntradaLineaID
        {
            get { return this._pedidoEntradaLineaID; }
            set { this._pedidoEntradaLineaID = value; }
        }
        public int PedidoEntradaID
        {
            get { return this._pedidoEntradaID; }
            set { this._pedidoEntradaID = value; }
        }
        public long ProductoID
        {
            get { return this._productoID; }
            set { this._productoID = value; }
        }
        public double Cantidad
        {
            get { return this._cantidad; }
            set { this._cantidad = value; }
        }
        public decimal Coste
        {
            get { return this._coste; }
            set { this._coste = value; }
        }
        public double PorcIva
        {
            get { return this._porcIva; }
            set { this._porcIva = value; }
        }
        public double PorcRE
        {
            get { return this._porcRE; }
            set { this._porcRE = value; }
        }
        public double Descuento
        {
            get { return this._descuento; }
            set { this._descuento = value; }
        }
        public decimal SubTotal
        {
            get { return this._subTotal; }
            set { this._subTotal = value; }
        }
        public string NombreProducto
        {
            get { return this._nombreProducto; }
            set { this._nombreProducto = value; }
        }
    }
}
