/*
 * Turns a TextBox into a suggestion box. The owner fills ItemsSource, usually in answer to typing,
 * and the control shows those items in a popup list under the text. A pick from the list closes
 * the popup, sets SelectedItem and then the text, and the property callback raises the bubbling
 * SelectedItemChanged event. The down arrow hands keyboard focus from the text to the list, and
 * Escape in the list closes the popup.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A text box that lists ItemsSource below itself as suggestions. Picking one (click, or Enter
    /// on the list) sets SelectedItem and shows the item's text; typing leaves SelectedItem as it
    /// is, so the owner decides when a new search starts.
    /// </summary>
    public class AutoCompleteTextBox : TextBox
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(AutoCompleteTextBox), new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Two-way by default, so a plain binding carries the picked item back to the owner's view
        /// model.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(AutoCompleteTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectedItemChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(AutoCompleteTextBox));

        private readonly Popup _popup;
        private readonly ListBox _list;

        public AutoCompleteTextBox()
        {
            _list = new ListBox { MaxHeight = 200 };
            _list.MouseLeftButtonUp += (s, e) => Pick();
            _list.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    Pick();
                else if (e.Key == Key.Escape)
                    _popup.IsOpen = false;
            };
            // StaysOpen false closes the popup when the user clicks anywhere outside it.
            _popup = new Popup { Child = _list, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (AutoCompleteTextBox)d;
            box._list.ItemsSource = box.ItemsSource;
            // The width is read each time the source changes, so the list is at least as wide as
            // the box at that moment.
            box._popup.MinWidth = box.ActualWidth;
            // The popup opens only while this box holds keyboard focus and the new source has
            // items. Results that arrive after the user has moved on stay hidden, and an empty
            // source closes the popup.
            box._popup.IsOpen = box.IsKeyboardFocusWithin && box._list.HasItems;
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (AutoCompleteTextBox)d;
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, SelectedItemChangedEvent));
        }

        /// <summary>
        /// SelectedItem is set before the text, so a listener of TextChanged already sees the item.
        /// </summary>
        private void Pick()
        {
            var item = _list.SelectedItem;
            _popup.IsOpen = false;
            // A click on the list's empty area leaves no selected item, so the popup closes and
            // nothing else changes.
            if (item == null)
                return;

            SelectedItem = item;
            Text = item.ToString();
            CaretIndex = Text.Length;
            // Focus returns to the text box so the user can keep typing after a pick.
            Focus();
        }

        /// <summary>
        /// The down arrow moves from the text into the open list.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Down && _popup.IsOpen)
            {
                // Index 0 selects the first suggestion. Its container may not be generated yet,
                // and then only the selection moves while focus stays in the text.
                _list.SelectedIndex = 0;
                var container = _list.ItemContainerGenerator.ContainerFromIndex(0) as UIElement;
                if (container != null)
                    container.Focus();
                // Handled keeps the TextBox from also acting on the down arrow.
                e.Handled = true;
            }
        }
    }
}
