// Stand-in for Telerik UI for WPF: the scheduler. It holds appointments (given directly or
// through AppointmentsSource), resource types, the selected time slot, resource and
// appointments, and shows a day, week or month view with plain cells: a navigation header with
// previous and next buttons, time slot cells, and the appointments laid over them (grouped in
// columns by the resource type named in GroupBy). Dragging an appointment onto another slot
// raises AppointmentEditing and AppointmentEdited, a double click on it AppointmentEditing, and
// the Delete key AppointmentDeleting; moving the visible range raises
// SelectedViewStartDateChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls.Scheduler;

namespace Telerik.Windows.Controls
{
    public class RadScheduler : ContentControl
    {
        private const double SlotHeight = 24;

        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register(
            "ViewMode", typeof(SchedulerViewMode), typeof(RadScheduler),
            new PropertyMetadata(SchedulerViewMode.Day, OnViewModeChanged));

        public static readonly DependencyProperty SelectedAppointmentProperty = DependencyProperty.Register(
            "SelectedAppointment", typeof(IAppointment), typeof(RadScheduler),
            new PropertyMetadata(null, (d, e) => ((RadScheduler)d).UpdateSelection()));

        public static readonly DependencyProperty AppointmentsSourceProperty = DependencyProperty.Register(
            "AppointmentsSource", typeof(IEnumerable), typeof(RadScheduler),
            new PropertyMetadata(null, OnAppointmentsSourceChanged));

        private readonly Border _header = new Border { Padding = new Thickness(2) };
        private readonly TextBlock _title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        private readonly ScrollViewer _body = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly List<TimeSlotItem> _cells = new List<TimeSlotItem>();
        private readonly List<AppointmentItem> _items = new List<AppointmentItem>();
        private readonly List<INotifyPropertyChanged> _tracked = new List<INotifyPropertyChanged>();
        private DateTime _currentDate = DateTime.Today;
        private TimeSlot _selectedTimeSlot = new TimeSlot(DateTime.Today, DateTime.Today.AddDays(1));
        private string _groupBy;
        private bool _rebuildPending;

        public RadScheduler()
        {
            Appointments = new ObservableCollection<IAppointment>();
            SelectedAppointments = new ObservableCollection<IAppointment>();
            ResourceTypes = new ObservableCollection<ResourceType>();
            DayViewDefinition = new DayViewDefinition();
            WeekViewDefinition = new WeekViewDefinition();
            Appointments.CollectionChanged += (s, e) => { TrackAppointments(); ScheduleRebuild(); };
            SelectedAppointments.CollectionChanged += (s, e) => UpdateSelection();
            ResourceTypes.CollectionChanged += (s, e) => ScheduleRebuild();
            DayViewDefinition.Changed += (s, e) => ScheduleRebuild();
            WeekViewDefinition.Changed += (s, e) => ScheduleRebuild();

            var previous = new Button { Content = "<", MinWidth = 28 };
            var next = new Button { Content = ">", MinWidth = 28 };
            previous.Click += (s, e) => Step(-1);
            next.Click += (s, e) => Step(1);
            var bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(previous);
            bar.Children.Add(_title);
            bar.Children.Add(next);
            _header.Child = bar;
            var layout = new DockPanel();
            DockPanel.SetDock(_header, Dock.Top);
            layout.Children.Add(_header);
            layout.Children.Add(_body);
            Content = layout;
            Focusable = true;
            Rebuild();
        }

        public event EventHandler<AppointmentEditingEventArgs> AppointmentEditing;

        public event EventHandler<AppointmentEditedEventArgs> AppointmentEdited;

        public event EventHandler<AppointmentDeletingEventArgs> AppointmentDeleting;

        public event EventHandler SelectedViewStartDateChanged;

        public ObservableCollection<IAppointment> Appointments { get; private set; }

        public ObservableCollection<IAppointment> SelectedAppointments { get; private set; }

        public ObservableCollection<ResourceType> ResourceTypes { get; private set; }

        public DayViewDefinition DayViewDefinition { get; private set; }

        public WeekViewDefinition WeekViewDefinition { get; private set; }

