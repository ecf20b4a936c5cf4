using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.Controller;

namespace Pridabex.Windows
{
	/// <summary>
	/// Interaction logic for FormBase.xaml
	/// </summary>
	public partial class FormBase : UserControl
	{
		/// <summary>
		/// Ctr.
		/// </summary>
		public FormBase()
		{
			// The named toolbar and result parts exist only after this call.
			this.InitializeComponent();
		}
	}
}
