using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para GoogleImageView.xaml
    /// </summary>
    public partial class ImageView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; nothing else is set up in code.
        /// </summary>
        public ImageView()
        {
            InitializeComponent();
        }
        
    }
}
