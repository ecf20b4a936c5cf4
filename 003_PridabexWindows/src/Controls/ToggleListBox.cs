/*
 * Lets a click on the selected list box item clear the selection. Setting the attached property
 * hooks a preview mouse handler on a ListBox, clearing it unhooks the handler, and the handler
 * acts only on clicks inside a selected item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// Attached behaviour for list boxes used as filters: with IsSelectedTroggle set, a click on the
    /// selected item clears the selection instead of keeping it.
    /// </summary>
    public static class ToggleListBox
    {
        public static readonly DependencyProperty IsSelectedTroggleProperty = DependencyProperty.RegisterAttached(
            "IsSelectedTroggle", typeof(bool), typeof(ToggleListBox), new PropertyMetadata(false, OnIsSelectedTroggleChanged));

        public static bool GetIsSelectedTroggle(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectedTroggleProperty);
        }

        public static void SetIsSelectedTroggle(DependencyObject element, bool value)
        {
            element.SetValue(IsSelectedTroggleProperty, value);
        }

        private static void OnIsSelectedTroggleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element other than a ListBox, the property is stored but does nothing.
            var listBox = d as ListBox;
            if (listBox == null)
                return;

            if ((bool)e.NewValue)
                listBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            else
                listBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listBox = (ListBox)sender;
            // Finds the item that holds the clicked element. A click on empty space gives null and
            // is left alone.
            var item = ItemsControl.ContainerFromElement(listBox, (DependencyObject)e.OriginalSource) as ListBoxItem;
            if (item != null && item.IsSelected)
            {
                listBox.SelectedItem = null;
                // Marking the click handled keeps the ListBox from selecting the same item again
                // right after.
                e.Handled = true;
            }
        }
    }
}
