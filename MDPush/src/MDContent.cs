using Newtonsoft.Json.Linq;

namespace MDPush
{
    /// <summary>
    /// One item of a message: {message_type, content, content_info}. ContentInfo is JSON text (file_name and
    /// file_size for a file).
    /// </summary>
    public class MDContent
    {
        public MDMessageType MessagetType { get; private set; }
        public string Content { get; private set; }
        public string ContentInfo { get; private set; }

        public static MDContent Parse(JObject json)
        {
            var info = json["content_info"];
            return new MDContent
            {
                MessagetType = (MDMessageType)(int)json["message_type"],
                Content = (string)json["content"],
                ContentInfo = info == null ? string.Empty : (info.Type == JTokenType.String ? (string)info : info.ToString()),
            };
        }
    }
}
