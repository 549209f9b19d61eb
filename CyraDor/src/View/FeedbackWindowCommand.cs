/*
 * Command that records a Feedback statistic and shows the feedback window modally, setting its
 * owner when the parameter is a Window.
 */
using CyraDor.Model;
using System;
using System.Windows;
using System.Windows.Input;

namespace CyraDor.View
{
    public class FeedbackWindowCommand : ICommand
    {
        #region ICommand 成员

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// This event is never raised, since CanExecute always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.Feedback, "");
            FeedbackWindow window = new FeedbackWindow();
            if (parameter != null && parameter is Window)
            {
                window.Owner = parameter as Window;
            }
            // ShowDialog blocks Execute until the window closes.
            window.ShowDialog();
        }

        #endregion
    }
}
