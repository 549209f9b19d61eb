/*
 * Gives view-model commands a base WPF can bind: CanExecute is always true, and ICommand.Execute
 * forwards to the protected virtual Execute that subclasses override.
 */
using System;
using System.Windows.Input;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// ICommand that is always executable; subclasses override Execute.
    /// </summary>
    public class CommandBase : ICommand
    {
        /// <summary>
        /// Handlers are dropped, since executability never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        protected virtual void Execute(object parameter)
        {
        }
    }
}
