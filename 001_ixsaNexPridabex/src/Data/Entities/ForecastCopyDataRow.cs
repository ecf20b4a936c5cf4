/*
 * Holds a forecast copy data record: an identifier plus a start date and an end date. Nothing
 * checks that StartDate comes before EndDate, and both dates default to DateTime.MinValue when
 * unset.
 */
using System;
using System.Runtime.Serialization;


namespace ixsaNex.Pridabex.Data.Entities
{
    [DataContract]
    public class ForecastCopyDataRow
    {
        private int _forecastCopyDataID;
        private DateTime _startDate;
        private DateTime _endDate;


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

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
            }
        }
    }
}
