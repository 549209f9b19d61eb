/*
 * Carries a transfer's final result to Completed handlers, after any callback has changed it.
 */
using System;

namespace MDPush
{
    public class MDTransferCompletedEventArgs : EventArgs
    {
        public MDTransferCompletedEventArgs(MDTransferResult result)
        {
            this.Result = result;
        }

        public MDTransferResult Result { get; private set; }
    }
}
