/*
 * Describes one product used by a servicio: the ProductosServicioID link, the product ID and name,
 * cost, price, stock, number of doses and dose consumption. It is the product-side counterpart of
 * ProductoServicios and shares the ProductosServicioID name with it. Both are passive holders with
 * properties over public fields.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for ServicioProductos.
    /// </summary>
    public class ServicioProductos
    {
        #region Private properties
        #endregion

        #region public properties
        public int _productosServicioID;

        public int ProductosServicioID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _productosServicioID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _productosServicioID = value; }
        }

        /// <summary>
        /// ProductoID is a non-nullable long, so an instance that was never filled reports 0 rather
        /// than null.
        /// </summary>
        public long _productoID;

        public long ProductoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _productoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _productoID = value; }
        }

        public String _nombre;

        public String Nombre
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombre; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombre = value; }
        }

        /// <summary>
        /// Coste and Pvp are separate Decimal? values with no rule linking them here. A margin such
        /// as Pvp 12 minus Coste 7 giving 5 must be worked out by the caller, and that subtraction
        /// yields null if either side is null.
        /// </summary>
        public Decimal? _coste;

        public Decimal? Coste
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _coste; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _coste = value; }
        }

        public Decimal? _pvp;

        public Decimal? Pvp
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _pvp; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _pvp = value; }
        }

        /// <summary>
        /// Stock, NumDosis and ConsumoDosis are Double?, so they can hold fractional amounts. No
        /// code here ties ConsumoDosis to NumDosis or lowers Stock when doses are used.
        /// </summary>
        public Double? _stock;

        public Double? Stock
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _stock; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _stock = value; }
        }

        public Double? _numDosis;

        public Double? NumDosis
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numDosis; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numDosis = value; }
        }

        public Double? _consumoDosis;

        public Double? ConsumoDosis
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _consumoDosis; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _consumoDosis = value; }
        }



        #endregion
    }
}
