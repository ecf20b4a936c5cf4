/*
 * A WPF content control for one appointment, holding a start time, an end time and a selection
 * flag. Both mouse presses and changes to the selection flag call NotifyAppointmentSelected on the
 * enclosing DiaryDay. That DiaryDay is found through the templated parent of the appointment's
 * container. The call passes this appointment, or null when the appointment is deselected.
 */
namespace Pridabex.Windows.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class DiaryDayAppointment : ContentControl
    {
        /// <summary>
        /// Beginning and End have no change callback, so changing them triggers nothing in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty BeginningProperty =
            DependencyProperty.Register("Beginning", typeof(DateTime), typeof(DiaryDayAppointment),
                new FrameworkPropertyMetadata {PropertyChangedCallback = null});

        public static readonly DependencyProperty EndProperty =
            DependencyProperty.Register("End", typeof(DateTime), typeof(DiaryDayAppointment),
                new FrameworkPropertyMetadata {PropertyChangedCallback = null});

        /// <summary>
        /// Defaults to false and binds two-way by default, so a binding on IsSelected writes the
        /// selection back to its source without Mode=TwoWay. Every change runs OnIsSelectedChanged.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DiaryDayAppointment),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                    OnIsSelectedChanged));

        static DiaryDayAppointment()
        {
            // Makes WPF look up the default style keyed by this type instead of using the one for
            // ContentControl.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DiaryDayAppointment),
                new FrameworkPropertyMetadata(typeof(DiaryDayAppointment)));
        }

        public DateTime Beginning
        {
            get { return (DateTime) GetValue(BeginningProperty); }
            set { SetValue(BeginningProperty, value); }
        }

        public DateTime End
        {
            get { return (DateTime) GetValue(EndProperty); }
            set { SetValue(EndProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only a press that is not yet handled acts here. Marking it handled stops bubbling
            // ancestors from treating the same press again, while the base call still runs.
            if (!e.Handled)
            {
                e.Handled = true;

                HandleMouseButtonDown(MouseButton.Left);
            }

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;

                HandleMouseButtonDown(MouseButton.Right);
            }

            base.OnMouseRightButtonDown(e);
        }

        private void HandleMouseButtonDown(MouseButton mouseButton)
        {
            var diaryDayParent = DiaryDayParent;
            // Without a DiaryDay parent the press is marked handled but does nothing else.
            diaryDayParent?.NotifyAppointmentSelected(this);
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var appointment = d as DiaryDayAppointment;
            bool newValue = (bool) e.NewValue;
            var diaryDayParent = appointment?.DiaryDayParent;
            if (diaryDayParent != null)
            {
                // True passes this appointment to the parent and false passes null, so clearing
                // IsSelected reports that nothing is selected.
                if (newValue)
                {
                    diaryDayParent.NotifyAppointmentSelected(appointment);
                }
                else
                {
                    diaryDayParent.NotifyAppointmentSelected(null);
                }
            }
        }

        /// <summary>
        /// Null unless Parent is a DiaryDayAppointmentContainer whose TemplatedParent is a
        /// DiaryDay.
        /// </summary>
        private DiaryDay DiaryDayParent => (Parent as DiaryDayAppointmentContainer)?.TemplatedParent as DiaryDay;
    }
}
