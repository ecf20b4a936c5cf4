/*
 * Holds one product's stock row: the product ID and name, current, minimum and maximum stock,
 * cost, and the department, category and class the product belongs to, each as an ID with a
 * display name. StockProductoProveedor extends it with a supplier name, so code that takes
 * StockProducto also accepts those rows. Values live in public fields that are read and written
 * through properties, with no checks.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for StockProducto.
    /// </summary>
    public class StockProducto
    {
        #region Private properties
        #endregion

        #region public properties
        public long _productoID;

        public long ProductoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _productoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _productoID = value; }
        }

        public String _nombreProducto;

        public String NombreProducto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombreProducto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombreProducto = value; }
        }

        /// <summary>
        /// Stock, StockMinimo and StockMaximo are Double?. The class does not check Stock against
        /// the limits, or that StockMinimo is not above StockMaximo. A low-stock test must handle
        /// null first: with Stock 3 and StockMinimo null, 3 &lt; null is false in C#.
        /// </summary>
        public Double? _stock;

        public Double? Stock
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _stock; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _stock = value; }
        }

        public Double? _stockMinimo;

        public Double? StockMinimo
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _stockMinimo; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _stockMinimo = value; }
        }

        public Double? _stockMaximo;

        public Double? StockMaximo
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _stockMaximo; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _stockMaximo = value; }
        }

        /// <summary>
        /// DepartamentoID is a non-nullable int, so every row carries a department value, which is
        /// 0 if never set. CategoriaID and ClaseID are int? and can be null.
        /// </summary>
        public int _departamentoID;

        public int DepartamentoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _departamentoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _departamentoID = value; }
        }

        public string _nombreDepartamento;

        public string NombreDepartamento
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombreDepartamento; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombreDepartamento = value; }
        }

        /// <summary>
        /// When CategoriaID is null, this class does not clear or check NombreCategoria, so the two
        /// can disagree.
        /// </summary>
        public int? _categoriaID;

        public int? CategoriaID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _categoriaID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _categoriaID = value; }
        }

        public string _nombreCategoria;

        public string NombreCategoria
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombreCategoria; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombreCategoria = value; }
        }

        /// <summary>
        /// The class follows the same pairing: ClaseID may be null while NombreClase still holds
        /// text.
        /// </summary>
        public int? _claseID;

        public int? ClaseID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _claseID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _claseID = value; }
        }

        public string _nombreClase;

        public string NombreClase
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombreClase; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombreClase = value; }
        }

        /// <summary>
        /// Coste is decimal? while Stock is a double, so a stock value such as Coste times Stock
        /// needs an explicit cast on one side.
        /// </summary>
        public decimal? _coste;

        public decimal? Coste
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _coste; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _coste = value; }
        }

        #endregion
    }
}
