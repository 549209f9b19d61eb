/*
 * A small confirmation dialog that binds its own message text and Cancel-button visibility.
 * Setting the window as its own DataContext lets the XAML bind directly to these two properties.
 * Callers read the answer from ShowDialog: OK returns true, while Cancel or closing the window
 * returns false.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyraDor
{
    /// <summary>
    /// NotifyWinow.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyWinow : Window
    {

        public static readonly DependencyProperty NotifyStringProperty = DependencyProperty.Register(
          "NotifyString",
          typeof(string),
          typeof(NotifyWinow),
          new PropertyMetadata(string.Empty)
          );

        public string NotifyString
        {
            get { return (string)GetValue(NotifyStringProperty); }
            set { SetValue(NotifyStringProperty, value); }
        }

        public static readonly DependencyProperty ShowCancelButtonProperty = DependencyProperty.Register(
          "ShowCancelButton",
          typeof(bool),
          typeof(NotifyWinow),
          new PropertyMetadata(true)
          );

        public bool ShowCancelButton
        {
            get { return (bool)GetValue(ShowCancelButtonProperty); }
            set { SetValue(ShowCancelButtonProperty, value); }
        }


        public NotifyWinow()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult  =true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
