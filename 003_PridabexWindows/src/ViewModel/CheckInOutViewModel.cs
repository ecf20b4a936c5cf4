/*
 * Lets an employee record an entry or an exit. The view binds to the Empleados collection view and
 * to PasswordString, and DoActionCommand logs the selected employee in, toggles their check-in
 * state through Service.Centro, and reports the result through CheckinOutCompleted. HasError
 * drives ErrorVisibility and is cleared when the password text changes or a previous selection is
 * replaced. RegistroMultiple decides whether the listener is told to close or to stay open for the
 * next employee.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Data;

using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System.Windows.Forms;
using Pridabex.Windows.Source.Base;

using ixsaNex.Pridabex.Biz;
using Pridabex.Windows.Cache;
using MessageBox = System.Windows.MessageBox;
using MessageBoxOptions = System.Windows.MessageBoxOptions;

#endregion

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Carries the outcome of one registration to CheckinOutCompleted listeners: the greeting or
    /// farewell text, whether the employee is now in, and whether the window should close.
    /// </summary>
    public class CheckInOutEventArgs : EventArgs
    {
        public CheckInOutEventArgs (string msg, Boolean isIn, Boolean close)
        {
            IsIn = isIn;
            Close = close;
            Message = msg;
        }

        public Boolean IsIn { get; private set; }
        public Boolean Close { get; private set; }
        public String Message { get; private set; }
    }

    /// <summary>
    /// ViewModel que se usa cuando un empleado quiere registrar sú entrada y salida del sistema
    /// </summary>
    public class CheckInOutViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// When true, the window stays open after each registration so that several employees can
        /// register in turn.
        /// </summary>
        private Boolean _registroMultiple;
        private String _password;
        private Boolean _hasError;
        /// <summary>
        /// Built lazily by Empleados; the command reads the selection from its CurrentItem, so
        /// while this is null nothing counts as selected.
        /// </summary>
        private CollectionView _empleadosView;
        private List<EmpleadoRow> _empleados;
        private EmpleadoRow _currentSelected;
        private ICommand _doActionCommand;
        #endregion

        #region Constructors
        /// <summary>
        /// Inicializa una nueva instancia de la clase
        /// </summary>
        public CheckInOutViewModel ()
        {
            _registroMultiple = false;
            _password = string.Empty;



        }
        #endregion

        #region Commands

        public ICommand DoActionCommand
        {
            get
            {
                return _doActionCommand ?? (
                    _doActionCommand = new DelegateCommand (DoActionCommandExecute));
            }
        }

        /// <summary>
        /// Reads the selection from the view rather than from CurrentSelected, so it uses whatever
        /// row the bound list currently marks as current.
        /// </summary>
        private void DoActionCommandExecute ()
        {
            EmpleadoRow empl = null;
            EmpleadoRowKey erk = null;

            if (_empleadosView != null)
            {
                EmpleadoRow currentSelected = _empleadosView.CurrentItem as EmpleadoRow;
                if (currentSelected != null)
                {
                    erk = new EmpleadoRowKey () { EmpleadoID = currentSelected.EmpleadoID };
                    empl = currentSelected;
                }
            }

            // Without a selection there is no key to log in with, so the user is told and the
            // method stops before any service call.
            if (erk == null)
                MessageBoxPridaBex.Show(TextResources.LOGIN_NOTSELECTED, "Pridabex", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

            if (erk == null)
                return;

            // A wrong password only sets HasError, which shows the error text; no event is raised
            // and the selection stays.
            if (!Service.Security.Login(erk, _password))
            {
                HasError = true;
                return;
            }
            else
                HasError = false;

            //hay que comprobar si la persona está registrada como que ha entrado o ha salido
            //y llamar al registro de administracxcion segun corresponda
            Boolean isIn = Service.Centro.DoCheckInOut(erk, false);

            // Because a row was selected, this also clears the password and the error through the
            // CurrentSelected setter.
            CurrentSelected = null;

            // volvemos a la pantalla inicial
            String msg = string.Format(CultureInfo.CurrentCulture, isIn ? TextResources.CHECKINOUT_HELLO : TextResources.CHECKINOUT_BYE,
                                        empl.NombreCompleto());

            // Close is the inverse of RegistroMultiple: with RegistroMultiple false, listeners get
            // Close true.
            OnCheckinOutCompleted(msg, isIn, !RegistroMultiple);
        }

        private void OnClose ()
        {
            if (Close != null)
                Close (this, EventArgs.Empty);
        }

        private void OnCheckinOutCompleted (String msg, Boolean isIn, Boolean close)
        {
            if (CheckinOutCompleted != null)
                CheckinOutCompleted (this, new CheckInOutEventArgs (msg, isIn, close));
        }
        #endregion

        #region Properties
        public String PasswordString
        {
            get
            {
                return _password;
            }
            set
            {
                // Typing a different password hides a previous login error; setting the same value
                // leaves HasError as it is.
                if (_password != value)
                {
                    HasError = false;
                }
                _password = value;
                OnPropertyChanged ("PasswordString");
            }
        }

        public Boolean RegistroMultiple
        {
            get
            {
                return _registroMultiple;
            }
            set
            {
                _registroMultiple = value;
                OnPropertyChanged ("RegistroMultiple");
            }
        }

        public Boolean HasError
        {
            get
            {
                return _hasError;
            }
            private set
            {
                _hasError = value;
                OnPropertyChanged ("HasError");
                OnPropertyChanged ("ErrorVisibility");
            }
        }

        public Visibility ErrorVisibility
        {
            get
            {
                // Hidden rather than Collapsed keeps the error's layout space reserved, so the
                // form does not shift when the message appears.
                return HasError ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public CollectionView Empleados
        {
            get
            {
                if (_empleadosView == null)
                {
                    // Takes a one-time snapshot of the active employees; later cache changes are
                    // not seen by this instance.
                    _empleados = EmpleadoCache.EmpleadosActivos.ToList ();
                    _empleadosView = new CollectionView (_empleados);

                    // With exactly one active employee, that employee is made current and selected
                    // at once, so only the password is needed.
                    if (_empleadosView.Count == 1)
                    {
                        _empleadosView.MoveCurrentToFirst ();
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
            set
            {
                // Only replacing an existing selection wipes the password and the error; the first
                // selection keeps what was already typed.
                if (_currentSelected != null)
                {
                    PasswordString = String.Empty;
                    HasError = false;
                }
                _currentSelected = value;
                OnPropertyChanged ("CurrentSelected");
            }
        }
        #endregion

        #region Events

        public event EventHandler Close;

        public event EventHandler<CheckInOutEventArgs> CheckinOutCompleted;


        #endregion
    }
}
