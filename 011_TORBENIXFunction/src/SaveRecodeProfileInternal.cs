using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TORBENIX.Basics;
using TORBENIX.Projects;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class SaveRecodeProfileInternal
    {
        #region Eigenschaften

        /// <summary>
        /// Kept apart from the SaveRecodeProfile list, with its own lock, so the two lists never
        /// share state.
        /// </summary>
        private static RecodeProfileSettingList _list;
        private static object thisLock = new object();

        /// <summary>
        /// The recode profiles the studio brings, read from RecodeProfilesInternal.xml in the studio's data folder on first use.
        /// </summary>
        public static RecodeProfileSettingList Load()
        {
            lock (thisLock)
            {
                if (_list == null)
                {
                    if (File.Exists(FileName))
                        using (FileStream stream = File.OpenRead(FileName))
                            _list = (RecodeProfileSettingList)new XmlSerializer(typeof(RecodeProfileSettingList)).Deserialize(stream);
                    else
                        _list = new RecodeProfileSettingList { List = new List<RecodeProfileSetting>() };
                }
                return _list;
            }
        }

        public static void Save(RecodeProfileSettingList list)
        {
            lock (thisLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                using (FileStream stream = File.Create(FileName))
                    new XmlSerializer(typeof(RecodeProfileSettingList)).Serialize(stream, list);
                _list = list;
            }
        }

        private static string FileName
        {
            get { return Path.Combine(Settings.DataFolder, "RecodeProfilesInternal.xml"); }
        }
        #endregion
    }
}
