/*
 * Holds the list of active employees from Service.Centro in two observable collections. The second
 * collection carries an extra "All" entry first, with an empty Guid, for filter selectors.
 * InvalidateEmpleados refills both collections in place after the first load, so views already
 * bound to them update instead of going stale.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.Cache
{
    static class CentroCache
    { 
        static CentroCache()
        {
            CentroCache.Init(null);
        }

        /// <summary>
        /// Primera vez que se hace login en la app
        /// </summary>
        /// <param name="OnFinish"></param>
        public static void Init(EventHandler OnFinish)
        {
            InvalidateEmpleados();
        }


        #region EmpleadosActivos
        static ObservableCollection<EmpleadoActivo> _empleados;
        static ObservableCollection<EmpleadoActivo> _empleadosWithAll;

        public static CollectionView EmpleadosActivosView
        {
            get { return new CollectionView(_empleados); }
        }
        public static CollectionView EmpleadosActivosViewWithAll
        {
            get { return new CollectionView(_empleadosWithAll); }
        }

        public static void InvalidateEmpleados()
        {
            List<EmpleadoActivo> empleados = Service.Centro.GetEmpleadosActivos();
            // The first call creates the collections; later calls clear and refill the same
            // instances so that existing CollectionViews keep working.
            if (_empleados == null)
                _empleados = new ObservableCollection<EmpleadoActivo>(empleados);
            else
            {
                _empleados.Clear();
                foreach (var item in empleados)
                    _empleados.Add(item);
            }

            if (_empleadosWithAll == null)
            {
                _empleadosWithAll = new ObservableCollection<EmpleadoActivo>(empleados);
                // The placeholder uses Guid.Empty as its ID, so a selection of it can be told
                // apart from a real employee.
                EmpleadoActivo ea = new EmpleadoActivo();
                ea.Apodo = TextResources.All;
                ea.Nombre = TextResources.All;
                ea.EmpleadoID = Guid.Empty;
                _empleadosWithAll.Insert(0, ea);
            }
            else
            {
                // Trims from the end down to one item so the placeholder at index 0 survives. For
                // example, a placeholder plus four employees loses four items and then gets the
                // fresh list appended.
                while (_empleadosWithAll.Count > 1)
                    _empleadosWithAll.RemoveAt(_empleadosWithAll.Count - 1);
                foreach (var item in empleados)
                    _empleadosWithAll.Add(item);
            }
        }

        #endregion
    }
}
