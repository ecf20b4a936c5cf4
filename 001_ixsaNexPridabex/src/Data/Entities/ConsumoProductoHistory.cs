/*
 * Records one product consumption by an employee: its int key, the employee's Guid and nickname,
 * the time, the quantity, and the product's name and long key. The properties read and write the
 * public fields without checks.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class ConsumoProductoHistory
    {
        public ConsumoProductoHistory()
        {
        }

        #region variables privadas
        public int _consumoProductoID;
        public Guid _empleadoID;
        public DateTime _fechaHora;
        public string _apodoEmpleado;
        /// <summary>
        /// Quantity is a whole int here, while stock in ProveedorProducto and AlarmaProducto is a
        /// double, so a fractional consumption cannot be stored in this type.
        /// </summary>
        public int _cantidad;
        public string _productoNombre;
        /// <summary>
        /// ProductoID is a long, the same key type that ProveedorProducto and AlarmaProducto use.
        /// </summary>
        public long _productoID;
        #endregion

        #region Metodos publicos
        public int ConsumoProductoID
        {
            get { return this._consumoProductoID; }
            set { this._consumoProductoID = value; }
        }
        public Guid EmpleadoID
        {
            get { return this._empleadoID; }
            set { this._empleadoID = value; }
        }
        public DateTime FechaHora
        {
            get { return this._fechaHora; }
            set { this._fechaHora = value; }
        }
        public string ApodoEmpleado
        {
            get { return this._apodoEmpleado; }
            set { this._apodoEmpleado = value; }
        }
        public int Cantidad
        {
            get { return this._cantidad; }
            set { this._cantidad = value; }
        }
        public string ProductoNombre
        {
            get { return this._productoNombre; }
            set { this._productoNombre = value; }
        }
        public long ProductoID
        {
            get { return this._productoID; }
            set { this._productoID = value; }
        }
        #endregion
    }
}
