/*
 * Holds service search filters: a service ID typed as text and parsed into a number, plus name,
 * department, category and class text. Reset clears every filter field directly and then calls the
 * base reset.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;

using Resources = Pridabex.Windows.Localization.TextResources;

namespace Pridabex.Windows.Controller.SearchParam
{
    class ServicioSearchParams : SearchParams
    {
        string _nombre;
        string _departamento;
        string _categoria;
        string _clase;
        string _servicioParamID;
        long _servicioID;

        public string ServicioParamID
        {
            get => _servicioParamID;
            set
            {
                _servicioParamID = value;
                // A failed parse leaves the ID at 0. For example, "17" gives 17, but "17x" or an
                // empty string give 0. The notification names ServicioID, not the text property.
                long.TryParse(_servicioParamID, out _servicioID);
                OnPropertyChanged(nameof(ServicioID));
            }
        }

        /// <summary>
        /// A direct write skips both the text form and the notification.
        /// </summary>
        public long ServicioID { get => _servicioID; set => _servicioID = value; }

        public string Nombre { get => _nombre; set { _nombre = value; OnPropertyChanged(nameof(Nombre)); } }
        public string Departamento
        {
            get { return _departamento; }
            set
            {
                // Only the exact localized "All" text becomes an empty string. Any other value,
                // null included, is stored unchanged.
                if (value == Resources.All)
                {
                    _departamento = string.Empty;
                }
                else
                {
                    _departamento = value;
                }
                OnPropertyChanged(nameof(Departamento));
            }
        }
        public string Categoria
        {
            get { return _categoria; }
            set
            {
                _categoria = value;
                OnPropertyChanged(nameof(Categoria));
            }
        }
        public string Clase
        {
            get { return _clase; }
            set
            {
                _clase = value;
                OnPropertyChanged(nameof(Clase));
            }
        }

        public override void Reset(bool notify)
        {
            _servicioParamID = string.Empty;
            _servicioID = 0;
            _nombre = string.Empty;
            _departamento = string.Empty;
            _clase = string.Empty;
            _categoria = string.Empty;
            base.Reset(notify);
        }

    }
}
