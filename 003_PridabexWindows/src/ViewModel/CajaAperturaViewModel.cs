/*
 * Opens the current cash register for the logged-in employee with the opening amount entered in
 * the dialog. On accept, an empty amount counts as 0 and a negative one is ignored. Any other
 * amount is passed to AbrirCaja with the register's key, and the dialog then closes.
 */
using Pridabex.Windows.Source;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.ViewModel
{
    class CajaAperturaViewModel : ViewModelBase
    {

        #region Miembros
        private bool? _blnIsDialogClose;
        private decimal? _importe;
        private ICommand _acceptChangesCommand;


        #endregion Miembros

        #region Propiedades
        public bool? IsDialogClose
        {
            get { return _blnIsDialogClose; }
            set
            {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }
        /// <summary>
        /// The setter raises no change notification, so setting Importe from code does not update
        /// the view.
        /// </summary>
        public decimal? Importe
        {
            get { return _importe; }
            set
            {
                _importe = value;
                
            }
        }

        #endregion Propiedades

        #region Comandos
        public ICommand AcceptChangesCommand
        {
            get { return _acceptChangesCommand ?? (_acceptChangesCommand = new DelegateCommand(this.AcceptChangesCommandExecute)); }
        }
        private void AcceptChangesCommandExecute()
        {
            EmpleadoRowKey empKey = new EmpleadoRowKey() {EmpleadoID = Security.Current.EmpleadoID};

            // An empty field opens the register with 0. A negative amount leaves the dialog open
            // without calling the service.
            if (!_importe.HasValue)
                _importe = 0;

            if (_importe.Value< 0)
                return;

            Service.Venta.AbrirCaja(CajaManager.Current.Key, empKey, _importe.Value);

            IsDialogClose = true;
        }
        #endregion Comandos

    }
}
