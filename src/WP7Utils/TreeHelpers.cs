/*
 * Extension methods walking up the visual tree: GetVisualAncestors lazily yields each parent from
 * nearest outward, stopping at the first that is null or not a FrameworkElement.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WP7Utils
{
    static class TreeHelpers
    {
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node)
        {
            var parent = node.GetVisualParent();
            while (parent != null)
            {
                yield return parent;
                parent = parent.GetVisualParent();
            }
        }
        public static FrameworkElement GetVisualParent(this FrameworkElement node)
        {
            // The as-cast turns a parent that is not a FrameworkElement into null, which ends the
            // ancestor walk.
            return VisualTreeHelper.GetParent(node) as FrameworkElement;
        }
    }
}
