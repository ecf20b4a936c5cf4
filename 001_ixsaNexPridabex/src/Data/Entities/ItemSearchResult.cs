/*
 * Carries one search hit over products, bonos or services. It holds the identifier, item type,
 * name, department, category and class identifiers, Pvp and photo bytes. Each property reads and
 * writes a matching field, and the fields are public as well, so a value can be set either way
 * with the same effect.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Clase que representa un resultado de búsqueda en los elementos de la aplicación,
    /// tales como productos, bonos o servicios.
    /// </summary>
    public class ItemSearchResult
    {
        /// <summary>
        /// ItemID is a long while the classification identifiers are int, and all of them default
        /// to 0 when the hit is built without them.
        /// </summary>
        public long _itemID;
        /// <summary>
        /// ItemType is a plain int with no range check here, so any meaning of its values comes
        /// from the code that fills the result.
        /// </summary>
        public int _itemType;
        public string _nombre;
        public int _departamentoID;
        public int _categoriaID;
        public int _claseID;
        public decimal _pvp;
        /// <summary>
        /// Foto defaults to null. The array is returned by reference, so changing its bytes changes
        /// the stored photo.
        /// </summary>
        public byte[] _foto;

        public long ItemID
        {
            get
            {
                return _itemID;
            }
            set
            {
                _itemID = value;
            }
        }

        public int ItemType
        {
            get
            {
                return _itemType;
            }
            set
            {
                _itemType = value;
            }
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

        public int DepartamentoID
        {
            get
            {
                return _departamentoID;
            }
            set
            {
                _departamentoID = value;
            }
        }

        public int CategoriaID
        {
            get
            {
                return _categoriaID;
            }
            set
            {
                _categoriaID = value;
            }
        }

        public int ClaseID
        {
            get
            {
                return _claseID;
            }
            set
            {
                _claseID = value;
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
    }
}
