/*
 * Supplies a numeric editor for the EditBoxBase framework, built on a NumericUpDown that is
 * created on first use. Minimum and Maximum live on this control and reach the editor in two ways:
 * they are copied when the editor is built, and the change callbacks forward them afterwards. This
 * means limits set before or after creation both arrive. Value is shared through a two-way
 * binding, and while IsEditing holds, each layout pass of the editor gives it focus.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Pridabex.Windows.Controls
{
    internal class EditBoxNumeric : EditBoxBase
    {
        /// <summary>
        /// Null until DefaultEditControl is first read. The change callbacks test for that and skip
        /// forwarding, and the getter copies the limits later.
        /// </summary>
        private NumericUpDown _numericUpDown;
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum),
            typeof(double),
            typeof(EditBoxNumeric),
            new FrameworkPropertyMetadata(0.0, OnMinimumChanged));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        static EditBoxNumeric()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditBoxNumeric),
                new FrameworkPropertyMetadata(typeof(EditBoxNumeric)));
        }

        private static void OnMinimumChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            var editBoxNumeric = element as EditBoxNumeric;
            if (editBoxNumeric != null)
            {
                // The property is registered as double, so NewValue is a boxed double and this
                // conversion yields a value.
                var value = args.NewValue as double?;
                if (value.HasValue)
                {
                    if (editBoxNumeric._numericUpDown != null)
                    {
                        editBoxNumeric._numericUpDown.Minimum = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Together with Minimum's default of 0, this gives the editor a starting range of 0 to
        /// 100.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum),
            typeof(double),
            typeof(EditBoxNumeric),
            new FrameworkPropertyMetadata(100.0, OnMaximumChanged));

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static void OnMaximumChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            var editBoxNumeric = element as EditBoxNumeric;
            if (editBoxNumeric != null)
            {
                var value = args.NewValue as double?;
                if (value.HasValue)
                {
                    if (editBoxNumeric._numericUpDown != null)
                    {
                        editBoxNumeric._numericUpDown.Maximum = value.Value;
                    }
                }
            }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(double),
            typeof(EditBoxNumeric),
            new FrameworkPropertyMetadata(0.0));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override UIElement DefaultEditControl
        {
            get
            {
                if (_numericUpDown == null)
                {
                    _numericUpDown = new NumericUpDown();
                    // Copying here covers limits that were set before the editor existed, which
                    // the callbacks could not forward.
                    _numericUpDown.Minimum = Minimum;
                    _numericUpDown.Maximum = Maximum;
                    _numericUpDown.KeyDown += SecondaryControl_OnTextBoxKeyDown;
                    _numericUpDown.LostKeyboardFocus += SecondaryControl_OnLostKeyboardFocus;

                    // This class registers no coercion for Value. The two-way binding updates on
                    // PropertyChanged, so each change on either side shows on the other at once.
                    Binding valueBinding = new Binding(nameof(Value));
                    valueBinding.Mode = BindingMode.TwoWay;
                    valueBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    valueBinding.Source = this;
                    _numericUpDown.SetBinding(NumericUpDown.ValueProperty, valueBinding);

                    _numericUpDown.LayoutUpdated += OnTextBoxLayoutUpdated;
                }

                return _numericUpDown;
            }
        }

        /// <summary>
        /// Unlike the decimal editor, the width is fixed at 100 and does not follow this control's
        /// Width.
        /// </summary>
        protected override Rect InitialEditControlRect => new Rect(-20, -5, 100, 30);

        private void OnTextBoxLayoutUpdated(object sender, EventArgs e)
        {
            // Runs after every layout pass, so focus is requested again each time for as long as
            // editing lasts.
            if (IsEditing)
            {
                _numericUpDown.Focus();
            }
        }
    }
}
