/*
 * Binds a new CajaMovimientoViewModel built from the ingreso flag as the data context.
 */
using System.Windows;
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows
{
	public partial class CajaMovimiento
	{
		internal CajaMovimiento( bool ingreso ) {
			this.InitializeComponent();
			CajaMovimientoViewModel vm = new CajaMovimientoViewModel( ingreso );
			this.DataContext = vm;

			// The height is changed only when the second-currency section is collapsed; otherwise
			// the XAML value stays.
			if( vm.SegundaMonedaVisibility == Visibility.Collapsed ) {
				this.MinHeight = 590;
			}
		}
	}
}
