/*
 * Describes one row that ties a servicio to a product use: the link ID, the servicio ID and name,
 * its price, an average time and a dose consumption. It mirrors ServicioProductos, which carries
 * the product side under the same ProductosServicioID name. Both are plain holders with properties
 * over public fields and no checks.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for ProductoServicios.
    /// </summary>
    public class ProductoServicios
    {
        #region Private properties
        #endregion

        #region public properties
        /// <summary>
        /// ProductosServicioID is a non-nullable int, so a new instance reports 0 until it is set,
        /// and 0 cannot be told apart from an unset value.
        /// </summary>
        public int _productosServicioID;

        public int ProductosServicioID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _productosServicioID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _productosServicioID = value; }
        }

        public long _servicioID;

        public long ServicioID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _servicioID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _servicioID = value; }
        }

        public String _nombre;

        public String Nombre
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombre; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombre = value; }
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
        /// TiempoMedio is typed DateTime?, and this class does no conversion on it, so its value
        /// comes back exactly as it was assigned, or null.
        /// </summary>
        public DateTime? _tiempoMedio;

        public DateTime? TiempoMedio
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _tiempoMedio; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _tiempoMedio = value; }
        }

        /// <summary>
        /// ConsumoDosis is a Double?, so values such as 0.1 are stored in binary floating point and
        /// sums of them may show small rounding differences. The Decimal? Pvp does not have this
        /// issue.
        /// </summary>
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
