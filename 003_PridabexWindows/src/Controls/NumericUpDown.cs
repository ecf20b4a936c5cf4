using System;
using System.Globalization;
using System.Windows;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A number between Minimum and Maximum that steps by 1. Values outside the limits are
    /// brought back to the nearest limit.
    /// </summary>
    public class NumericUpDown : UpDownBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(double),
            typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum),
            typeof(double),
            typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, OnLimitChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum),
            typeof(double),
            typeof(NumericUpDown),
            new FrameworkPropertyMetadata(double.MaxValue, OnLimitChanged));

        public NumericUpDown()
        {
            ShowValue();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (NumericUpDown)d;
            return Math.Max(control.Minimum, Math.Min(control.Maximum, (double)value));
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).ShowValue();
        }

        private void ShowValue()
        {
            TextBox.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        protected override void Step(int direction)
        {
            Value += direction;
        }

        protected override void CommitText(string text)
        {
            double value;
            if (NumericTextRules.IsNumber(text, Minimum < 0, CultureInfo.CurrentCulture)
                && double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
                Value = value;
            ShowValue();
        }
    }
}
