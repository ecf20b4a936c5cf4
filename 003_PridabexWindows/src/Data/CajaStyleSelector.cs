using ixsaNex.Pridabex.Data.Entities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Pridabex.Windows.Data
{
    /// <summary>
    /// Row style of the till history list: openings (CajaEstado.Tipo 1) in green, closings (Tipo 2)
    /// in red, and cash movements (Tipo 3) plain.
    /// </summary>
    public class CajaStyleSelector : StyleSelector
    {
        private static readonly Style Apertura = RowStyle(Brushes.Honeydew);
        private static readonly Style Cierre = RowStyle(Brushes.MistyRose);

        private static Style RowStyle(Brush background)
        {
            var style = new Style(typeof(ListViewItem));
            style.Setters.Add(new Setter(Control.BackgroundProperty, background));
            style.Seal();
            return style;
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var estado = item as CajaEstado;
            if (estado != null && estado.Tipo == 1)
                return Apertura;
            if (estado != null && estado.Tipo == 2)
                return Cierre;
            return base.SelectStyle(item, container);
        }
    }
}
