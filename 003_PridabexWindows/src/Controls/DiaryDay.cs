using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Data;
using System.Xml;

namespace Pridabex.Windows.Controls 
{
    /// <summary>
    /// Represents the control of diary of the day.
    /// </summary>
    [TemplatePart( Name = "PART_HoursHost", Type = typeof( Grid ) )]
    [TemplatePart( Name = "PART_AppointmentHost", Type = typeof( DiaryDayAppointmentContainer ) )]
    public class DiaryDay : Control, IWeakEventListener {
        /// <summary>
        /// The routed identifier of the command <see cref="DiaryDay.NextDayCommand"/>.
        /// </summary>
        private static RoutedCommand _nextDayCommand = null;
        /// <summary>
        /// The routed identifier of the command <see cref="DiaryDay.PreviousDayCommand"/>.
        /// </summary>
        private static RoutedCommand _previousDayCommand = null;
        /// <summary>
        /// Identifier of the routed event <see cref="DiaryDay.CurrentDayChanged"/>.
        /// </summary>
        public static readonly RoutedEvent CurrentDayChangedEvent;
        /// <summary>
        /// Identifier of the routed event <see cref="DiaryDay.SelectionChanged"/>.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent;
        /// <summary>
        /// Identifier of property <see cref="DiaryDay.CurrentDay"/>.
        /// </summary>
        public static readonly DependencyProperty CurrentDayProperty;
        /// <summary>
        /// Identifier of the property <see cref="DiaryDay.Interval"/>.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.BeginningFirstShift"/>.
        /// </summary>
        public static readonly DependencyProperty BeginningFirstShiftProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.EndFirstShift"/>.
        /// </summary>
        public static readonly DependencyProperty EndFirstShiftProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.BeginningSecondShift"/>.
        /// </summary>
        public static readonly DependencyProperty BeginningSecondShiftProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.EndSecondShift"/>.
        /// </summary>
        public static readonly DependencyProperty EndSecondShiftProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.HourHeaderStyle"/>.
        /// </summary>
        public static readonly DependencyProperty HourHeaderStyleProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.AppointmentTemplate"/>.
        /// </summary>
        public static readonly DependencyProperty AppointmentTemplateProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.DataSource"/>.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.DataSourceBeginningDatePath"/>.
        /// </summary>
        public static readonly DependencyProperty DataSourceBeginningDatePathProperty;
        /// <summary>
        /// The identifier of the property <see cref="DiaryDay.DataSourceEndDatePath"/>.
        /// </summary>
        public static readonly DependencyProperty DataSourceEndDatePathProperty;
        /// <summary>
        /// Inner fields for the logical properties.
        /// </summary>
        [Flags]
        enum Flags {
            /// <summary>
            /// Set only for the duration of NotifyAppointmentSelected.
            /// </summary>
            IsSelectedChanging = 0x00000001
        }
        /// <summary>
        /// Flags for the logical properties.
        /// </summary>
        Flags _flags;
        /// <summary>
        /// Visible hours collection.
        /// </summary>
        ObservableCollection<TimeSpan> _visibleHours;
        /// <summary>
        /// The object just to avoid creating it again again and again.
        /// </summary>
        DiaryDayHoursContainer _hoursHost;
        /// <summary>
        /// The object just to avoid creating it again again and again.
        /// </summary>
        DiaryDayAppointmentContainer _appointHost;
        /// <summary>
        /// The appointment collection helps look up all appointments quickly among all <see cref="DiaryDay.DataSource"/>.
        /// </summary>
        List<DiaryDayAppointment> _appointments;
        /// <summary>
        /// The dummpy element just to retrieve get key from data source item quickly instead of creating it again again and again.
        /// </summary>
        FrameworkElement _dummyItem;
        /// <summary>
        /// Identifier of the property <see cref="DiaryDay.SelectedItem"/>.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty;
        /// <summary>
        /// Static constructor of the class <see cref="DiaryDay"/>.
        /// </summary>
        static DiaryDay() {
            CurrentDayChangedEvent = EventManager.RegisterRoutedEvent( "CurrentDayChanged", RoutingStrategy.Bubble, typeof( RoutedPropertyChangedEventHandler<DateTime> ), typeof( DiaryDay ) );
            // DateTime.Today is read once in the static constructor, so every instance defaults to
            // the day the type was first used, not the day it was created.
            CurrentDayProperty = DependencyProperty.Register( "CurrentDay", typeof( DateTime ), typeof( DiaryDay ), new FrameworkPropertyMetadata( DateTime.Today, OnCurrentDayChanged ) );
            // The default 30 minutes already passes CoerceInterval unchanged.
            IntervalProperty = DependencyProperty.Register( "Interval", typeof( TimeSpan ), typeof( DiaryDay ), new FrameworkPropertyMetadata( new TimeSpan( 0, 30, 0 ), OnIntervalChanged, CoerceInterval ) );
            BeginningFirstShiftProperty = DependencyProperty.Register( "BeginningFirstShift", typeof( TimeSpan ), typeof( DiaryDay ), new FrameworkPropertyMetadata( new TimeSpan(), OnBeginningFirstShiftChanged, CoerceBeginningFirstShift ) );
            EndFirstShiftProperty = DependencyProperty.Register( "EndFirstShift", typeof( TimeSpan ), typeof( DiaryDay ), new FrameworkPropertyMetadata( new TimeSpan(14, 0, 0), OnEndFirstShiftChanged, CoerceEndFirstShift ) );
            BeginningSecondShiftProperty = DependencyProperty.Register( "BeginningSecondShift", typeof( TimeSpan ), typeof( DiaryDay ), new FrameworkPropertyMetadata( new TimeSpan(17, 0, 0), OnBeginningSecondShiftChanged, CoerceBeginningSecondShift ) );
            EndSecondShiftProperty = DependencyProperty.Register( "EndSecondShift", typeof( TimeSpan ), typeof( DiaryDay ), new FrameworkPropertyMetadata( new TimeSpan(20, 0, 0), OnEndSecondShiftChanged, CoerceEndSecondShift ) );
            HourHeaderStyleProperty = DependencyProperty.Register("HourHeaderStyle", typeof(Style), typeof(DiaryDay), new FrameworkPropertyMetadata(null));
            AppointmentTemplateProperty = DependencyProperty.Register("AppointmentTemplate", typeof(DataTemplate), typeof(DiaryDay), new FrameworkPropertyMetadata(null, OnAppointmentTemplateChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(DiaryDay), new FrameworkPropertyMetadata(null, OnDataSourceChanged));
            DataSourceBeginningDatePathProperty = DependencyProperty.Register("DataSourceBeginningDatePath", typeof(PropertyPath), typeof(DiaryDay), new FrameworkPropertyMetadata(null, OnDataSourceBeginningDatePathChanged));
            DataSourceEndDatePathProperty = DependencyProperty.Register("DataSourceEndDatePath", typeof(PropertyPath), typeof(DiaryDay), new FrameworkPropertyMetadata(null, OnDataSourceEndDatePathChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiaryDay), new FrameworkPropertyMetadata(typeof(DiaryDay)));
            
            // Routed events
            SelectionChangedEvent = EventManager.RegisterRoutedEvent( 
                "SelectionChanged", 
                RoutingStrategy.Bubble, 
                typeof(System.Windows.Controls.SelectionChangedEventHandler),
                typeof(DiaryDay));
            
            // Logical property metadata
            SelectedItemProperty = DependencyProperty.Register(
                "SelectedItem",
                typeof(object),
                typeof(DiaryDay),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null ) );
            
            // Commands
            _nextDayCommand = new RoutedCommand( "NextDay", typeof( DiaryDay ) );
            // Registers next day command
            CommandManager.RegisterClassCommandBinding( typeof( DiaryDay ), new CommandBinding( NextDayCommand, OnExecuteNextDayCommand ) );
            // Key.Next is Page Down and Key.Prior is Page Up; class bindings apply to every
            // DiaryDay instance.
            CommandManager.RegisterClassInputBinding( typeof( DiaryDay ), new InputBinding( NextDayCommand, new KeyGesture( System.Windows.Input.Key.Next ) ) );
            _previousDayCommand = new RoutedCommand( "PreviousDay", typeof( DiaryDay ) );
            CommandManager.RegisterClassCommandBinding( typeof( DiaryDay ), new CommandBinding( PreviousDayCommand, OnExecutePreviousDayCommand ) );
            CommandManager.RegisterClassInputBinding( typeof( DiaryDay ), new InputBinding( PreviousDayCommand, new KeyGesture( System.Windows.Input.Key.Prior ) ) );
        }
        /// <summary>
        /// Initialize field.
        /// </summary>
        public DiaryDay(  ) {
            // The list is created here because DataSource and CurrentDay callbacks can run before
            // any template is applied.
            _appointments = new List<DiaryDayAppointment>();
        }
        /// <summary>
        /// This event occurs when template is applied.
        /// </summary>
        public override void OnApplyTemplate(  ) {
            base.OnApplyTemplate(  );
            // Every new template rebuilds the hour list and moves the existing appointment
            // controls into the new host.
            AttachToVisualTree();
        }
        /*---------------------------------*/
        /*        Define the property      */
        /*---------------------------------*/
        #region CLR properties wrapper
        /// <summary>
        /// Gets the command can navigate to next day.
        /// </summary>
        public static RoutedCommand NextDayCommand {
            get {
                return _nextDayCommand;
            }
        }
        /// <summary>
        /// Gets the command can navigate to previous day.
        /// </summary>
        public static RoutedCommand PreviousDayCommand {
            get {
                return _previousDayCommand;
            }
        }
        /// <summary>
        /// The routed command's processing method that navigates to next day.
        /// </summary>
        /// <param name="target">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="args">Arguments of event.</param>
        static void OnExecuteNextDayCommand( object target, ExecutedRoutedEventArgs args ) {
            DiaryDay diary = (DiaryDay)target;
            // AddDays keeps the time of day; stepping past DateTime.MaxValue or MinValue throws
            // ArgumentOutOfRangeException.
            diary.CurrentDay = diary.CurrentDay.AddDays( 1 );
        }
        /// <summary>
        /// The routed command's processing method that navigates to previous day.
        /// </summary>
        /// <param name="target">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="args">Arguments of event.</param>
        static void OnExecutePreviousDayCommand( object target, ExecutedRoutedEventArgs args ) {
            DiaryDay diary = (DiaryDay)target;
            diary.CurrentDay = diary.CurrentDay.AddDays( -1 );
        }

