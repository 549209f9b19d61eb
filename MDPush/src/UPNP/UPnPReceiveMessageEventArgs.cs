using System;

namespace MDPush.UPNP
{
    /// <summary>
    /// Event data carrying one received message string, set once when constructed.
    /// </summary>
    class UPnPReceiveMessageEventArgs : EventArgs
    {
        public UPnPReceiveMessageEventArgs(string message)
        {
            Message = message;
        }
        /// <summary>
        /// The setter is private, so handlers cannot replace the message.
        /// </summary>
        public string Message { get; private set; }
    }
}
