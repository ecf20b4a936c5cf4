using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A running progress bar shown while data loads. Views show and hide it through Visibility.
    /// </summary>
    public class LoadingControl : UserControl
    {
        public LoadingControl() : this(200, 16)
        {
        }

        protected LoadingControl(double width, double height)
        {
            Content = new ProgressBar
            {
                IsIndeterminate = true,
                Width = width,
                Height = height,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
