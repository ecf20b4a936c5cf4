/*
 * Wraps one Calendario record as a bindable day cell. The constructor copies the date, description
 * and automatic flag, and turns each non-empty hour string into a DateTime on that same day. Date,
 * IsOtherMonth and IsOtherYear can only be set inside the assembly, and each of those setters
 * notifies only on a real change. IsToday, IsWeekend and IsFestive are computed on every read, so
 * the Date setter raises the first two itself when they flip.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using System;

namespace Pridabex.Windows.Controls
{
    public class CalendarDay : System.ComponentModel.INotifyPropertyChanged
    {
        #region Public Constructors

        /// <summary>
        /// Null and empty hour strings are skipped and leave their field null, so a record with no
        /// HoraInicio1 reads as IsFestive.
        /// </summary>
        public CalendarDay(Calendario fecha)
        {
            _date = fecha.Fecha;
            _descripcion = fecha.CalendarioDescripcion;

            if (fecha.HoraInicio1 != null && fecha.HoraInicio1 != string.Empty) _horaInicio1 = GetFechaHora(_date, fecha.HoraInicio1);
            if (fecha.HoraFin1 != null && fecha.HoraFin1 != string.Empty) _horaFin1 = GetFechaHora(_date, fecha.HoraFin1);
            if (fecha.HoraInicio2 != null && fecha.HoraInicio2 != string.Empty) _horaInicio2 = GetFechaHora(_date, fecha.HoraInicio2);
            if (fecha.HoraFin2 != null && fecha.HoraFin2 != string.Empty) _horaFin2 = GetFechaHora(_date, fecha.HoraFin2);

            _automatico = fecha.Automatico;
        }

        #endregion Public Constructors

        #region Public Events

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Properties

        public DateTime Date
        {
            get
            {
                return _date;
            }

            internal set
            {
                if (_date != value)
                {
                    DateTime oldDate = _date;
                    _date = value;

                    OnPropertyChanged("Date");

                    // IsToday and IsWeekend have no setters, so their notices are raised here, and
                    // only when the new date flips them: moving from a Friday to a Saturday raises
                    // IsWeekend, while moving from one Saturday to the next raises nothing.
                    if (IsDateToday(oldDate) != IsDateToday(_date))
                        OnPropertyChanged("IsToday");

                    if (IsDateWeekend(oldDate) != IsDateWeekend(_date))
                        OnPropertyChanged("IsWeekend");
                }
            }
        }

        public string Day
        {
            // Pads to two characters so single digits line up, e.g. day 7 gives " 7".
            get { return Date.Day.ToString().PadLeft(2); }
        }

        public string Descripcion
        {
            get { return _descripcion; }
        }

        public bool IsOtherMonth
        {
            get
            {
                return _isOtherMonth;
            }

            internal set
            {
                if (_isOtherMonth != value)
                {
                    _isOtherMonth = value;
                    OnPropertyChanged("IsOtherMonth");
                }
            }
        }

        public bool IsOtherYear
        {
            get
            {
                return _isOtherYear;
            }

            internal set
            {
                if (_isOtherYear != value)
                {
                    _isOtherYear = value;
                    OnPropertyChanged("IsOtherYear");
                }
            }
        }

        public bool IsToday
        {
            get { return IsDateToday(_date); }
        }

        public bool IsWeekend
        {
            get { return IsDateWeekend(_date); }
        }

        public bool IsFestive
        {
            // Only the first start hour counts: a day with no HoraInicio1 is festive whatever the
            // other three hours hold.
            get { return !_horaInicio1.HasValue; }
        }

        public bool Automatico
        {
            get { return _automatico; }
        }

        #endregion Public Properties

        #region Public Fields

        public string Hoy
        {
            get { return TextResources.Hoy; }
        }

        #endregion Public Fields

        private DateTime _date;
        private string _descripcion;
        private DateTime? _horaInicio1;
        private DateTime? _horaFin1;
        private DateTime? _horaInicio2;
        private DateTime? _horaFin2;
        private bool _isOtherMonth;
        private bool _isOtherYear;
        private bool _automatico;

        #region Private Methods

        /// <summary>
        /// Takes the hour from the text before the first colon and the minutes from the two
        /// characters after it, on fecha's date with zero seconds, so "8:30" gives 08:30:00. A
        /// string with no colon, fewer than two characters after it, or non-digit parts makes
        /// Substring or Convert.ToInt32 throw.
        /// </summary>
        private DateTime GetFechaHora(DateTime fecha, string hora)
        {
            int idx = hora.IndexOf(':');
            return new DateTime(fecha.Year, fecha.Month, fecha.Day,
                Convert.ToInt32(hora.Substring(0, idx)),
                Convert.ToInt32(hora.Substring(idx + 1, 2)), 0);
        }

        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
        }

        private bool IsDateWeekend(DateTime date)
        {
            return (date.DayOfWeek == DayOfWeek.Saturday) || (date.DayOfWeek == DayOfWeek.Sunday);
        }

        /// <summary>
        /// Both dates are cut to midnight, so their difference is a whole number of days and Days
        /// is 0 only for the same calendar date as DateTime.Today.
        /// </summary>
        private bool IsDateToday(DateTime date)
        {
            DateTime newDate = new DateTime(date.Year, date.Month, date.Day);
            DateTime today = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
            TimeSpan timeSpan = newDate - today;

            return timeSpan.Days == 0;
        }

        #endregion Private Methods
    }
}
