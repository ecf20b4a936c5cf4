/*
 * Wraps one product row so a bound view can show and edit it. Edits to price, cost and stock are
 * written to the "Producto" table through Service.Common.Update, keyed by productoID, before the
 * in-memory row changes. Valor is derived from cost and stock. Change events are raised only for
 * "Valor", after a cost or stock edit.
 */
using System;
using System.ComponentModel;
using Pridabex.Windows.Cache;
using ixsaNex.Pridabex.Data.Entities;
using Telerik.Windows.Controls;


namespace Pridabex.Windows.Source
{
    class ProductoItem: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing row for every property; it is set once in a constructor and never replaced.
        /// </summary>
        private readonly ProductoRow _innerData;


        /// <summary>
        /// Takes the row from src and turns a null name into an empty string.
        /// </summary>
        public ProductoItem(ProductoItem src)
        {
            _innerData = src._innerData;
            if (string.IsNullOrEmpty(_innerData.Nombre))
            {
                _innerData.Nombre = string.Empty;
            }
        }

        /// <summary>
        /// Copies only the five search-result fields into a new row.
        /// </summary>
        public ProductoItem(ProductoSearchResult producto)
        {
            _innerData = new ProductoRow()
            {
                ProductoID = producto.ProductoID,
                Nombre = producto.Nombre,
                Pvp = producto.Pvp,
                Coste = producto.Coste,
                Stock = producto.Stock
            };
        }

        /// <summary>
        /// Loads the full row from the catalog service by key.
        /// </summary>
        public ProductoItem(ProductoRowKey producto)
        {
            _innerData = Service.Catalogo.GetProducto(producto);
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

        public decimal Pvp
        {
            get { return _innerData.Pvp; }
            // Persists only when the price actually changes; raises no change event, so bound
            // views are not told.
            set
            {
                if (value != _innerData.Pvp)
                {
                    Service.Common.Update("Producto", "pvp", value, "productoID", ProductoID);
                    _innerData.Pvp = value;
                }
            }
        }

        public decimal? Coste
        {
            get { return _innerData.Coste; }
            set
            {
                // The update goes out before the local assignment, so if Update throws, the row
                // keeps its old cost.
                if (value != _innerData.Coste)
                {
                    Service.Common.Update("Producto", "coste", value, "productoID", ProductoID);
                    _innerData.Coste = value;
                    // Announces "Valor" rather than "Coste", because the derived value depends on
                    // cost.
                    OnNotifyPropertyChanged("Valor");
                }
            }
        }

        public double? Stock
        {
            get { return _innerData.Stock; }
            set
            {
                if (value != _innerData.Stock)
                {
                    Service.Common.Update("Producto", "stock", value, "productoID", ProductoID);
                    _innerData.Stock = value;
                    // Rebuilds the low-stock list only after the new stock is stored in the row.
                    NotificationHoyCache.BuildBajoStockList();
                    OnNotifyPropertyChanged("Valor");
                }
            }
        }

        public decimal? Valor
        {
            get
            {
                // Both values must be present: cost 2.50 with stock 4 gives 10.00. If either is
                // null, the result is zero.
                if (_innerData.Coste.HasValue) 
                {
                    if(_innerData.Stock.HasValue)
                        return _innerData.Coste.Value * Convert.ToDecimal(_innerData.Stock.Value);
                }
                decimal d = new decimal();
                return decimal.TryParse("0", out d) ? d : 0;
            }
            // The setter is empty, so writes to Valor from a binding are ignored.
            set { }
        }

        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }
        }
        #endregion
    }
}
