/*
 * Holds the PedidoProveedor search filters: a supplier and an order state picked from cached
 * collection views, a date range, and department, category and class text. The constructor
 * subscribes to each view's CurrentChanged event. Any move of the current item, whether from the
 * UI or from the ID setters, is then announced as a change of ProveedorID or EstadoID. The ID
 * properties read and write the views' current item and keep no field of their own.
 */
using Pridabex.Windows.Source;
using System;
using System.Windows.Data;
using ixsaNex.Pridabex.Data;
using Pridabex.Windows.Cache;
using ixsaNex.Pridabex.Data.Entities;
using Service = Pridabex.Windows.Service;
using Resources = Pridabex.Windows.Localization.TextResources;

namespace Pridabex.Windows.Controller.SearchParam
{
    class PedidoProveedorSearchParams : SearchParams
    {
        CollectionView _proveedores;
        CollectionView _estadosPedido;
        DateTime _fechaInicial;
        DateTime _fechaFinal;
        string _departamento;
        string _categoria;
        string _clase;

        public PedidoProveedorSearchParams()
        {
            _proveedores = ProveedorCache.ProveedoreswAll;
            _proveedores.CurrentChanged += proveedores_CurrentChanged;
            _estadosPedido = CompraCache.EstadoPedido;
            _estadosPedido.CurrentChanged += _estado_CurrentChanged;
        }

        private void proveedores_CurrentChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(ProveedorID));
        }

        private void _estado_CurrentChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(EstadoID));
        }

        public CollectionView Proveedores { get => _proveedores; }

        public CollectionView EstadosPedido { get => _estadosPedido; }

        public int EstadoID
        {
            // Needs a current item in the view. With none, the cast gives null and reading the ID
            // throws.
            get { return ((PedidoProveedorEstadoRow)_estadosPedido.CurrentItem).PedidoProveedorEstadoID; }
            set
            {
                // Scans linearly for the first row with the given state ID. If none matches, the
                // current item is left as it was and no notification is raised. A MoveCurrentTo
                // that changes the current row also fires the CurrentChanged handler, so EstadoID
                // may be announced twice.
                foreach (PedidoProveedorEstadoRow row in _estadosPedido)
                {
                    if (row.PedidoProveedorEstadoID == value)
                    {
                        _estadosPedido.MoveCurrentTo(row);
                        OnPropertyChanged("EstadoID");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Works like EstadoID: reading needs a current supplier row, and setting an ID that is not
        /// in the view does nothing.
        /// </summary>
        public Guid ProveedorID { get => ((ProveedorRow)_proveedores.CurrentItem).ProveedorID; set {
                foreach(ProveedorRow row in _proveedores)
                {
                    if (row.ProveedorID == value)
                    {
                        _proveedores.MoveCurrentTo(row);
                        OnPropertyChanged("ProveedorID");
                        break;
                    }
                }
            } }


        public DateTime FechaInicial
        {
            get => _fechaInicial; set
            {
                _fechaInicial = value;
                // If the new start passes the end, the end moves to one day after it.
                if (_fechaInicial > _fechaFinal)
                {
                    _fechaFinal = _fechaInicial.AddDays(1);
                    OnPropertyChanged(nameof(FechaFinal));
                }
                OnPropertyChanged(nameof(FechaInicial));
            }
        }

        public DateTime FechaFinal
        {
            get => _fechaFinal; set
            {
                _fechaFinal = value;
                // If the new end falls before the start, the start moves to one day before it.
                if (_fechaFinal < _fechaInicial)
                {
                    _fechaInicial = _fechaFinal.AddDays(-1);
                    OnPropertyChanged(nameof(FechaInicial));
                }
                OnPropertyChanged(nameof(FechaFinal));
            }
        }

        public string Departamento
        {
            get { return _departamento; }
            set
            {
                // The comparison is case-sensitive. Only the exact localized "All" text is stored
                // as an empty string; any other value, null included, is kept as given.
                if (string.Compare(value, Resources.All, false) == 0)
                {
                    _departamento = string.Empty;
                }
                else
                {
                    _departamento = value;
                }
                OnPropertyChanged(nameof(Departamento));
            }
        }

        public string Categoria
        {
            get { return _categoria; }
            set
            {
                _categoria = value;
                OnPropertyChanged(nameof(Categoria));
            }
        }

        public string Clase
        {
            get { return _clase; }
            set
            {
                _clase = value;
                OnPropertyChanged(nameof(Clase));
            }
        }
    }
}
