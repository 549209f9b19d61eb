using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TORBENIX.Basics;
using TORBENIX.Projects;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class SaveQuickExport
    {
        /// <summary>
        /// Shared across all callers; access is meant to go through thisLock.
        /// </summary>
        private static QuickExportSettingList _list;
        private static object thisLock = new object();

        /// <summary>
        /// The quick export presets, read from QuickExport.xml in the studio's data folder on first use.
        /// </summary>
        public static QuickExportSettingList Load()
        {
            lock (thisLock)
            {
                if (_list == null)
                {
                    if (File.Exists(FileName))
                        using (FileStream stream = File.OpenRead(FileName))
                            _list = (QuickExportSettingList)new XmlSerializer(typeof(QuickExportSettingList)).Deserialize(stream);
                    else
                        _list = new QuickExportSettingList { List = new List<QuickExportSetting>() };
                }
                return _list;
            }
        }

        public static void Save(QuickExportSettingList list)
        {
            lock (thisLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                using (FileStream stream = File.Create(FileName))
                    new XmlSerializer(typeof(QuickExportSettingList)).Serialize(stream, list);
                _list = list;
            }
        }

        private static string FileName
        {
            get { return Path.Combine(Settings.DataFolder, "QuickExport.xml"); }
        }
    }
}
