// Stand-in for MahApps.Metro (not served by the package registry): MetroWindow is a plain WPF
// window here, without the Metro styling.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
