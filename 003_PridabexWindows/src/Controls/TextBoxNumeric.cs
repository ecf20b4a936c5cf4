using System.Globalization;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A text box that takes a positive number with decimals. Value reads the text, and is 0 while
    /// the box is empty.
    /// </summary>
    public class TextBoxNumeric : NumericTextBoxBase
    {
        public decimal Value
        {
            get { return NumericTextRules.ToDecimal(Text, CultureInfo.CurrentCulture); }
        }

        protected override bool IsValidText(string text)
        {
            return NumericTextRules.IsNumber(text, false, CultureInfo.CurrentCulture);
        }
    }
}
