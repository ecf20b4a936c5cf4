/*
 * Supplies the edit panel's commands for new, delete, switch search zone and print list, plus the
 * visibility of the new and delete buttons, and passes each action on to an EditBaseController.
 * Each command is created on the first read of its property. The constructor subscribes to the
 * controller's StateChanged event, so every later state change re-queries CanExecute of the
 * commands created so far. Execute and can-execute methods are virtual so derived panels can
 * replace them.
 */
using System.Windows;
using System.Windows.Input;

namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Средства вызова команд в панели редактирования.
    /// </summary>
    class ToolCommandsEditBase
    {
        readonly EditBaseController _controller;

        DelegateCommand _deleteCommand;
        DelegateCommand _newCommand;
        DelegateCommand _printListCommand;
        DelegateCommand _switchSearchZoneCommand;

        public ToolCommandsEditBase(EditBaseController controller)
        {
            _controller = controller;
            // The subscription is what keeps button enablement in step with the controller's
            // state; it is never removed here.
            _controller.StateChanged += _controller_StateChanged;
        }

        protected EditBaseController Controller
        {
            get { return _controller; }
        }

        #region Properties

        public ICommand NewCommand
        {
            get
            {
                if (_newCommand == null)
                {
                    _newCommand = new DelegateCommand(NewCommandExecute, NewCommandCanExecute);
                }

                return _newCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new DelegateCommand(DeleteCommandExecute, DeleteCommandCanExecute);
                }

                return _deleteCommand;
            }
        }

        public ICommand SwitchSearchZoneCommand
        {
            get
            {
                if (_switchSearchZoneCommand == null)
                {
                    // Built with only an execute delegate, unlike New and Delete, so no
                    // can-execute method of this class is attached.
                    _switchSearchZoneCommand = new DelegateCommand(SwitchSearchZoneCommandExecute);
                }

                return _switchSearchZoneCommand;
            }
        }

        public ICommand PrintListCommand
        {
            get
            {
                if (_printListCommand == null)
                {
                    _printListCommand = new DelegateCommand(PrintListCommandExecute);
                }

                return _printListCommand;
            }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so a disallowed button also gives up its layout space.
        /// </summary>
        public Visibility NewVisibility
        {
            get
            {
                if (!_controller.AllowNew)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// AllowDelete decides only whether the button is shown; whether it is enabled comes from
        /// IsDeleteAllowed.
        /// </summary>
        public Visibility DeleteVisibility
        {
            get
            {
                if (!_controller.AllowDelete)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        #endregion

        private void _controller_StateChanged(object sender, EditBaseControllerStateChangedEventArgs e)
        {
            RaiseCanExecutedChanged();
        }

        /// <summary>
        /// Each null check is needed because a command whose property was never read has not been
        /// created yet.
        /// </summary>
        public virtual void RaiseCanExecutedChanged()
        {
            if (_newCommand != null)
            {
                _newCommand.RaiseCanExecuteChanged();
            }
            if (_deleteCommand != null)
            {
                _deleteCommand.RaiseCanExecuteChanged();
            }
            if (_switchSearchZoneCommand != null)
            {
                _switchSearchZoneCommand.RaiseCanExecuteChanged();
            }
            if (_printListCommand != null)
            {
                _printListCommand.RaiseCanExecuteChanged();
            }
        }

        protected virtual void NewCommandExecute()
        {
            _controller.InitInsert();
            // Only New is re-queried here, straight after InitInsert. If the controller has
            // switched to Add, NewCommandCanExecute returns false and the button is disabled.
            _newCommand.RaiseCanExecuteChanged();
        }

        protected virtual bool NewCommandCanExecute()
        {
            // New is blocked only while an insert is already in progress (Add). Any state not
            // listed also returns false.
            switch (_controller.State)
            {
                case EditBaseControllerState.Search: return true;
                case EditBaseControllerState.Edit: return true;
                case EditBaseControllerState.Add: return false;
                case EditBaseControllerState.View: return true;
                default: return false;
            }
        }

        protected virtual void DeleteCommandExecute()
        {
            _controller.InitDelete();
            // All commands are re-queried, because a delete can change what the other commands
            // allow.
            RaiseCanExecutedChanged();
        }

        protected virtual bool DeleteCommandCanExecute()
        {
            return _controller.IsDeleteAllowed;
        }

        protected virtual void SwitchSearchZoneCommandExecute()
        {
            _controller.SwitchSearchZone();
        }

        protected virtual void PrintListCommandExecute()
        {
            _controller.InitPrint();
        }
    }
}
