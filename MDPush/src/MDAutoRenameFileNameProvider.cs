/*
 * Maps each downloaded file to a local path inside one folder. A path already chosen for the same
 * MD5 is reused; otherwise the first name not yet on disk is picked, adding a numeric suffix
 * before the extension when the plain name is taken. The folder is created on every lookup that
 * misses the cache.
 */
using System.IO;
using System.Collections.Generic;

namespace MDPush
{
    public class MDAutoRenameFileNameProvider : IDownloadFileNameProvider
    {
        private List<MDFileContent> fileContents;
        private string folder;
        /// <summary>
        /// Keyed by MD5, so asking again for the same content returns the same path even after that
        /// file has been written and now exists.
        /// </summary>
        private Dictionary<string, string> fileNameCache;

        public MDAutoRenameFileNameProvider(List<MDFileContent> fileContents, string localFolder)
        {
            this.fileContents = fileContents;
            folder = localFolder;
            fileNameCache = new Dictionary<string, string>();
        }

        public string GetLocalFileName(MDFileContent fileContent)
        {
            if (fileNameCache.ContainsKey(fileContent.MD5))
            {
                return fileNameCache[fileContent.MD5];
            }

            Directory.CreateDirectory(folder);

            var name = Path.GetFileName(fileContent.FileName);
            var fileName = Path.Combine(folder, name);
            if (!File.Exists(fileName))
            {
                fileNameCache.Add(fileContent.MD5, fileName);
                return fileName;
            }

            // For example, with "a.txt" taken this tries "a_1.txt" up to "a_999.txt"; if all
            // exist, the method returns an empty string and caches nothing.
            for (int i = 1; i < 1000; i++)
            {
                fileName = string.Format("{0}_{1}{2}",
                    Path.GetFileNameWithoutExtension(name),
                    i,
                    Path.GetExtension(name));
                fileName = Path.Combine(folder, fileName);
                if (!File.Exists(fileName))
                {
                    fileNameCache.Add(fileContent.MD5, fileName);
                    return fileName;
                }
            }

            return string.Empty;
        }
    }
}
