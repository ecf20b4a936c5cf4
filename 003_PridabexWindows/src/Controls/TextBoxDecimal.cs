using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A text box for amounts. Value follows the text as it is typed, and a new Value is shown with
    /// two decimals. Negative amounts are refused unless IsNegativeAllowed is set.
    /// </summary>
    public class TextBoxDecimal : NumericTextBoxBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(decimal),
            typeof(TextBoxDecimal),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsNegativeAllowed { get; set; }

        protected override bool IsValidText(string text)
        {
            return NumericTextRules.IsNumber(text, IsNegativeAllowed, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The text is rewritten only when it does not already read as the new value, so typing
        /// "12," keeps the comma while Value becomes 12.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (TextBoxDecimal)d;
            var value = (decimal)e.NewValue;
            if (NumericTextRules.ToDecimal(box.Text, CultureInfo.CurrentCulture) != value)
                box.Text = value.ToString("0.00", CultureInfo.CurrentCulture);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            var value = NumericTextRules.ToDecimal(Text, CultureInfo.CurrentCulture);
            if (value != Value)
                Value = value;
        }
    }
}
