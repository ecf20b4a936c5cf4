/*
 * Builds a colour palette in code: sixteen fixed swatches in a four-column grid, an optional
 * transparent swatch and an optional opacity slider, stacked in one panel. The chosen colour is
 * kept in _customColor. A swatch click copies its colour, with the slider's alpha, into that
 * field, and when the picker sits directly in a ContextMenu the click also closes the menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// Palette of the colour button: a click on a swatch sets CustomColor and closes the menu the
    /// palette sits in. AllowNoColor adds a transparent swatch and AllowAlfaSideBar a slider for the
    /// colour's opacity.
    /// </summary>
    public class ColorPicker : UserControl
    {
        private static readonly Color[] Paleta =
        {
            Colors.White, Colors.LightGray, Colors.Gray, Colors.Black,
            Colors.LightPink, Colors.Red, Colors.DarkRed, Colors.Orange,
            Colors.Yellow, Colors.Gold, Colors.LightGreen, Colors.Green,
            Colors.LightBlue, Colors.Blue, Colors.DarkBlue, Colors.Purple
        };

        private readonly Button _sinColor;
        private readonly Slider _alfa;
        /// <summary>
        /// Gray is the colour CustomColor reports until a swatch is clicked or the property is set.
        /// </summary>
        private Color _customColor = Colors.Gray;

        public ColorPicker()
        {
            var swatches = new UniformGrid { Columns = 4 };
            foreach (var color in Paleta)
                swatches.Children.Add(CreateSwatch(color));

            _sinColor = CreateSwatch(Colors.Transparent);
            _sinColor.Content = "-";
            _sinColor.Visibility = Visibility.Collapsed;

            _alfa = new Slider { Minimum = 0, Maximum = 255, Value = 255, Visibility = Visibility.Collapsed };
            // Moving the slider changes only the alpha of the current colour; for example, 128
            // turns opaque red into half-transparent red without a new click.
            _alfa.ValueChanged += (s, e) => _customColor.A = (byte)_alfa.Value;

            var panel = new StackPanel { Margin = new Thickness(2) };
            panel.Children.Add(swatches);
            panel.Children.Add(_sinColor);
            panel.Children.Add(_alfa);
            Content = panel;
        }

        public Color CustomColor
        {
            get { return _customColor; }
            set
            {
                _customColor = value;
                // The slider follows the new colour's alpha. Its ValueChanged handler then writes
                // the same alpha back, so the colour is unchanged.
                _alfa.Value = value.A;
            }
        }

        public bool AllowNoColor
        {
            get { return _sinColor.Visibility == Visibility.Visible; }
            set { _sinColor.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool AllowAlfaSideBar
        {
            get { return _alfa.Visibility == Visibility.Visible; }
            set { _alfa.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private Button CreateSwatch(Color color)
        {
            var swatch = new Button { Width = 22, Height = 22, Margin = new Thickness(1), Background = new SolidColorBrush(color) };
            swatch.Click += (s, e) =>
            {
                // The transparent swatch keeps alpha 0; the others take the slider's opacity.
                var chosen = color;
                if (color != Colors.Transparent)
                    chosen.A = (byte)_alfa.Value;
                _customColor = chosen;

                // Only a ContextMenu that is the direct parent is closed; in any other host the
                // picker stays shown after a click.
                var menu = Parent as ContextMenu;
                if (menu != null)
                    menu.IsOpen = false;
            };
            return swatch;
        }
    }
}
