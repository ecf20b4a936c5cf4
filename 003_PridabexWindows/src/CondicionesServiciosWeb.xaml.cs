/*
 * Shows the CondicionesServiciosWeb resource string as RTF in rtbPrivacidad.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;

using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Properties;

namespace Pridabex.Windows
{
	public partial class CondicionesServiciosWeb
	{
		internal CondicionesServiciosWeb() {
			this.InitializeComponent();
			// The string is turned into bytes with Encoding.Default and loaded as RTF into the
			// selection of the new, empty box.
			using( MemoryStream stream = new MemoryStream( System.Text.Encoding.Default.GetBytes( Properties.Resources.CondicionesServiciosWeb ) ) )
				rtbPrivacidad.Selection.Load( stream, DataFormats.Rtf );
		}
	}
}
