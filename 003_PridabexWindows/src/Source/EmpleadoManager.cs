/*
 * Wraps the cached collection of active employees in a WPF CollectionView and tracks a current
 * employee on that view. The view is built over the same collection the cache exposes. Lookups by
 * row, key or code search that collection and then move the view's cursor. Each MoveCurrentTo
 * returns true only when a match was found and the cursor was moved.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

using ixsaNex.Pridabex.Data.Entities;

using Pridabex.Windows.Cache;

namespace Pridabex.Windows.Source
{
    internal class EmpleadoManager
    {
        private ObservableCollection<EmpleadoRow> _empleados;

        public EmpleadoManager()
        {
            _empleados = EmpleadoCache.EmpleadosActivos;
            View = new CollectionView(_empleados);
        }

        public CollectionView View { get; private set; }

        public EmpleadoRow Current
        {
            get
            {
                // Falls back to the first item when the view has no current item, so an employee
                // is returned whenever the view is not empty; the result is null only for an empty
                // view.
                EmpleadoRow result = View.CurrentItem as EmpleadoRow;
                if (result == null && View.Count > 0)
                {
                    result = View.GetItemAt(0) as EmpleadoRow;
                }
                return result;
            }
        }

        public EmpleadoRowKey CurrentKey
        {
            get
            {
                // Reads Current, so it needs at least one employee in the view; with an empty
                // view, Current is null and this throws.
                return new EmpleadoRowKey { EmpleadoID = Current.EmpleadoID };
            }
        }

        public EmpleadoRow this[Guid empleadoID]
        {
            get
            {
                return _empleados.FirstOrDefault(empl => empl.EmpleadoID == empleadoID);
            }
        }

        public bool MoveCurrentTo(EmpleadoRow item)
        {
            bool result = false;

            if (item != null)
            {
                // Matches by EmpleadoID rather than by reference, so an EmpleadoRow instance from
                // elsewhere still selects the equal row held by the view.
                foreach (EmpleadoRow empl in View)
                {
                    if (empl.EmpleadoID == item.EmpleadoID)
                    {
                        View.MoveCurrentTo(empl);
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        public bool MoveCurrentTo(EmpleadoRowKey item)
        {
            bool result = false;

            if (item != null)
            {
                var empls = from e in _empleados
                       where e.EmpleadoID == item.EmpleadoID
                       select e;

                // Only the first match moves the cursor, and the loop stops there; with no match
                // the cursor stays where it was and false is returned.
                foreach (var empl in empls)
                {
                    View.MoveCurrentTo(empl);
                    result = true;
                    break;
                }
            }

            return result;
        }

        public bool MoveCurrentTo(string code)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(code))
            {
                var empls = from e in _empleados
                            where e.Codigo == code
                            select e;

                foreach (var empl in empls)
                {
                    View.MoveCurrentTo(empl);
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
