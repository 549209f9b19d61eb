/*
 * Delivers pushes to a target device reachable on the local network by invoking the Push action of
 * its UPnP push service with a JSON message. Text and SMS wrap a single content object. Files are
 * first registered in the root device's file pool, so each file content carries a URL served by
 * the local file server. Every message carries the sending device's id, name and type, a timestamp
 * and the contents array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenSource.UPnP;
using Newtonsoft.Json.Linq;
using MDPush.Extension;
using System.IO;
namespace MDPush.UPNP
{
    internal class UPnPPushAdapter : MDPushAdapter
    {
        public UPnPPushAdapter(IMDDevice targetDevice)
            : base(targetDevice)
        {
        }

        public override bool PushText(string userId, string title, string text)
        {
            // Returns true whether or not the device was reachable; PushContent's result is
            // discarded.
            this.PushContent(Content(MDPushType.Massage, text, null), true);

            return true;
        }

        public override bool SendSMS(string userId, string phoneNumber, string text)
        {
            this.PushContent(SmsContent(phoneNumber, text), false);

            return true;
        }

        public override IMDAsyncTransferContext PushFileAsync(string userId, List<string> fileNames)
        {
            var jContents = new JArray();
            foreach (var fileName in fileNames)
            {
                // Registers the file under its MD5; a path that does not exist yields an empty
                // key.
                var md5 = MDPushClient.InternalClient.RootDevice.FilePool.AddFile(fileName);

                jContents.Add(FileContent(MDPushClient.InternalClient.RootDevice.GetFileUrl(md5), fileName));
            }

            this.PushContents(jContents, true);

            // No transfer context is created on this path, so callers get null.
            return null;
        }

        protected object PushContent(JObject jContent, bool hasDisplayContent)
        {
            var jContents = new JArray();
            jContents.Add(jContent);
            return PushContents(jContents, hasDisplayContent);
        }

        protected object PushContents(JArray jContents, bool hasDisplayContent)
        {
            var jMessage = new JObject();
            var jOriginData = new JObject();
            var sourceDevice = MDPushClient.InternalClient.DevicePool.CurrentDevice;
            jOriginData.Add("device_id", sourceDevice.DeviceId);
            jOriginData.Add("device_name", sourceDevice.DeviceName);
            jOriginData.Add("device_type", (int)sourceDevice.DeviceType);

            jMessage.Add("from", jOriginData);
            jMessage.Add("title", string.Format("来自{0}的消息", sourceDevice.DeviceName));
            jMessage.Add("send_date", DateTime.Now.ToTotalMilliseconds());
            jMessage.Add("has_display_content", hasDisplayContent);
            jMessage.Add("is_wan", true);
            jMessage.Add("contents",jContents);
            // Set by UPnPDevicePool when the device is seen on the LAN. When it is null, the push
            // is skipped and null is returned.
            var device = (TargetDevice as MDDevice).UPnPDevice;
            if (device != null)
            {
                var service = device.GetService("PushService.0001");
                if (service != null)
                {
                    var result = service.InvokeSync("Push", new UPnPArgument[] 
                    { 
                        new UPnPArgument("Message",jMessage.ToString()) 
                    });

                    return result;
                }
            }

            return null;
        }
    }
}
