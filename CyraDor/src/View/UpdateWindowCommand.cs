/*
 * Command that is always executable; because CanExecute never changes, the CanExecuteChanged
 * accessors discard every subscription.
 */
using System;
using System.Windows.Input;

namespace CyraDor.View
{
    public class UpdateWindowCommand : ICommand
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
        }

        #endregion
    }

}
