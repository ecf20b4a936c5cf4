using System.Windows;
using System.Windows.Interactivity; 

using Pridabex.Windows.ViewModel;
using Pridabex.Windows.DialogResults;
using Pridabex.Exceptions;
using Pridabex.API.Common.DTO;
using Pridabex.Windows.UserControls;
using Telerik.Windows.Controls;

namespace Pridabex.Windows
{
	public partial class ConfigurarPrevision
	{
		internal ConfigurarPrevision( string forecastName ) {
			this.InitializeComponent();

            // The view model is built for the forecast named forecastName.
            var vm = new ConfigurarPrevisionViewModel( forecastName );
			this.DataContext = vm;
		}
	}
}
