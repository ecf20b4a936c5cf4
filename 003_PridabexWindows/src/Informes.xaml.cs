/*
 * Hosts the reports view, which is built either on its own or with an InformeController that it
 * only stores.
 */
using Pridabex.Windows.Controller;
using ixsaNex.Pridabex.Data.Entities;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Windows.Controls.Primitives;
using Pridabex.Windows.ViewModel;
using Pridabex.Windows.Controls;

namespace Pridabex.Windows
{
	/// <summary>
	/// Main view for Informes
	/// </summary>
	public partial class Informes : UserControl
	{
		/// <summary>
		/// Stays null when the parameterless constructor is used.
		/// </summary>
		InformeController _controller;

		/// <summary>
		/// Ctr.
		/// </summary>
		public Informes()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Ctr
		/// </summary>
		internal Informes(InformeController controller) : this()
		{
			// Runs after this() has loaded the XAML content, so the controls exist before the
			// controller is assigned.
			this._controller = controller;
		}
	}
}
