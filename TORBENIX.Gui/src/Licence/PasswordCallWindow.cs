using System.Windows;
using System.Windows.Controls;
using TORBENIX.Gui._0BaseGuis;

namespace TORBENIX.Gui
{
    /// <summary>
    /// Asks for the licence key after the product manager closed: its button opens the product
    /// manager again (with the main window to come back to); each showing is counted in the main
    /// window's passwordTime.
    /// </summary>
    public class PasswordCallWindow : Window
    {
        public PasswordCallWindow() : this("Please enter your Customer Account ID and serial number in the Product Manager.")
        {
        }

        public PasswordCallWindow(string message)
        {
            Title = ML.Product_Manager;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 12) });
            var open = new Button { Content = ML.Product_Manager, Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Right };
            open.Click += Open_Click;
            panel.Children.Add(open);
            Content = panel;

            var main = Session.Instance != null ? Session.Instance.GetMainWindow() : null;
            if (main != null)
                main.passwordTime++;
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            Close();
            var main = Session.Instance.GetMainWindow();
            if (main != null)
                main.OpenProductManager();
        }
    }
}
