/*
 * Caches the recode profiles the studio brings in one static list. The first Load reads
 * RecodeProfilesInternal.xml, and each Save writes that file and then swaps the cache. Both run
 * under one lock.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using TORBENIX.Basics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class SaveRecodeProfileInternal
    {
        #region Eigenschaften

        private static RecodeProfileSettingList _list;
        private static object thisLock = new object();

        /// <summary>
        /// The recode profiles the studio brings, read from RecodeProfilesInternal.xml in the studio's data folder on first use.
        /// </summary>
        public static RecodeProfileSettingList Load()
        {
            // Returns the cached object itself, so changes one caller makes are seen by all later
            // callers even before Save.
            lock (thisLock)
                return _list ?? (_list = XmlListFile.Load("RecodeProfilesInternal.xml", () => new RecodeProfileSettingList { List = new List<RecodeProfileSetting>() }));
        }

        public static void Save(RecodeProfileSettingList list)
        {
            lock (thisLock)
            {
                XmlListFile.Save("RecodeProfilesInternal.xml", list);
                // Set only after the write succeeds, so if XmlListFile.Save throws, the old list
                // stays cached.
                _list = list;
            }
        }
        #endregion
    }
}
