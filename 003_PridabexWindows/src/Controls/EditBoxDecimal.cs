/*
 * Supplies a decimal editor for the EditBoxBase framework. The base class asks for
 * DefaultEditControl, which builds one TextBoxDecimal, hooks its key and focus events to the base
 * handlers, and binds its value two-way to this control's Value. While IsEditing holds, every
 * layout pass of the editor gives it keyboard focus.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Pridabex.Windows.Controls
{
    internal class EditBoxDecimal : EditBoxBase
    {
        /// <summary>
        /// Null until DefaultEditControl is first read, then reused on every later read.
        /// </summary>
        private TextBoxDecimal _textBoxDecimal;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(decimal),
            typeof(EditBoxDecimal),
            new FrameworkPropertyMetadata(0m));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        static EditBoxDecimal()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditBoxDecimal),
                new FrameworkPropertyMetadata(typeof(EditBoxDecimal)));
        }

        protected override UIElement DefaultEditControl
        {
            get
            {
                if (_textBoxDecimal == null)
                {
                    _textBoxDecimal = new TextBoxDecimal();
                    _textBoxDecimal.KeyDown += SecondaryControl_OnTextBoxKeyDown;
                    _textBoxDecimal.LostKeyboardFocus += SecondaryControl_OnLostKeyboardFocus;

                    // The binding's source is this control and it updates on PropertyChanged, so
                    // each change typed into the editor reaches Value at once, and setting Value
                    // from outside updates the editor.
                    Binding valueBinding = new Binding(nameof(Value));
                    valueBinding.Mode = BindingMode.TwoWay;
                    valueBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    valueBinding.Source = this;
                    _textBoxDecimal.SetBinding(TextBoxDecimal.ValueProperty, valueBinding);

                    _textBoxDecimal.LayoutUpdated += OnTextBoxLayoutUpdated;
                }

                return _textBoxDecimal;
            }
        }

        protected override Rect InitialEditControlRect => new Rect(5, -3, Width, 30);

        private void OnTextBoxLayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires after every layout pass, so focus is requested again and again
            // for as long as editing lasts, not only once.
            if (IsEditing)
            {
                _textBoxDecimal.Focus();
            }
        }
    }
}
