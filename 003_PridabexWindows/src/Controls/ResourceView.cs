/*
 * Extends ListBox with a CurrentDay date and two routed commands that move that date one day
 * forward or back. The static constructor registers the commands and their handlers once for the
 * whole class. Any ResourceView that receives NextDayCommand or PreviousDayCommand then updates
 * its own CurrentDay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridabex.Windows.Controls
{
    public class ResourceView : ListBox
    {
        /// <summary>
        /// DateTime.Today is evaluated once, when the type is initialized. That date stays the
        /// default for every instance created later in the process.
        /// </summary>
        public static readonly DependencyProperty CurrentDayProperty = DependencyProperty.Register(
            nameof(CurrentDay),
            typeof(DateTime),
            typeof(ResourceView),
            new FrameworkPropertyMetadata(DateTime.Today));

        public DateTime CurrentDay
        {
            get { return (DateTime)GetValue(CurrentDayProperty); }
            set { SetValue(CurrentDayProperty, value); }
        }

        private static RoutedCommand _nextDayCommand;
        public static RoutedCommand NextDayCommand => _nextDayCommand;

        private static RoutedCommand _previousDayCommand;
        public static RoutedCommand PreviousDayCommand => _previousDayCommand;

        static ResourceView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResourceView),
                new FrameworkPropertyMetadata(typeof(ResourceView)));

            // Each field must be set before its CommandBinding is built, because the public
            // property the binding reads simply returns this field.
            _nextDayCommand = new RoutedCommand("NextDay", typeof(ResourceView));
            CommandManager.RegisterClassCommandBinding(typeof(ResourceView),
                new CommandBinding(NextDayCommand, OnExecuteNextDayCommand));

            _previousDayCommand = new RoutedCommand("PreviousDay", typeof(ResourceView));
            CommandManager.RegisterClassCommandBinding(typeof(ResourceView),
                new CommandBinding(PreviousDayCommand, OnExecutePreviousDayCommand));
        }

        private static void OnExecuteNextDayCommand(object target, ExecutedRoutedEventArgs args)
        {
            var resourceView = (ResourceView)target;
            // AddDays keeps the time of day, so 14:00 becomes 14:00 on the next day. Stepping past
            // DateTime.MaxValue or DateTime.MinValue throws.
            resourceView.CurrentDay = resourceView.CurrentDay.AddDays(1);
        }

        private static void OnExecutePreviousDayCommand(object target, ExecutedRoutedEventArgs args)
        {
            var resourceView = (ResourceView)target;
            resourceView.CurrentDay = resourceView.CurrentDay.AddDays(-1);
        }
    }
}
