/*
 * Base for view models that raises PropertyChanged either by name or from a property lambda, then
 * calls an overridable hook after each notification. It also creates a logger on first use and
 * caches it, named by LOG_NAME when a subclass sets it, otherwise by the runtime type.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using Pridabex.Biz.Logging;

namespace Pridabex.Windows.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        private ILogger _logger;
        /// <summary>
        /// Subclasses must set this before Log is first read, since the logger is cached after
        /// that.
        /// </summary>
        protected string LOG_NAME = string.Empty;

        protected ILogger Log
        {
            get
            {
                if (_logger == null)
                {
                    if (string.IsNullOrEmpty(LOG_NAME))
                    {
                        _logger = Logger.GetLogger(GetType());
                    }
                    else
                    {
                        _logger = Logger.GetLogger(LOG_NAME);
                    }
                }

                return _logger;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            var myPropertyDescriptor = TypeDescriptor.GetProperties(this)[propertyName];
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // The hook runs after the subscribers, and it runs even when there are none.
            PropertyChangedCompleted(propertyName);
        }

        protected void NotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            if (property == null)
            {
                return;
            }

            // The cast throws InvalidCastException unless the lambda body is a plain member
            // access; for example, () => Name yields "Name".
            var memberExpression = (MemberExpression)property.Body;
            var propertyName = memberExpression.Member.Name;

            OnPropertyChanged(propertyName);
        }

        protected virtual void PropertyChangedCompleted(string propertyName)
        {
        }

        #endregion
    }
}
