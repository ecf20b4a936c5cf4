// Stand-in for the DotNetProjects WPF toolkit (DotNetProjects.Input.Toolkit): Rating.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    /// <summary>
    /// Row of five stars; clicking the n-th star sets Value to n.
    /// </summary>
    public class Rating : ItemsControl
    {
        /// <summary>
        /// Fixed at five stars in this stub, unlike the toolkit's Rating, which sets the star count
        /// through its ItemCount property.
        /// </summary>
        private const int ItemCount = 5;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(Rating),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Rating)d).ShowValue()));

        public Rating()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
            for (int i = 1; i <= ItemCount; i++)
            {
                int stars = i;
                var star = new ToggleButton { Content = "\u2605", MinWidth = 22 };
                star.Click += (s, e) => { Value = stars; ShowValue(); };
                Items.Add(star);
            }
            ShowValue();
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void ShowValue()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                ((ToggleButton)Items[i]).IsChecked = Value > i;
            }
        }
    }
}
