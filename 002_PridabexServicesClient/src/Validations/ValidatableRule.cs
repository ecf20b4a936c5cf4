/*
 * A WPF validation rule that, after the source value is updated, reports the state of the
 * validatable object behind the binding instead of checking the value itself.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pridabex.Services.Client.Validations
{
    public class ValidatableRule : ValidationRule
    {
        private IValidity _validity = null;

        /// <summary>
        /// At the UpdatedValue step WPF passes the BindingExpression rather than the raw value, and
        /// the rule also runs when the target is updated.
        /// </summary>
        public ValidatableRule() : base(ValidationStep.UpdatedValue, true)
        {
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is BindingExpression binding)
            {
                // The object is resolved from the path, without ".Value", on first use and then
                // reused.
                if (_validity == null)
                {
                    var property = new PropertyPath(binding.ParentBinding.Path.Path.Replace(".Value", string.Empty));
                    _validity = PropertyPathHelpers.Evaluate(property, binding.DataItem) as IValidity;
                }

                if (_validity != null)
                    return new ValidationResult(_validity.IsValid, _validity.ErrorMessage);
            }
            // When the input is not a binding expression or no IValidity is found, the value
            // counts as valid.
            return ValidationResult.ValidResult;
        }
    }
}
