using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// The on-screen keyboard with digit keys only. It types into TargetUIElement through the same
    /// key handling as the alphanumeric keyboard.
    /// </summary>
    public class TecladoNumerico : TecladoAlfaNumerico
    {
        private static readonly string[] Teclas = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", ",", "Borrar" };

        public TecladoNumerico()
        {
            var keys = new UniformGrid { Columns = 3 };
            foreach (string tecla in Teclas)
                keys.Children.Add(new Button { Content = tecla, MinWidth = 50, MinHeight = 50, Margin = new Thickness(1), Focusable = false });
            Content = keys;
        }
    }
}
