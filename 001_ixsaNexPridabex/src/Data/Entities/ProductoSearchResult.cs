/*
 * Holds one product row returned by a search: an internal ID and a separate numeric Codigo,
 * classification texts, the sale price, cost, stock and four tariff prices. Pvp is always present,
 * while cost, stock and the tariffs are nullable, so null marks a value that was not set rather
 * than zero. Each property only stores or returns its public field, with no rounding or checks in
 * between.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class ProductoSearchResult
    {
        #region Fields
        /// <summary>
        /// ProductoID and Codigo are both Int64 and independent; nothing here keeps them equal or
        /// unique.
        /// </summary>
        public System.Int64 _productoID;
        public System.Int64 _codigo;
        public System.String _nombre;
        public System.String _departamento;
        public System.String _marca;
        public System.String _categoria;
        public System.String _clase;
        /// <summary>
        /// Non-nullable, so an unset price reads as 0.
        /// </summary>
        public decimal _pvp;
        /// <summary>
        /// Null when no cost is known; a cost of 0 is a separate value.
        /// </summary>
        public System.Nullable<decimal> _coste;
        /// <summary>
        /// Stock is a double, unlike the decimal prices, so fractional quantities fit but values
        /// are binary floating point: 0.1 + 0.2 does not equal 0.3 exactly.
        /// </summary>
        public System.Nullable<double> _stock;
        /// <summary>
        /// The four tariffs are independent nullable prices; none of them falls back to Pvp or to
        /// another tariff here.
        /// </summary>
        public Nullable<decimal> _tarifa1;
        public Nullable<decimal> _tarifa2;
        public Nullable<decimal> _tarifa3;
        public Nullable<decimal> _tarifa4;
        #endregion

        #region Properties
        /// <summary>
        /// Codigo is declared before ProductoID; the order of properties has no effect on
        /// behaviour.
        /// </summary>
        public System.Int64 Codigo
        {
            get { return _codigo; }
            set { _codigo = value; }
        }

        public System.Int64 ProductoID
        {
            get { return _productoID; }
            set { _productoID = value; }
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

        public System.String Marca
        {
            get
            {
                return _marca;
            }

            set
            {
                _marca = value;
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

        public Nullable<decimal> Coste
        {
            get
            {
                return _coste;
            }
            set
            {
                _coste = value;
            }
        }

        public Nullable<double> Stock
        {
            get
            {
                return _stock;
            }
            set
            {
                _stock = value;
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
    }
}
