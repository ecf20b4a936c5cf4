// Stand-in for Telerik UI for WPF (scheduler): the elements the scheduler builds for its time
// slots and appointments, and its current view.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls.Scheduler
{
    /// <summary>
    /// Days shown by the scheduler, one slot per day (midnight to midnight).
    /// </summary>
    public class SchedulerView
    {
        internal SchedulerView(IList<TimeSlot> days)
        {
            AllDayTimeSlotsView = days;
        }

        public IEnumerable<TimeSlot> AllDayTimeSlotsView { get; private set; }
    }

    /// <summary>
    /// Cell of one time slot (of one resource, when grouped); a click selects it.
    /// </summary>
    public class TimeSlotItem : ContentControl
    {
        internal TimeSlotItem(RadScheduler owner, TimeSlot timeSlot, Resource resource)
        {
            Owner = owner;
            TimeSlot = timeSlot;
            Resource = resource;
        }

        internal RadScheduler Owner { get; private set; }

        public TimeSlot TimeSlot { get; private set; }

        public Resource Resource { get; private set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A click on an appointment inside the cell (month view) selects the appointment only.
            if (!e.Handled)
            {
                Owner.SelectSlot(this);
            }
        }
    }

    public class Occurrence
    {
        internal Occurrence(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; private set; }
    }

    public class AppointmentSlot
    {
        internal AppointmentSlot(IAppointment appointment)
        {
            Occurrence = new Occurrence(appointment);
        }

        public Occurrence Occurrence { get; private set; }
    }

    /// <summary>
    /// Holds the AppointmentItem of one appointment within the scheduler's layout.
    /// </summary>
    public class AppointmentSlotPresenter : ContentControl
    {
        internal AppointmentSlotPresenter(AppointmentItem item)
        {
            AppointmentSlot = new AppointmentSlot(item.Appointment);
            Content = item;
        }

        public AppointmentSlot AppointmentSlot { get; private set; }
    }

    /// <summary>
    /// Appointment as shown: a click selects it (Ctrl adds it to the selection), a double click
    /// asks to edit it and dragging it onto another time slot moves it.
    /// </summary>
    public class AppointmentItem : ContentControl
    {
        private Point? _pressedAt;
        private bool _dragging;

        internal AppointmentItem(RadScheduler owner, IAppointment appointment)
        {
            Owner = owner;
            Appointment = appointment;
        }

        internal RadScheduler Owner { get; private set; }

        public IAppointment Appointment { get; private set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
            Owner.SelectAppointment(Appointment, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
            if (e.ClickCount == 2)
            {
                Owner.EditAppointment(Appointment);
                return;
            }
            _pressedAt = e.GetPosition(Owner);
            _dragging = false;
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_pressedAt.HasValue && (e.GetPosition(Owner) - _pressedAt.Value).Length > SystemParameters.MinimumHorizontalDragDistance)
            {
                _dragging = true;
                Cursor = Cursors.SizeAll;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            bool dragged = _dragging;
            _pressedAt = null;
            _dragging = false;
            Cursor = null;
            ReleaseMouseCapture();
            if (dragged)
            {
                Owner.DropAppointment(Appointment, e.GetPosition(Owner));
            }
        }
    }

    /// <summary>
    /// List of the appointments of one day in the month view.
    /// </summary>
    public class AppointmentsControlsContainerItem : ItemsControl
    {
    }
}
