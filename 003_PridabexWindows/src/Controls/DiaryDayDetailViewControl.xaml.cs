/*
 * Shows an appointment's details with two time controls, tscStart and tscEnd. Their allowed range
 * is working hours from Parameters, rounded to whole hours. Each DataContext change enables them
 * only for a PridabexAppointment without transition time.
 */
namespace Pridabex.Windows.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Pridabex.Windows.Source;

    /// <summary>
    /// Lógica de interacción para DiaryDayDetailViewControl.xaml
    /// </summary>
    public partial class DiaryDayDetailViewControl : UserControl
    {
        private TimeSpan _start;
        private TimeSpan _end;

        public DiaryDayDetailViewControl()
        {
            this.InitializeComponent();
            // Minutes are dropped, so a start of 08:30 becomes 08:00.
            _start = new TimeSpan(Parameters.Default.HoraInicio.Hours, 00, 0);
            // The end is rounded up to the next whole hour: 17:30 gives 18:00, while 17:00 stays
            // 17:00.
            if (Parameters.Default.HoraFin.Minutes > 0)
                _end = new TimeSpan(Parameters.Default.HoraFin.Hours + 1, 00, 0);
            else
                _end = new TimeSpan(Parameters.Default.HoraFin.Hours, 00, 0);

            // Until a data context arrives, the controls span the whole day and are disabled.
            tscStart.Minimum = TimeSpan.Zero;
            tscStart.Maximum = new TimeSpan(23, 59, 0);
            tscEnd.Minimum = TimeSpan.Zero;
            tscEnd.Maximum = new TimeSpan(23, 59, 0);

            tscStart.IsEnabled = false;
            tscEnd.IsEnabled = false;

            this.DataContextChanged += DiaryDayDetailViewControl_DataContextChanged;
        }

        void DiaryDayDetailViewControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var appointment = e.NewValue as PridabexAppointment;
            if (appointment != null)
            {
                if (appointment.HasTiempoTransicion)
                {
                    tscStart.IsEnabled = false;
                    tscEnd.IsEnabled = false;
                }
                else
                {
                    tscStart.IsEnabled = true;
                    tscEnd.IsEnabled = true;
                }

                // Ranges are narrowed even when the controls stay disabled. A later
                // non-appointment context only disables them and does not restore the full-day
                // range.
                tscStart.Minimum = _start;
                tscStart.Maximum = _end;
                tscEnd.Minimum = _start;
                tscEnd.Maximum = _end;
            }
            else
            {
                tscStart.IsEnabled = false;
                tscEnd.IsEnabled = false;
            }
        }
    }
}
