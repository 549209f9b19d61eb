using System.Windows;
using System.Windows.Media;

namespace CyraDor.View
{
    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// The nearest ancestor of type T in the visual tree, or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
