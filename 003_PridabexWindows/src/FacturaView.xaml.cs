using Pridabex.Windows.Controller;
using Pridabex.Windows.Controls;
using ixsaNex.Pridabex.Data.Entities;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows
{
	/// <summary>
	/// View for Facturas
	/// </summary>
	public partial class FacturaView : UserControl
	{
		/// <summary>
		/// Stays null when the view is built through the public constructor alone.
		/// </summary>
		FacturaController _controller;

		/// <summary>
		/// Ctr.
		/// </summary>
		internal FacturaView(FacturaController controller) : this()
		{
			// this() has already run InitializeComponent, so the controls exist before the
			// controller is stored.
			this._controller = controller;
		}

		/// <summary>
		/// Ctr.
		/// </summary>
		public FacturaView()
		{
			this.InitializeComponent();
		}
	}
}
