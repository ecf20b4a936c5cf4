/*
 * Builds a weekly schedule grid out of plain WPF Grids and Controls. A week grid makes seven day
 * columns, and each column is bound to a day object that holds four shift boundaries and its own
 * hour grid. The hour grid and the label grid each make one row per entry of the same TimeSpan
 * collection, and each row gets its own data object. Rows and columns get no visible style until
 * the matching Set…ContainerStyle method is called after construction. The shift properties
 * re-coerce one another so the boundaries stay in order: first begin, first end, second begin,
 * second end.
 */
using Pridabex.Biz;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows
{
    /// <summary>
    /// Day column object. It holds a zero-based day index, its own hour grid and four shift
    /// boundaries. Coercion keeps each boundary at or after the one before it.
    /// </summary>
    internal class CalendarioInicioHoraria : Control
    {
        /// <summary>
        /// Built once in the constructor from the hour list passed in. The getter returns this same
        /// grid every time.
        /// </summary>
        private CalendarioDiaHora _valoresHoras;
        private readonly int _nDia;
        /// <summary>
        /// Bubbling routed event. OnSelectionChanged raises it with the args it receives.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged",
            RoutingStrategy.Bubble,
            typeof(SelectionChangedEventHandler),
            typeof(CalendarioInicioHoraria));

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// Coerced to whole hours and minutes of a single day, and re-coerces the three later
        /// boundaries when it changes.
        /// </summary>
        public static readonly DependencyProperty BeginningFirstShiftProperty =
            DependencyProperty.Register("BeginningFirstShift",
            typeof(TimeSpan),
            typeof(CalendarioInicioHoraria),
            new FrameworkPropertyMetadata(default(TimeSpan),
            new PropertyChangedCallback(TurnoBeginningFirstShiftPropertyChanged),
            new CoerceValueCallback(CalculateBeginningFirstShift)));

        /// <summary>
        /// Defaults to 14:00, and is coerced to fall at or after BeginningFirstShift in 4-hour
        /// steps.
        /// </summary>
        public static readonly DependencyProperty EndFirstShiftProperty =
            DependencyProperty.Register("EndFirstShift",
            typeof(TimeSpan),
            typeof(CalendarioInicioHoraria),
            new FrameworkPropertyMetadata(new TimeSpan(14, 0, 0),
            new PropertyChangedCallback(TurnoEndFirstShiftPropertyChanged),
            new CoerceValueCallback(CalculateEndFirstShift)));

        /// <summary>
        /// Defaults to 17:00, and is clamped up to EndFirstShift.
        /// </summary>
        public static readonly DependencyProperty BeginningSecondShiftProperty =
            DependencyProperty.Register("BeginningSecondShift",
            typeof(TimeSpan),
            typeof(CalendarioInicioHoraria),
            new FrameworkPropertyMetadata(new TimeSpan(17, 0, 0),
            new PropertyChangedCallback(TurnoBeginningSecondShiftPropertyChanged),
            new CoerceValueCallback(CalculateBeginningSecondShift)));

        /// <summary>
        /// Defaults to 20:00, and is clamped up to BeginningSecondShift.
        /// </summary>
        public static readonly DependencyProperty EndSecondShiftProperty =
            DependencyProperty.Register("EndSecondShift",
            typeof(TimeSpan),
            typeof(CalendarioInicioHoraria),
            new FrameworkPropertyMetadata(new TimeSpan(20, 0, 0),
            new PropertyChangedCallback(TurnoEndSecondShiftPropertyChanged),
            new CoerceValueCallback(CalculateEndSecondShift)));

        public static readonly DependencyProperty HourHeaderStyleProperty =
            DependencyProperty.Register("HourHeaderStyle",
            typeof(Style),
            typeof(CalendarioInicioHoraria),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty AppointmentTemplateProperty =
            DependencyProperty.Register("AppointmentTemplate",
            typeof(DataTemplate),
            typeof(CalendarioInicioHoraria),
            new FrameworkPropertyMetadata(null,
            new PropertyChangedCallback(OnAppointmentTemplatePropertyChanged)));

        static CalendarioInicioHoraria()
        {
            // Points the default style key at this type, so a theme style keyed on
            // CalendarioInicioHoraria supplies its template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarioInicioHoraria), new FrameworkPropertyMetadata(typeof(CalendarioInicioHoraria)));
        }

        /// <summary>
        /// Primer turno incluido
        /// </summary>
        public TimeSpan BeginningFirstShift
        {
            get { return (TimeSpan)GetValue(BeginningFirstShiftProperty); }
            set { SetValue(BeginningFirstShiftProperty, value); }
        }

        /// <summary>
        /// The order matters: BeginningSecondShift's coercion reads the coerced EndFirstShift, and
        /// EndSecondShift's reads the coerced BeginningSecondShift. So each later value is
        /// refreshed before the one that depends on it. Each re-coercion starts again from the
        /// value originally set, not from the earlier coerced result.
        /// </summary>
        private static void TurnoBeginningFirstShiftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(EndFirstShiftProperty);
            d.CoerceValue(BeginningSecondShiftProperty);
            d.CoerceValue(EndSecondShiftProperty);
        }

        private static object CalculateBeginningFirstShift(DependencyObject d, object baseValue)
        {
            return CreateTimeSpan((TimeSpan)baseValue);
        }

        public TimeSpan EndFirstShift
        {
            get { return (TimeSpan)GetValue(EndFirstShiftProperty); }
            set { SetValue(EndFirstShiftProperty, value); }
        }

        private static void TurnoEndFirstShiftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(BeginningSecondShiftProperty);
            d.CoerceValue(EndSecondShiftProperty);
        }

        /// <summary>
        /// Steps the end forward by 4 hours until it is no earlier than the beginning. Example:
        /// beginning 09:00 and end set to 02:00 gives 02:00 → 06:00 → 10:00. The beginning is below
        /// 24h after coercion, so the loop ends.
        /// </summary>
        private static object CalculateEndFirstShift(DependencyObject d, object baseValue)
        {
            CalendarioInicioHoraria cih = d as CalendarioInicioHoraria;
            TimeSpan tmp = CreateTimeSpan((TimeSpan)baseValue);
            // The comparison uses the already coerced BeginningFirstShift.
            while (tmp < cih.BeginningFirstShift)
            {
                tmp = tmp.Add(new TimeSpan(4, 0, 0));
            }

            return tmp;
        }

        /// <summary>
        /// Segundo turno incluido
        /// </summary>
        public TimeSpan BeginningSecondShift
        {
            get { return (TimeSpan)GetValue(BeginningSecondShiftProperty); }
            set { SetValue(BeginningSecondShiftProperty, value); }
        }

        private static void TurnoBeginningSecondShiftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(EndSecondShiftProperty);
        }

        /// <summary>
        /// Raises the start of the second shift to EndFirstShift when it would begin earlier.
        /// Example: EndFirstShift 14:00 and a value of 13:00 gives 14:00, while 17:00 stays 17:00.
        /// </summary>
        private static object CalculateBeginningSecondShift(DependencyObject d, object baseValue)
        {
            CalendarioInicioHoraria cih = d as CalendarioInicioHoraria;
            TimeSpan tmp = CreateTimeSpan((TimeSpan)baseValue);
            if (tmp < cih.EndFirstShift)
            {
                tmp = cih.EndFirstShift;
            }

            return tmp;
        }

        public TimeSpan EndSecondShift
        {
            get { return (TimeSpan)GetValue(EndSecondShiftProperty); }
            set { SetValue(EndSecondShiftProperty, value); }
        }

        /// <summary>
        /// Changing the last boundary needs no re-coercion, because no other property depends on
        /// it.
        /// </summary>
        private static void TurnoEndSecondShiftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clamps the second shift's end up to its beginning. Example: beginning 17:00 and end
        /// 16:30 gives 17:00.
        /// </summary>
        private static object CalculateEndSecondShift(DependencyObject d, object baseValue)
        {
            CalendarioInicioHoraria cih = d as CalendarioInicioHoraria;
            TimeSpan tmp = CreateTimeSpan((TimeSpan)baseValue);
            if (tmp < cih.BeginningSecondShift)
            {
                tmp = cih.BeginningSecondShift;
            }

            return tmp;
        }

        /// <summary>
        /// Gets/sets the HourHeaderStyle.
        /// </summary>
        public Style HourHeaderStyle
        {
            get { return (Style)GetValue(HourHeaderStyleProperty); }
            set { SetValue(HourHeaderStyleProperty, value); }
        }

        /// <summary>
        /// nDia is the column index 0–6 given by CalendarioDiaSemana. The hour list is shared with
        /// the other day columns, and each column builds its own CalendarioDiaHora from it.
        /// </summary>
        public CalendarioInicioHoraria(int nDia, ObservableCollection<TimeSpan> valoresHoras)
        {
            _nDia = nDia;
            _valoresHoras = new CalendarioDiaHora(valoresHoras);
        }

        public DataTemplate AppointmentTemplate
        {
            get { return (DataTemplate)GetValue(AppointmentTemplateProperty); }
            set { SetValue(AppointmentTemplateProperty, value); }
        }

        /// <summary>
        /// Occurs when appointment template property changed.
        /// </summary>
        private static void OnAppointmentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CalendarioInicioHoraria))
            {
                return;
            }
        }

        /// <summary>
        /// Raises SelectionChanged
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            RaiseEvent(e);
        }

        /// <summary>
        /// Gets/sets the SelectedItem.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Plain object-typed property with a null default and no change callback.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem",
            typeof(object),
            typeof(CalendarioInicioHoraria),
            new FrameworkPropertyMetadata(null, null));

        public int nDia
        {
            get { return _nDia; }
        }

        /// <summary>
        /// Maps the zero-based column index so that 0 is Monday and 6 is Sunday. This differs from
        /// the DayOfWeek enum's own numbering, in which Sunday is 0, so the index can't be cast
        /// directly. Any index outside 0–6 returns null.
        /// </summary>
        public DayOfWeek? UnDayOfWeek
        {
            get
            {
                switch (_nDia)
                {
                    case 0:
                        return DayOfWeek.Monday;
                    case 1:
                        return DayOfWeek.Tuesday;
                    case 2:
                        return DayOfWeek.Wednesday;
                    case 3:
                        return DayOfWeek.Thursday;
                    case 4:
                        return DayOfWeek.Friday;
                    case 5:
                        return DayOfWeek.Saturday;
                    case 6:
                        return DayOfWeek.Sunday;
                    default:
                        return null;
                }
            }
        }

        public CalendarioDiaHora ValoresHoras
        {
            get
            {
                return _valoresHoras;
            }
        }
        /// <summary>
        /// Keeps only the hours and minutes. Days, seconds and milliseconds are dropped, so
        /// 1.08:30:45 becomes 08:30:00. The shift properties therefore always lie within a single
        /// day at minute precision.
        /// </summary>
        private static TimeSpan CreateTimeSpan(TimeSpan baseValue)
        {
            return new TimeSpan(baseValue.Hours, baseValue.Minutes, 0);
        }
    }

    /// <summary>
    /// Data object for one hour slot: its start and end, an integer rate and a selection flag.
    /// CalendarioDiaHora sets an instance as the DataContext of each row's Control.
    /// </summary>
    internal class CalendarioHora : ContentControl
    {
        public static readonly DependencyProperty HoraInicioProperty =
            DependencyProperty.Register("HoraInicio",
            typeof(TimeSpan),
            typeof(CalendarioHora),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty HoraFinProperty =
            DependencyProperty.Register("HoraFin",
            typeof(TimeSpan),
            typeof(CalendarioHora),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty TarifaProperty =
            DependencyProperty.Register("Tarifa",
            typeof(int),
            typeof(CalendarioHora),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected",
            typeof(bool),
            typeof(CalendarioHora),
            new FrameworkPropertyMetadata(null));

        static CalendarioHora()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarioHora), new FrameworkPropertyMetadata(typeof(CalendarioHora)));
        }

        /// <summary>
        /// Gets/sets the HoraInicio.
        /// </summary>
        public TimeSpan HoraInicio
        {
            get { return (TimeSpan)GetValue(HoraInicioProperty); }
            set { SetValue(HoraInicioProperty, value); }
        }

        /// <summary>
        /// Gets/sets the HoraFin.
        /// </summary>
        public TimeSpan HoraFin
        {
            get { return (TimeSpan)GetValue(HoraFinProperty); }
            set { SetValue(HoraFinProperty, value); }
        }

        /// <summary>
        /// Gets/sets the Tarifa.
        /// </summary>
        public int Tarifa
        {
            get { return (int)GetValue(TarifaProperty); }
            set { SetValue(TarifaProperty, value); }
        }

        /// <summary>
        /// Gets/sets the IsSelected.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Walks up through a CalendarioDiaHora parent to that grid's templated parent. It returns
        /// null when the direct parent is not a CalendarioDiaHora or the templated parent is not a
        /// day column.
        /// </summary>
        private CalendarioInicioHoraria CalendarioInicioHoraria
        {
            get
            {
                CalendarioDiaHora cdh = (Parent as CalendarioDiaHora);
                if (cdh == null)
                {
                    return null;
                }

                return (cdh.TemplatedParent as CalendarioInicioHoraria);
            }
        }
    }

    /// <summary>
    /// Hour grid for one day. It has one row per TimeSpan in the collection, read once at
    /// construction, and changes made to the collection later are not reflected.
    /// </summary>
    internal class CalendarioDiaHora : Grid
    {
        private ObservableCollection<TimeSpan> _valores;
        /// <summary>
        /// Null until SetHourContainerStyle is called. Rows built by the constructor therefore
        /// start without this style.
        /// </summary>
        private Style UnaHora;

        internal CalendarioDiaHora(ObservableCollection<TimeSpan> valores)
        {
            _valores = valores;
            this.Children.Clear();
            RowDefinitions.Clear();
            foreach (TimeSpan valor in _valores)
            {
                RowDefinition rowDef = new RowDefinition();
                RowDefinitions.Add(rowDef);
                // The format string has no placeholder, so the index is ignored and every row gets
                // the group name HOURROWDEF. CalendarioRotuloHora uses the same name, so inside a
                // shared-size scope its label rows size together with these hour rows.
                rowDef.SharedSizeGroup = string.Format((string.Format("HOURROWDEF", RowDefinitions.IndexOf(rowDef))));
                Control control = new Control();
                // Assigns whatever UnaHora holds at this point, which is null in a freshly
                // constructed grid.
                control.Style = UnaHora;
                CalendarioHora hora = new CalendarioHora();
                hora.HoraInicio = valor;
                // Each slot ends one second before the next full hour after its start. Example:
                // 09:00 gives 09:59:59, and 09:30 gives 10:29:59.
                hora.HoraFin = hora.HoraInicio.Add(new TimeSpan(0, 59, 59));
                hora.Tarifa = 0;
                control.DataContext = hora;
                this.Children.Add(control);
                // The row index is looked up from the definition just added, so it equals the
                // position of the TimeSpan in the collection.
                SetRow(control, RowDefinitions.IndexOf(rowDef));
            }
        }

        /// <summary>
        /// Stores the style and applies it to every Control child. It must be called after
        /// construction for the hour rows to get a template.
        /// </summary>
        internal void SetHourContainerStyle(Style unaHora)
        {
            UnaHora = unaHora;
            foreach (UIElement child in Children)
            {
                Control control = child as Control;
                if (control != null)
                {
                    control.Style = unaHora;
                }
            }
        }
    }

    /// <summary>
    /// Week grid with exactly seven columns, one per day index from 0 to 6. Each column's Control
    /// gets a new CalendarioInicioHoraria built from the same hour collection.
    /// </summary>
    internal class CalendarioDiaSemana : Grid
    {
        private ObservableCollection<TimeSpan> _valoresHoras;
        private Style UnaHora;

        internal CalendarioDiaSemana(ObservableCollection<TimeSpan> valoresHoras)
        {
            _valoresHoras = valoresHoras;
            this.Children.Clear();
            ColumnDefinitions.Clear();
            for (int i = 0; i < 7; i++)
            {
                ColumnDefinition colDef = new ColumnDefinition();
                ColumnDefinitions.Add(colDef);
                // As with the hour rows, the index is ignored and every column gets the group name
                // DAYCOLDEF.
                colDef.SharedSizeGroup = string.Format((string.Format("DAYCOLDEF", ColumnDefinitions.IndexOf(colDef))));
                Control control = new Control();
                control.Style = UnaHora;
                // Each day object builds its own CalendarioDiaHora, so the week holds seven
                // separate hour grids over one shared list of times.
                CalendarioInicioHoraria calendarioInicio = new CalendarioInicioHoraria(i, _valoresHoras);
                control.DataContext = calendarioInicio;
                this.Children.Add(control);
                SetColumn(control, ColumnDefinitions.IndexOf(colDef));
            }
        }

        /// <summary>
        /// Same pattern as SetHourContainerStyle: it stores the style and restyles the existing day
        /// Controls.
        /// </summary>
        internal void SetDayContainerStyle(Style unaHora)
        {
            UnaHora = unaHora;
            foreach (UIElement child in Children)
            {
                Control control = child as Control;
                if (control != null)
                {
                    control.Style = unaHora;
                }
            }
        }
    }

    /// <summary>
    /// Label item for one time. Only Time raises PropertyChanged; Hour, Minute and IsFullHour are
    /// read from it.
    /// </summary>
    internal class Hora : System.ComponentModel.INotifyPropertyChanged
    {
        private TimeSpan _hora;

        public TimeSpan Time
        {
            get { return _hora; }
            set
            {
                _hora = value;
                NotifyPropertyChanged("Time");
            }
        }

        public int Hour
        {
            get { return _hora.Hours; }
        }

        public int Minute
        {
            get { return _hora.Minutes; }
        }

        public bool IsFullHour
        {
            // True only when nothing below the hour is set. Example: 09:00 gives true, while 09:30
            // and 09:00:01 give false.
            get { return _hora.Minutes == 0 && _hora.Seconds == 0 && _hora.Milliseconds == 0; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check covers the case where no binding or listener has subscribed yet.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
    }

    /// <summary>
    /// Label column that makes one row per TimeSpan, with a Hora item as the DataContext of each
    /// row's Control. Its row group name matches the hour grids, so labels can line up with the
    /// slots.
    /// </summary>
    internal class CalendarioRotuloHora : Grid
    {
        private ObservableCollection<TimeSpan> _horas;
        private Style UnaHora;

        internal CalendarioRotuloHora(ObservableCollection<TimeSpan> horas)
        {
            _horas = horas;
            this.Children.Clear();
            RowDefinitions.Clear();
            foreach (TimeSpan hora in _horas)
            {
                RowDefinition rowDef = new RowDefinition();
                RowDefinitions.Add(rowDef);
                // Same fixed group name HOURROWDEF as in CalendarioDiaHora, which is what ties the
                // label rows to the hour rows.
                rowDef.SharedSizeGroup = string.Format((string.Format("HOURROWDEF", RowDefinitions.IndexOf(rowDef))));
                Control control = new Control();
                // UnaHora is still null here. SetLabelContainerStyle supplies the style
                // afterwards.
                control.Style = UnaHora;
                Hora tmp = new Hora();
                tmp.Time = hora;
                control.DataContext = tmp;
                this.Children.Add(control);
                SetRow(control, RowDefinitions.IndexOf(rowDef));
            }
        }

        /// <summary>
        /// Returns the collection the rows were built from. Changing it later does not rebuild
        /// them.
        /// </summary>
        internal ObservableCollection<TimeSpan> Horas
        {
            get { return _horas; }
        }

        /// <summary>
        /// Stores the style and applies it to each existing label Control, in the same way as the
        /// hour and day grids.
        /// </summary>
        internal void SetLabelContainerStyle(Style unaHora)
        {
            UnaHora = unaHora;
            foreach (UIElement child in Children)
            {
                Control control = child as Control;
                if (control != null)
                {
                    control.Style = unaHora;
                }
            }
        }
    }
}
