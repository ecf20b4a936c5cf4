/*
 * Base for search criteria that raises two events. PropertyChanged fires for every change, while
 * SearchPropertyChanged fires only for properties that IsSearchProperty accepts. This lets
 * listeners rerun a search only when a relevant field changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Pridabex.Windows.Source
{
    class SearchParams: INotifyPropertyChanged
    {
        #region public events
        /// <summary>
        /// An empty property name tells bindings that every property changed. The search event is
        /// raised only when notify is true.
        /// </summary>
        public virtual void Reset(bool notify)
        {
            var e = new PropertyChangedEventArgs(string.Empty);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }

            if (notify && SearchPropertyChanged != null)
                SearchPropertyChanged(this, e);
        }
        #endregion

        #region INotifyPropertyChanged implementation
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var e       = new PropertyChangedEventArgs(propertyName);
            PropertyChanged?.Invoke(this, e);
            if (SearchPropertyChanged != null && IsSearchProperty(propertyName))
                SearchPropertyChanged(this, e);
        }
        public event PropertyChangedEventHandler SearchPropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Accepts every name by default, so each change also triggers SearchPropertyChanged unless
        /// a subclass overrides this.
        /// </summary>
        protected virtual bool IsSearchProperty(string propertyName)
        {
            return true;
        }
        #endregion
    }
}
