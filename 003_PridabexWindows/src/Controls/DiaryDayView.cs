/*
 * Declares a day view whose template is expected to supply a Grid named PART_HoursHost and a
 * DiaryDayAppointmentContainer named PART_AppointmentHost, and adds an Empleado dependency
 * property of type Guid that defaults to Guid.Empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    
    [TemplatePart(Name = "PART_HoursHost", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_AppointmentHost", Type = typeof(DiaryDayAppointmentContainer))]
    internal class DiaryDayView : DiaryDay
    {



        /// <summary>
        /// CLR wrapper over EmpleadoProperty, so bindings, styles and code all go through the
        /// property system.
        /// </summary>
        public Guid Empleado
        {
            get
            {
                return (Guid)GetValue(EmpleadoProperty);
            }
            set
            {
                SetValue(EmpleadoProperty, value);
            }
        }

       

        /// <summary>
        /// Information about the <see cref="EmpleadoProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EmpleadoProperty =
            DependencyProperty.Register(
                "Empleado",
                typeof(Guid), 
                typeof(DiaryDayView), 
                new FrameworkPropertyMetadata(
                    Guid.Empty,
                    new PropertyChangedCallback(OnEmpleadoChanged)
                  )
                );

        /// <summary>
        /// The property system calls this on each value change; the empty body means a change
        /// triggers no further work here.
        /// </summary>
        private static void OnEmpleadoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Raises the given change notification as a routed event.
        /// </summary>
        /// <param name="e">Information about original and new property value.</param>
        protected void OnEmpleadoChanged(RoutedPropertyChangedEventArgs<DateTime> e)
        {
            RaiseEvent(e);
        }



    }

}
