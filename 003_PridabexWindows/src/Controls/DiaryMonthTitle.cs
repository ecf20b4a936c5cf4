/*
 * A templated control with no behaviour, styled through a default style key registered for its own
 * type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
  public class DiaryMonthTitle : Control
  {
    static DiaryMonthTitle()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DiaryMonthTitle), new FrameworkPropertyMetadata(typeof(DiaryMonthTitle)));
    }
  }
}
