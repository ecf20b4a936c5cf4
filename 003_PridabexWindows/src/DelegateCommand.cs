using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Pridabex.Windows
{
    /// <summary>
    /// Command that runs a delegate, with or without the command parameter. Bound controls
    /// re-query CanExecute when the owner calls RaiseCanExecuteChanged.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : this(p => execute(), canExecute == null ? (Func<object, bool>)null : p => canExecute())
        {
        }

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public virtual void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// DelegateCommand whose parameter is passed on to the delegates.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// DelegateCommand that may be told of a change from any thread: the re-query is queued on the
    /// UI thread instead of running at once.
    /// </summary>
    public class DelegateCommandAsyncCanExecute : DelegateCommand
    {
        public DelegateCommandAsyncCanExecute(Action execute, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
        }

        public override void RaiseCanExecuteChanged()
        {
            Dispatcher dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
            dispatcher.BeginInvoke(new Action(base.RaiseCanExecuteChanged), DispatcherPriority.Background);
        }
    }
}
