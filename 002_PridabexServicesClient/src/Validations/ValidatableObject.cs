/*
 * Wraps a value of type T with a list of rules, an error list and an IsValid flag, and raises
 * change notifications for each. Validate runs every rule against Value, collects the messages of
 * the failing rules and sets IsValid from them. When AutoValidate is on, setting Value validates
 * at once, and the optional callback then receives the new value. ErrorMessage, the first error,
 * also answers IDataErrorInfo for every column.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Pridabex.Services.Client.Validations
{
    public class ValidatableObject<T> : ObservableObject, IValidity, IDataErrorInfo
    {
        private readonly Action<T> _postSetValue;

        #region Fields

        private readonly List<IValidationRule<T>> _validations;
        private readonly ObservableCollection<string> _errors;
        private T _value;
        private bool _isValid;
        private bool _autoValidate;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts valid with no rules, so Validate on a fresh object returns true.
        /// </summary>
        public ValidatableObject()
        {
            _isValid = true;
            _autoValidate = false;
            _errors = new ObservableCollection<string>();
            _validations = new List<IValidationRule<T>>();
        }

        public ValidatableObject(Action<T> postSetValue) : this()
        {
            _postSetValue = postSetValue;
        }

        public ValidatableObject(T initial) : this()
        {
            _value = initial;
        }

        public ValidatableObject(T initial, Action<T> postSetValue) : this(postSetValue)
        {
            _value = initial;
        }

        #endregion

        #region Properties

        public List<IValidationRule<T>> Validations => _validations;
        public ObservableCollection<string> Errors => _errors;

        public T Value
        {
            get => _value;
            set
            {
                // Notification is raised even when the value is unchanged. The order is notify,
                // then validate, then the callback.
                _value = value;
                RaisePropertyChanged(nameof(Value));
                if (AutoValidate) Validate();

                _postSetValue?.Invoke(_value);
            }
        }
        public bool IsValid
        {
            get => _isValid;
            private set
            {
                _isValid = value;
                // IsValid is raised on every set, even when the value is the same, so listeners
                // such as ValidatableBinding always see the latest state.
                if (_isValid) _errors.Clear();
                RaisePropertyChanged(nameof(IsValid));
            }
        }
        public bool AutoValidate
        {
            get => _autoValidate;
            set
            {
                if (_autoValidate == value)
                    return;

                _autoValidate = value;
                RaisePropertyChanged(nameof(AutoValidate));
            }
        }

        #endregion

        #region Methods

        public bool Validate()
        {
            Clear();

            // The query is lazy and runs in the loop below, after Clear. With two rules of which
            // one fails, one message is added and IsValid becomes false. Listeners see IsValid set
            // to true by Clear before the final value.
            var errors = _validations.Where(v => !v.Check(Value))
                                     .Select(v => v.ValidationMessage);

            foreach (var e in errors)
                Errors.Add(e);

            IsValid = !Errors.Any();

            return IsValid;
        }

        public void Clear()
        {
            Errors.Clear();
            IsValid = true;
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Null when there are no errors.
        /// </summary>
        public string ErrorMessage => Errors.FirstOrDefault();

        public string Error => ErrorMessage;

        /// <summary>
        /// The column name is ignored; every property reports the same message.
        /// </summary>
        public string this[string columnName] => ErrorMessage;
    }

    #endregion
}
