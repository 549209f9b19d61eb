/*
 * Command that opens the context menu of the Button passed as the parameter; any other parameter
 * is ignored.
 */
using CyraDor.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyraDor.View
{
    public class MenuWindowCommand : ICommand
    {
        #region ICommand 成员

        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        void ICommand.Execute(object parameter)
        {
            Button button = parameter as Button;
            // The button must have a ContextMenu set; a button without one makes this line throw.
            if (button != null)
                button.ContextMenu.IsOpen = true;
        }

        #endregion
    }
}
