/*
 * Tracks one batch upload of local files for progress, speed and completion reporting.
 * NotifyBeginUpload reads each file's size from disk, totals them, and starts the stopwatch and a
 * one-second timer. ReportProgress is called as each file's bytes go out, and
 * NotifyFileUploadCompleted adds a finished file's size to the running total.
 * NotifyUploadCompleted stops the timer, lets the callback adjust the result and raises Completed.
 * sentSofar is written by ReportProgress and read by the timer callback on a thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace MDPush
{
    internal class MDUploadContext : IMDAsyncTransferContext
    {
        private long totalBytes;
        /// <summary>
        /// Sum of the sizes of files already uploaded successfully; ReportProgress adds the current
        /// file's bytes on top of it.
        /// </summary>
        private long totalSent;
        private long sentSofar;
        private Stopwatch watch;
        private Timer speedTimer;
        /// <summary>
        /// Plain flag that drops a progress report arriving while a previous one is still raising
        /// ProgressChanged.
        /// </summary>
        private bool reporting;
        private bool speedChanging;
        private readonly MDCompletedEvent completed = new MDCompletedEvent();

        public MDUploadContext()
        {
            this.watch = new Stopwatch();
        }

        public event EventHandler<MDTransferProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<MDTransferCompletedEventArgs> Completed
        {
            add { this.completed.Add(this, value); }
            remove { this.completed.Remove(value); }
        }
        public event EventHandler SpeedChanged;

        public List<string> Files { get; set; }
        public UploadedDelegate TransferedCallback { get; set; }
        public string TargetUserId { get; set; }
        public int TargetDeviceId { get; set; }

        public bool IsCanceled { get; private set; }
        public double Speed { get; private set; }

        public void NotifyBeginUpload()
        {
            totalSent = 0;
            totalBytes = 0;
            foreach (var item in this.Files)
            {
                // FileInfo.Length throws when the path does not exist, so a missing file makes
                // this method fail before the timer starts.
                var fi = new FileInfo(item);
                this.totalBytes += fi.Length;
            }
            this.watch.Start();
            // Due time 0 makes the first speed update fire at once, then every 1000 ms until
            // NotifyUploadCompleted disposes the timer.
            this.speedTimer = new Timer(SpeedTimerCallback, null, 0, 1000);
            this.Speed = 0;
        }

        public void CancelTransfer()
        {
            this.IsCanceled = true;
            MDTransferQuene.Quene.CancelTransfer(this);
        }

        public void ReportProgress(int index, long bytesSent, long totalBytesToSend)
        {
            if (this.reporting)
            {
                return;
            }
            this.reporting = true;
            // Example: files of 100 and 50 bytes; after the first succeeds totalSent is 100, so 20
            // bytes into the second gives sentSofar 120 of totalBytes 150.
            this.sentSofar = this.totalSent + bytesSent;

            if (this.ProgressChanged != null)
            {
                var fileName = this.Files[index];
                var e = new MDTransferProgressChangedEventArgs(fileName,
                    bytesSent, totalBytesToSend,
                    sentSofar, totalBytes);
                this.ProgressChanged(this, e);
            }
            this.reporting = false;
        }

        public void NotifyFileUploadCompleted(int index, MDTransferResult result)
        {
            if (result == MDTransferResult.Success)
            {
                var fileName = Files[index];
                // The size is read from disk again here, not taken from the value summed at the
                // start.
                var fi = new FileInfo(fileName);
                this.totalSent += fi.Length;
            }
        }

        public void NotifyUploadCompleted(MDTransferResult result)
        {
            this.watch.Stop();
            if (this.speedTimer != null)
            {
                this.speedTimer.Dispose();
                this.speedTimer = null;
            }

            try
            {
                if (this.TransferedCallback != null)
                {
                    // The callback may replace the result; if it throws, the result becomes Error,
                    // and the finally block raises Completed in every case.
                    result = this.TransferedCallback(this, result);
                }
            }
            catch
            {
                result = MDTransferResult.Error;
            }
            finally
            {
                this.completed.Raise(this, result);
            }
        }

        private void SpeedTimerCallback(object state)
        {
            if (this.speedChanging)
            {
                return;
            }
            this.speedChanging = true;
            var elapsed = this.watch.Elapsed;
            double us = elapsed.TotalSeconds;
            if (us > 0)
            {
                // Average bytes per second since the start, e.g. 3,000,000 bytes after 2 s gives
                // 1,500,000; while elapsed time is zero, Speed keeps its previous value.
                this.Speed = this.sentSofar / us;
            }
            if (this.SpeedChanged != null)
            {
                this.SpeedChanged(this, EventArgs.Empty);
            }
            this.speedChanging = false;
        }
    }
}
