/*
 * Changes a password through Service.Security.ChangePassword, passing the old and new password.
 * The target is a given employee, or the logged-in one when the parameterless constructor is used.
 * The command first checks that the new password is non-empty and typed the same twice. It shows
 * errors through three Visibility properties whose flags it sets and re-announces, and flags the
 * dialog to close only when the change reports success.
 */
using System.Windows;
using System.Windows.Input;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.ViewModel {
    internal class CambioClaveViewModel : ViewModelBase {
        #region Fields

        private bool? _blnIsDialogClose;
        private string _password0;
        private string _password1;
        private string _password2;
        /// <summary>
        /// Flags behind the three error Visibility properties; only the command changes them.
        /// </summary>
        private bool _oldPassword;
        private bool _newPassword;
        private bool _confirmPassword;

        private readonly EmpleadoRowKey _empleadoKey;

        private ICommand _changePasswordCommand;

        #endregion Fields

        #region Constructor

        public CambioClaveViewModel() {
            _password0 = string.Empty;
            _password1 = string.Empty;
            _password2 = string.Empty;
            _oldPassword = false;
            _newPassword = false;
            _confirmPassword = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the password fields start empty and the
        /// markers hidden, then stores the target key.
        /// </summary>
        public CambioClaveViewModel(EmpleadoRowKey erk) : this() {
            _empleadoKey = erk;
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

        public string Password0 {
            get { return _password0; }
            set { _password0 = value; }
        }
        public string Password1 {
            get { return _password1; }
            set { _password1 = value; }
        }
        public string Password2 {
            get { return _password2; }
            set { _password2 = value; }
        }

        #endregion

        #region Views for Binding

        public Visibility ErrorPassOldVisibility {
            get {
                if (!_oldPassword) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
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

        private void ChangePasswordCommandExecute() {
            //si Admin quiere cambiar el password de un camarero
            var erk = new EmpleadoRowKey();
            erk.EmpleadoID = _empleadoKey == null
                ? Pridabex.Windows.Source.Security.Current.EmpleadoID
                : _empleadoKey.EmpleadoID;

			// All markers are cleared before each attempt; visibility of the new and confirm
			// markers is re-raised in both branches below.
			_oldPassword = false;
			_newPassword = false;
			_confirmPassword = false;
            bool? isPass = false;
            // An empty or unconfirmed new password marks both new-password fields and skips the
            // service call, which leaves isPass false.
            if (_password1 != _password2 || string.IsNullOrEmpty(_password1)) {
                _confirmPassword = true;
                _newPassword = true;
                OnPropertyChanged("ErrorPassNewVisibility");
                OnPropertyChanged("ErrorConfirmPassVisibility");
            } else {
                OnPropertyChanged("ErrorPassNewVisibility");
                OnPropertyChanged("ErrorConfirmPassVisibility");
                // The service gets the old password exactly as typed, and its result decides
                // whether the dialog closes or the old-password marker shows.
                isPass = Service.Security.ChangePassword(erk, _password0, _password1);
            }

            // Any false result, whether from the service or from the checks above, shows the
            // old-password marker and keeps the dialog open.
            if (isPass.Value)
                IsDialogClose = true;
            else {
                _oldPassword = true;
                OnPropertyChanged("ErrorPassOldVisibility");
            }
        }

        #endregion
    }
}
