/*
 * Runs queued upload and download contexts one at a time through one shared queue instance. Each
 * Add call enqueues under the lock and calls Start, which dequeues the next context and marks the
 * queue busy. UploadAsync and DownloadAsync then walk the context's files in index order. For each
 * file, a thread-pool work item looks up the file's info by MD5 and, when a transfer is needed,
 * drives a new WebClient. A non-Success result for a file ends the chain; otherwise the next index
 * runs. The final result goes to the context's completion notifier, then isBusy is cleared and
 * Start pulls the next context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MDPush.Extension;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace MDPush
{
    internal class MDTransferQuene
    {
        /// <summary>
        /// Guards the lazy creation of the instance and also the contexts queue together with
        /// isBusy. Being static, one lock object serves every use of the class.
        /// </summary>
        private static object syncObj = new object();
        private static MDTransferQuene queneInstance;

        /// <summary>
        /// Double-checked creation. The outer null test skips the lock once the instance exists;
        /// the inner test stops two threads that both saw null from building two queues.
        /// </summary>
        public static MDTransferQuene Quene
        {
            get
            {
                if (queneInstance == null)
                {
                    lock (syncObj)
                    {
                        if (queneInstance == null)
                        {
                            queneInstance = new MDTransferQuene();
                        }
                    }
                }

                return queneInstance;
            }
        }

        /// <summary>
        /// Pending contexts in arrival order. Entries may already be canceled, in which case Start
        /// drops them when they come up.
        /// </summary>
        private Queue<IMDAsyncTransferContext> contexts;
        /// <summary>
        /// True from the moment a context is dequeued until its completion callback runs. While it
        /// is true, Start returns without dequeuing.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// The context now being transferred. CancelTransfer compares against it to choose between
        /// cancelling the running client and notifying Canceled directly.
        /// </summary>
        private IMDAsyncTransferContext currentContext;
        /// <summary>
        /// Replaced by a new WebClient for each file that actually goes over the network. Files
        /// that are skipped or fail their lookup leave the previous client in place.
        /// </summary>
        private WebClient webClient;

        private MDTransferQuene() 
        {
            contexts = new Queue<IMDAsyncTransferContext>();
        }

        private MDPushClient Client
        {
            get
            {
                return MDPushClient.DefaultClient;
            }
        }

        /// <summary>
        /// If a transfer is already running, Start returns at once and this context waits until the
        /// current one's completion callback calls Start again.
        /// </summary>
        public void AddUploadContext(MDUploadContext context)
        {
            lock (syncObj)
            {
                contexts.Enqueue(context);
            }

            Start();
        }

        public void AddDownloadContext(MDDownloadContext context)
        {
            lock (syncObj)
            {
                contexts.Enqueue(context);
            }

            Start();
        }

        /// <summary>
        /// For the current context, CancelAsync is called on the running client, and the Canceled
        /// result arrives through the completed handler, or through the IsCanceled check before
        /// the next file or after the last. Any other context is told Canceled at once; it stays queued and is
        /// skipped when dequeued if it reports IsCanceled.
        /// </summary>
        public void CancelTransfer(IMDAsyncTransferContext context)
        {
            if (context.Equals(currentContext))
            {
                if (webClient != null)
                {
                    webClient.CancelAsync();
                }
            }
            else
            {
                // Type tests pick which notifier to call. A context of neither type gets no
                // notification from here.
                if (context is MDUploadContext)
                {
                    (context as MDUploadContext).NotifyUploadCompleted(MDTransferResult.Canceled);
                }
                else if (context is MDDownloadContext)
                {
                    (context as MDDownloadContext).NotifyDownloadCompleted(MDTransferResult.Canceled);
                }
            }
        }
        private void Start()
        {
            // Fast path: an unlocked read of isBusy returns early without taking the lock. The
            // check is repeated under the lock before anything is dequeued.
            if (isBusy)
            {
                return;
            }

            lock (syncObj)
            {
                if (isBusy)
                {
                    return;
                }

                // An empty queue leaves isBusy false, so the next Add call starts work again.
                if (contexts.Count <= 0)
                {
                    return;
                }

                currentContext = contexts.Dequeue();
                // Set under the lock, so that no second Start takes another context meanwhile. Cleared only by
                // the completion callbacks below, which then pull the next context.
                isBusy = true;
            }

            // A context canceled while it waited is dropped with no further notification, since
            // CancelTransfer already sent Canceled. Start then recurses to take the next context,
            // once for each canceled context in a row.
            if (currentContext.IsCanceled)
            {
                isBusy = false;
                Start();
                return;
            }

            // In both branches the completion lambda notifies first and clears isBusy afterwards.
            // It then calls Start on whatever thread delivered the result, chaining into the next
            // queued context.
            if (currentContext is MDUploadContext)
            {
                var uploadContext = currentContext as MDUploadContext;
                this.UploadAsync(uploadContext, 0, (r) =>
                    {
                        uploadContext.NotifyUploadCompleted(r);
 
                        isBusy = false;
                        Start();
                    }
                );
            }
            else if (currentContext is MDDownloadContext)
            {
                var downloadContext = currentContext as MDDownloadContext;
                this.DownloadAsync(downloadContext, 0, (r) =>
                    {
                        downloadContext.NotifyDownloadCompleted(r);

                        isBusy = false;
                        Start();
                    }
                );
            }
        }

        /// <summary>
        /// Recurses by index: each call transfers the file at startIndex and, on Success, calls
        /// itself with startIndex + 1. Example with three files: if indices 0, 1 and 2 all succeed,
        /// the callback gets Success after index 2. If index 1 returns Error, index 2 never runs
        /// and the callback gets Error.
        /// </summary>
        private void UploadAsync(MDUploadContext context, int startIndex, Action<MDTransferResult> completedCallback)
        {
            this.UploadFileAsync(context, startIndex, r =>
                {
                    if (r != MDTransferResult.Success)
                    {
                        if (completedCallback != null)
                        {
                            completedCallback(r);
                        }

                        return;
                    }

                    var newIndex = startIndex + 1;
                    if (newIndex < context.Files.Count)
                    {
                        this.UploadAsync(context, newIndex, completedCallback);
                    }
                    else
                    {
                        if (completedCallback != null)
                        {
                            // A cancel that came before the last file's client existed ends it as Canceled too.
                            completedCallback(context.IsCanceled ? MDTransferResult.Canceled : r);
                        }
                    }
                }
            );
        }

        private void UploadFileAsync(MDUploadContext context, int index, Action<MDTransferResult> completedCallback)
        {
            // Runs on a thread-pool thread, so the MD5 and file-info lookups do not block the
            // caller. The callback is invoked either directly from this thread or later from the
            // WebClient completion event.
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
                {
                    // A cancel between files ends the chain here with Canceled.
                    if (context.IsCanceled)
                    {
                        if (completedCallback != null)
                        {
                            completedCallback(MDTransferResult.Canceled);
                        }

                        return;
                    }

                    // Only the first file of the chain raises the begin notification.
                    if (index <= 0)
                    {
                        context.NotifyBeginUpload();
                    }

                    var filename = context.Files[index];
                    // The file's MD5 is the key used to ask about the file; GetFileInfo's second
                    // argument is passed empty.
                    var md5 = Utility.CryptogramHelper.GetMD5(filename);
                    var fileInfo = MDFileInfo.GetFileInfo(md5, string.Empty);

                    // A failed lookup ends the whole chain as Error, without a per-file completion
                    // notice.
                    if (fileInfo == null)
                    {
                        if (completedCallback != null)
                        {
                            completedCallback(MDTransferResult.Error);
                        }

                        return;
                    }      
        
                    // A file that already exists counts as Success without uploading. No progress
                    // or per-file completion is reported for it.
                    if (fileInfo.IsExists)
                    {
                        if (completedCallback != null)
                        {
                            completedCallback(MDTransferResult.Success);
                        }

                        return;
                    }

                    var uri = fileInfo.Uri;

                    // The field is overwritten here so that CancelTransfer reaches the client for
                    // the file now in flight.
                    webClient = new WebClient();
                    webClient.UploadProgressChanged += (sender, e) =>
                    {
                        context.ReportProgress(index, e.BytesSent, e.TotalBytesToSend);
                    };
                    // Cancelled is tested before Error, so a cancelled upload reports Canceled.
                    // Each branch reports the per-file result to the context first, then passes
                    // the same result up the chain.
                    webClient.UploadFileCompleted += (sender, e) =>
                    {
                        if (e.Cancelled)
                        {
                            context.NotifyFileUploadCompleted(index, MDTransferResult.Canceled);
                            if (completedCallback != null)
                            {
                                completedCallback(MDTransferResult.Canceled);
                            }
                        }
                        else
                        {
                            if (e.Error != null)
                            {
                                context.NotifyFileUploadCompleted(index, MDTransferResult.Error);
                                if (completedCallback != null)
                                {
                                    completedCallback(MDTransferResult.Error);
                                }
                            }
                            else
                            {
                                context.NotifyFileUploadCompleted(index, MDTransferResult.Success);
                                if (completedCallback != null)
                                {
                                    completedCallback(MDTransferResult.Success);
                                }
                            }
                        }
                    };
                    // Returns immediately and the work item ends. The chain continues from
                    // UploadFileCompleted.
                    webClient.UploadFileAsync(new Uri(uri), filename);
                }
            );
        }

        /// <summary>
        /// Same index chain as UploadAsync, bounded by FileContents instead of Files.
        /// </summary>
        private void DownloadAsync(MDDownloadContext context, int startIndex, Action<MDTransferResult> completedCallback)
        {
            this.DownloadFileAsync(context, startIndex, r =>
                {
                    if (r != MDTransferResult.Success)
                    {
                        if (completedCallback != null)
                        {
                            completedCallback(r);
                        }

                        return;
                    }

                    var newIndex = startIndex + 1;
                    if (newIndex < context.FileContents.Count)
                    {
                        this.DownloadAsync(context, newIndex, completedCallback);
                    }
                    else
                    {
                        if (completedCallback != null)
                        {
                            // A cancel that came before the last file's client existed ends it as Canceled too.
                            completedCallback(context.IsCanceled ? MDTransferResult.Canceled : r);
                        }
                    }
                }
            );
        }

        private void DownloadFileAsync(MDDownloadContext context, int index, Action<MDTransferResult> completedCallback)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
            {
                if (context.IsCanceled)
                {
                    if (completedCallback != null)
                    {
                        completedCallback(MDTransferResult.Canceled);
                    }

                    return;
                }

                if (index <= 0)
                {
                    context.NotifyBeginDownload();
                }

                var fileContent = context.FileContents[index];
                // The lookup uses the MD5 stored in the content entry, not a hash of a local file.
                var fileInfo = MDFileInfo.GetFileInfo(fileContent.MD5, string.Empty);

                if (fileInfo == null)
                {
                    if (completedCallback != null)
                    {
                        completedCallback(MDTransferResult.Error);

                    }

                    return;
                }

                // Unlike upload, a file the lookup reports as not existing is an Error for
                // download.
                if (!fileInfo.IsExists)
                {
                    if (completedCallback != null)
                    {
                        completedCallback(MDTransferResult.Error);
                    }

                    return;
                }

                var uri = fileInfo.Uri;

                webClient = new WebClient();
                webClient.DownloadProgressChanged += (sender, e) =>
                {
                    context.ReportProgress(index, e.BytesReceived, e.TotalBytesToReceive);
                };
                webClient.DownloadFileCompleted += (sender, e) =>
                {
                    if (e.Cancelled)
                    {
                        context.NotifyFileDownloadCompleted(index, MDTransferResult.Canceled);
                        if (completedCallback != null)
                        {
                            completedCallback(MDTransferResult.Canceled);
                        }
                    }
                    else
                    {
                        if (e.Error != null)
                        {
                            context.NotifyFileDownloadCompleted(index, MDTransferResult.Error);
                            if (completedCallback != null)
                            {
                                completedCallback(MDTransferResult.Error);
                            }
                        }
                        else
                        {
                            context.NotifyFileDownloadCompleted(index, MDTransferResult.Success);
                            if (completedCallback != null)
                            {
                                completedCallback(MDTransferResult.Success);
                            }
                        }
                    }
                };
                // The context's provider decides where each file is written locally.
                var localFilename = context.FileNameProvider.GetLocalFileName(fileContent);
                webClient.DownloadFileAsync(new Uri(uri), localFilename);
            }
            );
        }
    }
}
