using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A button with an arrow that drops down a menu. The elements written inside it in XAML are
    /// the menu items; a click outside the arrow raises the button's Click.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class SplitButton : Button
    {
        private readonly ContextMenu _menu = new ContextMenu();
        private readonly TextBlock _arrow;

        public SplitButton()
        {
            var arrow = _arrow = new TextBlock { Text = "\u25BC", Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            arrow.MouseLeftButtonDown += (s, e) =>
            {
                _menu.PlacementTarget = this;
                _menu.Placement = PlacementMode.Bottom;
                _menu.IsOpen = true;
                // Handled here, so the button is not pressed and raises no Click.
                e.Handled = true;
            };
            base.Content = arrow;
            HorizontalContentAlignment = HorizontalAlignment.Right;
        }

        public ItemCollection Items
        {
            get { return _menu.Items; }
        }

        /// <summary>
        /// A caption given as Content is shown before the arrow instead of replacing it, so the
        /// menu stays reachable.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent is string caption)
                Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { new TextBlock { Text = caption }, _arrow } };
        }
    }
}
