using Newtonsoft.Json.Linq;

namespace MDPush
{
    /// <summary>
    /// A file in the store: its content MD5, its name and its length.
    /// </summary>
    public class MDFileContent
    {
        public MDFileContent(string md5, string fileName, long lenth)
        {
            MD5 = md5;
            FileName = fileName;
            Lenth = lenth;
        }

        public string MD5 { get; private set; }
        public string FileName { get; private set; }
        public long Lenth { get; private set; }

        /// <summary>
        /// The file of a received File content: content is the MD5, content_info holds file_name and file_size.
        /// </summary>
        public static MDFileContent Parse(MDContent content)
        {
            var info = JObject.Parse(content.ContentInfo);
            return new MDFileContent(content.Content, (string)info["file_name"], (long)info["file_size"]);
        }
    }

    public interface IDownloadFileNameProvider
    {
        string GetLocalFileName(MDFileContent fileContent);
    }
}
