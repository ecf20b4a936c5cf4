/*
 * Holds one service row returned by a search: an internal ID, a numeric Codigo, classification
 * texts, an average time, the sale price and four optional tariffs. Each property only stores or
 * returns its public field, and ToString exposes the name alone. Compared with the product row it
 * has no brand, cost or stock, and it adds the average time.
 */
using System;


namespace ixsaNex.Pridabex.Data.Entities
{
    public class ServicioSearchResult
    {
        #region Fields
        /// <summary>
        /// ServicioID and Codigo are separate Int64 values; nothing here links or checks them.
        /// </summary>
        public System.Int64 _servicioID;
        public System.Int64 _codigo;
        public System.String _nombre;
        public System.String _departamento;
        public System.String _categoria;
        public System.String _clase;
        /// <summary>
        /// Null when no average time is set.
        /// </summary>
        public System.Nullable<DateTime> _tiempoMedio;
        /// <summary>
        /// Pvp cannot be null, so an unset price reads as 0.
        /// </summary>
        public decimal _pvp;
        /// <summary>
        /// Each tariff is nullable and independent; a null tariff does not fall back to Pvp here.
        /// </summary>
        public System.Nullable<decimal> _tarifa1;
        public System.Nullable<decimal> _tarifa2;
        public System.Nullable<decimal> _tarifa3;
        public System.Nullable<decimal> _tarifa4;
        #endregion

        #region Properties
        public System.Int64 Codigo
        {
            get { return _codigo; }
            set { _codigo = value; }
        }

        public System.Int64 ServicioID
        {
            get { return _servicioID; }
            set { _servicioID = value; }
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

        public System.String Departamento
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

        public System.String Categoria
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

        public System.String Clase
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
        
        /// <summary>
        /// Returns the stored decimal with no rounding, so a scale such as 10.50 versus 10.5 stays
        /// as it was assigned.
        /// </summary>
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
        public Nullable<decimal> Tarifa1
        {
            get
            {
                return _tarifa1;
            }
            set
            {
                _tarifa1 = value;
            }
        }

        public Nullable<decimal> Tarifa2
        {
            get
            {
                return _tarifa2;
            }
            set
            {
                _tarifa2 = value;
            }
        }

        public Nullable<decimal> Tarifa3
        {
            get
            {
                return _tarifa3;
            }
            set
            {
                _tarifa3 = value;
            }
        }

        public Nullable<decimal> Tarifa4
        {
            get
            {
                return _tarifa4;
            }
            set
            {
                _tarifa4 = value;
            }
        }
        #endregion

        // The text the search boxes show for a suggestion and for the picked service.
        public override string ToString()
        {
            // When Nombre is null this returns null instead of empty text, so callers that
            // concatenate or measure the result must allow for that.
            return this.Nombre;
        }
    }
}
