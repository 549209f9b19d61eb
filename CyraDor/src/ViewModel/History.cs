/*
 * Keeps the message history as a newest-first collection of records and writes it as a JSON array
 * to one file per local user, under ApplicationData in Data\<Me.Id>\history. Every append or
 * removal saves the whole list at once, and Save trims the list to MAXCOUNT records by removing
 * the oldest first. Send records are built from local text or file paths, receive records from the
 * push client's event data, and the first content's message type picks the record subclass. Load
 * rebuilds the same JSON shape, and transfers that were in progress come back as failed.
 */
using CyraDor.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CyraDor.ViewModel
{
    public class History : CObject
    {
        // 静态的
        private const int MAXCOUNT = 200;
        private static string historyFolder = string.Empty;


        static History() 
        {
            // Runs once per process; the per-user file name is added to this folder at save and
            // load time.
            historyFolder = Path.Combine(DirectoryHelper.ApplicationData, "Data");
        }

        /// <summary>
        /// Raised before each record is disposed and taken out of Records, so handlers still see a
        /// live record.
        /// </summary>
        public event EventHandler<RecordEventArgs> RecordRemoved;

        public History()
        {
            Records = new ObservableCollection<Record>();
            RemoveAllCommand = new RemoveAllRecordCommand();
        }

        public ICommand RemoveAllCommand
        {
            set { SetValue("RemoveAllCommand", value); }
            get { return (ICommand)GetValue("RemoveAllCommand"); }
        }

        /// <summary>
        /// Newest first: appends insert at index 0, so the trim in Save removes from the end, which
        /// holds the oldest entries.
        /// </summary>
        public ObservableCollection<Record> Records { get; private set; }

        /// <summary>
        /// Both dates are set to now because the record starts on this machine. The content JObject
        /// uses the same message_type and content keys that Save writes and Load parses.
        /// </summary>
        public Record AppendSendRecord(MDPush.IMDDevice to, string text)
        {
            var record = new TextRecord();
            record.From = MDPush.MDPushClient.DefaultClient.CurrentDevice;
            record.To = to;
            record.SendDate = DateTime.Now;
            record.ReceiveDate = DateTime.Now;
            record.Direction = Direction.Send;

            var contetJObject = new JObject();
            contetJObject.Add("message_type", (int)MDPush.MDMessageType.Text);
            contetJObject.Add("content", text);
            record.Contents.Add(MDPush.MDContent.Parse(contetJObject));
        
            this.Records.InsertOnUI(0, record);
            
            this.Save();

            return record;
        }

        /// <summary>
        /// Each path becomes one content whose content_info is a JSON string holding the file name
        /// and size. The size is read from disk, so every path must exist when this is called:
        /// FileInfo.Length throws for a missing file, and the throw comes before the record is
        /// added.
        /// </summary>
        public Record AppendSendRecord(MDPush.IMDDevice to, List<string> files)
        {
            var record = new FileRecord();
            record.From = MDPush.MDPushClient.DefaultClient.CurrentDevice;
            record.To = to;
            record.SendDate = DateTime.Now;
            record.ReceiveDate = DateTime.Now;
            record.Direction = Direction.Send;

            foreach (var file in files)
            {
                var contentJObject = new JObject();
                contentJObject.Add("message_type", (int)MDPush.MDMessageType.File);
                contentJObject.Add("content", file);
                var fileInfoJObject = new JObject();
                fileInfoJObject.Add("file_name", Path.GetFileName(file));
                fileInfoJObject.Add("file_size", new FileInfo(file).Length);
                contentJObject.Add("content_info", fileInfoJObject.ToString());
                record.Contents.Add(MDPush.MDContent.Parse(contentJObject));

                // Keeps the full local paths alongside the contents, which hold the paths too.
                record.LocalFileNames.Add(file);
            }

            this.Records.InsertOnUI(0, record);

            this.Save();

            return record;
        }

        /// <summary>
        /// When nothing is displayable, returns null and leaves Records and the file unchanged.
        /// </summary>
        public Record AppendReceiveRecord(MDPush.MDReceiveDataEventArgs e)
        {
            if (!e.HasDisplayContent)
                return null;

            var record = this.CreateReceiveRecord(e);

            this.Records.InsertOnUI(0, record);

            this.Save();

            return record;
        }

        /// <summary>
        /// Builds a record without adding it or saving it; TransmissionCenter calls this directly
        /// for data that has no display content. Message types other than Text, File and Mirror
        /// give null.
        /// </summary>
        public Record CreateReceiveRecord(MDPush.MDReceiveDataEventArgs e)
        {
            Record record = null;

            // Only the first content decides the subclass, so Contents must hold at least one
            // item.
            var contentType = e.Contents[0].MessagetType;
            if (contentType == MDPush.MDMessageType.Text)
            {
                record = new TextRecord();
            }
            else if (contentType == MDPush.MDMessageType.File)
            {
                record = new FileRecord();
            }
            else if(contentType == MDPush.MDMessageType.Mirror)
            {
                record = new MirrorRecord();
            }
            else
            {
                return null;
            }

            record.From    = e.From;
            record.To      = MDPush.MDPushClient.DefaultClient.CurrentDevice;
            // SendDate keeps the sender's timestamp; ReceiveDate is the local time of arrival.
            record.SendDate = e.SendTime;
            record.ReceiveDate = DateTime.Now;
            record.Direction = Direction.Receive;

            foreach (var c in e.Contents)
            {
                record.Contents.Add(c);
            }
            return record;
        }

        public void RemoveRecord(Record record)
        {

            if (this.RecordRemoved != null)
            {
                this.RecordRemoved(this, new RecordEventArgs(record));
            }

            // Disposed only after listeners have run, then removed on the UI thread, then the
            // shortened list is saved.
            record.Dispose();
            this.Records.RemoveOnUI(record);



            this.Save();

        }

        public void RemoveAllRecord()
        {
            // Walks from the end, raising the event and disposing each record, but leaves the
            // collection untouched until the single Clear below.
            for (int i = this.Records.Count - 1; i >= 0; i--)
            {
                var record = this.Records[i];
                if (this.RecordRemoved != null)
                {
                    this.RecordRemoved(this, new RecordEventArgs(record));
                }
                record.Dispose();
            }

            // Dispatcher.Invoke is synchronous, so the Save that follows sees an empty list and
            // writes an empty JSON array.
            Application.Current.Dispatcher.Invoke(() =>{  Records.Clear();  });

            this.Save();
        }

        public void Save()
        {
            // For example, a Me.Id of 42 gives <ApplicationData>\Data\42\history, a file with no
            // extension.
            var historyPath = Path.Combine(historyFolder, string.Format( "{0}\\history", AppViewModel.Current.Me.Id));
            this.Save(historyPath);
        }

        public void Save(string fileName)
        {
            // Creates the per-user folder the first time; this does nothing if it already exists.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));

            // If there are 210 records, 10 are removed from the end. Each removal calls Save
            // again, which trims the rest, so the loop ends as soon as MAXCOUNT are left.
            while (Records.Count > MAXCOUNT)
            {
                var record = Records[Records.Count - 1];

                this.RemoveRecord(record);
            }

            var historyArray = new JArray();
            foreach (var record in this.Records)
            {
                var recordJObject = new JObject();
                recordJObject.Add("from", this.ParseDevice(record.From));
                recordJObject.Add("to", this.ParseDevice(record.To));
                // Stored as JSON dates so Load can read them back with a plain DateTime cast.
                recordJObject.Add("send_date", record.SendDate);
                recordJObject.Add("receive_date", record.ReceiveDate);
                recordJObject.Add("direction", (int)record.Direction);

                var recordContentsJArray = new JArray();
                foreach (var content in record.Contents)
                {
                    var contentJObject = new JObject();
                    contentJObject.Add("message_type", (int)content.MessagetType);
                    contentJObject.Add("content", content.Content);
                    contentJObject.Add("content_info", content.ContentInfo);
                    recordContentsJArray.Add(contentJObject);
                }
                recordJObject.Add("contents", recordContentsJArray);
                // A record that is Waiting or Transfering at save time is written as Fail, so
                // after a reload it shows as failed rather than as still running.
                if (record.TransferState == TransferState.Transfering || record.TransferState == TransferState.Waiting)
                {
                    recordJObject.Add("transfer_state",(int)TransferState.Fail);
                }
                else
                {
                    recordJObject.Add("transfer_state", (int)record.TransferState);
                }
                
                // Lets each record subclass add its own keys; ReadExtendContent in Load reads them
                // back.
                record.SaveExtendContent(recordJObject);

                historyArray.Add(recordJObject);
            }

            // Rewrites the whole file on every save; nothing is appended.
            File.WriteAllText(fileName, historyArray.ToString());
        }

        public static History Load()
        {
            var historyPath = Path.Combine(historyFolder, string.Format("{0}\\history", AppViewModel.Current.Me.Id));

            return History.Load(historyPath);
        }

        /// <summary>
        /// Any failure is swallowed, including a missing file, bad JSON or a bad field. The history
        /// is returned with whatever records were read before the failure, so a missing file gives
        /// an empty history.
        /// </summary>
        public static History Load(string fileName)
        {
            var history = new History();

            try
            {
                var json = File.ReadAllText(fileName);
                var historyArray = JArray.Parse(json);
                // Each array element is cast to JObject, so an element of another JSON kind throws
                // and ends the load there.
                foreach (JObject recordObject in historyArray)
                {
                    var contents = new List<MDPush.MDContent>();
                    var contentsArray = recordObject["contents"] as JArray;
                    foreach (JObject contentObject in contentsArray)
                    {
                        contents.Add(MDPush.MDContent.Parse(contentObject));
                    }
                    Record record = null;
                    // Records with no contents are skipped. File, Text and Mirror types are
                    // rebuilt here; any other type leaves record null, and the next line throws,
                    // which ends loading at that record.
                    if (contents.Count > 0)
                    {
                        if (contents[0].MessagetType == MDPush.MDMessageType.File)
                        {
                            record = new FileRecord();
                        }
                        else if (contents[0].MessagetType == MDPush.MDMessageType.Text)
                        {
                            record = new TextRecord();
                        }
                        else if (contents[0].MessagetType == MDPush.MDMessageType.Mirror)
                        {
                            record = new MirrorRecord();
                        }

                        record.From = MDPush.MDDevice.Parse(recordObject["from"] as JObject);
                        record.To = MDPush.MDDevice.Parse(recordObject["to"] as JObject);
                        record.SendDate = (DateTime)recordObject["send_date"];
                        record.ReceiveDate = (DateTime)recordObject["receive_date"];
                        record.Direction = (Direction)(int)recordObject["direction"];

                        // Read back as an int; Save never writes Waiting or Transfering, so files
                        // it produced hold only final states.
                        record.TransferState = (TransferState)(int)recordObject["transfer_state"];

                        foreach (var content in contents)
                        {
                            record.Contents.Add(content);
                        }

                        record.ReadExtendContent(recordObject);

                        // Added with a plain Add, not InsertOnUI, in file order, which keeps the
                        // saved newest-first order.
                        history.Records.Add(record);
                    }
                }

            }
            catch
            {
            }
            return history;
        }

        /// <summary>
        /// Despite its name, this turns a device into JSON: id, name and type as an int, matching
        /// what MDDevice.Parse reads in Load. A null device throws.
        /// </summary>
        private JObject ParseDevice(MDPush.IMDDevice device)
        {
            var deviceJObject = new JObject();
            deviceJObject.Add("device_id", device.DeviceId);
            deviceJObject.Add("device_name", device.DeviceName);
            deviceJObject.Add("device_type", (int)device.DeviceType);

            return deviceJObject;
        }
    }

}
