/*
 * Adds a plain .NET event to the Telerik scheduler that fires whenever its SelectedAppointment
 * dependency property changes.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Scheduler;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// The diary's scheduler. It raises SelectedAppointmentChanged each time SelectedAppointment
    /// changes, including when the selection is cleared.
    /// </summary>
    public class CustomRadScheduler : RadScheduler
    {
        static CustomRadScheduler()
        {
            // Overriding the inherited property's metadata for this type is what attaches the
            // change callback, and the default value stays null.
            SelectedAppointmentProperty.OverrideMetadata(typeof(CustomRadScheduler), new PropertyMetadata(null, OnSelectedAppointmentChanged));
        }

        public event EventHandler<SelectedAppointmentChangedEventArgs> SelectedAppointmentChanged;

        private static void OnSelectedAppointmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = (CustomRadScheduler)d;
            // A cleared selection, or a value that is not an IAppointment, arrives as a null
            // Selected.
            scheduler.SelectedAppointmentChanged?.Invoke(scheduler, new SelectedAppointmentChangedEventArgs(e.NewValue as IAppointment));
        }
    }

    public class SelectedAppointmentChangedEventArgs : EventArgs
    {
        public SelectedAppointmentChangedEventArgs(IAppointment selected)
        {
            Selected = selected;
        }

        public IAppointment Selected { get; }
    }
}
