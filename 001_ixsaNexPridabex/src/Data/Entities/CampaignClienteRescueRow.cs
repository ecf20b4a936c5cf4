/*
 * Describes one customer entry of a campaign. It holds the campaign and customer identifiers, the
 * customer's name, surnames, mail and mobile number, a template text, a medium identifier and the
 * result of running the entry. Every member is a plain property over a private field with no
 * checks, so the values are exactly what the code filling the row writes.
 */
using System;
using System.Runtime.Serialization;

namespace ixsaNex.Pridabex.Data.Entities
{
    [DataContract]
    public class CampaignClienteRescueRow
    {
        private int _campaignClienteID;
        private int _campaignID;
        /// <summary>
        /// ClienteID is a non-nullable Guid, so an unassigned row carries Guid.Empty rather than
        /// null.
        /// </summary>
        private Guid _clienteID;
        /// <summary>
        /// The template text is stored as given, and the class does no substitution of customer
        /// data into it.
        /// </summary>
        private string _clientePlantilla;
        /// <summary>
        /// MedioID defaults to 0 when unset, and nothing here restricts its range.
        /// </summary>
        private int _medioID;
        private string _clienteNombre;
        private string _clienteApellidos;
        private string _clienteMail;
        private string _clienteTelefonoMovil;
        /// <summary>
        /// Nullable, so an entry without an execution time keeps null instead of DateTime.MinValue.
        /// </summary>
        private Nullable<DateTime> _fechaEjecucion;
        /// <summary>
        /// HuboError defaults to false and TextoError to null. The two are independent fields, so
        /// setting one never changes the other.
        /// </summary>
        private bool _huboError;
        private string _textoError;

        public int CampaignClienteID
        {
            get
            {
                return _campaignClienteID;
            }
            set
            {
                _campaignClienteID = value;
            }
        }

        public int CampaignID
        {
            get
            {
                return _campaignID;
            }
            set
            {
                _campaignID = value;
            }
        }

        public Guid ClienteID
        {
            get
            {
                return _clienteID;
            }
            set
            {
                _clienteID = value;
            }
        }

        public string ClientePlantilla
        {
            get
            {
                return _clientePlantilla;
            }
            set
            {
                _clientePlantilla = value;
            }
        }

        public int MedioID
        {
            get
            {
                return _medioID;
            }
            set
            {
                _medioID = value;
            }
        }

        public string ClienteNombre
        {
            get
            {
                return _clienteNombre;
            }
            set
            {
                _clienteNombre = value;
            }
        }

        public string ClienteApellidos
        {
            get
            {
                return _clienteApellidos;
            }
            set
            {
                _clienteApellidos = value;
            }
        }

        public string ClienteMail
        {
            get
            {
                return _clienteMail;
            }
            set
            {
                _clienteMail = value;
            }
        }

        public string ClienteTelefonoMovil
        {
            get
            {
                return _clienteTelefonoMovil;
            }
            set
            {
                _clienteTelefonoMovil = value;
            }
        }

        public Nullable<DateTime> FechaEjecucion
        {
            get
            {
                return _fechaEjecucion;
            }
            set
            {
                _fechaEjecucion = value;
            }
        }

        public bool HuboError
        {
            get
            {
                return _huboError;
            }
            set
            {
                _huboError = value;
            }
        }

        public string TextoError
        {
            get
            {
                return _textoError;
            }
            set
            {
                _textoError = value;
            }
        }
    }
}
