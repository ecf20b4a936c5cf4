// Stand-in for Telerik UI for WPF: Theme. Themes only restyle the Telerik controls, which draw
// plainly here, so a theme carries nothing.
namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }
}
