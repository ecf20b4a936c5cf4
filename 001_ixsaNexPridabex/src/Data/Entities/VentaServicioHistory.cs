/*
 * Holds one servicio line of a sales summary in the same shape as the product and bono history
 * rows: ID, name, units sold and their share, unit price, total sales and their share. Unlike
 * VentaProductoHistory, it has no cost or profit fields. The values are only carried, and none is
 * derived or checked here.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for VentaServicioHistory.
    /// </summary>
    public class VentaServicioHistory
    {
        #region Private properties
        #endregion

        #region public properties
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

        public Int32? _cantidadVendida;

        public Int32? CantidadVendida
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _cantidadVendida; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _cantidadVendida = value; }
        }

        /// <summary>
        /// This is a Double? share of units sold, assigned from outside. The class does not keep it
        /// in line with CantidadVendida.
        /// </summary>
        public Double? _porcCantidadVendida;

        public Double? PorcCantidadVendida
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _porcCantidadVendida; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _porcCantidadVendida = value; }
        }

        /// <summary>
        /// This is a non-nullable Decimal, so an unset price reads as 0, while TotalVentas can be
        /// null.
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
        /// TotalVentas is stored on its own. With Pvp 15 and CantidadVendida 4, this class does not
        /// force it to 60.
        /// </summary>
        public Decimal? _totalVentas;

        public Decimal? TotalVentas
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentas; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentas = value; }
        }

        /// <summary>
        /// PorcTotalVentas is Double? while TotalVentas is Decimal?, so comparing or combining them
        /// needs an explicit cast.
        /// </summary>
        public Double? _porcTotalVentas;

        public Double? PorcTotalVentas
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _porcTotalVentas; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _porcTotalVentas = value; }
        }

        #endregion
    }
}
