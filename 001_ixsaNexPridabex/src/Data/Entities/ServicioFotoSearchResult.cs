/*
 * Holds one service row for searches that show a picture: ID, name, classification texts, an
 * average time, the price and the photo, plus an agenda service ID. Each property stores or
 * returns its field unchanged.
 */
using System;


namespace ixsaNex.Pridabex.Data.Entities
{
    public class ServicioFotoSearchResult
    {
        #region Fields
        public long _servicioID;
        public string _nombre;
        public string _departamento;
        public string _categoria;
        public string _clase;
        /// <summary>
        /// TiempoMedio is a nullable DateTime rather than a TimeSpan; it is null when no time was
        /// set.
        /// </summary>
        public System.Nullable<DateTime> _tiempoMedio;
        /// <summary>
        /// Non-nullable, so an unset price reads as 0.
        /// </summary>
        public decimal _pvp;
        /// <summary>
        /// The array is kept by reference; the setter makes no copy.
        /// </summary>
        public byte[] _foto;

        /// <summary>
        /// Unlike the other fields this one is private, so AgendaServicioID is reached only through
        /// its property. It is an int while ServicioID is a long, so the two cannot be swapped
        /// without a conversion.
        /// </summary>
        private int _agendaServicioID;
        #endregion

        #region Properties
        public long ServicioID
        {
            get { return _servicioID; }
            set { _servicioID = value; }
        }

        public int AgendaServicioID
        {
            get { return _agendaServicioID; }
            set { _agendaServicioID = value; }
        }

        public string Nombre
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

        public string Departamento
        {
            get
            {
                return _departamento;
            }

            set
            {
                _departamento = value;
            }
        }

        public string Categoria
        {
            get
            {
                return _categoria;
            }

            set
            {
                _categoria = value;
            }
        }

        public string Clase
        {
            get
            {
                return _clase;
            }

            set
            {
                _clase = value;
            }
        }

        public System.Nullable<DateTime> TiempoMedio
        {
            get
            {
                return _tiempoMedio;
            }

            set
            {
                _tiempoMedio = value;
            }
        }

        public decimal Pvp
        {
            get
            {
                return _pvp;
            }
            set
            {
                _pvp = value;
            }
        }

        public byte[] Foto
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
        #endregion


    }
}
