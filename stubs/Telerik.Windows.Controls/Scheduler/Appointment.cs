// Stand-in for Telerik UI for WPF (scheduler): appointments, resources, categories, time slots,
// view definitions and the editing event arguments.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Telerik.Windows.Controls.Scheduler;

namespace Telerik.Windows.Controls.Scheduler
{
    public interface IAppointment
    {
        DateTime Start { get; set; }

        DateTime End { get; set; }

        string Subject { get; }
    }

    /// <summary>
    /// First visible day of a month view (the start of the week holding the first of the month)
    /// and its last instant, six weeks later.
    /// </summary>
    public static class CalendarDataGenerator
    {
        public static DateTime CalculateLeadingDate(DateTime firstDate, DayOfWeek firstDayOfWeek)
        {
            return firstDate.Date.AddDays(-(((int)firstDate.DayOfWeek - (int)firstDayOfWeek + 7) % 7));
        }

        public static DateTime CalculateTrailingDate(DateTime firstDate, DateTime lastDate, DayOfWeek firstDayOfWeek)
        {
            return CalculateLeadingDate(firstDate, firstDayOfWeek).AddDays(42).AddMilliseconds(-1);
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class Appointment : IAppointment, INotifyPropertyChanged
    {
        private DateTime _start;
        private DateTime _end;
        private string _subject;
        private string _body;
        private string _uniqueId;
        private bool _isAllDayEvent;
        private Category _category;

        public Appointment()
        {
            _uniqueId = Guid.NewGuid().ToString();
            Resources = new ResourceCollection();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Start
        {
            get { return _start; }
            set { _start = value; OnPropertyChanged("Start"); }
        }

        public DateTime End
        {
            get { return _end; }
            set { _end = value; OnPropertyChanged("End"); }
        }

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; OnPropertyChanged("Subject"); }
        }

        public string Body
        {
            get { return _body; }
            set { _body = value; OnPropertyChanged("Body"); }
        }

        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; OnPropertyChanged("UniqueId"); }
        }

        public bool IsAllDayEvent
        {
            get { return _isAllDayEvent; }
            set { _isAllDayEvent = value; OnPropertyChanged("IsAllDayEvent"); }
        }

        public Category Category
        {
            get { return _category; }
            set { _category = value; OnPropertyChanged("Category"); }
        }

        /// <summary>
        /// Resources of the appointment, one per resource type it is grouped by.
        /// </summary>
        public ResourceCollection Resources { get; private set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Category
    {
        public Category(string categoryName, Brush categoryBrush)
        {
            CategoryName = categoryName;
            CategoryBrush = categoryBrush;
        }

        public string CategoryName { get; private set; }

        public Brush CategoryBrush { get; private set; }
    }

    public class Resource
    {
        private string _displayName;

        public Resource()
        {
        }

        public Resource(string resourceName, string resourceType)
        {
            ResourceName = resourceName;
            ResourceType = resourceType;
        }

        public string ResourceName { get; set; }

        public string ResourceType { get; set; }

        /// <summary>
        /// Text shown for the resource; the resource name unless set.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName ?? ResourceName; }
            set { _displayName = value; }
        }
    }

    public class ResourceCollection : ObservableCollection<Resource>
    {
        public Resource GetResourceByType(string resourceType)
        {
            return this.FirstOrDefault(r => r.ResourceType == resourceType);
        }
    }

    /// <summary>
    /// A named kind of resource and its resources; the scheduler groups its day columns by the
    /// type named in GroupBy.
    /// </summary>
    public class ResourceType
    {
        public ResourceType(string name)
        {
            Name = name;
            Resources = new ResourceCollection();
        }

        public string Name { get; private set; }

        public ResourceCollection Resources { get; private set; }
    }

    public class TimeSlot
    {
        public TimeSlot(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }

    public enum SchedulerViewMode
    {
        Day,
        Week,
        Month,
        Timeline
    }

    /// <summary>
    /// Hours shown by a day or week view and the length of each time slot.
    /// </summary>
    public abstract class ViewDefinitionBase
    {
        private TimeSpan _dayStartTime = TimeSpan.FromHours(8);
        private TimeSpan _dayEndTime = TimeSpan.FromHours(20);
        private TimeSpan _timeSlotLength = TimeSpan.FromMinutes(30);

        internal event EventHandler Changed;

        public TimeSpan DayStartTime
        {
            get { return _dayStartTime; }
            set { _dayStartTime = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public TimeSpan DayEndTime
        {
            get { return _dayEndTime; }
            set { _dayEndTime = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public TimeSpan TimeSlotLength
        {
            get { return _timeSlotLength; }
            set { _timeSlotLength = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }

    public class DayViewDefinition : ViewDefinitionBase
    {
    }

    public class WeekViewDefinition : ViewDefinitionBase
    {
    }

    public enum AppointmentEditAction
    {
        Edit,
        Drag,
        Resize
    }

    /// <summary>
    /// Raised before an edit; Cancel stops it.
    /// </summary>
    public class AppointmentEditingEventArgs : CancelEventArgs
    {
        public AppointmentEditingEventArgs(IAppointment appointment, AppointmentEditAction action)
        {
            Appointment = appointment;
            AppointmentEditAction = action;
        }

        public IAppointment Appointment { get; private set; }

        public AppointmentEditAction AppointmentEditAction { get; private set; }

        public bool Handled { get; set; }
    }

    public class AppointmentEditedEventArgs : EventArgs
    {
        public AppointmentEditedEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// Raised before an appointment is removed; Cancel keeps it.
    /// </summary>
    public class AppointmentDeletingEventArgs : CancelEventArgs
    {
        public AppointmentDeletingEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; private set; }
    }
}
