/*
 * Holds search criteria for supplier order entries. It has two list selections, supplier and entry
 * state, taken from collection views that the caches supply. It also has a date range that stays
 * in order, an invoice number, and department, category and class text. The constructor attaches
 * handlers to both views, so moving their current item raises ProveedorID or EstadoID. The id
 * setters work the other way and move the view to the row with the given id.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System;
using System.Linq;
using System.Windows.Data;

namespace Pridabex.Windows.Controller.SearchParam
{
    /// <summary>
    /// Gestiona parámetros de busqueda para Entrada de pedidos
    /// </summary>
    class EntradaPedidoSearchParams : SearchParams
    {
        private readonly CollectionView _estadosPedidoEntrada;
        private readonly CollectionView _proveedores;
        private string _categoria;
        private string _clase;
        private string _departamento;
        private DateTime _fechaFinal;
        private DateTime _fechaInicial;
        private string _numFactura;

        /// <summary>
        /// Inicializa los estado para pedidos de entrada de proveedores en la lista
        /// </summary>
        public EntradaPedidoSearchParams()
        {
            // The views are taken from the caches rather than built here, and every construction
            // adds its own handler to them.
            _proveedores = ProveedorCache.ProveedoreswAll;
            _proveedores.CurrentChanged += proveedores_CurrentChanged;

            _estadosPedidoEntrada = CompraCache.EstadoPedidoEntrada;
            _estadosPedidoEntrada.CurrentChanged += _estado_CurrentChanged;
        }

        public CollectionView Proveedores
        {
            get { return _proveedores; }
        }

        public CollectionView EstadosPedido
        {
            get { return _estadosPedidoEntrada; }
        }

        public int EstadoID
        {
            // Expects the view to have a current item. With none, or with one that is not a
            // PedidoProveedorEntradaEstadoRow, the as-cast yields null and reading the id throws.
            get { return (_estadosPedidoEntrada.CurrentItem as PedidoProveedorEntradaEstadoRow).PedidoProveedorEntradaEstadoID; }
            set
            {
                // Moves to the first state with that id and stops. An id that is not in the view
                // leaves the selection unchanged and raises nothing.
                foreach (PedidoProveedorEntradaEstadoRow estado in _estadosPedidoEntrada.Cast<PedidoProveedorEntradaEstadoRow>().Where(estado => estado.PedidoProveedorEntradaEstadoID == value))
                {
                    _estadosPedidoEntrada.MoveCurrentTo(estado);
                    OnPropertyChanged("EstadoID");
                    break;
                }
            }
        }

        public Guid ProveedorID
        {
            // Same expectation as EstadoID: a current ProveedorRow is needed before the id can be
            // read.
            get { return (_proveedores.CurrentItem as ProveedorRow).ProveedorID; }
            set
            {
                // Moves to the first supplier with that id. An unknown id changes nothing.
                foreach (ProveedorRow prov in _proveedores.Cast<ProveedorRow>().Where(prov => prov.ProveedorID == value))
                {
                    _proveedores.MoveCurrentTo(prov);
                    OnPropertyChanged("ProveedorID");
                    break;
                }
            }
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
                // start day 12 with end day 10 gives end day 13.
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
                // An end before the start pulls the start to the day before the end.
                if (_fechaFinal < _fechaInicial)
                {
                    _fechaInicial = _fechaFinal.AddDays(-1);
                    OnPropertyChanged("FechaInicial");
                }

                OnPropertyChanged("FechaFinal");
            }
        }

        public string NumFactura
        {
            get { return _numFactura; }
            set
            {
                _numFactura = value;
                OnPropertyChanged("NumFactura");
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

        /// <summary>
        /// Raised by the supplier view, so a selection made in the list is reported as ProveedorID.
        /// </summary>
        private void proveedores_CurrentChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ProveedorID");
        }

        private void _estado_CurrentChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("EstadoID");
        }
    }
}
