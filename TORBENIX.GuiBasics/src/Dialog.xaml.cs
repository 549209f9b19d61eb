using System.Windows;

namespace TORBENIX.GuiBasics
{
    /// <summary>
    /// Interaction logic for Dialog.xaml
    /// </summary>
    public partial class Dialog : Window
    {
        /// <summary>
        /// Style of buttons displayed at the bottom of the window
        /// </summary>
        public enum ButtonType { OkCancel, Ok, YesNo, Cancel, Confirm }

        /// <summary>
        /// Icon displayed in the window
        /// </summary>
        public enum Icon { None, Question, Warning, Error, Info, Success }

        /// <summary>
        /// Static, so every dialog instance shares one reference; it stays null until some code
        /// assigns it.
        /// </summary>
        public static Window _mainWindow;

        private int key;
        /// <summary>
        /// Read-only from outside; within the shown code the backing field is never assigned, so it
        /// stays zero.
        /// </summary>
        public int Key
        {
            get { return this.key; }
        }
    }
}
