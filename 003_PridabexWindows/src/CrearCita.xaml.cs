/*
 * Builds the appointment-creation window around a CrearCitaViewModel made for a client key and a
 * start date, and keeps the Telerik day scheduler and the calendar in step with it. The
 * constructor sets the view model as DataContext and sets up the day view from the view model's
 * hours and the configured minimum slot. It also subscribes to the view model's Fecha changes, its
 * two collection views and its Collapse event. A side panel for a new client is toggled both by
 * the tab button and by Collapse. Both paths call SwapCreateClient, so they share the single
 * _expanded state.
 */
using System;
using System.Printing;
using System.Windows;
using ixsaNex.Pridabex.Biz;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Pridabex.Windows.ViewModel;
using Telerik.Windows.Controls.Scheduler;
using Pridabex.Windows.Controls;
using ixsaNex.Pridabex.Data.Entities;
using Telerik.Windows.Controls;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for CrearCita.xaml
    /// </summary>
    public partial class CrearCita
    {
        #region Fields

        /// <summary>
        /// True while the new-client side panel is shown; only SwapCreateClient reads and inverts
        /// it.
        /// </summary>
        bool _expanded;

        readonly CrearCitaViewModel _vm;

        #endregion //Fields

        #region Constructor

        internal CrearCita(ClienteRowKey clienteKey, DateTime initialDate)
        {
            InitializeComponent();
            _expanded = false;

            _vm = new CrearCitaViewModel(clienteKey, initialDate);
            _vm.PropertyChanged += _vm_PropertyChanged;
            ((INotifyCollectionChanged)_vm.SelectedSessionDatesView).CollectionChanged += SelectedDates_CollectionChanged;

            ((INotifyCollectionChanged)_vm.CitasView).CollectionChanged += CitasView_CollectionChanged;
            _vm.Collapse += VmCollapse;
            // Establezco el DataContext
            DataContext = _vm;

            dayDiary.DayViewDefinition.DayStartTime = _vm.SchedulerDayStartTime;
            dayDiary.DayViewDefinition.DayEndTime = _vm.SchedulerDayEndTime;
            // The slot length comes from the application settings, not from the view model.
            dayDiary.DayViewDefinition.TimeSlotLength = Parameters.Default.MinTimeSlot;

            dayDiary.SelectedTimeSlot.Start = _vm.Fecha;
            // The selected slot spans one day from Fecha: if Fecha is midnight, the end is
            // 23:59:59.999 of the same day, so the slot stays inside that day.
            dayDiary.SelectedTimeSlot.End = _vm.Fecha.AddDays(1).AddMilliseconds(-1);
            dayDiary.SetFirstVisibleDate(_vm.Fecha);
            dayDiary.GroupBy = null;
            dayDiary.NavigationHeaderStyle = null;

            tabButton.MouseDown += TabButtonMouseDown;


            // The TextColor resource is overridden only when a color string is configured;
            // BrushConverter parses that string into a brush.
            if (!string.IsNullOrEmpty(Parameters.Default.Color))
            {
                var bc = new BrushConverter();
                Resources["TextColor"] = bc.ConvertFromString(Parameters.Default.Color);
            }

            // Si el usuario pulsa enter en la caja de código se busca un producto que tenga ese código.
            txtSearchCodigoProducto.InputBindings.Add(new KeyBinding(_vm.ServiceCodeKeyEnterCommand, Key.Return, ModifierKeys.None));
        }

        #endregion //Constructor

        #region Metodos privados

        private void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The scheduler's first visible date follows Fecha; changes to other properties are
            // ignored.
            if (e.PropertyName == nameof(_vm.Fecha))
                dayDiary.SetFirstVisibleDate(_vm.Fecha);
        }

        void SelectedDates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change notification, whatever its kind, clears the calendar selection and
            // rebuilds it from the view's SourceCollection. The calendar therefore mirrors the
            // whole source rather than applying the change.
            calendar.SelectedDates.Clear();
            foreach (DateTime date in _vm.SelectedSessionDatesView.SourceCollection)
                calendar.SelectedDates.Add(date);
        }

        void CitasView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clearing the source first makes the scheduler rebind, because assigning the same
            // view instance again would not change the dependency property.
            dayDiary.AppointmentsSource = null;
            dayDiary.AppointmentsSource = _vm.CitasView;
        }

        void VmCollapse(object sender, EventArgs e)
        {
            SwapCreateClient();
        }

        void TabButtonMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SwapCreateClient();
        }

        #endregion //Metodos privados

        #region Panel de nuevo cliente

        /// <summary>
        /// Expanding blurs and disables the main grid, enables the side panel, makes btnAddClient
        /// the default button and focuses the name box. Collapsing reverses each of these steps and
        /// gives the default back to btnAceptar.
        /// </summary>
        void SwapCreateClient()
        {
            if (!_expanded)
            {
                sidePanel.BeginStoryboard((Storyboard)Resources["expandStoryBoard"]);
                grdContent.Effect = new BlurEffect { Radius = 15 };
                grdContent.IsEnabled = false;
                sidePanel.IsEnabled = true;
                btnAceptar.IsDefault = false;
                btnAddClient.IsDefault = true;
                txtNombreDest.Focus();
            }
            else
            {
                sidePanel.BeginStoryboard((Storyboard)Resources["collapseStoryBoard"]);
                grdContent.Effect = null;
                grdContent.IsEnabled = true;
                sidePanel.IsEnabled = false;
                btnAddClient.IsDefault = false;
                btnAceptar.IsDefault = true;
            }
            // The flag flips after the branch, so a second call undoes the first.
            _expanded = !_expanded;
        }



        #endregion
    }
}
