using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// This is a wrapper that is used to edit the last cell in the table.
    /// When you click the Add button, a new row appears, you start editing the last cell,
    /// a control appears that allows you to edit it and a new row with a new Add button appears below it.
    /// It turns out that the cell and button are in the same row and they overlap each other.
    /// This wrapper is to fix this problem.
    /// </summary>
    internal class EditBox : EditBoxBase
    {
        TextBox _textBox;

        #region DependencyProperties

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditBox), new FrameworkPropertyMetadata(string.Empty));

        #endregion


        #region Properties

        public string Text
        { 
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion


        #region Constructors

        static EditBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditBox), new FrameworkPropertyMetadata(typeof(EditBox)));
        }

        #endregion


        #region Overrides


        /// <summary>
        /// A template control that is not a TextBox leaves _textBox null, so DefaultEditControl
        /// builds its own. A template TextBox gets no Text binding here.
        /// </summary>
        protected override void OnApplyEditTemplate(DependencyObject control)
        {
            _textBox = control as TextBox;

            if (_textBox != null)
            {
                _textBox.KeyDown += SecondaryControl_OnTextBoxKeyDown;
                _textBox.LostKeyboardFocus += SecondaryControl_OnLostKeyboardFocus;
                _textBox.LayoutUpdated += OnTextBoxLayoutUpdated;
            }
        }

        protected override UIElement DefaultEditControl
        {
            get
            {
                // Created once and cached, so the handlers are never attached twice.
                if (_textBox == null)
                {
                    _textBox = new TextBox();
                    _textBox.KeyDown += SecondaryControl_OnTextBoxKeyDown;
                    _textBox.LostKeyboardFocus += SecondaryControl_OnLostKeyboardFocus;

                    // PropertyChanged pushes Text on every keystroke instead of only when focus is
                    // lost.
                    Binding binding = new Binding("Text")
                    {
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Source = this
                    };

                    _textBox.SetBinding(TextBox.TextProperty, binding);
                    _textBox.LayoutUpdated += OnTextBoxLayoutUpdated;
                }

                return _textBox;
            }
        }

        /// <summary>
        /// Placement of the editing box relative to this control; its width follows this control's
        /// Width.
        /// </summary>
        protected override Rect InitialEditControlRect => new Rect
        { 
            X = 5, 
            Y = -3, 
            Width = Width,  
            Height = 30 
        };

        #endregion


        #region Event handlers

        /// <summary>
        /// LayoutUpdated fires after any layout pass, not only this box's, so focus is taken back
        /// on each pass while editing; this is what keeps the box from losing keyboard focus.
        /// </summary>
        private void OnTextBoxLayoutUpdated(object sender, EventArgs e)
        {
            if (IsEditing && _textBox != null) 
                _textBox.Focus();
        }

        #endregion
    }
}
