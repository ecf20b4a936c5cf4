/*
 * Holds one holiday span for an employee: its ID, the employee Guid, and start and end dates, as
 * plain fields behind properties with no checks.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for EmpleadoVacacion.
    /// </summary>
    public class EmpleadoVacacion
    {
        #region Private properties
        #endregion

        #region public properties
        public int _empleadoVacacionID;

        public int EmpleadoVacacionID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _empleadoVacacionID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _empleadoVacacionID = value; }
        }

        public Guid _empleadoID;

        public Guid EmpleadoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _empleadoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _empleadoID = value; }
        }

        /// <summary>
        /// FechaInicio and FechaFin are non-nullable DateTime values. The class does not check that
        /// FechaFin is on or after FechaInicio, and whether the end day counts is left to the
        /// caller. For example, subtracting a start on the 1st from an end on the 5th gives 4 days.
        /// </summary>
        public DateTime _fechaInicio;

        public DateTime FechaInicio
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fechaInicio; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fechaInicio = value; }
        }

        public DateTime _fechaFin;

        public DateTime FechaFin
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fechaFin; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fechaFin = value; }
        }

        #endregion
    }
}