        /// <summary>
        /// Occurs when <see cref="DiaryDay.CurrentDay"/> property is changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<DateTime> CurrentDayChanged {
            add {
                AddHandler( CurrentDayChangedEvent, value );
            }
            remove {
                RemoveHandler( CurrentDayChangedEvent, value );
            }
        }
        /// <summary>
        /// Occurs when the collection of the selected items changes. 
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }
        /// <summary>
        /// The day currently being shown.
        /// </summary>
        [
        Bindable( true ),
        Description( "The day currently being shown" ),
        Category( "Common")
        ]
        public DateTime CurrentDay {
            get {
                return (DateTime)GetValue( CurrentDayProperty );
            }
            set {
                SetValue( CurrentDayProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="DiaryDay.CurrentDayChanged"/> event.
        /// </summary>
        /// <param name="d">The instance of <see cref="DiaryDay"/>.</param>
        /// <param name="e">The arguments of the event.</param>
        static void OnCurrentDayChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            DiaryDay diary = (DiaryDay)d;
            DateTime oldValue = (DateTime)e.OldValue;
            DateTime newValue = (DateTime)e.NewValue;
            // Only a change of calendar day counts, so moving CurrentDay within the same day
            // neither reloads appointments nor raises CurrentDayChanged.
            if( DiaryDateHelper.CompareYearMonthDay( oldValue, newValue ) != 0 ) {
                DiaryDayAppointment selectedAppointment = diary.SelectedItem as DiaryDayAppointment;
                // The selected appointment's control is about to be discarded by the rebuild, so
                // its selection is cleared first.
                if( selectedAppointment != null )
                    selectedAppointment.IsSelected = false;
                diary.UpdateDataSource();
                // The event is raised after the rebuild, so handlers already see the new day's
                // appointments.
                diary.OnCurrentDayChanged( new RoutedPropertyChangedEventArgs<DateTime>( oldValue, newValue, CurrentDayChangedEvent ) );
            }
        }
        /// <summary>
        /// Raises the <see cref="DiaryDay.CurrentDayChanged"/> event.
        /// </summary>
        /// <param name="e">Arguments of the event.</param>
        protected void OnCurrentDayChanged( RoutedPropertyChangedEventArgs<DateTime> e ) {
            RaiseEvent( e );
        }
        /// <summary>
        /// Represents the interval has a tickmark between all visible rows of <see cref="DiaryDay"/>.
        /// </summary>
        [
        Bindable( true ),
        Description( "Represents the interval has a tickmark between all visible rows" ),
        Category( "Common" )
        ]
        public TimeSpan Interval {
            get {
                return (TimeSpan)GetValue( IntervalProperty );
            }
            set {
                SetValue( IntervalProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="DiaryDay.Interval"/> property. It is just to recreate visible hour collection.
        /// </summary>
        /// <param name="element">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="args">Arguments of the handler.</param>
        static void OnIntervalChanged( DependencyObject element, DependencyPropertyChangedEventArgs args ) {
            TimeSpan newValue = (TimeSpan)args.NewValue;
            TimeSpan oldValue = (TimeSpan)args.OldValue;
            if( newValue != oldValue ) {
                DiaryDay diary = (DiaryDay)element;
                diary.InvalidateVisibleHours();
            }
        }
        /// <summary>
        /// Coerces the value of <see cref="Interval"/> property.
        /// Hours are dropped, minutes are raised until they divide an hour, and an empty interval becomes 30 minutes.
        /// </summary>
        /// <param name="element">Unused.</param>
        /// <param name="value">Value.</param>
        /// <returns>Coerced value.</returns>
        static object CoerceInterval( DependencyObject element, object value ) {
            TimeSpan interval = (TimeSpan)value;
            // Days, hours and milliseconds are dropped, so 1:15 becomes 15 minutes and an exact
            // 1:00 becomes zero, which is then replaced by 30 minutes.
            interval = new TimeSpan(0, interval.Minutes, interval.Seconds);
            // Only a whole number of minutes that does not divide an hour is raised a minute at a
            // time to the next divisor, so 7 minutes becomes 10, 25 becomes 30, and 45 climbs to
            // 60, which rolls Minutes to 0 and ends up as 30 minutes below.
            while (interval.Minutes > 0 && 60 % interval.Minutes > 0)
            {
                // An interval with seconds keeps its minutes unchanged, so 7 minutes 30 seconds
                // stays 7 minutes 30 seconds.
                if (interval.Seconds > 0)
                {
                    break;
                }
                interval = interval.Add(new TimeSpan(0, 1, 0));
                // Stepping from 59 to 60 minutes yields one hour with Minutes 0, and the loop ends
                // here instead of running on.
                if (interval.Minutes == 0) break;
            }
            // After this the interval is always positive, which the stepping loops in
            // CreateVisibleHoursCollection need in order to end.
            if (interval.Minutes == 0 && interval.Seconds == 0)
            {
                interval = new TimeSpan(0, 30, 0);
            }
            return interval;
        }
        /// <summary>
        /// Represents beginning of first shift.
        /// </summary>
        [
        Bindable( true ),
        Description( "Represents beginning of first shift" ),
        Category( "Layout" )
        ]
        public TimeSpan BeginningFirstShift {
            get {
                return (TimeSpan)GetValue( BeginningFirstShiftProperty );
            }
            set {
                SetValue( BeginningFirstShiftProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="BeginningFirstShift"/> property.
        /// Specially, it will coerce value of <see cref="EndFirstShift"/> to makes a fit, as well as <see cref="BeginningSecondShift"/>
        /// </summary>
        /// <param name="element">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="args">Arguments of the handler.</param>
        static void OnBeginningFirstShiftChanged( DependencyObject element, DependencyPropertyChangedEventArgs args ) {
            // The order follows the dependency chain: EndFirstShift is checked against the new
            // beginning, BeginningSecondShift against that end, and EndSecondShift against that
            // beginning; another order would compare against stale values.
            element.CoerceValue( EndFirstShiftProperty );
            element.CoerceValue( BeginningSecondShiftProperty );
            element.CoerceValue( EndSecondShiftProperty );
            DiaryDay diary = (DiaryDay)element;
            diary.InvalidateVisibleHours();
        }
        /// <summary>
        /// Coerces the value of <see cref="BeginningFirstShift"/> property.
        /// The value must be truncated seconds since it is not used.
        /// </summary>
        /// <param name="element">Unused.</param>
        /// <param name="value">Value.</param>
        /// <returns>Truncated value.</returns>
        static object CoerceBeginningFirstShift( DependencyObject element, object value ) {
            return TruncateTimeSpan((TimeSpan)value);
        }
        /// <summary>
        /// Represents end of first shift.
        /// </summary>
        [
        Bindable( true ),
        Description( "Represents end of first shift" ),
        Category( "Layout" )
        ]
        public TimeSpan EndFirstShift {
            get {
                return (TimeSpan)GetValue( EndFirstShiftProperty );
            }
            set {
                SetValue( EndFirstShiftProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="EndFirstShift"/> property.
        /// Specially, it will coerce value of <see cref="BeginningSecondShift"/> to makes a fit, as well as <see cref="EndSecondShift"/>
        /// </summary>
        /// <param name="element">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="args">Arguments of the handler.</param>
        static void OnEndFirstShiftChanged( DependencyObject element, DependencyPropertyChangedEventArgs args ) {
            // BeginningSecondShift must be coerced before EndSecondShift, because the latter is
            // clamped to the former.
            element.CoerceValue( BeginningSecondShiftProperty );
            element.CoerceValue( EndSecondShiftProperty );
            DiaryDay diary = (DiaryDay)element;
            diary.InvalidateVisibleHours();
        }
        /// <summary>
        /// Coerces the value of <see cref="EndFirstShift"/> property
        /// A value earlier than <see cref="BeginningFirstShift"/> is moved 4 hours later.
        /// </summary>
        /// <param name="element">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="value">Value.</param>
        /// <returns>Coerced value.</returns>
        static object CoerceEndFirstShift( DependencyObject element, object value ) {
            DiaryDay diary = element as DiaryDay;
            TimeSpan endFirstShift = TruncateTimeSpan( (TimeSpan)value );
            // The value is moved only once and not checked again: with a beginning of 9:00, an end
            // of 7:00 becomes 11:00.
            if( endFirstShift < diary.BeginningFirstShift ) {
                endFirstShift = endFirstShift.Add( new TimeSpan( 4, 0, 0 ) );
            }
            return endFirstShift;
        }
        /// <summary>
        /// Represents beginning of second shift.
        /// </summary>
        [
        Bindable( true ),
        Description( "Represents beginning of second shift" ),
        Category( "Layout" )
        ]
        public TimeSpan BeginningSecondShift {
            get {
                return (TimeSpan)GetValue( BeginningSecondShiftProperty );
            }
            set {
                SetValue( BeginningSecondShiftProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="BeginningSecondShift"/> property.
        /// Specially, it will coerce value of <see cref="EndSecondShift"/> to makes a fit.
        /// </summary>
        /// <param name="element">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="args">Arguments of the handler.</param>
        static void OnBeginningSecondShiftChanged( DependencyObject element, DependencyPropertyChangedEventArgs args ) {
            element.CoerceValue( EndSecondShiftProperty );
            DiaryDay diary = (DiaryDay)element;
            diary.InvalidateVisibleHours();
        }
        /// <summary>
        /// Coerces the value of <see cref="BeginningSecondShift"/> property.
        /// The value must not be earlier than <see cref="EndFirstShift"/>.
        /// </summary>
        /// <param name="element">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="value">Value.</param>
        /// <returns>Value not earlier than <see cref="EndFirstShift"/>.</returns>
        static object CoerceBeginningSecondShift( DependencyObject element, object value ) {
            DiaryDay diary = element as DiaryDay;
            TimeSpan beginningSecondShift = TruncateTimeSpan( (TimeSpan)value );
            // An overlapping second shift is pulled up to the end of the first, so with
            // EndFirstShift at 14:00 a requested 12:00 becomes 14:00.
            if( beginningSecondShift < diary.EndFirstShift ) {
                beginningSecondShift = diary.EndFirstShift;
            }
            return beginningSecondShift;
        }
        /// <summary>
        /// Represents end of second shift.
        /// </summary>
        [Bindable( true ),
        Description( "Represents end of second shift" ),
        Category( "Layout" )]
        public TimeSpan EndSecondShift {
            get {
                return (TimeSpan)GetValue( EndSecondShiftProperty );
            }
            set {
                SetValue( EndSecondShiftProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="EndSecondShift"/> property.
        /// </summary>
        /// <param name="element">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="args">Arguments of the handler.</param>
        static void OnEndSecondShiftChanged( DependencyObject element, DependencyPropertyChangedEventArgs args ) {
            DiaryDay diary = (DiaryDay)element;
            diary.InvalidateVisibleHours();
        }
        /// <summary>
        /// Coerces the value of <see cref="EndSecondShift"/> property.
        /// The value must not be earlier than <see cref="BeginningSecondShift"/>.
        /// </summary>
        /// <param name="element">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="value">Value.</param>
        /// <returns>Value not earlier than <see cref="BeginningSecondShift"/>.</returns>
        static object CoerceEndSecondShift( DependencyObject element, object value ) {
            DiaryDay diary = element as DiaryDay;
            TimeSpan endSecondShift = TruncateTimeSpan( (TimeSpan)value );
            if( endSecondShift < diary.BeginningSecondShift ) {
                endSecondShift = diary.BeginningSecondShift;
            }
            return endSecondShift;
        }
        /// <summary>
        /// Represents style of <see cref="DiaryDayHourHeader"/>.
        /// </summary>
        [Bindable( true ),
        Description( "Represents style of each hour header"),
        Category("Appearance")]
        public Style HourHeaderStyle {
            get {
                return (Style)base.GetValue(HourHeaderStyleProperty);
            }
            set {
                base.SetValue(HourHeaderStyleProperty, value);
            }
        }
        /// <summary>
        /// Represents template of an appointment.
        /// </summary>
        [Bindable( true ),
        Description( "Represents template of an appointment" ),
        Category("Common")]
        public DataTemplate AppointmentTemplate {
            get {
                return (DataTemplate)base.GetValue(AppointmentTemplateProperty);
            }
            set {
                base.SetValue(AppointmentTemplateProperty, value);
            }
        }
        /// <summary>
        /// The handler of <see cref="AppointmentTemplate"/> property.
        /// It makes no change.
        /// </summary>
        /// <param name="d">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="e">Arguments of the handler.</param>
        static void OnAppointmentTemplateChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            if( !(d is DiaryDay) ) return;
            DataTemplate dataTemplate = (DataTemplate)(e.NewValue);
        }
        /// <summary>
        /// Represents a data source providing appointments.
        /// </summary>
        [
        Bindable( true ),
        Description( "Represents a data source providing appointments" ),
        Category( "Common" )
        ]
        public IEnumerable DataSource {
            get {
                return (IEnumerable)GetValue( DataSourceProperty );
            }
            set {
                SetValue( DataSourceProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="DataSource"/> property.
        /// It is to unregister/register event <see cref="NotifyCollectionChangedEventHandler"/>.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnDataSourceChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            DiaryDay diary = (DiaryDay)d;
            // Unregisters the event
            if( e.OldValue is INotifyCollectionChanged ) {
                // The old list is released before the new one is watched, so changes in a source
                // no longer bound are not applied to this control.
                CollectionChangedEventManager.RemoveListener( e.OldValue as INotifyCollectionChanged, diary);
            }
            // Registers the event
            if( e.NewValue is INotifyCollectionChanged ) {
                // A weak listener lets the source list outlive this control without holding it
                // alive; a source that does not notify changes is read only when UpdateDataSource
                // runs.
                CollectionChangedEventManager.AddListener( e.NewValue as INotifyCollectionChanged, diary);
            }
            // The appointments are rebuilt even when the new source is null, which leaves the
            // control empty.
            diary.UpdateDataSource();
        }
        /// <summary>
        /// Represents path to date time propert of beginning date of the <see cref="DataSource"/> item
        /// </summary>
        [
        Bindable( true ),
        Description( "Represents path to date time property of beginning date" ),
        Category( "Layout" )
        ]
        public PropertyPath DataSourceBeginningDatePath {
            get {
                return (PropertyPath)GetValue( DataSourceBeginningDatePathProperty );
            }
            set {
                SetValue( DataSourceBeginningDatePathProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="DataSourceBeginningDatePath"/> property.
        /// </summary>
        /// <param name="d">Instance of <see cref="DiaryDay"/></param>
        /// <param name="e">Arguments of the handler.</param>
        static void OnDataSourceBeginningDatePathChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            DiaryDay diary = (DiaryDay)d;
            diary.UpdateDataSource();
        }
        /// <summary>
        /// Represents path to date time propert of end date of the <see cref="DataSource"/> item
        /// </summary>
        [
        Bindable( true ),
        Description( "Represents path to date time property of end date" ),
        Category( "Layout" )
        ]
        public PropertyPath DataSourceEndDatePath {
            get {
                return (PropertyPath)GetValue( DataSourceEndDatePathProperty );
            }
            set {
                SetValue( DataSourceEndDatePathProperty, value );
            }
        }
        /// <summary>
        /// The handler of <see cref="DataSourceEndDatePath"/> property.
        /// </summary>
        /// <param name="d">Instance of <see cref="DiaryDay"/>.</param>
        /// <param name="e">Arguments of the handler.</param>
        static void OnDataSourceEndDatePathChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            DiaryDay diary = (DiaryDay)d;
            diary.UpdateDataSource();
        }
        #endregion
        /// <summary>
        /// Gets or sets the selected item of <see cref="DiaryDay"/>.
        /// </summary>
        public object SelectedItem {
            get {
                return GetValue(SelectedItemProperty);
            }
            set {
                SetValue(SelectedItemProperty, value);
            }
        }
        /// <summary>
        /// Raises the <see cref="DiaryDay.SelectionChanged"/> event.
        /// </summary>
        /// <param name="arg">Arguments of the event.</param>
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs arg)
        {
            RaiseEvent(arg);
        }
        /// <summary>
        /// Handler of event <see cref="INotifyCollectionChanged.CollectionChanged"/>.
        /// </summary>
        /// <param name="sender">Instance of <see cref="DiaryDay.DataSource"/>.</param>
        /// <param name="e">Arguments of the event.</param>
        void OnDataSourceCollectionChanged( object sender, NotifyCollectionChangedEventArgs e ) {
            switch( e.Action ) {
            case NotifyCollectionChangedAction.Add:
                // Only single-item notifications are handled; a batch of several added items
                // throws NotSupportedException.
                if( e.NewItems.Count != 1 ) throw new NotSupportedException();
                VerifyToAdd( e.NewItems[0] );
                break;
            case NotifyCollectionChangedAction.Remove:
                if( e.OldItems.Count != 1 ) throw new NotSupportedException();
                VerifyToRemove( e.OldItems[0] );
                break;
            // On reset the whole source is read again from scratch.
            case NotifyCollectionChangedAction.Reset:
                UpdateDataSource();
                break;
            case NotifyCollectionChangedAction.Replace:
                // A replacement removes the old control and appends a new one at the end of the
                // host's children.
                if( e.NewItems.Count != 1 || e.OldItems.Count != 1 ) throw new NotSupportedException();
                VerifyToRemove( e.OldItems[0] );
                VerifyToAdd( e.NewItems[0] );
                break;
            // A move changes only the position in the source, which does not affect which
            // appointments are shown, so nothing is done.
            case NotifyCollectionChangedAction.Move:
                break;
            }
        }
        /// <summary>
        /// Verifys to add an appointment to visible area.
        /// </summary>
        /// <param name="value">The item maybe added.</param>
        void VerifyToAdd( object value ) {
            DateTime? beginning = GetKeyFromDataSourceItem( value, DataSourceBeginningDatePath );
            DateTime? end = GetKeyFromDataSourceItem( value, DataSourceEndDatePath );
            // Both dates must fall on CurrentDay, so an appointment spanning midnight is never
            // shown on either day.
            if( beginning.HasValue && end.HasValue &&
                DiaryDateHelper.AreSameYearMonthDay( beginning.Value, CurrentDay )
                && DiaryDateHelper.AreSameYearMonthDay( end.Value, CurrentDay )
                ) {
                AddAppointmentControl( value, beginning.Value, end.Value );
            }
        }
        /// <summary>
        /// Verifys to remove an appointment in visible area.
        /// </summary>
        /// <param name="value">The item maybe removed.</param>
        void VerifyToRemove( object value ) {
            DateTime? beginning = GetKeyFromDataSourceItem( value, DataSourceBeginningDatePath );
            DateTime? end = GetKeyFromDataSourceItem( value, DataSourceEndDatePath );
            // Only the beginning date is matched here; RemoveAppointmentControl does nothing when
            // no control holds the item.
            if( beginning.HasValue && end.HasValue &&
                DiaryDateHelper.AreSameYearMonthDay( beginning.Value, CurrentDay ) ) {
                RemoveAppointmentControl( value );
            }
        }
        /// <summary>
        /// Updates data sources.
        /// This method resets all visible <see cref="DiaryDayAppointment"/> controls and renews creates ones with the <see cref="DiaryDay.DataSource"/>.
        /// </summary>
        void UpdateDataSource()
        {
            // Clearing first means a rebuild never shows an item twice.
            ResetAppointmentControls();
            // All three of DataSource and both date paths must be set, otherwise the control stays
            // empty after the reset.
            if (DataSource != null && DataSourceBeginningDatePath != null && DataSourceEndDatePath != null)
                foreach (object val in DataSource)
                {

                    DateTime? beginning = GetKeyFromDataSourceItem(val, DataSourceBeginningDatePath);
                    DateTime? end = GetKeyFromDataSourceItem(val, DataSourceEndDatePath);
                    if (beginning.HasValue && end.HasValue &&
                        DiaryDateHelper.AreSameYearMonthDay(beginning.Value, CurrentDay)
                        && DiaryDateHelper.AreSameYearMonthDay(end.Value, CurrentDay)
                        )
                    {
                        AddAppointmentControl(val, beginning.Value, end.Value);
                    }
                }
        }
        /// <summary>
        /// Adds an appointment control to presenter. 
        /// </summary>
        /// <param name="value">Content of the appointment.</param>
        /// <param name="beginning">Beginning of the appointment.</param>
        /// <param name="end">End of the appointment.</param>
        void AddAppointmentControl(object value, DateTime beginning, DateTime end) {
            DiaryDayAppointment appointment = new DiaryDayAppointment();
            // The source item is kept as DataContext, both for the appointment template and as the
            // key for later removal.
            appointment.DataContext = value;
            appointment.Beginning = beginning;
            appointment.End = end;
            // The control is kept in the list even before the template is applied, so
            // AttachToVisualTree can add it to the host later.
            _appointments.Add( appointment );
            // The host exists only after OnApplyTemplate; until then the control lives only in the
            // list.
            if( _appointHost != null )
                _appointHost.Children.Add( appointment );
        }
        /// <summary>
        /// Removes an appointment control from presenter.
        /// </summary>
        /// <param name="value"><see cref="DiaryDayAppointment"/> who will be removed from presenter.</param>
        void RemoveAppointmentControl( object value ) {
            DiaryDayAppointment foundedAppoint = null;
            foreach( DiaryDayAppointment appoint in _appointments ) {
                // Items are matched by reference, and only the first control holding the item is
                // removed, so an item listed twice in the source leaves one control behind.
                if( appoint.DataContext == value ) {
                    foundedAppoint = appoint;
                    break;
                }
            }
            if( foundedAppoint != null ) {
                _appointments.Remove( foundedAppoint );
                if( _appointHost != null )
                    _appointHost.Children.Remove( foundedAppoint );
            }
        }
        /// <summary>
        /// Resets all <see cref="DiaryDayAppointment"/> controls.
        /// </summary>
        void ResetAppointmentControls() {
            if( _appointHost != null )
                _appointHost.Children.Clear();
            _appointments.Clear();
        }
        /// <summary>
        /// Helper method of retrieves <see cref="DateTime"/> from a <see cref="DiaryDay.DataSource" /> item has been binded with a customized path.
        /// </summary>
        /// <param name="value">The <see cref="DiaryDay.DataSource" /> item.</param>
        /// <param name="path">The customized path help to binding to a proper property of the value.</param>
        /// <returns>A <see cref="DateTime"/> nullable in case the value is corrupted or uncorrectly formatted.</returns>
        DateTime? GetKeyFromDataSourceItem( object value, PropertyPath path ) {
            // A single element is shared by every call on this control; each call clears its
            // binding before returning, so none carries over to the next item.
            if( _dummyItem == null )
                _dummyItem = new FrameworkElement(  );
            Binding binding = new Binding(  );
            // Without a path the binding resolves to the item itself, so an item that is a
            // DateTime or a date string can serve as its own key.
            if( path != null )
                binding.Path = path;
            binding.Source = value;
            // Reading Tag right after SetBinding gives the value the path resolves to on this
            // item, which lets a PropertyPath be used without reflection of our own.
            _dummyItem.SetBinding( FrameworkElement.TagProperty, binding );
            object item = _dummyItem.Tag;
            // XML sources give nodes rather than values, so an attribute's Value or an element's
            // InnerText is taken as the date text.
            if( _dummyItem.Tag is XmlAttribute ) {
                item = ((XmlAttribute)(_dummyItem.Tag)).Value;
            } else if( _dummyItem.Tag is XmlElement ) {
                item = ((XmlElement)(_dummyItem.Tag)).InnerText;
            }
            DateTime? result = null;
            if( item is string ) {
                // A string that is not a date yields null and the item is skipped; only
                // FormatException is caught here.
                try {
                    // Day and month order is read with the culture of the control's Language, so
                    // the same text can parse to a different date under another Language.
                    result = DateTime.Parse( (string)item, Language.GetSpecificCulture().DateTimeFormat );
                } catch( FormatException ) {
                }
            } else if( item is DateTime ) {
                result = (DateTime)(_dummyItem.Tag);
            }
            // Clearing the binding stops the shared element from keeping a reference to the last
            // item.
            BindingOperations.ClearBinding( _dummyItem, FrameworkElement.TagProperty );
            return result;
        }
        /// <summary>
        /// Receiver for <see cref="INotifyCollectionChanged.CollectionChanged"/> event.
        /// </summary>
        /// <param name="managerType">Unused.</param>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument.</param>
        /// <returns></returns>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only collection-change notifications are handled; returning false tells the weak
            // event manager that any other event was not handled here.
            if (managerType == typeof(CollectionChangedEventManager))
            {
                OnDataSourceCollectionChanged( sender,  (NotifyCollectionChangedEventArgs)e);
            } else {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Invoked when an <see cref="DiaryDayAppointment"/> is selected.
        /// This method always is called by <see cref="DiaryDayAppointment"/> to indicate the object has been selected.
        /// </summary>
        /// <param name="appoint">The selected appointment.</param>
        internal void NotifyAppointmentSelected( DiaryDayAppointment appoint ) {
            // While this method is setting IsSelected on appointments, a report back from an
            // appointment is ignored, so the selection is changed and announced once.
            if (GetFlag(Flags.IsSelectedChanging))
            {
                return;
            }
            
            // A SelectedItem that is not a DiaryDayAppointment is treated as no previous selection
            // and is not reported as removed.
            var oldSelectedAppointment = this.SelectedItem as DiaryDayAppointment;
            // Selecting the already selected appointment raises no SelectionChanged.
            if( oldSelectedAppointment == appoint ) return;
            var removedItems = new List<DiaryDayAppointment>();
            var addedItems = new List<DiaryDayAppointment>();
            
            this.SetFlag(Flags.IsSelectedChanging, true);

            // Remove previous selected item.
            if (oldSelectedAppointment != null)
            {
                removedItems.Add(oldSelectedAppointment);
                oldSelectedAppointment.IsSelected = false;
               }

            // Add new selected item.
            if (appoint != null)
            {
                this.SelectedItem = appoint;
                appoint.IsSelected = true;
                addedItems.Add(appoint);
            }
            else
            {
                this.SelectedItem = null;
            }
            
            // The flag is cleared before the event is raised, so handlers may change the selection
            // again.
            this.SetFlag(Flags.IsSelectedChanging, false);
            this.OnSelectionChanged(new SelectionChangedEventArgs(SelectionChangedEvent, removedItems, addedItems));
        }
        /// <summary>
        /// The helper method to create visible hour collection.
        /// </summary>
        /// <returns>The occupied collection of TimeSpan.</returns>
        ObservableCollection<TimeSpan> CreateVisibleHoursCollection() {
            ObservableCollection<TimeSpan> collection = new ObservableCollection<TimeSpan>();
            // Both ends are included, so the defaults (0:00 to 14:00, 30 minutes) give 29 ticks
            // and 17:00 to 20:00 gives 7 more, 36 in all; an end that is off the grid is not
            // itself listed, so 8:00 to 9:45 gives 8:00, 8:30, 9:00 and 9:30.
            for( TimeSpan i = BeginningFirstShift; i <= EndFirstShift; i += Interval ) {
                collection.Add( i );
            }
            TimeSpan start = BeginningSecondShift;
            // When the second shift starts exactly where the first ends, that tick was already
            // added by the first loop, so the second loop begins one interval later to avoid a
            // duplicate row.
            if( BeginningSecondShift == EndFirstShift )
                start += Interval;
            // The start is never earlier than EndFirstShift because of the coercion, so this loop
            // only ever adds ticks after the first shift.
            for( TimeSpan o = start; o > EndFirstShift && o <= EndSecondShift; o += Interval ) {
                collection.Add( o );
            }
            return collection;
        }
        /// <summary>
        /// Attaches to current visual tree and creates some template children.
        /// </summary>
        void AttachToVisualTree() {
            _visibleHours = CreateVisibleHoursCollection();
            // Attaches to template children
            _hoursHost = GetTemplateChild( "PART_HoursHost" ) as DiaryDayHoursContainer;
            if( _hoursHost != null ) {
                // Interval and HourHeaderStyle are copied only when the template is applied;
                // InvalidateVisibleHours passes on only the new hour list.
                _hoursHost.Interval = Interval;
                _hoursHost.HourHeaderStyle = HourHeaderStyle;
                _hoursHost.VisiblesHours = _visibleHours;
            }
            if( _appointHost != null )
                _appointHost.Children.Clear();
            _appointHost = GetTemplateChild( "PART_AppointmentHost" ) as DiaryDayAppointmentContainer;
            if( _appointHost != null ) {
                _appointHost.VisiblesHours = _visibleHours;
                // Controls created before the template existed are added to the host here.
                if( _appointments.Count > 0 ) {
                    foreach( DiaryDayAppointment appoint in _appointments ) {
                        _appointHost.Children.Add( appoint );
                    }
                }
            }
        }
        /// <summary>
        /// Helper method to recreate and invalidate some components.
        /// </summary>
        void InvalidateVisibleHours() {
            // Called after each shift or interval change, so both hosts always lay out against the
            // same list.
            _visibleHours = CreateVisibleHoursCollection();
            // Update template children
            if( _hoursHost != null ) _hoursHost.VisiblesHours = _visibleHours;
            if( _appointHost != null ) _appointHost.VisiblesHours = _visibleHours;
        }
        /// <summary>
        /// Truncates seconds by convention.
        /// </summary>
        /// <param name="value">Value would be truncated.</param>
        /// <returns>Truncated value.</returns>
        static TimeSpan TruncateTimeSpan( TimeSpan value ) {
            // Only the Hours and Minutes components are kept, so days and seconds vanish: 1 day
            // 2:30:45 becomes 2:30.
            return new TimeSpan( value.Hours, value.Minutes, 0 );
        }
        /// <summary>
        /// Gets logical properties flags.
        /// </summary>
        /// <param name="flag">Flags would be got.</param>
        /// <returns>Assertion.</returns>
        bool GetFlag( Flags flag ) {
            // True only when every bit of the given flag is set.
            return (_flags & flag) == flag;
        }
        /// <summary>
        /// Sets logical properties flags.
        /// </summary>
        /// <param name="flag">Flags would be set.</param>
        /// <param name="set">Assertion for setting flags.</param>
        void SetFlag( Flags flag, bool set ) {
            if( set ) {
                _flags |= flag;
            } else {
                _flags &= ~flag;
            }
        }
    }
}
