/*
 * Draws the time axis of a day view as one grid row per visible time, plus header controls styled
 * by HourHeaderStyle whose DataContext is a DiaryDayHour for that time. Rows carry the shared size
 * group names that DiaryDayAppointmentContainer uses, so both grids line up. Interval and
 * HourHeaderStyle only store values. Rows and headers are built when VisiblesHours is assigned, so
 * those two must be set first.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    public class DiaryDayHoursContainer : Grid

    {
        private ObservableCollection<TimeSpan> _visibleHours;

        private Style _hourHeaderStyle;

        private TimeSpan _interval;

        internal TimeSpan Interval
        {
            set
            {
                _interval = value;

			}
        }
        

        internal Style HourHeaderStyle
        {
            set
            {
                _hourHeaderStyle = value;
            }
        }
		

        internal ObservableCollection<TimeSpan> VisiblesHours
        {
            set
            {
                _visibleHours = value;
                LoadControl();
            }
        }

        /// <summary>
        /// Clears all rows and children first, so each assignment replaces the previous layout.
        /// </summary>
        private void LoadControl()
        {
            this.Children.Clear();
            RowDefinitions.Clear();

            foreach (TimeSpan ts in _visibleHours)
            {
                var rd = new RowDefinition();
                RowDefinitions.Add(rd);

                // For one-minute rows of 1.225 pixels, a header spanning 15 rows starts every 15
                // minutes and covers 15 × 1.225 = 18.375 pixels; the row at
                // Parameters.Default.HoraFin instead gets that full 18.375 and no shared group.
                if (_interval.Equals(new TimeSpan(0, 1, 0)))
                {
                    if (!ts.Equals(Parameters.Default.HoraFin))
                    {
                        rd.SharedSizeGroup = String.Format("HOURROWDEF{0}", RowDefinitions.IndexOf(rd));
                        rd.Height = new GridLength(1.225);
                    }
                    else
                    {
                        rd.Height = new GridLength(18.375);
                    }

                    if (ts.Minutes % 15 == 0)
                    {
                        var dayHeader = new Control();
                        dayHeader.Style = _hourHeaderStyle;
                        var dh = new DiaryDayHour();
                        dh.Time = ts;
                        dayHeader.DataContext = dh;

                        this.Children.Add(dayHeader);
                        SetRow(dayHeader, RowDefinitions.IndexOf(rd));
                        SetRowSpan(dayHeader, 15);
                    }
                }
                else if (_interval.Equals(new TimeSpan(0, 0, 30)))
                {
                    if (!ts.Equals(Parameters.Default.HoraFin))
                    {
                        rd.SharedSizeGroup = String.Format("HOURROWDEF{0}", RowDefinitions.IndexOf(rd));
                        rd.Height = new GridLength(0.6);
                    }
                    else
                    {
                        rd.Height = new GridLength(18);
                    }

                    if (ts.Minutes % 15 == 0)
                    {
                        if (ts.Seconds.Equals(0))
                        {
                            var dayHeader = new Control();
                            dayHeader.Style = _hourHeaderStyle;
                            var dh = new DiaryDayHour();
                            dh.Time = ts;
                            dayHeader.DataContext = dh;

                            this.Children.Add(dayHeader);
                            SetRow(dayHeader, RowDefinitions.IndexOf(rd));
                            SetRowSpan(dayHeader, 30);
                        }
                    }
                }
                else
                {
                    rd.SharedSizeGroup = String.Format("HOURROWDEF{0}", RowDefinitions.IndexOf(rd));
                    var dayHeader = new Control();
                    dayHeader.Style = _hourHeaderStyle;
                    var dh = new DiaryDayHour();
                    dh.Time = ts;
                    dayHeader.DataContext = dh;

                    this.Children.Add(dayHeader);
                    SetRow(dayHeader, RowDefinitions.IndexOf(rd));
                }
            }
        }
        
    }
}
