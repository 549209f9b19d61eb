using System;
using System.IO;

namespace CyraDor.Model
{
    /// <summary>
    /// The program's folders: its data (settings, history, widget position) and the default
    /// download folder.
    /// </summary>
    public static class DirectoryHelper
    {
        private const string FolderName = "CyraDor";

        /// <summary>
        /// The per-user data folder, created when missing.
        /// </summary>
        public static string ApplicationData
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FolderName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The default folder for received files (created by the settings' getter).
        /// </summary>
        public static string ApplicationDocument
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), FolderName); }
        }
    }
}
