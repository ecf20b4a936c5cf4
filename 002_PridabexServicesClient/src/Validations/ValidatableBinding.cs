/*
 * Connects a binding expression to a validatable view-model object, so that the element's WPF
 * validation state follows the object's IsValid. On each DataContext change it strips ".Value"
 * from the binding path to reach the object itself, moves its PropertyChanged handler from the old
 * object to the new one, and turns on AutoValidate by reflection. When IsValid changes, it marks
 * the binding invalid with the object's ErrorMessage or clears its error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pridabex.Services.Client.Validations
{
    internal class ValidatableBinding
    {
        readonly BindingExpressionBase _exprBinding;

        protected ValidatableBinding(FrameworkElement bindingTarget, DependencyProperty bindingTargetProperty, BindingExpressionBase binding)
        {
            _exprBinding = binding;
            bindingTarget.DataContextChanged += BindingTarget_DataContextChanged;
        }

        private void BindingTarget_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(_exprBinding.ParentBindingBase is Binding dataBinding))
                return;

            // For example, "Model.Name.Value" becomes "Model.Name", which points at the wrapper
            // object rather than at its value.
            var property = new PropertyPath(dataBinding.Path.Path.Replace(".Value", string.Empty));

            if (e.OldValue != null)
            {
                if (PropertyPathHelpers.Evaluate(property, e.OldValue) is INotifyPropertyChanged oldPropertyChanged)
                    oldPropertyChanged.PropertyChanged -= Validatable_PropertyChanged;
            }

            if (e.NewValue != null)
            {
                var propertyChanged = PropertyPathHelpers.Evaluate(property, e.NewValue) as INotifyPropertyChanged;
                if (propertyChanged == null)
                    return;
                propertyChanged.PropertyChanged += Validatable_PropertyChanged;

                // Reflection lets any object with an AutoValidate property take part. For
                // ValidatableObject, this makes every Value assignment validate.
                var autoProperty = propertyChanged.GetType().GetProperty("AutoValidate");
                if (autoProperty != null)
                {
                    autoProperty.SetValue(propertyChanged, true, null);
                }
            }
        }

        private void Validatable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsValid changes matter; Value and other notifications are ignored.
            if (e.PropertyName == nameof(IValidity.IsValid))
            {
                if (!(sender is IValidity validity))
                    return;

                if (validity.IsValid)
                {
                    Validation.ClearInvalid(_exprBinding);
                }
                else
                {
                    // The binding's first rule, or a default rule if it has none, is recorded on
                    // the error. The message always comes from the IValidity.
                    var validatableRule = (_exprBinding.ParentBindingBase as Binding).ValidationRules.FirstOrDefault() as ValidationRule ?? new ExceptionValidationRule();
                    Validation.MarkInvalid(_exprBinding, new ValidationError(validatableRule, _exprBinding, validity.ErrorMessage, null));
                }
            }
        }

        /// <summary>
        /// The instance is not stored anywhere; the DataContextChanged subscription on the target
        /// is what keeps it reachable.
        /// </summary>
        public static void SetBinding(FrameworkElement bindingTarget, DependencyProperty bindingTargetProperty, BindingExpressionBase binding)
        {
            new ValidatableBinding(bindingTarget, bindingTargetProperty, binding);
        }
    }

}
