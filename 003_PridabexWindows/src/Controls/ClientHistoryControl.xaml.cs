/*
 * Code-behind for a WPF user control whose only behavior is building its layout from the paired
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Pridabex.Biz;
using Pridabex.Services.Client;
using Pridabex.API.Common;

using Microsoft.Win32;
using Microsoft.AppCenter.Crashes;
using NLog;

namespace Pridabex.Windows.Controls
{
    public partial class ClientHistoryControl : UserControl
    {
        #region Constructor

        public ClientHistoryControl()
        {
            // Loads the XAML layout; named elements from the markup are null until this runs.
            InitializeComponent();
        }
        #endregion Constructor
    }
}
