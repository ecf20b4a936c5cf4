using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.Controller;
using ixsaNex.Pridabex.Data.Bases;
using IOPath = System.IO.Path;
using ixsaNex.Pridabex.Data.Utils;

namespace Pridabex.Windows
{
	/// <summary>
	/// Interaction logic for Help.xaml
	/// </summary>
	public partial class HelpView : UserControl
	{
		private HelpController _controller;

		/// <summary>
		/// Chains to the public constructor, so the components load before the controller is kept.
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
