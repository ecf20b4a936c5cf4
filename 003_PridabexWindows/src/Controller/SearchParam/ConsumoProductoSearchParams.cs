/*
 * Holds search criteria for product consumption: a date range that stays in order, department,
 * category and class text, and an employee picked through a WPF collection view. The constructor
 * decides which employees the view offers. It also hooks the view's CurrentChanged, so moving the
 * current item in the view raises EmpleadoID.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Pridabex.Windows.Controller.SearchParam
{
    /// <summary>
    /// Gestiona parámetros de busqueda para consumo de productos
    /// </summary>
    class ConsumoProductoSearchParams : SearchParams
    {
        private CollectionView _empleados;
        private string _categoria;
        private string _clase;
        private string _departamento;
        private DateTime _fechaFinal;
        private DateTime _fechaInicial;

        /// <summary>
        /// Inicializa los empleados en la lista
        /// </summary>
        public ConsumoProductoSearchParams()
        {
            // Only the logged employee is offered when all three hold: someone is logged in, their
            // profile is neither Gerente nor Encargado, and EmpleadoConsumo is off. That one row
            // is fetched from Service.Centro by id. In every other case, including when nobody is
            // logged in, every active employee from the cache is offered.
            if (Pridabex.Windows.Source.Security.Current != null && !(Windows.Source.Security.Current.PerfilSeguridadID == (int)SecurityProfile.Gerente || Windows.Source.Security.Current.PerfilSeguridadID == (int)SecurityProfile.Encargado) && !Parameters.Default.EmpleadoConsumo)
            {
                var empKey = new EmpleadoRowKey();
                empKey.EmpleadoID = Windows.Source.Security.Current.EmpleadoID;
                _empleados = new CollectionView(new ObservableCollection<EmpleadoRow>() { Service.Centro.GetEmpleado(empKey) });
            }
            else
                _empleados = new CollectionView(EmpleadoCache.EmpleadosActivoswAll);

            // Only the view built here gets this handler. A view assigned later through the
            // Empleados setter is not subscribed.
            Empleados.CurrentChanged += EmpleadosCurrentChanged;
        }

        /// <summary>
        /// Desde que fecha se realizara la busqueda
        /// </summary>
        public DateTime FechaInicial
        {
            get { return _fechaInicial; }
            set
            {
                _fechaInicial = value;
                // A start after the end moves the end to one day past the start. For example,
                // setting the start to day 12 while the end is day 10 makes the end day 13.
                if (_fechaInicial > _fechaFinal)
                {
                    _fechaFinal = _fechaInicial.AddDays(1);
                    OnPropertyChanged("FechaFinal");
                }

                OnPropertyChanged("FechaInicial");
            }
        }

        /// <summary>
        /// Hasta que fecha se realizara la busqueda
        /// </summary>
        public DateTime FechaFinal
        {
            get { return _fechaFinal; }
            set
            {
                _fechaFinal = value;
                // An end before the start moves the start to the day before the end.
                if (_fechaFinal < _fechaInicial)
                {
                    _fechaInicial = _fechaFinal.AddDays(-1);
                    OnPropertyChanged("FechaInicial");
                }

                OnPropertyChanged("FechaFinal");
            }
        }

        /// <summary>
        /// Nombre del departamento a utilizar para búsqueda
        /// </summary>
        public string Departamento
        {
            get { return _departamento; }
            set
            {
                // The All entry of the list is stored as an empty string.
                _departamento = value == TextResources.All ? string.Empty : value;
                OnPropertyChanged("Departamento");
            }
        }

        /// <summary>
        /// Categoria a utilizar para búsqueda
        /// </summary>
        public string Categoria
        {
            get { return _categoria; }
            set
            {
                _categoria = value;
                OnPropertyChanged("Categoria");
            }
        }

        /// <summary>
        /// Clase a utilizar para búsqueda
        /// </summary>
        public string Clase
        {
            get { return _clase; }
            set
            {
                _clase = value;
                OnPropertyChanged("Clase");
            }
        }

        public CollectionView Empleados
        {
            get { return _empleados; }
            set { _empleados = value; OnPropertyChanged("Empleados"); }
        }

        public Guid EmpleadoID
        {
            // Returns Guid.Empty when the view has no current item.
            get { var e = (EmpleadoRow)_empleados.CurrentItem; return e == null ? Guid.Empty : e.EmpleadoID; }
            set
            {
                // Moves to the first employee with that id and stops, and an unknown id changes
                // nothing. MoveCurrentTo also raises CurrentChanged, so EmpleadoID is notified
                // through the handler as well as here.
                foreach (EmpleadoRow emp in _empleados.Cast<EmpleadoRow>().Where(emp => emp.EmpleadoID == value))
                {
                    _empleados.MoveCurrentTo(emp);
                    OnPropertyChanged("EmpleadoID");
                    break;
                }
            }
        }
        public void EmpleadosCurrentChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("EmpleadoID");
        }
    }
}
