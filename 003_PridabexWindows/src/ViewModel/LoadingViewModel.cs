/*
 * Holds a running ForecastDataChange operation so that the loading view can cancel it.
 * CloseCommand stops the operation and then raises Close so the view can react.
 */
using System;
using System.Windows.Input;
using ixsaNex.Pridabex.Biz;

namespace Pridabex.Windows.ViewModel
{
    internal class LoadingViewModel : ViewModelBase
    {
        #region Fields

        private readonly ForecastDataChange _operation;
        private ICommand _closeCommand;

        #endregion

        #region Constructors

        public LoadingViewModel (ForecastDataChange operation)
        {
            _operation = operation;
        }

        #endregion

        #region Commands

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new DelegateCommand (CloseCommandExecute);

                return _closeCommand;
            }
        }

        /// <summary>
        /// The operation is stopped before Close is raised, so listeners act only after the stop
        /// call has returned.
        /// </summary>
        private void CloseCommandExecute ()
        {
            _operation.Stop ();
            if (Close != null)
                Close (this, EventArgs.Empty);
        }

        #endregion

        #region Events

        public event EventHandler Close;

        #endregion
    }
}
