/*
 * Loads the XAML and binds a ConfigurarPrevisionViewModel created from the forecast name as data
 * context.
 */
using System.Windows;

using Pridabex.Windows.ViewModel;
using Telerik.Windows.Controls;

namespace Pridabex.Windows
{
	public partial class ConfigurarPrevision
	{
		internal ConfigurarPrevision( string forecastName ) {
			this.InitializeComponent();

            var vm = new ConfigurarPrevisionViewModel( forecastName );
			this.DataContext = vm;
		}
	}
}
