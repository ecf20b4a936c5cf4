/*
 * Keeps in-memory employee lists loaded from Service.Centro: one with every employee, and four
 * with only active ones. Three of the active lists start with a placeholder row whose EmpleadoID
 * is Guid.Empty. The static constructor fills them synchronously through InvalidateEmpleados,
 * which can be called again to reload. AddEmpleadoToCache and UpdateActivo then keep the active
 * lists in step by hand. The four active lists are expected to hold the same real employees,
 * because UpdateActivo checks only one of them before changing all four.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using ixsaNex.Pridabex.Data.Entities;
using Language = Pridabex.Windows.Localization.TextResources;

namespace Pridabex.Windows.Cache
{
    static class EmpleadoCache
    {
        static EmpleadoCache()
        {
            Init(null);
        }

        #region members
        static ObservableCollection<EmpleadoRow> _empleados;
        /// <summary>
        /// Each read wraps the shared collection in a new CollectionView, so callers get
        /// independent current-item state while seeing the same rows.
        /// </summary>
        public static CollectionView Empleados
        {
            get
            {
                return new CollectionView(_empleados);
            }
        }

        static ObservableCollection<EmpleadoRow> _empleadosActivos;
        public static ObservableCollection<EmpleadoRow> EmpleadosActivos
        {
            get
            {
                return _empleadosActivos;
            }
        }

        static ObservableCollection<EmpleadoRow> _empleadosActivoswAll;
        public static ObservableCollection<EmpleadoRow> EmpleadosActivoswAll
        {
            get
            {
                return _empleadosActivoswAll;
            }
        }

        static ObservableCollection<EmpleadoRow> _empleadosActivoswNothing;
        public static CollectionView EmpleadosActivoswNothing
        {
            get
            {
                return new CollectionView(_empleadosActivoswNothing);
            }
        }

        static ObservableCollection<EmpleadoRow> _empleadosActivoswNothingText;
        public static ObservableCollection<EmpleadoRow> EmpleadosActivoswNothingText
        {
            get
            {
                return _empleadosActivoswNothingText;
            }
        }
        #endregion

        #region invalidate

        public static string NothingText
        {
            get { return Language.Nothing; }
        }

        public static void Init(EventHandler onFinish)
        {
            InvalidateEmpleados();
        }

        public static void InvalidateEmpleados()
        {
            // Empty filters and zero arguments are passed. The result is used only for its
            // EmpleadoID values, and each of these is fetched again in full below.
            var list = Service.Centro.SearchEmpleado(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, 0, 0);

            // Collections are cleared in place rather than replaced, so bindings and views already
            // holding them see the reload.
            if (_empleados != null)
                _empleados.Clear();
            else
                _empleados = new ObservableCollection<EmpleadoRow>();

            if (_empleadosActivos != null)
                _empleadosActivos.Clear();
            else
                _empleadosActivos = new ObservableCollection<EmpleadoRow>();

            if (_empleadosActivoswAll != null)
                _empleadosActivoswAll.Clear();
            else
                _empleadosActivoswAll = new ObservableCollection<EmpleadoRow>();

            if (_empleadosActivoswNothing != null)
                _empleadosActivoswNothing.Clear();
            else
                _empleadosActivoswNothing = new ObservableCollection<EmpleadoRow>();

            if (_empleadosActivoswNothingText != null)
                _empleadosActivoswNothingText.Clear();
            else
                _empleadosActivoswNothingText = new ObservableCollection<EmpleadoRow>();

            // Placeholders are added before any employee so each is the first row: a Language.All
            // entry, a blank entry and a NothingText entry.
            AddEmpleadoNull(_empleadosActivoswAll, Language.All);
            AddEmpleadoNull(_empleadosActivoswNothing, string.Empty);
            AddEmpleadoNull(_empleadosActivoswNothingText, NothingText);

            // This query is lazy, so GetEmpleado runs once per search result while the foreach
            // below iterates. For example, 3 results with 2 active leave _empleados with 3 rows,
            // _empleadosActivos with 2, and each placeholder list with 3.
            var empleados = list
                .Select(empl => new EmpleadoRowKey { EmpleadoID = empl.EmpleadoID })
                .Select(key => Service.Centro.GetEmpleado(key));

            foreach (var empleado in empleados)
            {
                _empleados.Add(empleado);

                if (empleado.Activo)
                {
                    _empleadosActivos.Add(empleado);
                    _empleadosActivoswAll.Add(empleado);
                    _empleadosActivoswNothing.Add(empleado);
                    _empleadosActivoswNothingText.Add(empleado);
                }
            }
        }
        #endregion

        /// <summary>
        /// Searches only _empleados, which holds no placeholders. Returns the first row with the
        /// matching ID, or null when none matches.
        /// </summary>
        public static EmpleadoRow Get(EmpleadoRowKey key)
        {
            return _empleados.Where(empleado => empleado.EmpleadoID == key.EmpleadoID).Select(empleado => empleado).FirstOrDefault();
        }

        public static EmpleadoRow Get(string codigo)
        {
            return _empleados.Where(empleado => empleado.Codigo == codigo).Select(empleado => empleado).FirstOrDefault();
        }

        /// <summary>
        /// No duplicate check is made, and an inactive row goes only into _empleados.
        /// </summary>
        public static void AddEmpleadoToCache(EmpleadoRow empleado)
        {
            _empleados.Add(empleado);

            if (!empleado.Activo) return;

            _empleadosActivos.Add(empleado);
            _empleadosActivoswAll.Add(empleado);
            _empleadosActivoswNothing.Add(empleado);
            _empleadosActivoswNothingText.Add(empleado);
        }

        /// <summary>
        /// Brings the four active lists in line with empleado.Activo without touching _empleados.
        /// Adding is skipped when the ID is already in _empleadosActivos, and removal runs only
        /// when it is there.
        /// </summary>
        public static void UpdateActivo(EmpleadoRow empleado)
        {
            if (empleado.Activo)
            {
                if (_empleadosActivos.Any(item => item.EmpleadoID == empleado.EmpleadoID)) return;

                _empleadosActivos.Add(empleado);
                _empleadosActivoswAll.Add(empleado);
                _empleadosActivoswNothing.Add(empleado);
                _empleadosActivoswNothingText.Add(empleado);
            }
            else
            {
                if (_empleadosActivos.Any(item => item.EmpleadoID == empleado.EmpleadoID))
                {
                    _empleadosActivos.Remove(empleado);
                    _empleadosActivoswAll.Remove(empleado);
                    _empleadosActivoswNothing.Remove(empleado);
                    _empleadosActivoswNothingText.Remove(empleado);
                }
            }
        }

        /// <summary>
        /// Placeholder rows carry Guid.Empty as their ID and the same text in both Apodo and
        /// Nombre, whichever of the two a display uses.
        /// </summary>
        public static void AddEmpleadoNull(System.Collections.Generic.IList<EmpleadoRow> list, string text)
        {
            var empl = new EmpleadoRow
            {
                Apodo = text,
                EmpleadoID = Guid.Empty,
                Nombre = text
            };
            list.Add(empl);
        }
    }
}
