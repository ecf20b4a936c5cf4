/*
 * Each rule tests one value through Check and carries the ValidationMessage to show when Check
 * returns false. IsNumericRule lets empty text pass so it can be paired with IsNotNullOrEmptyRule,
 * and EqualValueRule compares with the current Value of another ValidatableObject.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Pridabex.Services.Client.Validations
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }

    public interface IValidity
    {
        bool IsValid { get; }
        string ErrorMessage { get; }
    }

    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            // ToString lets any T be tested: whitespace-only text fails, while an int 0 passes as
            // "0".
            return value != null && !string.IsNullOrWhiteSpace(value.ToString());
        }
    }

    public class EmailRule : IValidationRule<string>
    {
        private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public string ValidationMessage { get; set; }

        public bool Check(string value)
        {
            return value != null && Email.IsMatch(value.Trim());
        }
    }

    /// <summary>
    /// Digits only; an empty value is left to IsNotNullOrEmptyRule.
    /// </summary>
    public class IsNumericRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public bool Check(string value)
        {
            return string.IsNullOrEmpty(value) || value.All(char.IsDigit);
        }
    }

    /// <summary>
    /// The value must equal that of another field, as a repeated password.
    /// </summary>
    public class EqualValueRule<T> : IValidationRule<T>
    {
        public ValidatableObject<T> Value { get; set; }

        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            // object.Equals returns true when both values are null.
            return Equals(value, Value.Value);
        }
    }
}
