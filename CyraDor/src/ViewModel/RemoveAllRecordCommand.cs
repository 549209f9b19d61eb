using CyraDor.Model;
using System.Windows;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// Clears the history after the user confirms; transfers still running are cancelled.
    /// </summary>
    public class RemoveAllRecordCommand : CommandBase
    {
        protected override void Execute(object parameter)
        {
            base.Execute(parameter);
            var notify = new NotifyWinow { NotifyString = "确定要清空所有传输记录吗？", Owner = Application.Current.MainWindow };
            if (notify.ShowDialog() != true)
            {
                return;
            }
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.ClearRecord, "");
            AppViewModel.Current.TransmissionCenter.History.RemoveAllRecord();
        }
    }
}
