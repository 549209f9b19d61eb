using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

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

        /// <summary>
        /// One item of a message. content_info is a serialized JSON string, not a nested object (empty without info).
        /// </summary>
        protected static JObject Content(MDPushType type, string content, JObject contentInfo)
        {
            var jContent = new JObject();
            jContent.Add("message_type", (int)type);
            jContent.Add("content", content);
            jContent.Add("content_info", contentInfo == null ? string.Empty : contentInfo.ToString());
            return jContent;
        }

        protected static JObject SmsContent(string phoneNumber, string text)
        {
            var jContentInfo = new JObject();
            jContentInfo.Add("phone", phoneNumber);
            jContentInfo.Add("text", text);
            return Content(MDPushType.SMS, "SendSMS", jContentInfo);
        }

        /// <summary>A File item: content tells the receiver where the file is (its MD5 in the store, or its URL).</summary>
        protected static JObject FileContent(string content, string fileName)
        {
            var jContentInfo = new JObject();
            jContentInfo.Add("file_size", new FileInfo(fileName).Length);
            jContentInfo.Add("file_name", Path.GetFileName(fileName));
            return Content(MDPushType.File, content, jContentInfo);
        }
    }
}
