/*
 * Holds one line of a supplier order for display: the line and order keys, the product's long key
 * and name, quantity, unit cost, VAT and RE percentages, discount and subtotal. It mirrors
 * PedidoEntradaLineaDetalleHistoryRow except for the key names and an int quantity. Like that
 * type, it stores values without deriving any of them.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class PedidoLineaDetalleHistoryRow
    {
        public PedidoLineaDetalleHistoryRow()
        {
        }

        #region variables privadas
        public int _pedidoProveedorLineaID;
        /// <summary>
        /// PedidoProveedorID has the same name and type as the key in PedidoProveedorSearchResult.
        /// </summary>
        public int _pedidoProveedorID;
        public long _productoID;
        /// <summary>
        /// Cantidad is an int, so assigning a double quantity needs a cast, and the cast truncates:
        /// 2.7 becomes 2.
        /// </summary>
        public int _cantidad;
        public decimal _coste;
        public double _porcIva;
        public double _porcRE;
        /// <summary>
        /// Descuento is a double and Coste is a decimal, so code combining them must convert one
        /// explicitly. The result reaches SubTotal only if the caller assigns it.
        /// </summary>
        public double _descuento;
        public decimal _subTotal;
        public string _nombreProducto;
        #endregion

        #region Metodos publicos
        public int PedidoProveedorLineaID
        {
            get { return this._pedidoProveedorLineaID; }
            set { this._pedidoProveedorLineaID = value; }
        }
        public int PedidoProveedorID
        {
            get { return this._pedidoProveedorID; }
            set { this._pedidoProveedorID = value; }
        }
        public long ProductoID
        {
            get { return this._productoID; }
            set { this._productoID = value; }
        }
        public int Cantidad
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
        #endregion
    }
}
