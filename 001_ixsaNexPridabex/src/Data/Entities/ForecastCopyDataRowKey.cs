/*
 * Carries only the identifier of a ForecastCopyDataRow, so the record can be referred to without
 * its dates.
 */
using System.Runtime.Serialization;


namespace ixsaNex.Pridabex.Data.Entities
{
    [DataContract]
    public class ForecastCopyDataRowKey
    {
        private int _forecastCopyDataID;

        public int ForecastCopyDataID
        {
            get
            {
                return _forecastCopyDataID;
            }
            set
            {
                _forecastCopyDataID = value;
            }
        }
    }
}
