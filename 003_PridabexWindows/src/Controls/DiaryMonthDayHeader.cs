/*
 * A templated control with no logic of its own; its default style key is registered for its own
 * type so theme styles render it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
  public class DiaryMonthDayHeader : Control
  {
    static DiaryMonthDayHeader()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DiaryMonthDayHeader), new FrameworkPropertyMetadata(typeof(DiaryMonthDayHeader)));
    }
  }
}
