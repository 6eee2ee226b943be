/*
 * Detaches FrameworkElements from a logical tree and collects them. The walk is depth-first and
 * visits each element before its children. An element that matches the optional predicate, or
 * every element when the predicate is null, is removed from its Panel parent and added to the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LANVETRO
{
    public static class PSElementCuckoo
    {
        /// <summary>
        /// A matching element whose parent is not a Panel throws, for example the child of a Border
        /// or a ContentControl. A matching element with no parent is collected as it is. Children
        /// of a collected element are still walked.
        /// </summary>
        public static void StealElements(this DependencyObject entry, IList<FrameworkElement> dest, Predicate<FrameworkElement> predicate = null)
        {
            if (entry == null)
                throw new ArgumentNullException(nameof(entry));
            if (dest == null)
                throw new ArgumentNullException(nameof(dest));

            if (entry is FrameworkElement)
            {
                FrameworkElement fe = (FrameworkElement)entry;
                if (predicate == null || predicate(fe))
                {
                    if (fe.Parent != null)
                    {
                        var plist = fe.Parent as Panel;
                        if (plist != null)
                        {
                            plist.Children.Remove(fe);
                        }
                        else
                        {
                            throw new NotSupportedException($"Невозможно удалить элемент из {fe.Parent}.");
                        }
                    }
                    dest.Add(fe);
                }
            }

            // The children are copied to a list first because detaching a match removes it from
            // this same Children collection during the loop. OfType skips children that are not
            // DependencyObjects, such as plain strings.
            foreach (var child in LogicalTreeHelper.GetChildren(entry).OfType<DependencyObject>().ToList())
            {
                StealElements(child, dest, predicate);
            }
        }
        /// <summary>
        /// Returns the collected elements as an array, in the order they were visited.
        /// </summary>
        public static FrameworkElement[] StealElements(this DependencyObject entry, Predicate<FrameworkElement> predicate = null)
        {
            List<FrameworkElement> l = new List<FrameworkElement>();
            StealElements(entry, l, predicate);
            return l.ToArray();
        }
    }
}
