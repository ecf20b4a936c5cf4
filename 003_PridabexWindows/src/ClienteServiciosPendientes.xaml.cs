/*
 * Loads the XAML and binds a ClienteServiciosPendientesViewModel created for the given client Guid
 * as data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
	public partial class ClienteServiciosPendientes
	{
		internal ClienteServiciosPendientes( Guid clienteID ) {
			this.InitializeComponent();

			var vm = new ClienteServiciosPendientesViewModel( clienteID );
			this.DataContext = vm;
		}
	}
}
