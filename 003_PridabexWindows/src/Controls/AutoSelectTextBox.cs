/*
 * A TextBox that, when AutoSelectOnFocus is true, selects all its text whenever keyboard focus
 * arrives from outside it, and makes a click on an unfocused box only focus it.
 */
namespace Pridabex.Windows.Controls
{
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pridabex.Windows.Helpers;

public class AutoSelectTextBox : TextBox
{
	#region properties

	public static readonly DependencyProperty AutoSelectOnFocusProperty = DependencyProperty.Register("AutoSelectOnFocus", typeof(bool), typeof(AutoSelectTextBox), new UIPropertyMetadata(false));

	public bool AutoSelectOnFocus
	{
		get
		{
			return (bool)this.GetValue(AutoSelectOnFocusProperty);
		}

		set
		{
			this.SetValue(AutoSelectOnFocusProperty, value);
		}
	}

	#endregion
	#region constructors

	public AutoSelectTextBox()
	{
	}

	#endregion
	#region methods

	protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
	{
		base.OnPreviewGotKeyboardFocus(e);

		// Focus moving between elements inside the box keeps the current selection.
		if (this.AutoSelectOnFocus && !TreeHelper.IsDescendantOf(e.OldFocus as DependencyObject, this))
			this.SelectAll();
	}

	protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnPreviewMouseLeftButtonDown(e);

		if (!this.AutoSelectOnFocus)
			return;

		if (!this.IsKeyboardFocusWithin)
		{
			this.Focus();
			// Handling the click stops the TextBox from placing the caret, which would undo the
			// select-all.
			e.Handled = true;
		}
	}

	#endregion
}
}
