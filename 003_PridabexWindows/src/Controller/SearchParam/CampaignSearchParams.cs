/*
 * Holds campaign search criteria: a free-text name plus a medium and a state picked from lists,
 * with each setter raising a change notification.
 */
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System.Linq;

namespace Pridabex.Windows.Controller.SearchParam
{
    class CampaignSearchParams : SearchParams
    {
        #region Atributos
        private string _nombre;
        private string _medio;
        private string _estado;
        #endregion

        #region Propiedades
        public string Nombre
        {
            get { return _nombre; }
            set
            {
                _nombre = value;
                OnPropertyChanged("Nombre");
            }
        }

        public string Medio
        {
            get { return _medio; }
            set
            {
                // The All entry of the list is kept as an empty string, so it matches a blank
                // value. Estado below follows the same rule.
                if (value == TextResources.All)
                    _medio = string.Empty;
                else
                    _medio = value;
                OnPropertyChanged("Medio");
            }
        }

        public string Estado
        {
            get { return _estado; }
            set
            {
                if (value == TextResources.All)
                    _estado = string.Empty;
                else
                    _estado = value;
                OnPropertyChanged("Estado");
            }
        }
        #endregion
    }
}
