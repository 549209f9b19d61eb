using System;

namespace MDPush
{
    /// <summary>
    /// An upload or download queued in MDTransferQuene.
    /// </summary>
    public interface IMDAsyncTransferContext
    {
        event EventHandler<MDTransferProgressChangedEventArgs> ProgressChanged;
        event EventHandler<MDTransferCompletedEventArgs> Completed;
        event EventHandler SpeedChanged;

        bool IsCanceled { get; }
        /// <summary>Bytes per second since the transfer began.</summary>
        double Speed { get; }

        void CancelTransfer();
    }

    public interface IMDAsyncDownloadContext : IMDAsyncTransferContext
    {
    }

    public enum MDTransferResult
    {
        Success,
        Error,
        Canceled,
    }

    /// <summary>Called when an upload ends; the result it returns is the one reported by Completed.</summary>
    public delegate MDTransferResult UploadedDelegate(IMDAsyncTransferContext sender, MDTransferResult result);

    /// <summary>Called when a download ends; the result it returns is the one reported by Completed.</summary>
    public delegate MDTransferResult DownloadedDelegate(IMDAsyncDownloadContext sender, MDTransferResult result);
}
