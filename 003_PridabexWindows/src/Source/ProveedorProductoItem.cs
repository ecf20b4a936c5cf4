/*
 * Wraps one supplier-product row for binding. Edits to Coste and Referencia are written to the
 * "ProveedorProducto" table by ProveedorProductoID and then raise their own change event. The
 * other properties change only the in-memory row.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.ComponentModel;

namespace Pridabex.Windows.Source
{
    class ProveedorProductoItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the row object passed in by the caller; it is not copied.
        /// </summary>
        private readonly ProveedorProducto _innerData;

        public ProveedorProductoItem(ProveedorProducto proveedorProducto)
        {
            _innerData = proveedorProducto;
        }

        public int ProveedorProductoID
        {
            get { return _innerData.ProveedorProductoID; }
            set { _innerData.ProveedorProductoID = value; }
        }

        public long ProductoID
        {
            get { return _innerData.ProductoID; }
            set { _innerData.ProductoID = value; }
        }

        public string Nombre
        {
            get { return _innerData.Nombre; }
            set { _innerData.Nombre = value; }
        }

        public decimal? Coste
        {
            get { return _innerData.Coste; }
            set
            {
                // Persists and notifies only when the cost differs, so setting the same value does
                // no database write.
                if (value != _innerData.Coste)
                {
                    Service.Common.Update("ProveedorProducto", "Coste", value, "ProveedorProductoID", ProveedorProductoID);
                    _innerData.Coste = value;
                    OnNotifyPropertyChanged("Coste");
                }
            }
        }

        public decimal Pvp
        {
            get { return _innerData.Pvp; }
            // Changes the in-memory value only; nothing is persisted or announced.
            set { _innerData.Pvp = value; }
        }

        public double? Stock
        {
            get { return _innerData.Stock; }
            // Same as Pvp: an in-memory change with no database write.
            set { _innerData.Stock = value; }
        }

        public string Referencia
        {
            get { return _innerData.Referencia; }
            set
            {
                // Compared with string equality; switching between null and an empty string still
                // counts as a change and is persisted.
                if( value != _innerData.Referencia)
                {
                    Service.Common.Update("ProveedorProducto", "referencia", value, "ProveedorProductoID", ProveedorProductoID);
                    _innerData.Referencia = value;
                    OnNotifyPropertyChanged("Referencia");
                }
            }
        }

        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged(String propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged == null)
                return;

            var args = new PropertyChangedEventArgs(propertyName);
            PropertyChanged(this, args);
        }

        #endregion
    }
}
