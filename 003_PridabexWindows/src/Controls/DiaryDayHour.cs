/*
 * Holds one time slot of a day as a TimeSpan and exposes its hour, its minutes and whether it
 * falls exactly on the hour. It raises PropertyChanged for Time each time Time is set.
 */
namespace Pridabex.Windows.Controls
{
    using System;
    using System.ComponentModel;

    public class DiaryDayHour : INotifyPropertyChanged
    {
        private TimeSpan _time;

        public DiaryDayHour()
        {
        }

        public TimeSpan Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
        }

        public int Hour => _time.Hours;

        public int Minutes => _time.Minutes;

        /// <summary>
        /// 09:00:00 gives true, while 09:30 or 09:00:00.5 gives false.
        /// </summary>
        public bool IsOclock => _time.Minutes == 0 && _time.Seconds == 0 && _time.Milliseconds == 0;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
