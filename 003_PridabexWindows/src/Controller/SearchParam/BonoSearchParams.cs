/*
 * Holds the bonus search criteria as bindable properties, and each setter stores its value and
 * raises a change notification for the form. The bonus id comes in as text through BonoParamID and
 * is parsed into the numeric BonoID. Reset puts every field back to empty or zero before calling
 * the base reset.
 */
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;

namespace Pridabex.Windows.Controller.SearchParam
{
    /// <summary>
    /// Classe encargada de capturar los datos que conformaran la busqueda
    /// </summary>
    class BonoSearchParams : SearchParams
    {
        private long _bonoID = 0;
        private string _bonoParamID;
        private string _categoria;
        private string _clase;
        private string _departamento;
        private string _nombre;

        public string BonoParamID
        {
            get { return _bonoParamID; }
            set
            {
                _bonoParamID = value;
                // long.TryParse writes 0 into _bonoID when parsing fails, so "12" gives 12, while
                // "abc", empty or null give 0. The notification names BonoID because that is the
                // derived value.
                long.TryParse(_bonoParamID, out _bonoID);
                OnPropertyChanged("BonoID");
            }
        }

        public long BonoID
        {
            get { return _bonoID; }
            set { _bonoID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set
            {
                _nombre = value;
                OnPropertyChanged("Nombre");
            }
        }

        public string Departamento
        {
            get { return _departamento; }
            set
            {
                // The All entry of a list is stored as an empty string, so it reads the same as a
                // blank field.
                _departamento = value == TextResources.All ? string.Empty : value;
                OnPropertyChanged("Departamento");
            }
        }

        public string Categoria
        {
            get { return _categoria; }
            set
            {
                _categoria = value;
                OnPropertyChanged("Categoria");
            }
        }

        public string Clase
        {
            get { return _clase; }
            set
            {
                _clase = value;
                OnPropertyChanged("Clase");
            }
        }

        /// <summary>
        /// Dejar todos los parametros a su estado original cuando se hace nueva búsqueda
        /// </summary>
        public override void Reset(bool notify)
        {
            // The fields are written directly rather than through the setters, so no per-field
            // notification and no All mapping runs here. Any notifying is up to base.Reset and its
            // flag.
            _bonoID = 0;
            _bonoParamID = string.Empty;
            _categoria = string.Empty;
            _clase = string.Empty;
            _departamento = string.Empty;
            _nombre = string.Empty;

            base.Reset(notify);
        }
    }
}
