/*
 * Shows a customer's pending bonos, regular and generic, and the pending services of one selected
 * bono. The constructor loads both bono lists from the service into one list and, if there are
 * any, loads the services of the first entry. `SelectedBondCommand` reloads the services for the
 * bono that is current in the bono view. `RefreshServices` also copies the bono's generic flag
 * into `IsGenerico`.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Pridabex.Windows.Source;

namespace Pridabex.Windows.ViewModel
{
    internal class ClienteServiciosPendientesViewModel:ViewModelBase
    {
        #region attributes
        bool? _blnIsDialogClose;
        bool _blnIsGenerico;
        readonly Guid _clienteID;
        /// <summary>
        /// Set only in the constructor, from the first combined row.
        /// </summary>
        long _bonoID;

        /// <summary>
        /// Both lists are readonly and are refilled in place, so the lazily created views keep
        /// pointing at the same instances.
        /// </summary>
        readonly System.Collections.Generic.List<ClienteServicioPendienteItem> _bonosPendientes;
        readonly System.Collections.Generic.List<ClienteServicioPendienteItem> _serviciosPendientesByBono;

        CollectionView _bonosPendientesView;
        CollectionView _serviciosPendientesByBonoView;
        ICommand _selectedBondCommand;
        #endregion attributes

        #region constructor
        public ClienteServiciosPendientesViewModel(Guid clienteID)
        {
            _clienteID = clienteID;
            _bonosPendientes = new System.Collections.Generic.List<ClienteServicioPendienteItem>();
            _serviciosPendientesByBono = new System.Collections.Generic.List<ClienteServicioPendienteItem>();

            // Regular bonos are added before generic ones, so the first entry comes from the
            // regular list whenever it has any rows.
            var dataBonos = Service.Venta.GetBonosPendientesByCliente(_clienteID);
            var dataBonosGenericos = Service.Venta.GetBonosGenericosPendientesByCliente(_clienteID);

            var table = new System.Collections.Generic.List<ixsaNex.Pridabex.Data.Entities.ClienteServicioPendiente>();
            table.AddRange(dataBonos);
            table.AddRange(dataBonosGenericos);

            foreach (var data in table)
            {
                _bonosPendientes.Add(new ClienteServicioPendienteItem(data));
            }

            if (table.Count > 0)
            {
                // `ServicioID` is used as the bono id. At this point the services view does not
                // exist yet, so `RefreshServices` skips its refresh, and the first binding builds
                // the view over the already filled list.
                _bonoID = table[0].ServicioID.Value;
                RefreshServices(_bonoID);
            }
        }
        #endregion constructor

        #region properties
        public CollectionView BonosPendientesView
        {
            get
            {
                if (_bonosPendientesView == null)
                {
                    _bonosPendientesView = CollectionViewSource.GetDefaultView(_bonosPendientes) as CollectionView;
                }

                return _bonosPendientesView;
            }
        }

        public CollectionView ServiciosPendientesByBonoView
        {
            get
            {
                if (_serviciosPendientesByBonoView == null)
                {
                    _serviciosPendientesByBonoView = CollectionViewSource.GetDefaultView(_serviciosPendientesByBono) as CollectionView;
                }

                return _serviciosPendientesByBonoView;
            }
        }

        public bool? IsDialogClose
        {
            get { return _blnIsDialogClose; }
            set { _blnIsDialogClose = value; OnPropertyChanged("IsDialogClose"); }
        }

        public bool IsGenerico
        {
            get { return _blnIsGenerico; }
            set { _blnIsGenerico = value; OnPropertyChanged("IsGenerico"); }
        }

        #endregion properties

        /// <summary>
        /// Reads the bono from the catalog to set `IsGenerico`, then replaces the service list with
        /// that bono's pending services for this customer.
        /// </summary>
        void RefreshServices(long bonoID)
        {
            var bonoKey = new ixsaNex.Pridabex.Data.Entities.BonoRowKey { BonoID = bonoID };
            var dataBono = Service.Catalogo.GetBono(bonoKey);

            IsGenerico = dataBono.Generico;

            var data = Service.Venta.GetServiciosPendientesByBono(_clienteID, bonoID);

            _serviciosPendientesByBono.Clear();
            foreach (var item in data)
            {
                _serviciosPendientesByBono.Add(new ClienteServicioPendienteItem(item));
            }

            // The view is created lazily, so it may not exist yet; when it does, the manual
            // refresh makes it show the new contents.
            if (_serviciosPendientesByBonoView != null)
            {
                _serviciosPendientesByBonoView.Refresh();
            }
        }

        #region command
        public ICommand SelectedBondCommand
        {
            get
            {
                if (_selectedBondCommand == null)
                {
                    _selectedBondCommand = new DelegateCommand(SelectedBondCommandExecute);
                }
                return _selectedBondCommand;
            }
        }

        private void SelectedBondCommandExecute()
        {
            // Requires a current `ClienteServicioPendienteItem` with a `ServicioID`; a null
            // current item or a null id throws here.
            var bonoID = ((ClienteServicioPendienteItem)BonosPendientesView.CurrentItem).ServicioID.Value;
            RefreshServices(bonoID);
        }
        #endregion command
    }
}
