/*
 * Maps the studio's three button sets onto WPF message box buttons and shows the box. When an
 * application and main window exist, the box is owned by that window and carries its title;
 * otherwise it is unowned and has an empty caption.
 */
using System.Windows;

namespace TORBENIX.Gui
{
    public enum MessageBoxButtonEx
    {
        OK,
        OKCancel,
        YesNo
    }

    /// <summary>
    /// Message box of the studio's dialogs, shown over the main window.
    /// </summary>
    public static class DialogBox
    {
        public static MessageBoxResult Show(string text, MessageBoxButtonEx buttons)
        {
            MessageBoxButton b = buttons == MessageBoxButtonEx.OKCancel ? MessageBoxButton.OKCancel
                : buttons == MessageBoxButtonEx.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            Window owner = Application.Current != null ? Application.Current.MainWindow : null;
            return owner != null ? MessageBox.Show(owner, text, owner.Title, b) : MessageBox.Show(text, "", b);
        }
    }
}
