/*
 * A ListBoxItem whose static constructor sets its default style key to its own type, so theme
 * styles keyed to that type apply.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
  public class DiaryMonthDayDetailItem : ListBoxItem
  {
    static DiaryMonthDayDetailItem()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DiaryMonthDayDetailItem), new FrameworkPropertyMetadata(typeof(DiaryMonthDayDetailItem)));
    }
  }
}
