using System.Globalization;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// The text rules of the numeric boxes. They take the whole text the box would hold after a
    /// keystroke or a paste, so partial input such as "-" or "12," is accepted while typing.
    /// </summary>
    public static class NumericTextRules
    {
        /// <summary>
        /// Digits only, as in codes and postal codes. An empty text is accepted.
        /// </summary>
        public static bool IsDigits(string text)
        {
            foreach (char c in text)
            {
                if (!char.IsDigit(c))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Digits with at most one decimal separator of the culture, and a leading minus sign only
        /// when negatives are allowed. "12,5" passes in a culture with a comma separator,
        /// "12,5,1" and "1-2" do not.
        /// </summary>
        public static bool IsNumber(string text, bool allowNegative, CultureInfo culture)
        {
            string separator = culture.NumberFormat.NumberDecimalSeparator;
            string negative = culture.NumberFormat.NegativeSign;

            if (allowNegative && text.StartsWith(negative))
                text = text.Substring(negative.Length);

            int index = text.IndexOf(separator);
            if (index >= 0)
            {
                text = text.Remove(index, separator.Length);
                if (text.IndexOf(separator) >= 0)
                    return false;
            }

            return IsDigits(text);
        }

        /// <summary>
        /// The value of a text that passes IsNumber. Partial or empty input counts as 0.
        /// </summary>
        public static decimal ToDecimal(string text, CultureInfo culture)
        {
            decimal value;
            return decimal.TryParse(text, NumberStyles.Number, culture, out value) ? value : 0m;
        }
    }
}
