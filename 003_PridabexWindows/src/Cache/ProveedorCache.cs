/*
 * Loads suppliers from Service.Compra at static construction, skipping any marked Eliminado. They
 * go into a plain list and into a list headed by a Language.All placeholder with Guid.Empty as its
 * ID.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using ixsaNex.Pridabex.Data.Entities;
using Language = Pridabex.Windows.Localization.TextResources;

namespace Pridabex.Windows.Cache
{
    static class ProveedorCache
    {
        static ProveedorCache()
        {
            Init(null);
        }

        public static void Init(EventHandler OnFinish)
        {
            InvalidateProveedores();
        }

        #region members
        static ObservableCollection<ProveedorRow> _proveedores;
        static ObservableCollection<ProveedorRow> _proveedoreswAll;

        public static CollectionView Proveedores
        {
            get
            {
                // Each read returns a new CollectionView over whichever collection the field holds
                // at that moment.
                return new CollectionView(_proveedores);
            }
        }

        public static CollectionView ProveedoreswAll
        {
            get
            {
                return new CollectionView(_proveedoreswAll);
            }
        }

        #endregion
        public static void InvalidateProveedores()
        {
            var resultList = new ObservableCollection<ProveedorRow>(Service.Compra.GetAllProveedores());

            // New collection instances replace the old ones on every call, so views taken from
            // Proveedores or ProveedoreswAll earlier keep showing the previous rows.
            _proveedores = new ObservableCollection<ProveedorRow>();
            _proveedoreswAll = new ObservableCollection<ProveedorRow>();
            AddProveedorTodos(_proveedoreswAll);


            foreach (var resultSearch in resultList)
            {
                if (!resultSearch.Eliminado)
                {
                    _proveedores.Add(resultSearch);
                    _proveedoreswAll.Add(resultSearch);
                }
            }
        }

        /// <summary>
        /// Searches only _proveedores, so the All placeholder is never returned. Returns null when
        /// no ID matches.
        /// </summary>
        public static ProveedorRow Get(ProveedorRowKey key)
        {
            foreach (ProveedorRow proveedor in _proveedores)
                if (proveedor.ProveedorID == key.ProveedorID)
                    return proveedor;

            return null;
        }

        /// <summary>
        /// Adds the supplier to both lists as given, without checking Eliminado or duplicates.
        /// </summary>
        public static void AddProveedorToCache(ProveedorRow prov)
        {
            _proveedores.Add(prov);
            _proveedoreswAll.Add(prov);
        }

        static void AddProveedorTodos(System.Collections.Generic.IList<ProveedorRow> list)
        {
            var proveedor = new ProveedorRow();
            proveedor.ProveedorID = Guid.Empty;
            proveedor.Nombre = Language.All;
            list.Add(proveedor);
        }
    }
}
