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
        #endregion
    }
}
