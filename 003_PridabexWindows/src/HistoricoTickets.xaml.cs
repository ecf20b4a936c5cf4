using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows
{
	/// <summary>
	/// Interaction logic for the view that manages the Historico de Tickets
	/// </summary>
	public partial class HistoricoTickets : Window
	{
		private HistoricoTicketViewModel _vm;

		/// <summary>
		/// Default ctr.
		/// </summary>
        public HistoricoTickets()
		{
			this.InitializeComponent();
			_vm = new HistoricoTicketViewModel();
			this.DataContext = _vm;
		}

		/// <summary>
		/// Overrided ctr.
		/// </summary>
		public HistoricoTickets(CajaHistoricoRow cajaHistorico)
		{
            // This does not chain to the default constructor, so it repeats InitializeComponent
            // before creating its own view model.
            this.InitializeComponent();
			// The view model is built from the given history row.
			_vm = new HistoricoTicketViewModel(cajaHistorico);
			this.DataContext = _vm;
		}
	}
}
