/*
 * Each handler takes its target device from the DataContext of the clicked or dropped element and
 * does nothing when that is not a DeviceVM. Files from the open dialog and from a drop both go
 * through SendFiles, which checks the count and size limits before passing the existing paths to
 * the transmission center; dropped text goes straight to SendTextAsync. Removing a history entry
 * can first ask an IConfirm control beside the button, then cancels a waiting or running transfer
 * before removing the entry.
 */
using CyraDor.Model;
using CyraDor.View;
using CyraDor.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CyraDor
{
    /// <summary>
    /// The main panel: the user's devices (send text or files to one) and the transfer history.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = AppViewModel.Current;
            // Set here: a menu opened by MenuWindowCommand has no placement target to bind through.
            menuClearHistory.Command = AppViewModel.Current.TransmissionCenter.History.RemoveAllCommand;
            menuQuit.Command = new AppShutDownCommand();
        }

        private void btnSendText_Click(object sender, RoutedEventArgs e)
        {
            // The button sits in a device's list item, so its DataContext is that device.
            var device = ((FrameworkElement)sender).DataContext as DeviceVM;
            if (device == null) return;
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.ClickPushText, "");
            new SendTextWindow(device) { Owner = this }.ShowDialog();
        }

        private void btnSendFile_Click(object sender, RoutedEventArgs e)
        {
            var device = ((FrameworkElement)sender).DataContext as DeviceVM;
            if (device == null) return;
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
            // ShowDialog returns a nullable bool; only an explicit true (files chosen) sends, and
            // cancelling logs no statistic.
            if (dialog.ShowDialog(this) == true)
            {
                StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.ClickPushFile, "");
                SendFiles(device, dialog.FileNames);
            }
        }

        /// <summary>
        /// Files or text dropped on a device of the list are sent to it.
        /// </summary>
        private void Device_Drop(object sender, DragEventArgs e)
        {
            var device = ((FrameworkElement)sender).DataContext as DeviceVM;
            if (device == null) return;
            // File drops are checked first, so data offering both formats is sent as files.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.DragFileToMain, "");
                SendFiles(device, (string[])e.Data.GetData(DataFormats.FileDrop));
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                string text = (string)e.Data.GetData(DataFormats.Text);
                // Blank text, or text over the widget's limit, is silently ignored, with no
                // message and no statistic.
                if (!string.IsNullOrWhiteSpace(text) && text.Length <= View.Widget.WidgetControl.MaxTextLength)
                {
                    AppViewModel.Current.TransmissionCenter.SendTextAsync(device.MdDevice, text);
                }
            }
        }

        private void SendFiles(DeviceVM device, string[] paths)
        {
            bool tooMany, tooBig;
            // The count covers every path, even missing ones: 101 paths fail even if only 50
            // exist.
            FilesChecker.CheckFiles(paths, out tooMany, out tooBig);
            if (tooMany || tooBig)
            {
                // When both limits are exceeded, only the too-many message is shown.
                MessageBox.Show(this, tooMany ? "文件太多，无法传输" : "文件太大，无法传输", Title);
                return;
            }
            // Paths that no longer exist are skipped, and so are folders, since File.Exists is
            // false for them; when none remain, nothing is sent.
            List<string> files = paths.Where(System.IO.File.Exists).ToList();
            if (files.Count > 0)
            {
                AppViewModel.Current.TransmissionCenter.SendFilesAsync(device.MdDevice, files);
            }
        }

        /// <summary>
        /// Removes one history entry; a file entry in transfer asks first (IConfirm) and is cancelled.
        /// </summary>
        private void btnRemoveRecord_Click(object sender, RoutedEventArgs e)
        {
            var button = (FrameworkElement)sender;
            var record = button.DataContext as Record;
            if (record == null) return;
            var panel = button.Parent as Panel;
            // The confirmer must be a sibling in the button's parent panel; without a panel or an
            // IConfirm, the entry is removed without asking.
            var confirm = panel == null ? null : panel.Children.OfType<IConfirm>().FirstOrDefault();
            if (confirm != null && !confirm.Confirm(this, record))
            {
                return;
            }
            // Only waiting or running transfers are cancelled; finished or failed entries are
            // simply removed.
            if (record.TransferState == TransferState.Waiting || record.TransferState == TransferState.Transfering)
            {
                record.CancelTransfer();
            }
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.DeleteRecord, "");
            AppViewModel.Current.TransmissionCenter.History.RemoveRecord(record);
        }
    }
}
