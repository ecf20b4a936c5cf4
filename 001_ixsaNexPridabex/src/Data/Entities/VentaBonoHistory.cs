/*
 * Holds one bono line of a sales summary in the same form as VentaServicioHistory: BonoID, name,
 * units sold and their share, unit price, total sales and their share. Values pass through
 * properties over public fields with no calculation, so a list of these rows is only as consistent
 * as the code that fills it.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for VentaBonoHistory.
    /// </summary>
    public class VentaBonoHistory
    {
        #region Private properties
        #endregion

        #region public properties
        /// <summary>
        /// BonoID is a non-nullable long, so it cannot signal a missing bono, and an unset instance
        /// reports 0.
        /// </summary>
        public long _bonoID;

        public long BonoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _bonoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _bonoID = value; }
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
        /// This is an Int32? count. Summing rows with + gives null as soon as one row is null, so
        /// use GetValueOrDefault when totalling.
        /// </summary>
        public Int32? _cantidadVendida;

        public Int32? CantidadVendida
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _cantidadVendida; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _cantidadVendida = value; }
        }

        public Double? _porcCantidadVendida;

        public Double? PorcCantidadVendida
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _porcCantidadVendida; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _porcCantidadVendida = value; }
        }

        /// <summary>
        /// This is a non-nullable Decimal price next to the nullable counts. Pvp * CantidadVendida
        /// lifts to decimal? and is null whenever the count is null.
        /// </summary>
        public Decimal _pvp;

        public Decimal Pvp
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _pvp; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _pvp = value; }
        }

        public Decimal? _totalVentas;

        public Decimal? TotalVentas
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentas; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentas = value; }
        }

        /// <summary>
        /// This is a share of total sales stored as Double?, and nothing here scales or rounds it.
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
