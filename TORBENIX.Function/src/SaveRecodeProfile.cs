using System.Collections.Generic;
using System.Xml.Serialization;
using TORBENIX.Basics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class SaveRecodeProfile
    {
        #region Eigenschaften

        /// <summary>
        /// One list shared by the whole process and guarded by thisLock.
        /// </summary>
        private static RecodeProfileSettingList _list;
        private static object thisLock = new object();

        /// <summary>
        /// The recode profiles of the user, read from RecodeProfiles.xml in the studio's data folder on first use.
        /// </summary>
        public static RecodeProfileSettingList Load()
        {
            lock (thisLock)
                return _list ?? (_list = XmlListFile.Load("RecodeProfiles.xml", () => new RecodeProfileSettingList { List = new List<RecodeProfileSetting>() }));
        }

        public static void Save(RecodeProfileSettingList list)
        {
            lock (thisLock)
            {
                XmlListFile.Save("RecodeProfiles.xml", list);
                _list = list;
            }
        }
        #endregion
    }
}
