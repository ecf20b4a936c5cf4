/*
 * WPF user control code-behind whose whole visible content is defined in its XAML markup.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;

namespace Pridabex.Windows.Controls
{
	/// <summary>
	/// Interaction logic for ServiceHistoryControl.xaml
	/// </summary>
	public partial class ServiceHistoryControl : UserControl{
        public ServiceHistoryControl(){
            // Builds the XAML content; named elements stay null until this call runs.
            InitializeComponent();
		}
	}
}
