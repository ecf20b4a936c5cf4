/*
 * Holds supplier search filters as five text properties (name, CIF, contact, landline and mobile).
 * Each one stores the value as given and raises a notification for itself. The class has no Reset
 * override, so the base class's Reset applies unchanged.
 */
using Pridabex.Windows.Source;
using ixsaNex.Pridabex.Data;

namespace Pridabex.Windows.Controller.SearchParam
{
    class ProveedorSearchParams : SearchParams
    {
        string _cif;
        string _contacto;
        string _nombre;
        string _telFijo;
        string _telMovil;

        public string Nombre { get => _nombre; set { _nombre = value; OnPropertyChanged(nameof(Nombre)); } }

        public string CIF { get => _cif; set { _cif = value; OnPropertyChanged(nameof(CIF)); } }

        public string Contacto { get => _contacto; set { _contacto = value; OnPropertyChanged(nameof(Contacto)); } }

        public string TelefonoFijo { get => _telFijo; set { _telFijo = value; OnPropertyChanged(nameof(TelefonoFijo)); } }

        public string TelefonoMovil { get => _telMovil; set { _telMovil = value; OnPropertyChanged(nameof(TelefonoMovil)); } }
    }
}
