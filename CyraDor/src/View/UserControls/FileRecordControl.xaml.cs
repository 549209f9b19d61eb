/*
 * Displays a transfer record. As an IConfirm, it asks the user before a waiting or in-progress
 * transfer is abandoned. On a left double-click of a completed FileRecord, it runs that record's
 * OpenFolderCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CyraDor.ViewModel;

namespace CyraDor.View.UserControls
{
    public partial class FileRecordControl : UserControl, IConfirm
    {
        public FileRecordControl()
        {
            InitializeComponent();
        }

        public bool Confirm(object sender, object arg)
        {
            // Precondition: arg must be a Record, as the result of the cast is used without a null
            // check.
            var fileRecord = arg as Record;
            if (fileRecord.TransferState == TransferState.Waiting ||
                fileRecord.TransferState == TransferState.Transfering)
            {
                var w = new NotifyWinow();
                w.NotifyString = "确定要放弃正在传输的任务么？";
                w.Owner = Window.GetWindow(this);
                w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                bool? ret = w.ShowDialog();
                // Closing the dialog without a true result, including a null one, counts as
                // refusal.
                if (ret == false || ret == null)
                {
                    return false;
                }
            }

            return true;
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(e.ChangedButton == MouseButton.Left && this.DataContext != null)
            {
                if (this.DataContext is FileRecord)
                {
                    var record = this.DataContext as FileRecord;
                    if (record.TransferState == TransferState.Complete)
                    {
                        record.OpenFolderCommand.Execute("历史记录双击");
                    }
                }
            }
        }
    }
}
