using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls.SmithHtmlEditor
{
    /// <summary>
    /// Editor of the HTML text of an e-mail template, edited as source text.
    /// </summary>
    public class HtmlEditor : TextBox
    {
        public HtmlEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            TextWrapping = TextWrapping.Wrap;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }
}
