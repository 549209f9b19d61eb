using System.Collections.Generic;

namespace MDPush
{
    /// <summary>
    /// Sends to one target device, over the LAN (UPnPPushAdapter) or through the push server (MDServerPushAdapter).
    /// </summary>
    public abstract class MDPushAdapter
    {
        protected MDPushAdapter(IMDDevice targetDevice)
        {
            TargetDevice = targetDevice;
        }

        public IMDDevice TargetDevice { get; private set; }

        public abstract bool PushText(string userId, string title, string text);

        public abstract bool SendSMS(string userId, string phoneNumber, string text);

        public abstract IMDAsyncTransferContext PushFileAsync(string userId, List<string> fileNames);
    }
}
