/*
 * Keeps the quick export presets in one static cached list. The first Load reads QuickExport.xml,
 * and each Save writes the file and replaces the cache. A single lock serializes both, so every
 * caller shares one instance.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using TORBENIX.Basics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class SaveQuickExport
    {
        private static QuickExportSettingList _list;
        private static object thisLock = new object();

        /// <summary>
        /// The quick export presets, read from QuickExport.xml in the studio's data folder on first use.
        /// </summary>
        public static QuickExportSettingList Load()
        {
            lock (thisLock)
                return _list ?? (_list = XmlListFile.Load("QuickExport.xml", () => new QuickExportSettingList { List = new List<QuickExportSetting>() }));
        }

        public static void Save(QuickExportSettingList list)
        {
            lock (thisLock)
            {
                XmlListFile.Save("QuickExport.xml", list);
                // The cache is replaced only after the write returns, so a write that throws
                // leaves the earlier list in place.
                _list = list;
            }
        }
    }
}
