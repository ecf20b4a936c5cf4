/*
 * Holds one search row that can stand for either a product or a bono, with a photo, a price and
 * classification texts. ProdOrBono is a plain int that tells the two kinds apart; no values for it
 * are defined or checked here. Properties only pass values to and from their public fields.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class ProductoOrBonoFotoSearchResult
    {
        #region Fields
        /// <summary>
        /// A long identifier; until it is set it is 0, which cannot be told apart from a real ID of
        /// 0.
        /// </summary>
        public long _prodOrBonoID;
        public string _nombre;
        public string _departamento;
        public string _marca;
        public string _categoria;
        public string _clase;
        /// <summary>
        /// Pvp is a non-nullable decimal, so a missing price reads as 0.
        /// </summary>
        public decimal _pvp;
        /// <summary>
        /// Stored by reference; the setter does not copy the array.
        /// </summary>
        public byte[] _foto;

        /// <summary>
        /// Defaults to 0 until it is set.
        /// </summary>
        public int _prodOrBono;
        #endregion

        #region Properties
        public long ProdOrBonoID
        {
            get { return _prodOrBonoID; }
            set { _prodOrBonoID = value; }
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

        public string Marca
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

        public int ProdOrBono
        {
            get { return _prodOrBono; }
            set { _prodOrBono = value; }
        }
        #endregion

    }
}
