/*
 * Holds one servicio still pending for a customer: the customer Guid and name, the servicio ID and
 * name, the remaining uses and an optional expiry. It matches BonoPendiente with NumUsosPendientes
 * added, and like it, holds values without checks.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for ServicioPendiente.
    /// </summary>
    public class ServicioPendiente
    {
        #region Private properties
        #endregion

        #region public properties
        public Guid _clienteID;

        public Guid ClienteID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _clienteID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _clienteID = value; }
        }

        public String _cliente;

        public String Cliente
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _cliente; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _cliente = value; }
        }

        /// <summary>
        /// Unlike in ClienteServicioPendiente, ServicioID here is a non-nullable long, so it reads
        /// 0 rather than null if never set.
        /// </summary>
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

        /// <summary>
        /// NumUsosPendientes is int?. Summing it across rows with + makes the total null once any
        /// row is null; for example, 2 + null + 3 gives null, so use GetValueOrDefault.
        /// </summary>
        public int? _numUsosPendientes;

        public int? NumUsosPendientes
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numUsosPendientes; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numUsosPendientes = value; }
        }

        /// <summary>
        /// FechaCaducidad may be null, and lifted comparisons with null are false, so filter lapsed
        /// rows with an explicit HasValue check.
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
