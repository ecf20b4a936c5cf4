/*
 * Backs a supplier picker. The constructor loads every supplier once through Service.Compra,
 * ProveedoresView wraps that list in its default collection view, and SelectedProveedor turns the
 * view's current item into a key. AcceptChangesCommand just raises Close, after which the caller
 * reads SelectedProveedor.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    public class SeleccionProveedorViewModel : ViewModelBase
    {
        #region Constructor

        public SeleccionProveedorViewModel()
        {
            _proveedores = Service.Compra.GetAllProveedores();
        }

        #endregion Constructor

        #region Propiedades
        public CollectionView ProveedoresView
        {
            get
            {
                if (_proveedoresView == null)
                {
                    // GetDefaultView returns the same view for the same list instance, so every
                    // control bound to it shares one current item.
                    _proveedoresView = (CollectionView)CollectionViewSource.GetDefaultView(_proveedores);
                }
                return _proveedoresView;
            }
        }

        public ProveedorRowKey SelectedProveedor
        {
            get
            {
                ProveedorRowKey key = null;

                // Needs ProveedoresView to have been read first, because the view is created
                // there. With no current item the result is null.
                if (_proveedoresView.CurrentItem != null)
                    key = new ProveedorRowKey { ProveedorID = ((ProveedorRow)_proveedoresView.CurrentItem).ProveedorID };

                return key;
            }
        }
        #endregion Propiedades

        #region Eventos

        public event EventHandler Close;

        #endregion Eventos

        #region Fields

        private List<ProveedorRow> _proveedores;

        private CollectionView _proveedoresView;

        #endregion Fields

        #region Commands

        private ICommand _acceptChangesCommand;

        public ICommand AcceptChangesCommand
        {
            get
            {
                if (_acceptChangesCommand == null)
                {
                    _acceptChangesCommand = new DelegateCommand(AcceptChangesCommandExecute);
                }
                return _acceptChangesCommand;
            }
        }

        /// <summary>
        /// Raises Close only when a handler is attached. Nothing is checked here, so
        /// SelectedProveedor can still be null afterwards.
        /// </summary>
        private void AcceptChangesCommandExecute()
        {
            if (Close != null)
                Close(this, EventArgs.Empty);
        }

        #endregion Commands
    }
}
