using System.IO;

namespace CyraDor
{
    /// <summary>
    /// Limits of one send: at most MaxFileCount dropped paths, each file at most MaxFileSize bytes.
    /// </summary>
    public static class FilesChecker
    {
        public const int MaxFileCount = 100;
        public const long MaxFileSize = 2L * 1024 * 1024 * 1024;

        public static void CheckFiles(string[] paths, out bool hasLimitedFileInfo, out bool hasLimitedFileSize)
        {
            hasLimitedFileInfo = paths.Length > MaxFileCount;
            hasLimitedFileSize = false;
            foreach (var path in paths)
            {
                if (File.Exists(path) && new FileInfo(path).Length > MaxFileSize)
                {
                    hasLimitedFileSize = true;
                    break;
                }
            }
        }
    }
}
