/*
 * Holds cash search criteria: a date range that stays in order and an employee choice backed by a
 * list wrapped in a WPF collection view. The list is filled at construction and refilled each time
 * Security raises SwitchEmpleado. The selected row, _current, is kept in step with the view in
 * both directions: the view's CurrentChanged updates it and raises EmpleadoID, and the EmpleadoID
 * setter moves the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;

namespace Pridabex.Windows.Controller.SearchParam
{
    class CajaSearchParams : SearchParams
    {
        private List<EmpleadoRow> _empleadosList;
        private System.Windows.Data.CollectionView _empleados;
        private EmpleadoRow _current;
        private DateTime _fechaFinal;
        private DateTime _fechaInicial;

        public CajaSearchParams()
        {
            InitEmpleadosCollection();
        }

        public DateTime FechaInicial
        {
            get { return _fechaInicial; }
            set
            {
                _fechaInicial = value;
                // If the start moves past the end, the end is pushed to one day after the new
                // start. For example, with the end on day 10, setting the start to day 12 makes
                // the end day 13. Equal dates are left as they are.
                if (_fechaInicial > _fechaFinal)
                {
                    _fechaFinal = _fechaInicial.AddDays(1);
                    OnPropertyChanged("FechaFinal");
                }

                OnPropertyChanged("FechaInicial");
            }
        }

        public DateTime FechaFinal
        {
            get { return _fechaFinal; }
            set
            {
                _fechaFinal = value;
                // Mirror of the start rule: an end before the start pulls the start to one day
                // before it.
                if (_fechaFinal < _fechaInicial)
                {
                    _fechaInicial = _fechaFinal.AddDays(-1);
                    OnPropertyChanged("FechaInicial");
                }

                OnPropertyChanged("FechaFinal");
            }
        }

        public System.Windows.Data.CollectionView Empleados
        {
            get
            {
                // The view is built only on the first read of Empleados, so the handler is
                // attached once. Until then the list and _current change with no view to refresh.
                if (_empleados == null)
                {
                    _empleados = (System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_empleadosList);
                    _empleados.CurrentChanged += EmpleadosCurrentChanged;
                }
                return _empleados;
            }
        }

        public Guid EmpleadoID
        {
            get { return _current == null ? Guid.Empty : _current.EmpleadoID; }
            set
            {
                // An id that is not in the list is ignored and the selection stays. No
                // notification is raised here. It comes from EmpleadosCurrentChanged once the view
                // moves, and not at all if the view does not exist yet.
                var finded = _empleadosList.FirstOrDefault(e => e.EmpleadoID == value);
                if (finded != null)
                {
                    _current = finded;
                    _empleados?.MoveCurrentTo(_current);
                }
            }
        }

        private void EmpleadosCurrentChanged(object sender, EventArgs e)
        {
            _current = _empleados.CurrentItem as EmpleadoRow;
            OnPropertyChanged("EmpleadoID");
        }

        private void InitEmpleadosCollection()
        {
            _empleadosList = new List<EmpleadoRow>();
            Security.SwitchEmpleado += Security_SwitchEmpleado;
            Security_SwitchEmpleado(this, EventArgs.Empty);
        }

        private void Security_SwitchEmpleado(object sender, EventArgs e)
        {
            EmpleadoRow current = null;
            _empleadosList.Clear();
            if (Security.IsEmpleadoLogged)
            {
                // A logged employee with the cash-control profile sees only Security.Current
                // unless VerPestanaVentasCaja is on. Any other logged employee gets every active
                // employee from the cache. With nobody logged, the list stays empty and the
                // selection is null.
                if (Security.CurrentProfile == SecurityProfile.EmpleadoControlCaja && !Parameters.Default.VerPestanaVentasCaja)
                    _empleadosList.Add(Security.Current);
                else
                    _empleadosList.AddRange(EmpleadoCache.EmpleadosActivoswAll);
                current = _empleadosList.FirstOrDefault();
            }
            else
                current = null;

            // Before the view exists there is nothing to refresh. The selection is stored here and
            // later kept in step through EmpleadosCurrentChanged.
            _current = current;
            _empleados?.Dispatch(() =>
            {
                _empleados.Refresh();
                _empleados.MoveCurrentTo(current);
            });
        }
    }
}
