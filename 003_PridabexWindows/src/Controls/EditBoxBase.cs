/*
 * Shows its template's text block and, while IsEditing is true, hides it and overlays an edit
 * control in an adorner placed over this control. OnApplyTemplate finds the text block and the
 * enclosing ListViewItem, whose mouse-up is the way into edit mode; the IsEditing change callback
 * then runs InitEditMode or EndEditMode. InitEditMode builds the adorner once and reuses it, and
 * on each entry hooks the enclosing ListView and ItemsControl, which EndEditMode unhooks again.
 * Editing ends on Enter, F2 or Escape, lost focus, a ListView selection change, or a mouse-up on
 * the row outside this control.
 */
namespace Pridabex.Windows.Controls
{
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pridabex.Windows.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

internal class EditBoxBase : Control
{
	#region fields

	/// <summary>
	/// Set only through the private setter below; its change callback is what actually shows or
	/// hides the editor.
	/// </summary>
	public static DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(EditBoxBase), new FrameworkPropertyMetadata(false, OnIsEditingChanged));
	public static DependencyProperty CanEditProperty = DependencyProperty.Register("CanEdit", typeof(bool), typeof(EditBoxBase), new FrameworkPropertyMetadata(true));
	public static DependencyProperty EditingTemplateProperty = DependencyProperty.Register("EditingTemplate", typeof(DataTemplate), typeof(EditBoxBase), new FrameworkPropertyMetadata(null, OnEditingTemplateChanged));
	private EditBoxAdorner _adorner;
	private ContentPresenter _editContent;
	/// <summary>
	/// Cleared when a key ends editing; ListViewItemMouseUp reads it as a fallback for entering
	/// edit mode.
	/// </summary>
	private bool _canBeEdit;
	private bool _isMouseWithinScope;
	private ItemsControl _itemsControl;
	private ListViewItem _listViewItem;
	private ListView _lstView;
	private TextBlock _textBlock;

	#endregion
	#region events

	/// <summary>
	/// Raised before a mouse-up starts editing; a handler that sets Cancel keeps the control out of
	/// edit mode.
	/// </summary>
	public event EventHandler<CancelEventArgs> EnteringEditMode; 

	#endregion
	#region properties

	public bool IsEditing
	{
		get
		{
			return (bool)this.GetValue(IsEditingProperty);
		}

		private set
		{
			this.SetValue(IsEditingProperty, value);
		}
	}

	public bool CanEdit
	{
		get
		{
			return (bool)this.GetValue(CanEditProperty);
		}

		set
		{
			this.SetValue(CanEditProperty, value);
		}
	}

	public DataTemplate EditingTemplate
	{
		get
		{
			return (DataTemplate)this.GetValue(EditingTemplateProperty);
		}

		set
		{
			this.SetValue(EditingTemplateProperty, value);
		}
	}

	/// <summary>
	/// False when no ListViewItem was found above this control, so a row click cannot start
	/// editing.
	/// </summary>
	private bool IsParentSelected => this._listViewItem != null && this._listViewItem.IsSelected;

	#endregion
	#region methods

	/// <summary>
	/// WPF calls this only when the value really changes, so setting IsEditing to false while it is
	/// already false does not run EndEditMode again.
	/// </summary>
	private static void OnIsEditingChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
	{
		if (element is EditBoxBase editBoxBase)
			if (args.NewValue is bool newValue)
			{
				if (newValue)
				{
					editBoxBase.InitEditMode();
				}
				else
				{
					editBoxBase.EndEditMode();
				}
			}
	}

	private static void OnEditingTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (!(d is EditBoxBase control))
			return;

