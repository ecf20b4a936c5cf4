/*
 * Carries only the forecast identifier matching PrevisionRow.PrevisionID, so a record can be
 * referred to without its other fields.
 */
using System.Runtime.Serialization;


namespace ixsaNex.Pridabex.Data.Entities
{
    [DataContract]
    public class PrevisionRowKey
    {
        private int _previsionID;

        public int PrevisionID
        {
            get
            {
                return _previsionID;
            }
            set
            {
                _previsionID = value;
            }
        }
    }
}
