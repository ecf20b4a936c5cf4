/*
 * Drives an employee selection dialog that can also ask for that employee's password. The
 * constructor picks one of two cached lists of active employees and a default employee, either
 * given by the caller or parsed from the EmpleadoVentas setting. EmpleadosView snapshots that list
 * into a view on first read and makes the default employee its current item, and the dialog binds
 * its choice into CurrentSelected. CloseCommand then checks the choice and, when required, the
 * password through Source.Security.DoLoginVentas, stores the key in SelectedEmpleado and raises
 * Close.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.ViewModel
{
    public class SeleccionEmpleadoViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// allowNotSelected chooses EmpleadosActivoswNothingText over EmpleadosActivos. emplKey may
        /// be null, in which case the setting below is tried. isPasswordRequired decides whether
        /// CloseCommand checks a password.
        /// </summary>
        public SeleccionEmpleadoViewModel(bool allowNotSelected, EmpleadoRowKey emplKey, bool isPasswordRequired)
        {
            _currentSelected = null;
            _isPasswordRequired = isPasswordRequired;
            _password = string.Empty;

            if (allowNotSelected)
            {
                _empleados = Windows.Cache.EmpleadoCache.EmpleadosActivoswNothingText;
            }
            else
            {
                _empleados = Windows.Cache.EmpleadoCache.EmpleadosActivos;
            }

            _defaultEmployee = emplKey;

            // Si no se facilita un empleado por defecto, busca si tenemos la configuración
            // con el EmpleadoID facilitado explícitamente.
            if (_defaultEmployee == null
                && !string.IsNullOrEmpty(Parameters.Default.EmpleadoVentas))
            {
                // Any text that new Guid cannot parse is ignored, which leaves no default employee
                // and so no preselection in EmpleadosView.
                try
                {
                    var emplKey2 = new Guid(Parameters.Default.EmpleadoVentas);
                    _defaultEmployee = new EmpleadoRowKey { EmpleadoID = emplKey2 };
                }
                catch (ArgumentNullException)
                {
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
            }
        }

        #endregion Constructor

        #region Propiedades con lógica mínima

        public Visibility ErrorVisibility
        {
            // Hidden rather than Collapsed keeps the error text's layout space reserved, so the
            // dialog does not shift when the error appears.
            get { return !_error ? Visibility.Hidden : Visibility.Visible; }
        }

        public Visibility PassWordVisibility
        {
            get { return !IsPasswordRequired ? Visibility.Hidden : Visibility.Visible; }
        }

        public String PasswordString
        {
            get
            {
                return _password;
            }
            set
            {
                // No change notification is raised for PasswordString itself. Only clearing it to
                // an empty string resets the error flag and hides the error text.
                _password = value;
                if (_password == String.Empty)
                {
                    _error = false;
                    OnPropertyChanged("ErrorVisibility");
                }
            }
        }

        public bool IsPasswordRequired
        {
            get { return _isPasswordRequired; }
            set
            {
                _isPasswordRequired = value;
                OnPropertyChanged("IsPasswordRequired");
            }
        }

        public CollectionView EmpleadosView
        {
            get
            {
                if (_empleadosView == null)
                {
                    // The view is built once, on first read. ToList takes a snapshot of the active
                    // employees chosen in the constructor, so later changes to the cache do not reach it.
                    var col = _empleados.ToList();
                    _empleadosView = new CollectionView(col);

                    // Si se facilita un Empleado por defecto, selecciónalo inicialmente en el CollectionView.
                    if (_defaultEmployee != null)
                    {
                        try
                        {
                            // Matches on EmpleadoID only. If the default employee is not in the
                            // snapshot, for example because it is not active, the view keeps the
                            // current position it was created with.
                            var defEmployee = _empleadosView
                                .Cast<EmpleadoRow>()
                                .Where(e => e.EmpleadoID == _defaultEmployee.EmpleadoID)
                                .FirstOrDefault();
                            if (defEmployee != null)
                                _empleadosView.MoveCurrentTo((EmpleadoRow)defEmployee);
                        }
                        catch (ArgumentNullException)
                        {
                        }
                        catch (FormatException)
                        {
                        }
                        catch (OverflowException)
                        {
                        }
                    }
                }

                return _empleadosView;
            }
        }

        public EmpleadoRow CurrentSelected
        {
            get { return _currentSelected; }
            set
            {
                // Only replacing an existing selection clears the password, and through
                // PasswordString the error. The first selection, made while the field is still
                // null, leaves any typed password in place.
                if (_currentSelected != null)
                {
                    PasswordString = string.Empty;
                }

                _currentSelected = value;
                OnPropertyChanged("CurrentSelected");
            }
        }

        /// <summary>
        /// Stays null until CloseCommand accepts a selection, so callers read it after Close has
        /// been raised.
        /// </summary>
        public EmpleadoRowKey SelectedEmpleado
        {
            get
            {
                return _empleadoSelected;
            }
        }

        #endregion Propiedades con lógica mínima

        #region Eventos

        public event EventHandler Close;

        #endregion Eventos

        #region Fields

        private EmpleadoRow _currentSelected;
        private EmpleadoRowKey _empleadoSelected;
        private EmpleadoRowKey _defaultEmployee;
        private ObservableCollection<EmpleadoRow> _empleados;
        private CollectionView _empleadosView;
        private bool _error;
        private bool _isPasswordRequired;
        private LoginViewModel lVm = new LoginViewModel(false);
        private String _password;

        #endregion Fields

        #region Commands

        private ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(CloseCommandExecute);
                }
                return _closeCommand;
            }
        }

        private void CloseCommandExecute()
        {
            // With nothing selected, the dialog shows a notice and stays open.
            if (CurrentSelected == null)
            {
                MessageBoxPridaBex.Show(TextResources.LOGIN_NOTSELECTED, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }

            var emplKey = new EmpleadoRowKey { EmpleadoID = CurrentSelected.EmpleadoID };

            if (emplKey == null)
            {
                return;
            }

            // When a password is required, a failed DoLoginVentas keeps the dialog open and shows
            // the error, while success stores the key, clears the error and closes.
            // ErrorVisibility is notified in both cases.
            if (IsPasswordRequired)
            {
                if (Source.Security.DoLoginVentas(emplKey, _password))
                {
                    _empleadoSelected = emplKey;
                    _error = false;
                    Close(this, EventArgs.Empty);
                }
                else
                {
                    _error = true;
                }
                OnPropertyChanged("ErrorVisibility");
                return;
            }

            // Without a password check, the current selection is accepted directly.
            _empleadoSelected = emplKey;
            Close(this, EventArgs.Empty);
        }

        #endregion Commands
    }
}
