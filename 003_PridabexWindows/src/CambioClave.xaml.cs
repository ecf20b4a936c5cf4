/*
 * Password-change dialog that focuses pbPassAnt and binds a CambioClaveViewModel, built either
 * without arguments or from an employee key.
 */
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows
{
	public partial class CambioClave
	{
		internal CambioClave() {
			this.InitializeComponent();

			this.pbPassAnt.Focus();

			var vm = new CambioClaveViewModel();
			this.DataContext = vm;
		}

        /// <summary>
        /// Same steps as above, but the view model receives this employee key.
        /// </summary>
        internal CambioClave(EmpleadoRowKey erk) {
			this.InitializeComponent();

			this.pbPassAnt.Focus();

			var vm = new CambioClaveViewModel(erk);
			this.DataContext = vm;
		}
	}
}
