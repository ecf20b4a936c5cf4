// Stand-in for Telerik UI for WPF: RadDatePicker and its text box, built on the WPF DatePicker.
using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Date picker: holds SelectedDate (SelectedDateProperty, inherited) and raises
    /// SelectionChanged whenever it changes.
    /// </summary>
    public class RadDatePicker : DatePicker
    {
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Last date that can be picked; the calendar does not go past it.
        /// </summary>
        public DateTime? SelectableDateEnd
        {
            get { return DisplayDateEnd; }
            set { DisplayDateEnd = value; }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            SelectionChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Text box type of the pickers' typed input.
    /// </summary>
    public class PickerTextBox : TextBox
    {
    }
}
