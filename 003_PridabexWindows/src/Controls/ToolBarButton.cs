/*
 * Builds the button's content once in code: a StackPanel with an image above a centred text. Each
 * is bound to this button's own Image and Text properties, so later changes show at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A toolbar button showing an Image above a Text. Either may be left unset.
    /// </summary>
    public class ToolBarButton : Button
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            nameof(Image), typeof(ImageSource), typeof(ToolBarButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(ToolBarButton), new FrameworkPropertyMetadata(string.Empty));

        public ToolBarButton()
        {
            // Stretch.None draws the picture at its own size. While Image is null, nothing is
            // drawn.
            var image = new Image { Stretch = Stretch.None };
            // Within this class, Image in an expression means the Image property, so the control's
            // SourceProperty is named with its full type.
            image.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding(nameof(Image)) { Source = this });
            var text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Text)) { Source = this });

            var panel = new StackPanel();
            panel.Children.Add(image);
            panel.Children.Add(text);
            Content = panel;
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
