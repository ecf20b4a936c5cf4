using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// Header of the main window: the icon and name of the screen shown, and on the home screen a
    /// button that closes the program.
    /// </summary>
    public partial class InfoMainPpal : UserControl
    {
        public InfoMainPpal()
        {
            InitializeComponent();
        }

        public string Caption
        {
            get { return txtCaption.Text; }
            set { txtCaption.Text = value; }
        }

        public bool BotonCerrarVisible
        {
            get { return btnCerrar.Visibility == Visibility.Visible; }
            set { btnCerrar.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void BtnCerrarClick(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
