/*
 * A ListBox that creates a DiaryMonthDayDetailItem container for each entry, and uses an entry
 * directly when it already is one.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
  public class DiaryMonthDayDetailContainer : ListBox
  {
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      return item is DiaryMonthDayDetailItem;
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
      return new DiaryMonthDayDetailItem();
    }

  }
}
