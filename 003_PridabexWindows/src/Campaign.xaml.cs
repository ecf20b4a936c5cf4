/*
 * WPF user control whose visual tree is built from its generated markup by InitializeComponent,
 * with an optional controller supplied at construction.
 */
using Telerik.Windows.Controls;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Controls;
using Pridabex.Windows.Controls.SmithHtmlEditor;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Scheduler;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Controls.Primitives;
using System.Printing;
using Microsoft.AppCenter.Crashes;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using Pridabex.Services.Client;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for Campaign.xaml
    /// </summary>
    public partial class Campaign : UserControl
    {
        /// <summary>
        /// Assigned only by the internal constructor; it stays null when the public parameterless
        /// constructor is used instead.
        /// </summary>
        private readonly CampaignController _controller;

        /// <summary>
        /// Chaining to this() builds the visual tree first, so the controller is stored only after
        /// InitializeComponent has run.
        /// </summary>
        internal Campaign(CampaignController controller) : this()
        {
            _controller = controller;
        }

        /// <summary>
        /// Needs no arguments, so the control can be created without a controller.
        /// </summary>
        public Campaign()
        {
            InitializeComponent();
        }

    }
}
