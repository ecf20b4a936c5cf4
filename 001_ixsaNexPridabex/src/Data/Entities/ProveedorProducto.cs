/*
 * Carries one product as offered by a supplier: the link's own int key, the supplier and brand
 * Guids, the long product key, and name, cost, sale price, stock and reference. Each property
 * reads and writes its public field directly and adds no validation.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class ProveedorProducto
    {
        public ProveedorProducto()
        {
        }
        #region variables privadas
        public int _proveedorProductoID;
        public Guid _proveedorID;
        public long _productoID;
        public Guid _marcaID;
        public string _nombre;
        /// <summary>
        /// Cost is nullable while the sale price is not, so an unknown cost stays null but an unset
        /// Pvp reads as 0.
        /// </summary>
        public decimal? _coste;
        public decimal _pvp;
        /// <summary>
        /// Stock is a nullable double, so a fractional amount such as 2.5 is kept as given, and
        /// null stays distinct from 0.
        /// </summary>
        public double? _stock;
        public string _referencia;
        #endregion

        #region Métodos
        public int ProveedorProductoID
        {
            get { return this._proveedorProductoID; }
            set { this._proveedorProductoID = value; }
        }
        public Guid ProveedorID
        {
            get { return this._proveedorID; }
            set { this._proveedorID = value; }
        }
        public long ProductoID
        {
            get { return this._productoID; }
            set { this._productoID = value; }
        }
        public Guid MarcaID
        {
            get { return this._marcaID; }
            set { this._marcaID = value; }
        }
        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
        }
        public decimal? Coste
        {
            get { return this._coste; }
            set { this._coste = value; }
        }
        public decimal Pvp
        {
            get { return this._pvp; }
            set { this._pvp = value; }
        }
        public double? Stock
        {
            get { return this._stock; }
            set { this._stock = value; }
        }
        public string Referencia
        {
            get { return this._referencia; }
            set { this._referencia = value; }
        }
        #endregion
    }
}
