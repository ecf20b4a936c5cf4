/*
 * Code-behind that only loads the PrintListView markup on construction.
 */
namespace Pridabex.Windows.Controls
{
  using System.Windows;

  public partial class PrintListView
  {
    public PrintListView()
    {
      InitializeComponent();
    }
  }
}
