/*
 * Holds one named parameter with a type tag and a default value, for binding in a view. Valor
 * returns the value that was set or, while none is set, the default. Setting Valor raises
 * PropertyChanged for Valor. ValorDisplay formats only the value that was explicitly set, choosing
 * the format from the type tag.
 */
using System.ComponentModel;

namespace Pridabex.Windows.ViewModel
{
    public class SelectorParameter : INotifyPropertyChanged
    {
        public SelectorParameter(string nombre,
            string visualDescription,
            string tipo,
            object defaultValue)
        {
            _nombre = nombre;
            _visualDescription = visualDescription;
            _tipo = tipo;
            _defaultValue = defaultValue;
        }
        private string _nombre;
        public string Nombre { get { return _nombre; } }

        private string _visualDescription;
        public string VisualDescription { get { return _visualDescription; } }

        private string _tipo;
        public string Tipo { get { return _tipo; } }

        private object _valor;
        public object Valor
        {
            get
            {
                // Null counts as unset, so assigning null makes Valor fall back to the default
                // again.
                if (_valor != null)
                {
                    return _valor;
                }
                return _defaultValue;
            }
            set
            {
                _valor = value;
                this.OnPropertyChanged("Valor");
            }
        }

        private object _defaultValue;
        public string ValorDisplay
        {
            get
            {
                // Reads _valor rather than Valor, so the default is never displayed and an unset
                // value shows as an empty string.
                if (_valor != null)
                {
                    switch (_tipo)
                    {
                        case "int":
                            // The d specifier gives a plain whole number for int, for example 1234
                            // becomes "1234", and a short date in the current culture for
                            // datetime.
                            return string.Format("{0:d}", _valor);
                        case "money":
                            // C formats the value as currency in the current culture.
                            return string.Format("{0:C}", _valor);
                        case "decimal":
                            return string.Format("{0:g}", _valor);
                        case "float":
                            return string.Format("{0:g}", _valor);
                        case "nvarchar":
                            return string.Format("{0}", _valor);
                        case "datetime":
                            return string.Format("{0:d}", _valor);
                        // An unrecognised type tag also ends with the empty string.
                        default:
                            break;
                    }
                }
                return string.Empty;
            }
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, because invoking an event that has no handlers would
            // throw.
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
        #endregion
    }
}
