/*
 * Holds one bono still pending for a customer: the customer Guid and name, the BonoID and name,
 * and an optional expiry. These are public fields behind properties with no logic.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for BonoPendiente.
    /// </summary>
    public class BonoPendiente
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

        /// <summary>
        /// Cliente is a display string kept apart from ClienteID, and the class does not check that
        /// they refer to the same customer.
        /// </summary>
        public String _cliente;

        public String Cliente
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _cliente; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _cliente = value; }
        }

        /// <summary>
        /// BonoID is a non-nullable long, so it reads 0 if never set.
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
        /// FechaCaducidad is nullable, and comparing null with a date using &lt; or &gt; gives
        /// false. Test HasValue before deciding whether the bono has lapsed.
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
