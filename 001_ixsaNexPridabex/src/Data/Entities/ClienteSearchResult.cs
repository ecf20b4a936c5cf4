/*
 * Holds one client row returned by a search, with identity, name parts, phone numbers, NIF, a text
 * Codigo and a nullable Puntuacion. Unlike the photo variant its fields are private, so the
 * properties are the only way in, and each one stores or returns its field unchanged.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// There is no ToString override here, so any display that calls it gets Object.ToString, which
    /// is the full type name and not the client's name.
    /// </summary>
    public class ClienteSearchResult
	{
		#region Fields
        /// <summary>
        /// Defaults to Guid.Empty until it is set.
        /// </summary>
        private System.Guid _clienteID;
		private System.String _nombre;
		private System.String _apellidos;
		private System.String _telefonoFijo;
		private System.String _telefonoMovil;
		private System.String _nif;
        /// <summary>
        /// Codigo is text here, so leading zeros or letters are kept exactly as given.
        /// </summary>
        private System.String _codigo;
        /// <summary>
        /// Null means no score was set, which is different from a score of 0.
        /// </summary>
        private System.Nullable<int> _puntuacion;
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

        public System.Nullable<int> Puntuacion
        {
            get
            {
                return _puntuacion;
            }
            set
            {
                _puntuacion = value;
            }
        }

		#endregion
    }
}
