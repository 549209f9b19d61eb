/*
 * Modal confirm/cancel dialog: ShowDialog shows it over the main window when that window is
 * loaded, blocks until it closes and returns the choice the button handlers stored.
 */
using System.Windows;

namespace TORBENIX.GuiBasics
{
    public partial class Dialog
    {
        /// <summary>
        /// Defaults to Cancel, so closing the window without a button also returns Cancel.
        /// </summary>
        private ButtonType _result = ButtonType.Cancel;

        public Dialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks the question over the main window; Confirm when it was confirmed, else Cancel.
        /// </summary>
        public static ButtonType ShowDialog(string title, string text)
        {
            var dialog = new Dialog { Title = title };
            dialog.TB_text.Text = text;
            if (_mainWindow != null && _mainWindow.IsLoaded)
                dialog.Owner = _mainWindow;
            dialog.ShowDialog();
            return dialog._result;
        }

        private void BTN_confirm_Click(object sender, RoutedEventArgs e)
        {
            _result = ButtonType.Confirm;
            Close();
        }

        private void BTN_cancel_Click(object sender, RoutedEventArgs e)
        {
            _result = ButtonType.Cancel;
            Close();
        }
    }
}
