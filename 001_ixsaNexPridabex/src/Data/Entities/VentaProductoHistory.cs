/*
 * Holds one product line of a sales summary: the product ID and name, units sold and their share,
 * cost, unit price, total sales and their share, and Beneficio. All figures are stored as given
 * and the class derives none of them, so the shares and Beneficio depend on whoever fills the row.
 * Each property reads and writes its own public field.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for VentaProductoHistory.
    /// </summary>
    public class VentaProductoHistory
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

        public String _nombre;

        public String Nombre
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombre; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombre = value; }
        }

        public Int32? _cantidadVendida;

        public Int32? CantidadVendida
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _cantidadVendida; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _cantidadVendida = value; }
        }

        /// <summary>
        /// PorcCantidadVendida and PorcTotalVentas are Double? and are never computed here. Nothing
        /// shows whether they hold fractions such as 0.25 or percentages such as 25, so match the
        /// filling code before showing them.
        /// </summary>
        public Double? _porcCantidadVendida;

        public Double? PorcCantidadVendida
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _porcCantidadVendida; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _porcCantidadVendida = value; }
        }

        public Decimal? _coste;

        public Decimal? Coste
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _coste; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _coste = value; }
        }

        /// <summary>
        /// Unlike the other money figures, _pvp is a non-nullable Decimal, so a row with no price
        /// reports 0 rather than null.
        /// </summary>
        public Decimal _pvp;

        public Decimal Pvp
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _pvp; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _pvp = value; }
        }

        /// <summary>
        /// TotalVentas is Decimal? and CantidadVendida is Int32?. Multiplying them as nullables
        /// gives null if either one is null.
        /// </summary>
        public Decimal? _totalVentas;

        public Decimal? TotalVentas
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentas; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentas = value; }
        }

        public Double? _porcTotalVentas;

        public Double? PorcTotalVentas
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _porcTotalVentas; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _porcTotalVentas = value; }
        }

        /// <summary>
        /// Beneficio is stored, not calculated. With Coste 7 and TotalVentas 20, this class still
        /// returns whatever was assigned, not any difference of the two.
        /// </summary>
        public Decimal? _beneficio;

        public Decimal? Beneficio
        {
            get { return _beneficio; }
            set { _beneficio = value; }
        }

        #endregion
    }
}
