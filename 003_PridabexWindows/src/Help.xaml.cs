/*
 * Hosts the help view and can keep the HelpController it was created with.
 */
using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.Controller;
using IOPath = System.IO.Path;

namespace Pridabex.Windows
{
	/// <summary>
	/// Interaction logic for Help.xaml
	/// </summary>
	public partial class HelpView : UserControl
	{
		private HelpController _controller;

		/// <summary>
		/// Chains to this() so the XAML loads before the controller is stored.
		/// </summary>
		internal HelpView(HelpController controller) : this()
		{
			_controller = controller;
		}

        public HelpView()
		{
			this.InitializeComponent();
		}
	}
}
