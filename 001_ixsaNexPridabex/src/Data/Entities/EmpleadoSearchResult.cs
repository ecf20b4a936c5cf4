/*
 * Holds one employee row returned by a search: identity, name parts, phone numbers, NIF, a text
 * Codigo and a nullable birth date. Each property passes straight through to the public field of
 * the same name with a leading underscore, so both refer to the same storage, and nothing is
 * validated. With no ToString override, display text falls back to the type name.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class EmpleadoSearchResult
	{
		#region Fields
        /// <summary>
        /// Guid.Empty until it is assigned.
        /// </summary>
        public System.Guid _empleadoID;
		public System.String _nombre;
		public System.String _apellidos;
		public System.String _telefonoFijo;
		public System.String _telefonoMovil;
        public System.String _nif;
        /// <summary>
        /// Text rather than a number, so a code such as "007" keeps its leading zeros.
        /// </summary>
        public System.String _codigo;
        /// <summary>
        /// Null when the birth date is unknown; when it is set, any time part is kept as given.
        /// </summary>
        public System.Nullable<DateTime> _fechaNacimiento;


        #endregion

		#region Properties

        public System.Guid EmpleadoID
        {
            get { return _empleadoID; }
            set { _empleadoID = value; }
        }

        public System.String Nombre
        {
            get
            {
                return _nombre;
            }
            set
            {
                _nombre = value;
            }
        }

        public System.String Apellidos
        {
            get
            {
                return _apellidos;
            }
            set
            {
                _apellidos = value;
            }
        }

        public System.String TelefonoFijo
        {
            get
            {
                return _telefonoFijo;
            }
            set
            {
                _telefonoFijo = value;
            }
        }

        public System.String TelefonoMovil
        {
            get
            {
                return _telefonoMovil;
            }
            set
            {
                _telefonoMovil = value;
            }
        }
        public System.String Nif
        {
            get
            {
                return _nif;
            }
            set
            {
                _nif = value;
            }
        }
        public System.String Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
            }
        }
        /// <summary>
        /// Returns the field as is, so callers must check HasValue before reading Value, which
        /// throws on null.
        /// </summary>
        public System.Nullable<DateTime> FechaNacimiento
        {
            get
            {
                return _fechaNacimiento;
            }
            set
            {
                _fechaNacimiento = value;
            }
        }

        #endregion
    }


}
