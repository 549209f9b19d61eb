using System;

namespace MDPush
{
    /// <summary>
    /// The Completed event of a transfer context. The queue starts a transfer as it is added, so it may end
    /// before its starter has subscribed: a handler added after the end is called at once with the result.
    /// </summary>
    internal class MDCompletedEvent
    {
        private EventHandler<MDTransferCompletedEventArgs> handlers;
        private MDTransferCompletedEventArgs result;

        public void Add(object sender, EventHandler<MDTransferCompletedEventArgs> handler)
        {
            lock (this)
            {
                if (this.result == null)
                {
                    this.handlers += handler;
                    return;
                }
            }
            handler(sender, this.result);
        }

        public void Remove(EventHandler<MDTransferCompletedEventArgs> handler)
        {
            lock (this)
            {
                this.handlers -= handler;
            }
        }

        public void Raise(object sender, MDTransferResult result)
        {
            EventHandler<MDTransferCompletedEventArgs> current;
            lock (this)
            {
                this.result = new MDTransferCompletedEventArgs(result);
                current = this.handlers;
            }
            if (current != null)
            {
                current(sender, this.result);
            }
        }
    }
}
