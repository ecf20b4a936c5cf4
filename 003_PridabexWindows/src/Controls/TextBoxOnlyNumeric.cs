namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A text box for codes that takes digits only. The text keeps any leading zeros.
    /// </summary>
    public class TextBoxOnlyNumeric : NumericTextBoxBase
    {
        protected override bool IsValidText(string text)
        {
            return NumericTextRules.IsDigits(text);
        }
    }
}
