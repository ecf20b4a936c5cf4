/*
 * Builds the employee view from its XAML and, through the internal constructor, keeps the
 * controller it was created with.
 */
using Pridabex.Windows.Controller;

namespace Pridabex.Windows
{
    public partial class Empleado
    {
        private EmpleadoController _controller;

        internal Empleado(EmpleadoController controller) : this()
        {
            _controller = controller;
        }

        public Empleado()
        {
            InitializeComponent();
        }
    }
}
