// Stand-in for Telerik UI for WPF: RadCalendar, built on the WPF Calendar.
using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Calendar holding SelectedDate and SelectedDates. SelectionMode takes the list selection
    /// modes (Single, Multiple, Extended).
    /// </summary>
    public class RadCalendar : Calendar
    {
        public RadCalendar()
        {
            SelectionMode = SelectionMode.Single;
        }

        public new SelectionMode SelectionMode
        {
            get { return base.SelectionMode == CalendarSelectionMode.SingleDate ? SelectionMode.Single : SelectionMode.Multiple; }
            set { base.SelectionMode = value == SelectionMode.Single ? CalendarSelectionMode.SingleDate : CalendarSelectionMode.MultipleRange; }
        }

        /// <summary>
        /// Last date that can be picked; the calendar does not go past it.
        /// </summary>
        public DateTime? SelectableDateEnd
        {
            get { return DisplayDateEnd; }
            set { DisplayDateEnd = value; }
        }
    }
}
