using System.Windows;
using Telerik.Windows.Controls;

namespace Pridabex.Windows {
    /// <summary>
    /// Custom Telerik theme
    /// </summary>
    public class MyTheme : Theme {
        /// <summary>
        /// Initializes a new instance of the <see cref="MyTheme" /> class.
        /// </summary>
        public MyTheme() {
        }
    }
}
