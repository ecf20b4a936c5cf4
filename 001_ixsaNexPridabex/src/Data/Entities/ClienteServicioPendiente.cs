/*
 * Holds one servicio that a customer still has from a bono: the link ID, the servicio ID and name,
 * total and remaining uses, and expiry. All values except the link ID are nullable and none is
 * checked, so callers must handle null before comparing uses or dates.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for ClienteServicioPendiente.
    /// </summary>
    public class ClienteServicioPendiente
    {
        #region Private properties
        #endregion

        #region public properties
        public int _clienteServicioBonoID;

        public int ClienteServicioBonoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _clienteServicioBonoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _clienteServicioBonoID = value; }
        }

        public long? _servicioID;

        public long? ServicioID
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

        /// <summary>
        /// NumUsos and NumUsosPendientes are separate int? values, and the class does not keep
        /// NumUsosPendientes at or below NumUsos. With 10 and 3, the 7 used uses appear only if the
        /// caller subtracts, and 10 - null gives null.
        /// </summary>
        public int? _numUsos;

        public int? NumUsos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numUsos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numUsos = value; }
        }

        public int? _numUsosPendientes;

        public int? NumUsosPendientes
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numUsosPendientes; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numUsosPendientes = value; }
        }

        /// <summary>
        /// FechaCaducidad is DateTime?. A lifted comparison such as FechaCaducidad &lt;
        /// DateTime.Now is false when it is null, so a null expiry never reads as lapsed that way.
        /// </summary>
        public DateTime? _fechaCaducidad;

        public DateTime? FechaCaducidad
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fechaCaducidad; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fechaCaducidad = value; }
        }

        #endregion
    }
}
