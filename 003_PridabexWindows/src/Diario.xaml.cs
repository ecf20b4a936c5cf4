/*
 * Hosts the scheduler diary view and can hold a DiarioController given through the internal
 * constructor. That constructor chains to the public one, so InitializeComponent and the Loaded
 * subscription run for both.
 */
using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.Controller;
namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for Diario.xaml
    /// </summary>
    public partial class Diario
    {

        #region Fields

        readonly DiarioController _controller;

        #endregion //Fields

        #region Constructor

        internal Diario(DiarioController controller) : this() { _controller = controller; }

        /// <summary>
        /// Crea una nueva instancia del objeto <see cref="Diario"/>
        /// </summary>
        public Diario()
        {
            InitializeComponent();
            Loaded += DiarioLoaded;
        }

        #endregion //Constructor

        #region Private Methods

        private void DiarioLoaded(object sender, RoutedEventArgs e)
        {
            var oldTemplate = scheduler.Template;
            scheduler.Template = oldTemplate;
        }
 
        #endregion // Private Methods
    }
}
