/*
 * Holds four client fields as plain strings (name, surnames, email and mobile) with no logic of
 * its own, forming one row of client data.
 */
namespace Pridabex.Windows.ViewModel {
	public class CampaignClienteExportRow {
		private string _clienteNombre;
		private string _clienteApellidos;
		private string _clienteEmail;
		private string _clienteMovil;

		public string ClienteNombre {
			get { return _clienteNombre; }
			set { _clienteNombre = value; }
		}
		public string ClienteApellidos {
			get { return _clienteApellidos; }
			set { _clienteApellidos = value; }
		}
		public string ClienteEmail {
			get { return _clienteEmail; }
			set { _clienteEmail = value; }
		}
		public string ClienteMovil {
			get { return _clienteMovil; }
			set { _clienteMovil = value; }
		}
	}
}
