/*
 * Command that records an About statistic and opens the about window modally, owned by the window
 * passed as the parameter when there is one.
 */
using CyraDor.Model;
using System;
using System.Windows;
using System.Windows.Input;

namespace CyraDor.View
{
    public class AboutUsWindowCommand : ICommand
    {
        #region ICommand 成员

        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// CanExecute is constant, so this event keeps no handlers and is never raised.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        void ICommand.Execute(object parameter)
        {
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.About, "");
            AboutUsWindow window = new AboutUsWindow();
            if (parameter != null && parameter is Window)
            {
                window.Owner = parameter as Window;
            }
            window.ShowDialog();
        }      

        #endregion
    }
}
