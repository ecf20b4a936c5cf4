/*
 * Keeps the department, category and class catalogs from Service.Catalogo in memory. Each catalog
 * is held twice: as an observable collection for binding and as a dictionary keyed by ID for
 * lookups. The static constructor loads them on first use through Init. Each view property wraps
 * the shared collection in a new CollectionView, so items added through AddCategoria or AddClase
 * show up in every view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Cache
{
    static class CatalogoCache
    {
        static CatalogoCache()
        {
            if (_departamentos == null)
                Init(null);
        }

        /// <summary>
        /// Primera vez que se hace login en la app
        /// </summary>
        /// <param name="OnFinish"></param>
        public static void Init(EventHandler OnFinish)
        {
            // Rebuilds all six fields from scratch. Views handed out before a later call keep
            // pointing at the old collections. A duplicate ID coming from the service makes
            // Dictionary.Add throw partway through the rebuild.
            _departamentos = new ObservableCollection<DepartamentoRow>(Service.Catalogo.GetAllDepartamento());
            _dictDepartamentos = new Dictionary<int, DepartamentoRow>();
            foreach (var item in _departamentos)
                _dictDepartamentos.Add(item.DepartamentoID, item);

            _categorias = new ObservableCollection<CategoriaRow>(Service.Catalogo.GetAllCategoria());
            _dictCategorias = new Dictionary<int, CategoriaRow>();
            foreach (var item in _categorias)
                _dictCategorias.Add(item.CategoriaID, item);

            _clases = new ObservableCollection<ClaseRow>(Service.Catalogo.GetAllClase());
            _dictClases = new Dictionary<int, ClaseRow>();
            foreach (var item in _clases)
                _dictClases.Add(item.ClaseID, item);
        }

        #region Departamentos
        static ObservableCollection<DepartamentoRow> _departamentos;
        static Dictionary<int, DepartamentoRow> _dictDepartamentos;
        public static CollectionView Departamentos
        {
            get { return new CollectionView(_departamentos); }
        }
        /// <summary>
        /// Returns null for an unknown ID instead of throwing, so callers must check the result.
        /// </summary>
        public static DepartamentoRow GetDepartamentoById(int departamentoID)
        {
            DepartamentoRow value;
            if (_dictDepartamentos.TryGetValue(departamentoID, out value))
                return value;
            return null;
        }

        #endregion

        #region Categorias
        static ObservableCollection<CategoriaRow> _categorias;
        static Dictionary<int, CategoriaRow> _dictCategorias;

        public static CollectionView Categorias
        {
            get { return new CollectionView(_categorias); }
        }

        public static CategoriaRow GetCategoriaById(int categoriaID)
        {
            CategoriaRow value;
            if (_dictCategorias.TryGetValue(categoriaID, out value))
                return value;
            return null;
        }

        public static void AddCategoria(CategoriaRow categoria)
        {
            // An ID that is already cached is ignored silently, which keeps the list and the
            // dictionary the same size; this relies on the ID being set before the call.
            if (!_dictCategorias.ContainsKey(categoria.CategoriaID))
            {
                _categorias.Add(categoria);
                _dictCategorias.Add(categoria.CategoriaID, categoria);
            }
        }

        #endregion

        #region Clases
        static ObservableCollection<ClaseRow> _clases;
        static Dictionary<int, ClaseRow> _dictClases;

        public static CollectionView Clases
        {
            get { return new CollectionView(_clases); }
        }

        public static ClaseRow GetClaseById(int claseID)
        {
            ClaseRow value;
            if (_dictClases.TryGetValue(claseID, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Works the same way as AddCategoria: a duplicate ClaseID leaves both the list and the
        /// dictionary unchanged.
        /// </summary>
        public static void AddClase(ClaseRow clase)
        {
            if (!_dictClases.ContainsKey(clase.ClaseID))
            {
                _clases.Add(clase);
                _dictClases.Add(clase.ClaseID, clase);
            }
        }
        #endregion
    }
}