        public SchedulerViewMode ViewMode
        {
            get { return (SchedulerViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        public IAppointment SelectedAppointment
        {
            get { return (IAppointment)GetValue(SelectedAppointmentProperty); }
            set { SetValue(SelectedAppointmentProperty, value); }
        }

        public IEnumerable AppointmentsSource
        {
            get { return (IEnumerable)GetValue(AppointmentsSourceProperty); }
            set { SetValue(AppointmentsSourceProperty, value); }
        }

        /// <summary>
        /// Name of the resource type whose resources split each day into columns; null for none.
        /// </summary>
        public string GroupBy
        {
            get { return _groupBy; }
            set { _groupBy = value; ScheduleRebuild(); }
        }

        public Resource SelectedResource { get; set; }

        /// <summary>
        /// Selected slot; a slot outside the visible range brings its day into view.
        /// </summary>
        public TimeSlot SelectedTimeSlot
        {
            get { return _selectedTimeSlot; }
            set
            {
                _selectedTimeSlot = value;
                if (value != null && (value.Start < VisibleRangeStart || value.Start > VisibleRangeEnd))
                {
                    SetFirstVisibleDate(value.Start);
                }
                UpdateSelection();
            }
        }

        public Style NavigationHeaderStyle
        {
            get { return _header.Style; }
            set { _header.Style = value; }
        }

        public DateTime VisibleRangeStart
        {
            get { return RangeStart(ViewMode, _currentDate); }
        }

        public DateTime VisibleRangeEnd
        {
            get { return VisibleRangeStart.AddDays(DayCount(ViewMode)).AddMilliseconds(-1); }
        }

        public SchedulerView View
        {
            get { return new SchedulerView(Enumerable.Range(0, DayCount(ViewMode)).Select(i => new TimeSlot(VisibleRangeStart.AddDays(i), VisibleRangeStart.AddDays(i + 1))).ToList()); }
        }

        /// <summary>
        /// Brings the day, week or month holding the date into view.
        /// </summary>
        public void SetFirstVisibleDate(DateTime date)
        {
            DateTime before = VisibleRangeStart;
            _currentDate = date.Date;
            RangeChanged(before);
        }

        private static DayOfWeek FirstDayOfWeek
        {
            get { return CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek; }
        }

        private static DateTime RangeStart(SchedulerViewMode mode, DateTime date)
        {
            switch (mode)
            {
                case SchedulerViewMode.Week:
                    return CalendarDataGenerator.CalculateLeadingDate(date, FirstDayOfWeek);
                case SchedulerViewMode.Month:
                    return CalendarDataGenerator.CalculateLeadingDate(new DateTime(date.Year, date.Month, 1), FirstDayOfWeek);
                default:
                    return date.Date;
            }
        }

        private static int DayCount(SchedulerViewMode mode)
        {
            return mode == SchedulerViewMode.Week ? 7 : mode == SchedulerViewMode.Month ? 42 : 1;
        }

        private static void OnViewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = (RadScheduler)d;
            scheduler.RangeChanged(RangeStart((SchedulerViewMode)e.OldValue, scheduler._currentDate));
        }

        private void RangeChanged(DateTime before)
        {
            ScheduleRebuild();
            if (VisibleRangeStart != before)
            {
                SelectedViewStartDateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Step(int direction)
        {
            DateTime date = ViewMode == SchedulerViewMode.Month ? _currentDate.AddMonths(direction) : _currentDate.AddDays(direction * DayCount(ViewMode));
            _selectedTimeSlot = new TimeSlot(date, date.AddDays(1));
            SetFirstVisibleDate(date);
        }

        private static void OnAppointmentsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = (RadScheduler)d;
            scheduler.Appointments.Clear();
            if (e.NewValue != null)
            {
                // The appointments are copied once, when the property is set. Later additions or
                // removals in the source collection are not followed in this stub, unlike
                // Telerik's scheduler, which keeps tracking a bound collection that raises change
                // notifications.
                foreach (IAppointment appointment in ((IEnumerable)e.NewValue).OfType<IAppointment>())
                {
                    scheduler.Appointments.Add(appointment);
                }
            }
        }

        /// <summary>
        /// Follows the appointments' own changes (their times) to redraw them.
        /// </summary>
        private void TrackAppointments()
        {
            foreach (INotifyPropertyChanged appointment in _tracked)
            {
                appointment.PropertyChanged -= AppointmentPropertyChanged;
            }
            _tracked.Clear();
            _tracked.AddRange(Appointments.OfType<INotifyPropertyChanged>());
            foreach (INotifyPropertyChanged appointment in _tracked)
            {
                appointment.PropertyChanged += AppointmentPropertyChanged;
            }
        }

        private void AppointmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ScheduleRebuild();
        }

        private void ScheduleRebuild()
        {
            if (_rebuildPending)
            {
                return;
            }
            _rebuildPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(Rebuild));
        }

        private void Rebuild()
        {
            _rebuildPending = false;
            _cells.Clear();
            _items.Clear();
            DateTime start = VisibleRangeStart;
            var grid = new Grid();
            if (ViewMode == SchedulerViewMode.Month)
            {
                BuildMonth(grid, start);
                _title.Text = _currentDate.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            }
            else
            {
                BuildDays(grid, start, DayCount(ViewMode), ViewMode == SchedulerViewMode.Week ? (ViewDefinitionBase)WeekViewDefinition : DayViewDefinition);
                _title.Text = ViewMode == SchedulerViewMode.Week
                    ? string.Format(CultureInfo.CurrentCulture, "{0:d} - {1:d}", start, VisibleRangeEnd)
                    : start.ToString("D", CultureInfo.CurrentCulture);
            }
            _body.Content = grid;
            UpdateSelection();
        }

        private void BuildDays(Grid grid, DateTime start, int days, ViewDefinitionBase definition)
        {
            TimeSpan length = definition.TimeSlotLength > TimeSpan.Zero ? definition.TimeSlotLength : TimeSpan.FromMinutes(30);
            TimeSpan dayEnd = definition.DayEndTime > definition.DayStartTime ? definition.DayEndTime : TimeSpan.FromDays(1);
            int slots = Math.Max(1, (int)Math.Ceiling((dayEnd - definition.DayStartTime).Ticks / (double)length.Ticks));
            ResourceType group = ResourceTypes.FirstOrDefault(t => t.Name == GroupBy);
            List<Resource> resources = group != null && group.Resources.Count > 0 ? group.Resources.ToList() : new List<Resource> { null };

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int slot = 0; slot < slots; slot++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SlotHeight) });
                Place(grid, new TextBlock { Text = (definition.DayStartTime + TimeSpan.FromTicks(length.Ticks * slot)).ToString(@"hh\:mm"), Margin = new Thickness(4, 0, 4, 0) }, slot + 1, 0);
            }

            int column = 1;
            for (int day = 0; day < days; day++)
            {
                DateTime date = start.AddDays(day);
                foreach (Resource resource in resources)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 80 });
                    string header = date.ToString("ddd d", CultureInfo.CurrentCulture) + (resource != null ? "\n" + resource.DisplayName : string.Empty);
                    Place(grid, new TextBlock { Text = header, TextAlignment = TextAlignment.Center }, 0, column);
                    for (int slot = 0; slot < slots; slot++)
                    {
                        DateTime slotStart = date + definition.DayStartTime + TimeSpan.FromTicks(length.Ticks * slot);
                        Place(grid, NewCell(new TimeSlot(slotStart, slotStart + length), resource), slot + 1, column);
                    }

                    DateTime visibleStart = date + definition.DayStartTime;
                    DateTime visibleEnd = date + dayEnd;
                    var placed = new List<IAppointment>();
                    foreach (IAppointment appointment in Appointments.Where(a => a.End > visibleStart && a.Start < visibleEnd && InGroup(a, resource)).OrderBy(a => a.Start))
                    {
                        int first = (int)(((appointment.Start < visibleStart ? visibleStart : appointment.Start) - visibleStart).Ticks / length.Ticks);
                        int last = (int)Math.Ceiling(((appointment.End > visibleEnd ? visibleEnd : appointment.End) - visibleStart).Ticks / (double)length.Ticks);
                        var presenter = NewPresenter(appointment);
                        // Overlapping appointments are shifted right so each stays visible.
                        presenter.Margin = new Thickness(2 + 12 * placed.Count(p => p.End > appointment.Start), 1, 2, 1);
                        Place(grid, presenter, first + 1, column);
                        Grid.SetRowSpan(presenter, Math.Max(1, last - first));
                        placed.Add(appointment);
                    }
                    column++;
                }
            }
        }

        private void BuildMonth(Grid grid, DateTime start)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int day = 0; day < 7; day++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 80 });
                Place(grid, new TextBlock { Text = start.AddDays(day).ToString("ddd", CultureInfo.CurrentCulture), TextAlignment = TextAlignment.Center }, 0, day);
            }
            for (int week = 0; week < 6; week++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star), MinHeight = 80 });
                for (int day = 0; day < 7; day++)
                {
                    DateTime date = start.AddDays(week * 7 + day);
                    var list = new AppointmentsControlsContainerItem();
                    foreach (IAppointment appointment in Appointments.Where(a => a.Start.Date == date).OrderBy(a => a.Start))
                    {
                        list.Items.Add(NewPresenter(appointment));
                    }
                    var cellContent = new StackPanel();
                    cellContent.Children.Add(new TextBlock { Text = date.Day.ToString(CultureInfo.CurrentCulture), Opacity = date.Month == _currentDate.Month ? 1 : 0.5 });
                    cellContent.Children.Add(list);
                    var cell = NewCell(new TimeSlot(date, date.AddDays(1)), null);
                    cell.Content = cellContent;
                    Place(grid, cell, week + 1, day);
                }
            }
        }

        private bool InGroup(IAppointment appointment, Resource resource)
        {
            if (resource == null)
            {
                return true;
            }
            var own = appointment is Appointment ? ((Appointment)appointment).Resources.GetResourceByType(GroupBy) : null;
            return (own != null ? own.ResourceName ?? string.Empty : string.Empty) == (resource.ResourceName ?? string.Empty);
        }

        private static void Place(Grid grid, UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        private TimeSlotItem NewCell(TimeSlot timeSlot, Resource resource)
        {
            var cell = new TimeSlotItem(this, timeSlot, resource)
            {
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(0, 0, 1, 1),
                Background = Brushes.White
            };
            _cells.Add(cell);
            return cell;
        }

        private AppointmentSlotPresenter NewPresenter(IAppointment appointment)
        {
            var own = appointment as Appointment;
            string text = own != null && !string.IsNullOrEmpty(own.Body) ? appointment.Subject + "\n" + own.Body : appointment.Subject;
            var item = new AppointmentItem(this, appointment)
            {
                Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, FontSize = 11, Margin = new Thickness(2) },
                ToolTip = text,
                Background = own != null && own.Category != null ? own.Category.CategoryBrush : Brushes.LightBlue,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1)
            };
            _items.Add(item);
            return new AppointmentSlotPresenter(item);
        }

        private void UpdateSelection()
        {
            foreach (TimeSlotItem cell in _cells)
            {
                bool selected = SelectedTimeSlot != null && cell.TimeSlot.Start == SelectedTimeSlot.Start && cell.Resource == SelectedResource;
                cell.Background = selected ? Brushes.LightSteelBlue : Brushes.White;
            }
            foreach (AppointmentItem item in _items)
            {
                bool selected = item.Appointment == SelectedAppointment || SelectedAppointments.Contains(item.Appointment);
                item.BorderBrush = selected ? Brushes.Black : Brushes.Gray;
                item.BorderThickness = new Thickness(selected ? 2 : 1);
            }
        }

        internal void SelectSlot(TimeSlotItem cell)
        {
            Focus();
            SelectedResource = cell.Resource;
            SelectedAppointment = null;
            SelectedTimeSlot = new TimeSlot(cell.TimeSlot.Start, cell.TimeSlot.End);
        }

        internal void SelectAppointment(IAppointment appointment, bool add)
        {
            Focus();
            if (!add)
            {
                SelectedAppointments.Clear();
            }
            if (!SelectedAppointments.Contains(appointment))
            {
                SelectedAppointments.Add(appointment);
            }
            SelectedAppointment = appointment;
        }

        internal void EditAppointment(IAppointment appointment)
        {
            // There is no edit dialog of the scheduler's own; the handlers do the editing.
            AppointmentEditing?.Invoke(this, new AppointmentEditingEventArgs(appointment, AppointmentEditAction.Edit));
        }

        /// <summary>
        /// Moves the appointment to the slot under the point, keeping its length; in the month
        /// view it keeps its time of day.
        /// </summary>
        internal void DropAppointment(IAppointment appointment, Point position)
        {
            TimeSlotItem target = _cells.FirstOrDefault(c => c.IsVisible && new Rect(c.TranslatePoint(new Point(), this), c.RenderSize).Contains(position));
            if (target == null)
            {
                return;
            }
            DateTime start = ViewMode == SchedulerViewMode.Month ? target.TimeSlot.Start.Date + appointment.Start.TimeOfDay : target.TimeSlot.Start;
            if (start == appointment.Start)
            {
                return;
            }
            var editing = new AppointmentEditingEventArgs(appointment, AppointmentEditAction.Drag);
            AppointmentEditing?.Invoke(this, editing);
            if (editing.Cancel)
            {
                return;
            }
            TimeSpan duration = appointment.End - appointment.Start;
            appointment.Start = start;
            appointment.End = start + duration;
            AppointmentEdited?.Invoke(this, new AppointmentEditedEventArgs(appointment));
            ScheduleRebuild();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            IAppointment appointment = SelectedAppointment;
            if (e.Key != Key.Delete || appointment == null)
            {
                return;
            }
            var deleting = new AppointmentDeletingEventArgs(appointment);
            AppointmentDeleting?.Invoke(this, deleting);
            if (!deleting.Cancel)
            {
                Appointments.Remove(appointment);
                SelectedAppointments.Remove(appointment);
                SelectedAppointment = null;
            }
            e.Handled = true;
        }
    }
}
