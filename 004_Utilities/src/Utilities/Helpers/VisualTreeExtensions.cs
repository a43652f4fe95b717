using System.Windows;
using System.Windows.Media;

namespace Utilities.Helpers
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first descendant of type T, searched depth first; null when there is none.
        /// </summary>
        public static T GetVisualChild<T>(this Visual parent) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i) as Visual;
                var found = child as T ?? child?.GetVisualChild<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The nearest ancestor of type T; null when there is none.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }
    }
}
