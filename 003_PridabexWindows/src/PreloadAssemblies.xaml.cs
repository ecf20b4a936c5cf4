using System.Windows;

namespace Pridabex.Windows
{
    /// <summary>
    /// Precarga Assemblies que son necesarios durante la aplicación.
    /// Con esta clase lo que conseguimos es que, la carga de estas librerias no afecte a la carga de la ventana
    /// principal, de manera que no afecte al usuario.
    /// </summary>
    public partial class PreloadAssemblies
    {
        /// <summary>
        /// Only loads the XAML; nothing else happens in code here.
        /// </summary>
        public PreloadAssemblies()
        {
            InitializeComponent();
        }
    }
}
