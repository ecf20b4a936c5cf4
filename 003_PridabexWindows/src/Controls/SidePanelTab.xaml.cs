using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
	/// <summary>
	/// Interaction logic for SidePanelTab.xaml
	/// </summary>
	public partial class SidePanelTab : UserControl
	{
		public SidePanelTab()
		{
			// Builds the tab from its XAML; later constructor code should follow this call.
			this.InitializeComponent();
		}
	}
}
