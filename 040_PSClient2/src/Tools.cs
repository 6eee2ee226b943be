/*
 * Searches upward through the WPF visual tree for an element's nearest ancestor of a given type.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PSClient2
{
    static class Tools
    {
        public static T FindParent<T>(DependencyObject from) where T: class
        {
            T results = null;
            DependencyObject parent = VisualTreeHelper.GetParent(from);
            // Recursion stops at the first match, or at the root where the parent is null and null
            // is returned.
            if (parent is T)
                results = parent as T;
            else if (parent != null)
                results = FindParent<T>(parent);
            return results;
        }
    }
}
