/*
 * Code-behind for the WPF user control Prevision: the parameterless constructor loads its XAML,
 * and the internal constructor chains to it before keeping the controller.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Pridabex.Windows.Controller;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para PrevisionView.xaml
    /// </summary>
    public partial class Prevision : UserControl
    {
        #region Miembros privados

        PrevisionController _controller;

        #endregion

        #region Constructores

        /// <summary>
        /// this() runs InitializeComponent first, so the controls exist before the controller is
        /// stored.
        /// </summary>
        internal Prevision(PrevisionController controller) : this()
        {
            _controller = controller;
        }

        public Prevision()
        {
            InitializeComponent();
        }

        #endregion

    }
}
