/*
 * Command that records a Setting statistic and brings up the settings window while keeping a
 * single instance. A SettingWindow that is already open is shown and activated; otherwise a new
 * one opens modally, owned by the window passed as the parameter. Any exception inside is
 * swallowed.
 */
using CyraDor.Model;
using System;
using System.Windows;
using System.Windows.Input;

namespace CyraDor.View
{
    public class SettingWindowCommand : ICommand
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
            try
            {
                StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.Setting, "主界面");
                bool IsOpenSetting=false;
                // Scanning Application.Current.Windows finds an existing instance, so no second
                // dialog is created; the loop stops at the first match.
                foreach(Window win in Application.Current.Windows)
                {
                    if (win is SettingWindow)
                    {
                        IsOpenSetting = true;
                        win.Show();
                        win.Activate();
                        break;
                    }
                }
                if (!IsOpenSetting)
                {
                    SettingWindow window = new SettingWindow();
                    if (parameter != null && parameter is Window)
                    {
                        window.Owner = parameter as Window;
                    }
                    window.ShowDialog();
                }
                
            }
            catch{ }
        }

        #endregion
    }
}
