/*
 * Wraps a delegate as a validation rule with two modes: a boolean predicate paired with a fixed
 * message, or a function that returns the error message itself. Check uses whichever delegate the
 * chosen constructor set. The message-returning mode overwrites ValidationMessage on every call.
 */
namespace Pridabex.Services.Client.Validations
{
    public class ActionValidationRule<T> : IValidationRule<T>
    {
        private readonly System.Func<T, bool> _predicate;
        private readonly System.Func<T, string> _predicateWithErrorMessage;

        public string ValidationMessage { get; set; }

        public ActionValidationRule(System.Func<T, bool> predicate, string validationMessage)
        {
            _predicate = predicate;
            ValidationMessage = validationMessage;
        }

        public ActionValidationRule(System.Func<T, string> predicate)
        {
            _predicateWithErrorMessage = predicate;
        }

        public bool Check(T value)
        {
            if (_predicateWithErrorMessage != null)
            {
                ValidationMessage = _predicateWithErrorMessage.Invoke(value);

                // A null or empty message means the value passed. For example, returning "" gives
                // true, while returning "Required" gives false and leaves that text in
                // ValidationMessage.
                return string.IsNullOrEmpty(ValidationMessage);
            }

            return _predicate.Invoke(value);
        }
    }
}
