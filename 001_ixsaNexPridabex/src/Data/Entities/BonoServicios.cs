/*
 * Holds one bono line with up to two servicios, each with an ID, name, price and quantity. The
 * first servicio's values are non-nullable and the second's are nullable, so the second slot is
 * the optional one. No member computes a line total, so callers read the two slots and combine
 * them.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for BonoServicios.
    /// </summary>
    public class BonoServicios
    {
        #region Private properties
        #endregion

        #region public properties
        /// <summary>
        /// BonoLineaID is a non-nullable int and is 0 on a new instance.
        /// </summary>
        public int _bonoLineaID;

        public int BonoLineaID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _bonoLineaID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _bonoLineaID = value; }
        }

        public long _servicioID1;

        public long ServicioID1
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _servicioID1; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _servicioID1 = value; }
        }

        public String _nombreServicio1;

        public String NombreServicio1
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombreServicio1; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombreServicio1 = value; }
        }

        /// <summary>
        /// PvpServicio1 and Cantidad1 are non-nullable, so a slot value such as 12.50 * 3 = 37.50
        /// can be worked out without null checks.
        /// </summary>
        public decimal _pvpServicio1;

        public decimal PvpServicio1
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _pvpServicio1; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _pvpServicio1 = value; }
        }

        public int _cantidad1;

        public int Cantidad1
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _cantidad1; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _cantidad1 = value; }
        }

        /// <summary>
        /// ServicioID2 is long? and may be null. When it is null, the class does not clear
        /// NombreServicio2, PvpServicio2 or Cantidad2.
        /// </summary>
        public long? _servicioID2;

        public long? ServicioID2
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _servicioID2; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _servicioID2 = value; }
        }

        public String _nombreServicio2;

        public String NombreServicio2
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombreServicio2; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombreServicio2 = value; }
        }

        /// <summary>
        /// PvpServicio2 * Cantidad2 is a lifted decimal? product that is null if either value is
        /// null. Adding it to the first slot's total without GetValueOrDefault makes the whole sum
        /// null; for example, 37.50 + null gives null.
        /// </summary>
        public decimal? _pvpServicio2;

        public decimal? PvpServicio2
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _pvpServicio2; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _pvpServicio2 = value; }
        }

        public int? _cantidad2;

        public int? Cantidad2
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _cantidad2; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _cantidad2 = value; }
        }

        #endregion
    }
}
