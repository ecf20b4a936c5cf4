// Stand-in for the DotNetProjects WPF toolkit (DotNetProjects.Input.Toolkit): the date controls
// of Microsoft.Windows.DateControls, built on the WPF DatePicker and Calendar.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.DateControls
{
    /// <summary>
    /// Date picker whose date is Value (kept equal to SelectedDate).
    /// </summary>
    public class DatePicker : System.Windows.Controls.DatePicker
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(DatePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DatePicker)d).SelectedDate = (DateTime?)e.NewValue));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            Value = SelectedDate;
        }
    }

    /// <summary>
    /// Month calendar.
    /// </summary>
    public class MonthCalendar : Calendar
    {
    }
}
