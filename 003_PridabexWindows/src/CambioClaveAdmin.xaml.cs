/*
 * Loads the XAML and binds a CambioClaveAdminViewModel created from the given employee key.
 */
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows
{
	public partial class CambioClaveAdmin
	{
		internal CambioClaveAdmin( EmpleadoRowKey erk ) {
			InitializeComponent();

			var vm = new CambioClaveAdminViewModel( erk );
			DataContext = vm;
		}
	}
}
