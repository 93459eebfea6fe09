/*
 * Tests whether an element lies under a given ancestor, counting the element itself, by walking
 * upward one parent at a time until it meets the ancestor or runs out of parents. When popups are
 * followed, a popup's placement target is taken as its parent, so popup content counts as under
 * the element the popup is placed on.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Elvotix.Environment.TestTool.UI.Common.Utilities
{
    public static class TreeHelper
    {
        public static bool IsDescendantOf(DependencyObject? element, DependencyObject parent)
            => IsDescendantOf(element, parent, true);

        public static bool IsDescendantOf(DependencyObject? element,
                                          DependencyObject parent, bool recurseIntoPopup)
        {
            while (element is not null)
            {
                if (element == parent)
                    return true;

                element = GetParent(element, recurseIntoPopup);
            }

            return false;
        }

        private static DependencyObject? GetParent(DependencyObject element, bool recurseIntoPopup)
        {
            if (recurseIntoPopup
                && element is Popup popup
                && popup.PlacementTarget is DependencyObject target)
            {
                return target;
            }

            // Order of preference: visual parent, logical Parent, then TemplatedParent, for both
            // FrameworkElement and FrameworkContentElement; the first non-null wins, and null ends
            // the walk.
            return (element is Visual visual
                       ? VisualTreeHelper.GetParent(visual)
                       : null)
                   ?? (element as FrameworkElement)?.Parent
                   ?? (element as FrameworkContentElement)?.Parent
                   ?? (element as FrameworkElement)?.TemplatedParent
                   ?? (element as FrameworkContentElement)?.TemplatedParent;
        }
    }
}
