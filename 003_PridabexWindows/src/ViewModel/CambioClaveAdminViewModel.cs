/*
 * Sets a new password for a given employee, or for the logged-in one when no key is given, without
 * asking for the current password. The two entered strings must match. On a match the password is
 * encrypted, written straight to the Empleado table, and the dialog is flagged to close.
 */
using System.Windows;
using System.Windows.Input;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.ViewModel {
    internal class CambioClaveAdminViewModel : ViewModelBase {
        #region Fields

        private bool? _blnIsDialogClose;
        private string _password;
        private string _password2;
        /// <summary>
        /// Flags behind the two error Visibility properties. Only the command sets them, and they
        /// reach the view only through the change notifications it raises.
        /// </summary>
        private bool _newPassword;
        private bool _confirmPassword;

        private readonly EmpleadoRowKey _empleadoKey;

        private ICommand _changePasswordCommand;

        #endregion Fields

        #region Constructor

        public CambioClaveAdminViewModel(EmpleadoRowKey erk) {
            _empleadoKey = erk;
            _password = string.Empty;
            _password2 = string.Empty;
            _newPassword = false;
            _confirmPassword = false;
        }

        #endregion Constructor

        #region Properties

        public bool? IsDialogClose {
            get { return _blnIsDialogClose; }
            set {
                _blnIsDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public string PasswordString {
            get { return _password; }
            set {
                _password = value;
            }
        }
        public string Password2String {
            get { return _password2; }
            set {
                _password2 = value;
            }
        }
        #endregion

        #region Views for Binding

        public Visibility ErrorPassNewVisibility {
            get {
                if (!_newPassword)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility ErrorConfirmPassVisibility {
            get {
                if (!_confirmPassword)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        #endregion

        #region Commands

        public ICommand ChangePasswordCommand {
            get {
                if (_changePasswordCommand == null)
                    _changePasswordCommand = new DelegateCommand(ChangePasswordCommandExecute);
                return _changePasswordCommand;
            }
        }

        /// <summary>
        /// A null key at construction means the change applies to the current employee.
        /// </summary>
        private void ChangePasswordCommandExecute() {
            var erk = new EmpleadoRowKey();
            erk.EmpleadoID = _empleadoKey == null
                ? Pridabex.Windows.Source.Security.Current.EmpleadoID
                : _empleadoKey.EmpleadoID;

            _newPassword = false;
            _confirmPassword = false;
            bool? isPass = false;
            // A mismatch shows both error markers and keeps the dialog open. Equal strings,
            // including two empty ones, go straight on to the update.
            if (_password2 != _password) {
                _newPassword = true;
                _confirmPassword = true;
                OnPropertyChanged("ErrorPassNewVisibility");
                OnPropertyChanged("ErrorConfirmPassVisibility");
            } else {
                // The encrypted value is written by a generic update of the password column on
                // Empleado where empleadoID matches.
                var password = Utilities.EncryptPassword(_password);
                Service.Common.Update("Empleado", "password", password, "empleadoID", erk.EmpleadoID);
                isPass = true;
            }

            if (isPass.Value)
                IsDialogClose = true;
        }

        #endregion
    }
}
