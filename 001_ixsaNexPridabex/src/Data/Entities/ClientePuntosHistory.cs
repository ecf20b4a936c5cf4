/*
 * Holds one movement of a customer's loyalty points: its ID, the time, the points moved, the
 * running total, whether the points have lapsed, and when. Values are stored as given in public
 * fields behind properties. Nothing here adds Puntos into PuntosAcumulados or sets the lapse
 * fields together.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for ClientePuntosHistory.
    /// </summary>
    public class ClientePuntosHistory
    {
        #region Private properties
        #endregion

        #region public properties
        public int _clientePuntosMovimientoID;

        public int ClientePuntosMovimientoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _clientePuntosMovimientoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _clientePuntosMovimientoID = value; }
        }

        public DateTime _fechaHora;

        public DateTime FechaHora
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fechaHora; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fechaHora = value; }
        }

        /// <summary>
        /// Puntos and PuntosAcumulados are doubles, so fractional points are possible. The class
        /// does not check that a row's PuntosAcumulados equals the previous total plus Puntos; for
        /// example, going from 50 with +10 to 60 must be set by the caller.
        /// </summary>
        public double _puntos;

        public double Puntos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _puntos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _puntos = value; }
        }

        public double _puntosAcumulados;

        public double PuntosAcumulados
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _puntosAcumulados; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _puntosAcumulados = value; }
        }

        /// <summary>
        /// IsPuntosCaducados and FechaCaducado are independent, so a true flag may come with a null
        /// date. Check both.
        /// </summary>
        public bool _isPuntosCaducados;

        public bool IsPuntosCaducados
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _isPuntosCaducados; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _isPuntosCaducados = value; }
        }

        public DateTime? _fechaCaducado;

        public DateTime? FechaCaducado
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fechaCaducado; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fechaCaducado = value; }
        }

        #endregion
    }
}
