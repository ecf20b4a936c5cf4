using Pridabex.Windows.Source;

namespace Pridabex.Windows.Controller.SearchParam
{
    /// <summary>
    /// Gestiona variables de busqueda para el component empleado
    /// </summary>
    class EmpleadoSearchParams : SearchParams
    {
        /// <summary>
        /// Plain text filters. Each setter stores the value as given and raises its own name; none
        /// maps the All choice or null to empty text. Without a Reset override, only the base reset
        /// runs.
        /// </summary>
        private string _apellidos;
        private string _nif;
        private string _nombre;
        private string _telFijo;
        private string _telMovil;

        /// <summary>
        /// Apellido del empleado
        /// </summary>
        public string Apellidos
        {
            get { return _apellidos; }
            set
            {
                _apellidos = value;
                OnPropertyChanged("Apellidos");
            }
        }

        /// <summary>
        /// Nombre del empleado
        /// </summary>
        public string Nombre
        {
            get { return _nombre; }
            set
            {
                _nombre = value;
                OnPropertyChanged("Nombre");
            }
        }

        /// <summary>
        /// Telefono del empleado
        /// </summary>
        public string TelefonoFijo
        {
            get { return _telFijo; }
            set
            {
                _telFijo = value;
                OnPropertyChanged("TelefonoFijo");
            }
        }

        /// <summary>
        /// Telefono móvil
        /// </summary>
        public string TelefonoMovil
        {
            get { return _telMovil; }
            set
            {
                _telMovil = value;
                OnPropertyChanged("TelefonoMovil");
            }
        }

        /// <summary>
        /// Identificacion fiscal del empleado
        /// </summary>
        public string Nif
        {
            get { return _nif; }
            set
            {
                _nif = value;
                OnPropertyChanged("Nif");
            }
        }
    }
}
