/*
 * Tracks one batch download for progress, speed and completion reporting, and expects its calls in
 * this order. NotifyBeginDownload sums the declared file lengths and starts the stopwatch and a
 * one-second timer. ReportProgress is called as each file's bytes arrive, and
 * NotifyFileDownloadCompleted adds a finished file's length to the running total.
 * NotifyDownloadCompleted stops the timer, lets the callback adjust the result and raises
 * Completed. receivedSofar is written by ReportProgress and read by the timer callback, which runs
 * on a thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace MDPush
{
    internal class MDDownloadContext : IMDAsyncDownloadContext
    {
        /// <summary>
        /// Sum of the lengths of files that finished successfully; ReportProgress adds the current
        /// file's bytes on top of it.
        /// </summary>
        private long totalReceived;
        private long totalBytes;
        private long receivedSofar;
        private Stopwatch watch;
        private Timer speedTimer;
        /// <summary>
        /// Plain flag that drops a progress report arriving while a previous one is still raising
        /// ProgressChanged.
        /// </summary>
        private bool reporting;
        private bool speedChanging;
        private readonly MDCompletedEvent completed = new MDCompletedEvent();

        public MDDownloadContext()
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

        public List<MDFileContent> FileContents { get; set; }
        public DownloadedDelegate TransferedCallback { get; set; }

        public bool IsCanceled { get; private set; }
        public double Speed { get; private set; }
        public IDownloadFileNameProvider FileNameProvider { get; set; }

        public void CancelTransfer()
        {
            this.IsCanceled = true;
            MDTransferQuene.Quene.CancelTransfer(this);
        }

        public void NotifyBeginDownload()
        {
            this.totalReceived = 0;
            this.totalBytes = 0;
            foreach (var item in this.FileContents)
            {
                this.totalBytes += item.Lenth;
            }
            this.watch.Start();
            // Due time 0 makes the first speed update fire at once, then every 1000 ms until
            // NotifyDownloadCompleted disposes the timer.
            this.speedTimer = new Timer(SpeedTimerCallback, null, 0, 1000);
            this.Speed = 0;
        }

        public void ReportProgress(int index, long bytesReceived, long totalBytesToReceive)
        {
            if (this.reporting)
            {
                return;
            }
            this.reporting = true;
            // Example: files of 100 and 50 bytes; after the first succeeds totalReceived is 100,
            // so 20 bytes into the second gives receivedSofar 120 of totalBytes 150.
            this.receivedSofar = this.totalReceived + bytesReceived;

            if (this.ProgressChanged != null)
            {
                var item = this.FileContents[index];
                var e = new MDTransferProgressChangedEventArgs(
                    item.FileName,
                    bytesReceived, totalBytesToReceive,
                    receivedSofar, totalBytes);
                this.ProgressChanged(this, e);
            }
            this.reporting = false;
        }

        public void NotifyFileDownloadCompleted(int index, MDTransferResult result)
        {
            if (result == MDTransferResult.Success)
            {
                var item = this.FileContents[index];
                // A failed file adds nothing, so the overall count can end below totalBytes.
                this.totalReceived += item.Lenth;
            }
        }

        public void NotifyDownloadCompleted(MDTransferResult result)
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
                this.Speed = this.receivedSofar / us;
            }
            if (this.SpeedChanged != null)
            {
                this.SpeedChanged(this, EventArgs.Empty);
            }
            this.speedChanging = false;
        }
    }
}
