/*
 * Edits the department, category and class of one product, service or bono. The constructor takes
 * the default views of the cached categories and classes. Setting Producto, Servicio or Bono
 * copies that item's department into the peluqueria/estetica pair, turns the category and class
 * flags on or off, and moves each view to the matching row. SaveChangesCommand reads the same
 * flags and current items back, writes three columns through Service.Common.Update for the first
 * of product, service and bono that is set, and raises Close.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    internal class SelectorClasificacionViewModel : ViewModelBase
    {
        #region Constructor

        public SelectorClasificacionViewModel()
        {
            // These are the shared default views of the cache collections. Moving their current
            // item here also moves it for any other binding to the default view of the same
            // collection.
            _categorias = (CollectionView)CollectionViewSource.GetDefaultView(CatalogoCache.Categorias);
            _clases = (CollectionView)CollectionViewSource.GetDefaultView(CatalogoCache.Clases);
        }

        #endregion Constructor

        #region Propiedades
        public CollectionView CategoriasCollection
        {
            get { return _categorias; }
            set { _categorias = value; }
        }

        public CollectionView ClasesCollection
        {
            get { return _clases; }
            set { _clases = value; }
        }

        /// <summary>
        /// These are plain fields with no change notification, and the Producto, Servicio and Bono
        /// setters also write these flags directly.
        /// </summary>
        public Boolean IsCheckedCategoria
        {
            get { return _categoria; }
            set { _categoria = value; }
        }

        public Boolean IsCheckedClase
        {
            get { return _clase; }
            set { _clase = value; }
        }

        public bool IsPeluqueria
        {
            get { return _peluqueria; }
            // Setting either side stores the opposite value in the other and notifies both, so
            // through these setters exactly one department is true. For example, IsEstetica = true
            // leaves IsPeluqueria false.
            set
            {
                _peluqueria = value;
                _estetica = !_peluqueria;

                OnPropertyChanged("IsPeluqueria");
                OnPropertyChanged("IsEstetica");
            }
        }

        public bool IsEstetica
        {
            get { return _estetica; }
            set
            {
                _estetica = value;
                _peluqueria = !_estetica;

                OnPropertyChanged("IsPeluqueria");
                OnPropertyChanged("IsEstetica");
            }
        }

        /// <summary>
        /// The setter writes the flags and view positions through fields and raises no change
        /// notification of its own.
        /// </summary>
        public ProductoRow Producto
        {
            set
            {
                _producto = value;

                // A null product is stored and nothing else changes, so flags and positions set
                // earlier remain.
                if (_producto == null)
                    return;

                // Any department other than Peluqueria sets the estetica flag. The other flag is
                // not touched here.
                if (_producto.DepartamentoID == (int)DepartamentoType.Peluqueria)
                    _peluqueria = true;
                else
                    _estetica = true;

                if (_producto.CategoriaID.HasValue)
                {
                    _categoria = true;

                    // The query is lazy and the loop stops after the first hit, so only the first
                    // row with that CategoriaID becomes current. With no match, the view stays
                    // where it was while the flag is still true.
                    var categorias = _categorias.SourceCollection.Cast<CategoriaRow>();
                    var coincidencias = categorias.Where(categoria => categoria.CategoriaID == _producto.CategoriaID.Value);

                    foreach (var item in coincidencias)
                    {
                        _categorias.MoveCurrentTo(item);
                        break;
                    }
                }
                else
                {
                    _categoria = false;
                }

                if (_producto.ClaseID.HasValue)
                {
                    _clase = true;

                    var clases = _clases.SourceCollection.Cast<ClaseRow>();
                    var coincidencias = clases.Where(clase => clase.ClaseID == _producto.ClaseID.Value);

                    foreach (var item in coincidencias)
                    {
                        _clases.MoveCurrentTo(item);
                        break;
                    }
                }
                else
                {
                    _clase = false;
                }
            }

            get { return _producto; }
        }

        public ServicioRow Servicio
        {
            set
            {
                _servicio = value;

                if (_servicio == null)
                    return;

                // Same mapping as Producto: Peluqueria sets one flag, and any other department
                // sets the estetica flag.
                if (_servicio.DepartamentoID == (int)DepartamentoType.Peluqueria)
                    _peluqueria = true;
                else
                    _estetica = true;


                // As for products, the first matching category becomes current, and no match
                // leaves the view unchanged.
                if (_servicio.CategoriaID.HasValue)
                {
                    _categoria = true;

                    var categorias = _categorias.SourceCollection.Cast<CategoriaRow>();
                    var coincidencias = categorias.Where(categoria => categoria.CategoriaID == _servicio.CategoriaID.Value);

                    foreach (var item in coincidencias)
                    {
                        _categorias.MoveCurrentTo(item);
                        break;
                    }
                }
                else
                {
                    _categoria = false;
                }

                if (_servicio.ClaseID.HasValue)
                {
                    _clase = true;

                    var clases = _clases.SourceCollection.Cast<ClaseRow>();
                    var coincidencias = clases.Where(clase => clase.ClaseID == _servicio.ClaseID.Value);

                    foreach (var item in coincidencias)
                    {
                        _clases.MoveCurrentTo(item);
                        break;
                    }
                }
                else
                {
                    _clase = false;
                }
            }

            get { return _servicio; }
        }

        public BonoRow Bono
        {
            set
            {
                _bono = value;

                if (_bono == null)
                    return;

                // Same department, category and class mapping as Producto, here taken from the
                // bono.
                if (_bono.DepartamentoID == (int)DepartamentoType.Peluqueria)
                    _peluqueria = true;
                else
                    _estetica = true;

                if (_bono.CategoriaID.HasValue)
                {
                    _categoria = true;

                    var categorias = _categorias.SourceCollection.Cast<CategoriaRow>();
                    var coincidencias = categorias.Where(categoria => categoria.CategoriaID == _bono.CategoriaID.Value);

                    foreach (var item in coincidencias)
                    {
                        _categorias.MoveCurrentTo(item);
                        break;
                    }
                }
                else
                {
                    _categoria = false;
                }

                if (_bono.ClaseID.HasValue)
                {
                    _clase = true;

                    var clases = _clases.SourceCollection.Cast<ClaseRow>();
                    var coincidencias = clases.Where(clase => clase.ClaseID == _bono.ClaseID.Value);

                    foreach (var item in coincidencias)
                    {
                        _clases.MoveCurrentTo(item);
                        break;
                    }
                }
                else
                {
                    _clase = false;
                }
            }

            get { return _bono; }
        }

        #endregion Propiedades

        #region Eventos

        public event EventHandler Close;

        #endregion Eventos

        #region Fields

        private ProductoRow _producto;

        private ServicioRow _servicio;

        private BonoRow _bono;

        private CollectionView _categorias;

        private CollectionView _clases;

        private Boolean _categoria;

        private Boolean _clase;

        private Boolean _peluqueria;

        private Boolean _estetica;

        #endregion Fields

        #region Commands

        private ICommand _saveChangesCommand;

        public ICommand SaveChangesCommand
        {
            get
            {
                if (_saveChangesCommand == null)
                {
                    _saveChangesCommand = new DelegateCommand(SaveChangesCommandExecute);
                }
                return _saveChangesCommand;
            }
        }

        private void SaveChangesCommandExecute()
        {
            // Both stay null when their flag is off or their view has no current item, and null is
            // then what gets passed to Update.
            Int32? categoriaID = null;
            Int32? claseID = null;

            // The department comes only from _peluqueria, so false gives Estetica even if
            // _estetica is also false.
            Int32 departamentoID = _peluqueria ? ((Int32)DepartamentoType.Peluqueria) : ((Int32)DepartamentoType.Estetica);

            // For example, a product with CategoriaID 5 whose category box is unchecked passes
            // null for categoriaID rather than 5.
            if (_categoria && _categorias.CurrentItem != null)
            {
                categoriaID = ((CategoriaRow)_categorias.CurrentItem).CategoriaID;
            }

            if (_clase && _clases.CurrentItem != null)
            {
                claseID = ((ClaseRow)_clases.CurrentItem).ClaseID;
            }

            // Only one item is saved, checked in the order product, service, bono. With none set,
            // no Update runs and Close is still raised. Each column is written by its own Update
            // call.
            if (_producto != null)
            {
                Service.Common.Update("producto", "departamentoID", departamentoID, "productoID", _producto.ProductoID);
                Service.Common.Update("producto", "categoriaID", categoriaID, "productoID", _producto.ProductoID);
                Service.Common.Update("producto", "claseID", claseID, "productoID", _producto.ProductoID);
            }
            else if (_servicio != null)
            {
                Service.Common.Update("servicio", "departamentoID", departamentoID, "servicioID", _servicio.ServicioID);
                Service.Common.Update("servicio", "categoriaID", categoriaID, "servicioID", _servicio.ServicioID);
                Service.Common.Update("servicio", "claseID", claseID, "servicioID", _servicio.ServicioID);
            }
            else if (_bono != null)
            {
                Service.Common.Update("bono", "departamentoID", departamentoID, "bonoID", _bono.BonoID);
                Service.Common.Update("bono", "categoriaID", categoriaID, "bonoID", _bono.BonoID);
                Service.Common.Update("bono", "claseID", claseID, "bonoID", _bono.BonoID);
            }


            // Close is raised only when a handler is attached.
            if (Close != null)
                Close(this, EventArgs.Empty);
        }

        #endregion Commands
    }
}
