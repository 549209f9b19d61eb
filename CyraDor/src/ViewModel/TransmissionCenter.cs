/*
 * Routes sends and receives through the History: a send appends and saves a record and then starts
 * its transfer, and a received message with display content does the same before raising
 * NewRecord. It also follows the TransferStateChanged notifications to keep CurrentRecord on an
 * active transfer. On exit it cancels unfinished transfers and saves. History must be set through
 * LoadHistory before any send, and the receive handler waits only briefly for it.
 */
using CyraDor.Model;
using MDPush;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CyraDor.ViewModel
{
    public class TransmissionCenter : CObject
    {
        /// <summary>
        /// Records currently Waiting or Transfering, as reported by notifications; CurrentRecord is
        /// cleared only when this list empties.
        /// </summary>
        List<Record> activatedRecords = new List<Record>();
        public TransmissionCenter()
        {
            // Registered for the life of the instance and never removed; Application.Current must
            // already exist.
            MDPushClient.DefaultClient.ReceivedData += DefaultClient_ReceivedData;
            Application.Current.Exit += Current_Exit;
            NotificationCenter.Default.AddListener("TransferStateChanged",OnRecordStateChangedNotification);
        }

        public event EventHandler<RecordEventArgs> NewRecord;

        public History History
        {
            get { return (History)this.GetValue("History"); }
            set { SetValue("History", value); }
        }

        public Record CurrentRecord
        {
            set { SetValue("CurrentRecord", value); }
            get { return (Record)GetValue("CurrentRecord"); }
        }

        public void SendFileAsync(IMDDevice to, string file)
        {
            var files = new List<string>();
            files.Add(file);
            this.SendFilesAsync(to, files);
        }

        public void SendFilesAsync(IMDDevice to, List<string> files)
        {
            // The record is added and saved before its transfer starts.
            var record = this.History.AppendSendRecord(to, files);

            record.TransferAsync();
        }

        public void SendTextAsync(IMDDevice to, string text)
        {

            var record = this.History.AppendSendRecord(to, text);

            record.TransferAsync();
        }

        public void LoadHistory()
        {
            // Shares the lock with the receive handler, so an incoming message is not handled
            // while History is being replaced.
            lock (this)
            {
                this.History = History.Load();
            }
        }

        private void DefaultClient_ReceivedData(object sender, MDReceiveDataEventArgs e)
        {
            if (this.History == null) 
            {
                // Waits once for 500 ms and does not check again, so History must be loaded by
                // then.
                System.Threading.Thread.Sleep(500);
            
            }

            lock (this)
            {
                // Displayable data is stored, saved, transferred and announced. Anything else is
                // only built to notify listeners, is never stored, and is skipped when nothing is
                // subscribed.
                if (e.HasDisplayContent)
                {
                    var record = this.History.AppendReceiveRecord(e);
                    record.TransferAsync();
                    if (this.NewRecord != null)
                    {
                        this.NewRecord(this, new RecordEventArgs(record));
                    }
                }
                else
                {
                    if (this.NewRecord != null)
                    {
                        var record = this.History.CreateReceiveRecord(e);
                        if (record != null)
                        {
                            this.NewRecord(this, new RecordEventArgs(record));
                        }
                    }

                }
            }
        }

        void Current_Exit(object sender, ExitEventArgs e)
        {
            if (this.History == null) return;
            // Cancels only Waiting or Transfering records, then saves; Save writes those records
            // as Fail.
            for (int i = this.History.Records.Count - 1; i >= 0;i-- )
            {
                var record = this.History.Records[i];
                
                if(record.TransferState == TransferState.Transfering || record.TransferState == TransferState.Waiting)
                {
                    record.CancelTransfer();
                }
            }

            this.History.Save();
        }

        void OnRecordStateChangedNotification(object sender, EventArgs e)
        {
            // The notification sender must be a Record.
            var record = sender as Record;

            // An active record takes CurrentRecord when it is empty, and a Transfering one always
            // takes it over. Any other state removes the record, and CurrentRecord is cleared only
            // once no active record remains. For example, if A is Transfering and B Waiting, A
            // stays current. When A finishes, the list still holds B, so current stays A until B
            // starts Transfering.
            if (record.TransferState == TransferState.Waiting || record.TransferState == TransferState.Transfering)
            {
                if(!activatedRecords.Contains(record))
                {
                    activatedRecords.Add(record);
                }

                if (CurrentRecord == null)
                {
                    CurrentRecord = record;
                }
                else
                {
                    if (record.TransferState == TransferState.Transfering)
                    {
                        CurrentRecord = record;
                    }
                }
            }
            else
            {
                activatedRecords.Remove(record);
                if (activatedRecords.Count <= 0)
                {
                    CurrentRecord = null;
                }
            }
        }

    }
}
