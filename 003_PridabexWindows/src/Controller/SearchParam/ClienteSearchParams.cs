using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System.Collections.ObjectModel;

namespace Pridabex.Windows.Controller.SearchParam
{
    /// <summary>
    /// Gestiona Campos de busqueda para Clientes
    /// </summary>
    class ClienteSearchParams : SearchParams
    {
        private string _apellidos;
        private string _codigo;
        private string _nif;
        private string _nombre;
        private string _telFijo;
        private string _telMovil;
        private string _puntuacion;
        private int _procedencia;

        /// <summary>
        /// Shared by every instance and filled once, on the first read of ProcedenciaCollection.
        /// </summary>
        private static ObservableCollection<ClienteProcedenciaRow> _procedencias;

        /// <summary>
        /// Apellido del cliente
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
        /// Nombre del cliente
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
        /// Telefono del cliente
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
        /// Identificacion fiscal del cliente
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

        /// <summary>
        /// Código Ficha
        /// </summary>
        public string Codigo
        {
            // Never returns null: a code that is unset or set to null reads as an empty string.
            get { return _codigo ?? string.Empty; }
            set
            {
                _codigo = value;
                OnPropertyChanged("Codigo");
            }
        }

        /// <summary>
        /// Puntuación
        /// </summary>
        public string Puntuacion
        {
            get { return _puntuacion; }
            set
            {
                // The All entry is stored as an empty string, which is the same value as the first
                // PuntuacionCollection entry and the value Reset leaves.
                _puntuacion = value == TextResources.All ? string.Empty : value;
                OnPropertyChanged("Puntuacion");
            }
        }

        /// <summary>
        /// Id de la procedencia del cliente
        /// </summary>
        public int Procedencia
        {
            get { return _procedencia; }
            set 
            { 
                _procedencia = value;
                OnPropertyChanged("Procedencia");
            }
        }

        public static ObservableCollection<ClientePuntuacionStar> PuntuacionCollection
        {
            get
            {
                // A new collection is built on every read. The first entry carries an empty value,
                // and each later value is a number as text paired with its display label.
                return new ObservableCollection<ClientePuntuacionStar>()
                {
                    new ClientePuntuacionStar(string.Empty, "(Todos)"),
                    new ClientePuntuacionStar("10", "5 Estrellas"),
                    new ClientePuntuacionStar("8", "4 Estrellas"),
                    new ClientePuntuacionStar("6", "3 Estrellas"),
                    new ClientePuntuacionStar("4", "2 Estrellas"),
                    new ClientePuntuacionStar("2", "1 Estrella"),
                    new ClientePuntuacionStar("0", "0 Estrellas"),
                };
            }
        }

        public static ObservableCollection<ClienteProcedenciaRow> ProcedenciaCollection
        {
            get
            {
                if (_procedencias == null)
                {
                    var procedencias = Service.Venta.GetClienteProcedencias();
                    procedencias.Insert(0, new ClienteProcedenciaRow { ClienteProcedenciaID = 0, Nombre = "(Todos)" });
                    _procedencias = new ObservableCollection<ClienteProcedenciaRow>(procedencias);
                }
                return _procedencias;
            }
        }

        /// <summary>
        /// Dejar todos los parametros a su estado original cuando se hace nueva búsqueda
        /// </summary>
        public override void Reset(bool notify)
        {
            _codigo = string.Empty; 
            _nombre = string.Empty;
            _apellidos = string.Empty;
            _nif = string.Empty;
            _telFijo = string.Empty;
            _telMovil = string.Empty;
            _puntuacion = string.Empty;
            _procedencia = 0;

            base.Reset(notify);
        }

    }

    class ClientePuntuacionStar
    {
        public string Value
        {
            get { return _value; }
        }

        public string Display
        {
            get { return _display; }
        }

        readonly string _value;
        readonly string _display;

        /// <summary>
        /// The parameterless constructor leaves both Value and Display null.
        /// </summary>
        internal ClientePuntuacionStar() { }

        internal ClientePuntuacionStar(string v, string d)
        {
            _value = v;
            _display = d;
        }
    }
}
