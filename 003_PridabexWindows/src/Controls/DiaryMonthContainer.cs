/*
 * A ListBox that gives each day item a DiaryMonthItem container, and uses an item directly when it
 * already is one.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
  public class DiaryMonthContainer : ListBox
  {
    static DiaryMonthContainer()
    {
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      return item is DiaryMonthItem;
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
      return new DiaryMonthItem();
    }

  }
}
