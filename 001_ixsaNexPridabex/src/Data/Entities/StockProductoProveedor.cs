/*
 * Adds a supplier name to the stock row of StockProducto and inherits every product, stock and
 * grouping member unchanged, so an instance can be used wherever a StockProducto is expected.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for StockProductoProveedor.
    /// </summary>
    public class StockProductoProveedor : StockProducto
    {
        #region Private properties
        #endregion

        #region public properties
        public String _nombreProveedor;

        public String NombreProveedor
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombreProveedor; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombreProveedor = value; }
        }

        #endregion
    }
}
