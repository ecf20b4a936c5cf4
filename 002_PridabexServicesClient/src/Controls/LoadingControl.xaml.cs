using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pridabex.Services.Client.Controls
{
    /// <summary>
    /// Covers a screen with a progress bar and a message while its view model is busy (IsBusy).
    /// </summary>
    public partial class LoadingControl : UserControl
    {
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(LoadingControl), new PropertyMetadata(Client.Resources.Resources.COMMON_LOADINGCONTROL));

        public LoadingControl()
        {
            InitializeComponent();
            SetBinding(VisibilityProperty, new Binding("IsBusy") { Converter = new BooleanToVisibilityConverter() });
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
    }
}
