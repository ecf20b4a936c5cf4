/*
 * A day container whose template may hold an inner appointments list; choosing an appointment
 * there selects the whole day in the outer list. Each time the template is applied, the selection
 * handler is moved to the newly found part, or left off if the template has no such part.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
  [TemplatePart(Name = "PART_AppointmentsHost", Type = typeof(ListBox))]
  public class DiaryMonthItem : ListBoxItem
  {
    private ListBox _appointmentsHost;

    static DiaryMonthItem()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DiaryMonthItem), new FrameworkPropertyMetadata(typeof(DiaryMonthItem)));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      AttachToVisualTree();
    }

    private void AttachToVisualTree()
    {
      // The previous host is unhooked first, so a template that is applied again does not leave a
      // handler on the old list.
      DetachToVisualTree();

      _appointmentsHost = GetTemplateChild("PART_AppointmentsHost") as ListBox;
      if (_appointmentsHost != null)
      {
        _appointmentsHost.SelectionChanged += OnAppointmentsHostSelectionChanged;
      }
    }

    private void DetachToVisualTree()
    {
      if (_appointmentsHost != null)
      {
        _appointmentsHost.SelectionChanged -= OnAppointmentsHostSelectionChanged;
        _appointmentsHost = null;
      }
    }

    private void OnAppointmentsHostSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Only added items count, so clearing the inner selection leaves the day selected.
      if (e.AddedItems.Count > 0)
      {
        IsSelected = true;
      }
    }
  }
}
