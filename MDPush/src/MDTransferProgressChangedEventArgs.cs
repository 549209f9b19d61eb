/*
 * Snapshot passed with each progress report: bytes done and total for the current file, plus the
 * running count and total for the whole batch, used for both uploads and downloads.
 */
using System;

namespace MDPush
{
    public class MDTransferProgressChangedEventArgs : EventArgs
    {
        public MDTransferProgressChangedEventArgs(
            string fileName,
            long fileSentBytes, long fileTotalBytes,
            long totalSentBytes, long totalBytes)
        {
            this.FileName = fileName;
            this.FileSentBytes = fileSentBytes;
            this.FileTotalBytes = fileTotalBytes;
            // Includes every earlier file that finished successfully plus the current file's bytes
            // so far.
            this.TotalSentBytes = totalSentBytes;
            this.TotalBytes = totalBytes;
        }

        public string FileName { get; private set; }
        public long FileSentBytes { get; private set; }
        public long FileTotalBytes { get; private set; }
        public long TotalSentBytes { get; private set; }
        public long TotalBytes { get; private set; }
    }
}
