/*
 * WPF user control code-behind whose constructor loads the control's XAML-defined layout and does
 * no further setup.
 */
using Pridabex.Biz;
using Pridabex.Services.Client;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Reactive.Linq;
using System.Runtime;

namespace Pridabex.Windows.Controls
{
    public partial class EmployeeHistoryControl : UserControl
	{
		#region Ini
		public EmployeeHistoryControl()
		{
			// Builds the elements declared in the XAML; named elements are only usable after this
			// call.
			InitializeComponent();
		}
		#endregion
	}
}
