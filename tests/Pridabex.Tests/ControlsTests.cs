using System.Globalization;
using Pridabex.Windows.Controls;
using Xunit;

namespace Pridabex.Tests
{
    // The text rules of the numeric boxes (TextBoxDecimal, TextBoxNumeric, NumericUpDown and
    // TextBoxOnlyNumeric). They judge the whole text the box would hold after a keystroke, so
    // partial input must pass while anything that can never become a number is refused.
    public class ControlsTests
    {
        private static readonly CultureInfo Es = new CultureInfo("es-ES");

        [Fact]
        public void AmountsTakeOneCultureSeparatorAndAMinusOnlyWhenAllowed()
        {
            Assert.True(NumericTextRules.IsNumber("12,", false, Es));
            Assert.True(NumericTextRules.IsNumber("", false, Es));
            Assert.False(NumericTextRules.IsNumber("12,5,1", false, Es));
            Assert.False(NumericTextRules.IsNumber("12.5", false, Es));
            Assert.False(NumericTextRules.IsNumber("-3", false, Es));
            Assert.True(NumericTextRules.IsNumber("-3", true, Es));
            Assert.False(NumericTextRules.IsNumber("3-", true, Es));

            Assert.Equal(12.5m, NumericTextRules.ToDecimal("12,50", Es));
            Assert.Equal(0m, NumericTextRules.ToDecimal("-", Es));
        }

        [Fact]
        public void CodesTakeDigitsOnly()
        {
            Assert.True(NumericTextRules.IsDigits("0042"));
            Assert.False(NumericTextRules.IsDigits("42a"));
            Assert.False(NumericTextRules.IsDigits("4 2"));
        }
    }
}
