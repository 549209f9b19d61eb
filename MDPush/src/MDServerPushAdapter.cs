using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace MDPush
{
    /// <summary>
    /// Sends to a device through the push server (PUSH); files go to the store first through the transfer queue.
    /// </summary>
    internal class MDServerPushAdapter : MDPushAdapter
    {
        private MDRootDevice rootDevice;

        public MDServerPushAdapter(MDRootDevice rootDevice, IMDDevice targetDevice)
            : base(targetDevice)
        {
            this.rootDevice = rootDevice;
        }

        public override bool PushText(string userId, string title, string text)
        {
            return rootDevice.Push(userId, TargetDevice.DeviceId, title, new JArray(Content(MDPushType.Massage, text, null)), true);
        }

        public override bool SendSMS(string userId, string phoneNumber, string text)
        {
            return rootDevice.Push(userId, TargetDevice.DeviceId, string.Empty, new JArray(SmsContent(phoneNumber, text)), false);
        }

        /// <summary>
        /// Uploads the files; once all are in the store, the target gets one File message with a content per
        /// file (content is the MD5, content_info holds file_name and file_size).
        /// </summary>
        public override IMDAsyncTransferContext PushFileAsync(string userId, List<string> fileNames)
        {
            var context = new MDUploadContext();
            context.Files = fileNames;
            context.TargetUserId = userId;
            context.TargetDeviceId = TargetDevice.DeviceId;
            context.TransferedCallback = (sender, result) =>
            {
                if (result != MDTransferResult.Success)
                {
                    return result;
                }

                var jContents = new JArray();
                foreach (var fileName in fileNames)
                {
                    jContents.Add(FileContent(Utility.CryptogramHelper.GetMD5(fileName), fileName));
                }

                return rootDevice.Push(userId, context.TargetDeviceId, string.Empty, jContents, true)
                    ? MDTransferResult.Success : MDTransferResult.Error;
            };

            MDTransferQuene.Quene.AddUploadContext(context);
            return context;
        }
    }
}
