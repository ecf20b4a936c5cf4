/*
 * Holds one calendar day: the date, a description, the schedule type as an ID and text, start and
 * end times for up to two working spans, and an Automatico flag. The times are strings, so this
 * class neither parses nor orders them, and comparing spans needs parsing by the caller. Each
 * value is kept in a public field behind a property.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for Calendario.
    /// </summary>
    public class Calendario
    {
        #region Private properties
        #endregion

        #region public properties
        /// <summary>
        /// Fecha is a non-nullable DateTime, so an unset row reports DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime _fecha;

        public DateTime Fecha
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fecha; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fecha = value; }
        }

        public String _calendarioDescripcion;

        public String CalendarioDescripcion
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _calendarioDescripcion; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _calendarioDescripcion = value; }
        }

        public int _tipoHorarioID;

        public int TipoHorarioID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _tipoHorarioID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _tipoHorarioID = value; }
        }

        public String _tipoHorarioDescripcion;

        public String TipoHorarioDescripcion
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _tipoHorarioDescripcion; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _tipoHorarioDescripcion = value; }
        }

        /// <summary>
        /// HoraInicio1 is declared with string and the other times with String. Both keywords name
        /// System.String, so the four time fields share one type.
        /// </summary>
        public string _horaInicio1;

        public string HoraInicio1
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _horaInicio1; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _horaInicio1 = value; }
        }

        /// <summary>
        /// Nothing checks that HoraFin1 comes after HoraInicio1. Plain string comparison orders
        /// "9:00" after "10:00", so parse the values before comparing them.
        /// </summary>
        public string _horaFin1;

        public String HoraFin1
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _horaFin1; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _horaFin1 = value; }
        }

        /// <summary>
        /// HoraInicio2 and HoraFin2 are strings that may be null, and the class never requires the
        /// second span.
        /// </summary>
        public string _horaInicio2;

        public String HoraInicio2
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _horaInicio2; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _horaInicio2 = value; }
        }

        public string _horaFin2;

        public String HoraFin2
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _horaFin2; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _horaFin2 = value; }
        }

        /// <summary>
        /// Automatico is a non-nullable bool, so rows that never set it report false.
        /// </summary>
        public bool _automatico;

        public bool Automatico
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _automatico; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _automatico = value; }
        }

        #endregion
    }
}
