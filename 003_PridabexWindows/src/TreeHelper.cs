using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Pridabex.Windows
{
    /// <summary>
    /// Walks the visual tree up from an element or down from a container.
    /// </summary>
    public static class TreeHelper
    {
        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null && !(current is T))
                current = GetParent(current);
            return current as T;
        }

        /// <summary>
        /// True when the element or one of its ancestors has a type name ending in the text given,
        /// e.g. "PopupRoot" for an element inside a popup.
        /// </summary>
        public static bool HasVisualParentTypeEndWith(this DependencyObject element, string typeNameEnd)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                if (current.GetType().Name.EndsWith(typeNameEnd))
                    return true;
            }
            return false;
        }

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    yield return (T)child;
                foreach (T descendant in child.FindVisualChildren<T>())
                    yield return descendant;
            }
        }

        public static bool IsDescendantOf(DependencyObject element, DependencyObject parent)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                if (current == parent)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The visual parent, or the logical one for elements outside the visual tree (such as
        /// text elements inside a document).
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
