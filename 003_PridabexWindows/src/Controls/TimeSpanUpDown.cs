/*
 * Keeps a TimeSpan Value between Minimum and Maximum and shows it as hours and minutes in the base
 * class's TextBox. CoerceValue clamps each value set, OnValueChanged redraws the text through
 * ShowValue, and Step and CommitText are the base class's ways to change Value.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A time span shown as hours and minutes ("01:30"), between Minimum and Maximum, that steps by
    /// Change.
    /// </summary>
    public class TimeSpanUpDown : UpDownBase
    {
        private const string Formato = @"hh\:mm";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(TimeSpan),
            typeof(TimeSpanUpDown),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public TimeSpanUpDown()
        {
            Minimum = TimeSpan.Zero;
            Maximum = new TimeSpan(23, 59, 0);
            Change = new TimeSpan(0, 1, 0);
            // Only a change of Value calls ShowValue, so without this call the default 00:00 would
            // never be shown.
            ShowValue();
        }

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// A new limit applies from the next change of Value.
        /// </summary>
        public TimeSpan Minimum { get; set; }

        public TimeSpan Maximum { get; set; }

        public TimeSpan Change { get; set; }

        /// <summary>
        /// Minimum is checked first. With the defaults, stepping down from 00:00 gives minus one
        /// minute, which is returned as 00:00, and stepping up from 23:59 gives 24:00, which is
        /// returned as 23:59.
        /// </summary>
        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (TimeSpanUpDown)d;
            var span = (TimeSpan)value;
            if (span < control.Minimum)
                return control.Minimum;
            return span > control.Maximum ? control.Maximum : span;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeSpanUpDown)d).ShowValue();
        }

        private void ShowValue()
        {
            TextBox.Text = Value.ToString(Formato, CultureInfo.InvariantCulture);
        }

        protected override void Step(int direction)
        {
            Value = direction > 0 ? Value + Change : Value - Change;
        }

        protected override void CommitText(string text)
        {
            TimeSpan value;
            if (TimeSpan.TryParseExact(text, Formato, CultureInfo.InvariantCulture, out value))
                Value = value;
            // This is needed after a good parse too. A value equal to the old one, as typed or
            // once clamped, calls no callback, so the typed text would stay.
            ShowValue();
        }
    }
}
