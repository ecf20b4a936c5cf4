/*
 * Opens a window for sending an SMS and binds it to a SendSmsViewModel built from the given mobile
 * number and dictionary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Reactive.Linq;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
	/// <summary>
	/// Window to send SMS
	/// </summary>
	public partial class EnvioSMS : Window
	{
		/// <summary>
		/// Ctr.
		/// </summary>
        public EnvioSMS(string telefonoMovil = "", Dictionary<string, string> dictionary = null)
		{
			this.InitializeComponent();
            // txtMensaje exists only after InitializeComponent, and it takes focus only when the
            // virtual keyboard setting is off.
            if (Parameters.Default.TecladoVirtual == false)
            {
                this.txtMensaje.Focus();
            }
			var numerosSMS = new SendSmsViewModel(telefonoMovil, dictionary);
			this.DataContext = numerosSMS;
		}


	}
}
