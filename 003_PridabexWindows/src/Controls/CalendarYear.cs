/*
 * Shows one year as a templated control whose PART_MonthsHost list holds CalendarDay cells, and
 * pages between years with Next and Previous commands. Selecting a day of the shown month and year
 * creates or toggles its Calendario record through the Service calls on a BackgroundWorker, then
 * raises PropertyChanged for Year so listeners reload. Selecting a day from another year moves
 * Year to that year. Year is a dependency property whose CLR setter also raises PropertyChanged.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridabex.Windows.Controls
{
    [TemplatePart(Name = "PART_MonthsHost", Type = typeof(ListBox))]
    public class CalendarYear : Control, INotifyPropertyChanged
    {
        #region Public Constructors

        static CalendarYear()
        {
            YearProperty = DependencyProperty.Register("Year", typeof(int), typeof(CalendarYear), new UIPropertyMetadata(DateTime.Today.Year));

            _nextCommand = new RoutedCommand("Next", typeof(CalendarYear));
            CommandManager.RegisterClassCommandBinding(typeof(CalendarYear), new CommandBinding(NextCommand, OnExecuteNextCommand, OnQueryNextCommand));
            // Key.Next is Page Down and Key.Prior is Page Up; these class-level bindings apply to
            // every CalendarYear instance.
            CommandManager.RegisterClassInputBinding(typeof(CalendarYear), new InputBinding(NextCommand, new KeyGesture(Key.Next)));

            _previousCommand = new RoutedCommand("Previous", typeof(CalendarYear));
            CommandManager.RegisterClassCommandBinding(typeof(CalendarYear), new CommandBinding(PreviousCommand, OnExecutePreviousCommand, OnQueryPreviousCommand));
            CommandManager.RegisterClassInputBinding(typeof(CalendarYear), new InputBinding(PreviousCommand, new KeyGesture(Key.Prior)));
        }

        #endregion Public Constructors

        #region Public Properties

        public static RoutedCommand NextCommand
        {
            get { return _nextCommand; }
        }

        public static RoutedCommand PreviousCommand
        {
            get { return _previousCommand; }
        }

        public int Year
        {
            get { return (int)GetValue(YearProperty); }

            // Raises PropertyChanged on every call, even when the value is unchanged; setting
            // YearProperty through SetValue or a binding bypasses this wrapper and raises no such
            // event.
            set
            {
                SetValue(YearProperty, value);
                OnPropertyChanged("Year");
            }
        }

        #endregion Public Properties

        #region Public Fields

        public static readonly DependencyProperty YearProperty;

        #endregion Public Fields

        #region Private Methods

        private static void OnExecuteNextCommand(object target, ExecutedRoutedEventArgs args)
        {
            ((CalendarYear)target).Year = ((CalendarYear)target).Year + 1;
        }

        private static void OnExecutePreviousCommand(object target, ExecutedRoutedEventArgs args)
        {
            ((CalendarYear)target).Year = ((CalendarYear)target).Year - 1;
        }

        private static void OnQueryNextCommand(object target, CanExecuteRoutedEventArgs args)
        {
            var year = (CalendarYear)target;
            // Stops at 9999, the last year DateTime can hold, so the Year + 1 in the execute
            // handler stays in range; the Previous query does the same at year 1.
            args.CanExecute = year.Year != DateTime.MaxValue.Year;
        }

        private static void OnQueryPreviousCommand(object target, CanExecuteRoutedEventArgs args)
        {
            var year = (CalendarYear)target;
            args.CanExecute = year.Year != DateTime.MinValue.Year;
        }

        #endregion Private Methods

        #region Public Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply PART_MonthsHost as a ListBox, because the handler is
            // attached to the result without a check.
            _monthsContainer = GetTemplateChild("PART_MonthsHost") as ListBox;
            _monthsContainer.SelectionChanged += _monthsContainer_SelectionChanged;
        }

        private void _monthsContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CalendarDay calDay;
            CalendarioRowKey key = new CalendarioRowKey();

            var listBox = e.OriginalSource as ListBox;
            if (listBox != null)
            {
                calDay = listBox.SelectedItem as CalendarDay;
                // Clearing the selection lets the same day be selected again. This raises
                // SelectionChanged once more, but with no selected item calDay is null and nothing
                // else runs.
                listBox.SelectedIndex = -1;
                if (calDay != null)
                {
                    if (!calDay.IsOtherMonth && !calDay.IsOtherYear)
                    {
                        BackgroundWorker worker = new BackgroundWorker();

                        worker.DoWork += delegate (object sender2, DoWorkEventArgs ea)
                        {
                            key.Fecha = calDay.Date;
                            
                            int idx = Service.Centro.ExistCalendario(key);

                            // A non-zero result means the record exists. A value of 1 is written
                            // back as 2 and any other non-zero value as 1, so repeated clicks
                            // alternate tipoHorarioID. A zero result inserts a new non-automatic
                            // row with TipoHorarioID 2 and an empty description.
                            if (idx != 0)
                            {
                                Service.Common.Update("Calendario", "tipoHorarioID", idx.Equals(1) ? 2 : 1, "fecha", key.Fecha);
                            }
                            else
                            {
                                CalendarioRow calendar = new CalendarioRow();
                                calendar.Fecha = key.Fecha;
                                calendar.TipoHorarioID = 2;
                                calendar.Descripcion = string.Empty;
                                calendar.Automatico = false;

                                Service.Centro.AddCalendario(calendar);                                
                            }

                            OnPropertyChanged("Year");
                        };

                        worker.RunWorkerCompleted += delegate (object sender3, RunWorkerCompletedEventArgs ea3)
                        {
                            // Exceptions thrown by the Service calls in DoWork arrive here as
                            // Error and are shown to the user. In that case the Year notice at the
                            // end of DoWork never runs.
                            if (ea3.Error != null)
                            {
                                MessageBox.Show(ea3.Error.Message);
                            }
                        };

                        worker.RunWorkerAsync();                        
                    }

                    // Days of another year are not toggled; selecting one switches the control to
                    // that year instead. Days of the same year but another month fall through both
                    // branches and change nothing.
                    if (calDay.IsOtherYear)
                    {
                        Year = calDay.Date.Year;                        
                    }
                }
            }
        }

        #endregion Public Methods

        /// <summary>
        /// Raises Year without changing it, so listeners reload the shown data.
        /// </summary>
        internal void Refresh()
        {
            OnPropertyChanged("Year");
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private ListBox _monthsContainer;

        private static RoutedCommand _nextCommand = null;
        private static RoutedCommand _previousCommand = null;


        void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }


    }
}
