/*
 * Extends the campaign row with two text fields, Medio and CampaignEstado. Each is held in a
 * private field with plain accessors and is null until assigned, adding no logic to the inherited
 * row.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class Campaign : CampaignRow
    {
        /// <summary>
        /// Values of CampaignEstadoID (rows of CampaignEstado). State 4, finished, is set by
        /// CampaignDaemonService by number.
        /// </summary>
        public enum EstadosCampaña : short
        {
            EnEdición = 1,
            Lista = 2,
            Pendiente = 3,
            Pausada = 5,
        }

        private string _medio;
        private string _campaignEstado;

        public string Medio
        {
            get
            {
                return _medio;
            }
            set
            {
                _medio = value;
            }
        }

        public string CampaignEstado
        {
            get
            {
                return _campaignEstado;
            }
            set
            {
                _campaignEstado = value;
            }
        }
    }
}
