/*
 * Carries one client row for searches that also show a picture: identity, name parts, phone
 * numbers, NIF, a nullable Sexo flag, the photo bytes and a nullable date. Every property only
 * reads or writes its backing field, with no checks or conversions. The fields are public as well,
 * so a value set through one can be read through the other. ToString gives the text shown for the
 * client.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class ClienteFotoSearchResult
	{
		#region Fields
        /// <summary>
        /// Until it is set, ClienteID is Guid.Empty, because Guid is a value type.
        /// </summary>
        public System.Guid _clienteID;
		public System.String _nombre;
		public System.String _apellidos;
		public System.String _telefonoFijo;
		public System.String _telefonoMovil;
        public System.String _nif;
        /// <summary>
        /// Three states: true, false, or null when no value was loaded.
        /// </summary>
        public System.Nullable<bool> _sexo;
        /// <summary>
        /// The setter keeps the caller's array reference rather than a copy, so later changes to
        /// that array show through Foto.
        /// </summary>
        public System.Byte[] _foto;
        /// <summary>
        /// Null means no date was set; there is no default date.
        /// </summary>
        public System.Nullable<DateTime> _fecha;
        #endregion

        #region Properties

        public System.Guid ClienteID
        {
            get { return _clienteID; }
            set { _clienteID = value; }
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

        public System.Nullable<bool> Sexo
        {
            get
            {
                return _sexo;
            }
            set
            {
                _sexo = value;
            }
        }

        public System.Byte[] Foto
        {
            get
            {
                return _foto;
            }
            set
            {
                _foto = value;
            }
        }

        public System.Nullable<DateTime> Fecha
        {
            get
            {
                return _fecha;
            }
            set
            {
                _fecha = value;
            }
        }
        
        #endregion


        public override string ToString()
        {
            // A null part interpolates as empty text. Nombre "Ana" with a null Apellidos gives
            // "Ana " with a trailing space, and both null give a single space.
            return $"{this.Nombre} {this.Apellidos}";
        }
    }


}
