/*
 * Holds the Prevision search filters: a name, a state and a creation date, each raising a
 * notification when set.
 */
using Pridabex.Windows.Source;
using System;
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using Resources = Pridabex.Windows.Localization.TextResources;

namespace Pridabex.Windows.Controller.SearchParam
{
    class PrevisionSearchParams : SearchParams
    {
        string _nombre;
        string _estado;
        DateTime _fechaCreacion;

        public string Nombre { get => _nombre; set { _nombre = value; OnPropertyChanged(nameof(Nombre)); } }
        
        public string Estado { get => _estado; set
            {
                // An exact, case-sensitive match with the localized "All" text is stored as an
                // empty string. Any other value is kept as given.
                if (value == Resources.All)
                {
                    _estado = string.Empty;
                }
                else
                {
                    _estado = value;
                }
                OnPropertyChanged(nameof(Estado));
            } }
        public DateTime FechaCreacion { get => _fechaCreacion; set { _fechaCreacion = value; OnPropertyChanged(nameof(FechaCreacion)); } }
    }
}
