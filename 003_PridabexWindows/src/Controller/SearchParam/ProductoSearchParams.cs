/*
 * Holds product search filters and the category list offered with them. The constructor loads the
 * category list once, and Reset does not touch it. The product ID is typed as text and parsed into
 * a number. Brand, name, department, category and class are text filters.
 */
using ixsaNex.Pridabex.Data.Entities;
using static Pridabex.Windows.Service;
using Pridabex.Windows.Source;
using System.Collections.Generic;

using Resources = Pridabex.Windows.Localization.TextResources;

namespace Pridabex.Windows.Controller.SearchParam
{
    class ProductoSearchParams : SearchParams
    {
        List<CategoriaRow> _categorias;
        string _productoParamID;
        long _productoID;

        string _marca;
        string _nombre;
        string _departamento;
        string _categoria;
        string _clase;       

        public List<CategoriaRow> Categorias { get => _categorias;  }

        public ProductoSearchParams()
        {
            _categorias = Catalogo.GetAllCategoria();
        }

        public string ProductoParamID {
            get => _productoParamID;
            set {
                _productoParamID = value;
                // TryParse sets the ID to 0 when the text is not a whole number. For example, "42"
                // gives 42, while "4a", an empty string or null give 0. Only ProductoID is
                // announced, not the text property.
                long.TryParse(_productoParamID, out _productoID);
                OnPropertyChanged(nameof(ProductoID));
            }
        }

        /// <summary>
        /// Setting the ID directly does not update the text form and raises no notification.
        /// </summary>
        public long ProductoID { get => _productoID; set => _productoID = value; }

        public string Marca { get => _marca; set { _marca = value; OnPropertyChanged(nameof(Marca)); } }
        public string Nombre { get => _nombre; set { _nombre = value; OnPropertyChanged(nameof(Nombre)); } }
        public string Departamento { get { return _departamento; }
            set {
                if (value == Resources.All)
                {
                    _departamento = string.Empty;
                }
                else {
                    _departamento = value;
                }
                OnPropertyChanged(nameof(Departamento));
            }
        }        
        public string Categoria { get { return _categoria; }
            set {
                _categoria = value;
                OnPropertyChanged(nameof(Categoria));
            } }
        public string Clase { get { return _clase; }
            set {
                _clase = value;
                OnPropertyChanged(nameof(Clase));
            } }

        public override void Reset(bool notify)
        {
            // The fields are cleared directly, so no per-property notification fires here. Any
            // notification is left to the base call with the given flag.
            _productoParamID = string.Empty;
            _productoID = 0;
            _marca = string.Empty;
            _nombre = string.Empty;
            _departamento = string.Empty;
            _clase = string.Empty;
            _categoria = string.Empty;
            base.Reset(notify);
        }
    }
}
