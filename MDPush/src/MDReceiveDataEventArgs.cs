/*
 * Turns one received JSON frame into typed fields when it is constructed. The raw object is kept
 * in Data so that MDPushClient can look for device_event before it raises ReceivedData.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MDPush
{
    /// <summary>
    /// A received message: {from, title, send_date (ms since 1970 UTC), has_display_content, is_wan, contents[]}.
    /// </summary>
    public class MDReceiveDataEventArgs : EventArgs
    {
        public MDReceiveDataEventArgs(JObject json)
        {
            Data = json;
            From = MDDevice.Parse(json["from"] as JObject);
            Title = (string)json["title"];
            // Without send_date the local time of parsing is used; a value of 1000 gives the epoch
            // plus one second, converted to local time.
            SendTime = json["send_date"] == null ? DateTime.Now
                : new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)json["send_date"]).ToLocalTime();
            HasDisplayContent = (bool?)json["has_display_content"] ?? false;
            // A missing or non-array contents gives an empty list, and items that are not objects
            // are skipped.
            var contents = json["contents"] as JArray ?? new JArray();
            Contents = new ReadOnlyCollection<MDContent>(contents.OfType<JObject>().Select(MDContent.Parse).ToList());
        }

        internal JObject Data { get; private set; }
        public IMDDevice From { get; private set; }
        public string Title { get; private set; }
        public DateTime SendTime { get; private set; }
        public bool HasDisplayContent { get; private set; }
        public ReadOnlyCollection<MDContent> Contents { get; private set; }
    }
}
