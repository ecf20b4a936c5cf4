/*
 * Evaluates a WPF PropertyPath against an object by briefly binding a throwaway dependency object
 * to it and reading the bound value.
 */
using System.Windows;
using System.Windows.Data;

namespace Pridabex.Services.Client.Validations
{
    public static class PropertyPathHelpers
    {
        public static object Evaluate(PropertyPath path, object source)
        {
            var target = new DependencyTarget();
            var binding = new Binding
            {
                Path = path,
                Source = source,
                Mode = BindingMode.OneTime
            };

            // With a OneTime binding the value is available right after SetBinding. ClearBinding
            // then detaches the source. An unresolvable path leaves the property at its default,
            // null.
            BindingOperations.SetBinding(target, DependencyTarget.ValueProperty, binding);
            object value = target.Value;
            BindingOperations.ClearBinding(target, DependencyTarget.ValueProperty);

            return value;
        }

        private class DependencyTarget : DependencyObject
        {
            public object Value
            {
                get => GetValue(ValueProperty);
                set => SetValue(ValueProperty, value);
            }

            public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register(nameof(Value), typeof(object), typeof(DependencyTarget));
        }
    }
}
