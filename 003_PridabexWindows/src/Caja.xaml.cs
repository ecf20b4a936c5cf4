using System.Windows.Controls;
using Pridabex.Windows.Controller;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for Caja.xaml
    /// </summary>
    public partial class Caja : UserControl
    {
        /// <summary>
        /// Chains to the parameterless constructor so the XAML is loaded before the controller is
        /// stored.
        /// </summary>
        internal Caja(CajaController controller) : this()
        {
            _controller = controller;
        }

        /// <summary>
        /// VS constructo
        /// </summary>
        public Caja()
        {
            InitializeComponent();
        }

        private CajaController _controller;
    }
}
