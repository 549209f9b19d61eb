using CyraDor.Model;
using MDPush;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// Files sent to or received from a device. A sent record sends its LocalFileNames to the
    /// target; a received one downloads its contents into the download folder.
    /// </summary>
    public class FileRecord : Record
    {
        private IMDAsyncTransferContext context;

        public FileRecord()
        {
            Type = RecordType.File;
            LocalFileNames = new ObservableCollection<string>();
            OpenFolderCommand = new OpenFolderCommand(this);
            Progress = 0.0;
            Speed = 0.0;
        }

        /// <summary>
        /// The files on this machine: the sent files, or where the received ones were saved.
        /// </summary>
        public ObservableCollection<string> LocalFileNames { get; private set; }

        public ICommand OpenFolderCommand
        {
            get { return (ICommand)GetValue("OpenFolderCommand"); }
            set { SetValue("OpenFolderCommand", value); }
        }

        /// <summary>
        /// The names of the files, for display.
        /// </summary>
        public string FileNames
        {
            get { return (string)GetValue("FileNames"); }
            set { SetValue("FileNames", value); }
        }

        /// <summary>
        /// Percent of all bytes transferred.
        /// </summary>
        public double Progress
        {
            get { return (double)GetValue("Progress"); }
            set { SetValue("Progress", value); }
        }

        /// <summary>
        /// Bytes per second.
        /// </summary>
        public double Speed
        {
            get { return (double)GetValue("Speed"); }
            set { SetValue("Speed", value); }
        }

        public override void TransferAsync()
        {
            TransferState = TransferState.Waiting;
            try
            {
                if (Direction == Direction.Send)
                {
                    context = MDPushClient.DefaultClient.PushFilesAsync(To.DeviceId, LocalFileNames.ToList());
                }
                else
                {
                    var files = Contents.Select(MDFileContent.Parse).ToList();
                    var provider = new MDAutoRenameFileNameProvider(files, AppViewModel.Current.Settings.DownLoadPath);
                    LocalFileNames.Clear();
                    foreach (var file in files)
                    {
                        LocalFileNames.Add(provider.GetLocalFileName(file));
                    }
                    context = MDPushClient.DefaultClient.DownloadFilesAsync(files, provider);
                }
            }
            catch
            {
                OnCompleted(MDTransferResult.Error);
                return;
            }

            // Sent to a LAN peer, which fetches the files from this device: there is no transfer to follow.
            if (context == null)
            {
                OnCompleted(MDTransferResult.Success);
                return;
            }

            // The web client posts its progress reports to the thread pool, so one may come after the end:
            // it changes nothing then. A transfer that ended before this subscribes is reported at once.
            context.ProgressChanged += (sender, e) =>
            {
                lock (this)
                {
                    if (TransferState == TransferState.Complete || TransferState == TransferState.Fail)
                    {
                        return;
                    }
                    TransferState = TransferState.Transfering;
                    if (e.TotalBytes > 0)
                    {
                        Progress = e.TotalSentBytes * 100.0 / e.TotalBytes;
                    }
                }
            };
            context.SpeedChanged += (sender, e) => Speed = context.Speed;
            context.Completed += (sender, e) => OnCompleted(e.Result);
        }

        public override void CancelTransfer()
        {
            if (context != null)
            {
                context.CancelTransfer();
            }
        }

        private void OnCompleted(MDTransferResult result)
        {
            lock (this)
            {
                if (result == MDTransferResult.Success)
                {
                    Progress = 100.0;
                }
                Speed = 0.0;
                TransferState = result == MDTransferResult.Success ? TransferState.Complete : TransferState.Fail;
            }
            StatisticHelper.Instance.AutoStatisticFunc(Direction == Direction.Send ? StatisticAction.PushFile : StatisticAction.ReceiveFile,
                result == MDTransferResult.Success ? "成功" : "失败");
            try
            {
                AppViewModel.Current.TransmissionCenter.History.Save();
            }
            catch
            {
            }
        }

        public override void SaveExtendContent(JObject recordJObject)
        {
            recordJObject.Add("local_file_names", new JArray(LocalFileNames.ToArray()));
        }

        public override void ReadExtendContent(JObject recordJObject)
        {
            var names = recordJObject["local_file_names"] as JArray;
            if (names != null)
            {
                foreach (var name in names)
                {
                    LocalFileNames.Add((string)name);
                }
            }
        }

        protected override void OnContentsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnContentsChanged(e);
            var names = new List<string>();
            foreach (var content in Contents)
            {
                try
                {
                    names.Add((string)JObject.Parse(content.ContentInfo)["file_name"]);
                }
                catch
                {
                    names.Add(Path.GetFileName(content.Content));
                }
            }
            FileNames = string.Join(", ", names);
        }

        public override void Dispose()
        {
            CancelTransfer();
        }
    }

    /// <summary>
    /// Opens the folder of a file record's first local file, with the file selected.
    /// </summary>
    class OpenFolderCommand : CommandBase
    {
        private FileRecord record;

        public OpenFolderCommand(FileRecord record)
        {
            this.record = record;
        }

        protected override void Execute(object parameter)
        {
            base.Execute(parameter);
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.OpenDirctory, parameter as string ?? "");
            var file = record.LocalFileNames.FirstOrDefault(File.Exists);
            if (file != null)
            {
                Process.Start("explorer.exe", string.Format("/select,\"{0}\"", file));
            }
            else if (Directory.Exists(AppViewModel.Current.Settings.DownLoadPath))
            {
                Process.Start(AppViewModel.Current.Settings.DownLoadPath);
            }
        }
    }
}
