using Pridabex.Biz;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows
{
    /// <summary>
    /// Clase que implementa el consumo de un producto.
    /// </summary>
    public partial class ConsumoProducto : UserControl
    {
        /// <summary>
        /// Assigned only by the internal constructor. It stays null when only the public
        /// constructor is used.
        /// </summary>
        private readonly ConsumoProductoController _controller;

        #region Constructores

        /// <summary>
        /// Constructor que necesita recibir el controlador.
        /// </summary>
        /// <param name="controller">Controlador que sabe como dialogar con la bbdd.</param>
        internal ConsumoProducto(ConsumoProductoController controller) : this()
        {
            // this() runs InitializeComponent before the controller is stored.
            _controller = controller;
        }

        /// <summary>
        /// Constructor de la clase que implementa el consumo de un producto.
        /// </summary>
        public ConsumoProducto()
        {
            InitializeComponent();
        }

        #endregion
    }
}
