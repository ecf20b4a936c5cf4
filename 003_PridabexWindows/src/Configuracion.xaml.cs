using Pridabex.Biz;
using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Controls;

namespace Pridabex.Windows
{
    /// <summary>
    /// Pantalla de configuración.
    /// </summary>
    public partial class Configuracion : UserControl
    {
        #region Constructores

        /// <summary>
        /// Define un nuevo control de configuración.
        /// </summary>
        public Configuracion()
        {
            // Only loads the XAML layout. Nothing in this class fills SampleList or navigates
            // ContentFrame.
            InitializeComponent();
        }
        #endregion
    }
}
