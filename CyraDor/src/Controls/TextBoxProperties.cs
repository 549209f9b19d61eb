/*
 * Defines an attached string property EmptyText, empty by default, that any element can carry in
 * XAML and that is read and written through the static Get and Set pair; it has no change
 * callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyraDor.Controls
{
    class TextBoxProperties
    {
        public static readonly DependencyProperty EmptyTextProperty =
                            DependencyProperty.RegisterAttached("EmptyText",
                            typeof(string), typeof(TextBoxProperties), new FrameworkPropertyMetadata(string.Empty));       

        public static string GetEmptyText(DependencyObject obj)
        {
            return (string)obj.GetValue(EmptyTextProperty);
        }

        public static void SetEmptyText(DependencyObject obj, string value)
        {
            obj.SetValue(EmptyTextProperty, value);
        }
    }
}
