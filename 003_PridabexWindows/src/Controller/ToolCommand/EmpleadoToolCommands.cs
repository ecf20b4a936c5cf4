/*
 * Gives the employee screen an SMS command on top of the inherited edit commands. Its availability
 * test always returns false, so any control bound to it stays disabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pridabex.Windows;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using Pridabex.Windows.Controller;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Controller.ToolCommand
{
    internal class EmpleadoToolCommands : ToolCommandsEditBase
    {
        #region Attributes

        private DelegateCommand _enviarSMS;

        #endregion

        #region ..ctor

        public EmpleadoToolCommands(EmpleadoController controller)
            : base(controller) { }

        #endregion

        #region Control commands

        /// <summary>
        /// Built once on first read and reused afterwards.
        /// </summary>
        public ICommand EnviarSMSCommand
        {
            get
            {
                if (_enviarSMS == null)
                {
                    _enviarSMS = new DelegateCommand(EnviarSMSCommandExecute, EnviarSMSCommandCanExecute);
                }
                return _enviarSMS;
            }
        }
        protected virtual void EnviarSMSCommandExecute()
        {
        }
        protected virtual bool EnviarSMSCommandCanExecute()
        {
            return false;
        }

        /// <summary>
        /// Refreshes the inherited commands, then the SMS command if its property has been read.
        /// </summary>
        public override void RaiseCanExecutedChanged()
        {
            base.RaiseCanExecutedChanged();

            this._enviarSMS?.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