		var editTemplate = (DataTemplate)e.NewValue;
	}

	/// <summary>
	/// Returns early once hooked so that repeated edits don't stack handlers; EndEditMode clears
	/// the field, so the next edit looks up the ItemsControl again.
	/// </summary>
	private void HookItemsControlEvents()
	{
		// Only hook 
		if (this._itemsControl != null)
			return;

		this._itemsControl = GetDependencyPropertyFromVisualTree(this, typeof(ItemsControl)) as ItemsControl;
		if (this._itemsControl != null)
		{
			this._itemsControl.SizeChanged += this.OnCouldSwitchToNormalMode;
			this._itemsControl.AddHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(this.OnScrollViewerChanged));
			// Passing true lets the wheel handler run even after a scroll viewer has already
			// handled the event.
			this._itemsControl.AddHandler(MouseWheelEvent, new RoutedEventHandler(this.OnCouldSwitchToNormalMode), true);
		}
	}

	private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
	{
		if (this.IsEditing)
		{
		    // All three keys end editing the same way; none of them discards what was typed.
		    if (e.Key == Key.Enter || e.Key == Key.F2 || e.Key == Key.Escape)
		    {
		        this.IsEditing = false;
		        this._canBeEdit = false;
            }

		}
	}

	/// <summary>
	/// For subclasses to attach to their own edit controls; unlike OnTextBoxKeyDown it leaves
	/// _canBeEdit unchanged.
	/// </summary>
	protected void SecondaryControl_OnTextBoxKeyDown(object sender, KeyEventArgs e)
	{
		if (this.IsEditing)
			if (e.Key == Key.Enter || e.Key == Key.F2 || e.Key == Key.Escape)
				this.IsEditing = false;
	}

	protected void SecondaryControl_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
	{
		this.IsEditing = false;
	}

	private void OnCouldSwitchToNormalMode(
		object sender,
		RoutedEventArgs e)
	{
        // Do nothing
	}

	private void OnScrollViewerChanged(object sender, RoutedEventArgs args)
	{
		// Do nothing
	}

	/// <summary>
	/// Checks startObject itself first, then walks up through VisualTreeHelper parents, returning
	/// the first instance of type, or null once past the root.
	/// </summary>
	private static DependencyObject GetDependencyPropertyFromVisualTree(DependencyObject startObject, Type type)
	{
		var current = startObject;
		while (current != null)
		{
			if (type.IsInstanceOfType(current))
				break;

			current = VisualTreeHelper.GetParent(current);
		}

		return current;
	}

	private void HookTemplateParentResizeEvent()
	{
		var parentFe = this.TemplatedParent as FrameworkElement;
		if (parentFe != null)
			parentFe.SizeChanged += this.OnCouldSwitchToNormalMode;
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();

		// InitEditMode needs this part; a template without it never shows the editor.
		this._textBlock = this.GetTemplateChild("PART_TextBlockPart") as TextBlock;

		this.HookTemplateParentResizeEvent();

		// The row's mouse-up is the only path in this class that sets IsEditing to true.
		this._listViewItem = GetDependencyPropertyFromVisualTree(this, typeof(ListViewItem)) as ListViewItem;
		if (this._listViewItem != null)
			this._listViewItem.MouseUp += this.ListViewItemMouseUp;
	}

	private void InitEditMode()
	{
		if (this._textBlock == null)
			return;

		// Built on the first entry; later entries reuse the same adorner and edit control.
		if (this._adorner == null)
		{
			UIElement editControl = null;

			// An EditingTemplate wins over DefaultEditControl; its content is this control's
			// DataContext, so the template binds to the same item.
			if (this.EditingTemplate != null)
			{
				this._editContent = new CustomContentPresenter(this);
				this._editContent.ContentTemplate = this.EditingTemplate;
				this._editContent.Content = this.DataContext;
				this._editContent.LostKeyboardFocus += this._editContent_LostKeyboardFocus;
				editControl = this._editContent;
			}
			else
			{
				editControl = this.DefaultEditControl;
			}

			if (editControl != null)
				this._adorner = EditBoxAdorner.Create(this, editControl, this.InitialEditControlRect);

			// Create returns an adorner whenever it is called, so this return is taken only when
			// there is neither an EditingTemplate nor a DefaultEditControl.
			if (this._adorner == null)
				return;
		}

		this._adorner.Width = this.Width;

		// Refreshes a reused presenter so it shows the current DataContext rather than the one
		// from its first edit.
		if (this._editContent != null)
			this._editContent.Content = this.DataContext;

		// Doing this here, not in OnTemplateLoad, because the parent
		// might not be available.
		this.HookItemsControlEvents();

		// Hooked for the length of the edit so that a change of selected row ends editing.
		if (this._lstView == null)
		{
			this._lstView = GetDependencyPropertyFromVisualTree(this, typeof(ListView)) as ListView;
			this._lstView.SelectionChanged += this.LstSelectionChanged;
		}

		// Hidden rather than Collapsed keeps the text block's layout space, so the control keeps
		// its size under the adorner.
		this._textBlock.Visibility = Visibility.Hidden;
		this._adorner?.UpdateVisibility(true);
	}

	/// <summary>
	/// Leaves the adorner in its layer, only hidden, so the next InitEditMode can show it again.
	/// </summary>
	private void EndEditMode()
	{
		if (this._textBlock != null)
			this._textBlock.Visibility = Visibility.Visible;

		this._adorner?.UpdateVisibility(false);

		if (this._lstView != null)
		{
			this._lstView.SelectionChanged -= this.LstSelectionChanged;
			this._lstView = null;
		}

		if (this._itemsControl != null)
		{
			this._itemsControl.SizeChanged -= this.OnCouldSwitchToNormalMode;
			this._itemsControl.RemoveHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(this.OnScrollViewerChanged));
			// A new delegate for the same method and instance compares equal, so this removes the
			// handler added in HookItemsControlEvents.
			this._itemsControl.RemoveHandler(MouseWheelEvent, new RoutedEventHandler(this.OnCouldSwitchToNormalMode));
			this._itemsControl = null;
		}
	}

	private void _editContent_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
	{
		this.IsEditing = false;
	}

	/// <summary>
	/// Subclasses override this to wire up the PART_EditControl element from the editing template;
	/// the base does nothing with it.
	/// </summary>
	protected virtual void OnApplyEditTemplate(DependencyObject control)
	{
		return;
	}

	/// <summary>
	/// Presents the EditingTemplate and, once its template is applied, hands PART_EditControl back
	/// to the owning EditBoxBase.
	/// </summary>
	private class CustomContentPresenter : ContentPresenter
	{
		#region fields

		private EditBoxBase _edit;

		#endregion
		#region constructors

		public CustomContentPresenter(EditBoxBase edit)
		{
			this._edit = edit;
		}

		#endregion
		#region methods

		// Here, we get a chance to change the edit template for the custom needs
		// of the control (in our case, we have to hook up the events).
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			var control = this.GetTemplateChild("PART_EditControl");
			if (control != null)
				this._edit.OnApplyEditTemplate(control);
		}

		#endregion
	}

	/// <summary>
	/// Used when no EditingTemplate is set; the base returns null, which leaves InitEditMode with
	/// no editor to show.
	/// </summary>
	protected virtual UIElement DefaultEditControl => null;

	/// <summary>
	/// Where the edit control sits relative to this control; the adorner both sizes and arranges
	/// its child by this rect.
	/// </summary>
	protected virtual Rect InitialEditControlRect => new Rect(0, 0, 0, 0);

	/// <summary>
	/// Hosts one child element in the adorner layer above the edited control, and shows or hides it
	/// through measure and arrange rather than through its Visibility.
	/// </summary>
	private class EditBoxAdorner : Adorner, IDisposable
	{
		#region fields

		private UIElement _adorning;
		private bool _isVisible;
		private Rect _initialRect;
		private AdornerLayer _layer;
		private double _width;

		#endregion
		#region constructors

		public static EditBoxAdorner Create(
			UIElement adornedElement,
			UIElement adorningElement,
			Rect initialRect)
		{
			var ret = new EditBoxAdorner(
				adornedElement,
				adorningElement,
				initialRect);

			// Without an adorner layer above the element, the adorner is still returned but never
			// added, so nothing appears.
			ret._layer = AdornerLayer.GetAdornerLayer(adornedElement);
			if (ret._layer != null)
				ret._layer.Add(ret);

			return ret;
		}

		private EditBoxAdorner(
			UIElement adornedElement,
			UIElement adorningElement,
			Rect initialRect)
			: base(adornedElement)
		{
			this._adorning = adorningElement;
			this._initialRect = initialRect;
			if (this._adorning != null)
			{
				// Registers the child visually; VisualChildrenCount and GetVisualChild below
				// expose it so it renders and receives hit tests.
				this.AddVisualChild(this._adorning);
			}

			this.Focusable = true;
		}

		#endregion
		#region methods

		public void UpdateVisibility(bool isVisible)
		{
			this._isVisible = isVisible;
			// Setting the flag alone changes nothing on screen; the measure and arrange passes
			// that follow apply it.
			this.InvalidateMeasure();
		}

		public double Width
		{
			get
			{
				return this._width;
			}

			set
			{
				this._width = value;
			}
		}

		protected override Size MeasureOverride(Size constraint)
		{
			if (this._adorning == null)
				return new Size(0, 0);

			// Disabling the hidden child keeps it from taking input while it sits in a zero-size
			// rect.
			this._adorning.IsEnabled = this._isVisible;

			if (this._isVisible)
			{
				this.AdornedElement.Measure(constraint);
				this._adorning.Measure(constraint);
				// Reports the initial rect's size whatever the child asked for: with a rect of
				// 0,0,200,22 the adorner measures 200 by 22.
				return this._initialRect.Size;
			}

			return new Size(0, 0);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (this._adorning != null)
			{
				this._adorning.Arrange(this._isVisible ? this._initialRect : new Rect(0, 0, 0, 0));
			}

			return finalSize;
		}

		protected override int VisualChildrenCount => this._adorning != null ? 1 : 0;

		protected override Visual GetVisualChild(int index)
		{
			if (index == 0 && this._adorning != null)
				return this._adorning;

			return base.GetVisualChild(index);
		}

		public void Dispose()
		{
			this._layer.Remove(this);
		}

		#endregion
	}

	/// <summary>
	/// Any selection change in the hooked ListView ends editing.
	/// </summary>
	private void LstSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		this.IsEditing = false;
	}

	/// <summary>
	/// The order of checks matters: a mouse-up outside this control ends editing even when CanEdit
	/// is false, and EnteringEditMode is raised before the button check, so its handlers also see
	/// right and middle clicks.
	/// </summary>
	private void ListViewItemMouseUp(object sender, MouseButtonEventArgs e)
	{
		if (sender is ListViewItem item)
		{
			var coord = e.GetPosition(this);
			// The position is in this control's coordinates, so inside means 0 to ActualWidth and
			// 0 to ActualHeight; a mouse-up at (-3, 5) falls left of the control and ends editing.
			if (coord.X < 0 || coord.Y < 0 || coord.X > this.ActualWidth || coord.Y > this.ActualHeight)
			{
				this.IsEditing = false;
				return;
			}

			if (!this.CanEdit)
				return;

			var cancelEventArgs = new CancelEventArgs();
			this.EnteringEditMode?.Invoke(this, cancelEventArgs);
			if (cancelEventArgs.Cancel)
				return;

			if (e.ChangedButton == MouseButton.Right || e.ChangedButton == MouseButton.Middle)
				return;

			// Only a selected row enters edit mode. This runs after the button check, so right
			// and middle clicks do not start editing.
			if (this.IsParentSelected)
				this.IsEditing = true;

			if (this.IsEditing)
				return;

			// Fallback for an unselected row, taken only if nothing has handled the event yet.
			if (!e.Handled)
			{
				if (this._canBeEdit || this._isMouseWithinScope)
					this.IsEditing = true;
			}

			if (this.IsParentSelected)
				this._isMouseWithinScope = true;
		}
	}

	#endregion
}
}
