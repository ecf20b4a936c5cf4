/*
 * View model for a login window that either opens an application session for an employee or
 * records an attendance check-in or check-out for them. The constructor picks a starting view mode
 * and action mode depending on whether a session user already exists. The view mode decides who
 * acts: the session user, or the employee currently selected in the Empleados list. The action
 * mode decides what DoActionCommand does once the password is accepted. Results go back to the
 * window through the Close, CheckinOutCompleted and ModeChanged events, and editing the password
 * or changing the selection clears the error flag.
 */
using Pridabex.Windows.Extensions;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Source;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using FormsMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using FormsMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using LocalResources = Pridabex.Windows.Localization.TextResources;

namespace Pridabex.Windows.ViewModel
{
    using ixsaNex.Pridabex.Data.Entities;

    public class LoginViewModel
        : ViewModelBase
    {
        /// <summary>
        /// Login opens a session, and also records an entry when RegistrarEntradaYSalida is set;
        /// CheckInOut only validates the password and registers attendance.
        /// </summary>
        public enum LoginActionMode
        {
            Login,
            CheckInOut,
        }

        /// <summary>
        /// Login lets the user pick an employee from the Empleados list; CurrentUserView acts on
        /// the employee held by Security.Current.
        /// </summary>
        public enum LoginViewMode
        {
            Login,
            CurrentUserView,
        }

        #region Events

        public event EventHandler Close;
        /// <summary>
        /// Raised after a successful attendance registration, carrying the greeting text, whether
        /// it was an entry, and whether the window should close.
        /// </summary>
        public event EventHandler<CheckInOutEventArgs> CheckinOutCompleted;
        public event EventHandler ModeChanged;

        #endregion
        #region Constructor

        /// <summary>
        /// With a session user the action mode is always CheckInOut, and checkInOutMode only
        /// chooses the view. For example, logged in with false gives CurrentUserView, and not
        /// logged in with true gives the Login view with CheckInOut. The last attendance record is
        /// loaded only when someone is logged in; otherwise it stays null and LastEntryMessage is
        /// empty.
        /// </summary>
        public LoginViewModel(bool checkInOutMode = false)
        {
            _registroMultiple = false;
            _password = string.Empty;

            if (IsUserLogged)
            {
                _mode = checkInOutMode ? LoginViewMode.Login : LoginViewMode.CurrentUserView;
                _actionMode = LoginActionMode.CheckInOut;
                _lastCheckInOut = Service.Centro.GetLastCheckIn(new EmpleadoRowKey
                {
                    EmpleadoID = Security.Current.EmpleadoID,
                });
            }
            else
            {
                _mode = LoginViewMode.Login;
                _actionMode = checkInOutMode ? LoginActionMode.CheckInOut : LoginActionMode.Login;
            }
        }

        #endregion
        #region Properties

        public LoginViewMode Mode
        {
            get
            {
                return _mode;
            }
            // Private setter; after notifying bindings it also raises ModeChanged so the window
            // can react to the switch.
            private set
            {
                _mode = value;
                OnPropertyChanged(nameof(Mode));
                OnModeChanged();
            }
        }

        public LoginActionMode ActionMode
        {
            get
            {
                return _actionMode;
            }
            set
            {
                _actionMode = value;
                OnPropertyChanged(nameof(ActionMode));
            }
        }

        public string PasswordString
        {
            get
            {
                return _password;
            }
            // The error flag is cleared only when the text actually changes, so the error
            // indicator disappears as soon as the user edits the password.
            set
            {
                if (_password != value)
                {
                    HasError = false;
                }

                _password = value;
                OnPropertyChanged(nameof(PasswordString));
            }
        }

        /// <summary>
        /// Read from the parameters on every access and never raised through PropertyChanged, so
        /// bindings see only the value at binding time.
        /// </summary>
        public bool IsRegistroEnabled
        {
            get
            {
                return Parameters.Default.RegistrarEntradaYSalida;
            }
        }

        public bool RegistroMultiple
        {
            get
            {
                return _registroMultiple;
            }
            set
            {
                _registroMultiple = value;
                OnPropertyChanged(nameof(RegistroMultiple));
            }
        }

        public bool IsUserLogged
        {
            get
            {
                return Security.Current != null;
            }
        }

        public Empleado CurrentUser
        {
            get
            {
                return Security.Current;
            }
        }

        public string CurrentUserFullName
        {
            get
            {
                if (Security.Current == null)
                {
                    return string.Empty;
                }

                var user = Security.Current;
                // Name and surname go on separate lines for display.
                return user.Nombre + Environment.NewLine + user.Apellidos;
            }
        }

        public string LastEntryMessage
        {
            get
            {
                if (_lastCheckInOut != null)
                {
                    // A record with an exit time counts as a completed check-out; otherwise only
                    // the entry time is shown as the last check-in.
                    if (_lastCheckInOut.FechaSalida.HasValue)
                    {
                        return Pridabex.Windows.Localization.TextResources.LOGIN_LASTCHECKOUT + Environment.NewLine
                            + _lastCheckInOut.FechaSalida.Value.ToDisplayText();
                    }
                    else
                    {
                        return Pridabex.Windows.Localization.TextResources.LOGIN_LASTCHECKIN + Environment.NewLine
                            + _lastCheckInOut.FechaEntrada.ToDisplayText();
                    }
                }

                return string.Empty;
            }
        }

        public bool HasError
        {
            get
            {
                return _hasError;
            }
            // ErrorVisibility is derived from the same field, so both property names must be
            // notified together.
            private set
            {
                _hasError = value;
                OnPropertyChanged(nameof(HasError));
                OnPropertyChanged(nameof(ErrorVisibility));
            }
        }

        public Visibility ErrorVisibility
        {
            get
            {
                // Hidden rather than Collapsed keeps the error area's layout space reserved.
                return _hasError ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public CollectionView Empleados
        {
            get
            {
                // Built lazily on first access and then cached, so the list reflects the session
                // user at that moment. The session user is left out so they cannot pick
                // themselves; _empleados keeps the full active list.
                if (_empleadosView == null)
                {
                    _empleados = EmpleadoCache.EmpleadosActivos.ToList();

                    if (Security.Current != null)
                    {
                        _empleadosView = new CollectionView(_empleados
                            .Where(x => x.EmpleadoID != Security.Current.EmpleadoID)
                            .ToList());
                    }
                    else
                    {
                        _empleadosView = new CollectionView(_empleados);
                    }

                    // When exactly one employee remains, that employee is preselected so the user
                    // only needs to type a password.
                    if (_empleadosView.Count == 1)
                    {
                        _empleadosView.MoveCurrentToFirst();
                        CurrentSelected = _empleadosView.CurrentItem as EmpleadoRow;
                    }
                }

                return _empleadosView;
            }
        }

        public EmpleadoRow CurrentSelected
        {
            get
            {
                return _currentSelected;
            }
            // The password and error are reset only when replacing an existing selection, so a
            // password typed before the first selection survives. Setting null after a check-in
            // therefore clears them for the next employee.
            set
            {
                if (_currentSelected != null)
                {
                    PasswordString = string.Empty;
                    HasError = false;
                }
                _currentSelected = value;
                OnPropertyChanged(nameof(CurrentSelected));
            }
        }

        #endregion
        #region Commands

        public ICommand ChangePasswordCommand
        {
            get
            {
                if (_changePasswordCommand == null)
                {
                    _changePasswordCommand = new DelegateCommand(ChangePasswordCommandExecute);
                }

                return _changePasswordCommand;
            }
        }
        private void ChangePasswordCommandExecute()
        {
            Security.ShowChangePassword();
        }

        public ICommand SwitchModeCommand
        {
            get
            {
                if (_switchModeCommand == null)
                {
                    // Only switchable when the list has employees; evaluating Empleados here also
                    // triggers the lazy list build.
                    _switchModeCommand = new DelegateCommand(SwitchModeCommandExecute, SwitchModeCanCommandExecute);
                }

                return _switchModeCommand;
            }
        }
        private void SwitchModeCommandExecute()
        {
            // Entering CurrentUserView also forces CheckInOut; returning to Login leaves the
            // action mode as it was.
            switch (_mode)
            {
                case LoginViewMode.Login:
                {
                    Mode = LoginViewMode.CurrentUserView;
                    ActionMode = LoginActionMode.CheckInOut;
                    break;
                }
                case LoginViewMode.CurrentUserView:
                {
                    Mode = LoginViewMode.Login;
                    break;
                }
            }
        }
        private bool SwitchModeCanCommandExecute()
        {
            return Empleados.Count > 0;
        }

        public ICommand DoLogoutCommand
        {
            get
            {
                if (_doLogoutCommand == null)
                {
                    _doLogoutCommand = new DelegateCommand(DoLogoutCommandExecute);
                }

                return _doLogoutCommand;
            }
        }
        /// <summary>
        /// The session ends before the window closes and the start screen is shown.
        /// </summary>
        private void DoLogoutCommandExecute()
        {
            Security.Logout();
            OnClose();
            PantallaController.Show(typeof(InicioController));
        }

        public ICommand DoActionCommand
        {
            get
            {
                if (_doActionCommand == null)
                {
                    _doActionCommand = new DelegateCommand(DoActionCommandExecute);
                }

                return _doActionCommand;
            }
        }
        /// <summary>
        /// First resolves the acting employee, then runs the current action mode. In the Login view
        /// the employee comes from the view's CurrentItem rather than from CurrentSelected, and if
        /// the list was never built no employee is found.
        /// </summary>
        private void DoActionCommandExecute()
        {
            EmpleadoRow selEmpleado = null;
            EmpleadoRowKey selKey = null;

            if (_mode == LoginViewMode.CurrentUserView)
            {
                if (Security.Current != null)
                {
                    selKey = new EmpleadoRowKey
                    {
                        EmpleadoID = Security.Current.EmpleadoID,
                    };

                    selEmpleado = Security.Current;
                }
            }
            else
            {
                if (_empleadosView != null)
                {
                    var current = _empleadosView.CurrentItem as EmpleadoRow;
                    if (current != null)
                    {
                        selKey = new EmpleadoRowKey
                        {
                            EmpleadoID = current.EmpleadoID,
                        };

                        selEmpleado = current;
                    }
                }

                // The "not selected" message is shown only in the Login view; in CurrentUserView
                // with no session user the method returns silently.
                if (selKey == null)
                {
                    // No se ha seleccionado empleado
                    MessageBoxPridaBex.Show(
                        LocalResources.LOGIN_NOTSELECTED,
                        "Pridabex",
                        FormsMessageBoxButtons.OK,
                        FormsMessageBoxIcon.Asterisk);
                }
            }

            if (selKey == null)
            {
                return;
            }

            switch (_actionMode)
            {
                case LoginActionMode.Login:
                {
                    // A failed login only sets the error flag; the window stays open with the
                    // typed password kept.
                    if (!Security.DoLogin(selKey, _password))
                    {
                        HasError = true;
                    }
                    else
                    {
                        // Si la configuración es de registrar entrada y salida
                        // entonces se debe registrar la entrada además de la conexión.
                        if (Parameters.Default.RegistrarEntradaYSalida)
                        {
                            // Here the attendance call passes true, whereas the check-in/out path
                            // below passes false.
                            Service.Centro.DoCheckInOut(selKey, true);
                        }

                        OnClose();
                        PantallaController.Show(typeof(InicioController));
                    }

                    break;
                }
                case LoginActionMode.CheckInOut:
                {
                    // In this mode the credential check only gates the attendance call, and the
                    // window closes only on a successful login.
                    if (!Service.Security.Login(selKey, _password))
                    {
                        HasError = true;
                    }
                    else
                    {
                        HasError = false;
                        // The returned flag tells whether an entry or an exit was recorded, and it
                        // selects the message below.
                        var isCheckIn = Service.Centro.DoCheckInOut(selKey, false);

                        // For the session user the session is ended after registering. The goodbye
                        // text is used whatever isCheckIn is, and the close flag is always true.
                        if (_mode == LoginViewMode.CurrentUserView)
                        {
                            Security.Logout();
                            PantallaController.Show(typeof(InicioController));

                            OnCheckinOutCompleted(
                                string.Format(CultureInfo.CurrentCulture, Pridabex.Windows.Localization.TextResources.CHECKINOUT_BYE, selEmpleado.NombreCompleto()),
                                isCheckIn,
                                true);
                        }
                        else
                        {
                            // Clearing the selection resets the password for the next employee.
                            // With RegistroMultiple set, the close flag is false so several
                            // employees can register in a row.
                            CurrentSelected = null;
                            var msg = isCheckIn ? Pridabex.Windows.Localization.TextResources.CHECKINOUT_HELLO : Pridabex.Windows.Localization.TextResources.CHECKINOUT_BYE;

                            OnCheckinOutCompleted(
                                string.Format(CultureInfo.CurrentCulture, msg, selEmpleado.NombreCompleto()),
                                isCheckIn,
                                !RegistroMultiple);
                        }
                    }

                    break;
                }
            }
        }

        public ICommand ChangeActionModeCommand
        {
            get
            {
                if (_changeActionModeCommand == null)
                {
                    _changeActionModeCommand = new DelegateCommand(ChangeActionModeCommandExecute);
                }

                return _changeActionModeCommand;
            }
        }
        private void ChangeActionModeCommandExecute()
        {
            // Toggles between the two action modes; Mode is left untouched.
            switch (_actionMode)
            {
                case LoginActionMode.Login:
                {
                    ActionMode = LoginActionMode.CheckInOut;
                    break;
                }
                case LoginActionMode.CheckInOut:
                {
                    ActionMode = LoginActionMode.Login;
                    break;
                }
            }
        }

        #endregion
        #region Methods

        private void OnModeChanged()
        {
            ModeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnClose()
        {
            Close?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The close flag lets the listener decide whether to close the window after showing the
        /// message.
        /// </summary>
        private void OnCheckinOutCompleted(string msg, bool isIn, bool close)
        {
            CheckinOutCompleted?.Invoke(this, new CheckInOutEventArgs(msg, isIn, close));
        }

        #endregion
        #region Private Fields

        private LoginViewMode _mode;
        private LoginActionMode _actionMode;
        private bool _registroMultiple;
        private string _password;
        private bool _hasError;
        private CollectionView _empleadosView;
        /// <summary>
        /// Holds every active employee, while _empleadosView may exclude the session user.
        /// </summary>
        private List<EmpleadoRow> _empleados;
        /// <summary>
        /// Set only in the constructor, so a check-in done through this window does not refresh
        /// LastEntryMessage.
        /// </summary>
        private EmpleadoAsistenciaRow _lastCheckInOut;
        private EmpleadoRow _currentSelected;
        private ICommand _doLogoutCommand;
        private ICommand _changePasswordCommand;
        private ICommand _switchModeCommand;
        private ICommand _doActionCommand;
        private ICommand _changeActionModeCommand;

        #endregion
    }
}
