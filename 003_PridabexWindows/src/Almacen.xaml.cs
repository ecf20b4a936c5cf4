/*
 * Fills a list control with menu entries read from the stored menu XML, selects the first entry
 * and keeps the given controller.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Storage;
using System.Xml;

namespace Pridabex.Windows
{
	/// <summary>
	/// Interaction logic for Almacen.xaml
	/// </summary>
	public partial class Almacen : UserControl
	{
		private AlmacenController _controller;

		public Almacen ()
		{
			InitializeComponent ();
		}

		internal Almacen (AlmacenController controller)
			: this ()
		{
			var doc = new XmlDocument { InnerXml = Storage.Storage.Menu };
			// Index 1 skips the first top-level node, such as an XML declaration, and each child
			// of the next node becomes one menu item.
			var nodos = doc.ChildNodes [1].ChildNodes.Cast<XmlNode> ();

			// A missing Page, Title or Image attribute yields null, and reading its InnerText
			// throws here.
			var list = nodos.Select (nodo => new ItemMenu {
				Page = nodo.Attributes["Page"].InnerText,
				Title = nodo.Attributes ["Title"].InnerText,
				Image = nodo.Attributes ["Image"].InnerText
			}).ToList ();

			SampleList.ItemsSource = list;
			// SelectedValue then returns the chosen item's Page string.
			SampleList.SelectedValuePath = "Page";
			SampleList.SelectedIndex = 0;

			_controller = controller;
		}
	}
}
